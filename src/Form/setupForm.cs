/*
 * Shows a settings dialog for the add-in. A tree on the left picks which of four option pages
 * appears in the right panel, and on load the pages are filled from the shared Connect.setting
 * object. Both buttons first run checkData, which validates the pages, test-opens the OleDb
 * connection string and writes the values back into Connect.setting and the menu explorer. Save
 * then persists through Setting.saveSetting, while Generate resets the explorer's output, may add
 * an ORM reference, and closes. A static counter allows only one open instance through
 * getSetupForm.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.OleDb;
namespace MyAddins.Form
{
	/// <summary>
	/// setupForm 的摘要说明。
	/// </summary>
	public class setupForm:System.Windows.Forms.Form
	{
		public System.Windows.Forms.TreeView treeView1;
		/// <summary>
		/// Number of live instances: the constructor increments it and setupForm_Closed decrements
		/// it, and getSetupForm refuses to create a form while it is nonzero.
		/// </summary>
		private static int SetupFormNumber=0;
		private System.ComponentModel.Container components = null;
		public setupFormControl1 userControl1=new setupFormControl1();
		public setupFormControl2 userControl2 =new setupFormControl2();
		/// <summary>
		/// Not created inline like the other pages, because its constructor takes this form and
		/// must run after InitializeComponent.
		/// </summary>
		public setupFormControl3 userControl3;

		public setupFormControl4 userControl4=new setupFormControl4();
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		public System.Windows.Forms.Panel panel1;
		/// <summary>
		/// Private, so new instances come only through getSetupForm and its single-instance check.
		/// </summary>
		private setupForm()
		{
			InitializeComponent();

			userControl3 = new setupFormControl3(this);
			SettingsTreeNode[] child;

			SettingsTreeNode root;

			// The array order is the order of the pages in the tree, and each node carries the
			// page control that AfterSelect puts into panel1.
			child = new SettingsTreeNode[] {
											new SettingsTreeNode(userControl1, "基本设置"), 
											new SettingsTreeNode(userControl2, "生成设置"),
											new SettingsTreeNode(userControl4, "命名空间"),
											new SettingsTreeNode(userControl3, "数据库设置")};


			// When a selected node's Control is null, AfterSelect falls back to userControl1.
			root = new SettingsTreeNode("用户选项", child);


			treeView1.Nodes.Add(root);

			// Expand the first level
			root.Expand();
			// Shows the first page before the user selects anything in the tree.
			this.panel1.Controls.Add(userControl1);
			SetupFormNumber++;
		}
		public static setupForm getSetupForm()
		{
			// Returns null while another instance is open, so callers must check for null before
			// showing the form.
			if(SetupFormNumber==0)return new setupForm();
			else return null;
		}
		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.panel1 = new System.Windows.Forms.Panel();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.ImageIndex = -1;
			this.treeView1.Location = new System.Drawing.Point(8, 8);
			this.treeView1.Name = "treeView1";
			this.treeView1.SelectedImageIndex = -1;
			this.treeView1.Size = new System.Drawing.Size(128, 320);
			this.treeView1.TabIndex = 16;
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(144, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(320, 288);
			this.panel1.TabIndex = 17;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(296, 320);
			this.button1.Name = "button1";
			this.button1.TabIndex = 18;
			this.button1.Text = "保存设置";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(384, 320);
			this.button2.Name = "button2";
			this.button2.TabIndex = 19;
			this.button2.Text = "生成代码";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// setupForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(480, 349);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.treeView1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "setupForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "自动生成代码设置";
			this.Load+=new EventHandler(setupForm_Load);
			this.Closed += new System.EventHandler(this.setupForm_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Pages are bound only when checkSetting returns true; otherwise they keep their designer
		/// defaults.
		/// </summary>
		public void setupForm_Load(object sender, EventArgs e)
		{
			if(Connect.setting.checkSetting()==true)Databind();
		}

		private void Databind()
		{
			userControl1.comboBox1.SelectedItem=Connect.setting.Language;
			userControl1.comboBox2.SelectedItem=Connect.setting.Project;
			userControl1.comboBox3.SelectedItem=Connect.setting.Struct;
			userControl1.comboBox4.SelectedItem=Connect.setting.DBType;
			userControl1.textBox1.Text=Connect.setting.DBSrc;			
			// The BFile and BAction indices map to checkboxes in a non-sequential order (BFile[3]
			// is checkBox11, BAction[3] is checkBox10). checkData writes back with the same
			// mapping, so both places must change together.
			userControl2.checkBox1.Checked=Connect.setting.BFile[0];
			userControl2.checkBox2.Checked=Connect.setting.BFile[1];
			userControl2.checkBox3.Checked=Connect.setting.BFile[2];
			userControl2.checkBox11.Checked=Connect.setting.BFile[3];
			userControl2.checkBox12.Checked=Connect.setting.BFile[4];
			userControl2.checkBox13.Checked=Connect.setting.BFile[5];
			userControl2.checkBox4.Checked=Connect.setting.BAction[0];
			userControl2.checkBox5.Checked=Connect.setting.BAction[1];
			userControl2.checkBox6.Checked=Connect.setting.BAction[2];
			userControl2.checkBox10.Checked=Connect.setting.BAction[3];
			userControl2.checkBox7.Checked=Connect.setting.BAction[4];
			userControl2.checkBox8.Checked=Connect.setting.BAction[5];
			BindUsingNameSpaces();
		}
		public void BindUsingNameSpaces()
		{
			userControl4.textBox1.Text=Connect.setting.EntityNameSpace;
			userControl4.textBox3.Text=Connect.setting.EntityActionNameSpace;
			userControl4.textBox4.Text=Connect.setting.DBProviderNameSpace;
			userControl4.textBox5.Text=Connect.setting.DBActionNameSpace;
			// Cleared first so that calling this again does not duplicate the entries.
			userControl4.listBox1.Items.Clear();
			foreach(string s in Connect.setting.UsingNameSpaces)
			{
				userControl4.listBox1.Items.Add(s);
			}
		}
		/// <summary>
		/// Returns false for an empty required field, a failed OleDb open or any other exception,
		/// which is shown; the page values are copied into Connect.setting only after the
		/// connection test succeeds.
		/// </summary>
		private bool checkData()
		{
			//检查界面数据
			try
			{
				if(userControl1.comboBox1.SelectedIndex==-1)
				{
					MessageBox.Show("请选择生成的代码语言","错误提示",MessageBoxButtons.OK,MessageBoxIcon.Error);							
					return false;
				}
				if(userControl1.comboBox2.SelectedIndex==-1)
				{
					MessageBox.Show("请选择生成的项目文件","错误提示",MessageBoxButtons.OK,MessageBoxIcon.Error);							
					return false;
				}
				if(userControl1.comboBox3.SelectedIndex==-1)
				{
					MessageBox.Show("请选择生成的代码架构","错误提示",MessageBoxButtons.OK,MessageBoxIcon.Error);							
					return false;
				}
				if(userControl1.comboBox4.SelectedIndex==-1)
				{
					MessageBox.Show("请选择数据库连接方式","错误提示",MessageBoxButtons.OK,MessageBoxIcon.Error);							
					return false;
				}
				if(userControl1.textBox1.Text==string.Empty)
				{
					MessageBox.Show("请输入数据库连接字符串","错误提示",MessageBoxButtons.OK,MessageBoxIcon.Error);							
					return false;
				}
				// Opened only as a test and closed in finally; the connection is not kept.
				OleDbConnection conn=new OleDbConnection();
				// Line breaks are stripped for the test only, while DBSrc is later assigned the
				// unmodified text.
				conn.ConnectionString=userControl1.textBox1.Text.Replace("\r\n","");
				try
				{
					this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
					conn.Open();
				}
				catch(System.Data.OleDb.OleDbException err)
				{
					// SelectedItem cannot be null here, because an empty comboBox4 selection has
					// already returned false.
					MessageBox.Show(userControl1.comboBox4.SelectedItem.ToString()+"连接字符串错误:"+err.Message,"错误提示",MessageBoxButtons.OK,MessageBoxIcon.Error);							
					return false;
				}
				finally
				{
					this.Cursor = System.Windows.Forms.Cursors.Default;
					conn.Close();
				}
				Connect.setting.Language=userControl1.comboBox1.SelectedItem.ToString();
				Connect.setting.Project=userControl1.comboBox2.SelectedItem.ToString();
				Connect.setting.Struct=userControl1.comboBox3.SelectedItem.ToString();
				Connect.setting.DBType=userControl1.comboBox4.SelectedItem.ToString();
				Connect.setting.DBSrc=userControl1.textBox1.Text;
				// The welcome flag goes through a static Setting method rather than into
				// Connect.setting.
				Setting.SetIsShowWelcome(userControl1.checkBox1.Checked);				
				Connect.setting.BFile[0]=userControl2.checkBox1.Checked;
				Connect.setting.BFile[1]=userControl2.checkBox2.Checked;
				Connect.setting.BFile[2]=userControl2.checkBox3.Checked;
				Connect.setting.BFile[3]=userControl2.checkBox11.Checked; 
				Connect.setting.BFile[4]=userControl2.checkBox12.Checked;
				Connect.setting.BFile[5]=userControl2.checkBox13.Checked;
				Connect.setting.BAction[0]=userControl2.checkBox4.Checked;
				Connect.setting.BAction[1]=userControl2.checkBox5.Checked;
				Connect.setting.BAction[2]=userControl2.checkBox6.Checked;
				Connect.setting.BAction[3]=userControl2.checkBox10.Checked;
				Connect.setting.BAction[4]=userControl2.checkBox7.Checked;
				Connect.setting.BAction[5]=userControl2.checkBox8.Checked;
				// An empty namespace box keeps the previous value instead of clearing it.
				if(userControl4.textBox1.Text!=string.Empty)Connect.setting.EntityNameSpace=userControl4.textBox1.Text;
				if(userControl4.textBox3.Text!=string.Empty)Connect.setting.EntityActionNameSpace=userControl4.textBox3.Text;
				if(userControl4.textBox4.Text!=string.Empty)Connect.setting.DBProviderNameSpace=userControl4.textBox4.Text;
				if(userControl4.textBox5.Text!=string.Empty)Connect.setting.DBActionNameSpace=userControl4.textBox5.Text;

				//界面数据检查完成
				//菜单界面数据设置
				Connect.menuExplore.windowExplorer=Connect.windowExplorer;
				// Passes the current settings to the menu explorer so that its two combo boxes can
				// mirror Language and Struct.
				Connect.menuExplore.setting=Connect.setting;
				Connect.menuExplore.comboBox1.SelectedItem=Connect.setting.Language;
				Connect.menuExplore.comboBox2.SelectedItem=Connect.setting.Struct;
				//菜单界面数据检查完成
				return true;
			}
			catch(System.Exception err)
			{
				// Catches anything not handled above, including non-OleDb exceptions thrown by
				// conn.Open.
				MessageBox.Show("检查当前用户配置信息出错,错误信息:"+err.Message,"错误提示",MessageBoxButtons.OK,MessageBoxIcon.Error);							
				return false;
			}
		}

		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// The cast holds for the nodes added in the constructor; any other node type added to
			// treeView1 would throw here.
			SettingsTreeNode node = (SettingsTreeNode)e.Node;
			Control control = node.Control;

			// Remove the currently active UserControl.
			this.panel1.Controls.Clear();

			// Add the new UserControl.
			if (control != null)
			{
				this.panel1.Controls.Add(control);
			}
			else
			{
				this.panel1.Controls.Add(this.userControl1);
			}
		}

		private void setupForm_Closed(object sender, System.EventArgs e)
		{
			// Frees the single-instance slot so getSetupForm can create a new form.
			setupForm.SetupFormNumber--;
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			if(!checkData())return;			
			// The target project is found by language and then by project name from the
			// just-validated settings, and the success message appears only when saveSetting
			// returns true.
			if(Setting.saveSetting(Setting.GetProject(Setting.GetProjects(Connect.applicationObject,Connect.setting.Language),Connect.setting.Project),Connect.setting)==true)
		{

				MessageBox.Show("用户设置保存成功","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);		
		}

		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			if(!checkData()){return;}
			if(Connect.windowExplorer!=null)Connect.windowExplorer.Visible=true;
			// Clears the explorer's progress, list and table before a new run.
			Connect.menuExplore.progressBar1.Value=0;
			Connect.menuExplore.listView1.Items.Clear();
			Connect.menuExplore.dataTable.Rows.Clear();
			// Matches the exact combo-box text, so renaming that item would skip this branch.
			if(Connect.setting.Struct=="ORM 架构")
			{
				if(ORMReference.CheckORMReference(Connect.setting,Connect.applicationObject)==false)
				{
					if(MessageBox.Show("是否需要引用ORM组件至选择项目?","引用提示",MessageBoxButtons.OKCancel,MessageBoxIcon.Information)==DialogResult.OK)
						ORMReference.AddORMReference(Connect.setting,Connect.applicationObject);
				}
			}
			// Closing raises Closed, which decrements SetupFormNumber.
			this.Close();
		}
	}
}
