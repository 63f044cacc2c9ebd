/*
 * Keeps one shared server connection in static state and drives it from a one-shot timer that
 * re-arms itself a second after each run. The static constructor loads the default registered
 * server and fires the first tick at once. Each tick applies any pending ResetServer request, then
 * opens a connection when none exists or refreshes the existing one, and reports the outcome
 * through ConnectionEvent with the byte codes below. s_ConnectionErrorSent both suppresses
 * repeated error reports and stops new connect attempts until TryConnect or a reset clears it.
 */
using System;
using Dratavo.CDPClientCore;

namespace dratavo.app.connection.manager
{
    #region Connection definitions

    #region DratavoConnectionManager

    public sealed class DratavoConnectionManager
    {
        /// <summary>
        /// Codes passed as the first argument to ConnectionEvent handlers. CONNECTION_ERROR is sent
        /// with a NetworkServerStatus, CONNECTED and CONNECTED_NOT_REGISTERED with the connection,
        /// and DISCONNECTED with null.
        /// </summary>
        public const byte CONNECTED                 = 0;
        public const byte DISCONNECTED              = 1;
        public const byte CONNECTIONCLOSED          = 2;
        public const byte CONNECTION_ERROR          = 3;
        public const byte CONNECTED_NOT_REGISTERED  = 4;

        private static ConnectionEventHandler onConnection;

        /// <summary>
        /// Snapshot of a requested server change, trimmed and with nulls turned into empty strings,
        /// which OnTimer copies into the public fields.
        /// </summary>
        internal class ResetParam
        {
            public string ServerId;
            public string Server;
            public ushort ServerPort;
            public string UserName;
            public string Password;

            public ResetParam(string _server, ushort _port, string _userName, string _password, string _serverId)
            {
                ServerId = _serverId == null ? "" : _serverId.Trim();
                Server = _server == null ? "" : _server.Trim();
                ServerPort = _port;
                UserName = _userName == null ? "" : _userName.Trim();
                Password = _password == null ? "" : _password.Trim();
            }
        }

        public static event ConnectionEventHandler ConnectionEvent
        {
            // Static accessors marked Synchronized lock on the type, so concurrent subscriptions
            // are combined one at a time.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { onConnection += value; }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { onConnection -= value; }
        }

        /// <summary>
        /// True once an error has been reported. While it is set and no connection exists, OnTimer
        /// makes no connect attempt.
        /// </summary>
        private static bool s_ConnectionErrorSent = false;
        private static bool s_IsSecuredConnection = false;
        /// <summary>
        /// The shared connection; OnTimer creates and discards it, and Shutdown closes it.
        /// </summary>
        private static DratavoClientConnection Connection = null;
        private static System.Threading.Timer Timer = null;
        private static object Lock = new object();
        /// <summary>
        /// Pending request from ResetServer, taken and cleared by the next tick.
        /// </summary>
        private static ResetParam ResetParameters = null;
        public static string ServerId = "";
        public static string Server = "";
        public static ushort ServerPort = 0;
        public static string UserName = "";
        public static string Password = "";

