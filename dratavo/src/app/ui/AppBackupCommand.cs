/*
 * Provides the static UI actions for backing up and restoring applications, each started from the
 * UI. Most actions show a WinForms dialog and, once it is accepted, write the changed
 * ApplicationBackupItem back through a connection taken from DratavoConnectionManager and handed
 * back with CloseConnection. Views then learn of the change through AppMonitor.notifyViews.
 * Restores fetch the backup sets of one object, let the user pick one and a destination, and pass
 * the work to AppRestoreFactory or RestoreDirController. Removals ask for confirmation, delete the
 * server folders under ServerBackupPathRoot as the given client, and save the pruned instance or
 * object lists. getAgentSettings supplies the per-application words that every prompt uses.
 */
using System;
using System.Collections;
using System.IO;


using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.arch;
using dratavo.arch.lang;
using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;
using dratavo.app;


namespace dratavo.app.ui

	
{
    /// <summary>
    /// Helper wrapper to call
    /// </summary>
    public class AppBackupCommand
    {
        public AppBackupCommand() {
        }

        /// <summary>
        /// Shows the SetTempFolder dialog modally; anything the dialog chooses is handled inside
        /// it, and nothing is returned here.
        /// </summary>
        public static void setTempFolder() {
            SetTempFolder e = new SetTempFolder();
            e.ShowDialog();
        }

        //
        // This might be better as part of the framework
        // For now, it's an high-level operation invoked
        // from the UI
        //
        public static void restoreBackupObject(String _agentName, ApplicationBackupItem aAppItem) {
            // Works on the first instance the application reports and the first backup object of
            // that instance. An empty array at either step throws here, before any connection is
            // opened, and that exception reaches the caller because this overload has no handler.
            IBackupServerApplication e = (IBackupServerApplication) aAppItem.BackupApplication;
            ServerInstance eInstance = e.GetInstances((Dratavo.CDPClientCore.DratavoConnection) null, false)[0];
            //
            // Gets current available backup items (byte[] ServerState)
            //
            ObjectName[] eObjNames = e.GetBackupObjectNames(eInstance.ObName, new AuthenticationInfo(AuthenticationType.AuthenticationNotRequired, "", "", null), null, false);

            // Hands over to the full overload, which does the connecting, the dialogs and the
            // restore itself.
            restoreBackupObject(_agentName, aAppItem, eInstance.ObName, eObjNames[0]);
        }

