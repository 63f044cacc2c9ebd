/*
 * Static helpers that the explorer UI calls to manage folder backups over a server connection.
 * They add folders through a folder picker or a typed path, remove folders, deleted items and old
 * revisions, and fetch folder properties or file revisions. Most operations take a connection from
 * DratavoConnectionManager, make one server call and close it. Errors are logged through
 * AppMonitor rather than rethrown. Destructive actions first ask for confirmation with
 * UIManager.getConfirmDialog, and several hand the work to a RemoveFolderController shown inside a
 * DialogController. When validation fails in the add methods, they show a warning and call
 * themselves again to re-prompt.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;
using Dratavo.CDPClientCore;
using dratavo.arch.lang;
using dratavo.app.ui;
using dratavo.app.connection.manager;
using dratavo.app.connection;

namespace dratavo.arch.explorer
{
	/// <summary>
	/// Commands for managing folder backups.
	/// </summary>
	public class FolderBackupCommand
	{
		public FolderBackupCommand()
		{
		}

		/// <summary>
		/// Gets the machine name
		/// </summary>
        public static string getMachineName()
		{
            return System.Environment.MachineName;
		}

		/// <summary>
		/// Determines if machine is local
		/// </summary>
        public static bool isMachineLocal( string aMachineName )
		{
            // Exact, case-sensitive string comparison, so "HOST1" and "host1" are not treated as
            // the same machine.
            return FolderBackupCommand.getMachineName() == aMachineName;
		}
		
        /// <summary>
        /// Shows a FolderPropertyProgress window and lets the server drive it through the
        /// OnProgress delegate. The window is left open for the user to close, and the method
        /// returns null on every path.
        /// </summary>
        public static string getFolderProperties( String aFolder )
		{
			try
			{
                // get the connection	        
                DratavoClientConnection lClientConnection = DratavoConnectionManager.GetConnection();

                // create the progress window
                FolderPropertyProgress lProgressIndicator = new FolderPropertyProgress();
                lProgressIndicator.initialize( aFolder );
                lProgressIndicator.Show();
                // Pumps messages once so the new window paints before this thread blocks in the
                // server call.
                Application.DoEvents();

                // call the server to get folder properties
                UInt64 lFolderCount = 0;
                UInt64 lFileCount = 0;
                UInt64 lSize = 0;
                // Runs synchronously on the UI thread. The server reports running totals through
                // the delegate, and each report updates the window and pumps messages via
                // OnProgress.
                lClientConnection.GetFolderProperties( lClientConnection.GetClientName(),
                    aFolder, out lFolderCount, out lFileCount, out lSize, new GetFolderPropertiesProgress( lProgressIndicator.OnProgress ) ); 
                DratavoConnectionManager.CloseConnection( lClientConnection );
			}
			catch ( Exception x )
			{
				AppMonitor.getInstance().logException( x );
			}
			return null;
		}

		/// <summary>
		/// Add a new directory backup
		/// </summary>
		public static void addNewDirectory() 
		{
			CDPLang lLang = CDPLang.GetCDPLang();

            FolderBrowserDialog lFBD = new FolderBrowserDialog();
            // Reset restores the dialog defaults before the root, new-folder button and
            // description are set.
            lFBD.Reset();
            lFBD.RootFolder = System.Environment.SpecialFolder.Desktop;
            lFBD.ShowNewFolderButton = true;
            lFBD.Description = lLang.GetString( "T1586", "Select a folder for backup" );
            DialogResult lResult = lFBD.ShowDialog();
            // Cancel or closing the picker ends the method with nothing added.
            if ( lResult == DialogResult.OK )
            {
                string lDirectory = lFBD.SelectedPath;

                // Present a dialog warning the user that backing up the system folder
                // does not provide a backup of their system state
                if (String.Compare(lDirectory, System.Environment.SystemDirectory, true) == 0 && MessageBox.Show( lLang.GetString("T1587", "Please note that backing up the system folder does not provide a backup of system state.") + "\n\n" +
                    lLang.GetString("T1588", "Proceed?"), Application.CompanyName , MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.No )
                {
                    return;
                }

                // The checks run in order: fixed local path, then not a drive root, then access.
                // The first failure warns and reopens the picker by calling addNewDirectory
                // recursively. The return after it stops this call, so only a folder that passes
                // every check in some nested call is added.
                if ( !DirUtils.IsFixedPath( lDirectory ) )
                {
                    string lMsg = lLang.GetString
                        ( "T1589", "Removable media drives and network paths cannot be selected. Please choose a folder from a local hard drive." );

                    MessageBox.Show( lMsg, Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                    addNewDirectory();
                    return;
                }
                else if ( DirUtils.isRootDrive( lDirectory ) )
                {
                    string lMsg = lLang.GetString
                        ( "T1590", "Root drive letters cannot be selected. Please choose a folder within this drive." );

                    MessageBox.Show( lMsg, Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                    addNewDirectory();
                    return;
                }
                else if ( !AppMonitor.getInstance().isAdminClient() && !userHasFolderPermission( lDirectory ) )
                {
                    // Reached only for non-admin clients whose attempt to list the folder threw
                    // UnauthorizedAccessException.
                    string lMsg = String.Format( lLang.GetString( "T1688", "You do not have permission to access folder '{0}'." ), lDirectory );
                    MessageBox.Show( lMsg, Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                    addNewDirectory();
                    return;
                }

                try
                {
                    DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
                    // The picker's path is sent as returned; unlike addNewDirectoryString, its
                    // drive letter is not upper-cased first.
                    lConnection.AddFolderBackup( lDirectory );
                    DratavoConnectionManager.CloseConnection( lConnection );
                }
                catch ( Exception x )
                {
                    AppMonitor.getInstance().logException( x );
                }                
            }
		}


        // checks that the user may list the contents of the folder
        private static bool userHasFolderPermission( string folder )
        {
            // Starts true, so a folder that does not exist counts as permitted. Only
            // UnauthorizedAccessException turns the result false; any other exception propagates
            // to the caller.
            bool hasPermission = true;
            try
            {
                // The appended separator turns "D:\Data" into "D:\Data\". The listing itself is
                // thrown away, because the call only probes whether access is allowed.
                if ( Directory.Exists( folder ) )
                    Directory.GetDirectories( folder + Path.DirectorySeparatorChar );
            }
            catch ( UnauthorizedAccessException )
            {
                hasPermission = false;
            }
            return hasPermission;
        }
        

		/// <summary>
		/// Add a new directory backup
		/// </summary>
		public static void addNewDirectoryString()
		{
			CDPLang lLang = CDPLang.GetCDPLang();
			TextEntry lDialog  = new TextEntry();
            // The entry dialog opens with an empty default value.
            lDialog.initialize( 2000, lLang.GetString("T1591", "Add Folder Backup" ) , lLang.GetString("T1074", "Folder"), lLang.GetString("T1333", "Save"), "" );
			if (lDialog.ShowDialog() == DialogResult.OK )
			{
				// A null or empty entry ends the method silently without reopening the dialog.
				if ( lDialog.getValue() != null && lDialog.getValue() != "" )
				{
					string lFile = lDialog.getValue();

					// An illegal path or a drive root shows a warning and reopens the dialog
					// recursively. The else-if chain means this outer call adds nothing
					// afterwards, so only a nested call that passes both checks sends a path.
					if ( !DirUtils.isLegalPath( lFile ) )
					{
						string lMsg = lLang.GetString( "T1592", "Please enter a valid folder path." );
						MessageBox.Show(lMsg, Application.CompanyName , MessageBoxButtons.OK, MessageBoxIcon.Warning );
						addNewDirectoryString();
					}
					else if ( DirUtils.isRootDrive( lFile ) )
					{
						string lMsg = lLang.GetString( "T1593", "Root drive letters cannot be backed up. Please enter a valid path." );

						MessageBox.Show( lMsg,
							Application.CompanyName,
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning );
						addNewDirectoryString();
					}
					else
					{
						try
						{
                            DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();

							// Upper-cases the drive letter in place through the ref parameter
							// before the path is sent to the server.
							DirUtils.driveLetterToUpper( ref lFile );
                            lConnection.AddFolderBackup( lFile );
                            DratavoConnectionManager.CloseConnection( lConnection );
						}
						catch( Exception x )
						{
							AppMonitor.getInstance().logException( x );
						}
					}
				}
			}
		}


		/// <summary>
		/// Remove a directory backup
		/// </summary>
		/// <param name="aBackupDir">Folder backup to remove</param>
		public static void removeDirectory( BackupDir aBackupDir )
		{
			// A null folder returns at once without asking for confirmation.
			if ( aBackupDir != null )
			{
				CDPLang lLang = CDPLang.GetCDPLang();

				if ( UIManager.getConfirmDialog( lLang.GetString("T1571", "Remove CDP Folder"), 
					lLang.GetString("T1572", "Do you wish to remove this CDP folder?"), 
					aBackupDir.Path ) ) 
				{
                    // Opened once the user confirms, and always closed in the finally block below,
                    // even if the dialog throws.
                    DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
                    try
                    {
                        // For a non-editable folder, a confirmed request does nothing and sends no
                        // notification. For an editable one, the notification is sent after show()
                        // returns, whatever the dialog did.
                        if ( aBackupDir.IsEditable )
                        {
                            DialogController lDialog = new DialogController();
                            lDialog.hideAcceptButton();
                            lDialog.setTitle( lLang.GetString("T1594", "Remove Folder Backup") );
                            RemoveFolderController lRemoveFolderController = new RemoveFolderController();

                            lRemoveFolderController.setFolderInfo( aBackupDir.Path );
                            lDialog.addMain( lRemoveFolderController );

                            lDialog.show();

                            // Send a notification
                            AppMonitor.getInstance().sendNotify( AppMonitor.ROOT_DIR_REMOVED, "" );
                        }
                    }
					catch( Exception x )
					{
						AppMonitor.getInstance().logException( x );
					}
                    finally
                    {
                        DratavoConnectionManager.CloseConnection( lConnection );
                    }
				}
			}
		}

		/// <summary>
		/// Remove all deleted files from the backup
		/// </summary>
		public static void removeAllDeletedFiles()
		{
            CDPLang lLang = CDPLang.GetCDPLang();

            // The detail argument is empty because this action covers the whole backup rather than
            // one path.
            if ( UIManager.getConfirmDialog( lLang.GetString("T1522","Remove All Deleted Files") , 
                lLang.GetString("T1523","Remove deleted files from the CDP appliance?"), "" ) ) 
            {
			    try
			    {
                    DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();

                    DialogController mController = new DialogController();
                    mController.hideAcceptButton();
                    mController.setTitle(lLang.GetString("T1524", "Removing All Deleted Files"));

                    RemoveFolderController removeFolderController = new RemoveFolderController();
                    // Puts the controller in the mode that removes every deleted file. The removal
                    // runs through the controller while the dialog is shown, not through the
                    // connection opened above.
                    removeFolderController.setRemoveAllDeletedFiles();

                    mController.addMain( removeFolderController );
                    mController.show();

				    DratavoConnectionManager.CloseConnection( lConnection );
			    } 
			    catch( Exception x )
			    {
				    AppMonitor.getInstance().logException( x );
			    }
            }
		}

		/// <summary>
		/// Removes all deleted files from the directory
		/// </summary>
		/// <param name="aDirectory">Directory to remove</param>
		public static void removeDeletedFiles( string aDirectory )
		{
			CDPLang lLang = CDPLang.GetCDPLang();

			// A null directory skips both the confirmation and the removal.
			if ( aDirectory != null )
			{
				if ( UIManager.getConfirmDialog( lLang.GetString("T1525","Remove Deleted Files/Folders") , 
					lLang.GetString("T1526","Remove deleted items from this folder?"), 
					aDirectory ) ) 
				{
					try
					{
                        DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();

						DialogController mController = new DialogController();
						mController.hideAcceptButton();
						mController.setTitle(lLang.GetString("T1527", "Removing Deleted Items"));

						RemoveFolderController removeFolderController = new RemoveFolderController();
						// Same flow as removeAllDeletedFiles, but limited to deleted items under
						// aDirectory.
						removeFolderController.setRemoveDeletedItems( aDirectory );

						mController.addMain( removeFolderController );
						mController.show();

                        DratavoConnectionManager.CloseConnection( lConnection );
					} 
					catch( Exception x )
					{
						AppMonitor.getInstance().logException( x );
					}
				}
			}
		}

		/// <summary>
		/// Removes a specific deleted file
		/// </summary>
		/// <param name="aFilePath">Deleted file path</param>
		public static void removeDeletedFile( string aFilePath )
		{
			if ( aFilePath != null )
			{
				CDPLang lLang = CDPLang.GetCDPLang();

				if ( UIManager.getConfirmDialog( lLang.GetString("T1528","Remove Deleted File") , 
					lLang.GetString("T1529","Do you wish to remove the deleted file from the CDP appliance?"), 
					aFilePath ) ) 
				{
					try
					{
                        DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
                        DratavoErrorCode lRetVal = lConnection.RemoveDeletedFile( aFilePath );
                        DratavoConnectionManager.CloseConnection( lConnection );
						// Called after the connection is closed; passes the server's error code
						// and the path to UIManager.DisplayErrorMessage.
						UIManager.DisplayErrorMessage( null, lRetVal, aFilePath );
					} 
					catch( Exception x )
					{
						AppMonitor.getInstance().logException( x );
					}
				}
			}
		}


		/// <summary>
		/// Removes old versions of backup files
		/// </summary>
		public static void trimAllRevisions()
		{
			CDPLang lLang = CDPLang.GetCDPLang();

			if ( UIManager.getConfirmDialog( lLang.GetString("T1068","Remove Old Versions") , 
				lLang.GetString("T1520","Remove old versions from the CDP appliance?"), "" ) ) 
			{
				try
				{
                    DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
                    // Trims old revisions across all backups in a single server call, and the
                    // returned code is shown after the connection closes.
                    DratavoErrorCode lRetVal = lConnection.TrimAllRevisions();
                    DratavoConnectionManager.CloseConnection( lConnection );
					UIManager.DisplayErrorMessage( null, lRetVal );
				} 
				catch( Exception x )
				{
					AppMonitor.getInstance().logException( x );
				}
			}
		}

        /// <summary>
        /// Get revisions of a file
        /// </summary> 
        /// <param name="aFilePath">File Path</param>
        /// <returns>Array of revisions</returns>
        public static BackupRevision[] getRevisions( string aClientName, string aFilePath )
        {
            BackupRevision[] lRevisions = null;
            try
            {
                DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
                
                // Impersonation must come before GetRevisions so the query runs for aClientName.
                // If any step throws, the method returns null.
                lConnection.ImpersonateClient( aClientName );
                lRevisions = lConnection.GetRevisions(aFilePath);

                DratavoConnectionManager.CloseConnection( lConnection );
            }
            catch ( Exception x )
            {
                AppMonitor.getInstance().logException( x );
            }

            return lRevisions;
        }

		/// <summary>
		/// Removes old versions of backup files
		/// </summary>
		/// <param name="aDirectory">Directory to remove versions from</param>
		public static void trimDirectoryRevisions( string aDirectory )
		{
			CDPLang lLang = CDPLang.GetCDPLang();

			if ( aDirectory != null )
			{
				if ( UIManager.getConfirmDialog( lLang.GetString("T1068","Remove Old Versions") , 
					lLang.GetString("T1521","Remove old versions from this folder?"), 
					aDirectory ) ) 
				{
					try
					{
                        DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
						// The returned code is shown with the directory path once the connection
						// is closed.
						DratavoErrorCode lRetVal = lConnection.TrimDirectoryRevisions( aDirectory );
                        DratavoConnectionManager.CloseConnection( lConnection );
						UIManager.DisplayErrorMessage( null, lRetVal, aDirectory );
					}
					catch( Exception x )
					{
						AppMonitor.getInstance().logException( x );
					}
				}
			}
		}

		/// <summary>
		/// Removes old versions of a single file
		/// </summary>
		/// <param name="aClientName">Client Name</param>
		/// <param name="aFilePath">File Path</param>
		public static bool trimFileRevisions( string aClientName, string aFilePath )
        {
            // Delegates with silentMode false, so the user is asked before anything is trimmed.
            return trimFileRevisions(aClientName, aFilePath, false);
        }

        public static bool trimFileRevisions( string aClientName, string aFilePath, bool silentMode)
		{
			bool lSuccess = false;
			CDPLang lLang = CDPLang.GetCDPLang();

			if ( aFilePath != null )
			{
                // Silent mode skips the dialog and counts as confirmed. The returned flag reflects
                // only that confirmation: it stays true even when the server reports an error or
                // an exception is logged, and a null path returns false.
                if (silentMode)
                {
                    lSuccess = true;
                }
                else
                {
                    lSuccess = UIManager.getConfirmDialog(lLang.GetString("T1068", "Remove Old Versions"),
                        lLang.GetString("T1635", "Remove old versions for this file?"),
                        "");
                }
				if ( lSuccess ) 
				{
					try
					{
                        DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
						lConnection.ImpersonateClient( aClientName );
						// The server's result is shown through DisplayErrorMessage even in silent
						// mode. This happens while the connection is still open and impersonating
						// aClientName.
						UIManager.DisplayErrorMessage( null, lConnection.TrimFileRevisions( aFilePath ), aFilePath );
                        DratavoConnectionManager.CloseConnection( lConnection );
					}
					catch( Exception x )
					{
						AppMonitor.getInstance().logException( x );
					}
				}
			}
			return lSuccess;
		}
    }
}
