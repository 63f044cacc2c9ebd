/*
 * One report section made of three tables: head and foot use the desc class for lines of
 * descriptive text, and the main table uses data2, the bordered grid style, for the section's
 * data. AddHeadText and AddFootText each append one row, and HtmlReportBase.Build later places the
 * three tables into the page in head, main, foot order.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace dratavo.apps.enterprise.reporting
{
	public class ReportDataSection
	{
		private ReportTable _headTable;
		private ReportTable _mainTable;
		private ReportTable _footTable;

		public ReportDataSection()
		{
			_headTable = new ReportTable();
			_mainTable = new ReportTable();
			_footTable = new ReportTable();
			_headTable.CssClass = "desc";
			_mainTable.CssClass = "data2";
			_footTable.CssClass = "desc";
		}

		public void Dispose()
		{
			_headTable.Dispose();
			_mainTable.Dispose();
			_footTable.Dispose();
		}

		public ReportTable HeadTable { get { return _headTable; } }
		public ReportTable MainTable { get { return _mainTable; } }
		public ReportTable FootTable { get { return _footTable; } }

		public void AddHeadText( string text, TextStyle textStyle )
		{ AddDescText( HeadTable, text, textStyle ); }

		public void AddFootText( string text, TextStyle textStyle )
		{ AddDescText( FootTable, text, textStyle ); }

		/// <summary>
		/// Each call appends a row holding one cell and one div, so lines appear in call order; the
		/// div class comes from TextStyleToClassValue.
		/// </summary>
		private void AddDescText( ReportTable table, string text, TextStyle textStyle )
		{
			TableRow tr;
			TableCell tc;
			HtmlGenericControl div;

			tr = new TableRow();
			tc = new TableCell();
			div = new HtmlGenericControl("div");
			div.Attributes.Add("class", ReportFunc.TextStyleToClassValue(textStyle));
			div.InnerText = text;
			tc.Controls.Add(div);
			tr.Cells.Add(tc);
			table.Rows.Add(tr);
		}
	}
}
