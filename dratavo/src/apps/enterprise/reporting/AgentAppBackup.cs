using System;
using System.Data;
using System.Text;
using System.Drawing;
using System.Web.UI.WebControls;
using System.Threading;

using Dratavo.CDPClientCore;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.app.ui;
using dratavo.apps.enterprise.appbackup;
using dratavo.arch.lang;

namespace dratavo.apps.enterprise.reporting
{
	// A data source object that generate query results
	public class ClientAppBackupData : IReportDataSource
	{
		/// <summary>
		/// Holds no state, so every GetData call builds a new DataSet from a new server connection.
		/// </summary>
		public ClientAppBackupData()
		{
		}

		#region Data Tables

		// Create a temporary data table to hold results
		private DataTable CreateClientDataTable()
		{
			// Create new temporary table
			DataTable dataTable = new DataTable("Client");

			// Create name column
			DataColumn column = new DataColumn();
			column.DataType = Type.GetType("System.String");
			column.ColumnName = "Name";
			column.Caption = "Client";
			column.ReadOnly = true;
			column.Unique = true;
			dataTable.Columns.Add(column); //add to columns collection

			// make this column a primary key by assigning the array to the primary key
			DataColumn[] pk = new DataColumn[1];
			pk[0] = dataTable.Columns["Name"];
			dataTable.PrimaryKey = pk;
	 
			return dataTable;
		}

		// Create a temporary data table to hold app results
		private DataTable CreateClientAppDataTable()
		{
			// Create new temporary table
			DataTable dataTable = new DataTable("ClientApp");

			// Create two columns, and add them to the first table
			DataColumn column;
			column = new DataColumn();
			column.DataType = Type.GetType("System.String");
			column.ColumnName = "ClientName";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			column = new DataColumn();
			column.DataType = Type.GetType("System.String");
			column.ColumnName = "Id";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// primary key is ClientName & Id
			DataColumn[] pk = new DataColumn[2];
			pk[0] = dataTable.Columns["ClientName"];
			pk[1] = dataTable.Columns["Id"];
			dataTable.PrimaryKey = pk;

			return dataTable;
		}

		// Create a temporary data table to hold app object results
		private DataTable CreateClientAppObjDataTable()
		{
			// Create new temporary table
			DataTable dataTable = new DataTable("ClientAppObj");

			// Create the columns and add them to the table
			DataColumn column;
			// The report reads these columns by position (0 ClientName, 2 Name, 3 Path, 4
			// FileSize). Keep this column order or update ClientAppObjCol and
			// BuildSectionAppInstObj.
			column = new DataColumn();
			column.DataType = Type.GetType("System.String");
			column.ColumnName = "ClientName";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			column = new DataColumn();
			column.DataType = Type.GetType("System.String");
			column.ColumnName = "AppId";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			column = new DataColumn();
			column.DataType = Type.GetType("System.String");
			column.ColumnName = "Name";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			column = new DataColumn();
			column.DataType = Type.GetType("System.String");
			column.ColumnName = "Path";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			column = new DataColumn();
			column.DataType = Type.GetType("System.Int64");
			column.ColumnName = "FileSize";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			column = new DataColumn();
			column.DataType = Type.GetType("System.Int64");
			column.ColumnName = "FileSizeOnDisk";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			column = new DataColumn();
			column.DataType = Type.GetType("System.Int32");
			column.ColumnName = "RevisionCount";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			column = new DataColumn();
			column.DataType = Type.GetType("System.DateTime");
			column.ColumnName = "LastModifiedTime";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			column = new DataColumn();
			column.DataType = Type.GetType("System.Boolean");
			column.ColumnName = "IsFileBased";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			column = new DataColumn();
			column.DataType = Type.GetType("System.Boolean");
			column.ColumnName = "IsFolderBased";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			column = new DataColumn();
			// Stored as an Object because it holds the pattern array from the backup directory as
			// it is.
			column.DataType = Type.GetType("System.Object");
			column.ColumnName = "IncludedFilePatterns";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// primary key is ClientName, AppId, [Name] and Path
			DataColumn[] pk = new DataColumn[4];
			pk[0] = dataTable.Columns["ClientName"];
			pk[1] = dataTable.Columns["AppId"];
			pk[2] = dataTable.Columns["Name"];
			pk[3] = dataTable.Columns["Path"];
			dataTable.PrimaryKey = pk;		

			return dataTable;
		}

