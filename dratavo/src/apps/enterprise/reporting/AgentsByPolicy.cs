using System;
using System.Data;
using System.Text;
using System.Drawing;
using System.Threading;

using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.arch.lang;
using Dratavo.CDPClientCore;

namespace dratavo.apps.enterprise.reporting
{
	// A data source object that generate query results for the policy and client data
	public class ClientsByPolicyData : IReportDataSource
	{
		public ClientsByPolicyData()
		{
		}

		#region Data Tables

		// Create a temporary data table to hold policy results
		private DataTable CreatePolicyDataTable()
		{
			// Create new temporary table
			DataTable dataTable = new DataTable("policy");

			// Create name column
			DataColumn column = new DataColumn();
			column.DataType = Type.GetType("System.String");
			column.ColumnName = "Name";
			column.Caption = "Policy";
			column.ReadOnly = true;
			column.Unique = true;
			dataTable.Columns.Add(column); //add to columns collection

			// IsDefault column
			column = new DataColumn();
			column.DataType = Type.GetType("System.Boolean");
			column.ColumnName = "IsDefault";
			column.ReadOnly = true;
			dataTable.Columns.Add(column); //add to columns collection

			// make this column a primary key by assigning the array to the primary key
			DataColumn[] pk = new DataColumn[1];
			pk[0] = dataTable.Columns["Name"];
			dataTable.PrimaryKey = pk;
	 
			return dataTable;
		}

		// Create a temporary data table to hold client results
		private DataTable CreateClientDataTable()
		{
			// Create new temporary table
			DataTable dataTable = new DataTable("client");

			// Create name column
			DataColumn column = new DataColumn();
			column.DataType = Type.GetType("System.String");
			column.ColumnName = "name";
			column.Caption = "Client";
			column.ReadOnly = true;
			column.Unique = true;
			dataTable.Columns.Add(column); //add to columns collection

			// PolicyName column
			column = new DataColumn();
			column.DataType = Type.GetType("System.String");
			column.ColumnName = "policyName";
			column.Caption = "Policy";
			column.ReadOnly = true;
			column.Unique = false; 
			dataTable.Columns.Add(column); //add to columns collection

			// make this column a primary key by assigning the array to the primary key
			DataColumn[] pk = new DataColumn[1];
			// Column lookup by name ignores case when only one column matches, so "Name" finds the
			// "name" column.
			pk[0] = dataTable.Columns["Name"];
			dataTable.PrimaryKey = pk;

			return dataTable;
		}	

		// Relate the policy and client tables in a dataset
		private void RelateTables(DataSet dataSet)
		{
			DataRelation relation;

			// Policy->Client
			DataColumn parentColumn = dataSet.Tables["Policy"].Columns["Name"];
			DataColumn childColumn = dataSet.Tables["Client"].Columns["PolicyName"];
			relation = new DataRelation("PolicyClient", parentColumn, childColumn);
			dataSet.Tables["Client"].ParentRelations.Add(relation);
		}

		#endregion Data Tables

		#region Get Data for Tables

		/// <summary>
		/// The default policy is added first, so it renders at the top of the report.
		/// </summary>
		private void GetPolicies(DataTable dataTable, DratavoClientConnection connection)
		{
			// Put the default policy first
			Policy policy = connection.GetDefaultPolicy();
			AddPolicyToDataTable(dataTable, policy);

			Policy[] policies = connection.GetPolicies();

			// Add the rest
			foreach (Policy p in policies)
			{
				AddPolicyToDataTable(dataTable, p);
			}
		}

		private void AddPolicyToDataTable(DataTable dataTable, Policy policy)
		{
			DataRow row = dataTable.NewRow();
			// The default policy is stored under a localized display name rather than its own
			// name. GetClients asks the server for the default policy's real name when loading its clients.
			if (policy.IsDefault)
			{
				row["Name"] = CDPLang.GetCDPLang().GetString("T1138", "Default Policy");
			}
			else
			{
				row["Name"] = policy.Name;
			}
			row["IsDefault"] = policy.IsDefault;

			// add row
			dataTable.Rows.Add(row);
		}

