/*
 * Builds a SQL Server script of stored procedures from the tables of a DataSet. Extended
 * properties on each table and column decide which tables are used and which columns are keys. For
 * each active table, the Setting's BAction flags choose among insert, update, delete, get-by-key
 * and get-all procedures. Each procedure is written as a drop-if-exists batch followed by a CREATE
 * batch. Every piece of procedure text passes through one ExecSP instance, whose Exec is called at
 * each batch end when isExecSP is true. The script goes either to a file that is then added to the
 * EnvDTE project, or to a string returned by getWriteCode.
 */
using System;
using System.Data;
using System.IO;
using EnvDTE;
using MyAddins;

namespace MyAddins
{
	public class SPBuilder
	{

		/// <summary>
		/// Used only when writing to a file, to add the script to the project's items. It is null
		/// after the parameterless constructor, so WriteCode() needs the four-argument constructor.
		/// </summary>
		private Project project;

		/// <summary>
		/// Holds the tables to generate for. getWriteCode replaces it, and neither constructor
		/// fills it.
		/// </summary>
		public DataSet dataSet = new DataSet();
		/// <summary>
		/// Joined directly to the file name with no separator added, so a folder path must end with
		/// its separator.
		/// </summary>
		private string filepath = string.Empty;
		/// <summary>
		/// When true, Exec is called on the ExecSP at the end of each drop batch and each create
		/// batch.
		/// </summary>
		private bool isExecSP=false;
		private Setting setting=new Setting();
		public SPBuilder(Setting setting,string filepath,bool isExecSP,ref Project project)
		{
			this.setting=setting;
			this.filepath=filepath;
			this.project=project;
			this.isExecSP=isExecSP;
		}

		/// <summary>
		/// Leaves the default Setting, an empty path, no project and isExecSP false, which is
		/// enough for getWriteCode because it writes to a string.
		/// </summary>
		public SPBuilder()
		{
		}

		/// <summary>
		/// Stores the given DataSet and returns the whole script as text, without touching the file
		/// system or the project.
		/// </summary>
		public string getWriteCode(DataSet dataSet)
		{
			this.dataSet = dataSet;
			string spCode;
			this.WriteCode(true, out spCode);

			return spCode;
		}

		/// <summary>
		/// Writes the script to the file and adds it to the project; the text is not returned.
		/// </summary>
		public void WriteCode()
		{
			string spCode;
			this.WriteCode(false, out spCode);
		}
	
