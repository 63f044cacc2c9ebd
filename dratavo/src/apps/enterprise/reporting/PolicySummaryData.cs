/*
 * Builds a DataSet with one table of backup policies. Each row holds a policy's name, its client
 * count, whether it backs up the desktop, My Documents and favorites, and whether it is the
 * default. GetData creates the table schema and opens a connection. It adds the default policy and
 * then the other policies, and finally fills in each row's client count with one query per policy.
 * The connection is closed in a finally block even if a load step throws, and cancellation ends a
 * loop early but still returns the partly filled table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

using dratavo.arch.lang;
using dratavo.app.connection;
using dratavo.app.connection.manager;


using Dratavo.CDPClientCore;

namespace dratavo.apps.enterprise.reporting
{
	/// <summary>
	/// Summarizes the backup policies and the clients assigned to them
	/// </summary>
	public class PolicySummaryData : IReportDataSource
	{
		public PolicySummaryData() 
		{ }
        

		/// <summary>
		/// create the shape of the datatable we'll use to hold the policies
		/// </summary>
		private DataTable CreatePolicyDataTable()
		{
			// Defines the policy table's columns. Later code looks the columns up with different
			// casing, which DataTable accepts because its column lookup falls back to a
			// case-insensitive match.
			DataTable dataTable = new DataTable("policy");
			DataColumn dataColumn;

			// Name column
			dataColumn = new DataColumn();
			dataColumn.DataType = System.Type.GetType("System.String");
			dataColumn.ColumnName = "name";
			dataColumn.Caption = "Policy";
			dataColumn.ReadOnly = true;
			// Unique means a second row with the same name makes Rows.Add throw a
			// ConstraintException.
			dataColumn.Unique = true;
			dataTable.Columns.Add(dataColumn);

			// Clients column
			dataColumn = new DataColumn();
			dataColumn.DataType = System.Type.GetType("System.Int32");
			dataColumn.ColumnName = "clients";
			dataColumn.Caption = "Clients";
			// Left writable because SetClientCount updates it after the rows are added. ReadOnly
			// on the other columns only blocks changes once a row is in the table; values set on a
			// new row before it is added are still allowed.
			dataColumn.ReadOnly = false;
			dataTable.Columns.Add(dataColumn);

			// Backup Desktop column
			dataColumn = new DataColumn();
			dataColumn.DataType = System.Type.GetType("System.Boolean");
			dataColumn.ColumnName = "backupDesktop";
			dataColumn.Caption = "Backup Desktop";
			dataColumn.ReadOnly = true;
			dataTable.Columns.Add(dataColumn);

			// Backup My Docs column
			dataColumn = new DataColumn();
			dataColumn.DataType = System.Type.GetType("System.Boolean");
			dataColumn.ColumnName = "backupMyDocs";
			dataColumn.Caption = "Backup My Documents";
			dataColumn.ReadOnly = true;
			dataTable.Columns.Add(dataColumn);

			// Backup My Favs column
			dataColumn = new DataColumn();
			dataColumn.DataType = System.Type.GetType("System.Boolean");
			dataColumn.ColumnName = "backupFavs";
			dataColumn.Caption = "Backup My Favorites";
			dataColumn.ReadOnly = true;
			dataTable.Columns.Add(dataColumn);

			
			// Is Default column
			dataColumn = new DataColumn();
			dataColumn.DataType = System.Type.GetType("System.Boolean");
			dataColumn.ColumnName = "IsDefault";
			dataColumn.ReadOnly = true;
			dataTable.Columns.Add(dataColumn);
			

			DataColumn[] keyCols = new DataColumn[1];
			keyCols[0] = dataTable.Columns["Policy"];
			dataTable.PrimaryKey = keyCols;

			return dataTable;

		}

		/// <summary>
		/// Adds the default policy first, flagged as default, then each policy returned by
		/// GetPolicies. The cancel event is polled after each add, so cancelling stops the load
		/// between policies rather than in the middle of one.
		/// </summary>
		private void LoadPolicies(DataTable dataTable, DratavoClientConnection connection, ManualResetEvent cancelOperation)
		{			
			// Add the default policy
			Policy policy = connection.GetDefaultPolicy();
			AddPolicyToDataTable(dataTable, policy, true);

			Policy[] policies = connection.GetPolicies();

			foreach (Policy apolicy in policies)
			{
                AddPolicyToDataTable(dataTable, apolicy,false);

				if(cancelOperation.WaitOne(0,false))
					break;
			}

			return;
		}

		/// <summary>
		/// Creates a row with Clients set to 0 and all backup flags set to false, then sets a flag
		/// for each matching application type in the policy's Applications. Several items of the
		/// same type just set the same flag again. The default policy's row gets the localized
		/// label in place of its own name.
		/// </summary>
		void AddPolicyToDataTable(DataTable dataTable, Policy policy, bool isDefault)
		{
			DataRow drTemp = dataTable.NewRow();
			if (isDefault)
			{
				drTemp["Name"] = CDPLang.GetCDPLang().GetString("T1138", "Default Policy");
			}
			else
			{
				drTemp["Name"] = policy.Name;
			}
			drTemp["Clients"] = 0;
			drTemp["BackupDesktop"] = false;
			drTemp["BackupMyDocs"] = false;
			drTemp["BackupFavs"] = false;
			drTemp["IsDefault"] = isDefault;

			foreach (ApplicationBackupItem item in policy.Applications)
			{
				if (item.BackupApplication is Dratavo.CDPClientCore.Application.Favorites.FavoritesApplication)
				{
					drTemp["BackupFavs"] = true;
				}
				if (item.BackupApplication is Dratavo.CDPClientCore.Application.Desktop.DesktopApplication)
				{
					drTemp["BackupDesktop"] = true;
				}
				if (item.BackupApplication is Dratavo.CDPClientCore.Application.Personal.PersonalApplication)
				{
					drTemp["BackupMyDocs"] = true;
				}
			}			
			dataTable.Rows.Add(drTemp);
		}

		/// <summary>
		/// Queries each row's client list by name and stores the count. A null result leaves the
		/// count at the 0 written by AddPolicyToDataTable, and rows not reached before a cancel
		/// also keep 0.
		/// </summary>
		private void SetClientCount(DataTable dataTable, DratavoClientConnection connection, ManualResetEvent cancelOperation)
		{
			foreach(DataRow row in dataTable.Rows)
			{
				string[] clients;
				
				// Get all the clients for this policy
				if ((bool)row["IsDefault"]) 
				{
					// The default row holds the localized label, so query by the default
					// policy's own name.
					clients = connection.GetClientsForPolicy(connection.GetDefaultPolicy().Name);
				}
				else 
				{
					clients = connection.GetClientsForPolicy(row["name"].ToString());
				}
                
				// Now update the policy row with how many clients we found
				if (clients != null)
				{
					row["clients"] = clients.Length;
				}

				if (cancelOperation.WaitOne(0,false))
					break;
			}
		}




		/// <summary>
		/// The table is added to the DataSet only after the connection is closed. An exception from
		/// loading propagates once the finally block has run.
		/// </summary>
		public DataSet GetData(ManualResetEvent cancelOperation)
		{
			DataSet dataSet = new DataSet();
			DataTable dataTable = this.CreatePolicyDataTable();

			DratavoClientConnection connection = null;
			try 
			{
				connection = DratavoConnectionManager.OpenConnection();

				// Load Policies into the datatable
				LoadPolicies(dataTable, connection, cancelOperation);

				SetClientCount(dataTable, connection, cancelOperation);
			}
			finally 
			{
				DratavoConnectionManager.CloseConnection(connection);
			}

			dataSet.Tables.Add(dataTable);

			return dataSet;

		}

	}

}
