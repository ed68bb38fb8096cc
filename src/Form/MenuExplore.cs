/*
 * A tool-window control that reads the tables with primary keys from the configured database and
 * lists them with check boxes. It turns the checked tables into code, using the builders for the
 * chosen structure, and either shows that code in the preview window or writes it into the chosen
 * project. button1 fills dataSet, dataTable and listView1 together. SetActive then stamps each
 * table in dataSet with an "Active" flag taken from its list item. GetPreviewCode and GenerateCode
 * read only that flag, so they depend on button1 having run first. The combo boxes write straight
 * into setting, which SetDte may replace with one saved in a project.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using MyAddins.SyntaxTools;

namespace MyAddins.Form
{
	/// <summary>
	/// 代码生成器工具窗口:读取数据表,预览代码,生成代码到项目中。
	/// </summary>
	public class MenuExplore:System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.ComboBox comboBox1;
		public System.Windows.Forms.ComboBox comboBox2;
		public System.Windows.Forms.Button button1;
		public System.Windows.Forms.Button button2;
		public System.Windows.Forms.Button button3;
		public System.Windows.Forms.CheckBox checkBox1;
		public System.Windows.Forms.ListView listView1;
		public System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel panel1;

		/// <summary>读取的数据表,每行一个表(表名、类名),与 listView1 的各项对应</summary>
		public DataTable dataTable=new DataTable();
		/// <summary>
		/// Initialized from Connect.setting when the control is built; SetDte later points both
		/// this field and Connect.setting at the same saved setting.
		/// </summary>
		public Setting setting=Connect.setting;
		public EnvDTE.Window windowExplorer;
		/// <summary>
		/// Kept by SetDte and used by GenerateCode to find the target project, so SetDte must run
		/// before code is generated.
		/// </summary>
		private EnvDTE._DTE dte;
		/// <summary>GetDatabaseSchema 读出的各表结构</summary>
		private DataSet dataSet=new DataSet();

		public MenuExplore()
		{
			InitializeComponent();
			// The column order matches the two strings in each listView1 item added by
			// button1_Click.
			dataTable.Columns.Add("TableName",typeof(string));
			dataTable.Columns.Add("ClassName",typeof(string));
		}

		#region 组件设计器生成的代码
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 11);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 16);
			this.label1.Text = "语言:";
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.Items.AddRange(new object[] {"C#.Net","VB.Net"});
			this.comboBox1.Location = new System.Drawing.Point(48, 8);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(190, 20);
			this.comboBox1.TabIndex = 0;
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(4, 39);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 16);
			this.label2.Text = "架构:";
			// 
			// comboBox2
			// 
			this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox2.Items.AddRange(new object[] {"三层架构","ORM 架构"});
			this.comboBox2.Location = new System.Drawing.Point(48, 36);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new System.Drawing.Size(190, 20);
			this.comboBox2.TabIndex = 1;
			this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(4, 64);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(76, 23);
			this.button1.TabIndex = 2;
			this.button1.Text = "读取数据表";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(84, 64);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(76, 23);
			this.button2.TabIndex = 3;
			this.button2.Text = "预览代码";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(164, 64);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(76, 23);
			this.button3.TabIndex = 4;
			this.button3.Text = "生成代码";
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// checkBox1
			// 
			this.checkBox1.Location = new System.Drawing.Point(4, 92);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(200, 20);
			this.checkBox1.TabIndex = 5;
			this.checkBox1.Text = "更新数据库存储过程";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.checkBox1);
			this.panel1.Controls.Add(this.button3);
			this.panel1.Controls.Add(this.button2);
			this.panel1.Controls.Add(this.button1);
			this.panel1.Controls.Add(this.comboBox2);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.comboBox1);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(250, 116);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "表名";
			this.columnHeader1.Width = 120;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "类名";
			this.columnHeader2.Width = 120;
			// 
			// listView1
			// 
			this.listView1.CheckBoxes = true;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.columnHeader1,this.columnHeader2});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.Name = "listView1";
			this.listView1.TabIndex = 6;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// progressBar1
			// 
			this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(250, 16);
			this.progressBar1.Step = 1;
			this.progressBar1.TabIndex = 7;
			// 
			// MenuExplore
			// 
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.panel1);
			this.Name = "MenuExplore";
			this.Size = new System.Drawing.Size(250, 550);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// 保存 DTE,并取解决方案中第一个已保存且完整的 MyCodeTools.Config 作为当前设置。
		/// </summary>
		public void SetDte(ref EnvDTE._DTE dte)
		{
			this.dte=dte;
			// Searches C# projects before VB projects and stops at the first project whose saved
			// setting passes checkSetting; if none passes, the current setting is kept.
			foreach(string language in new string[]{"C#.Net","VB.Net"})
			{
				EnvDTE.Projects projects=Setting.GetProjects(dte,language);
				if(projects==null)continue;
				foreach(EnvDTE.Project project in projects)
				{
					// Skips projects whose Collection is null, the same check setupFormControl1
					// uses when it lists projects.
					if(project.Collection==null)continue;
					Setting saved=Setting.getSetting(project);
					if(saved.checkSetting())
					{
						Connect.setting=saved;
						this.setting=saved;
						// When the saved value is one of the listed items, the
						// SelectedIndexChanged handler fires and writes the same value back into
						// setting.
						this.comboBox1.SelectedItem=saved.Language;
						this.comboBox2.SelectedItem=saved.Struct;
						return;
					}
				}
			}
		}

		private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Skipped when the selection is cleared, so setting keeps its last language.
			if(comboBox1.SelectedItem!=null)setting.Language=comboBox1.SelectedItem.ToString();
		}

		private void comboBox2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(comboBox2.SelectedItem!=null)setting.Struct=comboBox2.SelectedItem.ToString();
		}

		/// <summary>
		/// 读取数据库中有主键的表,列在 listView1 中,默认全部选中。
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				// GetDatabaseSchema(true) shows a message for each table without a primary key and
				// leaves that table out. If reading fails, the exception reaches the catch before
				// the list is cleared, so the previous list stays.
				dataSet=new Database(setting.DBSrc).GetDatabaseSchema(ref listView1);
				listView1.Items.Clear();
				dataTable.Rows.Clear();
				foreach(DataTable table in dataSet.Tables)
				{
					// GetDatabaseSchema set ClassName to the table name plus "Entity"; for
					// example, table Orders gives OrdersEntity.
					string className=table.ExtendedProperties["ClassName"].ToString();
					dataTable.Rows.Add(new object[]{table.TableName,className});
					ListViewItem item=new ListViewItem(new string[]{table.TableName,className});
					item.Checked=true;
					listView1.Items.Add(item);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("读取数据表出错:"+ex.Message,"错误提示",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			finally
			{
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// 按勾选设置每个表的 "Active" 属性,返回选中的表数。
		/// </summary>
		private int SetActive()
		{
			// Matches list items to tables by the text of the first column. A table with no
			// matching item counts as unchecked, and if two items share a name, the last one wins.
			int count=0;
			foreach(DataTable table in dataSet.Tables)
			{
				bool active=false;
				foreach(ListViewItem item in listView1.Items)
				{
					if(item.Text==table.TableName)active=item.Checked;
				}
				// Every table gets the flag, checked or not, so the (bool) casts in GetPreviewCode
				// and GenerateCode always find a value.
				table.ExtendedProperties["Active"]=active;
				if(active)count++;
			}
			return count;
		}

		/// <summary>
		/// 选中表的代码文本,与生成代码时写出的相同;没有选中的表时返回 null。
		/// </summary>
		public string GetPreviewCode()
		{
			// SetActive runs first so that the Active flags reflect the current check boxes.
			if(SetActive()==0)return null;
			StringBuilder code=new StringBuilder();
			// A preview has no target project, so the builders get a null project and an empty
			// output path.
			EnvDTE.Project project=null;
			if(setting.Struct=="三层架构")
			{
				UBDBuilder ubdBuilder=new UBDBuilder(setting,ref project,string.Empty);
				foreach(DataTable table in dataSet.Tables)
				{
					if(!(bool)table.ExtendedProperties["Active"])continue;
					// Per-table parts are appended table by table; for example, two checked tables
					// with BFile[0] and BFile[1] set give table A's two parts, then table B's two
					// parts.
					if(setting.BFile[0])code.Append(ubdBuilder.getclass(table,setting));
					if(setting.BFile[1])code.Append(ubdBuilder.getactionclass(table,setting));
				}
				DBProvider dbProvider=new DBProvider(setting,ref project,string.Empty);
				// These two builders receive the whole dataSet at once, rather than one table at a
				// time.
				if(setting.BFile[3])code.Append(dbProvider.getclass(dataSet,setting));
				if(setting.BFile[4])code.Append(dbProvider.getactionclass(dataSet,setting));
				if(setting.BFile[2])code.Append(new SPBuilder(setting,string.Empty,false,ref project).getWriteCode(dataSet));
			}
			else if(setting.Struct=="ORM 架构")
			{
				ORMBuilder ormBuilder=new ORMBuilder(setting,ref project,string.Empty);
				XmlConfigWriter xmlConfigWriter=new XmlConfigWriter(string.Empty,setting);
				foreach(DataTable table in dataSet.Tables)
				{
					if(!(bool)table.ExtendedProperties["Active"])continue;
					if(setting.BFile[0])code.Append(ormBuilder.getclass(table,setting));
					if(setting.BFile[1])code.Append(ormBuilder.getactionclass(table,setting));
					if(setting.BFile[5])code.Append(xmlConfigWriter.GetStringOfClassMap(table)+"\r\n");
				}
			}
			// Returns an empty string, not null, when tables are checked but no matching BFile
			// flag is set or Struct matches neither branch.
			return code.ToString();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			try
			{
				string code=GetPreviewCode();
				if(code==null)
				{
					MessageBox.Show("请选择要生成代码的数据表","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return;
				}
				// Any language other than VB.Net is coloured with the C# keywords.
				bool vb=setting.Language=="VB.Net";
				// The window closes by hiding, so the same instance is shown again and its text is
				// replaced on every preview.
				Connect.execSqlCS.Show();
				Connect.execSqlCS.richTextBox1.Text=code;
				SyntaxColor.Colour(Connect.execSqlCS.richTextBox1,vb?SyntaxColor.VBKeywords:SyntaxColor.CSharpKeywords,vb);
			}
			catch(Exception ex)
			{
				MessageBox.Show("预览代码出错:"+ex.Message,"错误提示",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 把选中表的代码写到设置所选项目的目录,并加入项目;返回生成的表数,0 表示没有选中的表。
		/// </summary>
		public int GenerateCode()
		{
			int count=SetActive();
			if(count==0)return 0;
			// Looks up the project named in setting among the projects of the chosen language; the
			// files go into that project's directory.
			EnvDTE.Project project=Setting.GetProject(Setting.GetProjects(dte,setting.Language),setting.Project);
			string filepath=Setting.GetFileDirPath(project.FullName);
			// Progress counts only the per-table entity files; for example, three checked tables
			// give a Maximum of 3 and three steps.
			progressBar1.Value=0;
			progressBar1.Maximum=count;
			if(setting.Struct=="三层架构")
			{
				UBDBuilder ubdBuilder=new UBDBuilder(setting,ref project,filepath);
				foreach(DataTable table in dataSet.Tables)
				{
					if(!(bool)table.ExtendedProperties["Active"])continue;
					ubdBuilder.CreateEntityClassFile(table);
					progressBar1.PerformStep();
				}
				DBProvider dbProvider=new DBProvider(setting,ref project,filepath);
				// In this branch, DBProvider.WriteCode runs whatever the BFile flags are set to.
				dbProvider.dataSet=dataSet;
				dbProvider.WriteCode();
				if(setting.BFile[2])
				{
					SPBuilder spBuilder=new SPBuilder(setting,filepath,checkBox1.Checked,ref project);
					spBuilder.dataSet=dataSet;
					spBuilder.WriteCode();
				}
			}
			else if(setting.Struct=="ORM 架构")
			{
				ORMBuilder ormBuilder=new ORMBuilder(setting,ref project,filepath);
				foreach(DataTable table in dataSet.Tables)
				{
					if(!(bool)table.ExtendedProperties["Active"])continue;
					ormBuilder.CreateEntityClassFile(table);
					progressBar1.PerformStep();
				}
				if(setting.BFile[5])
				{
					// After WriteConfig, both DatabaseMap.xml and ClassMap.xml are added to the
					// project from the same directory.
					XmlConfigWriter xmlConfigWriter=new XmlConfigWriter(filepath+"DatabaseMap.xml",setting);
					xmlConfigWriter.DataSet=dataSet;
					xmlConfigWriter.WriteConfig();
					project.ProjectItems.AddFromFile(filepath+"DatabaseMap.xml");
					project.ProjectItems.AddFromFile(filepath+"ClassMap.xml");
				}
			}
			return count;
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				// A result of 0 means no table was checked; exceptions from the builders or from
				// the project calls reach the catch and are shown as a message.
				if(GenerateCode()==0)
					MessageBox.Show("请选择要生成代码的数据表","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				else
					MessageBox.Show("代码生成完成","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			catch(Exception ex)
			{
				MessageBox.Show("生成代码出错:"+ex.Message,"错误提示",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			finally
			{
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}
	}
}