		private void GetClients(DataSet dataSet, DratavoClientConnection connection, ManualResetEvent cancelOperation)
		{
			// For every policy...
			DataRow newClientRow;
			string[] clients;
			// Table lookup by name ignores case here, so "policy" and "Policy" refer to the same
			// table.
			foreach (DataRow rowPolicy in dataSet.Tables["policy"].Rows)
			{
				// Get the policy member list
				string policyName = (bool)rowPolicy["IsDefault"] ? connection.GetDefaultPolicy().Name : rowPolicy["Name"].ToString();
				clients = connection.GetClientsForPolicy(policyName);
				foreach (string client in clients)
				{
					newClientRow = dataSet.Tables["client"].NewRow();
					newClientRow["Name"] = client;
					newClientRow["PolicyName"] = rowPolicy["Name"].ToString();
					dataSet.Tables["Client"].Rows.Add(newClientRow);
				}

				// Checked only between policies, so each policy's client list is loaded in full.
				if (cancelOperation.WaitOne(0, false))
				{
					break;
				}
			}

		}

		#endregion Get Data for Tables

		#region IReportDataSource Members

		// Return a DataSet containing the policies and the clients assigned to them
		public DataSet GetData(ManualResetEvent cancelOperation)
		{
			DataSet dataSet = new DataSet();

			// create policy dataTable
			dataSet.Tables.Add(CreatePolicyDataTable());

			// create client dataTable
			dataSet.Tables.Add(CreateClientDataTable());

			// Do the work...
			DratavoClientConnection connection = null;
			try
			{
				// Connect to Dratavo Server
				connection = DratavoConnectionManager.OpenConnection();

				// Get all policies
				GetPolicies(dataSet.Tables["policy"], connection);

				// Get Clients
				GetClients(dataSet, connection, cancelOperation);
			}
			finally
			{
				DratavoConnectionManager.CloseConnection(connection);
			}

			// Relate the two tables
			RelateTables(dataSet);

			// Return results
			return dataSet;
		}

		#endregion
	}

	// The report that renders the clients of each policy as an html grid
	public class ClientsByPolicyReport : HtmlReportBase
	{
		public ClientsByPolicyReport()
		{
			CDPLang lang = CDPLang.GetCDPLang();
			this._code = "CDP-AgentsByPolicy";
			this._name = lang.GetString("T1360", "Agents by Policy");
			this._description = lang.GetString("T1361", "List of agents assigned to each policy");
			this._sectionCount = 1;
		}

		#region HtmlReportBase Members

		// Creates the grids
		public override void Build(ManualResetEvent cancelOperation)
		{
			Clear();
			Init();

			// Create query grid section
			BuildMainQuerySection(this._dataSections[0], cancelOperation);

			// Do the html render stuff
			base.Build(cancelOperation);
		}

		// Query result section
		private void BuildMainQuerySection(ReportDataSection section, ManualResetEvent cancelOperation)
		{
			// prepare the query report
			ClientsByPolicyData report = new ClientsByPolicyData();

			// Do the query...
			DataSet dataSet = report.GetData(cancelOperation);

			// Add header row
			using (ReportTableRow reportRow = new ReportTableRow())
			{
				CDPLang lang = CDPLang.GetCDPLang();

				reportRow.AddCell( lang.GetString("T1272", "Policy"), "colhead");
				section.MainTable.Rows.Add(reportRow);
			}

			// For every policy...
			ReportTableRow newReportRow;
			// Tables[0] is the policy table, because it is added first in GetData. Rows render in
			// the order they were loaded, with the default policy first.
			foreach (DataRow rowPolicy in dataSet.Tables[0].Rows)
			{
				newReportRow = new ReportTableRow();
				newReportRow.AddCell(rowPolicy["Name"].ToString());
				newReportRow.Cells[newReportRow.Cells.Count - 1].BackColor = Color.FromArgb(240, 240, 240);
				section.MainTable.Rows.Add(newReportRow);

				// For every client for this policy...
				foreach (DataRow rowClient in rowPolicy.GetChildRows("PolicyClient"))
				{
					newReportRow = new ReportTableRow();
					newReportRow.AddCell(rowClient["Name"].ToString());
					// Indents client names beneath their policy row.
					newReportRow.Cells[newReportRow.Cells.Count - 1].Style.Add("padding", "3 3 3 30");
					section.MainTable.Rows.Add(newReportRow);
				}
			}
		}

		#endregion
	}
}
