/*
 * Feeds DataTables built by TestData, with their ClassName, Active and key marks, into the code
 * builders and asserts on the text they return. The builders covered are UBDBuilder, DBProvider,
 * ORMBuilder, SPBuilder and XmlConfigWriter. A Setting picks the language, the structure and the
 * BAction flags. CompileThreeLayer goes further and compiles the generated three-layer sources,
 * then calls a generated method through reflection. The static Setting helpers for enum and SQL
 * type mapping are checked directly.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using EnvDTE;
using MyAddins;
using Xunit;

namespace MyAddins.Tests
{
	public class GeneratorRulesTests
	{
		/// <summary>
		/// Passed by ref wherever a builder constructor takes a Project. It is null because these
		/// tests only use the text the builders return.
		/// </summary>
		private Project noProject = null;

		[Fact]
		public void KeyColumnsAloneBecomeTheParametersOfTheKeyMethods()
		{
			Setting setting = TestData.Setting("C#.Net", "三层架构");
			// TestData.Customer has the integer key Id plus Name and Birthday (see the script
			// asserts below). Only Id may appear as a parameter of Delete and Get, and Save takes
			// the whole entity.
			string action = new UBDBuilder(setting, ref noProject, "").getactionclass(TestData.Customer(), setting);

			Assert.Contains("public static void DeleteCustomerEntity(int Id)", action);
			Assert.Contains("public static CustomerEntity GetCustomerEntity(int Id)", action);
			Assert.Contains("public static void SaveCustomerEntity(CustomerEntity obj)", action);
			Assert.DoesNotContain("string Name)", action);
		}

		[Fact]
		public void BActionFlagsAndActiveChooseTheProviderMethods()
		{
			Setting setting = TestData.Setting("C#.Net", "三层架构");
			// Clearing BAction[0] removes every Save method. The second table is excluded entirely
			// because its Active mark is false, not because of any flag.
			setting.BAction[0] = false;
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(TestData.Customer());
			DataTable inactive = TestData.Customer();
			inactive.TableName = "Other";
			inactive.ExtendedProperties["ClassName"] = "OtherEntity";
			inactive.ExtendedProperties["Active"] = false;
			dataSet.Tables.Add(inactive);

			string provider = new DBProvider(setting, ref noProject, "").getclass(dataSet, setting);

			Assert.DoesNotContain("SaveCustomerEntity", provider);
			Assert.Contains("public abstract void UpdateCustomerEntity(CustomerEntity obj);", provider);
			Assert.Contains("public abstract void DeleteCustomerEntity(int Id);", provider);
			Assert.Contains("public abstract ArrayList GetCustomerEntityAsArray();", provider);
			Assert.DoesNotContain("OtherEntity", provider);
		}

		[Fact]
		public void TheLanguageChoosesCSharpOrVisualBasic()
		{
			Setting cs = TestData.Setting("C#.Net", "ORM 架构");
			Setting vb = TestData.Setting("VB.Net", "ORM 架构");

			string csClass = new ORMBuilder(cs, ref noProject, "").getclass(TestData.Customer(), cs);
			string vbClass = new ORMBuilder(vb, ref noProject, "").getclass(TestData.Customer(), vb);

			Assert.Contains("public class CustomerEntity : EntityObject", csClass);
			Assert.Contains("using PersistenceLayer;", csClass);
			Assert.Contains("Public Class CustomerEntity", vbClass);
			Assert.Contains("Inherits EntityObject", vbClass);
			Assert.Contains("Imports PersistenceLayer", vbClass);
		}

		[Fact]
		public void SettingNamesMapToEnumsAndEverySettingIsRequired()
		{
			Assert.Equal(Enums.DBType.SqlServer, Setting.DBTypeToEnum("MsSqlServer"));
			Assert.Equal(Enums.DBType.Access, Setting.DBTypeToEnum("MsAccess"));
			// Unrecognised names map to UnError instead of throwing. "C#" misses because only the
			// exact text "C#.Net" maps to CSharp.
			Assert.Equal(Enums.DBType.UnError, Setting.DBTypeToEnum("Oracle"));
			Assert.Equal(Enums.CodeProviderEnum.CSharp, Setting.LanguageToEnum("C#.Net"));
			Assert.Equal(Enums.CodeProviderEnum.VB, Setting.LanguageToEnum("VB.Net"));
			Assert.Equal(Enums.CodeProviderEnum.UnError, Setting.LanguageToEnum("C#"));

			Setting setting = TestData.Setting("C#.Net", "三层架构");
			Assert.True(setting.checkSetting());
			// One empty required value, here the connection string, is enough to make checkSetting
			// fail.
			setting.DBSrc = string.Empty;
			Assert.False(setting.checkSetting());
		}

		[Fact]
		public void LongStringsBecomeNTextAndOthersKeepTheirLength()
		{
			DataColumn text = new DataColumn("Memo", typeof(string)) { MaxLength = 4000 };
			DataColumn name = new DataColumn("Name", typeof(string)) { MaxLength = 50 };
			DataColumn id = new DataColumn("Id", typeof(int));
			DataColumn span = new DataColumn("Span", typeof(TimeSpan));

			// A 4000-character string becomes NText, while a 50-character one keeps its length as
			// NVarChar(50). With the second argument true, the same column is written as
			// "SqlDbType.NVarChar,50" instead.
			Assert.Equal("NText", Setting.GetSqlDbType(text, false));
			Assert.Equal("NVarChar(50)", Setting.GetSqlDbType(name, false));
			Assert.Equal("SqlDbType.NVarChar,50", Setting.GetSqlDbType(name, true));
			Assert.Equal("Int", Setting.GetSqlDbType(id, false));
			// TimeSpan has no SQL mapping and comes back as the marker "**".
			Assert.Equal("**", Setting.GetSqlDbType(span, false));
		}

		[Fact]
		public void TheScriptLeavesTheKeyOutOfInsertsAndFiltersByIt()
		{
			Setting setting = TestData.Setting("C#.Net", "三层架构");
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(TestData.Customer());
			dataSet.Tables.Add(TestData.OrderLine());

			// Line endings are normalised so the expected fragments can use \n alone.
			string script = new SPBuilder(setting, "", false, ref noProject).getWriteCode(dataSet).Replace("\r\n", "\n");

			// Save's parameters leave out the key Id. Each parameter line is name, tab, type, with
			// commas between lines and none after the last, followed by AS.
			Assert.Contains("CREATE PROCEDURE Sp_SaveCustomerEntity\n@Name\tNVarChar(50),\n@Birthday\tDateTime\nAS", script);
			Assert.Contains("insert into [Customer] ([Name],[Birthday]) values (@Name,@Birthday)", script);
			// Update sets only the non-key columns and filters by the key, which is why @Id is
			// needed there and not in Save.
			Assert.Contains("update [Customer] set [Name]=@Name,[Birthday]=@Birthday where [Id]=@Id", script);
			Assert.Contains("delete from [Customer] where [Id] = @Id", script);
			Assert.Contains("CREATE PROCEDURE Sp_GetCustomerEntitys", script);
			// A composite key that comes last: joined by and, and no column list left open.
			Assert.Contains("@Note\tNVarChar(20)\nAS\ninsert into [OrderLine] ([Amount],[Note]) values (@Amount,@Note)\n", script);
			// With the composite key OrderId and Line, each key condition is joined by " and ", in
			// both update and delete.
			Assert.Contains("update [OrderLine] set [Amount]=@Amount,[Note]=@Note where [OrderId]=@OrderId and [Line]=@Line\n", script);
			Assert.Contains("@OrderId\tInt,\n@Line\tInt\nAS\ndelete from [OrderLine] where [OrderId] = @OrderId and [Line] = @Line\nGO", script);
			Assert.Contains("@OrderId\tInt,\n@Line\tInt\nAS\nselect * from [OrderLine] where [OrderId] = @OrderId and [Line] = @Line\nGO", script);
			// The get-all procedure takes no parameters and selects the whole table.
			Assert.Contains("CREATE PROCEDURE Sp_GetOrderLineEntitys\nAS\nselect * from [OrderLine]\nGO", script);
		}

		/// <summary>Entity, action, DataProvider and SqlDataProvider text as the preview gives it, compiled by the C# compiler.</summary>
		private System.Reflection.Assembly CompileThreeLayer(DataTable table, Setting setting)
		{
			// All four sources are compiled together because the provider code refers to the
			// entity and action types.
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(table);
			DBProvider provider = new DBProvider(setting, ref noProject, "");
			// The parameterless UBDBuilder is enough here because the Setting is passed to each
			// method.
			string[] sources = { new UBDBuilder().getclass(table, setting), new UBDBuilder().getactionclass(table, setting), provider.getclass(dataSet, setting), provider.getactionclass(dataSet, setting) };
			System.CodeDom.Compiler.CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
				new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll", "System.Data.dll", "System.Xml.dll" }) { GenerateInMemory = true }, sources);
			// Only errors are joined into the compared text, so a failure prints the compiler's
			// messages while warnings are tolerated.
			Assert.Equal("", string.Join("\n", results.Errors.Cast<System.CodeDom.Compiler.CompilerError>().Where(error => !error.IsWarning)));
			return results.CompiledAssembly;
		}

		[Fact]
		public void TheThreeLayerCodeForACompositeKeyCompilesAndMapsNulls()
		{
			Setting setting = TestData.Setting("C#.Net", "三层架构");
			System.Reflection.Assembly assembly = CompileThreeLayer(TestData.OrderLine(), setting);

			DataTable rows = new DataTable();
			rows.Columns.Add("Amount", typeof(decimal));
			rows.Columns.Add("Note", typeof(string));
			rows.Columns.Add("OrderId", typeof(int));
			rows.Columns.Add("Line", typeof(int));
			// Note is DBNull in this row; the assert below expects "", so the generated populate
			// method turns a null string column into an empty string.
			rows.Rows.Add(12.5m, DBNull.Value, 7, 2);
			IDataReader reader = rows.CreateDataReader();
			reader.Read();
			// The generated populate method is static on Business.DataProvider.DataProvider, hence
			// the null target for Invoke.
			object line = assembly.GetType("Business.DataProvider.DataProvider").GetMethod("PopulateOrderLineEntityFromIDataReader").Invoke(null, new object[] { reader });
			Assert.Equal(12.5m, line.GetType().GetProperty("Amount").GetValue(line));
			Assert.Equal("", line.GetType().GetProperty("Note").GetValue(line));
			Assert.Equal(2, line.GetType().GetProperty("Line").GetValue(line));

			// With BAction[3] cleared, the three-layer sources must still compile, and the
			// stored-procedure script still contains Sp_DeleteOrderLineEntity.
			setting.BAction[3] = false;
			CompileThreeLayer(TestData.OrderLine(), setting);
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(TestData.OrderLine());
			Assert.Contains("CREATE PROCEDURE Sp_DeleteOrderLineEntity", new SPBuilder(setting, "", false, ref noProject).getWriteCode(dataSet));
		}

		[Fact]
		public void ABuilderMadeWithoutArgumentsFollowsThePassedSetting()
		{
			Setting setting = TestData.Setting("C#.Net", "三层架构");
			setting.BAction[0] = false;
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(TestData.Customer());

			// Built without a Setting, DBProvider still honours the one passed to getclass. That
			// includes BAction[0], and the connection string containing Initial Catalog=Shop.
			string provider = new DBProvider().getclass(dataSet, setting);
			Assert.DoesNotContain("SaveCustomerEntity", provider);
			Assert.Contains("Initial Catalog=Shop", provider);
			Assert.DoesNotContain("SaveCustomerEntity", new DBProvider().getactionclass(dataSet, setting));
			Assert.DoesNotContain("SaveCustomerEntity", new UBDBuilder().getactionclass(dataSet.Tables[0], setting));
			// Switching Struct to ORM alone is enough for ORMBuilder's action class to drop Save
			// as well.
			setting.Struct = "ORM 架构";
			Assert.DoesNotContain("void Save(", new ORMBuilder().getactionclass(dataSet.Tables[0], setting));
		}

		[Fact]
		public void TheClassMapMarksKeysAndTypesAndWritesATableOnce()
		{
			DataTable table = TestData.Customer();
			// An empty path suffices because GetStringOfClassMap only returns the XML text.
			XmlConfigWriter writer = new XmlConfigWriter("", TestData.Setting("C#.Net", "ORM 架构"));

			XmlDocument map = new XmlDocument();
			map.LoadXml(writer.GetStringOfClassMap(table));

			Assert.Equal("CustomerEntity", map.DocumentElement.GetAttribute("name"));
			Assert.Equal("Customer", map.DocumentElement.GetAttribute("table"));
			XmlElement id = (XmlElement)map.SelectSingleNode("/class/attribute[@name='Id']");
			// The int key Id is written with type Integer and key="primary", while Name gets no
			// key attribute.
			Assert.Equal("Integer", id.GetAttribute("type"));
			Assert.Equal("primary", id.GetAttribute("key"));
			Assert.False(((XmlElement)map.SelectSingleNode("/class/attribute[@name='Name']")).HasAttribute("key"));
			// Writing the class map leaves the table's Active mark unset.
			Assert.Null(table.ExtendedProperties["Active"]);
		}

		[Fact]
		public void TheClassMapIsWrittenBesideADatabaseMapNamedWithSlashes()
		{
			string folder = TestData.NewFolder();
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(TestData.Customer());
			// The database map path uses a forward slash, and ClassMap.xml must still land in the
			// same folder.
			XmlConfigWriter writer = new XmlConfigWriter(folder + "/DatabaseMap.xml", TestData.Setting("C#.Net", "ORM 架构"));
			writer.DataSet = dataSet;

			writer.WriteConfig();

			XmlDocument map = new XmlDocument();
			map.Load(Path.Combine(folder, "ClassMap.xml"));
			Assert.Equal("Shop", ((XmlElement)map.SelectSingleNode("/map/class")).GetAttribute("database"));
		}

		[Fact]
		public void TheStructureAddsItsNamespaceToTheImportsOnce()
		{
			Setting setting = TestData.Setting("C#.Net", "ORM 架构");
			// ORM adds PersistenceLayer after the three base namespaces. A count of 4 shows it was
			// added only once.
			Assert.Equal(new object[] { "System", "System.Collections", "System.Data", "PersistenceLayer" }, setting.UsingNameSpaces.ToArray());
			Assert.Equal(4, setting.UsingNameSpaces.Count);

			setting = TestData.Setting("C#.Net", "三层架构");
			// The three-layer structure puts System.Data.SqlClient in that same fourth slot
			// instead.
			Assert.Equal("System.Data.SqlClient", setting.UsingNameSpaces[3]);
		}
	}
}
