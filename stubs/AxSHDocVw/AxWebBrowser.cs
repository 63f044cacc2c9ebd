// Stand-in for AxSHDocVw.AxWebBrowser, the ActiveX web browser wrapper that ReportViewer hosts
// (an Internet Explorer control, which can't be had here). Only the members ReportViewer uses:
// Navigate shows the text of the report file it is given in a read-only text box filling the
// control.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public class AxWebBrowser : UserControl, ISupportInitialize
	{
		private TextBox mText;

		public AxWebBrowser()
		{
			mText = new TextBox();
			mText.Multiline = true;
			mText.ReadOnly = true;
			mText.ScrollBars = ScrollBars.Both;
			mText.WordWrap = false;
			mText.Dock = DockStyle.Fill;
			Controls.Add(mText);
		}

		public ContainerControl ContainingControl { get; set; }

		public AxHost.State OcxState { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>
		/// Shows the page's text: scripts, styles and tags dropped, rows and paragraphs on their
		/// own lines, table cells separated by tabs, entities decoded.
		/// </summary>
		public virtual void Navigate(string uRL)
		{
			string html;
			try
			{
				html = File.ReadAllText(uRL.StartsWith("file://") ? new Uri(uRL).LocalPath : uRL);
			}
			catch (Exception ex)
			{
				mText.Text = "The page cannot be displayed: " + ex.Message;
				return;
			}
			html = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			html = Regex.Replace(html, @"\s+", " ");
			html = Regex.Replace(html, @"<br\s*/?>|</(p|div|tr|h\d|li|table|title)\s*>", "\r\n", RegexOptions.IgnoreCase);
			html = Regex.Replace(html, @"</t[dh]\s*>", "\t", RegexOptions.IgnoreCase);
			html = Regex.Replace(html, @"<[^>]*>", "");
			mText.Text = WebUtility.HtmlDecode(Regex.Replace(html, @"(\r\n ?)+", "\r\n").Trim());
		}
	}
}
