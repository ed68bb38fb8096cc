/*
 * Drives the SQL query window against a SQLite file holding one Customer row, Ann: Open builds the
 * database and shows the window, Run submits a statement, and the tests check the grid, the status
 * label and the title. Every test closes the windows it opens, so that later getSqlForm calls
 * return a window instead of null.
 */
using System;
using System.Data;
using MyAddins;
using Xunit;

namespace MyAddins.Tests
{
	/// <summary>The SQL tool on a SQLite database.</summary>
	public class SqlToolTests
	{
		private static Form.execSql Open(out string dbSrc)
		{
			string db = TestData.Database(TestData.NewFolder(), "create table Customer(Id integer primary key, Name varchar(50))", "insert into Customer(Name) values ('Ann')");
			dbSrc = "Provider=SQLOLEDB;\r\nData Source=" + db;
			Form.execSql form = Form.execSql.getSqlForm(dbSrc, Enums.DBType.SqlServer);
			form.Show();
			return form;
		}

		private static void Run(Form.execSql form, string sql)
		{
			form.richTextBox1.Text = sql;
			// Clicking button1 runs the text, and the results show up in dataGridView1 and label1.
			form.button1.PerformClick();
		}

		[Fact]
		public void ASelectFillsTheGrid()
		{
			Form.execSql form = Open(out _);
			try
			{
				Run(form, "select * from Customer");

				DataTable rows = (DataTable)form.dataGridView1.DataSource;
				Assert.Equal("Ann", rows.Rows[0]["Name"]);
				Assert.Equal("共 1 行", form.label1.Text);
				Assert.Equal("Sql查询工具 (SqlServer)", form.Text);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void StatementsWithoutRowsAndErrorsAreReportedInTheWindow()
		{
			Form.execSql form = Open(out _);
			try
			{
				Run(form, "insert into Customer(Name) values ('Bob')");
				Assert.Equal("语句已执行", form.label1.Text);
				Run(form, "select Name from Customer");
				Assert.Equal(2, ((DataTable)form.dataGridView1.DataSource).Rows.Count);

				Run(form, "select * from Nowhere");
				Assert.StartsWith("执行出错:", form.label1.Text);
				// A failed statement clears the grid's data source, so the two rows from the
				// earlier select no longer show.
				Assert.Null(form.dataGridView1.DataSource);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void OneSqlWindowIsOpenAtATime()
		{
			Form.execSql form = Open(out string dbSrc);

			// While the first window is open, a second request returns null.
			Assert.Null(Form.execSql.getSqlForm(dbSrc, Enums.DBType.SqlServer));
			form.Close();
			Form.execSql again = Form.execSql.getSqlForm(dbSrc, Enums.DBType.Access);
			Assert.NotNull(again);
			again.Show();
			again.Close();
		}
	}
}
