/*
 * Runs a SQL select through the managed connection and loads the rows into a DataTable the caller
 * supplies.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using dratavo.app.connection.manager;
using dratavo.app.ui;

namespace dratavo.apps.enterprise.reporting
{
	public class ReportDataSql
	{
		public ReportDataSql()
		{
		}

		public void GetData(string sqlSelect, ref DataTable dataTable)
		{
			dratavo.app.connection.DratavoClientConnection cc = null;
			try
			{
				cc = DratavoConnectionManager.OpenConnection();
				// Exceptions are logged, not rethrown, so on failure the table keeps whatever rows
				// it already had; the finally block passes cc still null to CloseConnection when
				// OpenConnection itself threw.
				cc.GetRecordSet(sqlSelect, dataTable);
			}
			catch (Exception e) { AppMonitor.getInstance().logException(e); }
			finally { DratavoConnectionManager.CloseConnection(cc); }
		}
	}
}
