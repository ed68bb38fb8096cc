/*
 * Holds one project's generator settings and the static helpers around them. saveSetting loads the
 * MyCodeTools.Config template from the add-in's directory, appends a ConfigInfo element holding
 * the five string settings, and writes the result to the project's directory. getSetting reads
 * that file back into a new Setting, and checkSetting reports whether all five strings are filled
 * in. The other helpers map setting strings to the Enums values, find EnvDTE projects by language
 * and name, turn DataColumn types into SQL Server type text, and read or write a welcome-form flag
 * under HKEY_CURRENT_USER.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Extensibility;
using EnvDTE;
using System.IO;
using System.Collections;
using System.Xml;


namespace MyAddins
{
	/// <summary>
	/// 设置对象
	/// </summary>
	public class Setting
	{
		#region Private Members
		/// <summary>
		/// The base imports for generated code; the UsingNameSpaces getter adds one more entry to
		/// this same list depending on Struct.
		/// </summary>
		private System.Collections.ArrayList usingNameSpaces = new ArrayList(new string[] { "System","System.Collections","System.Data"});
		public string EntityNameSpace = "Business.Entity";
		public string EntityActionNameSpace = "Business.EntityAction";
		public string DBProviderNameSpace = "Business.DataProvider";
		public string DBActionNameSpace = "DataAccess.DataAction";

		private string language = string.Empty;
		private string project = string.Empty;
		private string _struct = string.Empty;
		private string dbType = string.Empty;
		private string dbsrc = string.Empty;
		/// <summary>
		/// Six flags each, all true by default; the setters replace the whole array, so the length
		/// depends on what callers assign.
		/// </summary>
		private bool[] bfile= {true,true,true,true,true,true};
		private bool[] baction= {true,true,true,true,true,true};
		#endregion

		/// <summary>
		/// 构造函数
		/// </summary>
		public Setting()
		{

		}

		#region Properties
		/// <summary>
		/// 取出要命名空间要导入的命名空间
		/// </summary>
		public ArrayList UsingNameSpaces
		{
			get
			{
				// This is the stored list itself, so the Add calls below change usingNameSpaces
				// for good. If Struct later changes, the earlier addition stays.
				System.Collections.ArrayList nameSpaces = usingNameSpaces;
				// The membership checks keep repeated reads from adding duplicates. With Struct
				// "ORM 架构", the first read adds PersistenceLayer and later reads find it and add
				// nothing.
				if (Struct == "ORM 架构")
				{
					bool flag = true;
					foreach (string item in nameSpaces)
					{
						if (item == "PersistenceLayer")
						{
							flag = false;
						}
					}
					if (flag)
					{
						nameSpaces.Add("PersistenceLayer");
					}
				}
				else if (Struct == "三层架构")
				{

					bool flag = true;
					foreach (string item in nameSpaces)
					{
						if (item == "System.Data.SqlClient")
						{
							flag = false;
							break;
						}
					}
					if (flag)
					{
						nameSpaces.Add("System.Data.SqlClient");
					}
				}
				// Any Struct other than the two matched values returns the list without adding
				// anything.
				return nameSpaces;
			}
			// Replacing the list also drops anything the getter has already appended.
			set { usingNameSpaces = value; }
		}

		/// <summary>
		/// 取出该项目所选的语言
		/// </summary>
		public string Language
		{
			get { return language; }
			set { language = value; }
		}

		/// <summary>
		/// 取出该项目的名字
		/// </summary>
		public string Project
		{
			get { return project; }
			set { project = value; }
		}

		/// <summary>
		/// 取出项目所采用的架构
		/// </summary>
		public string Struct
		{
			get { return _struct; }
			set { _struct = value; }
		}

		/// <summary>
		/// 取出项目所用的数据库的类型
		/// </summary>
		public string DBType
		{
			get { return dbType; }
			set { dbType = value; }
		}

		/// <summary>
		/// 取出项目所用数据库的连接字符串
		/// </summary>
		public string DBSrc
		{
			get { return dbsrc; }
			set { dbsrc = value; }
		}

		/// <summary>
		/// 取出模块生成了哪些文件
		/// </summary>
		public bool[] BFile
		{
			get { return bfile; }
			set { bfile = value; }
		}

		/// <summary>
		/// 方法名称生成的方法名称
		/// </summary>
		public bool[] BAction
		{
			get { return baction; }
			set { baction = value; }
		}
		#endregion

		/// <summary>
		/// Exact, case-sensitive match on the stored DBType strings. Anything else, including null,
		/// gives UnError.
		/// </summary>
		public static Enums.DBType DBTypeToEnum(string dbType)
		{
			if (dbType == "MsSqlServer")
			{
				return Enums.DBType.SqlServer;
			}
			else if (dbType == "MsAccess")
			{
				return Enums.DBType.Access;
			}
			return Enums.DBType.UnError;
		}

		/// <summary>
		/// Only CSharp, VB or UnError come back from here; JSharp is never produced.
		/// </summary>
		public static Enums.CodeProviderEnum LanguageToEnum(string languageType)
		{
			if (languageType == "C#.Net")
			{
				return Enums.CodeProviderEnum.CSharp;
			}
			else if (languageType == "VB.Net")
			{
				return Enums.CodeProviderEnum.VB;
			}
			return Enums.CodeProviderEnum.UnError;
		}

		/// <summary>
		/// 检查该项目是否已经设置过
		/// </summary>
		public bool checkSetting()
		{
			// All five strings must be non-empty. A Setting from the default constructor, as
			// getSetting returns when no file exists, fails the first test. BFile and BAction are
			// not checked.
			if (Language == string.Empty)
				return false;
			if (Project == string.Empty)
				return false;
			if (Struct == string.Empty)
				return false;
			if (DBType == string.Empty)
				return false;
			if (DBSrc == string.Empty)
				return false;
			return true;
		}

		/// <summary>
		/// 取得项目
		/// </summary>
		public static EnvDTE.Project GetProject(EnvDTE.Projects projects, string projectName)
		{
			// Stays null when no project in the collection matches, so callers must test the
			// result.
			EnvDTE.Project currentProject = null;
			foreach (EnvDTE.Project project in projects)
			{
				// Projects whose Collection is null are skipped even when their name matches. The
				// first match by case-sensitive name wins.
				if (project.Collection != null)
				{
					if (project.Name == projectName)
					{
						currentProject = project;
						break;
					}
				}
			}
			return currentProject;
		}

		/// <summary>
		/// 根据语言类型取得项目集合
		/// </summary>
		public static EnvDTE.Projects GetProjects(EnvDTE._DTE dte, string Language)
		{
			// Returns null for any other language, so callers must check the result before passing
			// it to GetProject, whose foreach cannot run over null.
			if (Language == "C#.Net")
			{
				return (EnvDTE.Projects)dte.GetObject("CSharpProjects");
			}
			else if (Language == "VB.Net")
			{
				return (EnvDTE.Projects)dte.GetObject("VBProjects");

			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 保存该模块的配置信息
		/// </summary>
		public static bool saveSetting(Project project, Setting setting)
		{

			// For a project at C:\Work\App\App.csproj this gives C:\Work\App\, so the file name
			// can be appended directly.
			string projectPath = Setting.GetFileDirPath(project.FullName);
			#region  生成该项目的的配置环境信息到项目所在目录,以便"配置信息"对话框的调用
			//获取程序运行目录
			string configPath = Setting.GetAssemblyPath();

			//读取XML文件
			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			xmlDoc.XmlResolver = null;
			// A load failure happens before the try, so it reaches the caller as an exception
			// instead of showing the message box.
			xmlDoc.Load(configPath + "MyCodeTools.Config");
			// FileMode.Create empties an existing file at once, so it is opened only after the
			// template has loaded.
			TextWriter textWriter = new StreamWriter(new FileStream(projectPath + "MyCodeTools.Config", FileMode.Create));
			try
			{
				System.Xml.XmlElement xmlElem = xmlDoc.CreateElement("ConfigInfo");
				System.Xml.XmlElement xmlLanguage = xmlDoc.CreateElement("Language");
				xmlLanguage.InnerText = setting.Language;
				xmlElem.AppendChild(xmlLanguage);
				System.Xml.XmlElement xmlProject = xmlDoc.CreateElement("Project");
				xmlProject.InnerText = setting.Project;
				xmlElem.AppendChild(xmlProject);
				System.Xml.XmlElement xmlStruct = xmlDoc.CreateElement("Struct");
				xmlStruct.InnerText = setting.Struct;
				xmlElem.AppendChild(xmlStruct);
				System.Xml.XmlElement xmlDBType = xmlDoc.CreateElement("DBType");
				xmlDBType.InnerText = setting.DBType;
				xmlElem.AppendChild(xmlDBType);
				System.Xml.XmlElement xmlDBSrc = xmlDoc.CreateElement("DBSrc");
				xmlDBSrc.InnerText = setting.DBSrc;
				xmlElem.AppendChild(xmlDBSrc);

				// The new ConfigInfo is appended after whatever the template root already holds.
				// If the template itself contains a ConfigInfo, the saved file has more than one.
				xmlDoc.DocumentElement.AppendChild(xmlElem);
				xmlDoc.Save(textWriter);

			}
			catch (System.Exception ex)
			{
				// The target file has already been created and emptied by FileMode.Create, so a
				// failure here can leave it truncated.
				System.Windows.Forms.MessageBox.Show("保存配置文件出错:" + ex.Message, "错误提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return false;
			}
			finally
			{
				textWriter.Close();
			}
			#endregion

			return true;
		}

		public static Setting getSetting(Project project)
		{
			string projectPath = Setting.GetFileDirPath(project.FullName);
			// Without a saved file, an empty Setting is returned, which checkSetting rejects.
			if (!File.Exists(projectPath + "MyCodeTools.Config"))
				return new Setting();
			// The stream is opened outside the try, so a failure to open it propagates to the
			// caller.
			TextReader textReader = new StreamReader(new FileStream(projectPath + "MyCodeTools.Config", FileMode.Open));
			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			xmlDoc.XmlResolver = null;

			Setting setting = new Setting();
			try
			{
				xmlDoc.Load(textReader);
				// Every ConfigInfo child is read in order, so when several exist, later values
				// overwrite earlier ones. Unknown element names are ignored.
				foreach (XmlNode xmlNode in xmlDoc.DocumentElement.ChildNodes)
				{
					if (xmlNode.Name == "ConfigInfo")
					{
						foreach (XmlNode configNode in xmlNode.ChildNodes)
						{
							if (configNode.Name == "Language")
							{
								setting.Language = configNode.InnerText;
							}
							if (configNode.Name == "Project")
							{
								setting.Project = configNode.InnerText;
							}

							if (configNode.Name == "Struct")
							{
								setting.Struct = configNode.InnerText;
							}
							if (configNode.Name == "DBType")
							{
								setting.DBType = configNode.InnerText;
							}
							if (configNode.Name == "DBSrc")
							{
								setting.DBSrc = configNode.InnerText;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show("读取配置文件出错:" + ex.Message, "错误提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				// On a parse error, partly read values are thrown away and an empty Setting is
				// returned.
				return new Setting();
			}
			finally
			{
				textReader.Close();
			}
			return setting;
		}
		/// <summary>
		/// 取得当前文件目录字符串(含"\")
		/// </summary>
		public static string GetFileDirPath(string filePath)
		{
			// Path.GetDirectoryName drops the file name and its trailing separator, so a backslash
			// is appended to make plain concatenation work.
			string dirPath = Path.GetDirectoryName(filePath);
			if (!dirPath.EndsWith(@"\"))
			{
				dirPath += @"\";
			}
			return dirPath;
		}

		/// <summary>
		/// 根据DataTable的数据类型，得到相应的SqlDBType中的类型
		/// 注意：Sql Server中的timstamp，uniqueidentifier类型的MaxLength上限为8   Sql Server中的text，image类型的上限均为16
		/// </summary>
		/// <param name="column">DataColumn对象</param>
		/// <param name="asSqlDbType">是否采用类型 true表示SQlDBType类 false表示SqlDbType枚举 如果为false 需要写SqlDbType.</param>
		public static string GetSqlDbType(System.Data.DataColumn column, bool asSqlDbType)
		{
			// Types not listed, such as System.Char or System.TimeSpan, fall through to "**".
			switch (column.DataType.ToString())
			{
				// MaxLength -1 means the column has no length limit, and the bare type name is
				// returned. Any other value is appended: after a comma for the SqlDbType form, or
				// in parentheses for the type-name form.
				case "System.Boolean":
					if (column.MaxLength != -1)
					{
						if (asSqlDbType)
							return "SqlDbType.Bit," + column.MaxLength;
						else
							return "Bit(" + column.MaxLength + ")";
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.Bit";
						else
							return "Bit";
					}
				case "System.Byte[]":
					if (column.MaxLength != -1)
					{
						if (asSqlDbType)
							return "SqlDbType.Binary," + column.MaxLength;
						else
							return "Binary(" + column.MaxLength + ")";
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.Binary";
						else
							return "Binary";
					}
				case "System.Byte":
					if (column.MaxLength != -1)
					{
						if (asSqlDbType)
							return "SqlDbType.TinyInt," + column.MaxLength;
						else
							return "TinyInt(" + column.MaxLength + ")";
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.TinyInt";
						else
							return "TinyInt";
					}
				case "System.DateTime":
					if (column.MaxLength != -1)
					{
						if (asSqlDbType)
							return "SqlDbType.DateTime," + column.MaxLength;
						else
							return "DateTime(" + column.MaxLength + ")";
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.DateTime";
						else
							return "DateTime";
					}
				case "System.Decimal":
					if (column.MaxLength != -1)
					{
						if (asSqlDbType)
							return "SqlDbType.Decimal," + column.MaxLength;
						else
							return "Decimal(" + column.MaxLength + ")";
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.Decimal";
						else
							return "Decimal";
					}
				case "System.Double":
					if (column.MaxLength != -1)
					{
						if (asSqlDbType)
							return "SqlDbType.Float," + column.MaxLength;
						else
							return "Float(" + column.MaxLength + ")";
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.Float";
						else
							return "Float";
					}
				case "System.Guid":
					if (column.MaxLength != -1)
					{
						if (asSqlDbType)
							return "SqlDbType.UniqueIdentifier," + column.MaxLength;
						else
							return "UniqueIdentifier(" + column.MaxLength + ")";
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.UniqueIdentifier";
						else
							return "UniqueIdentifier";
					}
				case "System.Int16":
					if (column.MaxLength != -1)
					{
						if (asSqlDbType)
							return "SqlDbType.SmallInt," + column.MaxLength;
						else
							return "SmallInt(" + column.MaxLength + ")";
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.SmallInt";
						else
							return "SmallInt";
					}
				case "System.Int32":
					if (column.MaxLength != -1)
					{
						if (asSqlDbType)
							return "SqlDbType.Int," + column.MaxLength;
						else
							return "Int(" + column.MaxLength + ")";
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.Int";
						else
							return "Int";
					}
				case "System.Int64":
					if (column.MaxLength != -1)
					{
						if (asSqlDbType)
							return "SqlDbType.BigInt," + column.MaxLength;
						else
							return "BigInt(" + column.MaxLength + ")";
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.BigInt";
						else
							return "BigInt";
					}
				case "System.Object":
					if (column.MaxLength != -1)
					{
						if (asSqlDbType)
							return "SqlDbType.Variant," + column.MaxLength;
						else
							return "Variant(" + column.MaxLength + ")";
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.Variant";
						else
							return "Variant";
					}
				case "System.Single":
					if (column.MaxLength != -1)
					{
						if (asSqlDbType)
							return "SqlDbType.Real," + column.MaxLength;
						else
							return "Real(" + column.MaxLength + ")";
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.Real";
						else
							return "Real";
					}
				case "System.String":
					if (column.MaxLength != -1)
					{
						// Strings longer than 2000 become NText with no length. For example,
						// MaxLength 4000 gives "SqlDbType.NText", while MaxLength 50 with
						// asSqlDbType false gives "NVarChar(50)". Exactly 2000 still maps to
						// NVarChar(2000).
						if (column.MaxLength > 2000)
						{
							if (asSqlDbType)
								return "SqlDbType.NText";
							else
								return "NText";
						}
						else
						{
							if (asSqlDbType)
								return "SqlDbType.NVarChar," + column.MaxLength;
							else
								return "NVarChar(" + column.MaxLength + ")";
						}
					}
					else
					{
						if (asSqlDbType)
							return "SqlDbType.NVarChar";
						else
							return "NVarChar";
					}
			}

			// Callers can recognize an unmapped column type by this marker.
			return "**";
		}

		/// <summary>
		/// 取得是否欢迎画面
		/// </summary>
		public static bool GetIsShowWelcome()
		{
			//判断注册表中是否存在
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\MyCodeTools");
			// A missing key means the form is not shown. In that case there is nothing to close.
			if (key == null)
			{
				return false;
			}
			if (key.GetValue("ShowWelcomeForm") != null)
			{
				string IsShow = key.GetValue("ShowWelcomeForm").ToString();
				key.Close();
				// Any stored value other than "0", for example "1" or "yes", turns the welcome
				// form on.
				if (IsShow != "0")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				key.Close();
				return false;
			}
		}

		/// <summary>
		/// 设置是否显示欢迎画面
		/// </summary>
		/// <param name="isShow"></param>
		public static void SetIsShowWelcome(bool isShow)
		{
			//判断注册表中是否存在
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\MyCodeTools", true);
			// The key is opened writable, but the value is written only when both the key and the
			// ShowWelcomeForm value already exist. Nothing is created here, so on a machine
			// without them the call has no effect and GetIsShowWelcome keeps returning false.
			if (key != null && key.GetValue("ShowWelcomeForm") != null)
			{
				if (isShow)
				{
					key.SetValue("ShowWelcomeForm", "1");
				}
				else
				{
					key.SetValue("ShowWelcomeForm", "0");
				}
			}
			if (key != null)
			{
				key.Close();
			}
		}

		/// <summary>
		/// 取得插件的目录
		/// </summary>
		/// <returns>返回插件的目录</returns>
		public static string GetAssemblyPath()
		{
			//获取程序运行目录
			return Setting.GetFileDirPath(System.Reflection.Assembly.GetExecutingAssembly().Location);
		}
	}
}
