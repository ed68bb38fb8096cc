/*
 * Drives the 代码生成器 tool window end to end against a SQLite database with two keyed tables. The
 * private constructor writes a new project and database and saves a Setting into the project. It
 * then loads the add-in, shows the host window and clicks button1 so the tables are listed. xUnit
 * makes a new instance per test, and Dispose closes the host window, which unloads the add-in
 * through FormClosed. Dispose also resets the static Connect.setting. Connect's window fields are
 * static, so each test works with whichever instance loaded last.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using MyAddins;
using VSHost;
using Xunit;

namespace MyAddins.Tests
{
	/// <summary>The tool window 代码生成器 as Connect hosts it, on a SQLite database.</summary>
	public class GeneratorWindowTests : IDisposable
	{
		private readonly string folder;
		private readonly VisualStudio vs;

		/// <summary>Settings saved in the project as 保存设置 does; the next start reads them, then 读取数据表.</summary>
		private GeneratorWindowTests(string language, string structure, string extension)
		{
			string project = TestData.NewProject(extension);
			folder = Path.GetDirectoryName(project);
			string db = TestData.Database(folder,
				"create table Customer(Id integer primary key, Name varchar(50))",
				"create table Orders(OrderId integer primary key, CustomerId int, Amount decimal)");
			Setting setting = TestData.Setting(language, structure);
			setting.DBSrc = "Provider=SQLOLEDB;Data Source=" + db + ";Initial Catalog=Shop";
			vs = new VisualStudio(project);
			// The settings must be saved before Load so that the add-in reads them during
			// OnConnection.
			Setting.saveSetting(vs.Project.Proxy, setting);
			vs.Load(typeof(Connect).Assembly.Location);
			vs.MainWindow.Show();
			Connect.menuExplore.button1.PerformClick();
		}

		public GeneratorWindowTests() : this("C#.Net", "三层架构", ".csproj")
		{
		}

		public void Dispose()
		{
			vs.MainWindow.Close();
			// Connect.setting is static and would otherwise carry into the next test.
			Connect.setting = new Setting();
		}

		private string[] Added()
		{
			// Backslashes are turned into slashes so Path.GetFileName returns the bare name
			// whichever separator the recorded path used.
			return vs.Added.Items.Cast<string>().Select(item => Path.GetFileName(item.Replace('\\', '/'))).ToArray();
		}

		[Fact]
		public void ThreeLayerGenerationWritesEachFileAndAddsItToTheProject()
		{
			// Returns the number of tables generated, here both checked tables.
			Assert.Equal(2, Connect.menuExplore.GenerateCode());

			string[] files = { "CustomerEntity.cs", "CustomerEntityAction.cs", "OrdersEntity.cs", "OrdersEntityAction.cs", "DataProvider.cs", "SqlDataProvider.cs", "StoredProcedure.Sql" };
			Assert.Equal(files, Added());
			Assert.All(files, file => Assert.True(File.Exists(Path.Combine(folder, file)), file));
			// OrderId is declared integer in SQLite, and the generated key parameter comes out as
			// long.
			Assert.Contains("public abstract OrdersEntity GetOrdersEntity(long OrderId);", File.ReadAllText(Path.Combine(folder, "DataProvider.cs")));
			// The progress bar ends at the table count.
			Assert.Equal(2, Connect.menuExplore.progressBar1.Value);
		}

		[Fact]
		public void OrmGenerationWritesVisualBasicClassesAndTheMappingFiles()
		{
			using GeneratorWindowTests vb = new GeneratorWindowTests("VB.Net", "ORM 架构", ".vbproj");

			// The inner instance loaded last, so Connect.menuExplore is its window and generates
			// into vb.folder. That is why vb.Added() is checked rather than this instance's list.
			Assert.Equal(2, Connect.menuExplore.GenerateCode());

			// ORM generation writes no provider classes or SQL script, only the entity and action
			// classes plus the two mapping files.
			Assert.Equal(new[] { "CustomerEntity.vb", "CustomerEntityAction.vb", "OrdersEntity.vb", "OrdersEntityAction.vb", "DatabaseMap.xml", "ClassMap.xml" }, vb.Added());
			XmlDocument database = new XmlDocument();
			database.Load(Path.Combine(vb.folder, "DatabaseMap.xml"));
			Assert.Equal("Shop", ((XmlElement)database.SelectSingleNode("/map/database")).GetAttribute("name"));
			XmlDocument classes = new XmlDocument();
			classes.Load(Path.Combine(vb.folder, "ClassMap.xml"));
			Assert.Equal(new[] { "Customer", "Orders" }, classes.SelectNodes("/map/class").Cast<XmlElement>().Select(e => e.GetAttribute("table")));
		}

		[Fact]
		public void OnlyCheckedTablesArePreviewedOrGenerated()
		{
			// Unchecking the second row, Orders, then clicking button2 fills the preview window
			// execSqlCS.
			Connect.menuExplore.listView1.Items[1].Checked = false;
			Connect.menuExplore.button2.PerformClick();

			string preview = Connect.execSqlCS.richTextBox1.Text;
			Connect.execSqlCS.Hide();
			Assert.Contains("public class CustomerEntity", preview);
			Assert.Contains("public abstract void SaveCustomerEntity(CustomerEntity obj);", preview);
			Assert.Contains("CREATE PROCEDURE Sp_SaveCustomerEntity", preview);
			Assert.DoesNotContain("OrdersEntity", preview);

			Connect.menuExplore.listView1.Items[0].Checked = false;
			// With no table checked, generation returns 0, the preview is null and nothing is
			// added to the project.
			Assert.Equal(0, Connect.menuExplore.GenerateCode());
			Assert.Null(Connect.menuExplore.GetPreviewCode());
			Assert.Empty(Added());
		}
	}
}
