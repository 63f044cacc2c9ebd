/*
 * Provides a report whose output is just its description, written into a minimal standalone HTML
 * page with an inline stylesheet. Build only resets the report and defers to the base Build, and
 * RenderReport writes the page directly rather than using any data sections.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Threading;

namespace dratavo.apps.enterprise.reporting
{
	/// <summary>
	/// Summary description for UserMessageReportBase.
	/// </summary>
	public class UserMessageReportBase : HtmlReportBase
	{
		public UserMessageReportBase()
		{}

		public override void Build(ManualResetEvent cancelOperation)
		{
			Clear();
			Init();
			base.Build(cancelOperation);
		}

		/// <summary>
		/// The page is written in order: html, a UTF-8 content-type meta element, a head with
		/// inline styles for body and div.message, then a body holding a single div.
		/// </summary>
		public override void RenderReport(HtmlTextWriter writer)
		{
			// NOTE:
			// this is a Firefox work around to get the report into Print Preview
			writer.WriteFullBeginTag("html");
			writer.WriteLine("<META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
			writer.WriteLine();

			writer.WriteFullBeginTag("head");
			writer.WriteLine();
			// style
			writer.WriteBeginTag("style");
			writer.WriteAttribute("type", "text/css");
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.WriteLine();
			writer.WriteLine("body {font-family: Arial, Verdana, Geneva, Helvetica, sans-serif;}");
			writer.WriteLine("div.message {font-size: xx-small; padding: 5px}");
			writer.WriteEndTag("style");
			writer.WriteLine();
			// eostyle
			writer.WriteEndTag("head");
			writer.WriteLine();

			writer.WriteFullBeginTag("body");
			writer.WriteLine();

			HtmlGenericControl divMsg = new HtmlGenericControl("div"); 
			divMsg.Attributes.Add("class", "message");
			// InnerText HTML-encodes the description when the div renders.
			divMsg.InnerText = this._description;
			divMsg.RenderControl(writer);
			
			writer.WriteEndTag("body");
			writer.WriteEndTag("html");
		}
	}
}