	    /// <summary>
	    /// Restores one backup object of one instance. Control flows through the connection, the
	    /// dialog to pick a backup set and a folder dialog, then ends in
	    /// AppRestoreFactory.restoreItem or restoreFileBackup. Every exception is logged through
	    /// AppMonitor and is not shown to the user. The connection is always returned in the
	    /// finally block.
	    /// </summary>
	    public static void restoreBackupObject(String _agentName, ApplicationBackupItem aAppBackupItem, ObjectName aInstanceName, ObjectName aObjectName) {
            // Stays null unless impersonation happened; the finally block uses this to decide
            // whether to switch the connection back.
            String prevAgentName = null;
            DratavoClientConnection conn = null;
            IBackupServerApplication iBackup = (IBackupServerApplication) aAppBackupItem.BackupApplication;
            try {

			    //
			    // May need to connect to agent in order to get backup info.
                // Use _agentName if _agentName is defined
                //
                conn = DratavoConnectionManager.GetConnection();
                // The name comparison ignores case, so "AGENT1" and "agent1" count as the same
                // client and no impersonation takes place. A null or empty _agentName also leaves
                // the connection running as its current client.
                if (_agentName != null && _agentName.Length > 0 && String.Compare(_agentName, conn.GetClientName(), true) != 0) {
				    //
				    // For different agent we connect and use the UI differently.
				    //
					prevAgentName = conn.GetClientName();
                    conn.ImpersonateClient(_agentName);
                }

                // This fetch runs after the impersonation, so the backup sets listed are the ones
                // seen as that agent.
                ServerObjectBackupInfo[]  aBackupItemInfo = conn.GetBackupObjectBackup(iBackup, aInstanceName, aObjectName);
                RestoreObjectDialog restoreUI = new RestoreObjectDialog();
                // The fourth argument is true only when the connection's client name, checked
                // after any impersonation, matches the local client name, ignoring case. The fifth
                // argument allows a restore outside the application unless the application demands
                // internal restore only.
                restoreUI.init(aBackupItemInfo, aObjectName.Id, getAgentSettings(aAppBackupItem).mObjectName, String.Compare(conn.GetClientName(), conn.GetLocalClientName(), true) == 0, !iBackup.IsInternalRestoreOnly);
                // Cancelling this dialog skips the restore entirely, but the finally block still
                // runs.
                System.Windows.Forms.DialogResult result = restoreUI.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK) {
                    ServerObjectBackupInfo aSelServerBackupItemInfo = restoreUI.getInfo();
                    // the aBackupItemInfo will be relative to the BackupRootPath used for backup 
                    BackupObjectRestoreSetInfo aBackupRestoreInfo = BackupObjectRestoreSetInfo.GetRestoreBackupset( aBackupItemInfo, aSelServerBackupItemInfo);
                    // Disk restore writes the data to a folder of the user's choice. The other
                    // branch restores into the application, and there the chosen folder only
                    // serves as a temporary location.
                    if (restoreUI.isDiskRestore()) {
                        //
                        // aSelServerBackupItemInfo probably will not be used since the destPath
                        // will be treated like a normal file path
                        //
                        System.Windows.Forms.FolderBrowserDialog pickLocationDialog;
                        pickLocationDialog = new System.Windows.Forms.FolderBrowserDialog();
                        pickLocationDialog.RootFolder = System.Environment.SpecialFolder.Desktop;
                        pickLocationDialog.ShowNewFolderButton = true;
                        pickLocationDialog.Description = "Select location to save object info.";
                        result = pickLocationDialog.ShowDialog();
                        if (result == System.Windows.Forms.DialogResult.OK) {
                            String aDestPath = pickLocationDialog.SelectedPath;
                            // A read-only destination stops the restore here with a message, and
                            // nothing is written.
                            if (!dratavo.arch.DirUtils.IsReadonlyDrive(aDestPath)) {
								if (iBackup.UsesCDPArchive) {
									// For CDP-archive applications the chosen folder is passed as
									// both path arguments, and the last argument is true. The
									// branch below passes false.
									AppRestoreFactory.restoreItem(aAppBackupItem, new AuthenticationInfo(AuthenticationType.AuthenticationNotRequired, "", "", null), aBackupRestoreInfo, aDestPath, aDestPath, true);
								} else {
                                    // Applications that do not use the CDP archive have their
                                    // files copied by restoreFileBackup instead of
                                    // AppRestoreFactory.
                                    restoreFileBackup(aBackupRestoreInfo, aDestPath);
								}
                            } else {
                                System.Windows.Forms.MessageBox.Show("Cannot restore to read-only media. Restore failed.");
                            }
                        }
                    } else {
                        System.Windows.Forms.FolderBrowserDialog pickLocationDialog;
                        pickLocationDialog = new System.Windows.Forms.FolderBrowserDialog();
                        pickLocationDialog.RootFolder = System.Environment.SpecialFolder.Desktop;
                        pickLocationDialog.ShowNewFolderButton = true;
                        pickLocationDialog.Description = "Select a temporary location to save your restore data.";
                        result = pickLocationDialog.ShowDialog();
                        if (result == System.Windows.Forms.DialogResult.OK) {
                            //
                            // Need knowledge of where the backup data is because the file paths have been relativized.
                            //
							String destPath = pickLocationDialog.SelectedPath;
							AuthenticationInfo aAuthInfo = new AuthenticationInfo(AuthenticationType.AuthenticationNotRequired, "", "", null);
							// The application reports the default restore path. The disk-space
							// check and the restore both use it as the root against which the
							// relativized backup paths are resolved.
							String backupRootPath = iBackup.GetDefaultRestorePath(aInstanceName, aAuthInfo, aObjectName);
							// A refusal of the application, or too little disk space, only shows a
							// message; nothing is downloaded or restored.
							if (!iBackup.IsRestoreAllowed(aInstanceName, aAuthInfo, aObjectName)) {
								System.Windows.Forms.MessageBox.Show("The application is not available for a restore. Restore failed.");
							} else if (!aBackupRestoreInfo.VerifyDiskSpaceRequirement(destPath, backupRootPath)) {
								System.Windows.Forms.MessageBox.Show("Not enough disk space to restore. Restore failed.");
							} else {
								AppRestoreFactory.restoreItem(aAppBackupItem, aAuthInfo, aBackupRestoreInfo, destPath, backupRootPath, false);
							}
                        }
                    }
                }
            } catch (Exception e) {
                AppMonitor.getInstance().logException(e);
            } finally {
                if (conn != null) {
                    // Impersonation is undone before the connection goes back to the manager, so
                    // the connection is no longer acting as the agent once this method ends.
                    if (prevAgentName != null) {
                        conn.ImpersonateClient(prevAgentName);
                    }
                    DratavoConnectionManager.CloseConnection(conn);
                }
            }
        }

