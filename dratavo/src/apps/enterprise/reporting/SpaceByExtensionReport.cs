/*
 * Renders disk use by file extension as an HTML table. For each extension from
 * SpaceByExtensionData it shows the file size, the size on disk with revisions and the file count,
 * then a totals row. Extensions at or over the length limit are shortened in their rows, and a
 * footnote is added after the table when that happened.
 */
using System;
using System.Web.UI.WebControls;
using System.Data;
using System.Threading;

using dratavo.arch.lang;


namespace dratavo.apps.enterprise.reporting
{
	/// <summary>
	/// File Extensions Report
	/// </summary>
	public class SpaceByExtensionReport : HtmlReportBase
	{
		/// <summary>
		/// Positions in the result table, matching the order of the query's select list: extension,
		/// fileSize, physSizeRev and files.
		/// </summary>
		enum Column
		{
			Extension,
			FileSize,
			PhysSizeRev,
			FileCount
		};


		public SpaceByExtensionReport() :base()
		{
			CDPLang lang = CDPLang.GetCDPLang();

			// init local member variables
			_code = "CDP-DiskSpaceByFileType";
			_name = lang.GetString("T1385", "Disk Space by File Type");
			_description = lang.GetString("T1386", "Summary of disk space usage by file type (file extension)");
			_sectionCount = 1;
		}

		public override void Build(ManualResetEvent cancelOperation)
		{
			// Reset ourselves
			Clear();
			
			// Rebuild
			Init();
			
			// create the different sections
			BuildMainQuerySection( _dataSections[0], cancelOperation );

			// this builds the doc itself
			base.Build (cancelOperation);
		}

		private void BuildMainQuerySection(ReportDataSection section, ManualResetEvent cancelOperation)
		{
			SpaceByExtensionData tmpData = new SpaceByExtensionData();

			DataSet dataSet = tmpData.GetData(cancelOperation);
			DataTable resultTable = dataSet.Tables[0];

			// build the table header
			using(ReportTableRow row = new ReportTableRow())
			{
				CDPLang lang = CDPLang.GetCDPLang();
				row.AddCell(lang.GetString("T1370", "File Type"), "colhead");
				row.AddCell(lang.GetString("T1359", "File Size"), "colhead", HorizontalAlign.Center);
				row.AddCell(lang.GetString("T1364", "Size on Disk<br>with Revisions"), "colhead", HorizontalAlign.Center);
				row.AddCell(lang.GetString("T1142", "Files"), "colhead", HorizontalAlign.Center);
				
				section.MainTable.Rows.Add(row);
			}

			ulong totalFileCount = 0;
			ulong totalFileSize = 0;
			ulong totalPhysSizeRev = 0;
			bool isExtensionTruncated = false;
			
			// Add detail rows
			foreach(DataRow row in resultTable.Rows) 
			{
				ReportTableRow tmpRow = new ReportTableRow();
				string extension = row[(int)Column.Extension].ToString(); // col 0 = extension
				ulong fileCount = (ulong)row[(int)Column.FileCount]; // col 3 = file count
				ulong fileSize = (ulong)row[(int)Column.FileSize]; // col 1 = fileSize
				ulong physSizeRev = (ulong)row[(int)Column.PhysSizeRev]; // col 2 = physSizeRev

				// Shorten the extension if it's more than x characters
				if (extension.Length >= ReportFunc.MAX_EXTENSION_LENGTH)
				{
					// Example with an assumed limit of 10: "abcdefghijkl" is shown as
					// "abcdefghij[...]".
					extension = extension.Substring(0,ReportFunc.MAX_EXTENSION_LENGTH) + "[...]";
					// A flag is remembered so that the footnote is added only once, after the
					// table, no matter how many rows were shortened.
					isExtensionTruncated = true;
				}

				tmpRow.AddCell(extension);
				// Rows show sizes in KB, while the totals row below uses MB.
				tmpRow.AddCell(FileSizeFunc.FileSizeToKBHtml(fileSize), HorizontalAlign.Center);
				tmpRow.AddCell(FileSizeFunc.FileSizeToKBHtml(physSizeRev), HorizontalAlign.Center);
				tmpRow.AddCell(fileCount.ToString("n0"), HorizontalAlign.Center);
				section.MainTable.Rows.Add(tmpRow);

				// total
				totalFileCount += fileCount;
				// Totals are accumulated from the raw numeric values, not from the formatted cell
				// text.
				totalFileSize += fileSize;
				totalPhysSizeRev += physSizeRev;
			}

			// Add totals row
			using(ReportTableRow row = new ReportTableRow())
			{
				CDPLang lang = CDPLang.GetCDPLang();
				row.AddCell(lang.GetString("T1356", "Totals"), "colfoot");
				//Files Size
				row.AddCell(FileSizeFunc.FileSizeToMBHtml(totalFileSize), "colfoot", HorizontalAlign.Center);
				row.AddCell(FileSizeFunc.FileSizeToMBHtml(totalPhysSizeRev), "colfoot", HorizontalAlign.Center);
				row.AddCell(totalFileCount.ToString("n0"), "colfoot", HorizontalAlign.Center);
				section.MainTable.Rows.Add(row);
			}

			// The footnote goes after the totals row, and only when at least one extension was
			// shortened.
			if (isExtensionTruncated)
				section.AddFootText("[...] = Extension was truncated to " + 30 + " characters.", TextStyle.Normal);
		}
	}
}
