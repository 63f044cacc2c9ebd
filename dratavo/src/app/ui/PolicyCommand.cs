/*
 * Static entry points for the policy management dialogs. The add and edit flows open an
 * UpdatePolicyController inside a UIManager dialog. They then work with the server through a
 * connection taken from DratavoConnectionManager and announce the change through
 * AppMonitor.notifyViews. The manage helpers each open one editor form and, on OK, write the
 * result back into the passed Policy object only, without contacting the server. Exceptions from
 * server work are logged through AppMonitor and not rethrown.
 */
using dratavo.arch.lang;
using System;
using System.Collections;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	/// <summary>
	/// Summary description for PolicyCommand.
	/// </summary>
	public class PolicyCommand
	{
		public PolicyCommand()
		{
		}

		/// <summary>
		/// A null argument opens a blank add form. A non-null one prefills the form, which is how a
		/// rejected entry is shown again.
		/// </summary>
		public static void addPolicy(Dratavo.CDPClientCore.Policy aPolicy)
		{
			UpdatePolicyController updatePolicyController = new UpdatePolicyController();
			if(aPolicy == null)
			{
				updatePolicyController.setForAdd();				
			}
			else
			{
				updatePolicyController.setForAdd(aPolicy);			
			}
			CDPLang lang = CDPLang.GetCDPLang();
			DialogController updatePolicyDialog = UIManager.getDialog(lang.GetString("T1332", "Policy Management"), "",lang.GetString("T1333", "Save"),updatePolicyController );
			if(updatePolicyDialog.show() == true)
			{
				Policy policy = updatePolicyController.getPolicy();
				// On Save with no policy or an empty name, a warning appears and the dialog
				// reopens with what was entered. This repeats until the user saves a named policy
				// or leaves the dialog without saving.
				if(policy == null || policy.Name.Length == 0)
				{
					String message = lang.GetString("T1334", "Policy must have a name."); 
					System.Windows.Forms.MessageBox.Show(message, System.Windows.Forms.Application.CompanyName,System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
					// Recursive: each rejected Save adds one stack level, and the return keeps
					// this level from sending the unnamed policy.
					addPolicy(policy);
					return;
				}
				try
				{
					DratavoClientConnection dratavoClientConnection =  DratavoConnectionManager.GetConnection();
					
					// Views are notified of POLICY_CHANGED only after AddPolicy returns without
					// throwing.
					dratavoClientConnection.AddPolicy(policy, true, null);
					DratavoConnectionManager.CloseConnection(dratavoClientConnection);
					AppMonitor.getInstance().notifyViews(AppMonitor.POLICY_CHANGED ,null);
				}
				catch(Exception e)
				{
					AppMonitor.getInstance().logException(e);
				}
			}			
		}

		public static void addPolicy()
		{			
			addPolicy(null);
		}

		/// <summary>
		/// Fetches the default policy from the server, closes the connection before any dialog
		/// opens, and then edits the policy in master mode.
		/// </summary>
		public static void editMasterPolicy()
		{
			try
			{
				DratavoClientConnection dratavoClientConnection =  DratavoConnectionManager.GetConnection();
					
				Policy policy =  dratavoClientConnection.GetDefaultPolicy();
				DratavoConnectionManager.CloseConnection(dratavoClientConnection);
				// Called inside the try, so exceptions escaping the master edit flow are logged
				// here too.
				editPolicy(policy, true);
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
		}

		public static void editPolicy(Dratavo.CDPClientCore.Policy aPolicy)
		{
			editPolicy(aPolicy, false);
		}

		/// <summary>
		/// isMasterUpdate selects setForMaster instead of setForEdit; the title and the rest of the
		/// flow are the same for both.
		/// </summary>
		private static void editPolicy(Dratavo.CDPClientCore.Policy aPolicy, bool isMasterUpdate)
		{
			UpdatePolicyController updatePolicyController = new UpdatePolicyController();
			if(isMasterUpdate == false)
			{				
				updatePolicyController.setForEdit(aPolicy);
			}
			else
			{
				updatePolicyController.setForMaster(aPolicy);
			}			
			CDPLang lang = CDPLang.GetCDPLang();
			DialogController updatePolicyDialog = UIManager.getDialog(lang.GetString("T1207", "Edit Policy"), "",lang.GetString("T1333", "Save"),updatePolicyController );
			// Only a Save (show returning true) goes on. Unlike addPolicy, no name check is made
			// here.
			if(updatePolicyDialog.show() == true)
			{
				Policy policy = updatePolicyController.getPolicy();
				try
				{
					DratavoClientConnection dratavoClientConnection =  DratavoConnectionManager.GetConnection();
	
					// A DialogController with its accept button hidden hosts a
					// RemoveFolderController set up with setEditPolicy on aPolicy, the object
					// passed in. POLICY_CHANGED is sent after that dialog's show returns.
					DialogController removeFolderDialog = new DialogController();
					removeFolderDialog.hideAcceptButton();
					removeFolderDialog.setTitle(lang.GetString("T1335", "Changing Client Policy"));
					RemoveFolderController removeFolderController = new RemoveFolderController();
					removeFolderController.setEditPolicy(aPolicy);
					removeFolderDialog.addMain(removeFolderController);
					removeFolderDialog.show();
					DratavoConnectionManager.CloseConnection(dratavoClientConnection);
					AppMonitor.getInstance().notifyViews(AppMonitor.POLICY_CHANGED ,null);
				}
				catch(Exception e)
				{
					AppMonitor.getInstance().logException(e);
				}
			}			
		}



		/// <summary>
		/// A null name does nothing. Otherwise the user confirms first, removal runs through a
		/// RemoveFolderController set with setPolicyInfo(name, true) in its own dialog, and
		/// POLICY_REMOVED goes out with an empty string after that dialog's show returns.
		/// </summary>
		public static void removePolicy(String aPolicyName)
		{
			if(aPolicyName !=null)
			{
				CDPLang lang = CDPLang.GetCDPLang();
				bool ok = UIManager.getConfirmDialog(lang.GetString("T1283", "Remove Policy"), lang.GetString("T1336", "Warning! If you remove this Policy, clients who use it will now refer to the default policy. Do you wish to remove policy") + ": " + aPolicyName, "");
				if(ok == true)
				{

					try
					{
						DratavoClientConnection dratavoClientConnection =  DratavoConnectionManager.GetConnection();

						DialogController removeFolderDialog = new DialogController();
						removeFolderDialog.hideAcceptButton();
						removeFolderDialog.setTitle(lang.GetString("T1337", "Removing Policy"));
						RemoveFolderController removeFolderController = new RemoveFolderController();
						removeFolderController.setPolicyInfo(aPolicyName, true);
						removeFolderDialog.addMain(removeFolderController);
						removeFolderDialog.show();
						DratavoConnectionManager.CloseConnection(dratavoClientConnection);
						AppMonitor.getInstance().notifyViews(AppMonitor.POLICY_REMOVED ,"");
					}
					catch(Exception e)
					{
						AppMonitor.getInstance().logException(e);
					}
				}
			}
		}

		/// <summary>
		/// Moves the client to whatever policy the server reports as the default, by name, through
		/// ClientCommand.processUpdateClientPolicy. The call runs only when aPolicy is non-null and
		/// the user confirms.
		/// </summary>
		public static void removeClientFromPolicy(Dratavo.CDPClientCore.Policy aPolicy, String aClientName)
		{
			if(aPolicy !=null )
			{
				CDPLang lang = CDPLang.GetCDPLang();
				bool ok = UIManager.getConfirmDialog(lang.GetString("T1283", "Remove Policy"), lang.GetString("T1338", "If you remove this policy from this client, the agent will now refer to the default policy. Do you wish to remove") + ": " + aClientName, "");
				if(ok ==true)
				{
					try
					{
						DratavoClientConnection dratavoClientConnection =  DratavoConnectionManager.GetConnection();

						// The default policy is read through this connection before it is closed.
						ClientCommand.processUpdateClientPolicy(aClientName, dratavoClientConnection.GetDefaultPolicy().Name);
						DratavoConnectionManager.CloseConnection(dratavoClientConnection);
						AppMonitor.getInstance().notifyViews(AppMonitor.REMOVE_CLIENT_FROM_POLICY,"");
					}
					catch(Exception e)
					{
						AppMonitor.getInstance().logException(e);
					}
				}
			}
		}



		/// <summary>
		/// Edits the policy's Roots in a RootFolderManagement form. Roots is replaced only when the
		/// form closes with OK, so Cancel leaves the policy unchanged; a null aPolicy throws at
		/// aPolicy.Roots.
		/// </summary>
		public static void manageFolders(Policy aPolicy)
		{
			
			RootFolderManagement rootFolderManagement = new RootFolderManagement();
			rootFolderManagement.initialize(aPolicy.Roots);
			if(rootFolderManagement.ShowDialog()== System.Windows.Forms.DialogResult.OK)
			{
				aPolicy.Roots = rootFolderManagement.getFolders();
			}			
		}

		public static void manageFilters(Policy aPolicy)
		{
			CDPLang lang = CDPLang.GetCDPLang();
			ListManagement listManagement = new ListManagement();
			// The list edited is the policy's BackupExclusionFilter, with the title and item label
			// taken from translated strings.
			listManagement.initialize(aPolicy.BackupExclusionFilter, lang.GetString("T1625", "Filter Extension List"), lang.GetString("T1339", "Filter Extension"), 4);
			if(listManagement.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				aPolicy.BackupExclusionFilter = listManagement.getList();
			}
		}

		/// <summary>
		/// The application editor and the common folder editor share the one Applications array.
		/// Each merge keeps the other kind of entry when the results are written back.
		/// </summary>
		public static void manageApplications(Policy aPolicy)
		{
			ApplicationManagement applicationManagement = new ApplicationManagement();
			applicationManagement.initialize(aPolicy.Applications);
			if(applicationManagement.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				updateApplications(aPolicy, applicationManagement.getApplications());
			}

		}

		/// <summary>
		/// Common folders are the Applications entries whose BackupApplication is file-system data.
		/// CommonFolderManagement receives the whole array, and updateCommonFolders replaces only
		/// those entries.
		/// </summary>
		public static void manageCommonFolders(Policy aPolicy)
		{
			CommonFolderManagement applicationManagement = new CommonFolderManagement();
			applicationManagement.initialize(aPolicy.Applications);
			if(applicationManagement.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				updateCommonFolders(aPolicy, applicationManagement.getApplications());
			}
		}

		/// <summary>
		/// Keeps the entries that are not file-system data, in their original order, then appends
		/// every item of aNewAppList. Example: Applications [A app, F1 fs, B app] with new list
		/// [F2, F3] gives [A, B, F2, F3]. Nothing removes duplicates, so aNewAppList serves as the
		/// full new set of common folders.
		/// </summary>
		private static void updateCommonFolders(Policy aPolicy, Dratavo.CDPClientCore.ApplicationBackupItem[] aNewAppList)
		{
			ArrayList appList = new ArrayList();
			for(int i = 0; i < aPolicy.Applications.Length; i++)
			{
				Dratavo.CDPClientCore.ApplicationBackupItem applicationBackupItem = aPolicy.Applications[i];
				//only add the apps not filesystemdata
				if(applicationBackupItem.BackupApplication.IsFileSystemDataBackup == false)
				{
					appList.Add((Dratavo.CDPClientCore.ApplicationBackupItem)applicationBackupItem);
				}
			}
			for(int i = 0; i < aNewAppList.Length; i++)
			{
				Dratavo.CDPClientCore.ApplicationBackupItem applicationBackupItem = aNewAppList[i];
				appList.Add((Dratavo.CDPClientCore.ApplicationBackupItem)applicationBackupItem);
			}			
			// ToArray with the element type returns a typed array, so the cast to
			// ApplicationBackupItem[] succeeds.
			aPolicy.Applications = (Dratavo.CDPClientCore.ApplicationBackupItem[])appList.ToArray(typeof(Dratavo.CDPClientCore.ApplicationBackupItem));
		}

		/// <summary>
		/// Mirror of updateCommonFolders: keeps the file-system-data entries and appends the new
		/// application list. Example: [A app, F1 fs] with new [C] gives [F1, C], so the
		/// applications end up after the folders.
		/// </summary>
		private static void updateApplications(Policy aPolicy, Dratavo.CDPClientCore.ApplicationBackupItem[] aNewAppList)
		{
			ArrayList appList = new ArrayList();
			for(int i = 0; i < aPolicy.Applications.Length; i++)
			{
				Dratavo.CDPClientCore.ApplicationBackupItem applicationBackupItem = aPolicy.Applications[i];
				//only add the filesystemdata
				if(applicationBackupItem.BackupApplication.IsFileSystemDataBackup == true)
				{
					appList.Add((Dratavo.CDPClientCore.ApplicationBackupItem)applicationBackupItem);
				}
			}
			for(int i = 0; i < aNewAppList.Length; i++)
			{
				Dratavo.CDPClientCore.ApplicationBackupItem applicationBackupItem = aNewAppList[i];
				appList.Add((Dratavo.CDPClientCore.ApplicationBackupItem)applicationBackupItem);
			}			
			aPolicy.Applications = (Dratavo.CDPClientCore.ApplicationBackupItem[])appList.ToArray(typeof(Dratavo.CDPClientCore.ApplicationBackupItem));
		}


		
	}
}