		// Relate the tables in a dataset
		// ClientApp relation is stored on the ClientApp dataTable
		// ClientAppObj relation is stored on the ClientAppObj dataTable
		private void RelateTables(DataSet dataSet)
		{
			DataRelation relation;

			// Client -> ClientApp
			DataColumn[] parentColumns = new DataColumn[1];
			parentColumns[0] = dataSet.Tables["Client"].Columns["Name"];
			DataColumn[] childColumns = new DataColumn[1];
			childColumns[0] = dataSet.Tables["ClientApp"].Columns["ClientName"];
			relation = new DataRelation("ClientApp", parentColumns, childColumns);
			dataSet.Tables["ClientApp"].ParentRelations.Add(relation);

			// ClientApp -> ClientAppObj
			parentColumns = new DataColumn[2];
			parentColumns[0] = dataSet.Tables["ClientApp"].Columns["ClientName"];
			parentColumns[1] = dataSet.Tables["ClientApp"].Columns["Id"];
			childColumns = new DataColumn[2];
			childColumns[0] = dataSet.Tables["ClientAppObj"].Columns["ClientName"];
			childColumns[1] = dataSet.Tables["ClientAppObj"].Columns["AppId"];
			relation = new DataRelation("ClientAppObj", parentColumns, childColumns);
			dataSet.Tables["ClientAppObj"].ParentRelations.Add(relation);
		}

		#endregion Data Tables

		#region Get Data for Tables

		/// <summary>
		/// Admin clients see every client; other users see only the connected client.
		/// </summary>
		private void GetClients(DataTable dataTable, DratavoClientConnection connection)
		{
			if (AppMonitor.getInstance().isAdminClient())
			{
				// Enumerate all clients
				DratavoClient[] dratavoClient = connection.GetClientInfo();
				foreach (DratavoClient c in dratavoClient)
				{
					DataRow row = dataTable.NewRow();
					row["Name"] = c.Name;
					dataTable.Rows.Add(row);
				}
			}
			else
			{
				// Use the current client
				DataRow row = dataTable.NewRow();
				row["Name"] = connection.GetClientName();
				dataTable.Rows.Add(row);
			}
		}

		/// <summary>
		/// Loads the summary for each client row in turn. It stops after the current client when
		/// cancelOperation is set.
		/// </summary>
		private void GetBackups(DataSet dataSet, DratavoClientConnection connection, ManualResetEvent cancelOperation)
		{			
			// For every client...
			foreach (DataRow rowClient in dataSet.Tables["Client"].Rows)
			{
				GetClientAppBackupSummary(connection, rowClient["Name"].ToString(), dataSet);

				// Checked only between clients, so one client's data is always loaded in full
				// before the loop stops.
				if (cancelOperation.WaitOne(0, false))
				{
					break;
				}
			}
		}

