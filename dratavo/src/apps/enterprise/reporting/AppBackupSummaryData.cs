/*
 * Builds a DataSet of four tables describing server-application backups: clients, the applications
 * backed up for each client, the instances of each application, and the objects inside each
 * instance with their total backed-up file size and file count. GetData first creates the empty
 * tables with their composite primary keys. It then opens one connection, fills the client table,
 * and walks each client's backup folder tree through GetFolder calls to fill the other three
 * tables. The connection is closed in a finally block, and the tables are linked by three named
 * DataRelations only after filling. A signalled cancel event stops the walk between clients, so a
 * cancelled result can hold data for only some of the clients.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using Dratavo.CDPClientCore;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.app.ui;

namespace dratavo.apps.enterprise.reporting
{
	#region AppBackupSummaryData
	/// <summary>
	/// Summary description for AppBackupSummaryData.
	/// </summary>
	public class AppBackupSummaryData : IReportDataSource
	{
		#region Constructor
		public AppBackupSummaryData()
		{
		}
		#endregion

		#region GetData & Build Methods
		/// <summary>
		/// Order matters here: the tables must exist before the fill code looks them up by name,
		/// and the client rows must exist before GetApplications iterates over them. If any fetch
		/// throws, the connection is still closed, but RelateTables is not reached and the
		/// exception propagates to the caller.
		/// </summary>
		public DataSet GetData(ManualResetEvent cancelOperation)
		{
			DataSet dataSet = new DataSet();

			dataSet.Tables.Add(CreateClientDataTable());
			dataSet.Tables.Add(CreateApplicationDataTable());
			dataSet.Tables.Add(CreateInstanceDataTable());
			dataSet.Tables.Add(CreateObjectDataTable());

			// Client Server connection
            DratavoClientConnection cn = null;
			try
			{
				cn = DratavoConnectionManager.OpenConnection();
				// Fills only the Client table; GetApplications then reads those rows back as its
				// list of clients to visit.
				GetClients(dataSet.Tables["Client"], cn);
				GetApplications(dataSet, cn, cancelOperation);
			}
			finally {DratavoConnectionManager.CloseConnection(cn);}


			// set up data relations
			RelateTables(dataSet);

			return dataSet;
		}

		/// <summary>
		/// Creates the root table, keyed by client name alone, so adding a second row with the same
		/// Name makes Rows.Add throw a constraint exception.
		/// </summary>
		private DataTable CreateClientDataTable()
		{
			DataTable dataTable = new DataTable("Client");
			DataColumn column;

			// client ClientName
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Name";
			column.Caption = "Client";
			// ReadOnly does not stop the fill code: values can still be set on a detached NewRow,
			// and only edits after Rows.Add are blocked.
			column.ReadOnly = true;
			column.Unique = true;
			dataTable.Columns.Add(column);

			// primary key
			DataColumn[] pk = new DataColumn[1];
			pk[0] = dataTable.Columns["Name"];
			dataTable.PrimaryKey = pk;

			return dataTable;
		}

		/// <summary>
		/// Application rows are keyed by (ClientName, Id), so the same application Id can appear
		/// once for each client.
		/// </summary>
		private DataTable CreateApplicationDataTable()
		{
			DataTable dataTable = new DataTable("ClientApp");
			DataColumn column;

			// client ClientName
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "ClientName";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// application ID
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Id";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// group
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Group";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// description
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Description";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// primary key
			DataColumn[] pk = new DataColumn[2];
			pk[0] = dataTable.Columns["ClientName"];
			pk[1] = dataTable.Columns["Id"];
			dataTable.PrimaryKey = pk;

			return dataTable;
		}
		
		/// <summary>
		/// Instance rows carry the parent key (ClientName, AppId) plus their own Name. FileSize is
		/// an Int64 sum of file sizes, and Revisions is an Int32 file count.
		/// </summary>
		private DataTable CreateInstanceDataTable()
		{
			DataTable dataTable = new DataTable("ClientAppInstance");
			DataColumn column;

			// client ClientName
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "ClientName";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// Foreign key: AppId
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "AppId";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// Name
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Name";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// Total file size 
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int64");
			column.ColumnName = "FileSize";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// revision count
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "Revisions";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// primary key
			DataColumn[] pk = new DataColumn[3];
			pk[0] = dataTable.Columns["ClientName"];
			pk[1] = dataTable.Columns["AppId"];
			pk[2] = dataTable.Columns["Name"];
			dataTable.PrimaryKey = pk;

			return dataTable;
		}

		/// <summary>
		/// Object rows extend the instance key with their own Name, giving a four-column primary
		/// key.
		/// </summary>
		private DataTable CreateObjectDataTable()
		{
			DataTable dataTable = new DataTable("ClientAppInstObj");
			DataColumn column;
			
			// client ClientName
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "ClientName";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// Foreign key: AppId
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "AppId";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// Foreign key: InstanceName
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "InstanceName";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// Name
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Name";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// Total file size 
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int64");
			column.ColumnName = "FileSize";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// revision count
			column = new DataColumn();
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "Revisions";
			column.ReadOnly = true;
			dataTable.Columns.Add(column);

			// primary key
            var pk = new[]
                         {
                             dataTable.Columns["ClientName"],
                             dataTable.Columns["AppId"],
                             dataTable.Columns["InstanceName"],
                             dataTable.Columns["Name"]
                         };
		    dataTable.PrimaryKey = pk;

			return dataTable;
		}

		/// <summary>
		/// Links the tables into a three-level hierarchy. Parent and child columns are matched by
		/// position, so ClientApp(ClientName, Id) pairs with ClientAppInstance(ClientName, AppId).
		/// The relation names "AppInstance" and "InstanceObj" are the names the report passes to
		/// CreateChildView, so renaming them here breaks the report.
		/// </summary>
		private void RelateTables(DataSet dataSet)
		{
			DataRelation relation;
            DataColumn[] parentColumns;
            DataColumn[] childColumns;

			// client relation: Client - Applcation
            DataColumn[] dcClientCol = { dataSet.Tables["Client"].Columns["Name"] };
		    parentColumns = dcClientCol;

            var dcClientApp = new DataColumn[] { dataSet.Tables["ClientApp"].Columns["ClientName"] };
		    childColumns = dcClientApp;
			
			relation = new DataRelation("ClientApp", parentColumns, childColumns);
			// Adding the relation through the child table's ParentRelations also registers it in
			// the DataSet's relation collection.
			dataSet.Tables["ClientApp"].ParentRelations.Add(relation);

			// application relation: Application - Instances
		    var dcAppCol = new[] {dataSet.Tables["ClientApp"].Columns["ClientName"], dataSet.Tables["ClientApp"].Columns["Id"]};
		    parentColumns = dcAppCol;

			childColumns = new DataColumn[2];
			childColumns[0] = dataSet.Tables["ClientAppInstance"].Columns["ClientName"];
			childColumns[1] = dataSet.Tables["ClientAppInstance"].Columns["AppId"];

			relation = new DataRelation("AppInstance", parentColumns, childColumns);
			dataSet.Tables["ClientAppInstance"].ParentRelations.Add(relation);

			// Instances relation: Instances - Objects
            var dcInsCol = new[] {dataSet.Tables["ClientAppInstance"].Columns["ClientName"], dataSet.Tables["ClientAppInstance"].Columns["AppId"], dataSet.Tables["ClientAppInstance"].Columns["Name"]};
			parentColumns = dcInsCol;

            var dcObjInsName = new[] {dataSet.Tables["ClientAppInstObj"].Columns["ClientName"], dataSet.Tables["ClientAppInstObj"].Columns["AppId"], dataSet.Tables["ClientAppInstObj"].Columns["InstanceName"]};
			childColumns = dcObjInsName;

			relation = new DataRelation("InstanceObj", parentColumns, childColumns);
			dataSet.Tables["ClientAppInstObj"].ParentRelations.Add(relation);
		}

		// Get Clients
		private void GetClients(DataTable dataTable, DratavoClientConnection connection)
		{
			// Admin clients list every client known to the connection; other users get a single
			// row holding the connection's own client name.
			if ( AppMonitor.getInstance().isAdminClient() )
			{
				// Get all clients
                var clientInfoResult = connection.GetClientInfo();
				
				foreach (DratavoClient client in clientInfoResult)
				{
                    var dataRow = dataTable.NewRow();
					dataRow["Name"] = client.Name;
					dataTable.Rows.Add(dataRow);
				}
			}
			else
			{
				// only current Client
                var dataRow = dataTable.NewRow();
				dataRow["Name"] = connection.GetClientName();
				dataTable.Rows.Add(dataRow);
			}
		}

		// Get Server Applications
		private void GetApplications(DataSet dataSet, DratavoClientConnection connection, ManualResetEvent cancelOperation)
		{
			// Get all Client Server apps
			foreach (DataRow row in dataSet.Tables["Client"].Rows)
			{
				// The cancel event is polled with a zero timeout after each client, so the client
				// in progress always finishes before the loop stops.
				GetAppsForClient(connection, row["Name"].ToString(), dataSet);

				// check if operation was cancelled
				if ( cancelOperation.WaitOne(0, false) )
					break;
			}
		}

		// this has to be a connection to the client service 
		private void GetAppsForClient(DratavoClientConnection connection, string clientName, DataSet dataSet)
		{
			// need to use impersonation
			connection.ImpersonateClient(clientName);

			#region Application Level
			// get application list
            var rootFolderInfo = connection.GetFolder(clientName, ApplicationBackupItem.ServerBackupPathRoot);
		    // The array is sized to the number of application folders under the backup root, and
		    // each folder name is turned into an application item through
		    // getApplicationBackupItem.
		    var appItemList = new ApplicationBackupItem[rootFolderInfo.Folders.Length];
			int index = 0;
			foreach (BackupFolderInfo application in rootFolderInfo.Folders)
				appItemList[index++] = ApplicationBackupItem.getApplicationBackupItem(application.Name);

			// get application level info
            foreach (var serverApplication in appItemList)
			{
                // Adds one ClientApp row for each application folder found for this client.
                var appRow = dataSet.Tables["ClientApp"].NewRow();
				appRow["ClientName"] = clientName;
				appRow["Id"] = serverApplication.Id;
				appRow["Group"] = serverApplication.Group;
				appRow["Description"] = serverApplication.Description;
				dataSet.Tables["ClientApp"].Rows.Add(appRow);
				#endregion


				#region Instance Level
				// get application instances
                var appPath = ApplicationBackupItem.ServerBackupPathRoot + serverApplication.Id;
                // Each subfolder of the application folder is treated as one instance.
                var appLevel = connection.GetFolder(clientName, appPath);
                var instanceLevel = appLevel.Folders;

				foreach (BackupFolderInfo instance in instanceLevel)
				{
                    var instancePath = appPath + Path.DirectorySeparatorChar + instance.Name;
                    var instanceLevelFolder = connection.GetFolder(clientName, instancePath);
					long totalFileSize = 0;
					int revisionCount = 0;
					// Instance totals use recurse = false, so they count only the files that sit
					// directly in the instance folder and exclude the object subfolders. For
					// example, an instance folder holding files of 10 and 20 bytes plus one object
					// folder yields FileSize 30 and Revisions 2.
					GetFileSizeAndCount(connection, clientName, instanceLevelFolder, ref totalFileSize, ref revisionCount, false);
						
					// get application instance info
                    var instRow = dataSet.Tables["ClientAppInstance"].NewRow();
					instRow["ClientName"] = clientName;
					instRow["AppId"] = serverApplication.Id;
					instRow["Name"] = instance.Name;
					instRow["FileSize"] = totalFileSize;
					instRow["Revisions"] = revisionCount;
					dataSet.Tables["ClientAppInstance"].Rows.Add(instRow);
					#endregion


					#region Object Level
					// application objects are folders
					foreach (BackupFolderInfo obj in instanceLevelFolder.Folders)
					{
                        var objPath = instancePath + Path.DirectorySeparatorChar + obj.Name;
                        var objInfo = connection.GetFolder(clientName, objPath);
						// The counters are reset for each object so that its totals do not include
						// the previous object or the instance's own files.
						totalFileSize = 0;
						revisionCount = 0;
						// recurse through sub-folders & files
						GetFileSizeAndCount(connection, clientName, objInfo, ref totalFileSize, ref revisionCount, true);
						
						// get application instance info
                        var objRow = dataSet.Tables["ClientAppInstObj"].NewRow();
						objRow["ClientName"] = clientName;
						objRow["AppId"] = serverApplication.Id;
						objRow["InstanceName"] = instance.Name;
						objRow["Name"] = obj.Name;
						objRow["FileSize"] = totalFileSize;
						objRow["Revisions"] = revisionCount;
						dataSet.Tables["ClientAppInstObj"].Rows.Add(objRow);
					}
					#endregion
				}
			}
		}

		// gets size of folder & children's files, gets count of revisions
		private void GetFileSizeAndCount(DratavoClientConnection connection, string clientName, BackupFolderInfo rootFolder, ref long size, ref int revs, bool recurse)
		{
			// first get the files in the folder
			foreach (BackupFileInfo file in rootFolder.Files)
			{
				// Each file adds its size and counts as one revision. Results accumulate into the
				// caller's ref variables rather than starting from zero.
				size += (long)file.FileSize;
				revs++;
			}
				
			// if recursing, examine files in children folders
			if (recurse)
			{
				// Each child folder is fetched with its own GetFolder call before recursing, and
				// the same size and revs references carry the running totals through the whole
				// subtree.
				foreach (BackupFolderInfo childFolder in rootFolder.Folders)
				{
                    var path = rootFolder.Name + Path.DirectorySeparatorChar + childFolder.Name;
                    var info = connection.GetFolder(clientName, path);

					// recursive call
					GetFileSizeAndCount(connection, clientName, info, ref size, ref revs, recurse);
				}
			}
		}
		#endregion
	}
	#endregion
}
