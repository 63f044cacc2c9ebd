/*
 * Builds HTML reports on a backup appliance: an agent summary, an encryption key record and an
 * executive summary, plus a data source for offsite status. Each report's Build clears and
 * initialises its state, fills its numbered data sections from a data source, then calls the base
 * class Build. The data sources shown here return a DataSet. They open a connection from
 * DratavoConnectionManager, fill tables from server calls and from SQL queries run through
 * ReportDataSql, and close the connection in a finally block. Longer steps poll a ManualResetEvent
 * with a zero timeout and stop early once it is set, which leaves later tables unfilled.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.arch;
using dratavo.arch.lang;
using Dratavo.CDPClientCore;

namespace dratavo.apps.enterprise.reporting
{
	#region ClientSummaryReport

	/// <summary>
	/// Agent summary report: one section holding a table of agents sorted by name, with per-agent
	/// sizes in KB and a totals row in MB.
	/// </summary>
	public class ClientSummaryReport : HtmlReportBase
	{
		/// <summary>
		/// Positional indices into the table returned by ClientSummaryData.GetData. Cells are read
		/// with dr[(int)Column.X] rather than by name, so this order must match that table's column
		/// order. OwnerId (0) is not displayed here, but it holds its slot so that FileSize lands
		/// on index 3.
		/// </summary>
		private enum Column
		{
			OwnerId,
			ClientName,
			PolicyName,
			FileSize,
			FilePhysSizeRev,
			AppSize,
		}

		public ClientSummaryReport()
		{
			CDPLang cdpLang = CDPLang.GetCDPLang();
			_code = "CDP-AgentSummary";
			_name = cdpLang.GetString("T1362", "Agent Summary");
			_description = cdpLang.GetString("T1363", "Summary of agents");
			_sectionCount = 1;	// need manual allocation to avoid dynamic use of _dataSections in child class
		}

		/// <summary>
		/// Clear and Init run before the section is filled because _dataSections[0] is read next.
		/// base.Build runs last so it sees the filled section.
		/// </summary>
		public override void Build(ManualResetEvent cancelOperation)
		{
			Clear();
			Init();
			BuildMainQuerySection(_dataSections[0], cancelOperation);
			base.Build(cancelOperation);
		}

		private void BuildMainQuerySection(ReportDataSection section, ManualResetEvent cancelOperation)
		{
			ClientSummaryData clientSummaryData = new ClientSummaryData();
			// Table 0 of the returned set holds the client rows. The cancellation event is passed
			// on to the data source.
			DataSet dataSet = clientSummaryData.GetData(cancelOperation);
			DataTable dataTable = dataSet.Tables[0];
			CDPLang cdpLang;
			// header
			using (ReportTableRow row = new ReportTableRow())
			{
				cdpLang = CDPLang.GetCDPLang();
				row.AddCell(cdpLang.GetString("T1141", "Agent"), "colhead");
				row.AddCell(cdpLang.GetString("T1359", "File Size"), "colhead", HorizontalAlign.Right);
				row.AddCell(cdpLang.GetString("T1364", "Size on Disk<br>with Revisions"), "colhead", HorizontalAlign.Right);
				row.AddCell(cdpLang.GetString("T1365", "Server Application<br>Size"), "colhead", HorizontalAlign.Right);
				row.AddCell(cdpLang.GetString("T1037", "Policy Name"), "colhead");
				section.MainTable.Rows.Add(row);
			}
			// data
			ulong fileSizeSum = 0;
			ulong filePhysSizeRevSum = 0;
			ulong appSizeSum = 0;
			// An empty filter selects every row, and the sort string orders them by ClientName, so
			// agents appear alphabetically whatever order the source used.
			DataRow[] rows = dataTable.Select(String.Empty, "ClientName");
			foreach (DataRow dr in rows)
			{
				ReportTableRow row = new ReportTableRow();
				// These are direct unboxing casts, so the cells must hold ulong values; DBNull or
				// another numeric type would throw InvalidCastException.
				ulong fileSize = (ulong)dr[(int)Column.FileSize];
				ulong filePhysSizeRev = (ulong)dr[(int)Column.FilePhysSizeRev];
				ulong appSize = (ulong)dr[(int)Column.AppSize];
				row.AddCell(dr[(int)Column.ClientName].ToString());
				row.AddCell(FileSizeFunc.FileSizeToKBHtml(fileSize), HorizontalAlign.Right);
				row.AddCell(FileSizeFunc.FileSizeToKBHtml(filePhysSizeRev), HorizontalAlign.Right);
				row.AddCell(FileSizeFunc.FileSizeToKBHtml(appSize), HorizontalAlign.Right);
				row.AddCell(dr[(int)Column.PolicyName].ToString());
				section.MainTable.Rows.Add(row);
				// Totals accumulate the raw values and are only formatted in the footer, e.g. rows
				// of 1500 and 2600 sum to 4100 before FileSizeToMBHtml is applied.
				fileSizeSum += fileSize;
				filePhysSizeRevSum += filePhysSizeRev;
				appSizeSum += appSize;
			}
			// footer
			using (ReportTableRow row = new ReportTableRow())
			{
				cdpLang = CDPLang.GetCDPLang();
				row.AddCell(cdpLang.GetString("T1356", "Totals"), "colfoot");
				row.AddCell(FileSizeFunc.FileSizeToMBHtml(fileSizeSum), "colfoot", HorizontalAlign.Right);
				row.AddCell(FileSizeFunc.FileSizeToMBHtml(filePhysSizeRevSum), "colfoot", HorizontalAlign.Right);
				row.AddCell(FileSizeFunc.FileSizeToMBHtml(appSizeSum), "colfoot", HorizontalAlign.Right);
				// The blank cell keeps the footer at five cells, lining up with the header's
				// Policy Name column.
				row.AddCell("&nbsp;", "colfoot");
				section.MainTable.Rows.Add(row);
			}
		}
	}

	#endregion

	#region EncryptionKeyData

	/// <summary>
	/// Data source for the encryption key report: a single-row table naming the appliance and
	/// holding its encryption key, read over one server connection.
	/// </summary>
	public class EncryptionKeyData : IReportDataSource
	{
		public EncryptionKeyData()
		{
		}

		/// <summary>
		/// The table is named ApplianceInfo, which is the name GetData uses to look it up. Both
		/// columns are unique, and EncryptionKey is the primary key.
		/// </summary>
		private DataTable CreateConfigDataTable()
		{
			DataTable table = new DataTable("ApplianceInfo");
			// define Name column
			DataColumn column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Name";
			column.ReadOnly = true;
			column.Unique = true;
			// add column
			table.Columns.Add(column);
			// define EncryptionKey column
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "EncryptionKey";
			column.ReadOnly = true;
			column.Unique = true;
			// add column
			table.Columns.Add(column);
			// define primary key (EncryptionKey column)
			DataColumn[] pkC1 = new DataColumn[1];
			pkC1[0] = table.Columns["EncryptionKey"];
			table.PrimaryKey = pkC1;
			return table;
		}

		/// <summary>
		/// Adds one row. The ReadOnly columns can still be set here because the row is new and not
		/// yet part of the table.
		/// </summary>
		private void GetKey(DataTable dataTable, DratavoClientConnection connection)
		{
			string name = connection.GetServerInfo().Description;
			string encKey = connection.GetEncryptionKey();
			// create new row
			DataRow newRow = dataTable.NewRow();
			// set column values
			newRow["Name"] = name;
			newRow["EncryptionKey"] = encKey;
			// add row
			dataTable.Rows.Add(newRow);
		}

		public DataSet GetData(ManualResetEvent cancelOperation)
		{
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(CreateConfigDataTable());

			DratavoClientConnection connection = null;
			try
			{
				// The finally block calls CloseConnection even when OpenConnection or GetKey
				// throws; if opening failed, connection is still null there.
				connection = DratavoConnectionManager.OpenConnection();
				GetKey(dataSet.Tables["ApplianceInfo"], connection);
			}
			finally
			{
				DratavoConnectionManager.CloseConnection(connection);
			}
			return dataSet;
		}
	}

	#endregion

	#region EncryptionKeyReport

	/// <summary>
	/// Encryption key report: prints a warning, the appliance name and the key as heading text
	/// rather than as a table.
	/// </summary>
	public class EncryptionKeyReport : HtmlReportBase
	{
		/// <summary>
		/// Indices 0 and 1 match the Name and EncryptionKey columns built by EncryptionKeyData.
		/// </summary>
		private enum Column
		{
			ApplianceName,
			EncryptionKey,
		}

		public EncryptionKeyReport()
		{
			CDPLang cdpLang = CDPLang.GetCDPLang();
			_code = "CDP-EncryptionKey";
			_name = cdpLang.GetString("T1627", "PritaVio CDP Encryption Key");
			_description = cdpLang.GetString("T1628", "This is a record of the encryption key used to encrypt CDP data stored offsite.");
			_sectionCount = 1;	// need manual allocation to avoid dynamic use of _dataSections in child class
		}

		public override void Build(ManualResetEvent cancelOperation)
		{
			Clear();
			Init();
			BuildMainQuerySection(_dataSections[0], cancelOperation);
			base.Build(cancelOperation);
		}

		private void BuildMainQuerySection(ReportDataSection section, ManualResetEvent cancelOperation)
		{
			CDPLang cdpLang = CDPLang.GetCDPLang();
			EncryptionKeyData dataSource = new EncryptionKeyData();
			DataSet dataSet = dataSource.GetData(cancelOperation);
			DataTable dataTable = dataSet.Tables[0];
			// GetData adds exactly one row, so Rows[0] is that row; an empty table would throw
			// here.
			DataRow dr = dataTable.Rows[0];
			section.AddHeadText(cdpLang.GetString("T1630", "Warning!"), TextStyle.SubTitle);
			section.AddHeadText(cdpLang.GetString("T1631", "PritaVio DOES NOT store this key. This provides maximum privacy for your data. We STRONGLY RECOMMEND that you print this key and store it in a secure location such as a safety deposit box."), TextStyle.Normal);
			section.AddHeadText(cdpLang.GetString("T1002", "Appliance Name") + ": " + dr[(int)Column.ApplianceName].ToString(), TextStyle.SubTitle);
			section.AddHeadText(cdpLang.GetString("T1300", "AES 256-bit Encryption Key") + ":", TextStyle.SubTitle);
			section.AddHeadText(dr[(int)Column.EncryptionKey].ToString(), TextStyle.SubTitle);
		}
	}

	#endregion

	#region Executive Summary

	/// <summary>
	/// Data source for the executive summary. It gathers appliance space figures, adds the client
	/// table through ClientSummaryData, and adds a table of the top ten extensions from SQL.
	/// </summary>
	public class ExecutiveSummaryData : IReportDataSource
	{
		public ExecutiveSummaryData()
		{
		}

		/// <summary>
		/// The table is named ApplicationInfo, and ExecutiveSummaryReport looks it up by that name.
		/// The column order Name, Scope, Available, Used matches ApplInfoCol.
		/// </summary>
		private DataTable CreateApplianceInfoDataTable()
		{
			DataTable table = new DataTable("ApplicationInfo");
			// define Name column
			DataColumn column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Name";
			column.ReadOnly = true;
			column.Unique = true;
			// add column
			table.Columns.Add(column);
			// define Scope column
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Scope";
			column.ReadOnly = true;
			// add column
			table.Columns.Add(column);
			// define Available column
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Double");
			column.ColumnName = "Available";
			column.ReadOnly = true;
			// add column
			table.Columns.Add(column);
			// define Used column
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Double");
			column.ColumnName = "Used";
			column.ReadOnly = true;
			// add column
			table.Columns.Add(column);
			// define primary key (Name column)
			DataColumn[] pkC1 = new DataColumn[1];
			pkC1[0] = table.Columns["Name"];
			table.PrimaryKey = pkC1;
			return table;
		}

		/// <summary>
		/// Used comes from the client status manager's raw disk usage, while Available is computed
		/// from the server's disk figures. For example, Capacity 500 and Used 200 store 300 in the
		/// double column.
		/// </summary>
		private void GetApplianceInfo(DataTable dataTable, DratavoClientConnection connection)
		{
			StorageFreeSpace freeSpace = connection.GetServerDiskspace();
			ServerInfo serverInfo = connection.GetServerInfo();
			ClientStatusManager clientStatusManager = ClientStatusManager.GetClientStatusManager();
			ClientStatusData clientStatusData = clientStatusManager.GetClientStatusData();
			DataRow newRow = dataTable.NewRow();
			newRow["Name"] = serverInfo.Description;
			newRow["Scope"] = freeSpace.Scope;
			newRow["Used"] = clientStatusData.DiskUsedRaw;
			newRow["Available"] = freeSpace.Capacity - freeSpace.Used;
			dataTable.Rows.Add(newRow);
		}

		/// <summary>
		/// Delegates to ClientSummaryData, which adds its own table to the same DataSet;
		/// ExecutiveSummaryReport.Build reads that table under the name Client.
		/// </summary>
		private void GetClients(DataSet dataSet, ManualResetEvent cancelOperation)
		{
			ClientSummaryData clientSummaryData = new ClientSummaryData();
			clientSummaryData.BuildClientDataTable(dataSet, cancelOperation);
		}

		/// <summary>
		/// Returns at most ten rows, one per lower-cased extension, ordered by summed current file
		/// size, largest first. Files with no dot are grouped under the empty extension.
		/// </summary>
		private void GetExtensions(DataSet dataSet)
		{
			ReportDataSql sql = new ReportDataSql();
			StringBuilder query = new StringBuilder();
			// substring takes the text after the last dot. "report.pdf" gives
			// "pdf", and "a.tar.gz" gives "gz".
			query.Append("select lower(coalesce(substring(f.name from '[.]([^.]*)$'), '')) as extension, ");
			// fileSize sums the chosen revision's size for each file. physSizeRev sums
			// physicalSize over every revision of each file, so older revisions are included.
			query.Append("coalesce(sum(r.fileSize), 0) as fileSize, ");
			query.Append("coalesce(sum((select sum(physicalSize) from revision r where r.fileId = f.fileId)), 0) as physSizeRev, ");
			query.Append("count(*) as files ");
			query.Append("from file f ");
			// Each file joins only to its highest revisionId among revisions whose attributes
			// start with WinNT:FA=, so count(*) counts each such file once. Files with no such
			// revision are left out.
			query.Append("join revision r on r.fileId = f.fileId and r.revisionId = (select max(revisionId) from revision r2 where r2.fileId = r.fileId and r2.attributes like 'WinNT:FA=%') ");
			query.Append("group by extension order by fileSize desc ");
			query.Append("limit 10 ");		// limit to 10 extensions
			string strQuery = query.ToString();
			DataTable dataTable = new DataTable("extension");
			// ReportDataSql fills the table from the query; its column order is what SpaceByExtCol
			// indexes.
			sql.GetData(strQuery, ref dataTable);
			dataSet.Tables.Add(dataTable);
		}

		/// <summary>
		/// The appliance row is read while the connection is open. The client and extension tables
		/// are added afterwards, each skipped once cancellation is signalled, so a cancelled call
		/// can return a set without them.
		/// </summary>
		public DataSet GetData(ManualResetEvent cancelOperation)
		{
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(CreateApplianceInfoDataTable());

			DratavoClientConnection connection = null;
			try
			{
				connection = DratavoConnectionManager.OpenConnection();
				GetApplianceInfo(dataSet.Tables["ApplicationInfo"], connection);
			}
			finally
			{
				DratavoConnectionManager.CloseConnection(connection);
			}

			if (!cancelOperation.WaitOne(0, false))
				GetClients(dataSet, cancelOperation);
			if (!cancelOperation.WaitOne(0, false))
				GetExtensions(dataSet);
			return dataSet;
		}
	}

	/// <summary>
	/// Executive summary report with three sections: appliance space, agent summary, and disk space
	/// by file type.
	/// </summary>
	public class ExecutiveSummaryReport : HtmlReportBase
	{
		private enum ApplInfoCol
		{
			Name,
			Scope,
			Available,
			Used,
		}

		private enum ClientSummaryCol
		{
			OwnerId,
			ClientName,
			PolicyName,
			FileSize,
			FilePhysSizeRev,
			AppSize,
		}

		private enum SpaceByExtCol
		{
			Extension,
			FileSize,
			PhysSizeRev,
			Files
		}

		public ExecutiveSummaryReport()
		{
			CDPLang cdpLang = CDPLang.GetCDPLang();
			_code = "CDP-ExecutiveSummary";
			_name = cdpLang.GetString("T1366", "Executive Summary");
			_description = cdpLang.GetString("T1367", "Summary of system status");
			// Build fills sections 0 to 2, which matches this count of 3.
			_sectionCount = 3;	// need manual allocation to avoid dynamic use of _dataSections in child class
		}

		public override void Build(ManualResetEvent cancelOperation)
		{
			Clear();
			Init();
			// If cancelled while fetching, Build returns before any section is built, so it never
			// reads tables that GetData may have skipped.
			DataSet dataSet = GetData(cancelOperation);
			if (cancelOperation.WaitOne(0, false))
				return;
			// Tables are looked up by name. DataSet lookup falls back to case-insensitive matching
			// when there is no exact match, so "Extension" finds the table created as "extension".
			BuildApplianceInfoSection(_dataSections[0], dataSet.Tables["ApplicationInfo"]);
			BuildClientSummarySection(_dataSections[1], dataSet.Tables["Client"]);
			BuildSpaceByExtSection(_dataSections[2], dataSet.Tables["Extension"]);
			base.Build(cancelOperation);
		}

		private DataSet GetData(ManualResetEvent cancelOperation)
		{
			ExecutiveSummaryData dataSource = new ExecutiveSummaryData();
			return dataSource.GetData(cancelOperation);
		}

		private void BuildApplianceInfoSection(ReportDataSection section, DataTable dataTable)
		{
			section.AddHeadText(CDPLang.GetCDPLang().GetString("T1614", "Appliance Information"), TextStyle.SubTitle);
			// header
			using (ReportTableRow row = new ReportTableRow())
			{
				CDPLang cdpLang = CDPLang.GetCDPLang();
				row.AddCell(cdpLang.GetString("T1048", "Name"), "colhead");
				row.AddCell(cdpLang.GetString("T1368", "Available"), "colhead", HorizontalAlign.Right);
				row.AddCell(cdpLang.GetString("T1369", "Used"), "colhead", HorizontalAlign.Right);
				section.MainTable.Rows.Add(row);
			}
			// data
			foreach (DataRow dr in dataTable.Rows)
			{
				// Available and Used are double columns, so these unboxing casts match; both
				// values are shown in GB.
				double availableSpace = (double)dr[(int)ApplInfoCol.Available];
				double usedSpace = (double)dr[(int)ApplInfoCol.Used];
				ReportTableRow row = new ReportTableRow();
				row.AddCell(dr[(int)ApplInfoCol.Name].ToString());
				row.AddCell(FileSizeFunc.FileSizeToGBHtml(availableSpace), HorizontalAlign.Right);
				row.AddCell(FileSizeFunc.FileSizeToGBHtml(usedSpace), HorizontalAlign.Right);
				section.MainTable.Rows.Add(row);
			}
		}

		/// <summary>
		/// Same layout and totals as ClientSummaryReport's section, reading ClientSummaryCol
		/// positions from the Client table.
		/// </summary>
		private void BuildClientSummarySection(ReportDataSection section, DataTable dataTable)
		{
			CDPLang cdpLang = CDPLang.GetCDPLang();
			section.AddHeadText(cdpLang.GetString("T1362", "Agent Summary"), TextStyle.SubTitle);
			// header
			using (ReportTableRow row = new ReportTableRow())
			{
				row.AddCell(cdpLang.GetString("T1141", "Agent"), "colhead");
				row.AddCell(cdpLang.GetString("T1359", "File Size"), "colhead", HorizontalAlign.Right);
				row.AddCell(cdpLang.GetString("T1364", "Size on Disk<br>with Revisions"), "colhead", HorizontalAlign.Right);
				row.AddCell(cdpLang.GetString("T1365", "Server Application<br>Size"), "colhead", HorizontalAlign.Right);
				row.AddCell(cdpLang.GetString("T1037", "Policy Name"), "colhead");
				section.MainTable.Rows.Add(row);
			}
			// data
			ulong fileSizeSum = 0;
			ulong filePhysSizeRevSum = 0;
			ulong appSizeSum = 0;
			DataRow[] rows = dataTable.Select(String.Empty, "ClientName");
			foreach (DataRow dr in rows)
			{
				ReportTableRow row = new ReportTableRow();
				ulong fileSize = (ulong)dr[(int)ClientSummaryCol.FileSize];
				ulong filePhysSizeRev = (ulong)dr[(int)ClientSummaryCol.FilePhysSizeRev];
				ulong appSize = (ulong)dr[(int)ClientSummaryCol.AppSize];
				row.AddCell(dr[(int)ClientSummaryCol.ClientName].ToString());
				row.AddCell(FileSizeFunc.FileSizeToKBHtml(fileSize), HorizontalAlign.Right);
				row.AddCell(FileSizeFunc.FileSizeToKBHtml(filePhysSizeRev), HorizontalAlign.Right);
				row.AddCell(FileSizeFunc.FileSizeToKBHtml(appSize), HorizontalAlign.Right);
				row.AddCell(dr[(int)ClientSummaryCol.PolicyName].ToString());
				section.MainTable.Rows.Add(row);
				fileSizeSum += fileSize;
				filePhysSizeRevSum += filePhysSizeRev;
				appSizeSum += appSize;
			}
			// footer
			using (ReportTableRow row = new ReportTableRow())
			{
				row.AddCell(cdpLang.GetString("T1356", "Totals"), "colfoot");
				row.AddCell(FileSizeFunc.FileSizeToMBHtml(fileSizeSum), "colfoot", HorizontalAlign.Right);
				row.AddCell(FileSizeFunc.FileSizeToMBHtml(filePhysSizeRevSum), "colfoot", HorizontalAlign.Right);
				row.AddCell(FileSizeFunc.FileSizeToMBHtml(appSizeSum), "colfoot", HorizontalAlign.Right);
				row.AddCell("&nbsp;", "colfoot");
				section.MainTable.Rows.Add(row);
			}
		}

		/// <summary>
		/// Lists extension rows in query order (largest file size first), truncates long
		/// extensions, then adds a totals row and, when needed, a note about truncation.
		/// </summary>
		private void BuildSpaceByExtSection(ReportDataSection section, DataTable dataTable)
		{
			CDPLang cdpLang = CDPLang.GetCDPLang();
			section.AddHeadText(cdpLang.GetString("T1632", "Disk Space by File Type - Top 10 File Types"), TextStyle.SubTitle);
			// header
			using (ReportTableRow row = new ReportTableRow())
			{
				row.AddCell(cdpLang.GetString("T1370", "File Type"), "colhead");
				row.AddCell(cdpLang.GetString("T1359", "File Size"), "colhead", HorizontalAlign.Right);
				row.AddCell(cdpLang.GetString("T1364", "Size on Disk<br>with Revisions"), "colhead", HorizontalAlign.Right);
				row.AddCell(cdpLang.GetString("T1142", "Files"), "colhead", HorizontalAlign.Right);
				section.MainTable.Rows.Add(row);
			}
			// data
			ulong fileSizeSum = 0;
			ulong filePhysSizeRevSum = 0;
			ulong filesSum = 0;
			bool fGetLabelForTruncate = false;
			foreach (DataRow dr in dataTable.Rows)
			{
				ReportTableRow row = new ReportTableRow();
				string extension = dr[(int)SpaceByExtCol.Extension].ToString();
				// These are direct unboxing casts, so each cell must already be a ulong; another
				// numeric type would throw.
				ulong files = (ulong)dr[(int)SpaceByExtCol.Files];
				ulong fileSize = (ulong)dr[(int)SpaceByExtCol.FileSize];
				ulong filePhysSizeRev = (ulong)dr[(int)SpaceByExtCol.PhysSizeRev];
				// Truncate extension field if it is too long for display.
				if (extension.Length >= ReportFunc.MAX_EXTENSION_LENGTH)
				{
					extension = extension.Substring(0, ReportFunc.MAX_EXTENSION_LENGTH) + "[...]";
					fGetLabelForTruncate = true;
				}
				row.AddCell(extension);
				row.AddCell(FileSizeFunc.FileSizeToKBHtml(fileSize), HorizontalAlign.Right);
				row.AddCell(FileSizeFunc.FileSizeToKBHtml(filePhysSizeRev), HorizontalAlign.Right);
				// The "n0" format adds group separators and no decimals, e.g. 12345 becomes 12,345
				// under an en-US culture.
				row.AddCell(files.ToString("n0"), HorizontalAlign.Right);
				section.MainTable.Rows.Add(row);
				filesSum += files;
				fileSizeSum += fileSize;
				filePhysSizeRevSum += filePhysSizeRev;
			}
			// footer
			using (ReportTableRow row = new ReportTableRow())
			{
				row.AddCell(cdpLang.GetString("T1356", "Totals"), "colfoot");
				row.AddCell(FileSizeFunc.FileSizeToMBHtml(fileSizeSum), "colfoot", HorizontalAlign.Right);
				row.AddCell(FileSizeFunc.FileSizeToMBHtml(filePhysSizeRevSum), "colfoot", HorizontalAlign.Right);
				row.AddCell(filesSum.ToString("n0"), "colfoot", HorizontalAlign.Right);
				section.MainTable.Rows.Add(row);
			}
			// Print footer for [...]
			if (fGetLabelForTruncate == true)
				section.AddFootText("[...] = " + CDPLang.GetCDPLang().GetString("T1615", "Extension was truncated to length") + ": " + 30 + ".", TextStyle.Normal);
		}
	}
	#endregion

	#region OffsiteStatusData

	/// <summary>
	/// Data source for offsite status. It builds an appliance row with its offsite quota, and a
	/// per-agent table that merges pending upload sizes from the server with the sizes already
	/// offsite from SQL.
	/// </summary>
	public class OffsiteStatusData : IReportDataSource
	{
		public OffsiteStatusData()
		{
		}

		private DataTable CreateApplianceInfoDataTable()
		{
			DataTable table = new DataTable("ApplianceInfo");
			// define Name column
			DataColumn column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Name";
			column.ReadOnly = true;
			column.Unique = true;
			// add column
			table.Columns.Add(column);
			// define Quota column
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.UInt64");
			column.ColumnName = "Quota";
			// A row added without a Quota keeps 0 until GetQuota sets it.
			column.DefaultValue = 0;
			table.Columns.Add(column);
			// define primary key (Name column)
			DataColumn[] pkC1 = new DataColumn[1];
			pkC1[0] = table.Columns["Name"];
			table.PrimaryKey = pkC1;
			return table;
		}

		/// <summary>
		/// ClientName is the primary key, so Rows.Find can merge figures from several sources into
		/// one row per agent. Size columns that are never set default to 0.
		/// </summary>
		private DataTable CreateClientDataTable()
		{
			DataTable table = new DataTable("Client");
			// ClientName column
			DataColumn column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "ClientName";
			column.Unique = true;
			// add column
			table.Columns.Add(column);
			// PendingOffsiteServerApp column
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.UInt64");
			column.ColumnName = "PendingOffsiteServerApp";
			column.DefaultValue = 0;
			table.Columns.Add(column);
			// ExistOffsiteServerApp column
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.UInt64");
			column.ColumnName = "ExistOffsiteServerApp";
			column.DefaultValue = 0;
			table.Columns.Add(column);
			// PendingOffsiteFolderAndClientApp column
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.UInt64");
			column.ColumnName = "PendingOffsiteFolderAndClientApp";
			column.DefaultValue = 0;
			table.Columns.Add(column);
			// ExistOffsiteFolderAndClientApp column
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.UInt64");
			column.ColumnName = "ExistOffsiteFolderAndClientApp";
			column.DefaultValue = 0;
			table.Columns.Add(column);
			// define primary key (ClientName column)
			DataColumn[] pkC1 = new DataColumn[1];
			pkC1[0] = table.Columns["ClientName"];
			table.PrimaryKey = pkC1;
			return table;
		}

		private void GetApplianceInfo(DataTable dataTable, DratavoClientConnection connection)
		{
			StorageFreeSpace freeSpace = connection.GetServerDiskspace();
			Dratavo.CDPClientCore.ServerInfo serverInfo = connection.GetServerInfo();
			DataRow newRow = dataTable.NewRow();
			newRow["Name"] = serverInfo.Description;
			dataTable.Rows.Add(newRow);
		}

		/// <summary>
		/// Writes into Rows[0], so GetApplianceInfo must have added that row first; GetData calls
		/// them in that order.
		/// </summary>
		private void GetQuota(DataTable dataTable)
		{
			OffsiteStatusManager offsiteStatusManager = OffsiteStatusManager.GetOffsiteStatusManager();
			dratavo.arch.OffsiteStatusData statusData = offsiteStatusManager.GetOffsiteStatusData();
			DataRow dataRow = dataTable.Rows[0];
			dataRow["Quota"] = statusData.OffsiteCapacityRaw;
		}

		/// <summary>
		/// Adds the Client table, then fills it in three passes, each skipped once cancellation is
		/// signalled. Later passes update rows created by earlier ones. Only the first pass uses
		/// the connection.
		/// </summary>
		public void BuildClientDataTable(DataSet dataSet, DratavoClientConnection connection, ManualResetEvent cancelOperation)
		{
			dataSet.Tables.Add(CreateClientDataTable());
			if (!cancelOperation.WaitOne(0, false))
				GetPendingOffsite(dataSet, connection, cancelOperation);
			if (!cancelOperation.WaitOne(0, false))
				GetExistOffsite(dataSet, true, cancelOperation);
			if (!cancelOperation.WaitOne(0, false))
				GetExistOffsite(dataSet, false, cancelOperation);

		}

		private void GetPendingOffsite(DataSet dataSet, DratavoClientConnection connection, ManualResetEvent cancelOperation)
		{
			AgentOffsiteUploadCounters[] counters = null;
			bool queryDone = false;
			// While the server reports that the plugin query is refreshing, the call is retried
			// once a second until it succeeds or the operation is cancelled. Any other
			// DratavoException is passed to the caller.
			while (!queryDone)
			{
				try
				{
					counters = connection.GetAgentOffsiteUploadCounters();
					queryDone = true;
				}
				catch (Dratavo.CDPClientCore.DratavoException dratavoEx)
				{
					if (dratavoEx.ErrorCode == Dratavo.CDPClientCore.DratavoErrorCode.ERR_SYSTEM_BUSY_RETRY_IN_1)
					{
						System.Threading.Thread.Sleep(1000);
					}
					else
						throw dratavoEx;
				}
				// Checked after each attempt. Returning here leaves counters unused and the Client
				// table unchanged.
				if (cancelOperation.WaitOne(0, false))
					return;
			}
			DataTable dataTable = dataSet.Tables["Client"];
			DataRow dataRow;
			// Agents are matched by name, and an agent not yet present gets a new row. Only the
			// two Pending columns are set here, so the Exist columns stay at their default of 0
			// until later passes.
			foreach (AgentOffsiteUploadCounters counter in counters)
			{
				dataRow = dataTable.Rows.Find(counter.Name);
				if (dataRow == null)
				{
					dataRow = dataTable.NewRow();
					dataRow["ClientName"] = counter.Name;
					dataTable.Rows.Add(dataRow);
				}
				dataRow["PendingOffsiteServerApp"] = counter.ApplicationBackupSize;
				dataRow["PendingOffsiteFolderAndClientApp"] = counter.FileSize;
				if (cancelOperation.WaitOne(0, false))
					return;
			}
			return;
		}

		/// <summary>
		/// When serverApp is true, the query selects pFile rows named '$APPFILE$'; when false, it
		/// selects all other rows. Sizes are summed per owner name and written to
		/// ExistOffsiteServerApp or ExistOffsiteFolderAndClientApp.
		/// </summary>
		private void GetExistOffsite(DataSet dataSet, bool serverApp, ManualResetEvent cancelOperation)
		{
			ReportDataSql sql = new ReportDataSql();
			StringBuilder query = new StringBuilder();
			query.Append("select po.name as clientName, sum(pf.fileSize) as fileSize ");
			query.Append("from pFile pf ");
			query.Append("join pOwner po on po.pOwnerId = pf.pOwnerId ");
			query.AppendFormat("where pf.name {0} '$APPFILE$' group by clientName ", serverApp ? "=" : "<>");
			string strQuery = query.ToString();
			DataTable result = new DataTable("result");
			sql.GetData(strQuery, ref result);
			// Skips the merge if cancellation was signalled while the query ran.
			if (cancelOperation.WaitOne(0, false))
				return;
			DataTable dataTable = dataSet.Tables["Client"];
			DataRow dataRow;
			foreach (DataRow record in result.Rows)
			{
				// A row is created for an agent that has no pending figures, so it still appears
				// with its offsite sizes.
				dataRow = dataTable.Rows.Find(record["clientName"].ToString());
				if (dataRow == null)
				{
					dataRow = dataTable.NewRow();
					dataRow["ClientName"] = record["clientName"].ToString();
					dataTable.Rows.Add(dataRow);
				}
				if (serverApp)
					dataRow["ExistOffsiteServerApp"] = (ulong)record["fileSize"];
				else
					dataRow["ExistOffsiteFolderAndClientApp"] = (ulong)record["fileSize"];
				// break stops the merge but keeps the rows already updated.
				if (cancelOperation.WaitOne(0, false))
					break;
			}
		}

		public DataSet GetData(ManualResetEvent cancelOperation)
		{
			DataSet dataSet = new DataSet();
			dataSet.Tables.Add(CreateApplianceInfoDataTable());

			DratavoClientConnection connection = null;
			try
			{
				// The connection stays open through BuildClientDataTable because GetPendingOffsite
				// uses it; the SQL passes go through ReportDataSql instead.
				connection = DratavoConnectionManager.OpenConnection();
				GetApplianceInfo(dataSet.Tables["ApplianceInfo"], connection);
				GetQuota(dataSet.Tables["ApplianceInfo"]);

				// If cancelled after the appliance row is built, the set is returned without a
				// Client table, and the finally block still closes the connection.
				if (cancelOperation.WaitOne(0, false))
					return dataSet;

				BuildClientDataTable(dataSet, connection, cancelOperation);
			}
			finally
			{
				DratavoConnectionManager.CloseConnection(connection);
			}
			return dataSet;
		}
	}

	#endregion
}
