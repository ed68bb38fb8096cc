/*
 * Gathers server, database, user and password in four text boxes. When the button is clicked, it
 * writes an OLE DB connection string into textBox1 of the basic settings page on the setupForm
 * passed to the constructor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MyAddins.Form
{
	/// <summary>
	/// 数据库设置:由服务器、数据库、用户与密码拼出连接字符串,写入基本设置页。
	/// </summary>
	public class setupFormControl3:System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Read only in button1_Click, which uses userControl1 for both the database type and the
		/// output box, so it must be set before the button is clicked.
		/// </summary>
		private setupForm form;
		public System.Windows.Forms.TextBox textBox1;
		public System.Windows.Forms.TextBox textBox2;
		public System.Windows.Forms.TextBox textBox3;
		public System.Windows.Forms.TextBox textBox4;
		public System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;

		public setupFormControl3(setupForm form)
		{
			this.form=form;
			InitializeComponent();
		}

		#region 组件设计器生成的代码
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.textBox4 = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 11);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 16);
			this.label1.Text = "Data Source:";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(112, 8);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(192, 21);
			this.textBox1.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 43);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 16);
			this.label2.Text = "Initial Catalog:";
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(112, 40);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(192, 21);
			this.textBox2.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 75);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(96, 16);
			this.label3.Text = "User ID:";
			// 
			// textBox3
			// 
			this.textBox3.Location = new System.Drawing.Point(112, 72);
			this.textBox3.Name = "textBox3";
			this.textBox3.Size = new System.Drawing.Size(192, 21);
			this.textBox3.TabIndex = 2;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 107);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 16);
			this.label4.Text = "Password:";
			// 
			// textBox4
			// 
			this.textBox4.Location = new System.Drawing.Point(112, 104);
			this.textBox4.Name = "textBox4";
			this.textBox4.PasswordChar = '*';
			this.textBox4.Size = new System.Drawing.Size(192, 21);
			this.textBox4.TabIndex = 3;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(184, 140);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(120, 23);
			this.button1.TabIndex = 4;
			this.button1.Text = "生成连接字符串";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// setupFormControl3
			// 
			this.Controls.Add(this.button1);
			this.Controls.Add(this.textBox4);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBox3);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.label1);
			this.Name = "setupFormControl3";
			this.Size = new System.Drawing.Size(320, 288);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// 按基本设置页所选的数据库类型写出 OLE DB 连接字符串。
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			object dbType=form.userControl1.comboBox4.SelectedItem;
			// If no database type has been chosen, an error box is shown and the connection string
			// box keeps its old text.
			if(dbType==null)
			{
				MessageBox.Show("请先在基本设置中选择数据库类型","错误提示",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			// For Access, only the Data Source box is used, as the file path. Every other type
			// gets SQLOLEDB with all four values.
			if(Setting.DBTypeToEnum(dbType.ToString())==Enums.DBType.Access)
			{
				form.userControl1.textBox1.Text="Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+textBox1.Text;
			}
			else
			{
				// Empty boxes still give their keys; for example, a blank catalog yields "Initial
				// Catalog=;".
				form.userControl1.textBox1.Text="Provider=SQLOLEDB;Data Source="+textBox1.Text+";Initial Catalog="+textBox2.Text+";User ID="+textBox3.Text+";Password="+textBox4.Text;
			}
		}
	}
}
