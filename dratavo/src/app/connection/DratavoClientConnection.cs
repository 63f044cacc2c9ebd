/*
 * Wraps one server connection for the client UI. Most public methods forward to the wrapped
 * DratavoConnection, turn a thrown exception into a default return value, and report it through
 * OnException. OnException writes the local log file, raises OnError with a friendlier message and
 * tries to reopen a broken connection. Events from the shared DratavoEventManager are filtered,
 * turned into readable log messages and forwarded, and they clear the cached BackupStatus. Policy,
 * client and application changes reconcile each client's backup entries by impersonating it, and
 * report progress and aborts through a BackupRootDeleteEventHandler.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using Dratavo.CDPClientCore;

namespace dratavo.app.connection
{
	/// <summary>
	/// Holds one DratavoConnection and the listeners of its events. Most public methods return a
	/// default value instead of throwing; RestoreFile, GetAgentOffsiteUploadCounters and
	/// OnException's final check are the exceptions.
	/// </summary>
	public class DratavoClientConnection
	{
		#region Appliance Checking
		/// <summary>
		/// Set once from the process command line by the static constructor. When true, GetClients
		/// reads owners from the server database and builds hierarchical names from their parent
		/// chain.
		/// </summary>
		private static bool IsNodalAppliance;
		/// <summary>
		/// When true, GetRootDirectories also lists the server's top-level folders as roots.
		/// </summary>
		private static bool IsBrowseDriveEnabled;
		/// <summary>
		/// Only matters together with IsBrowseDriveEnabled: it lets roots that start with the
		/// non-file-system indicator through.
		/// </summary>
		private static bool IsAppBrowseEnabled;
		static DratavoClientConnection()
		{
			// Array.IndexOf compares with string equality, so a switch must match exactly, case
			// included; "/Portal" leaves the flag false.
			IsNodalAppliance = Array.IndexOf (Environment.GetCommandLineArgs(), "/portal") >= 0;
			IsBrowseDriveEnabled = Array.IndexOf (Environment.GetCommandLineArgs(), "/browsedrive") >= 0;
			IsAppBrowseEnabled = Array.IndexOf (Environment.GetCommandLineArgs(), "/applicationbrowse") >= 0;
		}

		#endregion
		
		#region Properties
		/// <summary>
		/// 2^30 bytes. Policies carry quotas in GB on this side and in bytes on the server:
		/// PreparePolicy divides by this value and AddPolicy multiplies by it, so 80 GB becomes
		/// 85899345920.
		/// </summary>
		private const ulong GB_BYTES = 1073741824;

		/// <summary>
		/// RefreshConnection replaces this when a broken connection is reopened, so code holding
		/// its own reference to the old object keeps the closed one.
		/// </summary>
		internal DratavoConnection m_Connection;
		/// <summary>
		/// Password passed in by GetConnection. RefreshConnection, OnException,
		/// RefreshPolicyModification and RestoreFile pass it back to reopen the connection with the
		/// same credentials.
		/// </summary>
		private string m_sz;
		/// <summary>
		/// Cache filled by GetCurrentStatus and cleared by every root, folder or file change event.
		/// </summary>
		private BackupStatus m_BackupStatus;
		/// <summary>
		/// Delete clears this flag for the length of a bulk deletion, so OnNewLog stays silent
		/// while many items are removed.
		/// </summary>
		private bool m_EnableMessageEvent;

		/// <summary>
		/// CloseConnection always passes 0 as the status.
		/// </summary>
		public delegate void CloseEventHandler(int _status);
		public delegate void ErrorHandler(string _message);
		public delegate void MessageLogHandler(manager.MessageLogInfo _message);
		public delegate void StatusHandler();
		/// <summary>
		/// Private delegate fields behind the explicit event accessors below. The private handlers
		/// test them for null before invoking.
		/// </summary>
		private CloseEventHandler Close_Event;
		private BackupRootEventHandler RootEntryChanged_Event;
		private BackupEventHandler FolderChanged_Event;
		private BackupEventHandler FileChanged_Event;
		private ErrorHandler OnError_Event;
		private MessageLogHandler MessageLogChanged_Event;
		private StatusHandler StatusChanged_Event;

		public event CloseEventHandler Close
		{
			add { Close_Event += value; }
			remove { Close_Event -= value; }
		}

		public event BackupRootEventHandler RootEntryChanged
		{
			add { RootEntryChanged_Event += value; }
			remove { RootEntryChanged_Event -= value; }
		}

		public event BackupEventHandler FolderChanged
		{
			add { FolderChanged_Event += value; }
			remove { FolderChanged_Event -= value; }
		}

		public event BackupEventHandler FileChanged
		{
			add { FileChanged_Event += value; }
			remove { FileChanged_Event -= value; }
		}

		public event ErrorHandler OnError
		{
			add { OnError_Event += value; }
			remove { OnError_Event -= value; }
		}

		public event MessageLogHandler MessageLogChanged
		{
			add { MessageLogChanged_Event += value; }
			remove { MessageLogChanged_Event -= value; }
		}

		public event StatusHandler StatusChanged
		{
			add { StatusChanged_Event += value; }
			remove { StatusChanged_Event -= value; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Turns a server log record into one sentence and raises MessageLogChanged. It ignores
		/// records from other servers by comparing the record's IP with this connection's server,
		/// ignoring case.
		/// </summary>
		private void OnNewLog (DratavoEventLog _log)
		{
			if (MessageLogChanged_Event != null 
				&& string.Compare (_log.ServerIp, (this as DratavoClientConnection).m_Connection.Server, true) == 0)
			{
				string message = "";
				string opStr = "";

				// An operation not listed here leaves opStr empty, and then no message is sent.
				switch (_log.Op)
				{
					case LogOp.Create:
						opStr = "added";
						break;
					case LogOp.Change:
						opStr = "updated";
						break;
					case LogOp.LocalDelete:
						opStr = "deleted locally";
						break;
					case LogOp.Delete:
						opStr = "deleted";
						break;
					case LogOp.Rename:
						opStr = "renamed";
						break;
				}

				switch (_log.LogObject)
				{
					case LogObject.BackupRoot:
						message = string.Format ("Backup folder '{0}' is {1}.", _log.Path, opStr);
						break;
					case LogObject.Folder:
						message = string.Format ("Folder '{0}' is {1}.", _log.Path, opStr);
						break;
					case LogObject.File:
						message = string.Format ("File '{0}' is {1}.", _log.Path, opStr);
						break;
					case LogObject.LocalShare:
						message = string.Format ("Local share for folder '{0}' is {1}.", _log.Path, opStr);
						break;
					case LogObject.PublicShare:
						message = string.Format ("Public share for folder '{0}' is {1}.", _log.Path, opStr);
						break;
					// Only Create and Delete have offsite wording. Any other operation leaves
					// message empty, so a Rename on an offsite folder sends nothing even though
					// opStr is set.
					case LogObject.OffsiteFolder:
						if (LogOp.Create == _log.Op)
						{
							message = string.Format ("Folder '{0}' is marked for offsite.", _log.Path);
						}
						else if (LogOp.Delete == _log.Op)
						{
							message = string.Format ("Folder '{0}' is unmarked for offsite.", _log.Path);
						}
						break;	
				}

				// Both strings must be non-empty. For example, Create on a File gives "File 'x' is
				// added.", while an unlisted object type leaves message empty and nothing is sent.
				if (m_EnableMessageEvent && 0 < message.Length && 0 < opStr.Length)
				{
					try
					{
						// Exceptions from handlers are swallowed, so a failing listener cannot
						// break the delivery of the server event.
						MessageLogChanged_Event (new manager.MessageLogInfo (_log.Date, message, _log.LogObject));
					}
					catch 
					{
					}
				}
			}
		}

		/// <summary>
		/// Any root change invalidates the cached status. StatusChanged is raised before
		/// RootEntryChanged, so listeners re-read the status first.
		/// </summary>
		private void OnRootEntryChanged (string _path, bool _isFolder, bool _isDeleted)
		{
			m_BackupStatus = null;

			if (StatusChanged_Event != null)
			{
				StatusChanged_Event();
			}
			if (RootEntryChanged_Event != null)
			{
				RootEntryChanged_Event (_path, _isFolder, _isDeleted);
			}			
		}

		private void OnFolderChanged (string _path, bool _isDeleted)
		{
			m_BackupStatus = null;

			if (StatusChanged_Event != null)
			{
				StatusChanged_Event();
			}
			if (FolderChanged_Event != null)
			{
				FolderChanged_Event (_path, _isDeleted);
			}			
		}

		/// <summary>
		/// Unlike the folder and root handlers, a file change clears the cache without raising
		/// StatusChanged.
		/// </summary>
		private void OnFileChanged (string _path, bool _isDeleted)
		{
			m_BackupStatus = null;

			if (FileChanged_Event != null)
			{
				FileChanged_Event (_path, _isDeleted);
			}			
		}

		/// <summary>
		/// Static and exception-free, so it can be used from catch blocks and static helpers. Extra
		/// class, code and trace fields are written only for DratavoException.
		/// </summary>
		public static void LogError (System.Exception _e)
		{
			// A null exception writes nothing.
			if (_e == null)
				return;


			string errClass = "";
			string functionTrace = "";
			DratavoErrorCode errCode = DratavoErrorCode.ERR_UNKNOWN;

			// Other exception types keep the empty class, the empty trace and ERR_UNKNOWN.
			DratavoException le = _e as DratavoException;
			if (le != null)
			{
				errClass = le.Class;
				errCode = le.ErrorCode;
				functionTrace = le.FunctionTrace;
			}

			// Every step is inside this try, so a failure to find the assembly location, open the
			// file or write to it ends silently.
			try 
			{
				// The log file, named CDPClient.log, is placed in the entry assembly's directory.
				string filePath = Path.GetDirectoryName (Assembly.GetEntryAssembly().Location) + Path.DirectorySeparatorChar + "CDPClient.log";
				FileInfo logFile = new FileInfo (filePath);
				if (logFile.Exists)
				{
					// Once the file reaches 1048576 bytes (1 MiB) it is deleted, and the append
					// below starts a fresh file. This keeps the log near that size.
					if (1048576 <= logFile.Length)
					{
						logFile.Delete();
					}
				}

				// true opens the file in append mode and creates it when it is missing.
				using (StreamWriter sw = new StreamWriter (logFile.FullName, true)) 
				{
				    sw.WriteLine ("Exception:{0} {1}\r\n" + 
								"\tMessage:{2}\r\n" + 
								"\tStackTrace:{3}\r\n" + 
								"\tExceptionClass:{4}\r\n" + 
								"\tErrorCode:{5}\r\n" + 
								"\tFunctionTrace:{6}\r\n"
							,
							DateTime.Now, 
							_e.GetType().FullName, 
							_e.Message, 
							_e.StackTrace, 
							errClass,
							errCode,
							functionTrace);
					sw.Close();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Central error path for most public methods. It logs the exception, raises OnError with a
		/// message chosen from the exception class, then tries to reopen the connection. If the
		/// connection stays closed or broken and nobody listens to OnError, it throws a plain
		/// DratavoException to the caller of the public method.
		/// </summary>
		private void OnException (System.Exception _e)
		{
			string message = _e.Message;
			DratavoException le = _e as DratavoException;

			try 
			{
				LogError (_e);
				if (OnError_Event != null)
				{
					if (le != null)
					{
						// Class is a dotted hierarchy string matched by prefix. Information-class
						// exceptions are logged but never shown.
						if (le.Class.StartsWith ("std::logic_error.dratavo_exception.dratavo_information"))
						{
							return;
						}
						else if (le.Class.StartsWith ("std::logic_error.dratavo_error.io_error.network_error.connection_error"))
						{
							// The connection_error test must stay before the broader network_error
							// prefix, which would otherwise catch it too.
							OnError_Event ("The network may be down, your network cable may be unplugged, or the CDP server may be busy. Please try again later.");
						}
						else if (le.Class.StartsWith ("std::logic_error.dratavo_error.io_error.network_error"))
						{
							OnError_Event ("The network may be down or your network cable may be unplugged.");
						}
						else
						{
							OnError_Event (message);
						}
					}
					else if (false == _e is ThreadAbortException)
					{
						// Other exceptions show their own message, except ThreadAbortException,
						// which is logged but not shown.
						OnError_Event (message);						
					}
				}
			}
			catch
			{
			}

			// Passing true reopens even a cleanly closed connection. Inside RefreshConnection the
			// new connection object replaces m_Connection.
			RefreshConnection (m_sz, true);

			// This check runs after the reopen attempt, so Closed or Broken here means that
			// reconnecting failed.
			DratavoConnectionState lst = this.m_Connection.GetConnectionState();
			if (DratavoConnectionState.Closed == lst
				|| DratavoConnectionState.Broken == lst)
			{
				if (OnError_Event != null)
				{
					OnError_Event ("The network may be down, your network cable may be unplugged, or the CDP server may be busy. Please try again later.");				
				}
				else
				{
					// With no OnError listener, the failure reaches the caller as an exception
					// instead of the method's usual default return value.
					throw new DratavoException();
				}
			}
		}

		#endregion

		/// <summary>
		/// Subscribes to the process-wide event manager, so every instance receives every server
		/// event. OnNewLog filters by server, while the change handlers act for events from any
		/// server.
		/// </summary>
		public DratavoClientConnection (DratavoConnection _connection, string _sz)
		{
			m_Connection = _connection;
			m_BackupStatus = null;
			m_EnableMessageEvent = true;
			m_sz = _sz;

			DratavoEventManager.EventManager.OnNewLog += new LogHandler(OnNewLog);
			DratavoEventManager.EventManager.RootEntryChanged += new BackupRootEventHandler (OnRootEntryChanged);
			DratavoEventManager.EventManager.FolderChanged += new BackupEventHandler (OnFolderChanged);
			DratavoEventManager.EventManager.FileChanged += new BackupEventHandler (OnFileChanged);			
		}

		/// <summary>
		/// Passes empty server, user, password and id with port 0 to the full overload and discards
		/// the status.
		/// </summary>
		public static DratavoClientConnection GetConnection ()
		{
			NetworkServerStatus status;
			return GetConnection ("", 0, "", "", "", out status);
		}

		public static DratavoClientConnection GetConnection (string _ip, ushort _port, string _id)
		{
			NetworkServerStatus status;
			return GetConnection (_ip, _port, "", "", _id, out status);
		}
		public static DratavoClientConnection GetConnection (string _ip, ushort _port, string _userName, string _password, string _id)
		{
			NetworkServerStatus status;
			return GetConnection (_ip, _port, _userName, _password, _id, out status);
		}

		/// <summary>
		/// Returns null when the connection cannot be opened. In that case the status and the
		/// server's error message are written to the log file, and the status is also handed back
		/// through the out parameter.
		/// </summary>
		public static DratavoClientConnection GetConnection (string _ip, ushort _port, string _userName, string _password, string _id, out NetworkServerStatus status)
		{
			string errorMessage = "";
			DratavoConnection conn = DratavoConnection.GetDratavoConnection (_ip, _port, _userName, _password, _id, out status, out errorMessage);

			if (conn == null)
			{
				try
				{
					LogError (new DratavoException ("Failed to open connection. Reason: " + status.ToString () + ". ErrorMessage: " + errorMessage));
				}
				catch {}
			}

			if (conn != null)
			{
				// The password is kept in the wrapper so that later reconnects can reuse it.
				return new DratavoClientConnection(conn, _password);
			}
			return null;
		}

		/// <summary>
		/// Unregisters every CDP backup server and every registered server, then clears the default
		/// by setting it to an empty id.
		/// </summary>
		public static void ResetBackupServer ()
		{
			ServerAddress[] list;
			list = ClientSettings.GetCDPBackupServerList();
			foreach (ServerAddress server in list)
			{
				ClientSettings.UnregisterCDPBackupServer(server.Id);
			}
			ServerAddress [] list1 = ClientSettings.GetRegisteredDratavoServerList();
			foreach (ServerAddress server in list1)
			{
				ClientSettings.UnregisterDratavoServer (server.Id);
			}
			ClientSettings.SetRegisteredDratavoServerAsDefault ("");
		}

		/// <summary>
		/// Clears both lists like the parameterless overload, then registers _serverAddress in both
		/// lists and makes it the default. A null address returns before anything is cleared.
		/// </summary>
		public static void ResetBackupServer (ServerAddress _serverAddress)
		{
			if (_serverAddress == null)
			{
				return;
			}

			ServerAddress[] list;
			list = ClientSettings.GetCDPBackupServerList();
			foreach (ServerAddress server in list)
			{
				ClientSettings.UnregisterCDPBackupServer(server.Id);
			}
			ClientSettings.RegisterCDPBackupServer (_serverAddress.Id, _serverAddress.Description, _serverAddress.Server, _serverAddress.Port);
			
			ServerAddress[] list1 = ClientSettings.GetRegisteredDratavoServerList();
			foreach (ServerAddress server in list1)
			{
				ClientSettings.UnregisterDratavoServer (server.Id);
			}
			ClientSettings.RegisterDratavoServer (_serverAddress.Id, _serverAddress.Description, _serverAddress.Server, _serverAddress.Port);
			ClientSettings.SetRegisteredDratavoServerAsDefault (_serverAddress.Id);
		}

		#region Impersonation 

		/// <summary>
		/// The impersonation methods share one pattern: forward the call, report a failure through
		/// OnException, and return false or null. A false or null result can therefore mean either
		/// a real answer or a reported failure.
		/// </summary>
		public bool ImpersonateClient (string _clientName)
		{
			try
			{
				return m_Connection.ImpersonateClient (_clientName);
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return false;
		}

		/// <summary>
		/// Returns null after a reported failure.
		/// </summary>
		public string GetClientName ()
		{
			try
			{
				return m_Connection.GetClientName ();
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return null;
		}

		public string GetLocalClientName ()
		{
			try
			{
				return m_Connection.GetLocalClientName();
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return null;
		}
		public bool IsImpersonated ()
		{
			try
			{
				return m_Connection.IsImpersonated ();
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return false;
		}

		public bool IsLocalClient (string _clientName)
		{
			try
			{
				return m_Connection.IsLocalClient (_clientName);
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return false;
		}

		#endregion

		#region Client Info

		/// <summary>
		/// Returns false after a reported failure, true otherwise.
		/// </summary>
		public bool UpdateClientInfo (string _description, string _emailId)
		{
			try
			{
				m_Connection.UpdateClientInfo (_description, _emailId);
			}
			catch (Exception _e)
			{
				OnException (_e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Looks up the connected client in the full list by case-insensitive name. If the name or
		/// list cannot be read, or no entry matches, it returns a placeholder built from the name
		/// alone, so the result is never null. If reading the name failed, that name is "".
		/// </summary>
		public DratavoClient GetLocalClientInfo ()
		{
			DratavoClient[] list = new DratavoClient[0];
			string clientName = "";

			try
			{
				clientName = m_Connection.GetClientName();
				list = this.GetClients();
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			for (int i = 0; i < list.Length; i++)
			{
				if (string.Compare (list[i].Name, clientName, true) == 0)
				{
					return list[i];
				}
			}
			return new DratavoClient (clientName, "", "", "");
		}

		/// <summary>
		/// Returns an empty array after a reported failure.
		/// </summary>
		public DratavoClient[] GetClientInfo ()
		{
			try
			{
				return this.GetClients();
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return new DratavoClient[0];
		}

		/// <summary>
		/// Same lookup for a given name. When nothing matches, it returns a placeholder that holds
		/// _clientName.
		/// </summary>
		public DratavoClient GetClientInfo (string _clientName)
		{
			DratavoClient[] list = new DratavoClient[0];
			try
			{
				list = this.GetClients();
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			for (int i = 0; i < list.Length; i++)
			{
				if (string.Compare (list[i].Name, _clientName, true) == 0)
				{
					return list[i];
				}
			}
			return new DratavoClient (_clientName, "", "", "");
		}

		/// <summary>
		/// Lists the names of clients on _policyName, compared ignoring case. For the default
		/// policy, clients with a null or empty policy name count too. An unknown policy gives an
		/// empty list, because GetClients is only called when the policy exists.
		/// </summary>
		public string[] GetClientsForPolicy (string _policyName)
		{
			ArrayList list = new ArrayList();
			DratavoClient[] allList = new DratavoClient[0];
			Policy policy = null;
			try
			{
				policy = m_Connection.GetPolicy (_policyName);
				if (policy != null)
				{
					allList = this.GetClients();
				}
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			for (int i = 0; i < allList.Length; i++)
			{
				// For example, while listing the default policy, a client whose PolicyName is ""
				// is included.
				if (string.Compare (_policyName, allList[i].PolicyName, true) == 0
					|| (policy.IsDefault && (allList[i].PolicyName == null || allList[i].PolicyName.Length == 0)))
				{
					list.Add (allList[i].Name);
				}
			}
			return list.ToArray (typeof(string)) as string[];
		}
		/// <summary>
		/// Returns the first disk space entry for the connected client. With no entry, or after a
		/// failure, it returns zeros labelled with the client name; that fallback calls
		/// GetClientName again outside the try.
		/// </summary>
		public StorageFreeSpace GetClientDiskspace ()
		{
			StorageFreeSpace[] list = new StorageFreeSpace[0];
			try
			{
				list = m_Connection.GetUserDiskspace (m_Connection.GetClientName());
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			if (list.Length > 0)
			{
				return list[0];
			}
			return new StorageFreeSpace (0, 0, 0, m_Connection.GetClientName());
		}

		#endregion

		#region Appliance Info

		public static string GetClientVersion()
		{
			Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			return string.Format ("{0}.{1}.{2}.{3}", ver.Major, ver.Minor, ver.Build / 100, ver.Build % 100);
		}

		/// <summary>
		/// The appliance and mail calls only write the log file on failure. They raise no OnError
		/// and attempt no reconnect.
		/// </summary>
		public TCPIPNetworkSettings GetApplianceNetworkSettings ()
		{
			try
			{
				return m_Connection.GetApplianceNetworkSettings();
			}
			catch (Exception _e)
			{
				LogError (_e);
			}
			return new TCPIPNetworkSettings();
		}

		/// <summary>
		/// A failure returns UnknownError rather than an exception.
		/// </summary>
		public TCPConnectivityStatus TestInternetConnectivity (string _url, ushort _port, int _timeout)
		{
			try
			{
				return m_Connection.TestInternetConnectivity (_url, _port, _timeout);
			}
			catch (Exception _e)
			{
				LogError (_e);
			}
			return TCPConnectivityStatus.UnknownError;
		}
		#endregion

		#region Mail Configuraion
		/// <summary>
		/// Returns false after logging any failure.
		/// </summary>
		public bool SetMailConfiguration (string _toEmail, string _fromEmail, string _fromDomain, string _mailServer, string _userName, string _password)
		{
			try
			{
				m_Connection.SetMailConfiguration (_toEmail, _fromEmail, _fromDomain, _mailServer, _userName, _password);
			}
			catch (Exception _e)
			{
				LogError (_e);
				return false;
			}
			return true;
		}
		public EMailSettings GetMailConfiguration ()
		{
			try
			{
				return m_Connection.GetMailConfiguration();
			}
			catch (Exception _e)
			{
				LogError (_e);
			}

			return new EMailSettings();
		}

		public bool TestMailConfiguration ()
		{
			try
			{
				m_Connection.TestMailConfiguration();
			}
			catch (Exception _e)
			{
				LogError (_e);
				return false;
			}
			return true;
		}

		#endregion

		#region Registration

		/// <summary>
		/// Opens a temporary connection only to ask the question, then closes it. If no connection
		/// is returned, the call on it throws inside the try, so that case, like any other failure,
		/// returns false.
		/// </summary>
		public static bool IsRegistered (string _ip, ushort _port, string _id)
		{
			try
			{
				DratavoConnection conn = DratavoConnection.GetDratavoConnection (_ip, _port, _id);
				bool isRegister = conn.IsRegistered ();
				conn.Close ();
				return isRegister;
			}
			catch (Exception _e)
			{
				LogError (_e);
			}
			return false;		
		}
		public bool IsRegistered ()
		{
			try
			{
				return m_Connection.IsRegistered ();
			}
			catch (Exception _e)
			{
				LogError (_e);
			}
			return false;		
		}

		/// <summary>
		/// There is no try here, so an exception from the connection reaches the caller directly;
		/// GetServerVersion behaves the same.
		/// </summary>
		public string GetServerDescription ()
		{
			return m_Connection.Description;
		}

		public ServerVersion GetServerVersion ()
		{
			return m_Connection.GetServerVersion ();
		}

		/// <summary>
		/// After a failure, returns zeros labelled with the server description.
		/// </summary>
		public StorageFreeSpace GetServerDiskspace ()
		{
			try
			{
				return m_Connection.GetBackupServerDiskspace();
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			return new StorageFreeSpace (0, 0, 0, m_Connection.Description);
		}

		/// <summary>
		/// Uses the first entry of the server chain. With no entry, or after a failure, the first
		/// two amounts are ulong.MaxValue, unlike the zeros used by GetServerDiskspace.
		/// </summary>
		public StorageFreeSpace GetOffsiteDiskspace ()
		{
			StorageFreeSpace[] list = new StorageFreeSpace[0];
			try
			{
				list = m_Connection.GetBackupServerChainDiskspace();
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			if (list.Length > 0)
			{
				return list[0];
			}
			return new StorageFreeSpace (ulong.MaxValue, ulong.MaxValue, 0, m_Connection.Description);
		}

		/// <summary>
		/// Saves this connection's id, description, server and port in the client settings. It adds
		/// to the registered list without clearing it first.
		/// </summary>
		public void RegisterDratavoServer ()
		{

			ClientSettings.RegisterDratavoServer (
				m_Connection.Id, 
				m_Connection.Description, 
				m_Connection.Server, 
				m_Connection.Port);

		}
		#endregion

		#region Encryption Key

		/// <summary>
		/// Writes each byte as two uppercase hex digits, with _separator before every
		/// _groupBytesSize-th byte. Adding 0x30 maps 0–9 to '0'–'9', and adding 0x37 maps 10–15 to
		/// 'A'–'F'. For example, bytes 1F A0 05 3C 77 with '-' and 4 give "1FA0053C-77". A zero
		/// separator or zero group size turns grouping off, and null or empty input gives "".
		/// </summary>
		private static string ConvertToHexa (byte[] _bytes, char _separator, byte _groupBytesSize)
		{
			if (_bytes == null || _bytes.Length == 0)
			{
				return "";
			}
			// A capacity of 3 characters per byte covers the two digits plus a possible separator.
			StringBuilder sb = new StringBuilder (_bytes.Length * 3);
			char[] hexa = new char[2];
			for (int i = 0; i < _bytes.Length; i++)
			{
				/* Seperate the four bits high and low, and convert them into hex characters.*/

				if (_groupBytesSize > 0 && _separator > '\x0000' 
					&& i > 0 && (i % _groupBytesSize) == 0)
				{
					sb.Append (_separator);
				}
				hexa[0] = (char)((_bytes[i] >> 4) & 0x0F);
				hexa[1] = (char)(_bytes[i] & 0x0F);
				hexa[0] += ((hexa[0] >= 0xA) ? (char)0x37 : (char)0x30);
				hexa[1] += ((hexa[1] >= 0xA) ? (char)0x37 : (char)0x30);
				sb.Append (hexa);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Reverses ConvertToHexa: it removes every _separator, then reads digit pairs, high nibble
		/// first, in either case. For example, "1fa0-053C" becomes 1F A0 05 3C. An odd digit count
		/// or any non-hex character throws ArgumentException. Null input returns null, and an empty
		/// string gives an empty array.
		/// </summary>
		private static byte[] ConvertHexaToString (string _hexa, char _separator)
		{
			byte[] output = null;
			if (_hexa == null)
			{
				return output;
			}
			if (_separator > '\x0000')
			{
				_hexa = _hexa.Replace (string.Format ("{0}", _separator), "");
			}

			if (_hexa.Length % 2 == 1)
			{
				throw new ArgumentException();
			}

			output = new byte[_hexa.Length / 2];
			char byte0, byte1;
			//Convert to the contents of bytes in four high and low. If the number of input characters is odd, an exception is thrown.

			for (int i = 0, j = 0; i < _hexa.Length; )
			{
				byte0 = _hexa[i++];
				byte1 = _hexa[i++];
				if ('0' <= byte0 && byte0 <= '9')
				{
					byte0 -= '0';
				}
				else if ('A' <= byte0 && byte0 <= 'F')
				{
					// 'A' - 10 is 55, so 'A' (65) becomes 10 and 'F' becomes 15. The lowercase
					// branch does the same starting from 'a'.
					byte0 -= (char)('A' - 10);
				}
				else if ('a' <= byte0 && byte0 <= 'f')
				{
					byte0 -= (char)('a' - 10);
				}
				else
				{
					throw new ArgumentException();
				}

				if ('0' <= byte1 && byte1 <= '9')
				{
					byte1 -= '0';
				}
				else if ('A' <= byte1 && byte1 <= 'F')
				{
					byte1-= (char)('A' - 10);
				}
				else if ('a' <= byte1 && byte1 <= 'f')
				{
					byte1-= (char)('a' - 10);
				}
				else
				{
					throw new ArgumentException();
				}
				// Joins the two nibbles; for example, 'A' and '0' give (10 << 4) | 0 = 0xA0.
				output[j++] = (byte) ((byte0 << 4) | byte1);
			}
			return output;
		}

		/// <summary>
		/// Reads key slot 0 and shows it as dash-separated groups of four bytes, the form that
		/// SetEncryptionKey parses back.
		/// </summary>
		public string GetEncryptionKey ()
		{
			try 
			{
				return DratavoClientConnection.ConvertToHexa (m_Connection.GetEncryptionKey(0), '-', 4);
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			return "";
		}

		/// <summary>
		/// The action enum is sent as its byte value. A badly formed key throws ArgumentException
		/// during parsing, which is reported and returns false.
		/// </summary>
		public bool SetEncryptionKey (CryptoAction _action, string _key)
		{
			try
			{
				m_Connection.SetEncryptionKey (0,
					(byte)_action, DratavoClientConnection.ConvertHexaToString(_key, '-'));
			}
			catch (Exception _e)
			{
				OnException(_e);
				return false;
			}
			return true;

		}

		public bool RemoveEncryptionKey ()
		{
			try
			{
				m_Connection.SetEncryptionKey (0, 2, new byte[0]);
			}
			catch (Exception _e)
			{
				OnException(_e);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The server generates the key. It is returned in the same grouped hex form as
		/// GetEncryptionKey, or as "" after a failure.
		/// </summary>
		public string GenerateEncryptionKey ()
		{
			try
			{
				return DratavoClientConnection.ConvertToHexa (m_Connection.GenerateEncryptionKey(0), '-', 4);
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return "";
		}

		#endregion
		#region Connection Properties

		/// <summary>
		/// These properties read through m_Connection, so after a reconnect they reflect the new
		/// connection object.
		/// </summary>
		public string ServerName
		{
			get { return m_Connection.Id; }
		}

		public string ServerDescription
		{
			get { return m_Connection.Description; }
		}

		public string Server
		{
			get { return m_Connection.Server; }
		}

		public ushort ServerPort
		{
			get { return m_Connection.Port; }
		}

		public string UserName
		{
			get { return m_Connection.UserName; }
		}

		/// <summary>
		/// Admin is decided by the user name alone, "admin" in any case. The folder methods below
		/// check this flag before ClientUtility.isFolderRestricted.
		/// </summary>
		public bool IsAdmin
		{
			get { return string.Compare(m_Connection.UserName, "admin", true) == 0; }
		}
		#endregion
		#region Connection

		/// <summary>
		/// Executing counts as connected, as well as Open.
		/// </summary>
		public bool IsConnected ()
		{
			try
			{
				DratavoConnectionState state = m_Connection.GetConnectionState();
				return state == DratavoConnectionState.Open
					|| state == DratavoConnectionState.Executing;
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			return false;
		}

		/// <summary>
		/// Locks this instance so that two callers cannot both replace m_Connection. Open or
		/// Executing returns true at once. Closed returns false unless _reopenClosedConnection is
		/// set, and any other state reconnects. The new connection uses the old server, port, user
		/// and id with _value as the password, then replaces m_Connection. Every exception is
		/// swallowed and gives false.
		/// </summary>
		public bool RefreshConnection (string _value, bool _reopenClosedConnection)
		{
			try
			{
				lock (this)
				{
					// GetConnectionState reports errors through OnException, which calls back into
					// this method. A C# lock is reentrant on the same thread, so that call does
					// not block.
					DratavoConnectionState state = GetConnectionState();
					DratavoClientConnection con = this;

					if (state == DratavoConnectionState.Open
						|| state == DratavoConnectionState.Executing)
					{
						return true;
					}

					if (false == _reopenClosedConnection && state == DratavoConnectionState.Closed)
					{
						return false;
					}
					
					DratavoConnection oldConn = con.m_Connection;
					DratavoConnection newConn = DratavoConnection.GetDratavoConnection (
						oldConn.Server, oldConn.Port, oldConn.UserName, _value, oldConn.Id);

					if (newConn != null)
					{
						// A new login starts as its own client. Impersonating the previous client
						// name keeps later calls acting for the same client after the reconnect.
						if (String.Compare (con.m_Connection.GetClientName(), newConn.GetClientName (), true) != 0)
						{
							newConn.ImpersonateClient (con.m_Connection.GetClientName());
						}
						con.m_Connection = newConn;
					}

					// The old connection is closed whether or not a replacement was made. If
					// reopening failed, m_Connection still points at this closed object.
					oldConn.Close();
					return newConn != null;
				}
			}
			catch 
			{
			}
			return false;
		}

		/// <summary>
		/// A failure to read the state counts as Broken.
		/// </summary>
		public DratavoConnectionState GetConnectionState ()
		{
			try
			{
				return m_Connection.GetConnectionState();
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return DratavoConnectionState.Broken;
		
		}

		/// <summary>
		/// Raises Close with status 0 even when closing failed.
		/// </summary>
		public void CloseConnection ()
		{
			try
			{
				m_Connection.Close ();
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			if (Close_Event != null)
			{
				Close_Event (0);
			}
		}
		#endregion

		#region Message Log

		/// <summary>
		/// The pending file count comes from the local log kept for this server's id, and the
		/// folder and file counts come from the server. All three are zeroed first, so a failure
		/// leaves zeros and returns false.
		/// </summary>
		public bool GetFolderCount (ref ulong folderCount, ref ulong fileCount, ref ulong pendingFileCount)
		{
			try
			{
				folderCount = 0;
				fileCount = 0;
				pendingFileCount = 0;
				pendingFileCount = DratavoLog.GetPendingFilesCount (m_Connection.Id);
				return this.m_Connection.GetFolderCount (ref folderCount, ref fileCount);
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			return false;
		}

		/// <summary>
		/// Returns the cached status whatever _path is, until a change event clears the cache. A
		/// failed read caches nothing and returns an empty BackupStatus.
		/// </summary>
		public BackupStatus GetCurrentStatus (string _path)
		{
			BackupStatus status = this.m_BackupStatus;
			if (status != null)
			{
				return status;
			}
			try
			{
				status = m_Connection.GetFolderStatus (_path);
				m_BackupStatus = status;
				return status;
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			return new BackupStatus();
		}

		/// <summary>
		/// Returns an empty array; messages reach listeners only through MessageLogChanged.
		/// </summary>
		public manager.MessageLogInfo[] GetMessageLog ()
		{
			return new manager.MessageLogInfo[0];
		}

		public void ClearMessageLog ()
		{
		}
		#endregion

		#region Server Info

		/// <summary>
		/// Returns null after a reported failure.
		/// </summary>
		public ServerInfo GetServerInfo ()
		{
			try
			{
				return m_Connection.GetServerInfo ();
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			return null;
		}

		/// <summary>
		/// Argument-validation codes are returned without going through OnException, so the caller
		/// can mark the bad field. Any other failure is reported and becomes ERR_UNKNOWN.
		/// </summary>
		public DratavoErrorCode UpdateServerInfo (ServerInfo _serverInfo)
		{
			try
			{
				try
				{
					m_Connection.UpdateServerInfo (_serverInfo);
					return DratavoErrorCode.ERR_NOERROR;
				}
				catch (DratavoException _e)
				{
					if (_e.ErrorCode == DratavoErrorCode.ERR_EXC_ARGUMENT
						|| _e.ErrorCode == DratavoErrorCode.ERR_EXC_OUTOFRANGE)
					{
						return _e.ErrorCode;
					}

					// throw keeps the original stack for the log entry that OnException writes.
					throw;
				}
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			return DratavoErrorCode.ERR_UNKNOWN;
		}

		public bool ResetServerAdminPassword ()
		{
			try
			{
				m_Connection.ResetServerAdminPassword ();
				return true;
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			return false;
			
		}

		/// <summary>
		/// An empty array stands both for no ports and for a reported failure.
		/// </summary>
		public ushort[] GetParentTCPConnectionPorts ()
		{
			try
			{
				return m_Connection.GetParentTCPConnectionPorts ();
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return new ushort[0];
		}

		public bool SetParentTCPConnectionPorts (ushort[] _port)
		{
			try
			{
				m_Connection.SetParentTCPConnectionPorts (_port);
				return true;
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return false;			
		}

		#endregion

		#region client info

		/// <summary>
		/// Returns null after a reported failure.
		/// </summary>
		public CDPServerProcesses GetApplianceStatus ()
		{
			try
			{
				return m_Connection.GetApplianceStatus();
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return null;
		}
		public bool AddClient (string _clientName)
		{
			try
			{
				m_Connection.AddClient (_clientName);
			}
			catch (Exception _e)
			{
				OnException(_e);
				return false;
			}

			return true;
		}

		public bool DeleteAllClients ()
		{
			try
			{
				m_Connection.DeleteClient ("");
			}
			catch (Exception _e)
			{
				OnException(_e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Removes the connected client and its backups. The name must match the connected client,
		/// ignoring case, or ArgumentException is reported. Backup data for all paths is deleted
		/// first, with progress. Only when that is not aborted are the client's application roots
		/// cleared, its policy reset to none and the client record removed. An abort after some
		/// files were deleted keeps the client and cleans up the partial entries.
		/// </summary>
		public DratavoErrorCode DeleteClient (string _clientName, manager.BackupRootDeleteEventHandler _eventHandler)
		{
			int i = 0;
			bool aborted = false;
			bool anyFileDeleted = false;

			try
			{
				if (string.Compare (m_Connection.GetClientName(), _clientName, true) != 0)
				{
					throw new ArgumentException ("_clientName");
				}

				// Delete returns true when the handler aborted. anyFileDeleted tells whether any
				// file was removed before that.
				aborted = Delete (m_Connection.GetAllPaths(), _eventHandler, out anyFileDeleted);

				if (false == aborted)
				{
					BackupItem[] list = m_Connection.ReadBackupEntry ("", "", (byte)0);
					PathName[] folders = new PathName[list.Length];

					for (i = 0; i < list.Length; i++)
					{
						folders[i] = new PathName (list[i].FolderPathName, list[i].FileNamePattern);
					}
					// Entries and applications are removed before the policy is reset and the
					// client record deleted, so a failure midway leaves a client that still
					// exists.
					SetClientApplications (null, folders);
					m_Connection.UpdateClientPolicy (_clientName, "");
					m_Connection.DeleteClient (_clientName);
				}
				else if (anyFileDeleted)
				{
					m_Connection.DeleteAbortedBackupEntries();
				}
			}
			catch (Exception _e)
			{
				this.OnException(_e);
				// Partial deletions are also cleaned up on error. A failure in that cleanup is
				// ignored, so the original error is the one reported.
				if (anyFileDeleted)
				{
					try
					{
						m_Connection.DeleteAbortedBackupEntries();
					}
					catch {}
				}
				if (_eventHandler != null)
				{
					// The Error notification carries the error code in the last argument instead
					// of a count.
					_eventHandler (manager.CDPResource.Error, "", 1, _e is DratavoException ? 
						(int)(_e as DratavoException).ErrorCode : (int)DratavoErrorCode.ERR_UNKNOWN);
				}
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}
			finally
			{
				// The final None notification, with 1 of 1, is sent on every path, including after
				// an Error notification.
				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.None, "", 1, 1);
				}
			}

			return DratavoErrorCode.ERR_NOERROR;
		}

		public bool RenameClient (string _clientName, string _newClientName)
		{
			try
			{
				m_Connection.RenameClient (_clientName, _newClientName);
			}
			catch (Exception _e)
			{
				OnException(_e);
				return false;
			}

			return true;
		}

		public bool ResetClientCookie (string _clientName)
		{
			try
			{
				m_Connection.ResetClientCookie (_clientName);
			}
			catch (Exception _e)
			{
				OnException(_e);
				return false;
			}

			return true;
		}
		#endregion

		#region Policies
		/// <summary>
		/// Converts server byte quotas to whole GB in place, truncating, so 1610612736 bytes (1.5
		/// GB) becomes 1. The same object is returned, and null passes through.
		/// </summary>
		private static Policy PreparePolicy (Policy _policy)
		{
			if (_policy != null)
			{
				_policy.LocalQuota /= GB_BYTES;
				_policy.OffsiteQuota /= GB_BYTES;
			}
			
			return _policy;
		}

		/// <summary>
		/// Returns only the non-default policies, sorted, with quotas in GB; GetDefaultPolicy
		/// returns the default one. After a failure the list is empty.
		/// </summary>
		public Policy[] GetPolicies ()
		{
			ArrayList filteredList = new ArrayList();
			Policy[] list = new Policy[0];

			try
			{
				list = m_Connection.GetPolicies();
				Array.Sort (list);
			}
			catch (Exception _e)
			{
				OnException(_e);
			}

			for (int i = 0; i < list.Length; i++)
			{
				list [i] = PreparePolicy (list[i]);
				if (false == list[i].IsDefault)
				{
					filteredList.Add (list[i]);
				}
			}

			return filteredList.ToArray (typeof (Policy)) as Policy[];
		}

		/// <summary>
		/// Returns null when the policy is missing or after a failure. Quotas are in GB.
		/// </summary>
		public Policy GetPolicy (string _name)
		{
			try
			{
				return PreparePolicy (m_Connection.GetPolicy(_name));
			}
			catch (Exception _e)
			{
				OnException(_e);
			}

			return null;
		}

		public Policy GetPolicy (ulong _id)
		{
			try
			{
				return PreparePolicy (m_Connection.GetPolicy(_id));
			}
			catch (Exception _e)
			{
				OnException(_e);
			}

			return null;
		}

		/// <summary>
		/// When the server has no default policy, this creates one named "Default Policy" with 80
		/// GB quotas through AddPolicy, which converts them to bytes on a copy. The returned object
		/// still holds the GB values and is returned whatever AddPolicy's result.
		/// </summary>
		public Policy GetDefaultPolicy ()
		{
			try
			{
				Policy p = PreparePolicy (m_Connection.GetDefaultPolicy());

				if (p == null)
				{
					p = new Policy();
					p.Name = "Default Policy";
					p.IsDefault = true;
					p.LocalQuota = 80;
					p.OffsiteQuota = 80;
					AddPolicy (p, true, null);
				}

				return p;
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return null;
		}

		/// <summary>
		/// Returns the connected client's policy with quotas in GB, or null after a failure.
		/// </summary>
		public Policy GetClientPolicy ()
		{
			try
			{
				return PreparePolicy (m_Connection.GetClientPolicy());
			}
			catch (Exception _e)
			{
				OnException(_e);
			}

			return null;
		}

		/// <summary>
		/// Reconciles the impersonated client's entries with _newPolicy. A policy-owned entry
		/// (PolicyId &gt; 0) is removed when it is a folder root missing from the new policy's
		/// roots, or when its application is provided neither by the client nor by the new policy.
		/// With _delete, the backup data and entries of these removed entries are deleted.
		/// Otherwise they are kept as the client's own entries with PolicyId 0.
		/// </summary>
		private bool RefreshPolicyModification (Policy _newPolicy, bool _delete, 
			manager.BackupRootDeleteEventHandler _eventHandler)
		{
			BackupItem [] list = new BackupItem[0];
			BackupItem [] removedList = new BackupItem[0];
			string [] allClientApps = new string[0];
			ArrayList excludedList = new ArrayList();
			ArrayList removedAppList = new ArrayList();
			ArrayList updatedList = new ArrayList();
			ApplicationBackupItem[] oldList = new ApplicationBackupItem [0];

			try
			{
				list = m_Connection.ReadBackupEntry ("", "", (byte)0);
				// Roots are sorted in place on _newPolicy so that BinarySearch below can find
				// matches. This reorders the caller's policy object.
				Array.Sort (_newPolicy.Roots);

				for (int i = 0; i < list.Length; i++)
				{
					// Collects the application ids of policy-owned entries.
					if (list[i].PolicyId > 0 && list[i].Application.Length > 0)
					{
						excludedList.Add (list[i].Application);
					}
				}
				if (excludedList.Count > 0)
				{
					// Sorts without case, then drops adjacent equal ids; for example, App, APP, B
					// becomes App, B.
					excludedList.Sort (new CaseInsensitiveComparer());
					for (int i = 1; i < excludedList.Count; i ++)
					{
						if (string.Compare ((string)excludedList[i - 1], (string)excludedList[i], true) == 0)
						{
							excludedList.RemoveAt (i);
							i--;
						}
					}

					// The ids the client still has, either on its own or through the new policy;
					// entries for these ids stay.
					oldList = m_Connection.GetClientApplications();
					removedAppList.Clear();
					for (int i = 0; i < oldList.Length; i++)
					{
						removedAppList.Add (oldList[i].Id);
					}
					for (int i = 0; i < _newPolicy.Applications.Length; i++)
					{
						removedAppList.Add (_newPolicy.Applications[i].Id);
					}

					allClientApps = new string [removedAppList.Count];
					for (int i = 0; i < allClientApps.Length; i++)
					{
						allClientApps [i] = (string)removedAppList[i];
					}

					removedAppList.Clear();
					Array.Sort (allClientApps, new CaseInsensitiveComparer());

					// After this loop, excludedList holds only the applications dropped by the
					// policy change. It stays sorted, which the BinarySearch below needs.
					for (int i = 0; i < excludedList.Count; i++)
					{
						if (Array.BinarySearch (allClientApps, excludedList[i], new CaseInsensitiveComparer()) >= 0)
						{
							excludedList.RemoveAt (i);
							i--;
						}
					}
				}

				for (int i = 0; i < list.Length; i++)
				{
					if (list[i].PolicyId > 0)
					{
						if (list[i].Application.Length == 0)
						{
							// Folder roots that are no longer among the new policy's roots are
							// removed.
							if (Array.BinarySearch (_newPolicy.Roots, list[i]) < 0)
							{
								removedAppList.Add (list[i]);
							}
						}
						else if (excludedList.BinarySearch (list[i].Application, new CaseInsensitiveComparer()) >= 0)
						{
							removedAppList.Add (list[i]);
						}
					}
				}

				removedList = removedAppList.ToArray (typeof(BackupItem)) as BackupItem[];

				if (removedList.Length > 0)
				{
					if (_delete)
					{
						PathName [] backupRoots = new PathName[removedList.Length];
						for (int i = 0; i < removedList.Length; i++)
						{
							backupRoots[i] = new PathName (removedList[i].FolderPathName, removedList[i].FileNamePattern);
						}

						Array.Sort (backupRoots);
						// The server's dangling paths for these roots are deleted, with progress,
						// before the entries themselves.
						PathNames danglingPaths = GetDanglingPaths(backupRoots);
						
						manager.BackupRootDeleteEventHandler eventHandler = _eventHandler;
						bool aborted = false;

						// Delete's return value is its abort flag. The variable named aborted
						// receives Delete's out flag, which reports whether any file was deleted.
						// If not aborted, the entries are deleted; if aborted, the entries of the
						// partial deletion are cleaned up.
						if (false == this.Delete (danglingPaths, eventHandler, out aborted))
						{
							m_Connection.DeleteBackupEntries(backupRoots);
						}
						else
						{
							m_Connection.DeleteAbortedBackupEntries();
						}
					}
					else
					{
						updatedList.Clear();
						// Each removed entry is handed to the client. Non-file-system application
						// entries keep their application, and exclusions are dropped. Pattern
						// entries that are not AutoAddition become a whole-folder entry. Every
						// other entry just loses its policy and application.
						foreach (BackupItem item in removedList)
						{
							ApplicationBackupItem appItem = (item.Application.Length == 0) ? null
							 : ApplicationBackupItem.getApplicationBackupItem (item.Application);

							if (appItem != null && (appItem.BackupApplication.IsFileSystemDataBackup == false))
							{
								m_Connection.UpdateBackupEntry (item.FolderPathName, item.FileNamePattern,
									item.DataType, item.BackupType, item.IsExclusion, item.IsActive,
									0, item.Application);
							}
							else if (item.IsExclusion)
							{
								updatedList.Add (new PathName (item.FolderPathName, item.FileNamePattern));
							}
							else if (item.FileNamePattern.Length > 0 && item.BackupType != BackupType.AutoAddition)
							{
								// For example, a policy entry for folder D:\Data with pattern
								// *.doc becomes a client entry for all of D:\Data, and the *.doc
								// entry is deleted below.
								m_Connection.UpdateBackupEntry (item.FolderPathName, "",
									item.DataType, item.BackupType, item.IsExclusion, item.IsActive,
									0, "");
								updatedList.Add (new PathName (item.FolderPathName, item.FileNamePattern));
							}
							else
							{
								m_Connection.UpdateBackupEntry (item.FolderPathName, item.FileNamePattern,
									item.DataType, item.BackupType, item.IsExclusion, item.IsActive,
									0, "");
							}
						}

						if (updatedList.Count > 0)
						{
							m_Connection.DeleteBackupEntries (updatedList.ToArray (typeof(PathName)) as PathName[]);
						}

						// Dropped non-file-system applications are added to the client's own list,
						// so the entries kept above still have an owning application. The list is
						// saved only when something was added.
						if (excludedList.Count > 0)
						{
							updatedList.Clear();
							updatedList.AddRange (oldList);

							for (int i = 0; i < excludedList.Count; i++)
							{
								ApplicationBackupItem appItem = ApplicationBackupItem.getApplicationBackupItem (excludedList[i] as string);

								if (appItem != null && (appItem.BackupApplication.IsFileSystemDataBackup == false))
								{
									updatedList.Add (appItem);
								}
							}
							if (updatedList.Count > oldList.Length)
							{
								oldList = updatedList.ToArray (typeof(ApplicationBackupItem)) as ApplicationBackupItem[];
								this.SetClientApplications (oldList, null);
							}
						}
					}
				}
			}

			catch (Exception)
			{
				// Only when entries were selected for removal: the connection is reopened in case
				// the failure broke it, partial entries are cleaned up, and the original exception
				// is rethrown.
				if (removedList.Length > 0)
				{
					RefreshConnection (m_sz, true);
					try { m_Connection.DeleteAbortedBackupEntries(); } catch {}
				}
				throw;
			}
			return true;
		}

		/// <summary>
		/// Runs the single-client reconciliation for each client by impersonating each in turn. A
		/// failure for one client stops the remaining ones, and finally restores the original
		/// identity.
		/// </summary>
		private bool RefreshPolicyModification (string[] _clients, Policy _newPolicy, bool _delete, 
			manager.BackupRootDeleteEventHandler _eventHandler)
		{
			string originalClient = "";
			try
			{
				originalClient = m_Connection.GetClientName();
				for (int i = 0; i < _clients.Length; i++)
				{
					m_Connection.ImpersonateClient (_clients[i]);
					RefreshPolicyModification (_newPolicy, _delete, _eventHandler);
				}
			}
			finally
			{
				// An empty original name means GetClientName itself failed, so there is no
				// identity to restore.
				if (originalClient.Length > 0)
				{
					m_Connection.ImpersonateClient (originalClient);
				}
			}
			return true;
		}

		/// <summary>
		/// Saves a policy after reconciling its clients. Quotas arrive in GB and are converted to
		/// bytes on a copy. Progress, errors and the final None notification go to _eventHandler.
		/// On failure the method returns the Dratavo error code, or ERR_UNKNOWN for other
		/// exceptions.
		/// </summary>
		public DratavoErrorCode AddPolicy (Policy _policy, bool _delete, manager.BackupRootDeleteEventHandler _eventHandler)
		{
			try
			{
				//The caller might pass the _policy: it should not be tempered.
				Policy policy = _policy.Clone();
				// For example, a LocalQuota of 80 becomes 85899345920 bytes.
				policy.LocalQuota *= GB_BYTES;
				policy.OffsiteQuota *= GB_BYTES;

				// Clients on this policy, and for the default policy also clients with no policy,
				// have their backup entries reconciled before the policy itself is saved.
				// A new policy (Id 0) has none: the clients of another policy of its name are not its own.
				string [] clients = (_policy.Id == 0) ? new string[0] : this.GetClientsForPolicy(_policy.Name);
				if (clients.Length > 0)
				{
					this.RefreshPolicyModification (clients, policy, _delete, _eventHandler);
				}
				// The policy is saved only after its clients are reconciled, so a reconciliation
				// failure leaves it unsaved.
				m_Connection.AddPolicy (policy);

			}
			catch (Exception _e)
			{
				OnException(_e);

				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.Error, "", 1, _e is DratavoException ? 
						(int)(_e as DratavoException).ErrorCode : (int)DratavoErrorCode.ERR_UNKNOWN);
				}
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}

			if (_eventHandler != null)
			{
				_eventHandler (manager.CDPResource.None, "", 1, 1);
			}
			return DratavoErrorCode.ERR_NOERROR;
		}

		/// <summary>
		/// Clients of the deleted policy are reconciled against the default policy before the
		/// delete. The default policy comes straight from the connection, so its quotas stay in
		/// bytes; reconciliation reads only its roots and applications.
		/// </summary>
		public DratavoErrorCode DeletePolicy (string _name, bool _delete, manager.BackupRootDeleteEventHandler _eventHandler)
		{
			try
			{
				Policy defPolicy = null;
				string [] clients = this.GetClientsForPolicy(_name);
				if (clients.Length > 0)
				{
					defPolicy = m_Connection.GetDefaultPolicy();
					this.RefreshPolicyModification (clients, defPolicy, _delete, _eventHandler);
				}
				m_Connection.DeletePolicy (_name);
			}
			catch (Exception _e)
			{
				OnException(_e);
				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.Error, "", 1, _e is DratavoException ? 
						(int)(_e as DratavoException).ErrorCode : (int)DratavoErrorCode.ERR_UNKNOWN);
				}
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}

			if (_eventHandler != null)
			{
				_eventHandler (manager.CDPResource.None, "", 1, 1);
			}
			return DratavoErrorCode.ERR_NOERROR;
		}

		/// <summary>
		/// Impersonates the client, reconciles its entries with the target policy, then assigns
		/// that policy; an empty policy name means the default policy. The Error notification is
		/// sent before finally restores the original identity.
		/// </summary>
		public DratavoErrorCode UpdateClientPolicy (string _clientName, string _policyName, bool _delete, manager.BackupRootDeleteEventHandler _eventHandler)
		{
			string originalClient = "";

			try
			{
				originalClient = m_Connection.GetClientName();
				m_Connection.ImpersonateClient (_clientName);
				Policy p = (_policyName.Length == 0) ? m_Connection.GetDefaultPolicy() : m_Connection.GetPolicy (_policyName);
				this.RefreshPolicyModification (p, _delete, _eventHandler);
				m_Connection.UpdateClientPolicy (_clientName, p.Name);
			}
			catch (Exception _e)
			{
				OnException(_e);
				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.Error, "", 1, _e is DratavoException ? 
						(int)(_e as DratavoException).ErrorCode : (int)DratavoErrorCode.ERR_UNKNOWN);
				}
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}
			finally
			{
				if (originalClient.Length > 0)
				{
					m_Connection.ImpersonateClient (originalClient);
				}
			}

			if (_eventHandler != null)
			{
				_eventHandler (manager.CDPResource.None, "", 1, 1);
			}
			return DratavoErrorCode.ERR_NOERROR;
		}
		#endregion
		#region Folders and Files

		/// <summary>
		/// On a nodal appliance, owners are read straight from the database so that child owners
		/// can be named by their parent chain. If anything there fails, the plain server list is
		/// used instead. On other installations the server list is returned as is, and an empty
		/// array is returned after a failure.
		/// </summary>
		public DratavoClient[] GetClients ()
		{
			try
			{
				DratavoClient[] list = new DratavoClient[0];

				if (DratavoClientConnection.IsNodalAppliance)
				{
					try
					{
						DataTable dataTable = this.GetRecordSet ("select o.name, o.description, o.email, p.name as policyName, o.ownerId, o.ownerParent from Owner o left outer join Policy p on o.policyId = p.policyId", "Owner");
						Hashtable list1 = new Hashtable ();
						// Scratch stack for one owner's ancestor chain; index 0 is the owner
						// itself.
						DratavoClient [] clients = new DratavoClient[32];
						list = new DratavoClient[dataTable.Rows.Count];

						for (int i = 0; i < dataTable.Rows.Count; i++)
						{
							list[i] = new DratavoClient (
								(string)dataTable.Rows[i][0], 
								dataTable.Rows[i].IsNull(1) ? "" : (string)dataTable.Rows[i][1],
								dataTable.Rows[i].IsNull(2) ? "" : (string)dataTable.Rows[i][2], 
								dataTable.Rows[i].IsNull(3) ? "" : (string)dataTable.Rows[i][3], 
								dataTable.Rows[i].IsNull (4) ? 0 : (ulong)dataTable.Rows[i][4],
								dataTable.Rows[i].IsNull (5) ? 0 : (ulong)dataTable.Rows[i][5] );
							// Indexes owners by id so the parent walk below can look up each
							// ParentId.
							list1[list[i].Id] = list[i];
						}
						for (int i = 0; i < list.Length; i++)
						{
							int j = 0;
							clients[j++] = list[i];

							// Walks up the parents until none is found, or until an ancestor's
							// name already holds a backslash because it was prefixed earlier in
							// this loop.
							while ((clients[j] = list1[clients[j-1].ParentId] as DratavoClient) != null)
							{
								if (clients[j++].Name.IndexOf ('\\') >= 0)
								{
									break;
								}
							}
	
							// Prefixes names from the topmost ancestor down. Rows a, b (parent a)
							// and c (parent b), in that order: b becomes "a\b", and for c the walk
							// stops at b, which holds a backslash, so c becomes "a\b\c".
							for (int k = j - 2; 0 <= k; k--)
							{
								clients[k].Name = clients[k+1].Name + "\\" + clients[k].Name;
							}
						}
						// Sorts with DratavoClient's own ordering.
						Array.Sort (list);
					}
					catch
					{
						// Also reached when GetRecordSet returned null after reporting its error,
						// because reading Rows then throws.
						list = m_Connection.GetClients ();
					}
				}
				else
				{
					list = m_Connection.GetClients ();
				}
				
				return list;
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			return new DratavoClient[0];
		}

		public string[] GetDratavoClients ()
		{
			try
			{
				DratavoClient[] list = GetClients();
				string[] list1 = new string[list.Length];
				
				for (int i = 0; i < list.Length; i++)
				{
					list1[i] = list[i].Name;
				}
				return list1;
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return new string[0];
		}

		/// <summary>
		/// Contacts are all clients except the connected one.
		/// </summary>
		public manager.Contact[] GetDratavoClientContacts()
		{
			try
			{
				DratavoClient[] list = this.GetClients();
				ArrayList list1 = new ArrayList();
				string sender = m_Connection.GetClientName();

				for (int i = 0; i < list.Length; i++)
				{
					if (string.Compare (sender, list[i].Name, true) != 0)
					{
						list1.Add (new manager.Contact (list[i].Name, list[i].EmailId, false));
					}
				}
				return list1.ToArray (typeof(manager.Contact)) as manager.Contact[];
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return new manager.Contact[0];
		}

		/// <summary>
		/// Static and without a catch. The directory must exist, and the file name, used as a
		/// search pattern, must match at least one file; a name with wildcards therefore tests for
		/// any match.
		/// </summary>
		public static bool IsFileExist (string _path)
		{
			return Directory.Exists (DratavoConnection.GetDirectoryName (_path))
				&& Directory.GetFiles (Path.GetDirectoryName (_path) , Path.GetFileName (_path)).Length > 0;
		}

		/// <summary>
		/// Turns backup entries into display items. Entries equal under BackupItemAppComparer are
		/// merged, staying editable only if all are editable and taking the highest policy id. Each
		/// remaining entry becomes a folder, a file with revisions, or a folder carrying a file
		/// pattern. Unless _removeFilePattern is set, folder items for the same path are merged and
		/// their patterns combined.
		/// </summary>
		public manager.BackupDir[] GetRootDirectories (BackupItem[] _list, bool _removeFilePattern, bool _expandPattern)
		{
			int i, j;
			string absolutePath;
			bool isEdit;
			ulong policyId;
            char [] pathSeparators = { '*', '?' };


			ArrayList folderList = new ArrayList();
			ArrayList list = new ArrayList();
			list.AddRange (_list);

			// Wildcard patterns are cleared on the passed items themselves, so the caller's array
			// sees the change. Exact file names are kept.
			if (_removeFilePattern)
			{
				for (i = 0; i < list.Count; i++)
				{
					BackupItem item = (BackupItem)list[i];
					if (item.FileNamePattern.Length > 0 && item.FileNamePattern.IndexOfAny (pathSeparators) >= 0)
					{
						item.FileNamePattern = "";
					}
				}
			}

			IComparer cp = new BackupItemAppComparer();
			list.Sort (cp);
			for (i = 1; i < list.Count; i++)
			{
				BackupItem item1 = (BackupItem)list[i-1];
				BackupItem item2 = (BackupItem)list[i];
				if (cp.Compare (item1, item2) == 0)
				{
					// For example, a client entry (editable, PolicyId 0) merged with the same
					// entry from policy 7 becomes non-editable with PolicyId 7.
					item1.IsEditable = item1.IsEditable && item2.IsEditable;
					item1.PolicyId = Math.Max (item1.PolicyId, item2.PolicyId);
					list.RemoveAt (i);
					i--;
				}
			}
			// Second pass using BackupItem.CompareTo: each run of equal items gets the combined
			// editability and policy id. Then the first item of a run of two or more is dropped
			// when it has no application.
			for (i = 0; i < list.Count; i=j)
			{
				BackupItem item1 = (BackupItem)list[i];
				isEdit = item1.IsEditable;
				policyId = item1.PolicyId;

				j = i + 1;
				while (j < list.Count)
				{
					BackupItem item2 = (BackupItem)list[j];
					if (item1.CompareTo (item2) != 0)
					{
						break;
					}
					isEdit = isEdit && item2.IsEditable;
					policyId = Math.Max (policyId, item2.PolicyId);
					j++;
				}

				j = i;
				while (j < list.Count)
				{
					BackupItem item2 = (BackupItem)list[j];
					if (item1.CompareTo (item2) != 0)
					{
						break;
					}
					item2.IsEditable = isEdit;
					item2.PolicyId = policyId;
					j++;
				}

				if (item1.Application.Length == 0 && 1 < j - i)
				{
					list.RemoveAt (i);
					j--;
				}

			}
			
			for (i = 0; i < list.Count; i++)
			{
				BackupItem item1 = (BackupItem)list[i];
                if (item1.FileNamePattern.Length == 0)
                {
					// Only entries that are editable, policy-free and not from an application are
					// marked changeable. A folder missing locally shows as FALSE_NEW_BACKUP.
					folderList.Add (new manager.BackupDir (item1.FolderPathName, 
						Directory.Exists (item1.FolderPathName) ? manager.SynchStatus.TRUE : manager.SynchStatus.FALSE_NEW_BACKUP, 
						item1.IsEditable && item1.PolicyId == 0 && item1.Application.Length == 0, item1.PolicyId != 0, item1.Application.Length > 0, item1.Application));
				}
				else if (_expandPattern && item1.FileNamePattern.IndexOfAny (pathSeparators) >= 0)
				{
					string[] files = new string[0];
					// While impersonating, the local disk is not searched and the pattern is shown
					// as a folder.
					if (IsImpersonated() == false && Directory.Exists (item1.FolderPathName))
					{
						try
						{
							files = Directory.GetFiles (item1.FolderPathName + Path.DirectorySeparatorChar, item1.FileNamePattern);
						}
						catch (UnauthorizedAccessException)
						{
							files = new string[0];
						}
					}
					// With no matching file, a missing folder or denied access, the folder itself
					// is shown.
					if (files.Length > 0)
					{
						for (j = 0; j < files.Length; j++)
						{
							absolutePath = item1.FolderPathName + Path.DirectorySeparatorChar + DratavoConnection.GetFileName(files[j]);
							manager.BackupRevision[] revisions = GetRevisions(absolutePath);
							folderList.Add (GetBackupFile (absolutePath, revisions,
								item1.IsEditable && item1.PolicyId == 0 && item1.Application.Length == 0, item1.PolicyId != 0, item1.Application.Length > 0, item1.Application));
						}
					}
					else
					{
						folderList.Add (new manager.BackupDir (item1.FolderPathName,
							(IsImpersonated() == false && Directory.Exists (item1.FolderPathName)) ? manager.SynchStatus.TRUE : manager.SynchStatus.FALSE_NEW_BACKUP,
							item1.IsEditable && item1.PolicyId == 0 && item1.Application.Length == 0, item1.PolicyId != 0, item1.Application.Length > 0, item1.Application));
					}
				}
				else if (false == _expandPattern && item1.FileNamePattern.IndexOfAny (pathSeparators) >= 0)
				{
					// Without expansion, the pattern is stored on the folder item as one included
					// or excluded pattern, to be merged later with others for the same folder.
					folderList.Add (new manager.BackupDir (item1.FolderPathName,
						(IsImpersonated() == false && Directory.Exists (item1.FolderPathName)) ? manager.SynchStatus.TRUE : manager.SynchStatus.FALSE_NEW_BACKUP,
						item1.IsEditable && item1.PolicyId == 0 && item1.Application.Length == 0, item1.PolicyId != 0, item1.Application.Length > 0, item1.Application));
					if (item1.IsExclusion)
					{
						(folderList[folderList.Count - 1] as manager.BackupDir).ExcludedFilePatterns = new string[]{item1.FileNamePattern};
					}
					else
					{
						(folderList[folderList.Count - 1] as manager.BackupDir).IncludedFilePatterns = new string[]{item1.FileNamePattern};
					}
                }
				else
				{
					// A pattern without wildcards is a single file name.
					absolutePath = item1.FolderPathName + Path.DirectorySeparatorChar + item1.FileNamePattern;
					manager.BackupRevision[] revisions = GetRevisions(absolutePath);
					folderList.Add (GetBackupFile (absolutePath, revisions,
						item1.IsEditable && item1.PolicyId == 0 && item1.Application.Length == 0, item1.PolicyId != 0, item1.Application.Length > 0, item1.Application));
				}
			}

			// Merging relies on the sort putting items with the same path next to each other.
			if (false == _removeFilePattern)
			{
				folderList.Sort();
				for (i = 1; i < folderList.Count; i++)
				{
					manager.BackupDir item1 = (manager.BackupDir)folderList[i-1];
					manager.BackupDir item2 = (manager.BackupDir)folderList[i];
					if (item2.CompareTo (item1) == 0)
					{
						if (item2.IncludedFilePatterns.Length > 0 || item2.ExcludedFilePatterns.Length > 0)
						{
							if (item2.IncludedFilePatterns.Length > 0)
							{
								// A folder that had no included pattern covered everything, so "*"
								// goes first. For example, D:\Data plus an include of *.doc gives
								// ["*", "*.doc"].
								ArrayList fileList = new ArrayList (item1.IncludedFilePatterns);
								if (fileList.Count == 0)
								{
									fileList.Add ("*");
								}
								fileList.Add (item2.IncludedFilePatterns[0]);
								item1.IncludedFilePatterns = fileList.ToArray (typeof(string)) as string[];
							}
							else if (item2.ExcludedFilePatterns.Length > 0)
							{
								ArrayList fileList = new ArrayList (item1.ExcludedFilePatterns);
								fileList.Add (item2.ExcludedFilePatterns[0]);
								item1.ExcludedFilePatterns = fileList.ToArray (typeof(string)) as string[];
							}
							// Only items that carry a pattern are folded into the previous item;
							// two plain folders with the same path both stay.
							folderList.RemoveAt (i);
							i--;
						}
					}
				}
			}

			return folderList.ToArray (typeof(manager.BackupDir)) as manager.BackupDir[];
		}

		/// <summary>
		/// Collects the roots to show: optional top-level server folders, the client's backup
		/// entries and, when not impersonating, the items of the client's backup policy
		/// applications. Entries of non-file-system applications are dropped, except user profile
		/// ones when _includeUserProfileBackup is set.
		/// </summary>
		public manager.BackupDir[] GetRootDirectories (bool _includeUserProfileBackup, bool _removeFilePattern, bool _expandPattern)
		{
			try
			{
				BackupItem item1;
				Dratavo.CDPClientCore.Application.IBackupApplication item2;
				ArrayList list = new ArrayList();

				if (DratavoClientConnection.IsBrowseDriveEnabled)
				{
					BackupFolderInfo info = m_Connection.GetFolder ("", "");

					for (int i = 0; i < info.Folders.Length; i++)
					{
						if (info.Folders[i].Name.Length > 0)
						{
							// Roots whose first character is the non-file-system indicator are
							// shown only when /applicationbrowse is on the command line.
							if (false == DratavoClientConnection.IsAppBrowseEnabled 
								&& info.Folders[i].Name[0] == ApplicationBackupItem.NonFileSystemPathRootCharIndicator)
							{
								continue;
							}
							// Browsed folders enter as editable, active FolderTree items without a
							// policy or application.
							list.Add (new BackupItem (m_Connection.GetClientName(), 
								info.Folders[i].Name, "", 0, BackupType.FolderTree, true, true, 0, ""));		
						}
					}
				}

				list.AddRange (m_Connection.ReadBackupEntry ("", "", (byte)0));

				if (false == m_Connection.IsImpersonated())
				{
					ClientBackupPolicy clientPolicy = m_Connection.GetClientBackupPolicy();

					if (clientPolicy != null)
					{
						for (int i = 0; i < clientPolicy.AppBackupItems.Length; i++)
						{
							list.AddRange (clientPolicy.AppBackupItems[i].BackupItems);
						}
					}
				}

				for (int i = 0; i < list.Count; i++)
				{
					item1 = (BackupItem)list[i];
					item2 = (item1.Application.Length == 0) ? null : ApplicationBackupItem.getApplication (item1.Application);
				
					if (item2 != null && (item2.IsFileSystemDataBackup == false))
					{
						if (false == _includeUserProfileBackup || (item2 as Dratavo.CDPClientCore.Application.IUserProfileBackupApplication) == null)
						{
							// The item is removed during iteration, so i is stepped back to avoid
							// skipping the next one.
							list.RemoveAt(i);
							i --;
						}
					}
			    }
						
				return this.GetRootDirectories (list.ToArray (typeof (BackupItem)) as BackupItem[], _removeFilePattern, _expandPattern);
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return new manager.BackupDir[0];
		}

		/// <summary>
		/// Filters all roots to those whose application id equals _appItem's, ignoring case. User
		/// profile items are included when the application is a user profile one.
		/// </summary>
		public manager.BackupDir[] GetRootDirectories (ApplicationBackupItem _appItem, bool _removeFilePattern, bool _expandPattern)
		{
			if (_appItem == null)
			{
				return new manager.BackupDir[0];
			}
				
			try
			{
				ArrayList list = new ArrayList();
				list.AddRange (this.GetRootDirectories (_appItem.BackupApplication is Dratavo.CDPClientCore.Application.IUserProfileBackupApplication, 
					_removeFilePattern, _expandPattern));

				for (int i = 0; i < list.Count; i++)
				{
					manager.BackupDir item = (manager.BackupDir)list[i];
					if (string.Compare (item.AppId, _appItem.Id, true) != 0)
					{
						list.RemoveAt (i);
						i --;
					}
				}

				return list.ToArray (typeof (manager.BackupDir)) as manager.BackupDir[];
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return new manager.BackupDir[0];
		}

		public manager.BackupDir[] GetRootDirectories ()
		{
			return GetRootDirectories (false, false, false);
		}

		public manager.BackupDir[] GetRootDirectories (string _appId, bool _removeFilePattern, bool _expandPattern)
		{
			return GetRootDirectories (ApplicationBackupItem.getApplicationBackupItem (_appId), _removeFilePattern, _expandPattern);
		}

		public manager.BackupDir[] GetRootDirectories (ApplicationBackupItem _appItem)
		{
			return GetRootDirectories (_appItem, false, false);
		}

		/// <summary>
		/// For restricted folders, non-admins get an empty folder named after the path. Only the
		/// local client's folders are read. For other clients, or when access is denied, an empty
		/// BackupFolderInfo is returned without an error event.
		/// </summary>
		public BackupFolderInfo GetFolder (string _clientName, string _path)
		{
			if (IsAdmin == false && ClientUtility.isFolderRestricted (_path))
			{
				BackupFolderInfo info = new BackupFolderInfo();
				info.Name = _path;
				return info;
			}

			try
			{
				if (m_Connection.IsLocalClient (_clientName))
				{	
					return m_Connection.GetFolder (DratavoConnection.GetDirectoryName (_path), DratavoConnection.GetName (_path));
				}
			}
			catch (Exception _e)
			{
				if (false == (_e is DratavoException) || (_e as DratavoException).ErrorCode != DratavoErrorCode.ERR_ACCESS_FAILED)
				{
					OnException (_e);
				}
			}
			return new BackupFolderInfo();
		}

		/// <summary>
		/// A restricted folder for a non-admin reports success with zero counts. A non-local client
		/// returns false.
		/// </summary>
		public bool GetFolderProperties (string _clientName, string _path, out ulong _folderCount, out ulong _fileCount, out ulong _size, GetFolderPropertiesProgress _getFolderPropertiesProgress)
		{
			_folderCount = 0;
			_fileCount = 0;
			_size = 0;
			if (IsAdmin == false && ClientUtility.isFolderRestricted (_path))
			{
				return true;
			}

			try
			{
				if (m_Connection.IsLocalClient (_clientName))
				{	
					return m_Connection.GetFolderProperties (DratavoConnection.GetDirectoryName (_path), DratavoConnection.GetName (_path), 
						out _folderCount, out _fileCount, out _size, _getFolderPropertiesProgress);
				}
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return false;
		}

		/// <summary>
		/// Combines the server's view of a folder with the local disk. Two sorted lists are merged
		/// by name, ignoring case. Names found only locally become FALSE_NEW_BACKUP. Server files get TRUE
		/// when size and time match the local file, FALSE_WITH_REVISIONS when the file differs, and
		/// FALSE_DELETED_FILE when it is gone.
		/// </summary>
		public manager.BackupDir[] GetDirectories (string _clientName, string _path, out manager.BackupFile[] _files, out ulong _folderId)
		{
			_folderId = 0;
			_files = new manager.BackupFile[0];
			if (IsAdmin == false && ClientUtility.isFolderRestricted (_path))
			{
				return new manager.BackupDir[0];
			}

			try
			{
				manager.BackupDir [] subFolders = new manager.BackupDir[0];
				manager.BackupFile [] files = new manager.BackupFile[0];
				int i;

				DateTime fileModifiedDatetime = DateTime.Now;
				string path = "";

				if (m_Connection.IsLocalClient (_clientName))
				{
					BackupFolderInfo info = m_Connection.GetFolder (DratavoConnection.GetDirectoryName (_path), DratavoConnection.GetName (_path));
					if (info == null)
					{
						info = new BackupFolderInfo();
					}

					if (0 < info.Files.Length)
					{
						_folderId = info.Files[0].FolderId;
					}

					// list1 is empty here, so the merge below copies the server folders unchanged.
					// The array is reused below for local file names.
					string [] list1 = new string[0];
					Array.Sort (list1, null, 0, list1.Length, new CaseInsensitiveComparer());
					for (i = 0; i < list1.Length; i++)
					{
						list1[i] = DratavoConnection.GetName (list1[i]);
					}

					subFolders = new manager.BackupDir[info.Folders.Length];
					for (i = 0; i < subFolders.Length; i++)
					{
						subFolders[i] = new manager.BackupDir (info.Folders[i].Name, 0);
					}
					int x = 0;
					ArrayList list;
					// Two-pointer merge of two case-insensitively sorted lists. Names before the
					// current server name are added as new, equal names take the server item, and
					// a server name not found locally is added as is.
					for (x = 0, i = 0, list = new ArrayList (Math.Max (list1.Length, subFolders.Length)); x < list1.Length && i < subFolders.Length;)
					{
						while ( x < list1.Length && 0 > string.Compare (list1[x], subFolders[i].Path, true))
						{
							list.Add (new manager.BackupDir (list1[x], manager.SynchStatus.FALSE_NEW_BACKUP));
							x++;
						}
						if (x == list1.Length )
						{
							break;
						}
						if (string.Compare (list1[x], subFolders[i].Path, true) == 0)
						{
							list.Add (subFolders[i]);
							x++;
							i++;
						}
						else
						{
							list.Add (subFolders[i]);
							i++;
						}
					}
					for (; x < list1.Length; x ++)
					{
						list.Add (new manager.BackupDir (list1[x], 0));
					}
					for (; i < subFolders.Length; i++)
					{
						list.Add (subFolders[i]);
					}

					subFolders = list.ToArray (typeof(manager.BackupDir)) as manager.BackupDir[];

					try
					{
						// Denied access to the local folder counts as no local files.
						list1 = Directory.Exists (_path) ? Directory.GetFiles (_path + Path.DirectorySeparatorChar) : new string[0];
					}
					catch (UnauthorizedAccessException)
					{
						list1 = new string[0];
					}

					for (i = 0; i < list1.Length; i++)
					{
						list1[i] = DratavoConnection.GetName (list1[i]);
					}
					Array.Sort (list1, null, 0, list1.Length, new CaseInsensitiveComparer());
					// If the local folder is gone, every server file is marked FALSE_DELETED_FILE.
					bool exists = Directory.Exists (_path);
					files = new manager.BackupFile[info.Files.Length];
					for (i = 0; i < files.Length; i++)
					{
						manager.SynchStatus status = 	exists ? manager.SynchStatus.TRUE 
							: manager.SynchStatus.FALSE_DELETED_FILE;
						if (exists)
						{
							path = DratavoConnection.GetPath (_path, info.Files[i].Name);
							long size = -1;
							fileModifiedDatetime = DateTime.MinValue;
							if (File.Exists (path))
							{
								status = manager.SynchStatus.FALSE_WITH_REVISIONS;
								try
								{
									FileInfo fi = new FileInfo (path);
									size = fi.Length;
									fileModifiedDatetime = fi.LastWriteTime;
								}
								catch (Exception _e)
								{
									// A read failure is reported twice, the second time naming the
									// path. Size stays -1, so the file cannot match and stays
									// FALSE_WITH_REVISIONS.
									OnException (_e);
									OnException (new ArgumentException(path));
								}
								// The local time is rebuilt from its parts, dropping ticks below
								// one millisecond before the comparison; a local time ending in
								// .1234567 s is compared as .123 s.
								if (size == (long)info.Files[i].FileSize && info.Files[i].LastModifiedDateTime 
									== new DateTime (fileModifiedDatetime.Year, fileModifiedDatetime.Month, fileModifiedDatetime.Day, 
									fileModifiedDatetime.Hour, fileModifiedDatetime.Minute, fileModifiedDatetime.Second, fileModifiedDatetime.Millisecond))
								{
									status = manager.SynchStatus.TRUE;
								}
							}
							else
							{
								status = manager.SynchStatus.FALSE_DELETED_FILE;
							}
						}
					
						
						files[i] = new manager.BackupFile (info.Files[i].Name, info.Files[i].Id, info.Files[i].FileSize, 
							status, info.Files[i].LastModifiedDateTime );
					}
					// Same merge for files. It pairs names correctly only when info.Files comes in
					// the same case-insensitive order as the sorted local names.
					for (x = 0, i = 0, list = new ArrayList (Math.Max (list1.Length, files.Length)); x < list1.Length && i < files.Length;)
					{
						while ( x < list1.Length && 0 > string.Compare (list1[x], files[i].Name, true) )
						{
							path = DratavoConnection.GetPath (_path, list1[x]);
							// Names that vanished between the listing and this check are skipped.
							if (File.Exists (path))
							{
								long fileSize = -1;
								fileModifiedDatetime = DateTime.MinValue;
								try
								{
									FileInfo fi = new FileInfo (path);
									fileSize = fi.Length;
									fileModifiedDatetime = fi.LastWriteTime;
								}
								catch (Exception _e)
								{
									OnException (_e);
									OnException (new ArgumentException(path));
								}
								// If reading failed, a fileSize of -1 cast to ulong becomes
								// 18446744073709551615.
								list.Add (new manager.BackupFile (list1[x], 0, (ulong)fileSize, manager.SynchStatus.FALSE_NEW_BACKUP, fileModifiedDatetime ));
							}
							x++;
						}
						if (x == list1.Length )
						{
							break;
						}
						if (string.Compare (list1[x], files[i].Name, true) == 0)
						{
							list.Add (files[i]);
							x++;
							i++;
						}
						else
						{
							list.Add (files[i]);
							i++;
						}
					}
					for (; x < list1.Length; x ++)
					{
						path = DratavoConnection.GetPath (_path, list1[x]);
						if (File.Exists (path))
						{
							long fileSize = -1;
							fileModifiedDatetime = DateTime.MinValue;
							try
							{
								FileInfo fi = new FileInfo (path);
								fileSize = fi.Length;
								fileModifiedDatetime = fi.LastWriteTime;
							}
							catch (Exception _e)
							{
								OnException (_e);
								OnException (new ArgumentException(path));
							}
							list.Add (new manager.BackupFile (list1[x], 0, (ulong)fileSize, manager.SynchStatus.FALSE_NEW_BACKUP, fileModifiedDatetime ));
						}
					}
					for (; i < files.Length; i++)
					{
						list.Add (files[i]);
					}

					files = list.ToArray (typeof(manager.BackupFile)) as manager.BackupFile[];
				}

				_files = files;
				return subFolders;
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return new manager.BackupDir[0];
		}
		/// <summary>
		/// Same listing, discarding the files and the folder id.
		/// </summary>
		public manager.BackupDir[] GetDirectories (string _clientName, string _path)
		{
			ulong folderId;
			manager.BackupFile [] files;
			return GetDirectories (_clientName, _path, out files, out folderId);
		}

		/// <summary>
		/// The newest revision is the last element. The file is TRUE when the disk copy matches its
		/// size and its time to the millisecond. With no revisions, the file is FALSE_NEW_BACKUP and takes
		/// its size and time from disk, or 0 and now when it is missing.
		/// </summary>
		public static manager.BackupFile GetBackupFile (string _path, manager.BackupRevision[] _revision,
			bool _isEditable, bool _isPolicyBased, bool _isApplicationBased, string _appId)
		{
			manager.SynchStatus status;
			DateTime fileModifiedDatetime;
			FileInfo fi;

			if (_revision != null && _revision.Length > 0)
			{
				if (File.Exists (_path))
				{
					fi = new FileInfo (_path);
					status = manager.SynchStatus.FALSE_WITH_REVISIONS;
					fileModifiedDatetime = fi.LastWriteTime;
					if (fi.Length == (long)_revision[_revision.Length - 1].Size
						&& _revision[_revision.Length - 1].LastModifiedTime == new DateTime (fileModifiedDatetime.Year, 
						fileModifiedDatetime.Month, fileModifiedDatetime.Day, 
						fileModifiedDatetime.Hour, fileModifiedDatetime.Minute, 
						fileModifiedDatetime.Second, fileModifiedDatetime.Millisecond) ) 
					{
						status = manager.SynchStatus.TRUE;
					}
				}
				else
				{
					status = manager.SynchStatus.FALSE_DELETED_FILE;
				}
				return new manager.BackupFile (_path, 
					0, _revision[_revision.Length - 1].Size, status, 
					_revision[_revision.Length - 1].LastModifiedTime, _isEditable, _isPolicyBased, _isApplicationBased, _appId, _revision);
			}
			else if (File.Exists (_path))
			{
				fi = new FileInfo (_path);
				return new manager.BackupFile (_path, 0, (ulong)fi.Length, manager.SynchStatus.FALSE_NEW_BACKUP, fi.LastWriteTime,
					_isEditable, _isPolicyBased, _isApplicationBased, _appId, _revision);
			}
			return new manager.BackupFile (_path, 0, 0, manager.SynchStatus.FALSE_NEW_BACKUP, DateTime.Now,
				_isEditable, _isPolicyBased, _isApplicationBased, _appId, _revision);
		}

		/// <summary>
		/// Runs the full directory listing and keeps only the files.
		/// </summary>
		public manager.BackupFile[] GetFiles (string _clientName, string _path)
		{
			ulong folderId;
			manager.BackupFile [] files;
			GetDirectories (_clientName, _path, out files, out folderId);
			return files;
		}

		/// <summary>
		/// Deletes server data for the dangling paths in three phases: files, then folders, then
		/// offsite marks. Before each item, the handler receives the resource kind, the path, a
		/// 1-based index and the phase total. A true answer aborts all remaining phases. Returns
		/// whether it aborted.
		/// </summary>
		private bool Delete (PathNames _pathNames, manager.BackupRootDeleteEventHandler _eventHandler, out bool _isAnyFileDeleted)
		{
			int i;
			bool aborted = false;
			_isAnyFileDeleted = false;

			try
			{
				// Per-item server log events are muted during the bulk delete; finally turns them
				// back on even after an exception.
				m_EnableMessageEvent = false;
				for (i = 0; false == aborted && i < _pathNames.Files.Length; i++)
				{
					if (_eventHandler != null)
					{
						aborted = _eventHandler (manager.CDPResource.File, 
							_pathNames.Files[i], i + 1, _pathNames.Files.Length);
					}
					if (aborted)
					{
						break;
					}
					m_Connection.DeleteFile(DratavoConnection.GetDirectoryName (_pathNames.Files[i]), 
						DratavoConnection.GetName (_pathNames.Files[i]), 0 );
					// Only file deletions set this flag; folder deletions and offsite unmarks do
					// not.
					_isAnyFileDeleted = true;
				}

				for (i = 0; false == aborted && i < _pathNames.Folders.Length; i++)
				{
					if (_eventHandler != null)
					{
						aborted = _eventHandler (manager.CDPResource.Folder, 
							_pathNames.Folders[i], i + 1, _pathNames.Folders.Length);
					}

					if (aborted)
					{
						break;
					}

					// Folders are deleted non-recursively and without a progress callback.
					m_Connection.DeleteFolder(DratavoConnection.GetDirectoryName (_pathNames.Folders[i]), 
						DratavoConnection.GetName (_pathNames.Folders[i]), false, null);
				}
				for (i = 0; false == aborted && i < _pathNames.OffsiteFolders.Length; i++)
				{
					if (_eventHandler != null)
					{
						aborted = _eventHandler (manager.CDPResource.Offsite, 
							_pathNames.OffsiteFolders[i], i + 1, _pathNames.OffsiteFolders.Length);
					}

					if (aborted)
					{
						break;
					}
					m_Connection.UnmarkFolderForOffsite (_pathNames.OffsiteFolders[i]);
				}
			}
			finally
			{
				m_EnableMessageEvent = true;
			}

			return aborted;
		}

		/// <summary>
		/// Adds the folder as an active FolderTree entry owned by the client, with no pattern,
		/// policy or application.
		/// </summary>
		public bool AddFolderBackup (string _path)
		{
			try
			{
				m_Connection.UpdateBackupEntry (_path, "", 0, BackupType.FolderTree, false, true, 0, "");
			}
			catch (Exception _e)
			{
				OnException(_e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// For restricted folders, non-admins get ERR_EXC_PRIVILEGE, also sent as an Error
		/// notification. Otherwise the folder's dangling data is deleted with progress, then the
		/// entry itself. An abort after some files were deleted cleans up the partial entries and
		/// keeps the entry.
		/// </summary>
		public DratavoErrorCode RemoveFolderBackup (string _path, manager.BackupRootDeleteEventHandler _eventHandler)
		{
			bool isAnyFileDeleted = false;
			if (IsAdmin == false && ClientUtility.isFolderRestricted (_path))
			{
				// This early return is outside the try, so no final None notification follows it.
				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.Error, "", 1, (int)DratavoErrorCode.ERR_EXC_PRIVILEGE);
				}

				return DratavoErrorCode.ERR_EXC_PRIVILEGE;
			}

			try
			{
				if (false == Delete (GetDanglingPaths (_path), _eventHandler, out isAnyFileDeleted))
				{
					m_Connection.DeleteBackupEntry (_path, "");
				}
				else if (isAnyFileDeleted)
				{
					m_Connection.DeleteAbortedBackupEntries();
				}
			}
			catch (Exception _e)
			{
				OnException (_e);
				if (isAnyFileDeleted)
				{
					try
					{
						m_Connection.DeleteAbortedBackupEntries();
					}
					catch {}
				}
				
				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.Error, "", 1, _e is DratavoException ? 
						(int)(_e as DratavoException).ErrorCode : (int)DratavoErrorCode.ERR_UNKNOWN);
				}
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}
			finally
			{
				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.None, "", 1, 1);
				}
			}
			return DratavoErrorCode.ERR_NOERROR;
		}

		/// <summary>
		/// Wraps one path as a folder-wide PathName with an empty pattern.
		/// </summary>
		public PathNames GetDanglingPaths (string _path)
		{
			PathName[] list = new PathName[1];
			list[0] = new PathName (_path, "");
			return GetDanglingPaths (list);
		}

		private PathNames GetDanglingPaths (PathName[] _list)
		{
			return m_Connection.GetDanglingPaths (_list);
		}

		/// <summary>
		/// Marks the folder for offsite on the server; returns false after a reported failure.
		/// </summary>
		public bool AddOffsite (string aFolder)
		{
			try
			{
				m_Connection.MarkFolderForOffsite (aFolder);
			}
			catch (Exception _e)
			{
				OnException(_e);
				return false;
			}

			return true;
		}

		public bool RemoveOffsite (string aFolder)
		{

			try
			{
				m_Connection.UnmarkFolderForOffsite (aFolder);
			}
			catch (Exception _e)
			{
				OnException(_e);
				return false;
			}

			return true;
		}

		public bool IsFolderOffsite (string aFolder)
		{
			try
			{
				return m_Connection.IsFolderMarkedForOffsite (aFolder);
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return false;
		}

		public string[] GetOffsiteFolders ()
		{
			try
			{
				return m_Connection.GetOffsiteFolders ();				
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return new string [0];
		}

		/// <summary>
		/// ERR_RECORDNOTFOUND is reported and then rethrown to the caller. Other failures return an
		/// empty array.
		/// </summary>
		public AgentOffsiteUploadCounters[] GetAgentOffsiteUploadCounters ()
		{
			try
			{
				return m_Connection.GetAgentOffsiteUploadCounters();
			}
			catch (Exception _e)
			{
				OnException (_e);
				if (_e is DratavoException && (_e as DratavoException).ErrorCode == DratavoErrorCode.ERR_RECORDNOTFOUND)
				{
					throw;
				}
			}

			return new AgentOffsiteUploadCounters[0];
		}

		/// <summary>
		/// With an empty root list, the server's dangling paths are deleted first. Unless the
		/// handler aborts that step, all deleted files are then purged with progress.
		/// </summary>
		public DratavoErrorCode RemoveAllDeletedFiles (manager.BackupRootDeleteEventHandler _eventHandler)
		{
			bool isAnyFileDeleted = false;

			try
			{
				// Adapts the root-delete handler to the file-deletion progress callback that
				// PurgeDeletedFiles takes.
				manager.FileProgress handler = new manager.FileProgress (_eventHandler);
				if (false == Delete (GetDanglingPaths (new PathName[0]), _eventHandler, out isAnyFileDeleted))
				{
					m_Connection.PurgeDeletedFiles ("", "", new DeleteFilesProgress (handler.FileDeletionEvent), true);
				}
			}
			catch (Exception _e)
			{
				OnException(_e);
				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.Error, "", 1, _e is DratavoException ? 
						(int)(_e as DratavoException).ErrorCode : (int)DratavoErrorCode.ERR_UNKNOWN);
				}
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}
			finally
			{
				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.None, "", 1, 1);
				}
			}
			return DratavoErrorCode.ERR_NOERROR;
		}

		/// <summary>
		/// A null or blank path purges everything through RemoveAllDeletedFiles, after the
		/// privilege check.
		/// </summary>
		public DratavoErrorCode RemoveDeletedFiles (string _path, manager.BackupRootDeleteEventHandler _eventHandler)
		{
			if (IsAdmin == false && ClientUtility.isFolderRestricted (_path))
			{
				return DratavoErrorCode.ERR_EXC_PRIVILEGE;
			}

			if (_path == null || _path.Trim().Length == 0)
			{
				return RemoveAllDeletedFiles (_eventHandler);
			}

			try
			{
				manager.FileProgress handler = new manager.FileProgress (_eventHandler);
				m_Connection.PurgeDeletedFiles (DratavoConnection.GetDirectoryName (_path), 
					DratavoConnection.GetName (_path),  new DeleteFilesProgress (handler.FileDeletionEvent), true);
			}
			catch (Exception _e)
			{
				OnException(_e);
				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.Error, "", 1, _e is DratavoException ? 
						(int)(_e as DratavoException).ErrorCode : (int)DratavoErrorCode.ERR_UNKNOWN);
				}
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}
			finally
			{
				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.None, "", 1, 1);
				}
			}
			return DratavoErrorCode.ERR_NOERROR;
		}

		public DratavoErrorCode RemoveDeletedFile (string _path)
		{
			if (IsAdmin == false && ClientUtility.isFolderRestricted (_path))
			{
				return DratavoErrorCode.ERR_EXC_PRIVILEGE;
			}

			try
			{
				m_Connection.DeleteFile (DratavoConnection.GetDirectoryName (_path), 
					DratavoConnection.GetName (_path),  0);
			}
			catch (Exception _e)
			{
				OnException (_e);
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}
			return DratavoErrorCode.ERR_NOERROR;
		}

		/// <summary>
		/// Restores into _targetPath under the source file's own name.
		/// </summary>
		public FileRestoreContext GetFileRestoreContext (string _clientId, string _sourceFilePath, ulong _revisionId, string _targetPath)
		{
			try
			{
				return new FileRestoreContext (this, _clientId,  _sourceFilePath, 0, _revisionId,
					DratavoConnection.GetPath (_targetPath, DratavoConnection.GetName (_sourceFilePath )));
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return null;
		}

		public FileRestoreContext GetFileRestoreContext (string _clientId, string _sourceFilePath, ulong _revisionId, string _targetPath, string _targetName)
		{
			try
			{
				return new FileRestoreContext (this, _clientId,  _sourceFilePath, 0, _revisionId,
					DratavoConnection.GetPath (_targetPath, _targetName));
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return null;
		}
		/// <summary>
		/// When source and target differ, the source folder's name is appended to the target; for
		/// example, D:\Docs restored to E:\Restore goes to E:\Restore\Docs. A name containing the
		/// volume separator is not appended, and an identical source and target restores in place.
		/// </summary>
		public DirRestoreContext GetDirRestoreContext (string _clientId, string _sourcePath, string _targetPath)
		{
			try
			{
				if (string.Compare (_sourcePath, _targetPath, true) != 0)
				{
					string dirName = DratavoConnection.GetName(_sourcePath);
					if (dirName != null && 0 < dirName.Length &&
						0 > dirName.IndexOf (Path.VolumeSeparatorChar))
					{
						_targetPath = DratavoConnection.GetPath (_targetPath, dirName);
					}
				}

				return new DirRestoreContext (this, _clientId, _sourcePath, _targetPath);
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return null;
		}

		public FileRevisionRestoreContext GetFileRevisionRestoreContext (DratavoClientConnection _connection, string _clientId,
			ArrayList _fileList, string _destPath)
		{
			try
			{
				return new FileRevisionRestoreContext (_connection, _clientId, _fileList, _destPath);
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return null;
		}
		public ServerBackupObjectRestoreContext GetServerBackupRestore (Dratavo.CDPClientCore.Application.BackupObjectRestoreSetInfo _restoreInfo, string _targetPath)
		{
			try
			{
				return new ServerBackupObjectRestoreContext (this, m_Connection.GetClientName(), 
					_restoreInfo, _targetPath);
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return null;
		}

		/// <summary>
		/// Restore-all requires every file-system root to exist locally. The first missing root
		/// throws an ApplicationException, which is reported and makes the result null.
		/// </summary>
		public DirRestoreContext GetRestoreAllContext ()
		{
			try
			{
				BackupFolderInfo folders = m_Connection.GetFolder ("", "");
				if (folders != null)
				{
					for (int i = 0; i < folders.Folders.Length; i++)
					{
						if (folders.Folders[i].Name.Length <= 0 ||
							folders.Folders[i].Name[0] != ApplicationBackupItem.NonFileSystemPathRootCharIndicator)
						{
							if (false == Directory.Exists (folders.Folders[i].Name + Path.DirectorySeparatorChar))
							{
								throw new ApplicationException ("Some drives are either missing or renamed.");
							}
						}
					}
				}
				return new DirRestoreContext (this, m_Connection.GetClientName(), "", "");
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return null;
		}

		/// <summary>
		/// Unlike most methods, this one lets failures reach the caller: the error is logged, the
		/// connection reopened, and the exception rethrown.
		/// </summary>
		public void RestoreFile(string _sourcePath, ulong _fileId,
			ulong _revisionId, string _targetPath, RestoreFileProgress _restoreFileProgresses)
		{
			try
			{
				m_Connection.RestoreFile (DratavoConnection.GetDirectoryName (_sourcePath), DratavoConnection.GetName (_sourcePath), 
					_fileId, _revisionId, DratavoConnection.GetDirectoryName (_targetPath), DratavoConnection.GetName (_targetPath), 
					_restoreFileProgresses);
				
			}
			catch (Exception _e)
			{
				try
				{
					LogError (_e);
				}
				catch {}
				RefreshConnection (m_sz, true);
				throw;
			}
		}
		
		#endregion

		#region File Revision
		/// <summary>
		/// Converts the server's revision history into display revisions in server order;
		/// GetBackupFile treats the last one as the newest.
		/// </summary>
		public manager.BackupRevision [] GetRevisions (string _path)
		{
			try
			{
				FileRevisionInfo [] list = m_Connection.GetFileRevisionHistory 
					(DratavoConnection.GetDirectoryName (_path), DratavoConnection.GetName (_path), 0);
				manager.BackupRevision [] list1 = new manager.BackupRevision[list.Length];

				for (int i = 0; i < list.Length; i++)
				{
					list1[i] = new manager.BackupRevision (list[i].RevisionId, list[i].FilePropertyInfo.fileSize,
						list[i].FilePropertyInfo.lastModifiedDateTime, list[i].BlocksCount, list[i].SizeOnBackup);
				}

				return list1;
			}
			catch (Exception _e)
			{
				OnException(_e);
			}
			return new manager.BackupRevision[0];
		}

		/// <summary>
		/// Trims revisions under every file-system root, skipping roots marked as non-file-system.
		/// The first failure stops the loop, and its error code is returned.
		/// </summary>
		public DratavoErrorCode TrimAllRevisions ()
		{
			try
			{
				BackupFolderInfo folders = m_Connection.GetFolder ("", "");
				for (int i = 0; i < folders.Folders.Length; i++)
				{
					if (folders.Folders[i].Name.Length <= 0 ||
						folders.Folders[i].Name[0] != ApplicationBackupItem.NonFileSystemPathRootCharIndicator)
					{
						m_Connection.TrimFolderRevisions (folders.Folders[i].Name, true);
					}
				}
			}
			catch (Exception _e)
			{
				OnException(_e);
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}
			return DratavoErrorCode.ERR_NOERROR;
		}
		/// <summary>
		/// Same privilege rule as the other path methods. Otherwise the server trims recursively.
		/// </summary>
		public DratavoErrorCode TrimDirectoryRevisions (string _path)
		{
			if (IsAdmin == false && ClientUtility.isFolderRestricted (_path))
			{
				return DratavoErrorCode.ERR_EXC_PRIVILEGE;
			}
			try
			{
				m_Connection.TrimFolderRevisions (_path, true);
			}
			catch (Exception _e)
			{
				OnException(_e);
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}
			return DratavoErrorCode.ERR_NOERROR;
		}
		public DratavoErrorCode TrimFileRevisions (string _path)
		{
			if (IsAdmin == false && ClientUtility.isFolderRestricted (_path))
			{
				return DratavoErrorCode.ERR_EXC_PRIVILEGE;
			}

			try
			{
				m_Connection.TrimFileRevisions (DratavoConnection.GetDirectoryName (_path), DratavoConnection.GetName (_path), 0);
			}
			catch (Exception _e)
			{
				OnException(_e);
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}
			return DratavoErrorCode.ERR_NOERROR;
		}

		public DratavoErrorCode DeletedFolder (string _path, bool _recursiveDelete, DeleteFilesProgress _deleteFilesProgress)
		{
			if (IsAdmin == false && ClientUtility.isFolderRestricted (_path))
			{
				return DratavoErrorCode.ERR_EXC_PRIVILEGE;
			}

			try
			{
				m_Connection.DeleteFolder (DratavoConnection.GetDirectoryName (_path), DratavoConnection.GetName (_path), _recursiveDelete, _deleteFilesProgress);
			}
			catch (Exception _e)
			{
				OnException(_e);
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}
			return DratavoErrorCode.ERR_NOERROR;
		}

		#endregion

		#region Application
		/// <summary>
		/// Merges the policy's applications with the client's own. Policy applications are marked
		/// not editable, and also client-based when the client lists them too. Client applications
		/// missing from the policy are appended. Without policy applications, the client list is
		/// returned as is.
		/// </summary>
		public ApplicationBackupItem[] GetClientApplications ()
		{
			try
			{
				Policy policy = this.GetClientPolicy();
				ApplicationBackupItem [] list = m_Connection.GetClientApplications ();
				if (policy == null || policy.Applications == null || policy.Applications.Length == 0)
				{
					return list;
				}

				ArrayList applicationList = new ArrayList();
				// Sorted so that the BinarySearch by Id below works; that search relies on the
				// items comparing with a string id.
				Array.Sort (policy.Applications);
				int i;
				for (i = 0; i < policy.Applications.Length; i++)
				{
					policy.Applications[i].IsEditable = false;
				}

				if (list == null || list.Length == 0)
				{
					return policy.Applications;
				}
				applicationList.AddRange (policy.Applications);
				int j;
				for (i = 0; i < list.Length; i++)
				{
					if ((j = Array.BinarySearch (policy.Applications, list[i].Id)) < 0)
					{
						applicationList.Add (list[i]);
					}
					else
					{
						policy.Applications[j].IsClientBased = true;
					}
				}
				return applicationList.ToArray (typeof (ApplicationBackupItem)) as ApplicationBackupItem[];
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			return new ApplicationBackupItem[0];
		}
		public ApplicationBackupItem[] GetClientApplications (bool _filterServerApp)
		{
			try
			{
				return ApplicationBackupItem.getAvailableApplications (GetClientApplications(), _filterServerApp);
			}
			catch (Exception _e)
			{
				OnException (_e);
			}
			return new ApplicationBackupItem[0];
		}
		/// <summary>
		/// Thin wrapper whose exceptions propagate to the caller.
		/// </summary>
		private bool SetClientApplications (ApplicationBackupItem[] _applications, PathName[] _backupRoot)
		{
			m_Connection.SetClientApplications (_applications, _backupRoot);
			return true;
		}

		/// <summary>
		/// Adds or updates an application matched by id and version, ignoring case. Data,
		/// description and the offsite flag are copied onto an existing match. The list is saved
		/// only when something changed, and exceptions from the save are not caught here.
		/// </summary>
		public void AddClientApplication (ApplicationBackupItem _application)
		{
			if (_application == null)
			{return;}
			ApplicationBackupItem [] applications = this.GetClientApplications();
			bool isClientAssigned = false;
			bool isChanged = false;

			for (int i = 0; i < applications.Length; i++)
			{
				if (string.Compare (_application.Id, applications[i].Id, true) == 0
					&& string.Compare (_application.Version, applications[i].Version, true) == 0)
				{
					isClientAssigned = true;
					if (applications[i].ApplicationData != _application.ApplicationData
						|| applications[i].Description != _application.Description
						|| applications[i].IsOffsite != _application.IsOffsite)
					{
						applications[i].ApplicationData = _application.ApplicationData;
						applications[i].Description = _application.Description;
						applications[i].IsOffsite = _application.IsOffsite;
						isChanged = true;
						break;
					}
				}
			}

			if (false == isClientAssigned)
			{
				ApplicationBackupItem[] list = new ApplicationBackupItem[applications.Length + 1];
				Array.Copy (applications, 0, list, 0, applications.Length);
				list[applications.Length] = _application;
				applications = list;
				isChanged = true;
			}

			if (isChanged)
			{
				this.SetClientApplications (applications, null);
			}
		}

		/// <summary>
		/// Removes an application matched by id and version and deletes its backup data. A server
		/// backup application owns one folder under ServerBackupPathRoot; other applications own
		/// the client's policy-free entries with this application id. Only when Delete did not
		/// abort is the reduced list saved with those roots.
		/// </summary>
		public DratavoErrorCode RemoveClientApplication (ApplicationBackupItem _application, manager.BackupRootDeleteEventHandler _eventHandler)
		{
			if (_application == null)
			{return DratavoErrorCode.ERR_NOERROR;}

			try
			{
				ApplicationBackupItem [] applications = this.GetClientApplications();
				int j, i;
				int index = -1;

				for (i = 0; i < applications.Length; i++)
				{
					if (string.Compare (_application.Id, applications[i].Id, true) == 0
						&& string.Compare (_application.Version, applications[i].Version, true) == 0)
					{
						// If several entries share the id and version, the last match wins.
						index = i;
					}
				}
				if (0 > index)
				{
					return DratavoErrorCode.ERR_NOERROR;
				}

				ApplicationBackupItem[] list = new ApplicationBackupItem[applications.Length - 1];
				for (i = 0, j = 0; i < applications.Length; i++)
				{
					if (i != index)
					{
						list[j++] = applications[i];
					}
				}

				ArrayList backupFolders = new ArrayList();
				bool aborted = false;

				if (_application.BackupApplication is Dratavo.CDPClientCore.Application.IBackupServerApplication)
				{
					backupFolders.Add (new PathName (ApplicationBackupItem.ServerBackupPathRoot
						+ _application.Id, ""));
				}
				else
				{
					BackupItem [] items = m_Connection.ReadBackupEntry ("", "", (byte)0);
					for (i = 0; i < items.Length; i++)
					{
						if (items[i].PolicyId == 0 && string.Compare (items[i].Application, _application.Id, true) == 0)
						{
							backupFolders.Add (new PathName (items[i].FolderPathName, items[i].FileNamePattern));
						}
					}
				}
				PathName [] allFolders = backupFolders.ToArray (typeof (PathName)) as PathName[];
				backupFolders = null;
				Array.Sort (allFolders);
				if (false == this.Delete (this.GetDanglingPaths (allFolders), _eventHandler, out aborted))
				{
					SetClientApplications (list, allFolders);
				}
				else if (aborted)
				{
					// Here aborted holds Delete's out flag, which is true when any file was
					// deleted.
					this.m_Connection.DeleteAbortedBackupEntries();
				}
			}
			catch (Exception _e)
			{
				OnException(_e);

				// Partial entries are cleaned up on any error, whether or not files were deleted.
				try
				{
					m_Connection.DeleteAbortedBackupEntries();
				}
				catch {}

				
				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.Error, "", 1, _e is DratavoException ? 
						(int)(_e as DratavoException).ErrorCode : (int)DratavoErrorCode.ERR_UNKNOWN);
				}
				return _e is DratavoException ? 
					(_e as DratavoException).ErrorCode : DratavoErrorCode.ERR_UNKNOWN;
			}
			finally
			{
				if (_eventHandler != null)
				{
					_eventHandler (manager.CDPResource.None, "", 1, 1);
				}
			}
			return DratavoErrorCode.ERR_NOERROR;
		}
		/// <summary>
		/// Gathers the backup entries of all locally available file-system applications, sorted and
		/// without duplicates. A non-local client gets none.
		/// </summary>
		public BackupItem[] GetAllApplicationDataFolders (string _clientName)
		{
			ApplicationBackupItem [] appItems;
			ArrayList list = new ArrayList();

			if (m_Connection.IsLocalClient(_clientName) == false)
			{
				return new BackupItem[0];
			}
			appItems = ApplicationBackupItem.getAvailableApplications();
			for (int i = 0; i < appItems.Length; i++)
			{
				if (appItems[i].BackupApplication.IsFileSystemDataBackup)
				{
					list.AddRange (appItems[i].GetBackupEntries());
				}
			}
			list.Sort();
			for (int i = 1; i < list.Count; i ++)
			{
				// Searches only the already-kept prefix [0, i), which is sorted, so a duplicate of
				// an earlier item is removed.
				if (list.BinarySearch (0, i, list[i], null) >= 0)
				{ 
					list.RemoveAt (i);
					i --;
				}
			}

			return list.ToArray (typeof(BackupItem)) as BackupItem[];
		}

		public string[] GetAllApplicationDirectories (string _clientName)
		{
			return this.GetRoots (this.GetAllApplicationDataFolders (_clientName));
		}

		/// <summary>
		/// Returns the application data folders not yet among the client's backup entries, compared
		/// with BackupItem's own ordering.
		/// </summary>
		public string [] GetAllApplicationUndefinedDataFolders (string _clientName)
		{
			BackupItem [] folders, backupEntries;
			ArrayList list = new ArrayList();

			if (m_Connection.IsLocalClient(_clientName) == false)
			{
				return new string[0];
			}
			backupEntries = m_Connection.ReadBackupEntry ("", "", (byte)0);
			folders = this.GetAllApplicationDataFolders (_clientName);
			Array.Sort (backupEntries);
			for (int i = 0; i < folders.Length; i++)
			{
				if (Array.BinarySearch (backupEntries, 0, backupEntries.Length, folders[i], null) < 0)
				{
					list.Add (folders [i]);
				}
			}

			return this.GetRoots (list.ToArray (typeof (BackupItem)) as BackupItem[]);
		}

		/// <summary>
		/// Null input gives an empty array.
		/// </summary>
		public string[] GetRoots (BackupItem[] _list)
		{
			string[] list = new string[(_list == null) ? 0 : _list.Length];
			for (int i = 0; i < list.Length; i++)
			{
				list[i] = _list[i].FolderPathName;
			}

			return list;
		}

		#endregion

		public string[] GetServerBackupInstances (string _appId)
		{
			try
			{
				return m_Connection.GetServerBackupInstances (_appId);
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return new string [0];
		}

		/// <summary>
		/// The composite-name flag comes from the application when it is a server backup one, and
		/// is false otherwise.
		/// </summary>
		public string [] GetServerBackupObjects (string _appId, string _instanceId)
		{
			try
			{
				Dratavo.CDPClientCore.Application.IBackupServerApplication app = 
					ApplicationBackupItem.getApplication (_appId) as Dratavo.CDPClientCore.Application.IBackupServerApplication;

				return m_Connection.GetServerBackupObjects (_appId, _instanceId, app != null && app.IsObjectNameComposite);
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return new string[0];
		}

		public BackupFileInfo [] GetServerBackupObjects (string _appId, string _instanceId, string _objectId)
		{
			try
			{
				return m_Connection.GetServerObjectBackup (_appId, _instanceId, _objectId);
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return new BackupFileInfo[0];
		}

		/// <summary>
		/// Asks the application itself, passing it the raw connection.
		/// </summary>
		public Dratavo.CDPClientCore.Application.ServerObjectBackupInfo[] GetBackupObjectBackup (
			Dratavo.CDPClientCore.Application.IBackupServerApplication _app, Dratavo.CDPClientCore.Application.ObjectName _instance, Dratavo.CDPClientCore.Application.ObjectName _obName)
		{
			try
			{
				return _app.GetBackupObjectBackup (_instance, _obName, this.m_Connection);
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return new Dratavo.CDPClientCore.Application.ServerObjectBackupInfo[0];
		}

		/// <summary>
		/// Runs the SQL on the server into a named table. Returns null after a reported failure.
		/// </summary>
		public System.Data.DataTable GetRecordSet (string _sql, string _tableName)
		{
			try
			{
				return m_Connection.GetRecordSet (_sql, _tableName, null);
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return null;
		}

		/// <summary>
		/// Fills the given table, passing its name along; a null table passes null for both.
		/// </summary>
		public System.Data.DataTable GetRecordSet (string _sql, System.Data.DataTable _table)
		{
			try
			{
				return m_Connection.GetRecordSet (_sql, _table == null ? null : _table.TableName, _table);
			}
			catch (Exception _e)
			{
				OnException (_e);
			}

			return null;
		}
	}
}
