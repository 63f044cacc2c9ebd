/*
 * Builds an HTML report of offsite storage with two parts: a totals section that compares the
 * offsite space all agents use with the appliance quota, and a detail section that lists each
 * agent's pending and existing offsite data. Build clears and reinitializes the report, then loads
 * one DataSet from OffsiteStatusData that holds an ApplianceInfo table and a Client table. If
 * cancellation was signalled during the load, it returns before building anything. The totals
 * section must run before the detail section, because it reads the quota into a field that the
 * detail section divides by. Both sections read client columns by position, so the Client table's
 * column order must match the Column enum.
 */
using System;
using System.Web.UI.WebControls;
using System.Data;
using System.Threading;

using dratavo.arch.lang;
using dratavo.app.connection;


namespace dratavo.apps.enterprise.reporting
{
	/// <summary>
	/// Reports the status of data selected for offsite service
	/// </summary>
	public class OffsiteStatusReport : HtmlReportBase
	{
		/// <summary>
		/// Quota read from the first ApplianceInfo row. It stays 0 until BuildExistOffsiteSection
		/// runs, and a quota of 0 makes both sections print a blank percentage cell.
		/// </summary>
		private ulong quota = 0;

		/// <summary>
		/// Positions of the Client table columns. The agent name comes first, then pending and
		/// existing sizes for server applications, then for folders and files, in this interleaved
		/// order.
		/// </summary>
		enum Column
		{
			Client = 0,
			PendingOffsiteServerApp,
			ExistOffsiteServerApp,
			PendingOffsiteFolderAndClientApp,
			ExistOffsiteFolderAndClientApp
		}

		/// <summary>
		/// Positions of the ApplianceInfo columns. Only Quota is read, and only from the first row.
		/// </summary>
		enum ApplInfoCol
		{
			Name = 0,
			Quota
		}

		/// <summary>
		/// Master report constructor
		/// </summary>
		public OffsiteStatusReport() :base()
		{
			CDPLang lang = CDPLang.GetCDPLang();

			// init local member variables
			_code = "CDP-OffsiteService";
			_name = lang.GetString("T1371", "Offsite Service");
			_description = lang.GetString("T1372", "Status of data selected for offsite service");
			_sectionCount = 2; // Totals and detail
		}

		public override void Build(ManualResetEvent cancelOperation)
		{
			Clear();
			Init();
			DataSet dataSet = LoadData(cancelOperation);

			// WaitOne with a zero timeout only polls the event and does not block. A signalled
			// event leaves the report cleared with no sections, and base.Build is skipped.
			if(cancelOperation.WaitOne(0, false))
				return;

			// Totals section
			BuildExistOffsiteSection(_dataSections[0], dataSet);

			// Detail section
			BuildDetailSection(_dataSections[1], dataSet);
			base.Build (cancelOperation);
		}

		private DataSet LoadData(ManualResetEvent cancelOperation)
		{
			OffsiteStatusData tmpData = new OffsiteStatusData();

			return tmpData.GetData(cancelOperation);
		}

