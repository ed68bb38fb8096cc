/*
 * Colours keywords in a RichTextBox by joining a keyword list into one regex and painting every
 * match blue. Three static lists serve SQL, C# and VB.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MyAddins.SyntaxTools
{
	/// <summary>
	/// 给 RichTextBox 中的关键字着色。
	/// </summary>
	public class SyntaxColor
	{
		public static readonly string[] SqlKeywords={"select","insert","update","delete","into","values","set","from","where","and","or","not","null","order","by","group","having","create","drop","alter","table","procedure","as","exec","join","on","in","like","top","distinct"};
		public static readonly string[] CSharpKeywords={"using","namespace","public","private","protected","static","abstract","sealed","class","new","return","this","void","string","int","bool","if","else","foreach","null","true","false","get","set","value","object"};
		public static readonly string[] VBKeywords={"Imports","Namespace","Public","Private","Protected","Shared","MustInherit","MustOverride","NotInheritable","Class","New","Return","Me","Sub","Function","Property","Get","Set","End","As","ByVal","If","Then","Else","Nothing","Dim","Inherits","Overridable","Value","Object","String","Integer"};

		/// <summary>
		/// 把文本恢复为黑色,再把关键字标成蓝色;光标与选区保持不变。
		/// </summary>
		public static void Colour(RichTextBox box,string[] keywords,bool ignoreCase)
		{
			// Saved so the caret and selection return after the loop moves the selection to paint
			// each match.
			int start=box.SelectionStart;
			int length=box.SelectionLength;
			box.SelectAll();
			box.SelectionColor=Color.Black;
			// The \b boundaries keep matches to whole words; for example, "settings" does not
			// colour "set". Keywords are joined unescaped, so each must be a plain word.
			string pattern=@"\b("+string.Join("|",keywords)+@")\b";
			// With ignoreCase true, "SELECT" matches "select".
			foreach(Match match in Regex.Matches(box.Text,pattern,ignoreCase?RegexOptions.IgnoreCase:RegexOptions.None))
			{
				box.Select(match.Index,match.Length);
				box.SelectionColor=Color.Blue;
			}
			box.Select(start,length);
			// Sets the typing colour at the caret back to black. With a non-empty selection, this
			// also turns any keywords inside it black.
			box.SelectionColor=Color.Black;
		}
	}
}
