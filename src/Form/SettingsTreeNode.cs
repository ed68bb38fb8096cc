/*
 * A tree node that carries the settings page to show when it is selected. Nodes built with
 * children carry no page, so their Control is null.
 */
using System;
using System.Windows.Forms;

namespace MyAddins.Form
{
	/// <summary>
	/// 设置树的节点,带有选中时显示的设置页。
	/// </summary>
	public class SettingsTreeNode:TreeNode
	{
		private Control control;

		/// <summary>一个设置页的节点</summary>
		public SettingsTreeNode(Control control,string text):base(text)
		{
			this.control=control;
		}

		/// <summary>没有设置页的父节点,Control 为 null</summary>
		public SettingsTreeNode(string text,SettingsTreeNode[] children):base(text,children)
		{
		}

		/// <summary>选中该节点时显示的设置页</summary>
		public Control Control
		{
			get{return control;}
		}
	}
}
