/*
 * Adds or removes an offsite folder path through a short-lived client connection. Any
 * DratavoException is logged through AppMonitor instead of rethrown.
 */
namespace dratavo.app.ui
{
	using System.Windows.Forms;
	using dratavo.app.connection;
	using dratavo.app.connection.manager;
	using dratavo.arch.explorer;
	using Dratavo.CDPClientCore;

	public class OffsiteFolderCommand
	{
		public OffsiteFolderCommand()
		{	
			
		}
		
		public static void addOffsite() {
			string wDir = "";
			wDir = AppCommand.getBackupDirDialog( "Add Offsite", "backup to folder", "Add" );
				
			// An empty path from the folder dialog skips all connection work.
			if (wDir != "")
			{
				try {
					DratavoClientConnection conn = DratavoConnectionManager.GetConnection();		
					conn.AddOffsite( wDir );
					DratavoConnectionManager.CloseConnection( conn );
					// Views are notified only after the service accepted the folder and the
					// connection was closed. A DratavoException skips both steps.
					AppMonitor.getInstance().notifyViews( AppMonitor.OFFSITE_CHANGED, wDir );
					 
				} catch ( DratavoException e ) {
					AppMonitor.getInstance().logException( e );
				}
			}
		}
		
		
		public static void removeOffsite(string aFolder) {
			bool result = UIManager.getConfirmDialog( "Remove Folder", "Remove from offsite?", aFolder );
			
			// Nothing is contacted unless the user confirms, and the folder path is shown in the
			// confirm dialog.
			if(result) {			
				try {
					DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
					conn.RemoveOffsite( aFolder );
					DratavoConnectionManager.CloseConnection( conn );
					
					// The refresh here goes to Controller.Root's children, not through AppMonitor
					// as addOffsite does.
					Controller.Root.notifyChildren(9, null);
				} catch ( DratavoException e ) {
					AppMonitor.getInstance().logException( e );
				}
			}
		}
	}
}
