using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using MyAddins;
using VSHost;
using Xunit;

namespace MyAddins.Tests
{
	/// <summary>Connect as the stand-in Visual Studio loads, runs and unloads it.</summary>
	public class HostTests
	{
		private static VisualStudio Start()
		{
			VisualStudio vs = new VisualStudio(TestData.NewProject());
			vs.Load(typeof(Connect).Assembly.Location);
			return vs;
		}

		private static ToolStripMenuItem CodeMenu(VisualStudio vs)
		{
			return vs.MenuBar.Items.OfType<ToolStripMenuItem>().SingleOrDefault(item => item.Text == "代码工具(&C)");
		}

		private static T[] Open<T>() where T : System.Windows.Forms.Form
		{
			return Application.OpenForms.OfType<T>().ToArray();
		}

		[Fact]
		public void StartupAddsTheCommandsTheMenuAndTheToolWindow()
		{
			VisualStudio vs = Start();

			Assert.Equal(new[] { "MyAddins.Connect.MyCodeTool", "MyAddins.Connect.MyCodeToolSetup", "MyAddins.Connect.ExecSqlTool" }, vs.CommandsObject.Items.Select(c => c.Name));
			Assert.Equal(new[] { "代码生成 (&A)", "用户选项 (&S)", "Sql查询工具 (&E)" }, CodeMenu(vs).DropDownItems.Cast<ToolStripItem>().Select(item => item.Text));
			Assert.Equal("代码生成器", Connect.windowExplorer.Caption);
			Assert.Equal(250, Connect.windowExplorer.Width);
			Assert.Same(Connect.menuExplore, vs.ToolWindowArea.Controls.OfType<Panel>().Single().Controls[0]);
		}

		[Fact]
		public void TheWelcomeFormFollowsTheRegistryValue()
		{
			// Earlier starts show it too where the value is already "1", as after the README's start.
			foreach (Form.welCome earlier in Open<Form.welCome>())
				earlier.Close();
			try
			{
				// With the value "0", a start shows no welcome form; with "1" it shows exactly
				// one. The finally block removes the key so no other test sees either value.
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\MyCodeTools"))
					key.SetValue("ShowWelcomeForm", "0");
				Start();
				Assert.Empty(Open<Form.welCome>());

				using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\MyCodeTools"))
					key.SetValue("ShowWelcomeForm", "1");
				Start();
				Form.welCome welcome = Assert.Single(Open<Form.welCome>());
				welcome.Close();
			}
			finally
			{
				Registry.CurrentUser.DeleteSubKeyTree("Software\\MyCodeTools", false);
			}
		}

		[Fact]
		public void TheMenuCommandsShowTheirWindowsOneAtATime()
		{
			VisualStudio vs = Start();
			Connect.menuExplore.listView1.Items.Add("Customer");
			Connect.menuExplore.dataTable.Rows.Add("Customer", "CustomerEntity");

			// The first command clears the table list and the table data.
			vs.CommandsObject.Items[0].Invoke();
			Assert.Empty(Connect.menuExplore.listView1.Items);
			Assert.Empty(Connect.menuExplore.dataTable.Rows);

			vs.CommandsObject.Items[1].Invoke();
			// A second invoke reuses the open setup form, and after it is closed the next invoke
			// opens a new one.
			vs.CommandsObject.Items[1].Invoke();
			Assert.Single(Open<Form.setupForm>()).Close();
			vs.CommandsObject.Items[1].Invoke();
			Assert.Single(Open<Form.setupForm>()).Close();

			vs.CommandsObject.Items[2].Invoke();
			vs.CommandsObject.Items[2].Invoke();
			Form.execSql sql = Assert.Single(Open<Form.execSql>());
			// The title ends in (UnError) because this project has no saved database type.
			Assert.Equal("Sql查询工具 (UnError)", sql.Text);
			sql.Close();
		}

		[Fact]
		public void UnloadingRemovesTheCommandsAndTheMenu()
		{
			VisualStudio vs = Start();

			((ToolStripMenuItem)vs.MenuBar.Items[0]).DropDownItems[1].PerformClick();

			Assert.Empty(vs.CommandsObject.Items);
			Assert.Null(CodeMenu(vs));
			Assert.Null(vs.CommandBarsObject["代码工具(&C)"]);
		}
	}
}