		// Get backup data for application and folders
		// NOTE: server application backups and file system data backups are ignored
		private void GetClientAppBackupSummary(DratavoClientConnection connection, string clientName, DataSet dataSet)
		{
			// Impersonate client
			connection.ImpersonateClient(clientName);

			int i, x;
			DataRow row;
			BackupFile appFile;
			dratavo.app.connection.manager.BackupRevision[] revisionInfo;
			int revisionCountPerApp;
			Int64 fileSize;
			Int64 fileSizeOnDisk;
			DateTime lastModifiedTime;

			// For every application (dratavo.app.connection.manager.BackupDir == application)
			// Sort the data by Id (application name)
			BackupDir[] appInfo = connection.GetRootDirectories(true, false, false);
			string[] appId = new string[appInfo.Length];
			for (i = 0; i < appId.Length; i++)
			{
				appId[i] = appInfo[i].AppId;
			}
			// Sorts appInfo with appId as the key. Both arrays are permuted together.
			Array.Sort(appId, appInfo, 0, appId.Length, new System.Collections.CaseInsensitiveComparer());

			// Add data for each application for this client
			for (i = 0; i < appInfo.Length; i++)
			{
				// Skip server application and file system data backups
				ApplicationBackupItem appItem = ApplicationBackupItem.getApplicationBackupItem(appInfo[i].AppId);
				// The check runs on the first entry of a group. Entries of a skipped application
				// are each looked at again by the outer loop, and each is skipped for the same
				// reason.
				if(appItem != null && !(appItem.BackupApplication is Dratavo.CDPClientCore.Application.IBackupServerApplication) &&
					!appItem.BackupApplication.IsFileSystemDataBackup)
				{
					// Create new data row in this client table
					row = dataSet.Tables["ClientApp"].NewRow();
		
					// Add data for this client-application pair
					row["ClientName"] = clientName;
					row["Id"] = appInfo[i].AppId;

					// add new app to the dataTable
					dataSet.Tables["ClientApp"].Rows.Add(row);

					// For every backup for this application...
					while(true)
					{
						// Create new data row in this app table
						appFile = appInfo[i] as BackupFile;
						row = dataSet.Tables["ClientAppObj"].NewRow();							
						row["ClientName"] = clientName;
						row["AppId"] = appInfo[i].AppId;
						row["Path"] = appInfo[i].Path;
						row["IsFileBased"] = appFile != null;
						row["IsFolderBased"] = appFile == null;
						row["Name"] = appFile != null ? appFile.Name : "";
						row["IncludedFilePatterns"] = appInfo[i].IncludedFilePatterns;

						// Get file size of the revision(s)		
						revisionCountPerApp = 0;
						fileSize = 0;
						fileSizeOnDisk = 0;
						// Stays at DateTime.MinValue when no revision is found.
						lastModifiedTime = DateTime.MinValue;
						// For a file entry, all its revisions are summed. For example, revisions
						// of 10, 20 and 30 bytes give FileSize 60 and RevisionCount 3.
						if (appFile != null)
						{
							revisionInfo = appFile.Revision;
							for (x=0; x<revisionInfo.Length; x++)
							{
								fileSize += (long)revisionInfo[x].Size;
								fileSizeOnDisk += (long)revisionInfo[x].SizeOnBackup;
								// Keeps the latest modification time across all revisions.
								if (revisionInfo[x].LastModifiedTime > lastModifiedTime)
								{
									lastModifiedTime = revisionInfo[x].LastModifiedTime;
								}
							}
							revisionCountPerApp += revisionInfo.Length;
						}
						else
						{
							// Match included file patterns			
							// First get all files
							BackupFolderInfo folderInfo = connection.GetFolder(clientName, appInfo[i].Path);
							foreach (BackupFileInfo file in folderInfo.Files)
							{
								// An empty pattern list includes every file in the folder.
								if (appInfo[i].IncludedFilePatterns.Length == 0 ||
									ObjectNode.NameMatchesPatterns(file.Name, appInfo[i].IncludedFilePatterns))
								{
									// Get revisions
									revisionInfo = connection.GetRevisions(appInfo[i].Path + System.IO.Path.DirectorySeparatorChar + file.Name);

									// Add up file sizes
									for (x=0; x<revisionInfo.Length; x++)
									{
										fileSize += (long)revisionInfo[x].Size;
										fileSizeOnDisk += (long)revisionInfo[x].SizeOnBackup;		
										if (revisionInfo[x].LastModifiedTime > lastModifiedTime)
										{
											lastModifiedTime = revisionInfo[x].LastModifiedTime;
										}
									}
									revisionCountPerApp += revisionInfo.Length;
								}
							}
						}
						row["FileSize"] = fileSize;
						row["FileSizeOnDisk"] = fileSizeOnDisk;
						row["RevisionCount"] = revisionCountPerApp;
						row["LastModifiedTime"] = lastModifiedTime;

						// Add data row
						dataSet.Tables["ClientAppObj"].Rows.Add(row);

						// increment index to next item
						if (i+1 == appInfo.Length || string.Compare(appInfo[i].AppId, appInfo[i+1].AppId, true) != 0)
						{
							// no more items
							break;
						}
						i++;
					}
				}
			}
		}

		#endregion Get Data for tables

		#region IReportDataSource Members

		/// <summary>
		/// Builds the three tables, fills them, then relates them. If cancelled, it returns partial
		/// data with the relations still set.
		/// </summary>
		public DataSet GetData(ManualResetEvent cancelOperation)
		{
			DataSet dataSet = new DataSet();

			// create client dataTable
			dataSet.Tables.Add(CreateClientDataTable());

			// create the ClientApp datatable
			dataSet.Tables.Add(CreateClientAppDataTable());

			// create the ClientAppObj datatable
			dataSet.Tables.Add(CreateClientAppObjDataTable());


			// Do the work...
			DratavoClientConnection connection = null;
			// The connection is always closed, even when loading throws.
			try
			{
				// Connect to Dratavo Server
				connection = DratavoConnectionManager.OpenConnection();

				// Get clients - add to client dataTable
				GetClients(dataSet.Tables["Client"], connection);

				// Get backup summary
				GetBackups(dataSet, connection, cancelOperation);
			}
			finally
			{
				// Is also reached with connection still null if OpenConnection throws.
				DratavoConnectionManager.CloseConnection(connection);
			}

			// Relate the tables
			RelateTables(dataSet);

			// Return results
			return dataSet;
		}

		#endregion
	}

	// The report that renders the client application backup summary as html grids
	public class ClientAppBackupReport : HtmlReportBase
	{
		// column indices
		private enum ClientAppObjCol
		{
			ClientName, AppId, Name, Path, FileSize
		}
		private enum ClientAppCol
		{
			ClientName, Id
		}
		private enum ClientCol
		{
			Name
		}

