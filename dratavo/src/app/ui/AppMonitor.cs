/*
 * Acts as the application-wide hub between the connection manager and the main form. start stores
 * the form, creates the shared instance and subscribes its connectedEvent to
 * DratavoConnectionManager.ConnectionEvent. That handler routes connect, disconnect and error
 * messages, and on connect it hooks the connection's change events, which are forwarded to the
 * form as byte codes through notifyViews. The form, connection and current client name are static,
 * while the client policy is cached per instance and cleared whenever a client is impersonated. It
 * also provides server selection dialogs, policy-driven feature switches and command-line mode
 * checks.
 */
using System;
using System.Collections;
using dratavo.application;
using dratavo.arch;
using dratavo.arch.explorer;
using dratavo.app.connection.manager;
using dratavo.arch.lang;

using System.Windows.Forms;
using Dratavo.CDPClientCore; 

using dratavo.app.connection;
using dratavo.apps.enterprise;

namespace dratavo.app.ui
{
	public class AppMonitor
	{
		/// <summary>
		/// Byte message codes passed with a hint object through notifyViews and sendNotify; each
		/// value is assigned explicitly and they are not in numeric order, so a new code needs a
		/// value not already used here.
		/// </summary>
		public const byte
			APP_STOPPED 			= 50,
			ROOT_DIR_CHANGE 		= 51,
			DIR_CHANGE 				= 52,
			ROOT_DIR_REMOVED 		= 58,
			FILE_CHANGE 			= 53,
			ADDRESS_ADDED			= 70,
			ADDRESS_EDITED			= 71,
			ADDRESS_REMOVED			= 72,
			SHARES_CHANGED 			= 7,
			CONTACT_SELECTED 		= 8,
			OFFSITE_CHANGED 		= 9,
			MESSAGE_LOG_CHANGED 	= 10,
			STATUS_CHANGED 			= 11,
			ERROR_OCCURRED 			= 12,
			APPLICATIONS_CHANGED 	= 13,
			APPS_OFFSITE_CHANGED 	= 14,
			MESSAGE_LOG_CLEARED 	= 15,
			ACCOUNTSETTING_CHANGED  = 16,
			SERVER_SELECT_EVENT 	= 17,
			POLICY_CHANGED 			= 18,
			DRATAVO_CLIENT_CHANGE 	= 19,
			MY_SHARES_CHANGED 		= 20,
			POLICY_REMOVED 			= 21,
			
			NETWORKMESSAGE 			= 23,
			DETAIL_PANE_REFRESH 	= 25,
			
			EXLPORER_ITEM_SELECTED	= 99, 
			EXLPORER_ITEM_BROWSED	= 100,
			
			SERVER_INSTANCE_REMOVED	= 110, 
            REMOVE_CLIENT_FROM_POLICY = 111;

		/// <summary>
		/// Shared instance returned by getInstance; start replaces it with a fresh instance.
		/// </summary>
		private static AppMonitor mAppMonitor 			= null;
		/// <summary>
		/// Connection stored by connected once a connection succeeds.
		/// </summary>
		private static DratavoClientConnection mDratavoConnection  = null;
		private static AppForm mAppForm               = null;
		/// <summary>
		/// Cached policy; null means it has not been fetched yet or has been reset, and in that
		/// case getClientPolicy fetches it again.
		/// </summary>
		private Policy mClientPolicy 					= null;

		/// <summary>
		/// Name of the client last impersonated successfully; it stays null until then.
		/// </summary>
		private static string mClientName;
	
		public AppMonitor()
		{
		}

		/// <summary>
		/// Creates the shared instance lazily if start has not created one yet.
		/// </summary>
		public static AppMonitor getInstance()
		{
			if(mAppMonitor == null)
			{
				mAppMonitor = new AppMonitor();
			}

			return mAppMonitor;
		}

