/*
 * Builds SQLite files with TestData.Database, points Database at them through an SQLOLEDB-style
 * connection string, and checks three things: the table list, the column schema, and the DataSet
 * schema with its class, comment and key marks. A second case shows that a missing file surfaces
 * as a DbException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Xunit;

namespace MyAddins.Tests
{
	/// <summary>Database on a SQLite file through the OLE DB stand-in.</summary>
	public class DatabaseTests
	{
		[Fact]
		public void TheSchemaKeepsKeyedTablesAndMarksTheirKeys()
		{
			string db = TestData.Database(TestData.NewFolder(),
				"create table Customer(Id integer primary key, Name varchar(50))",
				"create table Nokey(a int)",
				"create table Orders(OrderId integer, Line integer, Amount decimal, primary key(OrderId, Line))");
			Database database = new Database("Provider=SQLOLEDB;Data Source=" + db + ";Initial Catalog=Shop");

			// Nokey has no primary key and is absent from the list, so only keyed tables are
			// listed, in the order they were created.
			Assert.Equal(new object[] { "Customer", "Orders" }, database.GetAllTables().Rows.Cast<DataRow>().Select(row => row["TABLE_NAME"]));
			Assert.Equal(new object[] { "OrderId", "Line", "Amount" }, database.GetTableSchema("Orders").Rows.Cast<DataRow>().Select(row => row["COLUMN_NAME"]));

			// TestData.Database runs the drop against the database in the same folder. The schema
			// below is read after the drop, so the expected count of 2 holds without depending on
			// how GetDatabaseSchema treats keyless tables.
			TestData.Database(System.IO.Path.GetDirectoryName(db), "drop table Nokey");
			System.Windows.Forms.ListView listView = new System.Windows.Forms.ListView();
			DataSet schema = database.GetDatabaseSchema(ref listView);

			DataTable orders = schema.Tables["Orders"];
			Assert.Equal(2, schema.Tables.Count);
			Assert.Equal("OrdersEntity", orders.ExtendedProperties["ClassName"]);
			Assert.Equal("该类的摘要说明", orders.ExtendedProperties["Comments"]);
			Assert.Equal("primary", orders.Columns["OrderId"].ExtendedProperties["Key"]);
			Assert.Equal("primary", orders.Columns["Line"].ExtendedProperties["Key"]);
			// PropertyCollection returns null for a missing entry, so a non-key column carries no
			// Key mark at all.
			Assert.Null(orders.Columns["Amount"].ExtendedProperties["Key"]);
		}

		[Fact]
		public void AMissingDatabaseFileFailsAsAnOleDbError()
		{
			Database database = new Database("Provider=SQLOLEDB;Data Source=" + TestData.NewFolder() + "/none.db");

			// Construction succeeds; the failure appears only when GetAllTables opens the
			// connection. ThrowsAny accepts any DbException subtype, such as OleDbException.
			Assert.ThrowsAny<DbException>(() => database.GetAllTables());
		}
	}
}
