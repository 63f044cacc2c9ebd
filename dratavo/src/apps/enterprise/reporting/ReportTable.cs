/*
 * Provides the web table types used to lay out reports. The cell class turns a horizontal
 * alignment into a text-align style, and the row class offers AddCell overloads that all funnel
 * into one method, which creates a styled cell and appends it.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace dratavo.apps.enterprise.reporting
{
	#region ReportTable
	/// <summary>
	/// Summary description for ReportTable.
	/// </summary>
	public class ReportTable : Table
	{
		public ReportTable()
		{
		}
	}
	#endregion

	#region ReportTableCell
	public class ReportTableCell : TableCell
	{
		public ReportTableCell() : this(HorizontalAlign.NotSet)
		{}

		public ReportTableCell(HorizontalAlign hAlign)
		{
			// The style value is the enum member's name, so HorizontalAlign.Right becomes "Right".
			if ( hAlign != HorizontalAlign.NotSet )
				Style.Add("text-align", Enum.GetName(typeof(HorizontalAlign), hAlign));
		}
	}
	#endregion

	#region ReportTableRow
	public class ReportTableRow : TableRow
	{
		public ReportTableRow()
		{}

		public void AddCell(string content)
		{
			AddCell(content, string.Empty, HorizontalAlign.NotSet);
		}

		public void AddCell(string content, string cssClass)
		{
			AddCell(content, cssClass, HorizontalAlign.NotSet);
		}

		public void AddCell(string content, HorizontalAlign hAlign)
		{
			AddCell(content, string.Empty, hAlign);
		}

		public void AddCell(string content, string cssClass, HorizontalAlign hAlign)
		{
			ReportTableCell trtc = new ReportTableCell(hAlign);
			trtc.CssClass = cssClass;
			// Empty content becomes a non-breaking space so the cell still renders. Text is
			// assigned without encoding, so callers must encode user data.
			if ( content != string.Empty )
				trtc.Text = content;
			else
				trtc.Text = "&nbsp;";
			this.Cells.Add(trtc);
		}
	}
	#endregion
}