		/// <summary>
		/// Must run before notifyViews, because getForm returns the form stored here. The instance
		/// is created before the subscription because the handler is bound to that instance's
		/// connectedEvent, and DoEvents lets pending window messages run first.
		/// </summary>
		public static void start(AppForm aAppForm)
		{
			mAppForm = aAppForm;
			mAppMonitor = new AppMonitor();
		
			Application.DoEvents();

			DratavoConnectionManager.ConnectionEvent +=
				new ConnectionEventHandler(mAppMonitor.connectedEvent);
		}

		/// <summary>
		/// Shuts the connection manager down before ending the message loop.
		/// </summary>
		public void shutdown()
		{
			DratavoConnectionManager.Shutdown();
			Application.Exit();
		}

		/// <summary>
		/// An admin client is one on a secured connection; in that mode the policy checks below
		/// always return true.
		/// </summary>
		public bool isAdminClient()
		{
			return DratavoConnectionManager.IsSecuredConnection;
		}
	
		public void logException(System.Exception anException)
		{
			DratavoClientConnection.LogError(anException);
		}

		public AppForm getForm()
		{
			return mAppForm;
		}

		/// <summary>
		/// Shows the server list. The dialog reports index -1 when nothing was chosen, and then
		/// nothing is reset and false is returned.
		/// </summary>
		public bool selectServer(bool shouldConnect)
		{
			ServerAddress[] serverAddresses = DratavoConnectionManager.GetServers();

			ServerSelectDialog ssDlg = new ServerSelectDialog();
			ssDlg.setServerAddresses(serverAddresses);
			ssDlg.ShowDialog(mAppForm);

			int idx = ssDlg.getServerAddressIndex();

			if (idx != -1)
			{
 							
				// When shouldConnect is false the user name passed is "admin", otherwise it is
				// empty; the backup server is reset in both cases.
				DratavoConnectionManager.ResetServer(
					serverAddresses[idx].Server, 
					serverAddresses[idx].Port, 
					(shouldConnect ? "" : "admin"), "", 
					serverAddresses[idx].Id);

				DratavoClientConnection.ResetBackupServer(serverAddresses[idx]);

				return true;
			}
			return false;
		}

