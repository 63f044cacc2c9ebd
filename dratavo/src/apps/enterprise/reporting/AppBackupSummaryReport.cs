/*
 * Produces an HTML report of backup size and file count per object for three application ids,
 * placing each in its own section. Build resets the report, fetches the DataSet from
 * AppBackupSummaryData, and stops early if the cancel event is set. Otherwise it fills sections 0
 * to 2 and then calls the base Build. Each section holds a subtitle, a column-heading row, one row
 * per object grouped by client and instance through RowSpan cells, and a totals row.
 */
using System;
using System.Data;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using dratavo.arch.lang;

namespace dratavo.apps.enterprise.reporting
{
	#region AppBackupSummaryReport
	/// <summary>
	/// Report summarizing server-application backup data.
	/// </summary>
	public class AppBackupSummaryReport : HtmlReportBase
	{
		public AppBackupSummaryReport()
		{
			CDPLang lang = CDPLang.GetCDPLang();
			_code = "CDP-ServerAppBackupSummary";
			_name = lang.GetString("T1353","Server Application Backup Summary");
			_description = lang.GetString("T1354","Summary of server-application backup data");
			// Matches the three sections that Build fills, indexes 0, 1 and 2.
			_sectionCount = 3;
		}

		#region Build Methods
		public override void Build(ManualResetEvent cancelOperation)
		{
			Clear();
			Init();
			// The data is fetched in full before cancellation is checked; a cancel during the
			// fetch only shortens the client walk.
			DataSet dataSet = GetData(cancelOperation);

			// check if operation was cancelled
			if ( cancelOperation.WaitOne(0, false) )
				return;

			BuildSectionAppInstObj(_dataSections[0], dataSet, "MSSQL");
			BuildSectionAppInstObj(_dataSections[1], dataSet, "MSEXCHANGE");
			BuildSectionAppInstObj(_dataSections[2], dataSet, "MSADS");

			base.Build(cancelOperation);
		}

		private DataSet GetData(ManualResetEvent cancelOperation)
		{
			AppBackupSummaryData report =  new AppBackupSummaryData();
			return report.GetData(cancelOperation);
		}

