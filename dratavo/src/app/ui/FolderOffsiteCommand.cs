/*
 * Lets the user view and change a folder's offsite flag in a dialog. It reads the current flag
 * over a fresh connection and seeds a FolderOffsiteController with it. After an accepted dialog it
 * calls AddOffsite or RemoveOffsite to match the checkbox, then closes the connection and
 * broadcasts OFFSITE_CHANGED.
 */
using System;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.arch.lang;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	public class FolderOffsiteCommand
	{
		//######################################################################
		public FolderOffsiteCommand()
		{
		}

		//######################################################################
		static public void setOffsiteStatus( String aFolder )
		{			
			FolderOffsiteController aController = new FolderOffsiteController();
			try
			{
				DratavoClientConnection aConnection = DratavoConnectionManager.GetConnection();
				CDPLang aLang = CDPLang.GetCDPLang();

				bool isOffsite = aConnection.IsFolderOffsite(aFolder);
				aController.setOffsiteStatus(isOffsite, aLang.GetString("T1492", "Folder Offsite Status"));
				
				DialogController dialog = UIManager.getDialog(aLang.GetString("T1490", "Offsite Status"),				
				"for " + aFolder , "", aController);			

				dialog.setAccept(aLang.GetString("T1491", "Set Status"));
				if ( dialog.show() )
				{
					// One of these calls runs on every accept, even if the box was left unchanged,
					// which re-applies the current state.
					if ( aController.getOffsiteStatus() )
						aConnection.AddOffsite(aFolder);
					else
						aConnection.RemoveOffsite(aFolder);
				}
				// The connection is closed and views are notified whether or not the dialog was
				// accepted, but both steps are skipped when a DratavoException is thrown.
				DratavoConnectionManager.CloseConnection(aConnection);
				AppMonitor.getInstance().notifyViews(AppMonitor.OFFSITE_CHANGED, "");
			}
			catch (DratavoException e)
			{
				// Only DratavoException is caught; any other exception leaves this method.
				AppMonitor.getInstance().logException(e);
			}
		}
	}
}