		/// <summary>
		/// Asks for an address and port by hand. The port stays 1000 when the value from getPort
		/// fails to convert to a ushort, for example 70000, which is out of range. The connection
		/// manager is only reset when shouldConnect is true, but the backup server is reset either
		/// way, with the address used for all three name fields.
		/// </summary>
		public bool connectManual(bool shouldConnect)
		{
			ManualIP mipDlg = new ManualIP();
		
			if (DialogResult.OK == mipDlg.ShowDialog())
			{
				string addr = mipDlg.getIPAddress();
				ushort port = 1000;

				try
				{
					port = Convert.ToUInt16(mipDlg.getPort());
				}
				catch
				{
				}

				if (shouldConnect)
				{
					DratavoConnectionManager.ResetServer(addr, port, "", "", "");
				}

				ServerAddress serverAddress = 
					new ServerAddress(addr, addr, addr, port, 0);

				DratavoClientConnection.ResetBackupServer(serverAddress);
				
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Clearing the cache makes the next getClientPolicy fetch the policy from the server
		/// again.
		/// </summary>
		public void resetPolicy()
		{
			mClientPolicy = null;
		}

		/// <summary>
		/// Opens a connection, fetches and caches the policy, then closes the connection. On any
		/// exception the error is logged and null is returned, which leaves the cache empty so the
		/// next call tries again.
		/// </summary>
		private Policy retrieveClientPolicy()
		{
			try
			{
				DratavoClientConnection dratavoConnection = DratavoConnectionManager.GetConnection();
		
				mClientPolicy = dratavoConnection.GetClientPolicy();
				DratavoConnectionManager.CloseConnection(dratavoConnection);
				return mClientPolicy;
			}
												
			catch (Exception ex) 
			{
				getInstance().logException(ex);
			}
			
			return null;
		}
	

		public Policy getClientPolicy()
		{
			if (null == mClientPolicy)
			{
				return getInstance().retrieveClientPolicy();
			}
			return mClientPolicy;
		}
	

		/// <summary>
		/// Admin clients get true, and so do non-admin clients whose policy can't be obtained; only
		/// a fetched policy can turn the feature off.
		/// </summary>
		public bool isOffsiteStorageEnabled()
		{
			if(!getInstance().isAdminClient())
			{
				Policy policy;
				policy = getInstance().getClientPolicy();
		
				if (null != policy)
				{
					return policy.OffsiteStorageEnabled;
				}
			}
			return true;
		}
	
		/// <summary>
		/// Uses the same rule as isOffsiteStorageEnabled, but reads RemoteShareEnabled.
		/// </summary>
		public bool isRemoteShareEnabled()
		{
			if(!getInstance().isAdminClient())
			{
				Policy policy;
				policy = getInstance().getClientPolicy();
		
				if (null != policy)
				{
					return policy.RemoteShareEnabled;
				}
			}
			return true;
		}
	
		/// <summary>
		/// Uses the same rule as isOffsiteStorageEnabled, but reads LocalManagementEnabled.
		/// </summary>
		public bool isLocalManagementEnabled()
		{
			if(!getInstance().isAdminClient())
			{
				Policy policy;
				policy = getInstance().getClientPolicy();
		
				if (null != policy)
				{
					return policy.LocalManagementEnabled;
				}
			}
			return true;
		}
	

		/// <summary>
		/// Splits the policy's semicolon-separated exclusion list into upper-case entries. For
		/// "tmp;bak;log" the loop takes "TMP" and "BAK" at each semicolon, and the tail "LOG" is
		/// added after the loop. A trailing semicolon adds no empty entry, but "a;;b" yields "A",
		/// an empty string and "B". No policy, or an empty list, gives an empty ArrayList.
		/// </summary>
		public ArrayList getExtenionFilters()
		{
			Policy policy;
			policy = getClientPolicy();

			ArrayList result = new ArrayList();

			if (policy != null)
			{
				string extFilters = policy.BackupExclusionFilter;

				if (extFilters != null && extFilters.Length > 0)
				{
					while (extFilters.Length > 0)
					{
						int index = extFilters.IndexOf(";");
						if (index == -1) break;

						string ext = extFilters.Substring(0, index);
						result.Add(ext.ToUpper());
						extFilters = extFilters.Substring(index + 1);
					}
	
					if (extFilters.Length > 0) 
					{
						result.Add(extFilters.ToUpper());
					}
				}
			}
			return result;
		}
	

		/// <summary>
		/// Goes through the form stored by start, so it cannot work before start has run.
		/// </summary>
		public void notifyViews(byte aMessage, object aHint)
		{
			AppMonitor.getInstance().getForm().notifyViews(aMessage, aHint);
		}

		/// <summary>
		/// Unlike notifyViews, this broadcasts through the root Controller instead of the form.
		/// </summary>
		public void sendNotify(byte aMessage, object aHint)
		{
			dratavo.app.ui.Controller.Root.notifyChildren(aMessage, aHint);
		}

		#region Connection event handlers

		/// <summary>
		/// Dispatches by message code. The hint's type depends on the code: a connection for the
		/// two connected cases and a NetworkServerStatus for errors. Closed and disconnected are
		/// handled the same way, and other codes are ignored.
		/// </summary>
		public void connectedEvent(byte aMessage, object aHint)
		{
			switch (aMessage)
			{
				case DratavoConnectionManager.CONNECTED:
					connected((DratavoClientConnection)aHint);
					break;

				case DratavoConnectionManager.CONNECTED_NOT_REGISTERED:
					notRegistered((DratavoClientConnection)aHint);
					break;

				case DratavoConnectionManager.CONNECTIONCLOSED:
					disconnected();
					break;
				
				case DratavoConnectionManager.DISCONNECTED:
					disconnected();
					break;

				case DratavoConnectionManager.CONNECTION_ERROR:
					networkMessage((NetworkServerStatus)aHint);
					break;
			}
		}

		/// <summary>
		/// Turns a status into localized text, with each GetString call giving a key and default
		/// English text, and sends it to the views as NETWORKMESSAGE. A status not listed leaves
		/// the message empty, but it is still sent.
		/// </summary>
		private void networkMessage(NetworkServerStatus aHint)
		{
			string errorMsg = "";


			CDPLang lang = CDPLang.GetCDPLang();
			string networkDown = lang.GetString("T1601", "Your network appears to be down. Please verify network connectivity.");
			string serverTurnedOff = lang.GetString("T1602", "PritaVio CDP Server appears to be turned off.");

			switch (aHint )
			{
				case NetworkServerStatus.NoServerAvailable:
					errorMsg = serverTurnedOff;
					break;

				case NetworkServerStatus.HostDown:
					errorMsg = serverTurnedOff;
					break;

				case NetworkServerStatus.ServiceAuthenticationError:
					// With no user name set, the failure is reported as an invalid client security
					// key; with a user name, it is reported as a wrong password.
					if (dratavo.app.connection.manager.DratavoConnectionManager.UserName.Length == 0)
					{
						errorMsg = lang.GetString("T1603", "Invalid Client Security Key. You are not authorized to connect to this CDP appliance. Please contact your administrator for more information.");
					}
					else
					{
						errorMsg = lang.GetString("T1604", "Incorrect password.");
					}
					break;
				case NetworkServerStatus.NetworkDown:
					errorMsg = networkDown;
					break;

				case NetworkServerStatus.HostUnreachable:
					errorMsg = networkDown;
					break;

				case NetworkServerStatus.ServerNotRegistered:
					errorMsg = lang.GetString("T1605", "The CDP Appliance must be registered to operate. Please launch the Enterprise Manager to initiate the registration process.");
					break;

				case NetworkServerStatus.ServiceBusy:
					errorMsg = networkDown;
					break;
                                                                      
				case NetworkServerStatus.ProgramError:
					errorMsg = lang.GetString("T1606", "Failed to Connect. Check network connection and server status.");
					break;

				case NetworkServerStatus.ServiceDown:
					errorMsg = serverTurnedOff;
					break;

                case NetworkServerStatus.ClientOutOfDate:
                    errorMsg = lang.GetString("DoLocalize020", "Failed to Connect. Client tools appears to be old. Please update client tools.");
                    break;

                case NetworkServerStatus.ServerOutOfDate:
                    errorMsg = lang.GetString("DoLocalize020", "Failed to Connect. Please let the appliance patch before you connect again.");
                    break;

                case NetworkServerStatus.InvalidLicense:
                    errorMsg = lang.GetString("DoLocalize020", "Failed to Connect. CDP appliance license key is invalid.");
                    break;
			}
		

			AppMonitor.getInstance().notifyViews(AppMonitor.NETWORKMESSAGE, errorMsg);
		}

		/// <summary>
		/// Picks the registration screen according to the server version.
		/// </summary>
		private void notRegistered(DratavoClientConnection aDratavoConnection)
		{
			if (serverSupportsConnectivityTest())
				mAppForm.setApplianceRegNetworkControl();
			else
				mAppForm.setApplianceRegControl();
		}

		/// <summary>
		/// Combines the version as major*100+minor, so 2.2 gives 202 and qualifies while 2.1 gives
		/// 201 and does not.
		/// </summary>
		private bool serverSupportsConnectivityTest()
		{
			DratavoClientConnection dratavoConnection = DratavoConnectionManager.GetConnection();
			ServerVersion serverVersion = dratavoConnection.GetServerVersion();
			if (serverVersion.Major * 100 + serverVersion.Minor >= 202)
				return true;
			
			return false;
		}

		/// <summary>
		/// Subscribes this instance to the connection's error, change, status and log events before
		/// storing the connection. It then clears the status managers for the current mode,
		/// impersonates the machine's client, and only after that switches the form to its run
		/// control.
		/// </summary>
		private void connected(DratavoClientConnection aDratavoConnection)
		{
			aDratavoConnection.OnError += 
				new DratavoClientConnection.ErrorHandler(errorEvent);
			aDratavoConnection.RootEntryChanged += 
				new BackupRootEventHandler(rootDirectoryEvent);
			aDratavoConnection.FolderChanged += 
				new BackupEventHandler(directoryEvent);
			aDratavoConnection.FileChanged += 
				new BackupEventHandler(fileEvent);
			aDratavoConnection.StatusChanged += 
				new DratavoClientConnection.StatusHandler(statusChanged);
			aDratavoConnection.MessageLogChanged += 
				new DratavoClientConnection.MessageLogHandler(messageChanged);
		
			if(isAdminClient())
			{
				SystemStatusManager.GetSystemStatusManager().Clear();
				ClientStatusManager.GetClientStatusManager().Clear();
			}
			else
			{
				AgentStatusManager.GetAgentStatusManager().Clear();
			}

			mDratavoConnection = aDratavoConnection;

			// Impersonation also resets the cached policy, so later feature checks use this
			// client's policy.
			impersonateClient(FolderBackupCommand.getMachineName());

			mAppForm.setRunControl();

			Application.DoEvents();
		}
	
		private void disconnected()
		{
			mAppForm.setNetworkControl();
		}
	
		private void errorEvent(string aMessage)
		{
			if (aMessage.Equals("connection closed by remote client"))
			{
				return; 
			}
			if (aMessage.Equals("Operation is not valid due to the current state of the object."))
			{
				return;
			}
		}

		private void messageChanged(MessageLogInfo aMessageInfo)
		{
			getInstance().notifyViews(AppMonitor.MESSAGE_LOG_CHANGED, aMessageInfo);
		}

		/// <summary>
		/// Only the path is forwarded; the folder and deleted flags are not passed on.
		/// </summary>
		private void rootDirectoryEvent(string aPath, bool isFolder, bool isDeleted)
		{
			getInstance().notifyViews(AppMonitor.ROOT_DIR_CHANGE, aPath);
		}

		private void directoryEvent(string aPath, bool isDeleted)
		{
			getInstance().notifyViews(AppMonitor.DIR_CHANGE, aPath);
		}

		public void fileEvent(string aPath, bool isDeleted)
		{
		}

		private void statusChanged()
		{
			getInstance().notifyViews(AppMonitor.STATUS_CHANGED, null);
		}

		#endregion

		/// <summary>
		/// Static so it can be called without the instance. On success the policy cache is cleared
		/// and the name recorded; on failure the exception is logged and the previous client name
		/// stays.
		/// </summary>
		public static void impersonateClient(string aClientName)
		{
			try
			{
				DratavoClientConnection dratavoConnection = DratavoConnectionManager.GetConnection();

				dratavoConnection.ImpersonateClient(aClientName);
				getInstance().resetPolicy();

				mClientName = aClientName;
			}
			catch (Exception ex)
			{
				getInstance().logException(ex);
			}
		}


		/// <summary>
		/// Returns null until an impersonation has succeeded.
		/// </summary>
		public static string getCurrentClient()
		{
			return mClientName;
		}


		public string getServerDescription()
		{
			return DratavoConnectionManager.GetServerDescription();
		}

		/// <summary>
		/// Matches the exact, case-sensitive argument "/Tester" anywhere in the command line; the
		/// other mode checks below work the same way with their own switch.
		/// </summary>
		public static bool IsTesterMode()
		{
		
			if(System.Array.IndexOf(System.Environment.GetCommandLineArgs(), "/Tester") >=0 )
				return true;

			return false;
		}

		public static bool IsShowPortMode()
		{
		
			if(System.Array.IndexOf(System.Environment.GetCommandLineArgs(), "/ShowPort") >=0 )
				return true;

			return false;
		}
		
		public static bool IsRestoreAllVerMode()
		{
		
			if(System.Array.IndexOf(System.Environment.GetCommandLineArgs(), "/RestoreAllVer") >=0 )
				return true;

			return false;
		}
		
		public static bool IsRestoreAgentMode()
		{
		
			if(System.Array.IndexOf(System.Environment.GetCommandLineArgs(), "/RestoreAgent") >=0 )
				return true;

			return false;
		}
	}
}
