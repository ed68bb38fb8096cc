using System;
using System.Data;
using System.Windows.Forms;

namespace MyAddins
{
	/// <summary>Object that provides data access methods to the database.</summary>
	public class Database
	{
		#region 成员声明
		/// <summary>
		/// Shared by GetAllTables and GetTableSchema, which set its connection string from
		/// m_ConnectionString before each open, so a later ConnectionString change takes effect on
		/// the next call.
		/// </summary>
		private System.Data.OleDb.OleDbConnection connection;//连接类
		private string m_ConnectionString;//数据库连接字符串
		#endregion
		#region 构造函数
        /// <summary>Initializes the data access object</summary>
        public Database()
        {
			connection = new System.Data.OleDb.OleDbConnection();
		}
		/// <summary>构造函数</summary>
        public Database(string connectionString) 
		{
			connection = new System.Data.OleDb.OleDbConnection();
			m_ConnectionString = connectionString;
        }
		#endregion

		#region 取得表架构信息
		/// <summary>
		/// 取得所有的表名
		/// </summary>
		/// <returns>返回一个包含所有表名的数据表</returns>
		public DataTable GetAllTables(bool IsMessageBox)
		{
			// The schema rows are read over the shared connection and then closed again before the
			// per-table key check opens its own connection through the adapter.
			connection.ConnectionString = m_ConnectionString;
			connection.Open();
            // The restriction array follows catalog, schema, table name, table type; only the type
            // is fixed, so every base table of every schema is returned and views are left out.
            DataTable objSchemaTable = connection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
            connection.Close();

			System.Data.OleDb.OleDbConnection OleDbCon = new System.Data.OleDb.OleDbConnection(m_ConnectionString);
			System.Data.OleDb.OleDbCommand OleDbComm = new System.Data.OleDb.OleDbCommand();
			System.Data.OleDb.OleDbDataAdapter OleDbAdapter = new System.Data.OleDb.OleDbDataAdapter();
			OleDbComm.Connection =OleDbCon;
			 
			//过滤掉没有主键的表
			for(int i=0;i<objSchemaTable.Rows.Count;i++)
			{
				OleDbComm.CommandText = ColumnLayoutQuery(objSchemaTable.Rows[i]);
				OleDbAdapter.SelectCommand = OleDbComm;
				DataTable table = new DataTable();
				// SchemaType.Source takes the key from the database itself; without a declared
				// primary key PrimaryKey comes back as an empty array.
				OleDbAdapter.FillSchema( table, SchemaType.Source);

                DataColumn[] keys = table.PrimaryKey;
				if(keys.Length==0)
				{
					if(IsMessageBox)
					{
						MessageBox.Show(objSchemaTable.Rows[i]["TABLE_NAME"].ToString() + "表没有设置主键,无法自动生成","错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					// Removing the row shifts the next one into index i, so i is stepped back to
					// test that row too; without it every table right after a skipped one would
					// escape the check.
					objSchemaTable.Rows.RemoveAt(i);
					i--;
				}
			}
			return objSchemaTable;
		}
		/// <summary>
		/// 取得所有的表名
		/// </summary>
		/// <returns>返回一个包含所有表名的数据表</returns>
		public DataTable GetAllTables()
		{
			// The quiet overload: tables without a key are dropped with no message box.
			return GetAllTables(false);
		}
        /// <summary>
        /// 取得指定数据库中的所有表结构信息
        /// </summary>
        public DataSet GetDatabaseSchema(ref ListView listView)
        {
            DataSet schemaDataSet = new DataSet();
			System.Data.OleDb.OleDbConnection OleDbCon = new System.Data.OleDb.OleDbConnection(m_ConnectionString);
			System.Data.OleDb.OleDbCommand OleDbComm = new System.Data.OleDb.OleDbCommand();
			System.Data.OleDb.OleDbDataAdapter OleDbAdapter = new System.Data.OleDb.OleDbDataAdapter();
			OleDbComm.Connection =OleDbCon;

			// The message box is on here, so the user sees each table left out for lack of a
			// primary key.
			DataTable objSchemaTable = GetAllTables(true);
			for(int i=0;i<objSchemaTable.Rows.Count;i++)
			{
				try
				{
					OleDbComm.CommandText = ColumnLayoutQuery(objSchemaTable.Rows[i]);
					OleDbAdapter.SelectCommand = OleDbComm;
					
					DataTable table = new DataTable(objSchemaTable.Rows[i]["TABLE_NAME"].ToString());
					//给每个表设置ClassName属性
					table.ExtendedProperties["ClassName"] = table.TableName + "Entity";
					table.ExtendedProperties["Comments"] = "该类的摘要说明";	
					OleDbAdapter.FillSchema( table, SchemaType.Source);
					// DataSet table names must be unique, so two schema rows with the same
					// TABLE_NAME would make Add throw.
					schemaDataSet.Tables.Add(table);
				
					foreach(System.Data.DataColumn column in table.PrimaryKey)
					{
						// Marks key columns so later code can tell them apart from plain columns
						// by the "Key" property.
						column.ExtendedProperties.Add("Key","primary");
                    }
				}
				catch(Exception ex)
				{
					throw ex;
				}
			}			
			return schemaDataSet;
		}
		/// <summary>
		/// The query that fetches only the column layout of the table in a Tables schema row.
		/// Doubling any closing bracket keeps a name such as "a]b" inside the brackets as "[a]]b]",
		/// and "WHERE 1=-1" matches no row. A table in a named schema is read through that schema;
		/// a provider without schemas gives none.
		/// </summary>
		private static string ColumnLayoutQuery(DataRow schemaRow)
		{
			string schema = schemaRow["TABLE_SCHEMA"].ToString();
			return @"SELECT * FROM " + (schema == "" ? "" : "[" + schema.Replace("]", "]]") + "].") + "[" + schemaRow["TABLE_NAME"].ToString().Replace("]", "]]") + "] WHERE 1=-1";
		}
		/// <summary>
		/// 取得表的架构信息
		/// </summary>
		public DataTable GetTableSchema(string tableName)
		{
			// The restriction array is catalog, schema, table, column; only the table is fixed, so
			// every column of that table comes back, one row each, in any schema holding that
			// name.
			connection.ConnectionString = m_ConnectionString;
			connection.Open();
            DataTable objSchemaTable = connection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Columns, new object[] { null, null, tableName, null });
			connection.Close();

			return objSchemaTable;
		}
		#endregion

		#region 属性
		/// <summary>
		/// 得到数据库的连接字符串
		/// </summary>
		public string ConnectionString
		{
			get{return m_ConnectionString;}
			set{m_ConnectionString=value;}
		}
		#endregion
	}
}
