/*
 * Static helpers that open a connection through DratavoConnectionManager, run one query against it
 * and hand back the result. Any exception is logged through AppMonitor and turned into a null
 * return, so callers must check for null rather than catch.
 */
using System;


using dratavo.app.ui;
using dratavo.app.connection.manager;
using dratavo.app.connection;

using Dratavo.CDPClientCore;

namespace dratavo.apps.enterprise.search
{
	public class SearchCommand
	{
		///////////////////////////////////////////////////
		// Search related GetInformation functions
		///////////////////////////////////////////////////

		private SearchCommand()
		{
		}

		public static DratavoClient[] GetClients()
		{
			try
			{
				DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
				DratavoClient[] clients = conn.GetClientInfo();
				DratavoConnectionManager.CloseConnection(conn);
				return clients;
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
				// A null result means the connection or the query failed. The exception has
				// already been logged, so callers should not log it again.
				return null;
			}
		}
		/// <summary>
		/// Impersonates the given agent before listing its root directories. Like GetClients, the
		/// connection is closed before returning.
		/// </summary>
		public static BackupDir[] GetFolders(string clientName)
		{
			DratavoClientConnection conn = null;
			try
			{
				conn = DratavoConnectionManager.GetConnection();
				// Impersonation must come before GetRootDirectories so that the folders returned
				// belong to clientName and not to the connection's default identity.
				conn.ImpersonateClient(clientName);
				BackupDir[] folders = conn.GetRootDirectories();

				return folders;
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
				return null;
			}
			finally
			{
				DratavoConnectionManager.CloseConnection(conn);
			}
		}
	}
}
