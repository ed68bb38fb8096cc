// The stand-in Visual Studio's start: VSHost.exe <MyAddins.dll> <project file (.csproj or .vbproj)>.
using System;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;

namespace VSHost
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: VSHost.exe <MyAddins.dll> <project file>");
				return 2;
			}
			// As the add-in's setup did: the welcome screen is on until the user turns it off.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\MyCodeTools"))
			{
				if (key.GetValue("ShowWelcomeForm") == null)
				{
					key.SetValue("ShowWelcomeForm", "1");
				}
			}
			Application.EnableVisualStyles();
			VisualStudio vs = new VisualStudio(args[1]);
			vs.MainWindow.Shown += (s, e) => vs.Load(Path.GetFullPath(args[0]));
			Application.Run(vs.MainWindow);
			return 0;
		}
	}
}
