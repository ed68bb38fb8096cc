/*
 * A read-only, non-wrapping window for previewing code. Its close button only hides it, while a
 * close for any other reason goes ahead.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MyAddins.Form
{
	/// <summary>
	/// 预览生成代码的窗口;Connect 只建一次,关闭时只是隐藏。
	/// </summary>
	public class execSqlCS:System.Windows.Forms.Form
	{
		public System.Windows.Forms.RichTextBox richTextBox1;

		public execSqlCS()
		{
			InitializeComponent();
		}

		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// richTextBox1
			// 
			this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBox1.Font = new System.Drawing.Font("Courier New", 9F);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.WordWrap = false;
			// 
			// execSqlCS
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.Controls.Add(this.richTextBox1);
			this.Name = "execSqlCS";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "预览代码";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.execSqlCS_FormClosing);
			this.ResumeLayout(false);
		}
		#endregion

		private void execSqlCS_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Only a close started by the user is turned into a hide.
			if(e.CloseReason!=CloseReason.UserClosing)return;
			e.Cancel=true;
			this.Hide();
		}
	}
}