        static DratavoConnectionManager()
        {
            string serverID = Dratavo.CDPClientCore.ClientSettings.GetDefaultDratavoServerId();
            if (serverID != null)
            {
                ServerAddress serverAddr = ClientSettings.GetRegisteredDratavoServer(serverID);
                if (serverAddr != null)
                {
                    ServerId = serverAddr.Id;
                    Server = serverAddr.Server;
                    ServerPort = serverAddr.Port;
                }
            }
            // A due time of 0 with an infinite period makes a one-shot timer that fires right
            // away. OnTimer re-arms it at the end of each run, so ticks never overlap.
            Timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnTimer), null, 0, System.Threading.Timeout.Infinite);
        }

        // Constructor
        public DratavoConnectionManager()
        {
        }

        /// <summary>
        /// Sets the flag for secure dratavo connection
        /// </summary>
        public static bool IsSecuredConnection
        {
            get { return s_IsSecuredConnection; }
            set { s_IsSecuredConnection = value; }
        }

        /// <summary>
        /// Returns if error message has already been sent
        /// </summary>
        public static bool TryConnect
        {
            get { return !s_ConnectionErrorSent; }
            // Setting this to true clears the error flag, so the next tick tries to connect again.
            set { s_ConnectionErrorSent = !value; }
        }

        /// <summary>
        /// Resets the server by changing the IP Address and the port
        /// to the one the passed in parameters.
        /// </summary>
        public static void ResetServer(string _server, ushort _port, string _userName, string _password, string _serverId)
        {
            _serverId = _serverId == null ? "" : _serverId.Trim();
            _server = _server == null ? "" : _server.Trim();
            _userName = _userName == null ? "" : _userName.Trim();
            _password = _password == null ? "" : _password.Trim();
            // A secured connection needs a user name, so an empty one is rejected with
            // ArgumentException before anything is stored.
            if (s_IsSecuredConnection && _userName.Length == 0)
            {
                throw new System.ArgumentException();
            }
            // The request is only queued here. The next timer tick applies it, and only when
            // ConnectionEvent has a handler.
            ResetParameters = new ResetParam(_server, _port, _userName, _password, _serverId);
        }

        /// <summary>
        /// Resets the username and password for the connection to the server
        /// </summary>
        public static bool ResetAuthentication(string _server, string _userName, string _password)
        {
            _server = _server == null ? "" : _server.Trim();
            // Credentials change only when _server matches the current Server, ignoring case.
            // Nothing reconnects here, but later refreshes and new connections use the new
            // Password.
            if (string.Compare(_server, Server, true) == 0)
            {
                UserName = _userName == null ? "" : _userName.Trim();
                Password = _password == null ? "" : _password.Trim();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the list of dratavo servers
        /// </summary>
        public static ServerAddress[] GetServers()
        {
            // Entries without an Id take their Server value as Id; any exception yields an empty
            // array.
            try
            {
                ServerAddress[] serverList = ServerAddress.GetDratavoServerList();
                for (int i = 0; i < serverList.Length; ++i)
                {
                    if (serverList[i].Id == null || serverList[i].Id.Length == 0)
                    {
                        serverList[i].Id = serverList[i].Server;
                    }
                }
                return serverList;
            }
            catch (Exception)
            {
            }
            return new ServerAddress[0];
        }

        /// <summary>
        /// Gets the network connection object to a Backup Server.
        /// </summary>
        public static DratavoClientConnection GetConnection()
        {
            if (Connection == null)
            {
                return null;
            }

            // An Open shared connection is returned as is. Otherwise a new one is opened with the
            // same server, the shared connection's user name and the current Password, and it is
            // returned without replacing Connection.
            DratavoConnectionState state = Connection.GetConnectionState();
            if (state == DratavoConnectionState.Open)
            {
                return Connection;
            }

            // Connection was dropped. Reestablish connection.
            DratavoClientConnection conn = DratavoClientConnection.GetConnection(Connection.Server, Connection.ServerPort,
                                                                             Connection.m_Connection.UserName, Password,
                                                                             Connection.ServerName);
            if (conn != null)
            {
                // When the shared connection acts for a client other than the local one, the new
                // connection impersonates that client too.
                if (string.Compare(Connection.GetClientName(), Connection.GetLocalClientName(), true) != 0)
                {
                    conn.ImpersonateClient(Connection.GetClientName());
                }
            }
            return conn;
        }

        /// <summary>
        /// Opens a new connection to the Dratavo Server and returns
        /// the Connection object to the caller.  This call is typically used when file restore
        /// needs to be done on another thread.
        /// </summary>
        public static DratavoClientConnection OpenConnection()
        {
            return DratavoClientConnection.GetConnection(Server, ServerPort, UserName, Password, ServerId);
        }

        /// <summary>
        /// Closes the connection to the passed in DratavoClientConnection.  This
        /// call is used on a thread when the connection object was opened
        /// using DratavoConnectionManager::OpenConnection();
        /// </summary>
        /// <param name="_connection"></param>
        /// <seealso cref="DratavoConnectionManager.OpenConnection"/>
        public static void CloseConnection(DratavoClientConnection _connection)
        {
            // The shared connection is never closed here, so passing it does nothing.
            if (_connection != null && _connection != Connection)
            {
                _connection.CloseConnection();
            }
        }

        public static void Shutdown()
        {
            // Closes the shared connection but leaves the field set.
            if (Connection != null)
            {
                Connection.CloseConnection();
            }
        }

        /// <summary>
        /// Returns the description of the server.
        /// </summary>
        public static string GetServerDescription()
        {
            // Fallback order: the live connection's description, then the default registered
            // server's description if that server has an Id, then the ServerId field.
            if (Connection != null)
            {
                return Connection.ServerDescription;
            }

            // Server is not initialized
            string serverID = Dratavo.CDPClientCore.ClientSettings.GetDefaultDratavoServerId();
            if (serverID != null)
            {
                ServerAddress serverAddr = ClientSettings.GetRegisteredDratavoServer(serverID);
                if (serverAddr != null)
                {
                    if (serverAddr.Id != null && serverAddr.Id.Length > 0)
                    {
                        return serverAddr.Description;
                    }
                }
            }
            return ServerId;
        }

        /// <summary>
        /// Runs on a thread-pool thread about once a second. After applying a pending reset, each
        /// tick under Lock either connects when there is no connection and no error flag, or
        /// refreshes an existing connection. Nothing runs while ConnectionEvent has no handlers,
        /// and a pending reset waits until one is added.
        /// </summary>
        private static void OnTimer(object _state)
        {
            try
            {
                if (onConnection != null)
                {
                    NetworkServerStatus error;
                    // The request is taken and cleared before the lock, so a ResetServer call made
                    // later in this tick is kept for the next one.
                    ResetParam reset = ResetParameters;
                    ResetParameters = null;
                    lock (Lock)
                    {
                        // Reset the server and ports is asked by the calling program
                        if (reset != null)
                        {
                            ServerId = reset.ServerId;
                            Server = reset.Server;
                            ServerPort = reset.ServerPort;
                            UserName = reset.UserName;
                            Password = reset.Password;
                            // A user name with an empty password sets the error flag, so no
                            // connection is tried until TryConnect is set or another reset
                            // arrives.
                            s_ConnectionErrorSent = (UserName.Length > 0 && Password.Length == 0);
                            if (Connection != null)
                            {
                                Connection.CloseConnection();
                                Connection = null;
                                // Listeners hear DISCONNECTED first; the new server is then tried
                                // later in this same tick if the error flag stayed clear.
                                onConnection(DratavoConnectionManager.DISCONNECTED, null);
                            }
                        }

                        if (!s_ConnectionErrorSent && Connection == null)
                        {
                            error = default(NetworkServerStatus);
                            // Secured mode needs a user name to connect, and plain mode needs a
                            // server address; without it the tick does nothing more.
                            if (s_IsSecuredConnection ? UserName.Length > 0 : Server.Length > 0)
                            {
                                Connection = DratavoClientConnection.GetConnection(Server, ServerPort, UserName, Password, ServerId, out error);

                                //We are connecting using IP Address and we are in non E-Discovery Mode then we need to validate the ServerId if provided
                                //If the serverid is same as serverip address then there is no way for us to determine whether we are connected to the right Dratavo/E-Discovery Server                                
                                if (Connection != null && string.Compare(Server, Connection.m_Connection.Server, true) == 0 &&
                                    ServerId.Length > 0 && Connection.m_Connection.Id.Length > 0 &&
                                    string.Compare(ServerId, Connection.m_Connection.Server, true) != 0 &&
                                    string.Compare(ServerId, Connection.m_Connection.Id, true) != 0)
                                {
                                    // Reached when the connection went to the requested address
                                    // but the server identifies as neither the expected ServerId
                                    // nor that address. The connection is dropped and reported as
                                    // HostUnreachable.
                                    Connection.CloseConnection();
                                    Connection = null;
                                    DratavoClientConnection.ResetBackupServer();
                                    s_ConnectionErrorSent = true;
                                    onConnection(CONNECTION_ERROR, NetworkServerStatus.HostUnreachable);
                                }
                                else if (Connection != null)
                                {
                                    s_ConnectionErrorSent = false;
                                    if (Connection.IsRegistered())
                                    {
                                        //if the connection is valid then we need to check whether this Dratavo/E-Discovery
                                        //Server is already registered.
                                        ServerAddress[] serverGrp = ClientSettings.GetRegisteredDratavoServerList();
                                        ServerAddress con = new ServerAddress(Connection.ServerName, Connection.ServerDescription,
                                                                              Connection.Server, Connection.ServerPort, 0);
                                        foreach (ServerAddress data in serverGrp)
                                        {
                                            // A registered server whose address matches this
                                            // connection's Server but whose Id differs makes
                                            // ResetBackupServer take this connection's address;
                                            // only the first match counts.
                                            if (string.Compare(con.Server, data.Server, true) == 0 && string.Compare(con.Id, data.Id, true) != 0)
                                            {
                                                DratavoClientConnection.ResetBackupServer(con);
                                                break;
                                            }
                                        }
                                        onConnection(DratavoConnectionManager.CONNECTED, Connection);
                                    }
                                    else if (s_IsSecuredConnection) // Dratavo server is not registered
                                    {
                                        onConnection(DratavoConnectionManager.CONNECTED_NOT_REGISTERED, Connection);
                                    }
                                    else // E-Discovery server is not registered, we need to authenticate it.
                                    {
                                        // When not in secured mode, an unregistered server is
                                        // dropped and reported as ServerNotRegistered, with the
                                        // error flag set so later ticks do not retry.
                                        Connection.CloseConnection();
                                        Connection = null;
                                        s_ConnectionErrorSent = true;
                                        onConnection(CONNECTION_ERROR, NetworkServerStatus.ServerNotRegistered);
                                    }
                                }
                                else if (!s_ConnectionErrorSent)
                                {
                                    // error holds the status from GetConnection's out parameter
                                    // and is reported once.
                                    s_ConnectionErrorSent = true;
                                    onConnection(CONNECTION_ERROR, error);
                                }
                            }
                        }
                        else if (Connection != null && !Connection.RefreshConnection(Password, true))
                        {
                            if (!s_ConnectionErrorSent)
                            {
                                s_ConnectionErrorSent = true;
                                onConnection(DratavoConnectionManager.DISCONNECTED, null);
                                onConnection(CONNECTION_ERROR, NetworkServerStatus.HostUnreachable);
                            }
                            Connection.CloseConnection();
                            Connection = null;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are only written to the console; the timer is re-armed below either
                // way.
                Console.WriteLine(e.Message);
            }
            Timer.Change(1000, System.Threading.Timeout.Infinite);
        }
    }
    #endregion DratavoConnectionManager
    #endregion Connection definitions
}
