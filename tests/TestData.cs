using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;
using MyAddins;
using Xunit;

// Connect keeps its state in static fields, as Visual Studio's single add-in instance does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyAddins.Tests
{
	/// <summary>Tables marked as Database.GetDatabaseSchema marks them, settings, folders and SQLite files.</summary>
	static class TestData
	{
		/// <summary>Customer(Id key Int32, Name String(50), Birthday DateTime), ClassName CustomerEntity, active.</summary>
		public static DataTable Customer()
		{
			DataTable table = new DataTable("Customer");
			table.ExtendedProperties["ClassName"] = "CustomerEntity";
			table.ExtendedProperties["Comments"] = "该类的摘要说明";
			table.ExtendedProperties["Active"] = true;
			table.Columns.Add("Id", typeof(int)).ExtendedProperties.Add("Key", "primary");
			table.Columns.Add("Name", typeof(string)).MaxLength = 50;
			table.Columns.Add("Birthday", typeof(DateTime));
			return table;
		}

		/// <summary>OrderLine(Amount Decimal, Note String(20), OrderId and Line the key, last), ClassName OrderLineEntity, active.</summary>
		public static DataTable OrderLine()
		{
			DataTable table = new DataTable("OrderLine");
			table.ExtendedProperties["ClassName"] = "OrderLineEntity";
			table.ExtendedProperties["Comments"] = "该类的摘要说明";
			table.ExtendedProperties["Active"] = true;
			table.Columns.Add("Amount", typeof(decimal));
			table.Columns.Add("Note", typeof(string)).MaxLength = 20;
			table.Columns.Add("OrderId", typeof(int)).ExtendedProperties.Add("Key", "primary");
			table.Columns.Add("Line", typeof(int)).ExtendedProperties.Add("Key", "primary");
			return table;
		}

		public static Setting Setting(string language, string structure)
		{
			return new Setting { Language = language, Struct = structure, Project = "Demo", DBType = "MsSqlServer", DBSrc = "Provider=SQLOLEDB;Data Source=db;Initial Catalog=Shop" };
		}

		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "myaddins-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>An empty project file in a new folder.</summary>
		public static string NewProject(string extension = ".csproj")
		{
			string file = Path.Combine(NewFolder(), "Demo" + extension);
			File.WriteAllText(file, "");
			return file;
		}

		/// <summary>A SQLite file made by the given statements.</summary>
		public static string Database(string folder, params string[] statements)
		{
			string file = Path.Combine(folder, "shop.db");
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
			{
				connection.Open();
				foreach (string sql in statements)
					using (SqliteCommand command = new SqliteCommand(sql, connection))
						command.ExecuteNonQuery();
			}
			return file;
		}
	}
}