		/// <summary>
		/// When isOut is true, the script goes to a StringWriter and its text comes back in spCode.
		/// When false, it goes to a file that FileMode.Create overwrites, and spCode stays empty.
		/// </summary>
		public void WriteCode(bool isOut , out string spCode)
		{
			spCode = string.Empty;
			TextWriter tw;

			string filename = string.Empty;
			if(!isOut)
			{
				filename = this.filepath+"StoredProcedure.Sql";
				tw=new StreamWriter(new FileStream(filename,FileMode.Create));
			}
			else
			{
				tw = new StringWriter();
			}

			// The header is written once for the whole script and, like every GO and SET line,
			// does not pass through execSP.AddSP.
			tw.WriteLine("SET QUOTED_IDENTIFIER ON");
			tw.WriteLine("GO");
			tw.WriteLine("SET ANSI_NULLS OFF");
			tw.WriteLine("GO");
			tw.WriteLine("");

			// One ExecSP instance is shared by every table and procedure in the run.
			ExecSP execSP=new ExecSP();

			foreach(DataTable dt in this.dataSet.Tables)
			{
				// Convert.ToBoolean returns false for a missing property, so a table without an
				// Active flag is skipped.
				if(System.Convert.ToBoolean(dt.ExtendedProperties["Active"]))
				{
					// BAction[2] has no procedure of its own: the delete procedure serves both
					// deletes, so it is produced when either index 2 or 3 is set.
					// The last non-key column ends the column lists and the last key column ends
					// the key lists; each other item is followed by its separator.
					int lastField=0;
					// Both hold 1-based positions and stay 0 when the table has no column of that
					// kind. Example: columns Id (key), Name and Age give lastField 3 and lastKey
					// 1.
					int lastKey=0;
					for(int i=1;i<=dt.Columns.Count;i++)
					{
						// Any non-null Key property marks a key column, whatever its value.
						if(dt.Columns[i-1].ExtendedProperties["Key"]==null)
						{
							lastField=i;
						}
						else
						{
							lastKey=i;
						}
					}
					if(setting.BAction[0])
					{
						string procName="Sp_Save"+dt.ExtendedProperties["ClassName"].ToString();
					
						tw.WriteLine(execSP.AddSP("--保存一个"+dt.ExtendedProperties["ClassName"].ToString()+"记录"));
						// Drops any existing procedure of the same name first, so rerunning the
						// script recreates it instead of failing on CREATE.
						tw.WriteLine(execSP.AddSP("if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].["+procName+"]') and OBJECTPROPERTY(id, N'IsProcedure') = 1)"));
						tw.WriteLine(execSP.AddSP("drop procedure [dbo].["+procName+"]"));

						// Exec is called at the same point where the script ends the batch with
						// GO.
						if(this.isExecSP)
						{
							execSP.Exec();
						}

						tw.WriteLine("GO");

						tw.WriteLine(execSP.AddSP("CREATE PROCEDURE "+procName));

						// Key columns are not parameters here; the last non-key one takes no comma.
						for(int i=1;i<=dt.Columns.Count;i++)
						{
							DataColumn dc=dt.Columns[i-1];
							if(dc.ExtendedProperties["Key"]==null)
							{
								if(i==lastField)
								{
									// Every procedure gets its parameter types from
									// Setting.GetSqlDbType with false as the second argument.
									tw.WriteLine(execSP.AddSP("@"+dc.Caption+"\t"+Setting.GetSqlDbType(dc,false)));
								}
								else
								{
									tw.WriteLine(execSP.AddSP("@"+dc.Caption+"\t"+Setting.GetSqlDbType(dc,false)+","));
								}
							}
						}
						tw.WriteLine(execSP.AddSP("AS"));
				
						tw.Write(execSP.AddSP("insert into ["+dt.TableName+"] ("));

						// Same rule as the parameters: the last non-key column closes the list with
						// ")". Key columns are left out because they take no value on insert.
						for(int i=1;i<=dt.Columns.Count;i++)
						{
							DataColumn dc=dt.Columns[i-1];
							if(dc.ExtendedProperties["Key"]==null)
							{
								if(i==lastField)
								{
									tw.Write(execSP.AddSP("["+dc.Caption+"])"));
								}
								else
								{
									tw.Write(execSP.AddSP("["+dc.Caption+"],"));
								}
							}
						}

						// Example with Id (key), Name and Age: insert into [T] ([Name],[Age])
						// values (@Name,@Age).
						tw.Write(execSP.AddSP(" values ("));

						for(int i=1;i<=dt.Columns.Count;i++)
						{
							DataColumn dc=dt.Columns[i-1];
							if(dc.ExtendedProperties["Key"]==null)
							{
								if(i==lastField)
								{
									tw.Write(execSP.AddSP("@"+dc.Caption+")\r\n"));
								}
								else
								{
									tw.Write(execSP.AddSP("@"+dc.Caption+","));
								}
							}
						}
						if(this.isExecSP)
						{
							execSP.Exec();
						}
						// Each procedure ends by turning QUOTED_IDENTIFIER off and ANSI_NULLS on,
						// the reverse of the header settings.
						tw.WriteLine("GO");
						tw.WriteLine("SET QUOTED_IDENTIFIER OFF");
						tw.WriteLine("GO");
						tw.WriteLine("SET ANSI_NULLS ON");
						tw.WriteLine("GO");

						tw.WriteLine("");
					}
					if(setting.BAction[1])
					{
						string procName="Sp_Update"+dt.ExtendedProperties["ClassName"].ToString();
					
						tw.WriteLine(execSP.AddSP("--编辑一条"+dt.ExtendedProperties["ClassName"].ToString()+"记录"));
						tw.WriteLine(execSP.AddSP("if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].["+procName+"]') and OBJECTPROPERTY(id, N'IsProcedure') = 1)"));
						tw.WriteLine(execSP.AddSP("drop procedure [dbo].["+procName+"]"));

						if(this.isExecSP)
						{
							execSP.Exec();
						}

						tw.WriteLine("GO");

						tw.WriteLine(execSP.AddSP("CREATE PROCEDURE "+procName));

						// Unlike the save procedure, every column becomes a parameter, keys
						// included, because the where clause needs the keys. The comma is dropped
						// after the last column by position, not after lastField.
						for(int i=1;i<=dt.Columns.Count;i++)
						{
							DataColumn dc=dt.Columns[i-1];
							if(i==dt.Columns.Count)
							{
								tw.WriteLine(execSP.AddSP("@"+dc.Caption+"\t"+Setting.GetSqlDbType(dc,false)));
							}
							else
							{
								tw.WriteLine(execSP.AddSP("@"+dc.Caption+"\t"+Setting.GetSqlDbType(dc,false)+","));
							}
						}
						tw.WriteLine(execSP.AddSP("AS"));
						tw.Write(execSP.AddSP("update ["+dt.TableName+"] set "));

						// Example with Id (key), Name and Age: update [T] set
						// [Name]=@Name,[Age]=@Age where [Id]=@Id.
						for(int i=1;i<=dt.Columns.Count;i++)
						{
							DataColumn dc=dt.Columns[i-1];
							if(dc.ExtendedProperties["Key"]==null)
							{
								if(i==lastField)
								{
									// The " where " joining text follows the last non-key column.
									tw.Write(execSP.AddSP("["+dc.Caption+"]=@"+dc.Caption+" where "));
								}
								else
								{
									tw.Write(execSP.AddSP("["+dc.Caption+"]=@"+dc.Caption+","));
								}
							}
						}
						// The key conditions are joined by " and "; the last one ends the line.
						for(int i=1;i<=dt.Columns.Count;i++)
						{
							DataColumn dc=dt.Columns[i-1];
							if(dc.ExtendedProperties["Key"]!=null)
							{
								tw.Write(execSP.AddSP("["+dc.Caption+"]=@"+dc.Caption+(i==lastKey?"\r\n":" and ")));
							}
						}
						if(this.isExecSP)
						{
							execSP.Exec();
						}
						tw.WriteLine("GO");
						tw.WriteLine("SET QUOTED_IDENTIFIER OFF");
						tw.WriteLine("GO");
						tw.WriteLine("SET ANSI_NULLS ON");
						tw.WriteLine("GO");

						tw.WriteLine("");
					}
					if(setting.BAction[2]||setting.BAction[3])
					{
						string procName="Sp_Delete"+dt.ExtendedProperties["ClassName"].ToString();
					
						tw.WriteLine(execSP.AddSP("--删除一条"+dt.ExtendedProperties["ClassName"].ToString()+"记录"));
						tw.WriteLine(execSP.AddSP("if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].["+procName+"]') and OBJECTPROPERTY(id, N'IsProcedure') = 1)"));
						tw.WriteLine(execSP.AddSP("drop procedure [dbo].["+procName+"]"));

						if(this.isExecSP)
						{
							execSP.Exec();
						}

						tw.WriteLine("GO");

						tw.WriteLine(execSP.AddSP("CREATE PROCEDURE "+procName));

						// Only key columns become parameters, and every key except the one at
						// lastKey is followed by a comma.
						for(int i=1;i<=dt.Columns.Count;i++)
						{
							DataColumn dc=dt.Columns[i-1];
							if(dc.ExtendedProperties["Key"]!=null)
							{
								tw.WriteLine(execSP.AddSP("@"+dc.Caption+"\t"+Setting.GetSqlDbType(dc,false)+(i==lastKey?"":",")));
							}
						}
						tw.WriteLine(execSP.AddSP("AS"));

						// One delete statement filters on all key columns together.
						tw.Write(execSP.AddSP("delete from ["+dt.TableName+"] where "));
						// Example with keys A and B: delete from [T] where [A] = @A and [B] = @B.
						for(int i=1;i<=dt.Columns.Count;i++)
						{
							DataColumn dc=dt.Columns[i-1];
							if(dc.ExtendedProperties["Key"]!=null)
							{
								tw.Write(execSP.AddSP("["+dc.Caption+"] = @"+dc.Caption+(i==lastKey?"\r\n":" and ")));
							}
						}
						if(this.isExecSP)
						{
							execSP.Exec();
						}
						tw.WriteLine("GO");
						tw.WriteLine("SET QUOTED_IDENTIFIER OFF");
						tw.WriteLine("GO");
						tw.WriteLine("SET ANSI_NULLS ON");
						tw.WriteLine("GO");
						tw.WriteLine("");
					}
					if(setting.BAction[4])
					{
						// Shares the Sp_Get prefix with the get-all procedure, whose name differs
						// only by a trailing s.
						string procName="Sp_Get"+dt.ExtendedProperties["ClassName"].ToString();
					
						tw.WriteLine(execSP.AddSP("--通过主键获取"+dt.ExtendedProperties["ClassName"].ToString()+"一条记录"));
						tw.WriteLine(execSP.AddSP("if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].["+procName+"]') and OBJECTPROPERTY(id, N'IsProcedure') = 1)"));
						tw.WriteLine(execSP.AddSP("drop procedure [dbo].["+procName+"]"));

						if(this.isExecSP)
						{
							execSP.Exec();
						}

						tw.WriteLine("GO");

						tw.WriteLine(execSP.AddSP("CREATE PROCEDURE "+procName));

						// Builds the same key-only parameter list as the delete procedure.
						for(int i=1;i<=dt.Columns.Count;i++)
						{
							DataColumn dc=dt.Columns[i-1];
							if(dc.ExtendedProperties["Key"]!=null)
							{
								tw.WriteLine(execSP.AddSP("@"+dc.Caption+"\t"+Setting.GetSqlDbType(dc,false)+(i==lastKey?"":",")));
							}
						}
						tw.WriteLine(execSP.AddSP("AS"));

						tw.Write(execSP.AddSP("select * from ["+dt.TableName+"] where "));
						for(int i=1;i<=dt.Columns.Count;i++)
						{
							DataColumn dc=dt.Columns[i-1];
							if(dc.ExtendedProperties["Key"]!=null)
							{
								tw.Write(execSP.AddSP("["+dc.Caption+"] = @"+dc.Caption+(i==lastKey?"\r\n":" and ")));
							}
						}
						if(this.isExecSP)
						{
							execSP.Exec();
						}
						tw.WriteLine("GO");
						tw.WriteLine("SET QUOTED_IDENTIFIER OFF");
						tw.WriteLine("GO");
						tw.WriteLine("SET ANSI_NULLS ON");
						tw.WriteLine("GO");
						tw.WriteLine("");
					}
					if(setting.BAction[5])
					{
						string procName="Sp_Get"+dt.ExtendedProperties["ClassName"].ToString()+"s";
					
						tw.WriteLine(execSP.AddSP("--获取所有的"+dt.ExtendedProperties["ClassName"].ToString()+"记录"));
						tw.WriteLine(execSP.AddSP("if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].["+procName+"]') and OBJECTPROPERTY(id, N'IsProcedure') = 1)"));
						tw.WriteLine(execSP.AddSP("drop procedure [dbo].["+procName+"]"));

						if(this.isExecSP)
						{
							execSP.Exec();
						}

						tw.WriteLine("GO");

						// Takes no parameters, so lastField and lastKey play no part in this
						// procedure.
						tw.WriteLine(execSP.AddSP("CREATE PROCEDURE "+procName));

						tw.WriteLine(execSP.AddSP("AS"));

						// The select-all statement is written once, whatever the keys.
						tw.WriteLine(execSP.AddSP("select * from ["+dt.TableName+"]"));
						if(this.isExecSP)
						{
							execSP.Exec();
						}
						tw.WriteLine("GO");
						tw.WriteLine("SET QUOTED_IDENTIFIER OFF");
						tw.WriteLine("GO");
						tw.WriteLine("SET ANSI_NULLS ON");
						tw.WriteLine("GO");
						tw.WriteLine("");
					}
				}
			}

			if(!isOut)
			{
				// Closing flushes and releases the file before AddFromFile adds it to the project.
				tw.Close();
				this.project.ProjectItems.AddFromFile(filename);
			}
			else
			{
				// The StringWriter's ToString returns all the text written to it.
				spCode = tw.ToString();
			}
		}
	}
}
