/*
 * Connects this add-in to the Visual Studio automation host (EnvDTE) and handles its commands. On
 * a Startup connection, OnConnection registers three named commands, adds them to a new top-level
 * menu, and creates a docked tool window that hosts a MenuExplore user control. On host shutdown
 * or user close, OnDisconnection deletes those commands and the menu. The static fields hold the
 * DTE, the add-in instance, the window and the hosted control so that other classes can reach
 * them. QueryStatus reports the three commands as enabled, and Exec turns each one into showing a
 * window or form.
 */
using Extensibility;
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;
using EnvDTE;
using VSLangProj;
using System.Resources;

using MyAddins.SyntaxTools;
namespace MyAddins
{
    /// <summary>
    ///   用于实现外接程序的对象。
    /// </summary>
    /// <seealso class='IDTExtensibility2' />
    [GuidAttribute("8D895F40-B830-424E-93F3-425367047868"), ProgId("MyAddins.Connect")]
    public class Connect : Extensibility.IDTExtensibility2, IDTCommandTarget
    {
        #region 全局变量
        /// <summary>
        /// Root automation object, assigned at the start of every OnConnection call. Exec and
        /// OnDisconnection read it, and OnConnection passes it by reference to MenuExplore.SetDte.
        /// </summary>
        public static EnvDTE._DTE applicationObject;
        public static AddIn addInInstance;
        public static Window windowExplorer;
        /// <summary>
        /// Control hosted inside windowExplorer. It stays null until hosting succeeds in
        /// OnConnection, yet the MyCodeTool branch of Exec dereferences it without a check.
        /// </summary>
        public static Form.MenuExplore menuExplore;
        /// <summary>
        /// Shared configuration instance. Exec reads DBSrc and DBType from it to open the SQL form.
        /// </summary>
        public static Setting setting = new Setting();
        public static Form.execSqlCS execSqlCS = new Form.execSqlCS();
        #endregion
        /// <summary>
        /// Starts as close and becomes runing only on a Startup connection. OnDisconnection checks
        /// it and skips all cleanup while it is still close.
        /// </summary>
        private AddinsState addinsstate = AddinsState.close;
        /// <summary>
        ///		实现 Connect 对象的构造函数。请将您的初始化代码置于此方法内。
        /// </summary>
        public Connect()
        {
        }

        #region IDTExtensibility2 成员

