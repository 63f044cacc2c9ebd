/*
 * Marks client applications as offsite or not offsite through a connection from
 * DratavoConnectionManager, then tells views through AppMonitor with APPS_OFFSITE_CHANGED. Both
 * directions send the item through AddClientApplication, and only the IsOffsite flag differs. A
 * DratavoException is logged instead of rethrown.
 */
namespace dratavo.app.ui
{
	using System.Collections;
	using System.Windows.Forms;
	using dratavo.app.connection;
	using dratavo.app.connection.manager;
	using dratavo.arch.explorer;
	using Dratavo.CDPClientCore;

	public class OffsiteCommand
	{
		public static ArrayList offsiteApps = new ArrayList();
		
		public OffsiteCommand()
		{	
			
		}
		
		public static void addOffsite() {
			// The connection is opened before the dialog is shown and stays open while the user
			// chooses.
			AppOffsiteBackupDialog wDialog = new AppOffsiteBackupDialog();
			try {
				DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
				wDialog.initialize( conn.GetClientApplications() );
				// Fill the list of applications on this machine.
				if(wDialog.ShowDialog() == DialogResult.OK) {					
					ApplicationBackupItem wItem = wDialog.getApplication();
					// The chosen item is one of the objects GetClientApplications returned, and it
					// is changed in place before being sent back.
					wItem.IsOffsite = true;
					conn.AddClientApplication(wItem);
					AppMonitor.getInstance().notifyViews(AppMonitor.APPS_OFFSITE_CHANGED, wItem);
				}
				// Reached on both the OK and Cancel paths, but skipped if a DratavoException is
				// thrown above.
				DratavoConnectionManager.CloseConnection( conn );
			} catch(DratavoException e) {
				AppMonitor.getInstance().logException(e);
			}
		}
		
		
		public static void removeOffsite(ApplicationBackupItem anApplicationBackupItem) {
			bool result = UIManager.getConfirmDialog( "Remove Application Offsite", "Remove this application from offsite?", null );
			
			if(result) {
			
				try {
					DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
				
					// With a null item the connection is still opened and closed, but nothing is
					// sent and views are not notified.
					if(anApplicationBackupItem != null) {
					
						anApplicationBackupItem.IsOffsite = false;
					
						conn.AddClientApplication( anApplicationBackupItem );
						AppMonitor.getInstance().notifyViews( AppMonitor.APPS_OFFSITE_CHANGED, null );
					}
					DratavoConnectionManager.CloseConnection( conn );
				} catch ( DratavoException e ) {
					AppMonitor.getInstance().logException( e );
				}
			}
		}
	}
}
