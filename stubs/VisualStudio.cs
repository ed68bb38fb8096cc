// Stand-in for Visual Studio, the host that loads the add-in: a main window with a menu bar
// ("MenuBar"), a tool-window area and a list of what the add-in added to the project, and the few
// EnvDTE / VSLangProj objects the add-in calls, as plain classes behind InteropProxy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;
using Microsoft.Office.Core;

namespace VSHost
{
	/// <summary>The main window and the objects the add-in reaches through _DTE.</summary>
	public class VisualStudio
	{
		/// <summary>
		/// AddNamedCommand keeps only the name and the button text here. The tooltip, MSO button
		/// flag, bitmap, context GUIDs and disabled flags are ignored, and a repeated name is
		/// simply added again. Visual Studio throws for a command that already exists.
		/// </summary>
		public readonly System.Windows.Forms.Form MainWindow = new System.Windows.Forms.Form();
		public readonly MenuStrip MenuBar = new MenuStrip();
		public readonly Panel ToolWindowArea = new Panel();
		/// <summary>What ProjectItems.AddFromFile and References.Add received.</summary>
		public readonly ListBox Added = new ListBox();
		public readonly _CommandBars CommandBarsObject = new _CommandBars();
		public readonly Dictionary<CommandBar, ToolStripMenuItem> Menus = new Dictionary<CommandBar, ToolStripMenuItem>();
		public readonly CommandsObject CommandsObject;
		public readonly ProjectObject Project;
		public readonly _DTE Dte;
		public AddInObject AddInObject;
		public AddIn AddIn;
		public IDTExtensibility2 Connect;

		public VisualStudio(string projectFile)
		{
			MainWindow.Text = "Visual Studio 替身 - " + Path.GetFileName(projectFile);
			MainWindow.Size = new System.Drawing.Size(900, 640);
			MenuBar.Name = "MenuBar";
			ToolWindowArea.Dock = DockStyle.Right;
			ToolWindowArea.Width = 260;
			ToolWindowArea.Visible = false;
			Added.Dock = DockStyle.Fill;
			MainWindow.Controls.Add(Added);
			MainWindow.Controls.Add(ToolWindowArea);
			MainWindow.Controls.Add(MenuBar);
			MainWindow.MainMenuStrip = MenuBar;
			ToolStripMenuItem tools = new ToolStripMenuItem("工具");
			tools.DropDownItems.Add("加载外接程序", null, (s, e) => Connect?.OnConnection(Dte, ext_ConnectMode.ext_cm_AfterStartup, AddIn, ref custom));
			tools.DropDownItems.Add("卸载外接程序", null, (s, e) => Connect?.OnDisconnection(ext_DisconnectMode.ext_dm_UserClosed, ref custom));
			MenuBar.Items.Add(tools);
			CommandBarsObject.Add(new CommandBar("MenuBar", new CommandBarControls(() => MenuBar.Items.Count)));

			CommandsObject = new CommandsObject(this);
			Project = new ProjectObject(this, Path.GetFullPath(projectFile));
			Dte = InteropProxy.For<_DTE>(new DteObject(this));
			MainWindow.FormClosed += (s, e) => Unload();
		}

		private Array custom = new object[0];

		/// <summary>Creates MyAddins.Connect from the add-in assembly and starts it as Visual Studio does at startup.</summary>
		public IDTExtensibility2 Load(string addInAssembly)
		{
			Connect = (IDTExtensibility2)VSUserControlHostLib.VSUserControlHostCtl.Load(addInAssembly).CreateInstance("MyAddins.Connect");
			AddInObject = new AddInObject { ProgID = "MyAddins.Connect", Object = Connect };
			AddIn = InteropProxy.For<AddIn>(AddInObject);
			Connect.OnConnection(Dte, ext_ConnectMode.ext_cm_Startup, AddIn, ref custom);
			Connect.OnStartupComplete(ref custom);
			return Connect;
		}

		public void Unload()
		{
			if (Connect == null)
				return;
			Connect.OnBeginShutdown(ref custom);
			Connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			Connect = null;
		}
	}

	public class DteObject
	{
		private readonly VisualStudio vs;
		private readonly Windows windows;

		public DteObject(VisualStudio vs)
		{
			this.vs = vs;
			windows = InteropProxy.For<Windows>(new WindowsObject(vs));
		}

		public Commands Commands => vs.CommandsObject.Proxy;

		public object CommandBars => vs.CommandBarsObject;