		public ClientAppBackupReport()
		{
			CDPLang lang = CDPLang.GetCDPLang();
			_code = "CDP-ClientAppBackup";
			_name = lang.GetString("T1357", "Client Application Backup Summary");
			_description = lang.GetString("T1358", "Summary of client-application backup data");
			// Holds one section for each application grid built in Build.
			_sectionCount = 2;
		}

		#region HtmlReportBase Members

		public override void Build(ManualResetEvent cancelOperation)
		{
			Clear();
			Init();

			// Get data
			DataSet dataSet = GetData(cancelOperation);

			// Nothing is rendered after a cancel.
			if (cancelOperation.WaitOne(0, false))
			{
				return;
			}

			// Build MSOutlook data grid
			BuildSectionAppInstObj(this._dataSections[0], dataSet, "MSOutlook", true);

			// Build MSOutlookExpress data grid
			BuildSectionAppInstObj(this._dataSections[1], dataSet, "MSOutlookExpress", false);
			

			// do the html render
			base.Build(cancelOperation);
		}

		private DataSet GetData(ManualResetEvent cancelOperation)
		{
			// prepare the report
			ClientAppBackupData report = new ClientAppBackupData();

			// Get the data
			DataSet data = report.GetData(cancelOperation);
			return data;
		}

		/// <summary>
		/// Renders one grid for appId. showName adds a Name column, for file-based applications.
		/// </summary>
		private void BuildSectionAppInstObj(ReportDataSection section, DataSet dataSet, string appId, bool showName)
		{
			DataTable clientApp = dataSet.Tables["ClientApp"];
			DataView appView = new DataView();
			appView.Table = dataSet.Tables["ClientApp"];
			appView.Sort = "Id";
			// FindRows needs the view sorted by Id first. The match is case-insensitive, as the
			// table's CaseSensitive is false by default.
			DataRowView[] appRows = appView.FindRows(appId);
			// Without a matching row, neither a heading nor a header row is added.
			if (appRows.Length == 0)
			{
				// no rows to show
				return;
			}

			// generate report
			section.AddHeadText(appId, TextStyle.SubTitle);

			// add header row
			using (ReportTableRow reportRow = new ReportTableRow())
			{
				CDPLang lang = CDPLang.GetCDPLang();

				reportRow.AddCell(lang.GetString("T1141", "Agent"), "colhead");
				reportRow.AddCell(lang.GetString("T1172", "Path"), "colhead");
				if (showName)
				{
					reportRow.AddCell(lang.GetString("T1048", "Name"), "colhead");
				}
				reportRow.AddCell(lang.GetString("T1359", "File Size"), "colhead", HorizontalAlign.Right);
				section.MainTable.Rows.Add(reportRow);
			}

			// Orders client rows by name before rendering.
			appView.Sort = "ClientName";
			// add each row to data section
			foreach (DataRowView foundClientApp in appView)
			{
				// Loop for all the appIds in the apps table
				// For a given app id, show all the client/appObj pairs for it
				bool firstTime = true;
				// Column 1 of ClientApp is Id. Other applications are skipped here.
				if (foundClientApp[1].ToString() == appId) //foundClientApp["Id"]
				{
					// Generate data grid row
					DataView appObjView = foundClientApp.CreateChildView("ClientAppObj");
					appObjView.Sort = "ClientName";
					foreach (DataRowView foundClientAppObj in appObjView)
					{
						ReportTableRow r = new ReportTableRow();

						// The client name cell appears only in the first object row of each
						// client.
						if(firstTime)
						{
							// add client name
							r.AddCell(foundClientAppObj[0].ToString());	// show client name
							// Spans every object row of this client, so the cell count of later
							// rows, which skip this cell, still lines up.
							r.Cells[r.Cells.Count - 1].RowSpan = foundClientApp.CreateChildView("ClientAppObj").Count;
							r.Cells[r.Cells.Count - 1].Style.Add("vertical-align", "top");

							firstTime = false;
						}

						// show the path					
						r.AddCell(foundClientAppObj[3].ToString());	// show Path

						// add file properties
						if (showName)
						{
							r.AddCell(foundClientAppObj[2].ToString());	// show Name
						}

						// add file size
						Int64 fileSize = (Int64)foundClientAppObj[4];
						r.AddCell(FileSizeFunc.FileSizeToMBHtml( fileSize ), HorizontalAlign.Right );	// show fileSize

						// add the just made table row
						section.MainTable.Rows.Add(r);
					}
				}
			}
		}

		#endregion
	}
}
