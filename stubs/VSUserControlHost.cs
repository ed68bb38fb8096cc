// Stand-in for the VSUserControlHost control that Visual Studio places in a tool window
// (VSUserControlHostLib); no package serves it. It loads the named UserControl from the named
// assembly and docks it in the tool window's panel.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace VSUserControlHostLib
{
	public interface IVSUserControlHostCtl
	{
		object HostUserControl(string Assembly, string Class);
	}

	public class VSUserControlHostCtl : IVSUserControlHostCtl
	{
		private readonly Control host;

		public VSUserControlHostCtl(Control host)
		{
			this.host = host;
		}

		public object HostUserControl(string assemblyPath, string className)
		{
			Assembly assembly = Load(assemblyPath);
			Control control = (Control)assembly.CreateInstance(className, false);
			control.Dock = DockStyle.Fill;
			host.Controls.Add(control);
			return control;
		}

		/// <summary>
		/// The assembly is usually loaded already; a second copy would give types that its callers
		/// cannot cast to.
		/// </summary>
		public static Assembly Load(string assemblyPath)
		{
			return Array.Find(AppDomain.CurrentDomain.GetAssemblies(), a => !a.IsDynamic && a.Location == assemblyPath) ?? Assembly.LoadFrom(assemblyPath);
		}
	}
}