		public Windows Windows => windows;

		/// <summary>"CSharpProjects" or "VBProjects": the project when it is of that language.</summary>
		public object GetObject(string name)
		{
			string kind = name == "CSharpProjects" ? VSLangProj.PrjKind.prjKindCSharpProject : name == "VBProjects" ? VSLangProj.PrjKind.prjKindVBProject : null;
			if (kind == null)
				throw new ArgumentException("The stand-in Visual Studio has no object " + name);
			return InteropProxy.For<Projects>(new ProjectsObject(vs.Project.Kind == kind ? new[] { vs.Project.Proxy } : new Project[0]));
		}
	}

	public class AddInObject
	{
		public string ProgID { get; set; }

		public object Object { get; set; }
	}

	public class CommandsObject
	{
		private readonly VisualStudio vs;
		public readonly List<CommandObject> Items = new List<CommandObject>();
		public readonly Commands Proxy;

		public CommandsObject(VisualStudio vs)
		{
			this.vs = vs;
			Proxy = InteropProxy.For<Commands>(this);
		}

		public Command AddNamedCommand(AddIn AddInInstance, string Name, string ButtonText, string Tooltip, bool MSOButton, int Bitmap, ref object[] ContextUIGUIDs, int vsCommandDisabledFlagsValue)
		{
			CommandObject command = new CommandObject(vs, AddInInstance.ProgID + "." + Name, ButtonText);
			Items.Add(command);
			return command.Proxy;
		}

		/// <summary>A top menu on the main menu bar, at the given 1-based position.</summary>
		public object AddCommandBar(string Name, vsCommandBarType Type, object CommandBarParent, int Position)
		{
			ToolStripMenuItem menu = new ToolStripMenuItem(Name);
			vs.MenuBar.Items.Insert(Math.Min(Math.Max(Position - 1, 0), vs.MenuBar.Items.Count), menu);
			CommandBar bar = new CommandBar(Name, new CommandBarControls(() => menu.DropDownItems.Count));
			vs.CommandBarsObject.Add(bar);
			vs.Menus[bar] = menu;
			return bar;
		}

		public Command Item(object index, int ID)
		{
			// The ID argument is ignored here, and an unknown name gives null, whereas Visual
			// Studio's Commands.Item throws ArgumentException for a command it does not know.
			CommandObject command = Items.Find(c => c.Name == (string)index);
			return command == null ? null : command.Proxy;
		}

		public void RemoveCommandBar(object CommandBar)
		{
			CommandBar bar = (CommandBar)CommandBar;
			vs.MenuBar.Items.Remove(vs.Menus[bar]);
			vs.Menus.Remove(bar);
			vs.CommandBarsObject.Remove(bar);
		}
	}

	public class CommandObject
	{
		private readonly VisualStudio vs;
		private readonly List<ToolStripMenuItem> controls = new List<ToolStripMenuItem>();
		public readonly string ButtonText;
		public readonly Command Proxy;

		public CommandObject(VisualStudio vs, string name, string buttonText)
		{
			this.vs = vs;
			Name = name;
			ButtonText = buttonText;
			Proxy = InteropProxy.For<Command>(this);
		}

		public string Name { get; }

		/// <summary>A menu item that asks the add-in's QueryStatus, then calls its Exec.</summary>
		public object AddControl(object Owner, int Position)
		{
			ToolStripMenuItem menu = vs.Menus[(CommandBar)Owner];
			ToolStripMenuItem item = new ToolStripMenuItem(ButtonText);
			item.Click += (s, e) => Invoke();
			menu.DropDownItems.Insert(Math.Min(Math.Max(Position - 1, 0), menu.DropDownItems.Count), item);
			controls.Add(item);
			return item;
		}

