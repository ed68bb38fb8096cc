// Stand-in for System.Data.OleDb, which Mono does not implement ("OleDb is not implemented", and
// the connection's finalizer then ends the process). Compiled into the add-in on non-Windows
// builds only, where its types take the place of System.Data's. It hands on to Mono.Data.Sqlite:
// the connection string's Data Source is the SQLite file that stands in for the SQL Server or
// Access database, and the other keys are ignored. Only the members the add-in calls.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbException : DbException
	{
		internal OleDbException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	public static class OleDbSchemaGuid
	{
		public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
		public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
	}

	public sealed class OleDbConnection : IDisposable
	{
		internal readonly SqliteConnection Inner = new SqliteConnection();

		public OleDbConnection()
		{
		}

		public OleDbConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; set; }

		/// <summary>The SQLite file named by Data Source; a missing file fails as a wrong connection string does.</summary>
		public void Open()
		{
			if (Inner.State == ConnectionState.Open)
				return;
			string file = null;
			foreach (string pair in (ConnectionString ?? "").Split(';'))
			{
				int equals = pair.IndexOf('=');
				if (equals > 0 && pair.Substring(0, equals).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
					file = pair.Substring(equals + 1).Trim();
			}
			if (string.IsNullOrEmpty(file) || !File.Exists(file))
				throw new OleDbException("数据库文件不存在: " + file, null);
			Inner.ConnectionString = "Data Source=" + file;
			try
			{
				Inner.Open();
			}
			catch (SqliteException ex)
			{
				throw new OleDbException(ex.Message, ex);
			}
		}

		public void Close() => Inner.Close();

		public void Dispose() => Inner.Dispose();

		/// <summary>
		/// Tables: restrictions catalog, schema, table, type ("TABLE" or "VIEW"); gives TABLE_NAME and
		/// TABLE_TYPE. Columns: restrictions catalog, schema, table, column; gives TABLE_NAME and
		/// COLUMN_NAME in column order.
		/// </summary>
		public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
		{
			string tableName = Restriction(restrictions, 2);
			string tableType = schema == OleDbSchemaGuid.Tables ? Restriction(restrictions, 3) : null;
			DataTable tables = Rowset("Tables", "TABLE_TYPE");
			using (SqliteCommand command = new SqliteCommand("SELECT name, upper(type) FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%' ORDER BY name", Inner))
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					if ((tableName == null || tableName == reader.GetString(0)) && (tableType == null || tableType == reader.GetString(1)))
						tables.Rows.Add(null, null, reader.GetString(0), reader.GetString(1));
				}
			}
			if (schema == OleDbSchemaGuid.Tables)
				return tables;
			if (schema != OleDbSchemaGuid.Columns)
				throw new OleDbException("不支持的架构: " + schema, null);

			string columnName = Restriction(restrictions, 3);
			DataTable columns = Rowset("Columns", "COLUMN_NAME");
			foreach (DataRow table in tables.Rows)
			{
				using (SqliteCommand command = new SqliteCommand("SELECT name FROM pragma_table_info(@table) ORDER BY cid", Inner))
				{
					command.Parameters.AddWithValue("@table", table["TABLE_NAME"]);
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							if (columnName == null || columnName == reader.GetString(0))
								columns.Rows.Add(null, null, table["TABLE_NAME"], reader.GetString(0));
						}
					}
				}
			}
			return columns;
		}

		private static DataTable Rowset(string name, string lastColumn)
		{
			DataTable rowset = new DataTable(name);
			foreach (string column in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", lastColumn })
				rowset.Columns.Add(column);
			return rowset;
		}

		private static string Restriction(object[] restrictions, int index)
		{
			return restrictions != null && index < restrictions.Length ? restrictions[index] as string : null;
		}
	}

	public sealed class OleDbCommand : IDisposable
	{
		public OleDbCommand()
		{
		}

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
		}

		public string CommandText { get; set; }

		public CommandType CommandType { get; set; } = CommandType.Text;

		public OleDbConnection Connection { get; set; }

		internal SqliteCommand Build()
		{
			return new SqliteCommand(CommandText, Connection.Inner) { CommandType = CommandType };
		}

		public int ExecuteNonQuery()
		{
			using (SqliteCommand command = Build())
			{
				try
				{
					return command.ExecuteNonQuery();
				}
				catch (SqliteException ex)
				{
					throw new OleDbException(ex.Message, ex);
				}
			}
		}

		public void Dispose()
		{
		}
	}

	public sealed class OleDbDataAdapter
	{
		public OleDbDataAdapter()
		{
		}

		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
		{
			SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
		}

		public OleDbCommand SelectCommand { get; set; }

		/// <summary>Opens the connection when it is closed and closes it again, as DbDataAdapter does.</summary>
		private T Run<T>(Func<SqliteDataAdapter, T> action)
		{
			OleDbConnection connection = SelectCommand.Connection;
			bool wasOpen = connection.Inner.State == ConnectionState.Open;
			connection.Open();
			try
			{
				using (SqliteCommand command = SelectCommand.Build())
				using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
					return action(adapter);
			}
			catch (SqliteException ex)
			{
				throw new OleDbException(ex.Message, ex);
			}
			finally
			{
				if (!wasOpen)
					connection.Close();
			}
		}

		public DataTable[] FillSchema(DataTable dataTable, SchemaType schemaType)
		{
			return new[] { Run(adapter => adapter.FillSchema(dataTable, schemaType)) };
		}

		public int Fill(DataTable dataTable)
		{
			return Run(adapter => adapter.Fill(dataTable));
		}
	}
}
