/*
 * Common base for test cases: it holds server connection settings, a test number, a name, a
 * description, and an OnTaskEvent event that subclasses raise through RaiseOnTaskEvent. Main runs
 * the subclass's Run and turns any exception into an Exception event followed by a Test OnEnd, so
 * a failed run still ends its iteration. GetCDPConnection and PutCDPConnection open and close a
 * connection built from the stored settings.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Dratavo.CDPClientCore;

namespace dratavo.tester {
	/// <summary>
	/// Summary description for TesterProcess.
	/// </summary>
	public abstract class TesterProcessBase : ITesterProcess, ICloneable {
		public string ServerID;
		public string ServerIP;
		public ushort ServerPort;
		public string UserName;
		public string Password;
		private OnTaskEvent _onTaskEvent;
		protected int mTestNo = 0;
		protected string mName = string.Empty;
		protected string mDescription = string.Empty;
		protected TesterProcessCollection mParent = null;
		protected bool mIterationDone = false;

		/// <summary>
		/// Starts with empty credentials and port 0, then takes the server id, address and port
		/// from the registered default server when one exists. User name and password stay empty
		/// until SetConnectionInfo is called.
		/// </summary>
		public TesterProcessBase() {
			ServerID = "";
			ServerIP = "";
			ServerPort = 0;
			UserName = "";
			Password = "";

			string defaultServerId = ClientSettings.GetDefaultDratavoServerId();
			if (defaultServerId != null) {
				ServerAddress address = ClientSettings.GetRegisteredDratavoServer(defaultServerId);
				if (address != null) {
					ServerID = address.Id;
					ServerIP = address.Server;
					ServerPort = address.Port;
				}
			}
		}

		/// <summary>
		/// Add and remove are synchronized on the instance, so handlers attached from different
		/// threads do not lose each other's delegate updates.
		/// </summary>
		public event OnTaskEvent TaskEvent {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
					_onTaskEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
					_onTaskEvent -= value;
			}
		}

		/// <summary>
		/// Does nothing without a handler, not even updating mIterationDone. Each raised event
		/// resets the flag, and only a Test OnEnd sets it true.
		/// </summary>
		protected void RaiseOnTaskEvent(object _context, TaskId _taskId, TaskOp _taskOp, string _subTask, EventPhase _eventPhase, MessageClass _messageClass, string _message)
		{
			if (_onTaskEvent != null)
			{
				mIterationDone = (_taskId == TaskId.Test && _eventPhase == EventPhase.OnEnd);
				_onTaskEvent(_context, _taskId, _taskOp, _subTask, _eventPhase, _messageClass, _message);
			}
		}
		
		public bool IterationDone {
			get {
				return mIterationDone;
			}
		}

		public int TestNo {
			get {
				return mTestNo;
			}
			set {
				mTestNo = value;
			}
		}

		public string Name {
			get {
				return mName;
			}
		}

		public string Description {
			get {
				return mDescription;
			}
		}
		
		/// <summary>
		/// Always reports 0 and ignores assignments.
		/// </summary>
		public int Iterations {
			get {
				return 0;
			}
			set {
			}
		}

		/// <summary>
		/// Handlers receive the test instance itself as their context.
		/// </summary>
		public object EventContext {
			get {
				return this;
			}
		}

		public TesterProcessCollection Parent {
			get {
				return mParent;
			}
			set {
				mParent = value;
			}
		}

		/// <summary>
		/// Catches any exception from Run and raises an Exception event carrying the message,
		/// source and stack trace, then a Test OnEnd so IterationDone becomes true.
		/// </summary>
		public void Main() {
			OnTaskEvent onTaskEvent = new OnTaskEvent(RaiseOnTaskEvent);

			try {
				Run();
			}
			catch (Exception e) {
				onTaskEvent(EventContext, TaskId.Exception, TaskOp.None, "", EventPhase.None, MessageClass.Exception, e.Message + " | " + e.Source + " | " + e.StackTrace);
				onTaskEvent(EventContext, TaskId.Test, TaskOp.None, "", EventPhase.OnEnd, MessageClass.None, string.Empty);
			}
		}

		public abstract void InitializeTestParameter(string _description, Hashtable _parameters);

		public abstract string[] getParameterNames();

		public abstract object Clone();

		public abstract void Run();
		
		public void SetConnectionInfo(string _serverIP, UInt16 _serverPort, string _userName, string _password, string _serverID) {
			ServerID = _serverID;
			ServerIP = _serverIP;
			ServerPort = _serverPort;
			UserName = _userName;
			Password = _password;
		}

		/// <summary>
		/// Builds the connection from the current field values, so SetConnectionInfo must come
		/// first to replace the registry defaults; release it with PutCDPConnection.
		/// </summary>
		public DratavoConnection GetCDPConnection() {
			return DratavoConnection.GetDratavoConnection( ServerIP, ServerPort, UserName, Password, ServerID );
		}
		
		/// <summary>
		/// Closes the given connection; a null argument is ignored.
		/// </summary>
		public void PutCDPConnection(DratavoConnection _connection) {
			if (_connection != null) {
				_connection.Close();
			}
		}
	}
}