		public void Invoke()
		{
			IDTCommandTarget target = (IDTCommandTarget)vs.AddInObject.Object;
			vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
			object text = null;
			target.QueryStatus(Name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
			if ((status & vsCommandStatus.vsCommandStatusEnabled) == 0)
				return;
			object varIn = null, varOut = null;
			bool handled = false;
			target.Exec(Name, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
		}

		public void Delete()
		{
			foreach (ToolStripMenuItem item in controls)
				item.Owner?.Items.Remove(item);
			vs.CommandsObject.Items.Remove(this);
		}
	}

	public class WindowsObject
	{
		private readonly VisualStudio vs;

		public WindowsObject(VisualStudio vs)
		{
			this.vs = vs;
		}

		/// <summary>A docked tool window; DocObj is the control host that loads the add-in's UserControl.</summary>
		public Window CreateToolWindow(AddIn AddInInst, string ProgID, string Caption, string GuidPosition, ref object DocObj)
		{
			// ProgID and GuidPosition are ignored. Every tool window shares the one right-hand
			// ToolWindowArea, so Visible and Width on any returned Window act on that shared area,
			// unlike separate Visual Studio windows.
			Panel panel = new Panel { Dock = DockStyle.Fill };
			Label title = new Label { Text = Caption, Dock = DockStyle.Top, Height = 20 };
			vs.ToolWindowArea.Controls.Add(panel);
			vs.ToolWindowArea.Controls.Add(title);
			DocObj = new VSUserControlHostLib.VSUserControlHostCtl(panel);
			return InteropProxy.For<Window>(new WindowObject(vs.ToolWindowArea, Caption));
		}
	}

	public class WindowObject
	{
		private readonly Control area;

		public WindowObject(Control area, string caption)
		{
			this.area = area;
			Caption = caption;
		}

		public string Caption { get; }

		public bool Visible
		{
			get { return area.Visible; }
			set { area.Visible = value; }
		}

		public bool IsFloating { get; set; }

		public bool Linkable { get; set; }

		public int Width
		{
			get { return area.Width; }
			set { area.Width = value; }
		}

		/// <summary>
		/// Height is only stored here and does not change the layout.
		/// </summary>
		public int Height { get; set; }
	}

	public class ProjectsObject
	{
		private readonly Project[] projects;

		public ProjectsObject(Project[] projects)
		{
			this.projects = projects;
		}

		public IEnumerator GetEnumerator() => projects.GetEnumerator();
	}

	/// <summary>The one project, from a .csproj or .vbproj file.</summary>
	public class ProjectObject
	{
		private readonly VisualStudio vs;
		public readonly Project Proxy;
		public readonly List<string> References = new List<string>();
		private readonly object vsProject;
		private readonly ProjectItems projectItems;

		public ProjectObject(VisualStudio vs, string fullName)
		{
			this.vs = vs;
			FullName = fullName;
			Proxy = InteropProxy.For<Project>(this);
			vsProject = InteropProxy.For<VSLangProj.VSProject>(new VSProjectObject(this));
			projectItems = InteropProxy.For<ProjectItems>(new ProjectItemsObject(this));
		}

		public string Name => Path.GetFileNameWithoutExtension(FullName);

		public string FullName { get; }

		public string Kind => Path.GetExtension(FullName).ToLowerInvariant() == ".vbproj" ? VSLangProj.PrjKind.prjKindVBProject : VSLangProj.PrjKind.prjKindCSharpProject;

		public Projects Collection => InteropProxy.For<Projects>(new ProjectsObject(new[] { Proxy }));

		public object Object => vsProject;

		public ProjectItems ProjectItems => projectItems;

		public void Record(string what)
		{
			vs.Added.Items.Add(what);
		}
	}

	public class ProjectItemsObject
	{
		private readonly ProjectObject project;

		public ProjectItemsObject(ProjectObject project)
		{
			this.project = project;
		}

		public ProjectItem AddFromFile(string FileName)
		{
			project.Record("AddFromFile: " + FileName);
			// The path is only recorded and null is returned; Visual Studio adds the file to the
			// project and returns the new ProjectItem.
			return null;
		}
	}

	public class VSProjectObject
	{
		private readonly VSLangProj.References references;

		public VSProjectObject(ProjectObject project)
		{
			references = InteropProxy.For<VSLangProj.References>(new ReferencesObject(project));
		}

		public VSLangProj.References References => references;
	}

	public class ReferencesObject
	{
		private readonly ProjectObject project;

		public ReferencesObject(ProjectObject project)
		{
			this.project = project;
		}

		public IEnumerator GetEnumerator()
		{
			return project.References.ConvertAll(path => InteropProxy.For<VSLangProj.Reference>(new ReferenceObject { Path = path })).GetEnumerator();
		}

		public VSLangProj.Reference Add(string bstrPath)
		{
			project.References.Add(bstrPath);
			project.Record("References.Add: " + bstrPath);
			return InteropProxy.For<VSLangProj.Reference>(new ReferenceObject { Path = bstrPath });
		}
	}

	public class ReferenceObject
	{
		public string Path { get; set; }
	}
}