		/// <summary>
		/// Sums existing offsite usage over every agent and writes one header row and one totals
		/// row: server share, folder-and-file share, their sum, the quota and the percentage used.
		/// It also stores the quota in the field that BuildDetailSection reads afterwards.
		/// </summary>
		private void BuildExistOffsiteSection(ReportDataSection section, DataSet dataSet)
		{
			CDPLang lang = CDPLang.GetCDPLang();
			section.AddHeadText(lang.GetString("T9999", "Total Offsite Data Used"), TextStyle.SubTitle);

			DataTable applTable = dataSet.Tables["ApplianceInfo"];
			DataTable clientTable = dataSet.Tables["Client"];

			// Build table headers
			using(ReportTableRow row = new ReportTableRow())
			{
				row.AddCell(lang.GetString("T9999", "Server Application Offsite Quota Used"), "colhead", HorizontalAlign.Center);
				// Each width is set on the cell just added. Five cells at 20% each fill the row.
				row.Cells[row.Cells.Count-1].Style.Add("width", "20%");
				row.AddCell(lang.GetString("T9999", "Folder and File Offsite Quota Used"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "20%");
				row.AddCell(lang.GetString("T9999", "Total Offsite Quota Used"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "20%");
				row.AddCell(lang.GetString("T9999", "Total Offsite Quota"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width","20%");
				row.AddCell(lang.GetString("T9999", "% Offsite Quota Used"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width","20%");

				section.MainTable.Rows.Add(row);
			}

			ulong clientsServerUsaged = 0;
			ulong clientsFileUsaged = 0;

			// Only the existing-offsite columns are totalled here. The unboxing cast needs the
			// cells to hold ulong values exactly; a boxed value of any other numeric type throws
			// InvalidCastException.
			foreach(DataRow tmpRow in clientTable.Rows)
			{
				clientsServerUsaged += (ulong)tmpRow[(int)Column.ExistOffsiteServerApp];
				clientsFileUsaged += (ulong)tmpRow[(int)Column.ExistOffsiteFolderAndClientApp];
			}

			// Add totals row
			{
				ReportTableRow row = new ReportTableRow();
				ulong usaged;
				double ratio;

				try
				{
					usaged = clientsServerUsaged + clientsFileUsaged;
					// The quota comes from the first ApplianceInfo row, so that table must have at
					// least one row by the time the totals are built.
					quota = (ulong)applTable.Rows[0][(int)ApplInfoCol.Quota];
					// Example: 5 GB used against a 20 GB quota gives 5 / 20 * 100 = 25, shown as
					// 25.00%. The division is done in double, so a zero quota yields Infinity or
					// NaN instead of throwing, and the cell below prints a blank in that case.
					ratio = (double)usaged / quota * 100;
					row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(clientsServerUsaged), HorizontalAlign.Center);
					row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(clientsFileUsaged), HorizontalAlign.Center);
					row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(usaged), HorizontalAlign.Center);
					row.AddCell(FileSizeFunc.FileSizeToGBHtml(quota), HorizontalAlign.Center);
					row.AddCell(String.Format("{0}",((quota == 0 ? "&nbsp;" : ratio.ToString("n2")+"%"))),HorizontalAlign.Center);

					section.MainTable.Rows.Add(row);
				}
				finally
				{
					if(row != null)
						row.Dispose();
				}
			}

		}

		private void BuildPendingOffsiteSection(ReportDataSection section, DataSet dataSet)
		{
			CDPLang lang = CDPLang.GetCDPLang();
			section.AddHeadText(lang.GetString("T9999", "Pending Data to be Uploaded"), TextStyle.SubTitle);

			DataTable applTable = dataSet.Tables["ApplianceInfo"];
			DataTable clientTable = dataSet.Tables["Client"];

			// Build table headers
			using(ReportTableRow row = new ReportTableRow())
			{
				row.AddCell(lang.GetString("T9999", "Server Application Data to be Uploaded Offsite"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "33%");
				row.AddCell(lang.GetString("T9999", "Folder and File Data to be Uploaded Offsite"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "33%");
				row.AddCell(lang.GetString("T9999", "Total Data to be Uploaded Offsite"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "33%");

				section.MainTable.Rows.Add(row);
			}

			ulong clientsServerOffsite = 0;
			ulong clientsFileClientOffsite = 0;

			foreach(DataRow tmpRow in clientTable.Rows) 
			{
				clientsServerOffsite += (ulong)tmpRow[(int)Column.PendingOffsiteServerApp];
				clientsFileClientOffsite += (ulong)tmpRow[(int)Column.PendingOffsiteFolderAndClientApp];
			}

			// Add totals row
			{
				ReportTableRow row = new ReportTableRow();
				ulong totalUpload;
				try
				{
					totalUpload = clientsServerOffsite + clientsFileClientOffsite;
					row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(clientsServerOffsite), HorizontalAlign.Center);
					row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(clientsFileClientOffsite), HorizontalAlign.Center);
					row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(totalUpload), HorizontalAlign.Center);

					section.MainTable.Rows.Add(row);
				}
				finally
				{
					if(row != null)
						row.Dispose();
				}
			}

		}

		/// <summary>
		/// Writes one row per agent with its pending and existing offsite sizes and its share of
		/// the appliance quota. The percentage uses the quota field, so it depends on
		/// BuildExistOffsiteSection having run first in Build.
		/// </summary>
		private void BuildDetailSection(ReportDataSection section, DataSet dataSet)
		{
			CDPLang lang = CDPLang.GetCDPLang();
			section.AddHeadText(lang.GetString("T1488", "Offsite Status by Agent"), TextStyle.SubTitle);

			DataTable clientTable = dataSet.Tables["Client"];

			// Build table headers
			using(ReportTableRow row = new ReportTableRow())
			{
				// Eight columns: 23% for the agent name and 11% for each of the seven size and
				// percentage columns, 100% in total.
				row.AddCell(lang.GetString("T9999", "Agent"), "colhead");
				row.Cells[row.Cells.Count-1].Style.Add("width", "23%");
				row.AddCell(lang.GetString("T9999", "Server Application Data to be Uploaded Offsite"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "11%");
				row.AddCell(lang.GetString("T9999", "Folder and File Data to be Uploaded Offsite"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "11%");
				row.AddCell(lang.GetString("T9999", "Total Data to be Uploaded Offsite"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "11%");				
				row.AddCell(lang.GetString("T9999", "Server Application Offsite Quota Used"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "11%");
				row.AddCell(lang.GetString("T9999", "Folder and File Offsite Quota Used"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "11%");
				row.AddCell(lang.GetString("T9999", "Total Offsite Quota Used"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width","11%");
				row.AddCell(lang.GetString("T9999", "% Offsite Quota Used"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width","11%");
				section.MainTable.Rows.Add(row);
			}

			foreach(DataRow clientRow in clientTable.Rows) 
			{
				ulong clientPendingServerSzData = (ulong)clientRow[(int)Column.PendingOffsiteServerApp];
				ulong clientPendingFileSzData = (ulong)clientRow[(int)Column.PendingOffsiteFolderAndClientApp];
				ulong clientExistServerSzData = (ulong)clientRow[(int)Column.ExistOffsiteServerApp];
				ulong clientExistFileSzData = (ulong)clientRow[(int)Column.ExistOffsiteFolderAndClientApp];
				ulong clientsPendingUploadData = clientPendingServerSzData + clientPendingFileSzData;
				ulong clientsUsageData = clientExistServerSzData + clientExistFileSzData;
				
				// Share of the whole appliance quota held by this one agent; for example, 2 GB
				// stored against a 20 GB quota gives 10.00%.
				double usageRatio =(double)clientsUsageData / quota * 100;
				
				// Agents with all four sizes at zero get no row, so the detail lists only agents
				// that have some pending or existing offsite data.
				if (clientExistServerSzData == 0 && clientPendingServerSzData == 0 && clientExistFileSzData == 0 && clientPendingFileSzData ==0)
					continue;
				// Add results row
				ReportTableRow row = new ReportTableRow();
				// Column 0 of the Client table holds the agent name.
				row.AddCell(clientRow[0].ToString());
				row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(clientPendingServerSzData), HorizontalAlign.Center);
				row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(clientPendingFileSzData), HorizontalAlign.Center);
				row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(clientsPendingUploadData), HorizontalAlign.Center);
				row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(clientExistServerSzData), HorizontalAlign.Center);
				row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(clientExistFileSzData), HorizontalAlign.Center);
				row.AddCell(FileSizeFunc.FileSizeToBestFitHtml(clientsUsageData), HorizontalAlign.Center);					
				row.AddCell(String.Format("{0}", ((quota == 0 ? "&nbsp;" : usageRatio.ToString("n2")+"%"))), HorizontalAlign.Center);

				section.MainTable.Rows.Add(row);
			}
		}
	}
}