        /// <summary>
        /// Runs a file-level restore of the restore set into aDestPath. The DialogController has
        /// its accept button hidden and hosts a RestoreDirController, which receives the set and
        /// the path before the dialog opens.
        /// </summary>
        public static void restoreFileBackup(BackupObjectRestoreSetInfo aBackupRestoreInfo, String aDestPath) {
            DialogController restoreUI = new DialogController();
            restoreUI.hideAcceptButton();
            restoreUI.setTitle("Restore Backup Object");
            RestoreDirController restoreController = new RestoreDirController();
            restoreController.setBackupObjInfo(aBackupRestoreInfo, aDestPath);
            restoreUI.addMain(restoreController);
            restoreUI.show();
            // The error message is read once the dialog returns, and it is shown in a message box
            // only when it is not empty.
            String errorMsg = restoreController.getErrorMessage();
            if (errorMsg.Length > 0) {
                System.Windows.Forms.MessageBox.Show(errorMsg);
            }
        }

        /// <summary>
        /// The AuthDialog is initialised with the item and instance. Only an OK result saves the
        /// item and tells the views about it, through updateAppSettings; a cancel saves nothing.
        /// </summary>
        public static void configAuth(ApplicationBackupItem aAppBackupItem, BackupInstance aBackupInstance) {
			//
			// The authenitaction for an instance in application will be
			// set by calling the IBackupServerApplication interface.
			//
            AuthDialog authUI = new AuthDialog();
            authUI.init(aAppBackupItem, aBackupInstance);
            System.Windows.Forms.DialogResult result = authUI.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK) {
                updateAppSettings(aAppBackupItem);
            }
        }

        /// <summary>
        /// Works like configAuth, but with a ScheduleDialog, which also receives the backup object.
        /// An OK result saves the whole application item through updateAppSettings.
        /// </summary>
        public static void configSchedule(ApplicationBackupItem aAppBackupItem, BackupInstance aBackupInstance, BackupObject aBackupObject) {
            ScheduleDialog schedUI = new ScheduleDialog();
            schedUI.init(aAppBackupItem, aBackupInstance, aBackupObject);
            System.Windows.Forms.DialogResult result = schedUI.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK) {
                updateAppSettings(aAppBackupItem);
            }
        }

        /// <summary>
        /// Returns true only when the instance was online and the user accepted the object dialog.
        /// On OK, the item the dialog returns is the one saved, not aAppBackupItem.
        /// </summary>
        public static bool addObjects(ApplicationBackupItem aAppBackupItem, BackupInstance aBackupInstance) {
            bool changed = false;
            IBackupServerApplication iBackup = (IBackupServerApplication) aAppBackupItem.BackupApplication;
            // The online check uses the instance's own authentication, so an instance that cannot
            // be reached never opens the object dialog.
            if (iBackup.IsOnline(aBackupInstance.ObName, aBackupInstance.Authentication)) {
                ObjectDialog objectUI = new ObjectDialog();
                objectUI.initalize(aAppBackupItem, aBackupInstance);
                System.Windows.Forms.DialogResult result = objectUI.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK) {
                    updateAppSettings(objectUI.getApplication());
                    changed = true;
                }
            } else {
                AgentSetting aCurrAgentSetting = getAgentSettings(aAppBackupItem);
                // With the default strings and an MSSQL item, the message reads "Unable to add
                // Database. The current SQL Server Instance is unavailable."
                System.Windows.Forms.MessageBox.Show(String.Format(CDPLang.GetCDPLang().GetString("T1641", "Unable to add {0}. The current {1} is unavailable."), aCurrAgentSetting.mObjectName, aCurrAgentSetting.mInstanceName));
            }
            return changed;
        }

        public static bool removeObject(String clientName, ApplicationBackupItem aAppBackupItem, BackupInstance aBackupInstance, BackupObject aBackupObject) {
            CDPLang bundle = CDPLang.GetCDPLang();
			AgentSetting agentSettings = getAgentSettings(aAppBackupItem);
            // The confirmation names the object kind in its title and question, and shows the
            // object's Id as its detail. The return value is whether the user confirmed.
            bool remove = UIManager.getConfirmDialog(String.Format(bundle.GetString("T1638", "Remove {0}"), agentSettings.mObjectName), String.Format(bundle.GetString("T1639", "Do you wish to remove this {0}?"), agentSettings.mObjectName), aBackupObject.ObName.Id);
            if (remove) {
                ArrayList objectList = new ArrayList();
                BackupObject[] currObjects = aBackupInstance.Objects;
                // Objects are matched by Id, but their folders are deleted by Name. Every entry
                // whose Id matches loses its folder and is dropped; all other entries are kept in
                // their order.
                for (int i = 0; i < currObjects.Length; i++) {
                    if (currObjects[i].ObName.Id == aBackupObject.ObName.Id) {
                        removeFolder(clientName, aAppBackupItem.Id, aBackupInstance.ObName.Name, aBackupObject.ObName.Name);
                    } else {
                        objectList.Add(currObjects[i]);
                    }
                }
                // The pruned array replaces the instance's objects before updateAppSettings saves
                // the whole application item.
                aBackupInstance.Objects = (BackupObject[]) objectList.ToArray(typeof (BackupObject));
                updateAppSettings(aAppBackupItem);
            }
            return remove;
        }

        /// <summary>
        /// Deletes only the server folder of the named object. No settings are changed, and no
        /// views are notified.
        /// </summary>
        public static bool removeObject(String clientName, ApplicationBackupItem appBackupItem, String instanceName, String objectName) {
            CDPLang bundle = CDPLang.GetCDPLang();
            String objDescription = getAgentSettings(appBackupItem).mObjectName;
            bool remove = UIManager.getConfirmDialog(String.Format(bundle.GetString("T1638", "Remove {0}"), objDescription), String.Format(bundle.GetString("T1639", "Do you wish to remove this {0}?"), objDescription), objectName);
            if (remove) {
                removeFolder(clientName, appBackupItem.Id, instanceName, objectName);
            }
            return remove;
        }

        public static bool removeInstance(String clientName, ApplicationBackupItem aAppBackupItem, BackupInstance aBackupInstance) {
            CDPLang bundle = CDPLang.GetCDPLang();
			AgentSetting agentSettings = getAgentSettings(aAppBackupItem);
			bool remove = UIManager.getConfirmDialog(String.Format(bundle.GetString("T1638", "Remove {0}"), agentSettings.mInstanceName), String.Format(bundle.GetString("T1639", "Do you wish to remove this {0}?"), agentSettings.mInstanceName), aBackupInstance.ObName.Id);
            if (remove) {
                ArrayList instanceList = new ArrayList();
                // ApplicationData is cast to ServerBackup here; the instance list being edited
                // belongs to it.
                ServerBackup appServerBackup = (ServerBackup) aAppBackupItem.ApplicationData;
                BackupInstance[] currInstances = appServerBackup.Instances;
                // Works like the object loop in removeObject: a match by Id deletes the instance
                // folder, located by Name, and drops the instance, while the others are kept.
                for (int i = 0; i < currInstances.Length; i++) {
                    if (currInstances[i].ObName.Id == aBackupInstance.ObName.Id) {
						removeFolder(clientName, aAppBackupItem.Id, aBackupInstance.ObName.Name);
                    } else {
                        instanceList.Add(currInstances[i]);
                    }
                }
                appServerBackup.Instances = (BackupInstance[]) instanceList.ToArray(typeof (BackupInstance));
                updateAppSettings(aAppBackupItem);
                // Removing an instance sends SERVER_INSTANCE_REMOVED after the usual settings
                // refresh, which sends APPLICATIONS_CHANGED.
                AppMonitor.getInstance().notifyViews(AppMonitor.SERVER_INSTANCE_REMOVED, aAppBackupItem);
            }
            return remove;
        }

        /// <summary>
        /// Uses fixed English prompts, with no bundle lookup. When confirmed, it deletes only the
        /// instance folder; no settings change and no view is notified.
        /// </summary>
        public static bool removeInstance(String clientName, ApplicationBackupItem appBackupItem, String instanceName) {
            DialogController restoreUI = new DialogController();
            restoreUI.hideAcceptButton();
            String instanceDescription = getAgentSettings(appBackupItem).mInstanceName;
            restoreUI.setTitle("Removing " + instanceDescription);
            bool remove = UIManager.getConfirmDialog("Remove " + instanceDescription, "Do you wish to remove this " + instanceDescription + "?", instanceName);
            if (remove) {
                removeFolder(clientName, appBackupItem.Id, instanceName);
            }
            return remove;
        }

        /// <summary>
        /// Builds root + appId + sep + instance + sep + object + sep. For example, with appId "A",
        /// instance "SQL1" and object "db1" on Windows, this appends "A\SQL1\db1\" to
        /// ServerBackupPathRoot.
        /// </summary>
        private static void removeFolder(String clientName, String appId, String instanceName, String objectName) {
            String path = ApplicationBackupItem.ServerBackupPathRoot + appId + System.IO.Path.DirectorySeparatorChar + instanceName + System.IO.Path.DirectorySeparatorChar + objectName + System.IO.Path.DirectorySeparatorChar;
            removeFolder(clientName, path);
        }

        /// <summary>
        /// Same as above, but without the object part. The path ends at the instance folder, with a
        /// trailing separator, and the delete covers everything beneath it.
        /// </summary>
        private static void removeFolder(String clientName, String appId, String instanceName) {
            String path = ApplicationBackupItem.ServerBackupPathRoot + appId + System.IO.Path.DirectorySeparatorChar + instanceName + System.IO.Path.DirectorySeparatorChar;
            removeFolder(clientName, path);
        }

        private static void removeFolder(String clientName, String path) {
            DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
            // The delete runs as the given client, and the second argument requests a recursive
            // delete. The impersonation stays, as removeObject and removeInstance then save the
            // settings through the shared connection; a connection opened afresh is closed.
            conn.ImpersonateClient(clientName);
            conn.DeletedFolder(path, true, null);
            DratavoConnectionManager.CloseConnection(conn);
        }

        /// <summary>
        /// Saves the item with AddClientApplication. A failure to save is only logged.
        /// APPLICATIONS_CHANGED is sent in both cases, so views refresh even when the save did not
        /// succeed.
        /// </summary>
        private static void updateAppSettings(ApplicationBackupItem aAppBackupItem) {
            try {
                DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
                conn.AddClientApplication(aAppBackupItem);
                DratavoConnectionManager.CloseConnection(conn);
            } catch (Exception e) {
                AppMonitor.getInstance().logException(e);
            }
            AppMonitor.getInstance().notifyViews(AppMonitor.APPLICATIONS_CHANGED, aAppBackupItem);
        }

        //
        // This begins the complex process of configuration of backing up; an app
        // backup might have multiple database instances, which can have multiple databases
        // which can have multiple parameters each.
        //
        // The idea is to create some kind of Jini-ish or structure-editor-oriented framework
        // that can handle this extensibly.  Unfortunately there's no time; we're just going to
        // hand-code everything to the extent necessary,
        // so it'll be encapsulated by layers of methods and Ausfuhrungens.
        //
        public static void addServerBackup(ApplicationBackupItem aAppBackupItem) {
            // Only three Ids are handled. MSSQL and MSExchange go through the instance dialog.
            // MSADS is saved as it stands, with no dialog. Any other Id does nothing at all.
            if (aAppBackupItem.Id == ApplicationBackupItem.MSSQL) {
                // We want to add a DB instance to the backup configuration
                addServerInstanceBackup(aAppBackupItem, getAgentSettings(aAppBackupItem));
            }  else if (aAppBackupItem.Id == ApplicationBackupItem.MSADS) {
				updateAppSettings(aAppBackupItem);
            } else if (aAppBackupItem.Id == ApplicationBackupItem.MSExchange) {
                addServerInstanceBackup(aAppBackupItem, getAgentSettings(aAppBackupItem));
			}
        }
        
        //
        // Gets the dialogs that the will be used for this application.
        //
        public static AgentSetting getAgentSettings(ApplicationBackupItem aAppItem) {
            // For an Id other than the three handled here, both name fields keep whatever a new
            // AgentSetting holds. The prompts that format these names then use those values.
            AgentSetting aAgentSetting = new AgentSetting();
            CDPLang bundle = CDPLang.GetCDPLang();
            if( aAppItem.Id == ApplicationBackupItem.MSSQL ) {
                aAgentSetting.mInstanceName = bundle.GetString("T1559", "SQL Server Instance");
                aAgentSetting.mObjectName = bundle.GetString("T1186", "Database");
            } else if ( aAppItem.Id == ApplicationBackupItem.MSADS ) {
                aAgentSetting.mInstanceName = bundle.GetString("T1560", "Active Directory");
                aAgentSetting.mObjectName = bundle.GetString("T1560", "Active Directory");
            } else if( aAppItem.Id == ApplicationBackupItem.MSExchange) {
                aAgentSetting.mInstanceName = bundle.GetString("T1173", "Machine");
                aAgentSetting.mObjectName = bundle.GetString("T1561", "Storage Group");
            }
            return aAgentSetting;
        }

        /// <summary>
        /// Adds an instance to a server application and saves the result. Views are notified only
        /// when the result is OK.
        /// </summary>
        public static void addServerInstanceBackup(ApplicationBackupItem aAppBackupItem, AgentSetting theAgentSettings) {
            IBackupServerApplication iBackup = (IBackupServerApplication) aAppBackupItem.BackupApplication;
            ServerInstanceDialog serverInstanceDialog = new ServerInstanceDialog();
            serverInstanceDialog.initalize(aAppBackupItem, theAgentSettings);
            // The dialog is shown only when the application supports multiple instances. Otherwise
            // the result is taken as OK, and the item that initalize prepared is saved without
            // user input.
            System.Windows.Forms.DialogResult result = iBackup.SupportsMultipleInstances ? serverInstanceDialog.ShowDialog() : System.Windows.Forms.DialogResult.OK;
            if (result == System.Windows.Forms.DialogResult.OK) {
                try {
					// Get updated ApplicationBackupItem that has been created in the
					// ServerInstanceDialog and update it on the server
                    DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
                    // The item saved here comes from the dialog, while the notification below
                    // carries the original aAppBackupItem.
                    conn.AddClientApplication(serverInstanceDialog.getApplication());
                    DratavoConnectionManager.CloseConnection(conn);
                } catch (Exception e) {
                    AppMonitor.getInstance().logException(e);
                }
                // Call to refresh agent settings.
                AppMonitor.getInstance().notifyViews(AppMonitor.APPLICATIONS_CHANGED, aAppBackupItem);
            }
        }

        //
        // This is the handler for the UI event to add an app backup object. It first
        // shows an "Add App Backup" dialog with three possibilities:
        //     Native app, Floating app, and Common folder
        // then based on the AppType it does more appropriate stuff.
        //
        public static void addAppBackup() {
            AppBackupDialog appBackupSelectDialog = new AppBackupDialog();
            // This dialog is initialised with (false, true); getAppBackup uses (true, false).
            appBackupSelectDialog.init(false,true);
            if (appBackupSelectDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                ApplicationBackupItem aAppBackupItem = appBackupSelectDialog.getApplication();
                try {
                    DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
                    // Server applications go through addServerBackup, which opens and closes its
                    // own connection and can send its own APPLICATIONS_CHANGED, so the connection
                    // taken above is not used in that branch. Other applications are saved
                    // directly.
                    if (aAppBackupItem.BackupApplication as IBackupServerApplication != null ) {
                        addServerBackup(aAppBackupItem);
                    } else {
                        conn.AddClientApplication(aAppBackupItem);
                    }
                    DratavoConnectionManager.CloseConnection(conn);
                    
                } catch (Exception e) {
                    AppMonitor.getInstance().logException(e);
                }
                // Call to refresh agent settings.
                AppMonitor.getInstance().notifyViews(AppMonitor.APPLICATIONS_CHANGED, aAppBackupItem);
            }
        }

        public static void addCommonFolder() {
            CommonFolderBackupDialog commonFolderBackup = new CommonFolderBackupDialog();
            try {
                DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
                // The dialog is filled with the data folders that no application defines for the
                // connection's current client.
                commonFolderBackup.init(conn.GetAllApplicationUndefinedDataFolders(conn.GetClientName()));
                if (commonFolderBackup.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    conn.AddFolderBackup(commonFolderBackup.getCommonFolder());
                    // The offsite entry is added only after the folder backup itself, and only
                    // when the user ticked the offsite setting.
                    if (commonFolderBackup.getOffsiteSetting()) {
                        conn.AddOffsite(commonFolderBackup.getCommonFolder());
                    }
                    DratavoConnectionManager.CloseConnection(conn);
                    // ROOT_DIR_CHANGE is sent with no item, and only after an accepted dialog has
                    // been saved.
                    AppMonitor.getInstance().notifyViews(AppMonitor.ROOT_DIR_CHANGE, null);
                }
            } catch (Exception e) {
                AppMonitor.getInstance().logException(e);
            }
        }

        /// <summary>
        /// Lets the user pick an application without saving it. Returns null when the dialog is
        /// cancelled.
        /// </summary>
        public static ApplicationBackupItem getAppBackup() {
            AppBackupDialog appBackupSelectDialog = new AppBackupDialog();
            appBackupSelectDialog.init(true,false);
            if (appBackupSelectDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                return appBackupSelectDialog.getApplication();
            } else {
                return null;
            }
        }

        /// <summary>
        /// Returns null on a cancel and also on any exception, since the empty catch swallows every
        /// failure.
        /// </summary>
        public static ApplicationBackupItem getCommonFolder() {
            try {
                CommonFolderPolicyBackup commonFolderBackup = new CommonFolderPolicyBackup();
                if (commonFolderBackup.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    return commonFolderBackup.getCommonFolder();
                }
            } catch {}
            return null;
        }

        public static bool removeAppBackup(ApplicationBackupItem aApp, String aClientName) {
            // The removal dialog is prepared before the question is asked, but it is only shown,
            // and so removes anything, after the user confirms.
            DialogController removeFolderUI = new DialogController();
            removeFolderUI.hideAcceptButton();
            removeFolderUI.setTitle("Removing Application");
            RemoveFolderController removeFolderUIController = new RemoveFolderController();
            removeFolderUIController.setApplicationInfo(aApp, aClientName);
            removeFolderUI.addMain(removeFolderUIController);
            CDPLang bundle = CDPLang.GetCDPLang();
            bool remove = UIManager.getConfirmDialog(bundle.GetString("T1197", "Remove Application"), bundle.GetString("T1496", "Do you wish to remove this application?"), aApp.Description);
            if (remove) {
                removeFolderUI.show();
                // Views are notified after the removal dialog has been shown, and only for a
                // confirmed removal.
                AppMonitor.getInstance().notifyViews(AppMonitor.APPLICATIONS_CHANGED, aApp);
            }
            return remove;
        }

        public static void offsiteBackupSetting(ApplicationBackupItem aAppItem) {
            FolderOffsiteController offsiteController = new FolderOffsiteController();
            try {
                DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
                // The original flag is kept so the result can be compared with it. For example, if
                // it starts as true and the user accepts with false, the item becomes false and is
                // saved.
                bool currBackupSetting = aAppItem.IsOffsite;
                offsiteController.setOffsiteStatus(aAppItem.IsOffsite, aAppItem.Description + " " + CDPLang.GetCDPLang().GetString("T1489", "offsite status") + ":");
                DialogController dialog = UIManager.getDialog(CDPLang.GetCDPLang().GetString("T1490", "Offsite Status"), "", "", offsiteController);
                dialog.setAccept(CDPLang.GetCDPLang().GetString("T1491", "Set Status"));
                bool result = dialog.show();
                // Nothing is saved when the dialog is cancelled or when the status is left
                // unchanged.
                if (result && currBackupSetting != offsiteController.getOffsiteStatus()) {
                    aAppItem.IsOffsite = offsiteController.getOffsiteStatus();
                    conn.AddClientApplication(aAppItem);
                }
                DratavoConnectionManager.CloseConnection(conn);
            } catch (DratavoException e) {
                AppMonitor.getInstance().logException(e);
            }
        }
    }
}
