/*
 * Abstract HTML report that builds a fixed tree of ASP.NET table controls and renders it as a
 * standalone HTML page with inline CSS. Init creates an outer page table whose single cell holds a
 * body table; the body cell holds three child tables with IDs head, data and foot, the head filled
 * with a timestamp banner plus the report Name and Description. Init also creates _sectionCount
 * data sections, which subclasses fill before Build moves each section's head, main and foot
 * tables into the data table's cell. RenderReport writes the page with styles keyed to the CSS
 * classes set on those tables, and Clear disposes the tree and the sections.
 */
using System;
using System.Threading;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace dratavo.apps.enterprise.reporting
{
	public abstract class HtmlReportBase : ReportBase
	{
		/// <summary>
		/// Outermost table, one row and one cell wrapping _bodyTable; this is the control
		/// RenderReport renders.
		/// </summary>
		protected ReportTable _pageTable;
		protected ReportTable _bodyTable;

		/// <summary>
		/// Created in Init from _sectionCount, so a subclass must set _sectionCount before Init
		/// runs; the default 0 gives an empty array and Build then adds no sections.
		/// </summary>
		protected ReportDataSection[] _dataSections;
		protected int _sectionCount = 0;

		protected HtmlReportBase()
		{
		}

		/// <summary>
		/// Name and Description are read while the head table is built, so their backing fields
		/// must already be set when Init is called.
		/// </summary>
		protected override void Init()
		{
			_pageTable = new ReportTable();
			_bodyTable = new ReportTable();
			Table t;
			TableRow tr;
			TableCell tc;

			_pageTable.CssClass = "page";

			_bodyTable.CssClass = "page_content";

			tr = new TableRow();
			tc = new TableCell();
			tr.Cells.Add(tc);
			_pageTable.Rows.Add(tr);

			tr = new TableRow();
			tc = new TableCell();
			tr.Cells.Add(tc);
			_bodyTable.Rows.Add(tr);

			// Head table: a banner cell with the current local date and time and a rule, then a
			// cell with the report name (desc1) and description (desc3); its ID is what
			// GetBodyHeadTable looks up.
			t = new Table();
			t.ID = "head";
			t.CssClass = "desc";

			tr = new TableRow();
			tc = new TableCell();
			HtmlGenericControl bannerDiv = new HtmlGenericControl("span");
			bannerDiv.Attributes.Add("class", "banner");
			bannerDiv.InnerText = "PritaVio CDP - " +
				DateTime.Now.ToLongDateString() + ", " +
				DateTime.Now.ToShortTimeString();
			tc.Controls.Add(bannerDiv);
			HtmlGenericControl hr = new HtmlGenericControl("hr");
			tc.Controls.Add(hr);
			tr.Cells.Add(tc);
			t.Rows.Add(tr);

			tr = new TableRow();
			tc = new TableCell();
			HtmlGenericControl div = new HtmlGenericControl("div");
			div.Attributes.Add("class", "desc1");
			// InnerText is HTML-encoded when rendered, so markup characters in Name or Description
			// appear as plain text.
			div.InnerText = Name;
			tc.Controls.Add(div);
			div = new HtmlGenericControl("div");
			div.Attributes.Add("class", "desc3");
			div.InnerText = Description;
			tc.Controls.Add(div);
			tr.Cells.Add(tc);
			t.Rows.Add(tr);

			_bodyTable.Rows[0].Cells[0].Controls.Add(t);

			// The data table starts as one empty cell; Build appends every section's tables into
			// that cell.
			t = new Table();
			t.ID = "data";
			t.CssClass = "data1";

			tr = new TableRow();
			tc = new TableCell();
			tr.Cells.Add(tc);
			t.Rows.Add(tr);

			_bodyTable.Rows[0].Cells[0].Controls.Add(t);

			// The foot table gets one empty cell that subclasses can reach through
			// GetBodyFootTable.
			t = new Table();
			t.ID = "foot";
			t.CssClass = "desc";

			tr = new TableRow();
			tc = new TableCell();
			tr.Cells.Add(tc);
			t.Rows.Add(tr);

			_bodyTable.Rows[0].Cells[0].Controls.Add(t);

			_pageTable.Rows[0].Cells[0].Controls.Add(_bodyTable);

			// Sections are created after the tree, from whatever _sectionCount holds now;
			// IsInitialized is set last, so Clear disposes only a fully built tree.
			AddSections(_sectionCount);

			IsInitialized = true;
		}

		protected Table GetBodyHeadTable()
		{ return GetBodyTableChildTable("head"); }

		protected Table GetBodyDataTable()
		{ return GetBodyTableChildTable("data"); }

		protected Table GetBodyFootTable()
		{ return GetBodyTableChildTable("foot"); }

		/// <summary>
		/// Each control in the body cell is cast to Table; Init puts only Tables there, so a
		/// subclass adding another control type to that cell would make the cast throw. Returns the
		/// first table whose ID matches, or null when none does.
		/// </summary>
		private Table GetBodyTableChildTable(string id)
		{
			Table table = null;

			foreach (Table t in _bodyTable.Rows[0].Cells[0].Controls)
			{
				if (t.ID == id)
				{
					table = t;
					break;
				}
			}

			return table;
		}

		protected void AddSections(int count)
		{
			_dataSections = new ReportDataSection[count];
			for (int i = 0; i < _dataSections.Length; i++)
			{
				_dataSections[i] = new ReportDataSection();
			}
		}

		public override void Build(ManualResetEvent cancelOperation)
		{
			// WaitOne with a zero timeout only polls the event: if it is already signaled, the
			// method returns without adding sections and without setting IsBuilt.
			if (cancelOperation.WaitOne(0, false)) { return; }

			Table bodyDataTable = GetBodyDataTable();

			if (bodyDataTable != null)
			{
				// Sections go in array order, each as head, main and foot table followed by a <br>
				// literal that separates it from the next.
				foreach (ReportDataSection section in _dataSections)
				{
					bodyDataTable.Rows[0].Cells[0].Controls.Add(section.HeadTable);
					bodyDataTable.Rows[0].Cells[0].Controls.Add(section.MainTable);
					bodyDataTable.Rows[0].Cells[0].Controls.Add(section.FootTable);
					bodyDataTable.Rows[0].Cells[0].Controls.Add(new LiteralControl("<br>"));
				}
			}

			IsBuilt = true;
		}

		public override void Clear()
		{
			// Guarded because the tables and sections exist only after Init; base.Clear runs
			// either way to reset the status flags.
			if (IsInitialized)
			{
				_pageTable.Dispose();
				_bodyTable.Dispose();

				foreach (ReportDataSection section in _dataSections)
				{
					section.Dispose();
				}

				_pageTable = null;
				_bodyTable = null;
				_dataSections = null;
			}

			base.Clear();
		}

		/// <summary>
		/// Writes a full HTML document: a UTF-8 meta tag, an inline style sheet whose selectors
		/// match the CssClass values set in Init and by ReportDataSection and the desc1 to desc3
		/// div classes, then the rendered page table. Init must have run so that _pageTable is not
		/// null.
		/// </summary>
		public virtual void RenderReport(HtmlTextWriter writer)
		{
			writer.WriteFullBeginTag("html");
			writer.WriteLine("<META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
			writer.WriteLine();

			writer.WriteFullBeginTag("head");
			writer.WriteLine();

			writer.WriteBeginTag("style");
			writer.WriteAttribute("type", "text/css");
			writer.Write(HtmlTextWriter.TagRightChar);
			// start writing style contents
			writer.WriteLine();

			writer.WriteLine("body {font-family: Arial, Verdana, Geneva, Helvetica, sans-serif;}");
			writer.WriteLine("table {border-collapse: collapse;}");
			// white space in IE is NOT the same as in Mozilla and thus the page width must be set to 100% or 95%
			writer.WriteLine("table.page {width: 100%;}");
			writer.WriteLine("table.page tr {text-align: center;}");

			writer.WriteLine("table.page_content {background-color: White; border-style: none; width: 800px;}");
			writer.WriteLine("@media screen { table.page_content {background-color: White; border-style: none; width: 800px;} }");
			// For printing, the content table narrows to 600px; on screen it stays 800px.
			writer.WriteLine("@media print { table.page_content {background-color: White; border-style: none; width: 600px;} }");

			writer.WriteLine("table.header, table.header tr {text-align: left; width: 100%;}");
			writer.WriteLine("table.header td {padding: 5px;}");

			writer.WriteLine("table.desc {background-color: #FFFFFF; width: 100%;}");
			writer.WriteLine("table.desc td {font-size: xx-small; padding: 5px 20px; text-align: left; vertical-align: middle;}");

			writer.WriteLine("table.data1 {background-color: #FFFFFF; width: 100%;}");

			writer.WriteLine("table.data2 {background-color: #FFFFFF; width: 95%;}");
			writer.WriteLine("table.data2 td {font-size: xx-small; padding: 3px 6px; text-align: left; vertical-align: middle; border: 1px solid black;}");
			writer.WriteLine("table.data2 td.colhead {font-weight: bold; background-color: gainsboro; vertical-align: bottom}");
			writer.WriteLine("table.data2 td.colfoot {background-color: gainsboro; vertical-align: bottom}");

			writer.WriteLine("span.banner {font-size: xx-small; font-style: italic; padding: 6px 0px 3px 0px}");
			writer.WriteLine("div.desc1 {font-size: small; font-weight: bold; padding: 3px 0px 3px 0px}");
			writer.WriteLine("div.desc2 {font-size: x-small; font-weight: bold; padding: 6px 0px 3px 0px}");
			writer.WriteLine("div.desc3 {font-size: xx-small; padding: 1px 0px}");

			// end writing style contents
			writer.WriteEndTag("style");
			writer.WriteLine();

			writer.WriteEndTag("head");
			writer.WriteLine();

			writer.WriteFullBeginTag("body");
			writer.WriteLine();

			writer.WriteBeginTag("span");
			writer.WriteAttribute("class", "page");
			writer.Write(HtmlTextWriter.TagRightChar);
			_pageTable.RenderControl(writer);

			writer.WriteEndTag("body");

			writer.WriteEndTag("html");
			writer.WriteLine();
		}
	}
}
