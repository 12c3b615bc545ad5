using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	/// <summary>
	/// Small helpers shared by the plugins.
	/// </summary>
	public class Utilities
	{
		#region "static public functions"

		/// <summary>
		/// Removes the characters that a file or folder name may not hold (like the question mark).
		/// With IsPath true the value is a relative path and its \ separators are kept.
		/// </summary>
		public static string MakeValidFileSystemName(string Name, bool IsPath)
		{
			StringBuilder sb = new StringBuilder();
			foreach(char c in Name)
			{
				if(c < 32 || "/:*?\"<>|".IndexOf(c) != -1) continue;
				if(c == '\\' && !IsPath) continue;
				sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Stretches the last column of the list view to fill its client width.
		/// </summary>
		public static void ResizeLastListViewColumn(ListView lvw)
		{
			if(lvw.Columns.Count == 0) return;
			int width = lvw.ClientSize.Width;
			for(int i = 0; i < lvw.Columns.Count - 1; i++) width -= lvw.Columns[i].Width;
			if(width > 20) lvw.Columns[lvw.Columns.Count - 1].Width = width;
		}

		/// <summary>
		/// Decodes HTML character entities (&amp;amp;, &amp;nbsp;, &amp;#39;, ...) and drops control
		/// characters other than tab, carriage return and line feed.
		/// </summary>
		public static string RemoveSpecialChars(string Text)
		{
			StringBuilder sb = new StringBuilder();
			foreach(char c in WebUtility.HtmlDecode(Text))
			{
				if(c == '\u00A0') sb.Append(' ');
				else if(c >= 32 || c == '\t' || c == '\r' || c == '\n') sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns the date and time as iCalendar UTC DATE-TIME text, e.g. 20061231T235959Z.
		/// </summary>
		public static string ConvertToiCalDateTime(DateTime Value)
		{
			return Value.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
		}

		#endregion "static public functions"
	}
}
