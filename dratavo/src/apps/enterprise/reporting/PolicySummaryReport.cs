/*
 * Renders the policy summary as a single HTML table: one header row, then one row per policy from
 * PolicySummaryData. Each policy row shows the name, the agent count and a bullet under each
 * backup type the policy includes. Build clears and reinitializes the report, fills its one
 * section, and then lets the base class produce the document.
 */
using System.Web.UI.WebControls;
using System.Data;
using System.Threading;

using dratavo.arch.lang;


namespace dratavo.apps.enterprise.reporting
{
	/// <summary>
	/// Provides a summary of the backup policies
	/// </summary>
	public class PolicySummaryReport : HtmlReportBase
	{
		enum Column 
		{
			Policy = 0,
			Clients,
			BackupDesktop,
			BackupMyDocs,
			BackupFavs
		};

		/// <summary>
		/// Master report constructor
		/// </summary>
		public PolicySummaryReport() :base()
		{
			CDPLang lang = CDPLang.GetCDPLang();

				// init local member variables
			_code = "CDP-PolicySummary";
			_name = lang.GetString("T1375", "Policy Summary");
			_description = lang.GetString("T1376", "Summary of policies");
			_sectionCount = 1;
		}

		public override void Build(ManualResetEvent cancelOperation)
		{
			Clear();
			Init();

			BuildMainQuerySection(_dataSections[0], cancelOperation);

			base.Build (cancelOperation);
		}

		/// <summary>
		/// Reads the first table of the returned DataSet by column name, so the order of the data
		/// columns does not matter here.
		/// </summary>
		private void BuildMainQuerySection(ReportDataSection section, ManualResetEvent cancelOperation)
		{
			PolicySummaryData policysummary = new PolicySummaryData();

			DataSet dataSet = policysummary.GetData(cancelOperation);

			// Build table headers
			using(ReportTableRow row = new ReportTableRow())
			{
				CDPLang lang = CDPLang.GetCDPLang();
				row.AddCell(lang.GetString("T1272", "Policy"), "colhead");
				// The widths are 35 + 14 + 3 × 17, which adds up to 100%.
				row.Cells[row.Cells.Count-1].Style.Add("width", "35%");
				row.AddCell(lang.GetString("T1086", "Agents"), "colhead", HorizontalAlign.Center);
				row.Cells[row.Cells.Count-1].Style.Add("width", "14%");
				row.AddCell(lang.GetString("T1377", "Backup<br>Desktop"), "colhead", HorizontalAlign.Left);
				row.Cells[row.Cells.Count-1].Style.Add("width", "17%");
				row.AddCell(lang.GetString("T1378", "Backup<br>My Documents"), "colhead", HorizontalAlign.Left);
				row.Cells[row.Cells.Count-1].Style.Add("width", "17%");
				row.AddCell(lang.GetString("T1379", "Backup<br>Favorites"), "colhead", HorizontalAlign.Left);
				row.Cells[row.Cells.Count-1].Style.Add("width", "17%");

				section.MainTable.Rows.Add(row);
			}


			// Add a row for each policy
			foreach (DataRow dRow in dataSet.Tables[0].Rows) 
			{
				ReportTableRow row = new ReportTableRow();

				row.AddCell(dRow["Name"].ToString());
				// The "n0" format prints 0 for a policy with no agents.
				row.AddCell( ((int)dRow["Clients"]).ToString("n0"), HorizontalAlign.Center);
				// Each flag column starts as an empty cell and gets a bullet entity only when its
				// flag is true, so every row keeps five cells and lines up under the header.
				row.AddCell(string.Empty, HorizontalAlign.Left);
				if ((bool)dRow["BackupDesktop"])
					row.Cells[row.Cells.Count - 1].Text = "&bull;";

				row.AddCell(string.Empty, HorizontalAlign.Left);
				if ((bool)dRow["BackupMyDocs"])
					row.Cells[row.Cells.Count - 1].Text = "&bull;";
				row.AddCell(string.Empty, HorizontalAlign.Left);
				if ((bool)dRow["BackupFavs"])
					row.Cells[row.Cells.Count - 1].Text = "&bull;";

				section.MainTable.Rows.Add(row);
			}
		}
	}
}
