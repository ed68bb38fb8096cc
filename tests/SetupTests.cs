using System;
using System.IO;
using System.Linq;
using MyAddins;
using VSHost;
using Xunit;

namespace MyAddins.Tests
{
	/// <summary>The setup dialog's pages, saving and reading back the settings, the ORM reference.</summary>
	public class SetupTests
	{
		private static VisualStudio Start(string project)
		{
			VisualStudio vs = new VisualStudio(project);
			vs.Load(typeof(Connect).Assembly.Location);
			return vs;
		}

		[Fact]
		public void SavedSettingsAreReadBackAtTheNextStart()
		{
			string project = TestData.NewProject(".vbproj");
			Start(project);
			Setting saved = TestData.Setting("VB.Net", "ORM 架构");
			// The project is looked up among the VB.Net projects by its name "Demo".
			Assert.True(Setting.saveSetting(Setting.GetProject(Setting.GetProjects(Connect.applicationObject, "VB.Net"), "Demo"), saved));

			// A second load in the same project reads the saved settings, and the same Setting
			// instance is shared with the tool window.
			Start(project);

			Assert.Equal(saved.DBSrc, Connect.setting.DBSrc);
			Assert.Same(Connect.setting, Connect.menuExplore.setting);
			Assert.Equal("ORM 架构", Connect.menuExplore.comboBox2.SelectedItem);
			Form.setupForm form = Form.setupForm.getSetupForm();
			form.Show();
			Assert.Equal("Demo", form.userControl1.comboBox2.SelectedItem);
			Assert.Equal("MsSqlServer", form.userControl1.comboBox4.SelectedItem);
			Assert.Equal("Business.Entity", form.userControl4.textBox1.Text);
			form.Close();
			// Connect.setting is static and is reset so later tests start from defaults.
			Connect.setting = new Setting();
		}

		[Fact]
		public void TheSetupPagesListTheProjectsAndWriteTheConnectionString()
		{
			Start(TestData.NewProject());
			Form.setupForm form = Form.setupForm.getSetupForm();
			form.Show();
			try
			{
				// Only projects of the chosen language are listed, so the C# project disappears
				// under VB.Net.
				form.userControl1.comboBox1.SelectedItem = "C#.Net";
				Assert.Equal(new object[] { "Demo" }, form.userControl1.comboBox2.Items.Cast<object>());
				form.userControl1.comboBox1.SelectedItem = "VB.Net";
				Assert.Empty(form.userControl1.comboBox2.Items);

				form.userControl3.textBox1.Text = "shop.mdb";
				form.userControl1.comboBox4.SelectedItem = "MsAccess";
				// For MsAccess, button1 builds a Jet provider string with the file alone; for
				// MsSqlServer it adds catalog, user and password.
				form.userControl3.button1.PerformClick();
				Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=shop.mdb", form.userControl1.textBox1.Text);

				form.userControl3.textBox2.Text = "Shop";
				form.userControl3.textBox3.Text = "sa";
				form.userControl3.textBox4.Text = "pw";
				form.userControl1.comboBox4.SelectedItem = "MsSqlServer";
				form.userControl3.button1.PerformClick();
				Assert.Equal("Provider=SQLOLEDB;Data Source=shop.mdb;Initial Catalog=Shop;User ID=sa;Password=pw", form.userControl1.textBox1.Text);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void TheOrmReferenceIsAddedToTheChosenProject()
		{
			VisualStudio vs = Start(TestData.NewProject());
			Setting setting = TestData.Setting("C#.Net", "ORM 架构");

			Assert.False(ORMReference.CheckORMReference(setting, Connect.applicationObject));
			ORMReference.AddORMReference(setting, Connect.applicationObject);

			Assert.True(ORMReference.CheckORMReference(setting, Connect.applicationObject));
			// The reference path is the add-in's folder joined with a backslash, whatever the
			// platform's separator.
			Assert.Equal(new[] { Path.GetDirectoryName(typeof(Connect).Assembly.Location) + "\\PersistenceLayer.dll" }, vs.Project.References);
		}
	}
}