        /// <summary>
        ///      实现 IDTExtensibility2 接口的 OnConnection 方法。接收正在加载外接程序的通知。
        /// </summary>
        /// <param term='application'>
        ///      宿主应用程序的根对象。
        /// </param>
        /// <param term='connectMode'>
        ///      描述外接程序的加载方式。
        /// </param>
        /// <param term='addInInst'>
        ///      表示此外接程序的对象。
        /// </param>
        /// <seealso class='IDTExtensibility2' />
        public void OnConnection(object applicationObject, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        {
            Connect.applicationObject = (EnvDTE._DTE)applicationObject;
            addInInstance = (EnvDTE.AddIn)addInInst;
            // An AfterStartup load only shows a notice and returns. Nothing is registered and
            // addinsstate stays close, so a later disconnect has nothing to remove.
            if (connectMode == Extensibility.ext_ConnectMode.ext_cm_AfterStartup)
            {
                MessageBox.Show("在下次启动时将自动加载该组件", "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (connectMode == Extensibility.ext_ConnectMode.ext_cm_Startup)
            {
                // This is set before the try block, so a failure partway through registration
                // still lets OnDisconnection attempt removal of whatever was created.
                this.addinsstate = AddinsState.runing;
                object[] contextGUIDS = new object[] { };
                Commands commands = Connect.applicationObject.Commands;
                Microsoft.Office.Core._CommandBars commandbars = (Microsoft.Office.Core._CommandBars)Connect.applicationObject.CommandBars;

                // If any call in this block throws, its message is shown and every later step is
                // skipped. For example, if a command fails to register, the menu and the tool
                // window are never created.
                try
                {
                    //代码生成器
                    EnvDTE.Command cmdCodeTool =
                        commands.AddNamedCommand(addInInstance, "MyCodeTool", "代码生成 (&A)", "添加自动生成的代码", true, 127, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled);

                    // The host forms full command names from the ProgId and the short name, for
                    // example "MyAddins.Connect.MyCodeToolSetup". QueryStatus, Exec and
                    // OnDisconnection compare against exactly these strings.
                    EnvDTE.Command cmdCodeToolSetup =
                        commands.AddNamedCommand(addInInstance, "MyCodeToolSetup", "用户选项 (&S)", "自动生成代码的选项", true, 0, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled);
                    EnvDTE.Command cmdexecSqlTool =
                        commands.AddNamedCommand(addInInstance, "ExecSqlTool", "Sql查询工具 (&E)", "Sql查询语句执行工具", true, 0, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled);
                    // The menu is placed after the last existing main menu item. For example, with
                    // 10 controls on MenuBar it goes to position 11. Its caption must match the
                    // lookup in OnDisconnection.
                    Microsoft.Office.Core.CommandBar commandBar = (Microsoft.Office.Core.CommandBar)commands.AddCommandBar("代码工具(&C)", vsCommandBarType.vsCommandBarTypeMenu, commandbars["MenuBar"], commandbars["MenuBar"].Controls.Count + 1);
                    // Positions 1 to 3 fix the order of the three items within the new menu.
                    cmdCodeTool.AddControl(commandBar, 1);
                    cmdCodeToolSetup.AddControl(commandBar, 2);
                    cmdexecSqlTool.AddControl(commandBar, 3);

                    // Fixed GUID identifying this tool window to the host. objTemp receives the
                    // hosting control through the ref argument of CreateToolWindow.
                    string guid_Window = "{2052130D-102D-4e87-9092-72EEC8D1EAD9}";
                    Object objTemp = null;

                    windowExplorer =
                        Connect.applicationObject.Windows.CreateToolWindow(addInInstance, "VSUserControlHost.VSUserControlHostCtl", "代码生成器", guid_Window, ref objTemp);
                    windowExplorer.Visible = true;
                    windowExplorer.IsFloating = false;
                    windowExplorer.Linkable = true;
                    windowExplorer.Width = 250;
                    windowExplorer.Height = 550;


                    // The host control loads the named type from this assembly's file and returns
                    // the instance. It is cast to MenuExplore so the rest of the add-in can use it
                    // directly.
                    VSUserControlHostLib.IVSUserControlHostCtl VSCtrl = (VSUserControlHostLib.IVSUserControlHostCtl)objTemp;
                    Assembly assem = Assembly.GetExecutingAssembly();
                    menuExplore = (Form.MenuExplore)VSCtrl.HostUserControl(assem.Location, "MyAddins.Form.MenuExplore");
                    menuExplore.SetDte(ref Connect.applicationObject);


                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

        }
        /// <summary>
        ///     实现 IDTExtensibility2 接口的 OnDisconnection 方法。接收正在卸载外接程序的通知。
        /// </summary>
        /// <param term='disconnectMode'>
        ///      描述外接程序的卸载方式。
        /// </param>
        /// <param term='custom'>
        ///      特定于宿主应用程序的参数的数组。
        /// </param>
        /// <seealso class='IDTExtensibility2' />
        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
        {
            // Registration never ran, so there are no commands or menu to remove.
            if (this.addinsstate == AddinsState.close)
            {
                return;
            }

            try
            {
                // Only these two modes remove the commands and the menu. In any other mode the try
                // block does nothing, but the tool window is still hidden below.
                if (disconnectMode == Extensibility.ext_DisconnectMode.ext_dm_HostShutdown || disconnectMode == Extensibility.ext_DisconnectMode.ext_dm_UserClosed)
                {
                    // Marking the state closed first means a repeated disconnect returns at the
                    // guard above instead of deleting again.
                    this.addinsstate = AddinsState.close;
                    //delete code cmd
                    Command cmdCodeTool = applicationObject.Commands.Item("MyAddins.Connect.MyCodeTool", -1);
                    if (cmdCodeTool != null)
                    {
                        cmdCodeTool.Delete();
                    }

                    //delete setup
                    Command cmdSetup = applicationObject.Commands.Item("MyAddins.Connect.MyCodeToolSetup", -1);
                    if (cmdSetup != null)
                    {
                        cmdSetup.Delete();
                    }

                    Command cmdSql = applicationObject.Commands.Item("MyAddins.Connect.ExecSqlTool", -1);
                    if (cmdSql != null)
                    {
                        cmdSql.Delete();
                    }

                    //delete menu
                    Microsoft.Office.Core.CommandBar codeToolBar = ((Microsoft.Office.Core._CommandBars)applicationObject.CommandBars)["代码工具(&C)"];
                    // The caption lookup must match the one passed to AddCommandBar in
                    // OnConnection.
                    if (codeToolBar != null)
                    {
                        applicationObject.Commands.RemoveCommandBar(codeToolBar);
                    }

                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // This runs for every disconnect mode that passes the guard, even after a cleanup
            // error, because it sits outside the try block.
            if (windowExplorer != null)
            {
                windowExplorer.Visible = false;
            }
        }

        /// <summary>
        ///		实现 IDTExtensibility2 接口的 OnAddInsUpdate 方法。当外接程序集合已更改时接收通知。
        /// </summary>
        /// <param term='custom'>
        ///		特定于宿主应用程序的参数的数组。
        /// </param>		
        /// <seealso class='IDTExtensibility2' />
        public void OnAddInsUpdate(ref System.Array custom)
        {
        }

        /// <summary>
        ///		实现 IDTExtensibility2 接口的 OnStartupComplete 方法。接收宿主应用程序已完成加载的通知。
        /// </summary>
        /// <param term='custom'>
        ///		特定于宿主应用程序的参数的数组。
        /// </param>
        /// <seealso class='IDTExtensibility2' />
        public void OnStartupComplete(ref System.Array custom)
        {
            try
            {
                // The welcome form is shown modelessly, only when the static setting asks for it.
                // Any exception is reported and does not stop startup.
                if (Setting.GetIsShowWelcome())
                {
                    Form.welCome frmwelcom = new Form.welCome();
                    frmwelcom.Show();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
        /// <summary>
        ///		实现 IDTExtensibility2 接口的 OnBeginShutdown 方法。接收正在卸载主机应用程序的通知。
        /// </summary>
        /// <param term='custom'>
        ///		特定于宿主应用程序的参数的数组。
        /// </param>
        /// <seealso class='IDTExtensibility2' />
        public void OnBeginShutdown(ref System.Array custom)
        {
        }
        #endregion

        #region IDTCommandTarget 成员

        public void QueryStatus(string commandName, EnvDTE.vsCommandStatusTextWanted neededText, ref EnvDTE.vsCommandStatus status, ref object commandText)
        {
            // Status is set only when the host asks for no text. Unknown command names leave
            // status untouched.
            if (neededText == EnvDTE.vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
            {
                if (commandName == "MyAddins.Connect.MyCodeTool")
                {
                    status = (vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported);
                    return;
                }
                if (commandName == "MyAddins.Connect.MyCodeToolSetup")
                {
                    status = (vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported);
                    return;
                }
                if (commandName == "MyAddins.Connect.ExecSqlTool")
                {
                    status = (vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported);
                    return;
                }
            }
        }

        public void Exec(string commandName, EnvDTE.vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            // Defaults to not handled, so commands this add-in does not recognise pass on to other
            // handlers.
            handled = false;
            if (executeOption == EnvDTE.vsCommandExecOption.vsCommandExecOptionDoDefault)
            {
                if (commandName == "MyAddins.Connect.MyCodeTool")
                {
                    // Re-showing the tool window also clears both its list view and its data
                    // table, so every invocation starts from an empty list.
                    windowExplorer.Visible = true;
                    menuExplore.listView1.Items.Clear();
                    menuExplore.dataTable.Rows.Clear();
                    handled = true;
                    return;
                }
                else if (commandName == "MyAddins.Connect.MyCodeToolSetup")
                {
                    // The factory may return null, and then nothing is shown. The command still
                    // counts as handled.
                    Form.setupForm fSetup = Form.setupForm.getSetupForm();
                    if (fSetup != null)
                    {
                        fSetup.Show();
                    }

                    handled = true;
                    return;
                }
                else if (commandName == "MyAddins.Connect.ExecSqlTool")
                {
                    // The SQL form receives the stored connection source and the database type
                    // converted by DBTypeToEnum.
                    Form.execSql fSql = Form.execSql.getSqlForm(setting.DBSrc, Setting.DBTypeToEnum(setting.DBType));


                    if (fSql != null)
                    {
                        fSql.Show();
                    }

                    // This is the last branch, so falling out of it has the same effect as the
                    // early returns above.
                    handled = true;
                }
            }
        }

        #endregion
    }
}
