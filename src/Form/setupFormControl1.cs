/*
 * A settings page with controls for language, target project, structure, database type, connection
 * string and the welcome-screen option. Only the project list and the welcome check box get values
 * here; the other controls start empty and are public fields.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MyAddins.Form
{
	/// <summary>
	/// 基本设置:语言、项目、架构、数据库类型与连接字符串。
	/// </summary>
	public class setupFormControl1:System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.ComboBox comboBox1;
		public System.Windows.Forms.ComboBox comboBox2;
		public System.Windows.Forms.ComboBox comboBox3;
		public System.Windows.Forms.ComboBox comboBox4;
		public System.Windows.Forms.TextBox textBox1;
		public System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;

		public setupFormControl1()
		{
			InitializeComponent();
			this.checkBox1.Checked=Setting.GetIsShowWelcome();
		}

		#region 组件设计器生成的代码
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.comboBox3 = new System.Windows.Forms.ComboBox();
			this.comboBox4 = new System.Windows.Forms.ComboBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 11);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 16);
			this.label1.Text = "代码语言:";
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.Items.AddRange(new object[] {"C#.Net","VB.Net"});
			this.comboBox1.Location = new System.Drawing.Point(104, 8);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(200, 20);
			this.comboBox1.TabIndex = 0;
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 43);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 16);
			this.label2.Text = "生成项目:";
			// 
			// comboBox2
			// 
			this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox2.Location = new System.Drawing.Point(104, 40);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new System.Drawing.Size(200, 20);
			this.comboBox2.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 75);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 16);
			this.label3.Text = "代码架构:";
			// 
			// comboBox3
			// 
			this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox3.Items.AddRange(new object[] {"三层架构","ORM 架构"});
			this.comboBox3.Location = new System.Drawing.Point(104, 72);
			this.comboBox3.Name = "comboBox3";
			this.comboBox3.Size = new System.Drawing.Size(200, 20);
			this.comboBox3.TabIndex = 2;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 107);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(88, 16);
			this.label4.Text = "数据库类型:";
			// 
			// comboBox4
			// 
			this.comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox4.Items.AddRange(new object[] {"MsSqlServer","MsAccess"});
			this.comboBox4.Location = new System.Drawing.Point(104, 104);
			this.comboBox4.Name = "comboBox4";
			this.comboBox4.Size = new System.Drawing.Size(200, 20);
			this.comboBox4.TabIndex = 3;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 136);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(200, 16);
			this.label5.Text = "数据库连接字符串:";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(8, 156);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox1.Size = new System.Drawing.Size(296, 88);
			this.textBox1.TabIndex = 4;
			// 
			// checkBox1
			// 
			this.checkBox1.Location = new System.Drawing.Point(8, 256);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(200, 20);
			this.checkBox1.TabIndex = 5;
			this.checkBox1.Text = "启动时显示欢迎画面";
			// 
			// setupFormControl1
			// 
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.comboBox4);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.comboBox3);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.comboBox2);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.label1);
			this.Name = "setupFormControl1";
			this.Size = new System.Drawing.Size(320, 288);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// 按所选语言重新列出解决方案中的项目。
		/// </summary>
		private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The list is cleared first, so a language with no projects leaves it empty, and any
			// earlier project choice is dropped.
			this.comboBox2.Items.Clear();
			if(this.comboBox1.SelectedItem==null)return;
			EnvDTE.Projects projects=Setting.GetProjects(Connect.applicationObject,this.comboBox1.SelectedItem.ToString());
			if(projects==null)return;
			foreach(EnvDTE.Project project in projects)
			{
				// Projects with a null Collection are left out, the same check MenuExplore.SetDte
				// makes.
				if(project.Collection!=null)
				{
					this.comboBox2.Items.Add(project.Name);
				}
			}
		}
	}
}
