/*
 * Collects SQL text through AddSP, joining each new piece to the earlier ones with a line break,
 * then runs the whole batch as one command on Connect.setting.DBSrc. A run that succeeds empties
 * the batch; a failure is shown in a message box and the batch stays in place.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace MyAddins
{
	/// <summary>
	/// 执行存储过程的类
	/// </summary>
	public class ExecSP
	{
		string sp = string.Empty;

		public ExecSP()
		{			
		}
		public string AddSP(string sp)
		{
			if(this.sp==string.Empty)
			{
				this.sp = sp;				
			}
			else
			{
				this.sp = this.sp + "\r\n" + sp;				
			}
			// Returns only the piece passed in, not the joined batch.
			return sp;			
		}
		public void Clear()
		{
			sp = string.Empty;
		}
		public void Exec()
		{	
			try
			{
				using(System.Data.OleDb.OleDbConnection connection = new System.Data.OleDb.OleDbConnection(Connect.setting.DBSrc))
				{
					using(System.Data.OleDb.OleDbCommand commandSource = new System.Data.OleDb.OleDbCommand(sp, connection))
					{
						commandSource.CommandType = CommandType.Text;
						
						connection.Open();				
						commandSource.ExecuteNonQuery();
						connection.Close();
					}
				}
				Clear();
			}
			catch(Exception ex)
			{
				MessageBox.Show("自动更新存储过程发生异常,错误原因:" + ex.Message);
			}
		}
	}
}
