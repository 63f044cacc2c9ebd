/*
 * Renders disk use per agent as an HTML table: each agent's size, its share of the total and its
 * revision count, followed by a totals row. The rows come from SpaceByClientData already sorted by
 * size, largest first, and are read by position through the Column enum.
 */
using System.Web.UI.WebControls;
using System.Data;
using System.Threading;

using dratavo.arch.lang;


namespace dratavo.apps.enterprise.reporting
{
	/// <summary>
	/// Provides a summary of disk storage used on a client by client basis
	/// </summary>
	public class SpaceByClientReport : HtmlReportBase
	{
		enum Column 
		{
			Client = 0,
			DiskSpace,
			RevCount
		};

		public SpaceByClientReport() :base()
		{
			CDPLang lang = CDPLang.GetCDPLang();

			// init local member variables
			_code = "CDP-DiskSpaceByAgent";
			_name = lang.GetString("T1380", "Disk Space by Agent");
			_description = lang.GetString("T1381", "Summary of disk space usage by agent");
			_sectionCount = 1;
		}

		public override void Build(ManualResetEvent cancelOperation)
		{
			Clear();
			Init();

			BuildMainQuerySection(_dataSections[0], cancelOperation);

			base.Build (cancelOperation);
		}

		private void BuildMainQuerySection(ReportDataSection section, ManualResetEvent cancelOperation)
		{
			SpaceByClientData tmpData = new SpaceByClientData();

			DataSet dataSet = tmpData.GetData(cancelOperation);
			DataTable resultTable = dataSet.Tables[0];

			ulong totalClientDisk = 0;
			ulong totalRevCount = 0;

			// The first pass only sums disk space, because every row's percentage needs the grand
			// total before any row can be written.
			foreach(DataRow row in resultTable.Rows)
			{
				totalClientDisk += (ulong)row[(int)Column.DiskSpace];
			}

			// Build table headers
			using (ReportTableRow row = new ReportTableRow())
			{
				CDPLang lang = CDPLang.GetCDPLang();
				row.AddCell(lang.GetString("T1141", "Agent"), "colhead");
				row.Cells[row.Cells.Count-1].Style.Add("width", "25%");
				row.AddCell(lang.GetString("T1382", "Size on Disk"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "25%");
				row.AddCell(lang.GetString("T1383", "Percent of Total"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "25%");
				row.AddCell(lang.GetString("T1384", "Files and Revisions"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "25%");

				section.MainTable.Rows.Add(row);
			}


			// Add detail rows
			foreach(DataRow dRow in resultTable.Rows)
			{
				ReportTableRow row = new ReportTableRow();

				ulong clientDisk = (ulong)dRow[(int)Column.DiskSpace];
				// Example: an agent using 30 MB out of a 120 MB total gives 30 / 120 * 100, shown
				// as 25.00%.
				double ratio = (double)clientDisk / (double)totalClientDisk * 100;
				ulong revCount = (ulong)dRow[(int)Column.RevCount];

				row.AddCell(dRow[0].ToString());
				// Detail sizes are always shown in MB, while the totals row picks its own best-fit
				// unit.
				row.AddCell(FileSizeFunc.FileSizeToMBHtml(clientDisk), HorizontalAlign.Center);
				row.AddCell(ratio.ToString("n2")+"%", HorizontalAlign.Center);
				row.AddCell(revCount.ToString("n0"), HorizontalAlign.Center);

				section.MainTable.Rows.Add(row);

				totalRevCount += revCount;
			}

			// Add totals row
			using(ReportTableRow row = new ReportTableRow())
			{
				CDPLang lang = CDPLang.GetCDPLang();
				row.AddCell(lang.GetString("T1356", "Totals"), "colfoot");
				row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(totalClientDisk), "colfoot", HorizontalAlign.Center);
				// The totals row prints a fixed 100.00% instead of summing the rounded row
				// percentages, which might not add up exactly.
				row.AddCell(((float)100f).ToString("n2")+"%", "colfoot", HorizontalAlign.Center);
				row.AddCell(totalRevCount.ToString("n0"), "colfoot", HorizontalAlign.Center);

				section.MainTable.Rows.Add(row);
			}
		}
	}
}
