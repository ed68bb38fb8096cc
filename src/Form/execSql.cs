/*
 * A query window that runs the typed SQL on the configured connection and shows any result set in
 * a read-only grid, with the row count or the error shown below it. A static counter allows only
 * one window at a time: the constructor raises it, the Closed handler lowers it, and getSqlForm
 * creates a window only while it is zero.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.OleDb;
using MyAddins.SyntaxTools;

namespace MyAddins.Form
{
	/// <summary>
	/// Sql 查询工具:在设置的数据库上执行输入的 Sql 语句。
	/// </summary>
	public class execSql:System.Windows.Forms.Form
	{
		private static int SqlFormNumber=0;
		private string dbSrc;
		public System.Windows.Forms.RichTextBox richTextBox1;
		public System.Windows.Forms.Button button1;
		public System.Windows.Forms.DataGridView dataGridView1;
		public System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panel1;

		/// <summary>
		/// 只能由 getSqlForm 创建,同一时间只开一个窗口。
		/// </summary>
		private execSql(string dbSrc,Enums.DBType dbType)
		{
			InitializeComponent();
			this.dbSrc=dbSrc;
			this.Text="Sql查询工具 ("+dbType.ToString()+")";
			// The count rises as soon as a window is created, whether or not it is shown.
			SqlFormNumber++;
		}

		/// <summary>
		/// 已有窗口打开时返回 null。
		/// </summary>
		public static execSql getSqlForm(string dbSrc,Enums.DBType dbType)
		{
			// A null result means a window is already open, so callers must check for it.
			if(SqlFormNumber==0)return new execSql(dbSrc,dbType);
			else return null;
		}

		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// richTextBox1
			// 
			this.richTextBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.richTextBox1.Font = new System.Drawing.Font("Courier New", 9F);
			this.richTextBox1.Location = new System.Drawing.Point(8, 8);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new System.Drawing.Size(504, 112);
			this.richTextBox1.TabIndex = 0;
			this.richTextBox1.TextChanged += new System.EventHandler(this.richTextBox1_TextChanged);
			// 
			// button1
			// 
			this.button1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.button1.Location = new System.Drawing.Point(520, 8);
			this.button1.Name = "button1";
			this.button1.TabIndex = 1;
			this.button1.Text = "执行";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.label1.Location = new System.Drawing.Point(8, 128);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(584, 32);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.button1);
			this.panel1.Controls.Add(this.richTextBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(600, 164);
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.TabIndex = 2;
			// 
			// execSql
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(600, 420);
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.panel1);
			this.Name = "execSql";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Closed += new System.EventHandler(this.execSql_Closed);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void richTextBox1_TextChanged(object sender, System.EventArgs e)
		{
			// Recolours the whole text with the SQL keyword list on every change.
			SyntaxColor.Colour(this.richTextBox1,SyntaxColor.SqlKeywords,true);
		}

		/// <summary>
		/// 执行 Sql 语句:有结果集时显示在表格中,否则报告语句已执行;数据库的错误显示在下方。
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			if(this.richTextBox1.Text.Trim()==string.Empty)
			{
				MessageBox.Show("请输入要执行的Sql语句","错误提示",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			this.label1.ForeColor=Color.Black;
			try
			{
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				DataTable table=new DataTable();
				// Line breaks are stripped from the connection string, so a string typed over
				// several lines in the multiline settings box still works.
				using(OleDbConnection connection=new OleDbConnection(this.dbSrc.Replace("\r\n","")))
				{
					OleDbDataAdapter adapter=new OleDbDataAdapter(this.richTextBox1.Text,connection);
					// Fill opens and closes the connection itself. A statement with no result set,
					// such as an UPDATE, leaves the table with no columns.
					adapter.Fill(table);
				}
				this.dataGridView1.DataSource=table;
				// A query that returns zero rows still has columns, so it shows "共 0 行" rather
				// than "语句已执行".
				if(table.Columns.Count==0)
					this.label1.Text="语句已执行";
				else
					this.label1.Text="共 "+table.Rows.Count+" 行";
			}
			catch(Exception ex)
			{
				this.dataGridView1.DataSource=null;
				this.label1.ForeColor=Color.Red;
				this.label1.Text="执行出错:"+ex.Message;
			}
			finally
			{
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// 关闭后 getSqlForm 又可以打开新窗口。
		/// </summary>
		private void execSql_Closed(object sender, System.EventArgs e)
		{
			SqlFormNumber--;
		}
	}
}