		// Verbose: Agent - Client - Object (SQL)
		private void BuildSectionAppInstObj(ReportDataSection section, DataSet dataSet, string appId)
		{
			// FindRows on a view sorted by Id returns every client's row for this application.
			// When there are none, the section is left empty, with no heading or totals.
			DataTable clientAppTable = dataSet.Tables["ClientApp"];
			DataView clientAppView = new DataView();
			clientAppView.Table = clientAppTable;
			clientAppView.Sort = "Id";

			// check for app instances for this client
			DataRowView[] rowView = clientAppView.FindRows(appId);
			if ( rowView.Length == 0 )
				return;

			// add the sub title
			section.AddHeadText(rowView[0]["Group"].ToString(), TextStyle.SubTitle);

			// add colum headings
			using(ReportTableRow trc = new ReportTableRow() )
			{
				CDPLang lang = CDPLang.GetCDPLang();
				// The caption helpers return an empty string for ids outside the three known ones,
				// and AddCell renders that as a non-breaking space.
				trc.AddCell(ColCaptionClient(appId), "colhead");
				trc.AddCell(ColCaptionInstance(appId), "colhead");
				trc.AddCell(ColCaptionObj(appId), "colhead");
				trc.AddCell(lang.GetString("T1355","Backup Size"),"colhead",HorizontalAlign.Right);
				trc.AddCell(lang.GetString("T1087","Revisions"),"colhead",HorizontalAlign.Right);
				section.MainTable.Rows.Add(trc);
			}

			string currClient;
			string currInstance;
			bool appearOnceClient;
			bool appearOnceInstance;
			DataView objectView;
			int objectViewCount;
			DataView instanceView;

			long total = 0;

			// fetch connected clients for this application
			clientAppView.Sort = "ClientName";
			// The view is re-sorted by ClientName and filtered by hand so clients appear
			// alphabetically. The (int)AppColumn indexes rely on the column order set in
			// CreateApplicationDataTable.
			foreach(DataRowView drv in clientAppView)
			{
				if ( drv[(int)AppColumn.Id].ToString() == appId )
				{
					currClient = drv[(int)AppColumn.ClientName].ToString();
					appearOnceClient = true;

					// get client level object view
					objectView = new DataView();
					objectView.Table = dataSet.Tables["ClientAppInstObj"];
					objectView.Sort = "ClientName, AppId";
					// Counts this client's object rows across all of its instances, which becomes
					// the RowSpan of the client cell. For example, instance A with 2 objects and
					// instance B with 3 gives a RowSpan of 5.
					objectViewCount = objectView.FindRows(new object[]{currClient, appId}).Length;

					// get instances for client
					instanceView = drv.CreateChildView("AppInstance");
					instanceView.Sort = "Name";
					foreach (DataRowView instRow in instanceView)
					{
						currInstance = instRow[(int)InstanceColumn.Name].ToString();
						appearOnceInstance = true;

						// get objects for instance
						objectView = instRow.CreateChildView("InstanceObj");
						objectView.Sort = "Name";
						foreach(DataRowView objRow in objectView)
						{
							string objName = objRow[(int)ObjectColumn.Name].ToString();
							// The direct cast works only because FileSize is an Int64 column.
							long size = (long)objRow[(int)ObjectColumn.FileSize];
							total += size;

							// build table row
							ReportTableRow thirdLevel = new ReportTableRow();
							{
								// Only the first row of a client and the first row of an instance
								// emit those cells; later rows leave them out so the spanning
								// cells cover them. An instance with no objects produces no rows
								// at all.
								if ( appearOnceClient )
								{
									// The names are HTML-encoded here because AddCell assigns cell
									// Text as given.
									thirdLevel.AddCell(HttpUtility.HtmlEncode(currClient));
									thirdLevel.Cells[thirdLevel.Cells.Count - 1].RowSpan = objectViewCount;
									thirdLevel.Cells[thirdLevel.Cells.Count - 1].Style.Add("vertical-align","top");
									appearOnceClient = false; 
								}
								if ( appearOnceInstance )
								{
									thirdLevel.AddCell(HttpUtility.HtmlEncode(currInstance));
									// The instance cell spans as many rows as the instance has
									// child objects.
									thirdLevel.Cells[thirdLevel.Cells.Count - 1].RowSpan = instRow.CreateChildView("InstanceObj").Count;
									thirdLevel.Cells[thirdLevel.Cells.Count - 1].Style.Add("vertical-align","top");
									appearOnceInstance = false; 
								}
								thirdLevel.AddCell(HttpUtility.HtmlEncode(objName));
								// Each row shows its size in megabytes, while the footer shows the
								// running total in a best-fit unit.
								thirdLevel.AddCell(FileSizeFunc.FileSizeToMB(size),HorizontalAlign.Right);
								thirdLevel.AddCell(((int)objRow[(int)ObjectColumn.Revisions]).ToString("n0"), HorizontalAlign.Right);
						
								section.MainTable.Rows.Add(thirdLevel);
							}
						}
					}
				}
			}

			// TOTAL row
			using(ReportTableRow tr = new ReportTableRow())
			{
				CDPLang lang = CDPLang.GetCDPLang();
				// Only the size column carries a value in the footer; the other cells hold a
				// literal non-breaking space.
				tr.AddCell(lang.GetString("T1356","Totals"), "colfoot");
				tr.AddCell("&nbsp;", "colfoot", HorizontalAlign.Right);
				tr.AddCell("&nbsp;", "colfoot", HorizontalAlign.Right);
				tr.AddCell(FileSizeFunc.FileSizeToBestFitHtml(total), "colfoot", HorizontalAlign.Right);
				tr.AddCell("&nbsp;", "colfoot", HorizontalAlign.Right);
				section.MainTable.Rows.Add(tr);
			}
		}

		/// <summary>
		/// Returns the same caption for all three ids and an empty string for any other id.
		/// </summary>
		private string ColCaptionClient(string appId)
		{
			string retVal = string.Empty;
			
			switch( appId )
			{
				case "MSSQL":
				case "MSEXCHANGE":
				case "MSADS":
					retVal = CDPLang.GetCDPLang().GetString("T1196","Server");
					break;
			}

			return retVal;
		}

		private string ColCaptionInstance(string appId)
		{
			string retVal = string.Empty;
			
			switch( appId )
			{
				case "MSSQL":
				case "MSEXCHANGE":
				case "MSADS":
					retVal = CDPLang.GetCDPLang().GetString("T1174","Instance");
					break;
			}

			return retVal;
		}

		/// <summary>
		/// Returns a caption for the object column that differs for each of the three ids, or an
		/// empty string for any other id.
		/// </summary>
		private string ColCaptionObj(string appId)
		{
			string retVal = string.Empty;
            CDPLang lang = CDPLang.GetCDPLang();
			switch( appId )
			{
				case "MSSQL":
					retVal = lang.GetString("T1186","Database");
					break;
				case "MSEXCHANGE":
					retVal = lang.GetString("T1185","Information Store");
					break;
				case "MSADS":
					retVal = lang.GetString("T1184","Object");
					break;
			}

			return retVal;
		}
		#endregion

		#region PRIVATE CLASSES
		#region private enumerations
		/// <summary>
		/// The enum values mirror the column order of the data tables, so reordering columns there
		/// silently shifts these indexes.
		/// </summary>
		enum AppColumn : int {ClientName,Id,Group,Description}
		enum ClientColumn : int {Name}
		enum InstanceColumn : int {ClientName,AppId,Name,FileSize,Revisions}
		enum ObjectColumn : int {ClientName,AppId,InstanceName,Name,FileSize,Revisions}
		#endregion
		#endregion
	}
	#endregion
}
