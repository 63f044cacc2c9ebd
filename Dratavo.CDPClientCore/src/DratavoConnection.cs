using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Data;

namespace Dratavo.CDPClientCore
{
  //------------------------------------------------------------------------------

  public sealed class DratavoConnection : IDisposable
  {
    //----------------------------------------------------------------------------

    private static string [] s_CommandLineArgs;

    /// <summary>
    /// Set by Dispose and never cleared; most methods check it first and throw
    /// InvalidOperationException, and GetConnectionState reports Closed once it is set.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// Native connection handle used by every instance call. Dispose sets it back to IntPtr.Zero
    /// after closing it, so the native close runs at most once.
    /// </summary>
    private IntPtr Handle;
    /// <summary>
    /// Cache of the current client name. It is null until GetClientName first succeeds, and
    /// ImpersonateClient resets it so the next read asks the server for the new identity.
    /// </summary>
    private string ClientName;
    /// <summary>
    /// Client name captured once in CreateDratavoConnection, before any impersonation.
    /// IsImpersonated compares the current name against it.
    /// </summary>
    private string LocalClientName;

    /// <summary>
    /// These read-only fields copy the ServerAddress values read from the handle when the
    /// connection is created and do not change afterwards.
    /// </summary>
    public readonly string Id;
    public readonly string Description;
    public readonly string Server;
    public readonly ushort Port;
    public readonly string UserName;

    //----------------------------------------------------------------------------

    static DratavoConnection()
    {
      // The arguments are cached once per process. The sort with a case-insensitive comparer is
      // required because GetFolder looks up a switch with Array.BinarySearch using the same
      // comparer, and binary search only gives correct answers on an array sorted by that
      // comparer.
      DratavoConnection.s_CommandLineArgs = System.Environment.GetCommandLineArgs();
      Array.Sort(DratavoConnection.s_CommandLineArgs, new CaseInsensitiveComparer());
    }

    //----------------------------------------------------------------------------

    private DratavoConnection(
      IntPtr _Handle,
      string _id,
      string _description,
      string _server,
      ushort _port,
      string _userName)
    {
      disposed = false;
      // Null means not yet read, so the first GetClientName call goes to the server.
      ClientName = null;
      LocalClientName = "";
      // A null user name is stored as an empty string, so readers of UserName never see null.
      UserName = (_userName == null) ? "" : _userName;
      Handle = _Handle;
      Id = _id;
      Description = _description;
      Server = _server;
      Port = _port;
    }

    //----------------------------------------------------------------------------

    public void Dispose()
    {
      // SuppressFinalize stops the finalizer from running Dispose a second time after an explicit
      // Dispose or Close.
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    //----------------------------------------------------------------------------

    private void Dispose(bool disposing)
    {
      // The handle is closed only once and only when it is non-zero. A second Dispose, or the
      // finalizer after an explicit Dispose, finds disposed already set and does nothing.
      if (!disposed && Handle != IntPtr.Zero)
      {
        LibraryWrap.CloseCDPConnection(Handle);
        // Zeroing the handle after closing keeps any later call from reusing a closed handle
        // value.
        Handle = IntPtr.Zero;
      }

      // The flag is set even when the handle was already zero, so the object counts as closed
      // either way.
      disposed = true;
    }

    //----------------------------------------------------------------------------

    ~DratavoConnection() { Dispose(false); }

    //----------------------------------------------------------------------------

    public void Close() { Dispose(); }
    
    //----------------------------------------------------------------------------

    public UInt64 GetRootChangeEventCount() { return DratavoLog.GetSystemRootChangeEventCount(); }

    //----------------------------------------------------------------------------

    private static DratavoConnection CreateDratavoConnection(IntPtr _ptr, string _userName)
    {
      // A zero handle from the native open gives a null connection rather than an exception.
      if (IntPtr.Zero == _ptr)
      {
        return null;
      }

      ServerAddress cia;

      // If reading the connection info fails, the native handle is closed here before the
      // exception is rethrown. No DratavoConnection exists yet to own that handle, so without this
      // step it would leak.
      try
      {
        cia = ServerAddress.GetConnectionInfo(_ptr);
      }
      catch
      {
        LibraryWrap.CloseCDPConnection(_ptr);
        throw;
      }

      // The handle's ownership moves to the new object here, so from now on Dispose or the
      // finalizer closes it.
      DratavoConnection lc = new DratavoConnection(_ptr, cia.Id, cia.Description, cia.Server, cia.Port, _userName);
      // Reading the name at creation time fills both LocalClientName and the ClientName cache with
      // the same value, so IsImpersonated starts out false.
      lc.LocalClientName = lc.GetClientName();
      return lc;
    }

    //----------------------------------------------------------------------------

    public static DratavoConnection GetDratavoConnection()
    {
      // Opens a connection with an empty address, port 0, and empty user name, password and id,
      // discarding the status and error message.
      return GetDratavoConnection("", 0, "", "", "");
    }

    //----------------------------------------------------------------------------

    public static DratavoConnection GetDratavoConnection(string ip, ushort port, string id)
    {
      // Connects with the given address, port and id and no credentials; the status and message
      // are dropped, so a failed open only shows as a null result.
      return GetDratavoConnection(ip, port, "", "", id);
    }

    //----------------------------------------------------------------------------

    public static DratavoConnection GetDratavoConnection(
      string ip,
      ushort port,
      string userName,
      string password,
      string id)
    {
      string ex_msg;
      NetworkServerStatus nss;
      // Forwards to the full overload and discards status and message; callers get only a
      // connection or null.
      return GetDratavoConnection(ip, port, userName, password, id, out nss, out ex_msg);
    }

      //----------------------------------------------------------------------------

      public static DratavoConnection GetDratavoConnection(
        string ip,
        ushort port,
        string userName,
        string password,
        string id,
        out NetworkServerStatus status,
        out string errorMessage)
    {
      // The native call leaves this at zero on success and sets it to an error object on failure;
      // that non-zero value, not the returned handle, is what signals the error.
      IntPtr ex_ptr = IntPtr.Zero;

      IntPtr ptr = LibraryWrap.GetCDPConnectionW_(ip, port, userName, password, id, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        // The native error is read into a DratavoException, but it is not thrown here: its code
        // picks the status and its message becomes errorMessage, and the method returns null.
        DratavoException ex = DratavoException.Read(ex_ptr);

        // Version mismatches and an invalid license get their own statuses, and four
        // authentication and access codes share ServiceAuthenticationError; codes not listed fall
        // through to the message-based mapping below.
        if (ex.ErrorCode == DratavoErrorCode.ERR_CLIENTOUTOFDATE)
        {
          status = NetworkServerStatus.ClientOutOfDate;
        }
        else if (ex.ErrorCode == DratavoErrorCode.ERR_SERVEROUTOFDATE)
        {
          status = NetworkServerStatus.ServerOutOfDate;
        }
        else if (ex.ErrorCode == DratavoErrorCode.ERR_LICENSE_INVALID)
        {
          status = NetworkServerStatus.InvalidLicense;
        }
        else if (ex.ErrorCode == DratavoErrorCode.ERR_AUTHENTICATIONFAILED ||
          ex.ErrorCode == DratavoErrorCode.ERR_ANONYMOUS_DISALLOWED ||
          ex.ErrorCode == DratavoErrorCode.ERR_ACCESS_FAILED ||
          ex.ErrorCode == DratavoErrorCode.ERR_INVALIDKEY)
        {
          status = NetworkServerStatus.ServiceAuthenticationError;
        }
        else
        {
          // For any other error code, the status is derived from the text of the error message by
          // ClientUtility.GetNetworkServerStatus.
          status = ClientUtility.GetNetworkServerStatus(ex.Message);
        }

        errorMessage = ex.Message;
        return null;
      }

      status = NetworkServerStatus.Ok;
      errorMessage = "";
      // A success status is set even though CreateDratavoConnection can still return null, when the
      // handle is zero, or throw, when reading the connection info fails.
      return CreateDratavoConnection(ptr, userName);
    }

    //----------------------------------------------------------------------------

    public TCPIPNetworkSettings GetApplianceNetworkSettings()
    {
      IntPtr ex_ptr = IntPtr.Zero;
      // This call and the next several pass Handle without checking the disposed flag; after
      // Dispose the handle is IntPtr.Zero and that value goes to the native side.
      IntPtr hptr = LibraryWrap.GetApplianceNetworkSettings_(Handle, ref ex_ptr);
      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
      // The returned pointer is decoded only after the error pointer has been checked, so Read
      // never sees the result of a failed call.
      return TCPIPNetworkSettings.Read(hptr);
    }

    //----------------------------------------------------------------------------

    public TCPConnectivityStatus TestInternetConnectivity(
      string _url,
      ushort _port,
      int _timeout)
    {
      IntPtr ex_ptr = IntPtr.Zero;
      // The timeout is passed through unchanged in whatever unit the native function expects.
      int stat = LibraryWrap.TestInternetConnectivityW(
        Handle, _url, _port, _timeout, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      // The native integer is cast straight to TCPConnectivityStatus; a value with no matching
      // member still casts, without any check.
      return (TCPConnectivityStatus)stat;
    }
    //----------------------------------------------------------------------------

    public void SetMailConfiguration(
      string _toEmail,
      string _fromEmail,
      string _fromDomain,
      string _mailServer,
      string _userName,
      string _password)
    {
      IntPtr ex_ptr = IntPtr.Zero;
      // All six strings are passed as given, null included; nothing is validated on the managed
      // side.
      LibraryWrap.SetMailConfigurationW(Handle,
        _toEmail,
        _fromEmail,
        _fromDomain,
        _mailServer,
        _userName,
        _password,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public EMailSettings GetMailConfiguration()
    {
      IntPtr ex_ptr = IntPtr.Zero;
      IntPtr hptr = LibraryWrap.GetMailConfiguration_(Handle, ref ex_ptr);
      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
      return EMailSettings.Read(hptr);
    }

    //----------------------------------------------------------------------------

    public void TestMailConfiguration()
    {
      IntPtr ex_ptr = IntPtr.Zero;
      // No result comes back; success is only the absence of a native error pointer.
      LibraryWrap.TestMailConfiguration(Handle, ref ex_ptr);
      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public static void CheckApplianceIsPritaVioBox()
    {
      IntPtr ex_ptr = IntPtr.Zero;
      // Static check that needs no connection handle; it throws the native error if there is one
      // and otherwise returns quietly.
      LibraryWrap.CheckApplianceIsPritaVio_(ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public bool IsRegistered()
    {
      IntPtr ex_ptr = IntPtr.Zero;
      // The native call returns an int flag: zero maps to false and any other value to true.
      int ret = LibraryWrap.IsRegistered(Handle, ref ex_ptr);
      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return (ret == 0) ? false : true;
    }

    //----------------------------------------------------------------------------

    public DratavoConnectionState GetConnectionState()
    {
      // After Dispose the state is answered locally as Closed, without calling native code with
      // the zeroed handle.
      if (disposed)
      {
        return DratavoConnectionState.Closed;
      }

      // The native integer is cast straight to DratavoConnectionState.
      return (DratavoConnectionState)LibraryWrap.GetCDPConnectionState(Handle);
    }

    //----------------------------------------------------------------------------

    public ServerVersion GetServerVersion()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      // The server version arrives packed into one 64-bit value with four 16-bit parts.
      UInt64 ver = LibraryWrap.GetServerVersion_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      // Each shift moves one 16-bit part to the bottom and the ushort cast keeps only those 16
      // bits, from the most significant part to the least. Example: 0x0001000200030004 gives the
      // parts 1, 2, 3 and 4.
      return new ServerVersion(
        (ushort)(ver >> 48),
        (ushort)(ver >> 32),
        (ushort)(ver >> 16),
        (ushort)(ver));
    }

    //----------------------------------------------------------------------------

    public bool IsImpersonated()
    {
      // True when the current client name, which changes after ImpersonateClient, differs from the
      // name seen at connect time, ignoring case. Both names come from GetClientName, so this can
      // throw or make a native call.
      return (0 == String.Compare(GetClientName(), GetLocalClientName(), true)) ? false : true;
    }

    //----------------------------------------------------------------------------

    public bool ImpersonateClient(string _clientName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      // This check comes after ex_ptr is declared but before any native call, so a disposed
      // connection never reaches native code here.
      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The native result is an int flag; zero maps to false below.
      int ret = LibraryWrap.ImpersonateClientW_(
        Handle,
        _clientName,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      // The cached name is dropped only after the native call has succeeded, so a failed
      // impersonation keeps the old cached name.
      ClientName = null;
      return (ret == 0) ? false : true;
    }

    //----------------------------------------------------------------------------

    public string GetClientName()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      // A cached name is returned before the disposed check, so after Dispose a name read earlier
      // is still returned, while a first read throws InvalidOperationException.
      if (ClientName != null)
      {
        return ClientName;
      }

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The string is read from the returned pointer before the error pointer is checked; on
      // failure the decoded value is thrown away when the exception is raised.
      string name = DratavoStreamUtility.ReadSzString(
        LibraryWrap.GetClientName_(Handle, ref ex_ptr));

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      // A null or empty name is treated as an error even when native code reported none, so the
      // cache never stores an empty name.
      if (name == null || name.Length == 0)
      {
        throw new DratavoException();
      }

      // Caching here means later calls, including IsImpersonated and IsLocalClient, make no native
      // call until ImpersonateClient clears it.
      ClientName = name;
      return ClientName;
    }

    //----------------------------------------------------------------------------

    public string GetLocalClientName()
    {
      // Returns the value captured at creation; it is "" only if creation had not yet filled it.
      return LocalClientName;
    }

    //----------------------------------------------------------------------------

    public bool IsLocalClient(string _clientName)
    {
      // Case-insensitive comparison against the current, possibly impersonated, name. Example:
      // "PC1" and "pc1" match. A null argument only matches if the other side is null too, and
      // GetClientName never returns null.
      return (0 == String.Compare(_clientName, GetClientName(), true)) ? true : false;
    }

    //----------------------------------------------------------------------------

    public DratavoClient[] GetClients()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The list pointer is decoded by DratavoClient.ReadList only after the error check.
      IntPtr li = LibraryWrap.GetClients_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return DratavoClient.ReadList(li);
    }

    //----------------------------------------------------------------------------

    public void UpdateClientInfo(string _description, string _emailId)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      // The description must contain non-whitespace text; null, "" or "  " throw ArgumentException
      // before the disposed check. The e-mail id is not checked.
      if (_description == null || _description.Trim().Length == 0)
      {
        throw new ArgumentException();
      }

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      LibraryWrap.UpdateClientInfoW_(Handle, _description, _emailId, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public byte [] GetEncryptionKey(byte _type)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The key type byte is passed through unchanged; the returned bytes are decoded by
      // DratavoStreamUtility.ReadBytes after the error check.
      IntPtr key_ptr = LibraryWrap.GetEncryptionKey(Handle, _type, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return DratavoStreamUtility.ReadBytes(key_ptr);
    }

    //----------------------------------------------------------------------------

    public void SetEncryptionKey(byte _type, byte _action, byte [] _key)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // A null key is sent with length 0, so clearing or omitting a key does not throw on the
      // managed side.
      LibraryWrap.SetEncryptionKey(
        Handle,
        _type,
        _action,
        _key,
        (_key == null) ? 0 : _key.Length,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public byte [] GenerateEncryptionKey(byte _type)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Same shape as GetEncryptionKey, but the server generates the key and the returned bytes
      // hold it.
      IntPtr li = LibraryWrap.GenerateEncryptionKey(Handle, _type, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return DratavoStreamUtility.ReadBytes(li);
    }

    //----------------------------------------------------------------------------

    public ServerInfo GetServerInfo()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The configuration read by this call is decoded into a ServerInfo, the same type
      // UpdateServerInfo sends back.
      IntPtr li = LibraryWrap.GetServerConfiguration_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return ServerInfo.Read(li);
    }

    //----------------------------------------------------------------------------

    public void UpdateServerInfo(ServerInfo _serverInfo)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      // Rejects a missing ServerInfo or one whose description is null or only whitespace, before
      // the disposed check; the other fields are not checked.
      if (_serverInfo == null || _serverInfo.Description == null || _serverInfo.Description.Trim().Length == 0)
      {
        throw new ArgumentException();
      }

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Boolean settings cross the native boundary as 1 or 0; every other field is passed as it
      // is.
      LibraryWrap.SetServerConfigurationW_(
        Handle,
        _serverInfo.LicenseKey,
        _serverInfo.Description,
        _serverInfo.FirstName,
        _serverInfo.LastName,
        _serverInfo.EmailId,
        _serverInfo.Password,
        _serverInfo.Status,
        _serverInfo.AllowAutoCreateOwner ? 1 : 0,
        _serverInfo.ConnectionSecurityEnabled ? 1 : 0,
        _serverInfo.OffsiteBackupEnabled ? 1 : 0,
        _serverInfo.RemoteAccessEnabled ? 1 : 0,
        _serverInfo.RemoteShareEnabled ? 1 : 0,
        _serverInfo.DiskQuota,
        _serverInfo.OffsiteQuota,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void ResetServerAdminPassword()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // No return value; success is only the absence of a native error pointer.
      LibraryWrap.ResetServerAdminPassword(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public UInt16 [] GetParentTCPConnectionPorts()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The port list is decoded from the returned pointer before the error pointer is checked; on
      // failure the decoded value is discarded when the exception is thrown.
      ushort [] ret = DratavoStreamUtility.ReadUInt16List(
        LibraryWrap.GetParentTCPConnectionPorts(Handle, ref ex_ptr));

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return ret;
    }

    //----------------------------------------------------------------------------

    public void SetParentTCPConnectionPorts(UInt16 [] _port)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // A null array is sent with count 0, and the length is cast to UInt32 for the native call.
      LibraryWrap.SetParentTCPConnectionPorts(Handle, _port, (UInt32)(_port == null ? 0 : _port.Length), ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public CDPServerProcesses GetApplianceStatus()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The status pointer is decoded into CDPServerProcesses after the error check.
      IntPtr li = LibraryWrap.GetApplianceStatus_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return CDPServerProcesses.Read(li);
    }

    //----------------------------------------------------------------------------

    public void AddClient(string _clientName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Adds a client by name; name validation, including null or duplicates, is left to the
      // native side.
      LibraryWrap.AddClientW_(Handle, _clientName, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void DeleteClient(string _clientName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Deletes the named client; errors such as an unknown name come back through ex_ptr.
      LibraryWrap.DeleteClientW_(Handle, _clientName, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void RenameClient(string _clientName, string _newClientName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Renames a client; both names go to native code unchecked.
      LibraryWrap.RenameClientW_(Handle, _clientName, _newClientName, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void ResetClientCookie(string _clientName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Resets the named client's cookie on the server; nothing is returned.
      LibraryWrap.ResetClientCookieW_(Handle, _clientName, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public Policy [] GetPolicies()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      IntPtr li = LibraryWrap.GetPolicies_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      // An empty or null list from ReadList is returned as it is, with no conversion.
      return Policy.ReadList(li);
    }

    //----------------------------------------------------------------------------

    public Policy GetPolicy(string _name)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The by-name lookup returns a list pointer, of which only the first entry is used below.
      IntPtr li = LibraryWrap.GetPolicyByNameW_(Handle, _name, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      Policy[] ps = Policy.ReadList(li);

      // Returns the first decoded policy, or null when the list is null or empty, so an unknown
      // name gives null rather than an exception unless native code reports an error.
      return ((null != ps && ps.Length > 0) ? ps[0] : null);
    }

    //----------------------------------------------------------------------------

    public Policy GetPolicy(UInt64 _id)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Same as the by-name lookup but keyed by the numeric policy id; a missing id yields null.
      IntPtr li = LibraryWrap.GetPolicyById_(Handle, _id, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      Policy[] ps = Policy.ReadList(li);

      return ((null != ps && ps.Length > 0) ? ps[0] : null);
    }

    //----------------------------------------------------------------------------

    public Policy GetDefaultPolicy()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The default policy also comes back as a list, and the first entry or null is returned.
      IntPtr li = LibraryWrap.GetDefaultPolicy_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      Policy[] ps = Policy.ReadList(li);

      return ((null != ps && ps.Length > 0) ? ps[0] : null);
    }

    //----------------------------------------------------------------------------

    public Policy GetClientPolicy()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The policy assigned to this client, read the same way: first list entry or null.
      IntPtr li = LibraryWrap.GetClientPolicy_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      Policy[] ps = Policy.ReadList(li);

      return ((null != ps && ps.Length > 0) ? ps[0] : null);
    }

    //----------------------------------------------------------------------------

    public void AddPolicy(Policy _policy)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      // The policy must have a name containing non-whitespace text; this check comes before the
      // disposed check.
      if (_policy == null || _policy.Name == null || _policy.Name.Trim().Length == 0)
      {
        throw new ArgumentException();
      }

      // A null Applications array is allowed and skips the check, but each element must be
      // non-null, since its BackupApplication is read.
      if (_policy.Applications != null)
      {
        for (int i = 0; i < _policy.Applications.Length; i++)
        {
          // Any application whose BackupApplication implements IBackupServerApplication makes the
          // whole call fail with ArgumentException before anything is sent.
          if (_policy.Applications[i].BackupApplication is Dratavo.CDPClientCore.Application.IBackupServerApplication)
          {
            throw new ArgumentException();
          }
        }
      }

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Roots and applications are serialized into two separate writers, whose buffers and lengths
      // are passed as pairs to the native call.
      IDratavoWriter writerRoots = DratavoStreamUtility.GetWriter();
      IDratavoWriter writerApplications = DratavoStreamUtility.GetWriter();

      // Roots must be set, since its Length is read. The loop overwrites OwnerPath on the caller's
      // own root objects, so the change is visible to the caller after the call.
      for (int i = 0; i < _policy.Roots.Length; i++)
      {
        // OwnerPath becomes the literal "IsOffsite" for offsite roots and "" for the rest, and is
        // serialized by WriteList below.
        _policy.Roots[i].OwnerPath = (_policy.Roots[i].IsOffsite ? "IsOffsite" : "");
      }

      // Serialization happens after the OwnerPath rewrite, so the written stream carries the new
      // values.
      BackupItem.WriteList(writerRoots, _policy.Roots);
      ApplicationBackupItem.WriteList(writerApplications, _policy.Applications);

      // Boolean flags travel as 1 or 0; quotas, revision limit, priority and the exclusion filter
      // go through unchanged, followed by the two serialized buffers and their lengths.
      LibraryWrap.AddPolicyW_(
        Handle,
        _policy.Id,
        _policy.Name,
        _policy.Description,
        _policy.RemoteAccessEnabled ? 1 : 0,
        _policy.RemoteShareEnabled ? 1 : 0,
        _policy.OffsiteStorageEnabled ? 1 : 0,
        _policy.IsDefault ? 1 : 0,
        _policy.LocalManagementEnabled ? 1 : 0,
        _policy.LocalQuota,
        _policy.OffsiteQuota,
        _policy.RevisionLimit,
        _policy.Priority,
        _policy.BackupExclusionFilter,
        writerRoots.StreamData,
        writerRoots.Length,
        writerApplications.StreamData,
        writerApplications.Length,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void DeletePolicy(string _name)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Deletes a policy by name; nothing is returned.
      LibraryWrap.DeletePolicyW_(Handle, _name, ref ex_ptr);
      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void UpdateClientPolicy(string _clientName, string _policyName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Assigns the named policy to the named client; both strings go to native code unchecked.
      LibraryWrap.UpdateClientPolicyW_(Handle, _clientName, _policyName, ref ex_ptr);
      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public StorageFreeSpace GetBackupServerDiskspace()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // One free-space record for the backup server itself, decoded by StorageFreeSpace.Read.
      IntPtr ptr = LibraryWrap.GetBackupServerDiskspace_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return StorageFreeSpace.Read(ptr);
    }

    //----------------------------------------------------------------------------

    public StorageFreeSpace [] GetBackupServerChainDiskspace()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Returns a list, one StorageFreeSpace per entry the native call reports.
      IntPtr ptr = LibraryWrap.GetBackupServerChainDiskspace_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return StorageFreeSpace.ReadList(ptr);
    }

    //----------------------------------------------------------------------------

    public StorageFreeSpace [] GetLocalUserDiskspace()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Same list decoding as above, for the local user's disk space.
      IntPtr ptr = LibraryWrap.GetLocalUserDiskspace_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return StorageFreeSpace.ReadList(ptr);
    }

    //----------------------------------------------------------------------------

    public StorageFreeSpace [] GetUserDiskspace(string userName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // As GetLocalUserDiskspace but for a named user, passed through unchecked.
      IntPtr ptr = LibraryWrap.GetUserDiskspaceW_(Handle, userName, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return StorageFreeSpace.ReadList(ptr);
    }

    //----------------------------------------------------------------------------

    public void ArchiveFile(string filePath, string fileName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The fourth native argument is always 0 in this overload.
      LibraryWrap.ArchiveFileW_(Handle, filePath, fileName, 0, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void ArchiveFile(string filePath, string fileName, string archivePath, string archiveName, UInt64 _offset, UInt64 _size)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Passes both source and archive names with an offset and size, and again 0 in the sixth
      // position.
      LibraryWrap.ArchiveFileEx2TestW_(Handle, filePath, fileName, archivePath, archiveName, 0, _offset, _size, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void DeleteFile(string filePath, string fileName, UInt64 fileId)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The file is named both by folder path and name and by its numeric id; all three go to the
      // native call.
      LibraryWrap.CDPDeleteFileW_(Handle, filePath, fileName, fileId, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void RenameFile(string filePath, string fileName, UInt64 fileId, string newName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Renames a file identified by path, name and id to newName.
      LibraryWrap.RenameFileW_(Handle, filePath, fileName, fileId, newName, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void MoveFile(string filePath, string fileName, UInt64 fileId, string newPath, string newName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Moves a file identified by path, name and id to a new folder and name.
      LibraryWrap.CDPMoveFileW_(Handle, filePath, fileName, fileId, newPath, newName, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    internal static int RestoreFileProgress(IntPtr _thisPtr, ulong _fileSize,
      ulong _restoredSize)
    {
      // A zero state pointer means the caller passed no progress delegate, and 0 is returned
      // without further work.
      if (_thisPtr != IntPtr.Zero)
      {
        // Turns the IntPtr handed back by native code into the GCHandle that RestoreFile
        // allocated, to reach its two-slot state array.
        GCHandle pinner = (GCHandle)_thisPtr;
        object[] target = pinner.Target as object[];
        // Slot 0 holds the caller's RestoreFileProgress delegate; slot 1 receives any exception it
        // throws.
        RestoreFileProgress progress = (target == null) ? null : (target[0] as RestoreFileProgress);
        try
        {
          // Returns 1 to native code when the delegate returns true; a false result, a missing
          // delegate or an exception all return 0.
          if (progress != null && progress(_fileSize, _restoredSize))
          {
            return 1;
          }
        }
        catch (Exception ex)
        {
          // The exception is not allowed to escape into native code; it is parked in slot 1 and
          // rethrown by RestoreFile after the native call returns.
          target[1] = ex;
        }
      }

      return 0;
    }

    //----------------------------------------------------------------------------

    public void RestoreFile(
      string filePath,
      string fileName,
      UInt64 fileId,
      UInt64 revisionId,
      string targetPath,
      string targetName,
      RestoreFileProgress _restoreFileProgress)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Without a delegate, rfp stays null and the handle stays unallocated; the default GCHandle
      // converts to a zero IntPtr, which the callback treats as no state.
      LibraryWrap.RestoreFileProgress rfp = null;
      object[] state = null;
      GCHandle pinner = new GCHandle();

      if (_restoreFileProgress != null)
      {
        rfp = new LibraryWrap.RestoreFileProgress(RestoreFileProgress);
        state = new object[2];
        // GCHandle.Alloc keeps the state array reachable while native code holds only its IntPtr;
        // the delegate is stored after allocation, and the array is the same object either way.
        pinner = GCHandle.Alloc(state);
        state[0] = _restoreFileProgress;
      }

      // The native call runs the restore and may invoke the static callback any number of times
      // before it returns.
      LibraryWrap.RestoreFileW_(
        Handle,
        filePath,
        fileName,
        fileId,
        revisionId,
        targetPath,
        targetName,
        rfp,
        (IntPtr)pinner,
        ref ex_ptr);

      // The handle is freed whether or not the native call reported an error, since nothing throws
      // between the call and this point.
      if (pinner.IsAllocated)
      {
        pinner.Free();
      }

      // A native error takes priority; an exception from the progress delegate is rethrown only
      // when native code reported none.
      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
      else if (state != null && (state[1] != null))
      {
        // Rethrowing with throw resets the stack trace of the exception to this point.
        throw (Exception)state[1];
      }
    }

    //----------------------------------------------------------------------------

    public void TrimFileRevisions(string filePath, string fileName, UInt64 fileId)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Trims the stored revisions of one file, named by path, name and id.
      LibraryWrap.TrimFileRevisionsW_(Handle, filePath, fileName, fileId, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public FileRevisionInfo [] GetFileRevisionHistory(string filePath, string fileName, UInt64 fileId)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Revision history for one file, decoded into an array of FileRevisionInfo after the error
      // check.
      IntPtr li = LibraryWrap.GetFileRevisionHistoryW_(
        Handle, filePath, fileName, fileId, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return FileRevisionInfo.ReadList(li);
    }

    //----------------------------------------------------------------------------

    public void UpdateFolderCreationDateTime(string folderPath, string folderName, DateTime time)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The DateTime is converted by Timestamp.GetTimestamp into the value native code receives.
      LibraryWrap.UpdateFolderCreationDateTimeW_(
        Handle, folderPath, folderName, Timestamp.GetTimestamp(time), ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    internal static int GetFolderCallback(IntPtr _thisPtr, int _recordType,
      IntPtr _stream)
    {
      // Called once per record streamed by GetFolderExW_. Returns 0 to go on; 1 when there is no
      // state, no list array, or an exception.
      if (_thisPtr != IntPtr.Zero)
      {
        GCHandle pinner = (GCHandle)_thisPtr;
        object[] target = pinner.Target as object[];
        // Slot 0 of the state holds an array of two ArrayLists: index 0 collects folders and index
        // 1 collects files.
        ArrayList[] list = (target == null) ? null : (target[0] as ArrayList[]);
        // A missing list array returns 1 without reading the stream.
        if (list == null) return 1;
        try
        {
          // The record type picks the parser; types other than 1 and 2 are ignored and still
          // return 0.
          switch (_recordType)
          {
            // Type 1 is a folder record. GetFolder creates both lists up front, so the null checks
            // only matter for a caller that does not.
            case 1:
              if (list[0] == null) list[0] = new ArrayList();
              list[0].Add(BackupFolderInfo.Read(DratavoStreamUtility.GetReader(_stream)));
              break;

            // Type 2 is a file record, read with BackupFileInfo.Read from a reader over the native
            // stream.
            case 2:
              if (list[1] == null) list[1] = new ArrayList();
              list[1].Add(BackupFileInfo.Read(DratavoStreamUtility.GetReader(_stream)));
              break;
          }

          return 0;
        }
        catch (Exception ex)
        {
          // A parse failure is kept in slot 1 for GetFolder to rethrow, and 1 is returned to
          // native code.
          target[1] = ex;
          return 1;
        }
      }

      return 1;
    }

    //----------------------------------------------------------------------------

    public BackupFolderInfo GetFolder(string folderPath, string folderName)
    {
      // When the process was started with a /folderbug argument, in any case, GetFolder uses the
      // single-call GetFolderEx path instead of the streaming callback. The lookup relies on the
      // sort done in the static constructor.
      if (Array.BinarySearch(DratavoConnection.s_CommandLineArgs, "/folderbug", new CaseInsensitiveComparer()) >= 0)
      {
        return GetFolderEx(folderPath, folderName);
      }
      else
      {
        IntPtr ex_ptr = IntPtr.Zero;

        if (disposed)
        {
          throw new InvalidOperationException();
        }

        // The callback delegate is built for the static GetFolderCallback; the state array below
        // is how the callback reaches the lists.
        LibraryWrap.GetFolderCallback cb =
          new LibraryWrap.GetFolderCallback(GetFolderCallback);

        // Both lists are created before the call, so the ToArray calls below work even when the
        // folder has no records, giving empty arrays.
        object[] state = new object[2] { new ArrayList[2] 
          { new ArrayList(), new ArrayList() }, null };

        // This handle is always allocated here, unlike in the progress methods, because the
        // callback needs the lists to store anything.
        GCHandle st = GCHandle.Alloc(state);

        // The native call streams one record per folder or file through the callback before
        // returning.
        LibraryWrap.GetFolderExW_(
          Handle,
          folderPath,
          folderName,
          cb,
          (IntPtr)st,
          ref ex_ptr);

        // Freed before any rethrow, so neither a native error nor a callback exception leaves the
        // handle allocated.
        if (st.IsAllocated)
        {
          st.Free();
        }

        // A native error is thrown in preference to an exception captured by the callback.
        if (ex_ptr != IntPtr.Zero)
        {
          throw DratavoException.Read(ex_ptr);
        }
        else if (state[1] != null)
        {
          throw (Exception)state[1];
        }

        // The result is assembled on the managed side: the name is the joined path, and the
        // children come from the two lists.
        BackupFolderInfo bfi = new BackupFolderInfo();

        // GetPath joins with exactly one separator. Example: folderPath "C:\Data" and folderName
        // "Docs" give "C:\Data\Docs" on Windows.
        bfi.Name = GetPath(folderPath, folderName);
        // ToArray with an element type yields typed arrays; a record of the wrong type in a list
        // would make this cast fail.
        bfi.Folders = (BackupFolderInfo[])(
          ((ArrayList[])state[0])[0].ToArray(typeof(BackupFolderInfo)));
        bfi.Files = (BackupFileInfo[])(
          ((ArrayList[])state[0])[1].ToArray(typeof(BackupFileInfo)));

        // Both arrays are sorted by the element types' own comparison, so callers get a stable
        // order whatever order the server streamed.
        Array.Sort(bfi.Folders);
        Array.Sort(bfi.Files);

        return bfi;
      }
    }

    //----------------------------------------------------------------------------

    public BackupFolderInfo GetFolder1(string folderPath, string folderName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // A single native call returns the whole folder, children included, as one structure decoded
      // by BackupFolderInfo.Read; unlike GetFolder, no sorting is applied here.
      IntPtr fi = LibraryWrap.GetFolderW_(
        Handle,
          folderPath,
          folderName,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return BackupFolderInfo.Read(fi);
    }

    //----------------------------------------------------------------------------

    public BackupFolderInfo GetFolderEx(string folderPath, string folderName)
    {
      // Forwards to GetFolder1 with the same arguments.
      return GetFolder1(folderPath, folderName);
    }

    //----------------------------------------------------------------------------

    internal static int GetFolderPropertiesProgress(IntPtr _thisPtr, ulong _folderCount, ulong _fileCount, ulong _size)
    {
      // Same pattern as RestoreFileProgress: a zero pointer or missing delegate returns 0, and an
      // exception is parked in slot 1.
      if (_thisPtr != IntPtr.Zero)
      {
        GCHandle pinner = (GCHandle)_thisPtr;
        object[] target = pinner.Target as object[];
        GetFolderPropertiesProgress progress = (target == null) ? null : (target[0] as GetFolderPropertiesProgress);
        try
        {
          // The running folder count, file count and byte size are passed to the caller's
          // delegate; a true result returns 1 to native code.
          if (progress != null && progress(_folderCount, _fileCount, _size))
          {
            return 1;
          }
        }
        catch (Exception ex)
        {
          target[1] = ex;
        }
      }

      return 0;
    }

    //----------------------------------------------------------------------------

    public bool GetFolderProperties(
      string folderPath,
      string folderName,
      out ulong _folderCount,
      out ulong _fileCount,
      out ulong _size,
      GetFolderPropertiesProgress _getFolderPropertiesProgress)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // With no delegate, the native call gets a null callback and a zero state pointer.
      LibraryWrap.GetFolderPropertiesProgress gfpp = null;
      object[] state = null;
      GCHandle pinner = new GCHandle();

      if (_getFolderPropertiesProgress != null)
      {
        gfpp = new LibraryWrap.GetFolderPropertiesProgress(GetFolderPropertiesProgress);
        state = new object[2];
        pinner = GCHandle.Alloc(state);
        state[0] = _getFolderPropertiesProgress;
      }

      // The three out values are written by the native call; they are assigned even when the
      // method later throws.
      int ret = LibraryWrap.GetFolderPropertiesW_(
        Handle, folderPath, folderName, out _folderCount, out _fileCount, out _size, gfpp, (IntPtr)pinner, ref ex_ptr);

      // Freed before either exception is raised, so the state handle is not left allocated on any
      // path.
      if (pinner.IsAllocated)
      {
        pinner.Free();
      }

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
      else if (state != null && (state[1] != null))
      {
        throw (Exception)state[1];
      }

      // The native int result maps to bool: zero is false, anything else true.
      return (ret == 0) ? false : true;
    }

    //----------------------------------------------------------------------------

    public void DeleteFolder(string folderPath, string folderName, bool _recursiveDelete, DeleteFilesProgress _deleteFilesProgress)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The same static DeleteFilesProgress callback serves DeleteFolder and both purge methods.
      LibraryWrap.DeleteFilesProgress dfp = null;
      object[] state = null;
      GCHandle pinner = new GCHandle();

      if (_deleteFilesProgress != null)
      {
        dfp = new LibraryWrap.DeleteFilesProgress(DeleteFilesProgress);
        state = new object[2];
        pinner = GCHandle.Alloc(state);
        state[0] = _deleteFilesProgress;
      }

      // The recursive flag is passed as 1 or 0 along with the optional callback and its state
      // pointer.
      LibraryWrap.DeleteFolderW_(
        Handle,
        folderPath,
        folderName,
        _recursiveDelete ? 1 : 0,
        dfp,
        (IntPtr)pinner,
        ref ex_ptr);

      if (pinner.IsAllocated)
      {
        pinner.Free();
      }

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
      else if (state != null && (state[1] != null))
      {
        throw (Exception)state[1];
      }
    }

    //----------------------------------------------------------------------------

    public void RenameFolder(string folderPath, string folderName, string newName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Renames a folder in place; only the last component changes.
      LibraryWrap.RenameFolderW_(Handle, folderPath, folderName, newName, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void MoveFolder(string folderPath, string folderName, string newPath, string newName)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Moves a folder under newPath with the name newName.
      LibraryWrap.MoveFolderW_(Handle, folderPath, folderName,
        newPath, newName, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public BackupFolderInfo BrowseFolderHierarchy()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Takes no path: the returned pointer holds the whole folder tree, decoded by
      // BackupFolderInfo.Read.
      IntPtr fi = LibraryWrap.BrowseFolderHierarchy_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return BackupFolderInfo.Read(fi);
    }

    //----------------------------------------------------------------------------

    public bool GetFolderCount(ref ulong folderCount, ref ulong fileCount)
    {
      IntPtr ex_ptr = IntPtr.Zero;
      // The counts are reset to zero before any check, so a thrown exception leaves them at zero
      // rather than at the caller's earlier values.
      folderCount = 0;
      fileCount = 0;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Native code fills both counts through the ref arguments and returns a flag mapped to bool
      // below.
      int ret = LibraryWrap.GetFolderCount(
        Handle,
        ref folderCount,
        ref fileCount,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return ret != 0;
    }

    //----------------------------------------------------------------------------

    public BackupStatus GetFolderStatus(string folderPath)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Backup status for one folder path, decoded by BackupStatus.Read.
      IntPtr bsptr = LibraryWrap.GetFolderStatusW_(Handle, folderPath, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return BackupStatus.Read(bsptr);
    }

    //----------------------------------------------------------------------------

    internal static int DeleteFilesProgress(IntPtr _thisPtr, IntPtr _filePath, uint _deletedFiles, uint _total)
    {
      // Same state convention as the other progress callbacks, but the current file path arrives
      // as a native string pointer.
      if (_thisPtr != IntPtr.Zero)
      {
        GCHandle pinner = (GCHandle)_thisPtr;
        object [] target = pinner.Target as object[];
        DeleteFilesProgress progress = (target == null) ? null : (target[0] as DeleteFilesProgress);
        try
        {
          // When native code passes no file path the delegate is not called and 0 is returned,
          // even if a delegate is registered.
          if (progress != null && _filePath != IntPtr.Zero)
          {
            // The path is decoded with ReadStackSzString and passed with the deleted and total
            // counts; the delegate's bool becomes 1 or 0.
            return progress(DratavoStreamUtility.ReadStackSzString(_filePath), _deletedFiles, _total) ? 1 : 0;
          }
        }
        catch (Exception ex)
        {
          target[1] = ex;
        }
      }

        // Reached when there is no state, no delegate, no path, or an exception, and always
        // answers 0.
        return 0;
    }

    //----------------------------------------------------------------------------

    public bool PurgeDeletedFiles(string folderPath, string folderName, DeleteFilesProgress _deleteFilesProgress, bool _doRecurse)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      LibraryWrap.DeleteFilesProgress dfp = null;
      object[] state = null;
      GCHandle pinner = new GCHandle();

      // The delegate is optional; without it the purge runs with no callback and no state handle.
      if (_deleteFilesProgress != null)
      {
        dfp = new LibraryWrap.DeleteFilesProgress(DeleteFilesProgress);
        state = new object[2];
        pinner = GCHandle.Alloc(state);
        state[0] = _deleteFilesProgress;
      }

      // The recurse flag is passed as 1 or 0; the int result is mapped to bool at the end.
      int result = LibraryWrap.PurgeDeletedFilesW_(
        Handle,
        folderPath,
        folderName,
        _doRecurse ? 1 : 0,
        dfp,
        (IntPtr)pinner,
        ref ex_ptr);

      if (pinner.IsAllocated)
      {
        pinner.Free();
      }

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
      else if (state != null && (state[1] != null))
      {
        throw (Exception)state[1];
      }

      // Returned only after both error checks pass; non-zero from native code means true.
      return result != 0;
    }

    //----------------------------------------------------------------------------

    public bool PurgeAllDeletedFiles(DeleteFilesProgress _deleteFilesProgress)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      LibraryWrap.DeleteFilesProgress dfp = null;
      object[] state = null;
      GCHandle pinner = new GCHandle();

      if (_deleteFilesProgress != null)
      {
        dfp = new LibraryWrap.DeleteFilesProgress(DeleteFilesProgress);
        state = new object[2];
        pinner = GCHandle.Alloc(state);
        state[0] = _deleteFilesProgress;
      }

      // As PurgeDeletedFiles, but with no path argument.
      int result = LibraryWrap.PurgeAllDeletedFiles_(
        Handle,
        dfp,
        (IntPtr)pinner,
        ref ex_ptr);

      if (pinner.IsAllocated)
      {
        pinner.Free();
      }

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
      else if (state != null && (state[1] != null))
      {
        throw (Exception)state[1];
      }

      return result != 0;
    }

    //----------------------------------------------------------------------------

    public void TrimFolderRevisions(string _folderPath, bool _traverse)
    {
      string traverseFolder = _folderPath;
      // The folder is listed through GetFolder, so the /folderbug switch also applies here. Its
      // parent and name come from the path helpers. Example: "C:\Data\Docs" splits into "C:\Data"
      // and "Docs".
      BackupFolderInfo info = this.GetFolder(GetDirectoryName(_folderPath), GetName(_folderPath));
      // Each file directly in this folder has its revisions trimmed, addressed by the folder path,
      // the file name and the file id.
      for (int i = 0; i < info.Files.Length; i++)
      {
        this.TrimFileRevisions(_folderPath, info.Files[i].Name, info.Files[i].Id);
      }

      // With traversal on, each subfolder is handled by a recursive call, so deep trees make one
      // GetFolder call per folder.
      if (_traverse)
      {
        // The file list has already been used, so it is replaced with BackupFileInfo.EmptySet
        // before the recursion over subfolders.
        info.Files = BackupFileInfo.EmptySet;
        for (int i = 0; i < info.Folders.Length; i++)
        {
          // Subfolder paths are built from the original path with GetPath, which adds at most one
          // separator.
          this.TrimFolderRevisions(GetPath(traverseFolder, info.Folders[i].Name), true);
        }
      }
    }

    //----------------------------------------------------------------------------

    public BackupItem[] ReadBackupEntry(string path, string fileNamePattern, byte readType)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The read type byte is passed through unchanged; matching entries come back as a list
      // decoded by BackupItem.ReadList.
      IntPtr ptr = LibraryWrap.ReadBackupEntryW_(Handle, path, fileNamePattern, readType, ref ex_ptr);
      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
      return BackupItem.ReadList(ptr);
    }

    //----------------------------------------------------------------------------

    public void UpdateBackupEntry(string path, string fileNamePattern, UInt64 dataType, BackupType backupType, bool isExclusion, bool isActive, UInt64 policyId, string application)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The BackupType enum is narrowed to a byte and both booleans to 1 or 0 for the native call.
      LibraryWrap.UpdateBackupEntryW_(Handle, path, fileNamePattern, dataType, (byte)backupType, isExclusion ? 1 : 0, isActive ? 1 : 0, policyId, application, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void DeleteBackupEntry(string path, string fileNamePattern)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Deletes one entry identified by path and file name pattern.
      LibraryWrap.DeleteBackupEntryW_(Handle, path, fileNamePattern, ref ex_ptr);
      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void DeleteBackupEntries(PathName [] _list)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The path list is serialized into one buffer, and its stream data and length are passed to
      // the native call.
      IDratavoWriter writer = DratavoStreamUtility.GetWriter();

      PathName.WriteList(writer, _list);

      // The whole list travels in one native call rather than one call per entry.
      LibraryWrap.DeleteBackupEntriesA_(
        Handle,
        writer.StreamData,
        writer.Length,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public void DeleteAbortedBackupEntries()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Takes no arguments apart from the handle and returns nothing; errors arrive through
      // ex_ptr.
      LibraryWrap.DeleteAbortedBackupEntries(
        Handle,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public PathNames GetDanglingPaths(PathName [] _list)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Same serialization as DeleteBackupEntries; the dangling paths among the given ones come
      // back as a PathNames result.
      IDratavoWriter writer = DratavoStreamUtility.GetWriter();

      PathName.WriteList(writer, _list);

      IntPtr ptr = LibraryWrap.GetDanglingPathsA_(
        Handle,
        writer.StreamData,
        writer.Length,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return PathNames.Read(ptr);
    }

    //----------------------------------------------------------------------------

    public PathNames GetAllPaths()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Returns every path the server knows of this kind, decoded by PathNames.Read.
      IntPtr ptr = LibraryWrap.GetAllPathsA_(
        Handle,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return PathNames.Read(ptr);
    }

    //----------------------------------------------------------------------------
    
    public string[] GetOffsiteFolders()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The result is a native string list, decoded by ReadStringList after the error check.
      IntPtr ptr = LibraryWrap.GetOffsiteFolders_(
        Handle,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return DratavoStreamUtility.ReadStringList(ptr);
    }
    
    //----------------------------------------------------------------------------

    public bool IsFolderMarkedForOffsite(string _path)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      // Null or empty paths are rejected before the disposed check; a path of only spaces is not
      // rejected here.
      if ((null == _path) || (0 == _path.Length))
      {
        throw new ArgumentException();
      }

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The int flag from native code becomes the bool result.
      int result = LibraryWrap.IsFolderMarkedForOffsiteW_(
        Handle,
        _path,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return result != 0;
    }

    //----------------------------------------------------------------------------

    public bool MarkFolderForOffsite(string _path)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      // Same argument rule as IsFolderMarkedForOffsite: null or "" throws ArgumentException.
      if ((null == _path) || (0 == _path.Length))
      {
        throw new ArgumentException();
      }

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      int result = LibraryWrap.MarkFolderForOffsiteW_(
        Handle,
        _path,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return result != 0;
    }

    //----------------------------------------------------------------------------

    public bool UnmarkFolderForOffsite(string _path)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      // Same argument rule again; the native result flag is returned as bool.
      if ((null == _path) || (0 == _path.Length))
      {
        throw new ArgumentException();
      }

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      int result = LibraryWrap.UnmarkFolderForOffsiteW_(
        Handle,
        _path,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return result != 0;
    }

    //----------------------------------------------------------------------------

    public AgentOffsiteUploadCounters[] GetAgentOffsiteUploadCounters()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Per-agent counters arrive as a list decoded by AgentOffsiteUploadCounters.ReadList.
      IntPtr ptr = LibraryWrap.GetAgentOffsiteUploadCounters_(
        Handle,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return AgentOffsiteUploadCounters.ReadList(ptr);
    }

    //----------------------------------------------------------------------------

    public ApplicationBackupItem [] GetClientApplications()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The client's application backup items are decoded with the same ReadList that AddPolicy's
      // WriteList pairs with.
      IntPtr li = LibraryWrap.GetClientApplicationBackup_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return ApplicationBackupItem.ReadList(li);
    }

    //----------------------------------------------------------------------------

    public void SetClientApplications(
      ApplicationBackupItem [] _applications,
      PathName [] _list)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Applications and paths are written into separate writers and passed as two buffer and
      // length pairs.
      IDratavoWriter appWriter = DratavoStreamUtility.GetWriter();
      IDratavoWriter pathWriter = DratavoStreamUtility.GetWriter();

      ApplicationBackupItem.WriteList(appWriter, _applications);
      PathName.WriteList(pathWriter, _list);

      // Both serialized lists go in one native call.
      LibraryWrap.SetClientApplicationBackup_(
        Handle,
        appWriter.StreamData,
        appWriter.Length,
        pathWriter.StreamData,
        pathWriter.Length,
        ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
    }

    //----------------------------------------------------------------------------

    public ClientBackupPolicy GetClientBackupPolicy()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The backup policy for this client is decoded by ClientBackupPolicy.Read.
      IntPtr lp = LibraryWrap.GetClientBackupPolicy_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return ClientBackupPolicy.Read(lp);
    }

    //----------------------------------------------------------------------------

    public ClientBackupPolicy GetCurrentUserBackupPolicy()
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // Same decoding, for the policy of the current user rather than the client.
      IntPtr lp = LibraryWrap.GetCurrentUserBackupPolicy_(Handle, ref ex_ptr);

      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }

      return ClientBackupPolicy.Read(lp);
    }

    //----------------------------------------------------------------------------

    public string [] GetServerBackupInstances(string _appId)
    {
      // The indicator character alone, turned into a string, is the parent path and the app id is
      // the folder name, so this lists the folders directly under the app.
      BackupFolderInfo bfi = GetFolder(
        ApplicationBackupItem.NonFileSystemPathRootCharIndicator + "",
        _appId);

      // Instance names are the names of those child folders, in GetFolder's sorted order; files at
      // that level are ignored.
      string[] returnThis = new string[bfi.Folders.Length];
      for (int i = 0; i < returnThis.Length; i++)
      {
        returnThis[i] = bfi.Folders[i].Name;
      }
      return returnThis;
    }

    //----------------------------------------------------------------------------

    private string [] GetServerBackupObjects(string _appId, string _instanceId)
    {
      // Builds the virtual path indicator, separator, app id, separator, instance id. Example with
      // R as the indicator on Windows: R\app\inst.
      string fullFolderPath = "" +
        ApplicationBackupItem.NonFileSystemPathRootCharIndicator +
        Path.DirectorySeparatorChar +
        _appId +
        Path.DirectorySeparatorChar +
        _instanceId;

      // GetDirectoryName and GetName split virtual paths at the last separator, so R\app\inst
      // splits into R\app and inst.
      BackupFolderInfo bfi = GetFolder(
        GetDirectoryName(fullFolderPath),
        GetName(fullFolderPath));
      string[] returnThis = new string[bfi.Folders.Length];
      for (int i = 0; i < returnThis.Length; i++)
      {
        returnThis[i] = bfi.Folders[i].Name;
      }
      return returnThis;
    }

    //----------------------------------------------------------------------------

    private void GetServerBackupObjects(
      string _path,
      string _name,
      int _basePathLength,
      ArrayList _list)
    {
      // For virtual paths this rebuilds the full path of the folder being visited, matching what
      // the split produced.
      string currentPath = _path + Path.DirectorySeparatorChar + _name;

      BackupFolderInfo bfi = GetFolder(_path, _name);
      // Only folders that directly hold files are reported; folders that only contain subfolders
      // are walked but not added.
      if (bfi.Files.Length > 0)
      {
        // The base folder itself is never added, because its path is not longer than the base
        // length.
        if (currentPath.Length > _basePathLength)
        {
          // Stores the path relative to the instance folder. Example: base R\app\inst has length
          // 10, so the base length is 11, and R\app\inst\db\t1 gives db\t1.
          _list.Add(currentPath.Substring(_basePathLength));
        }
      }

      // Every subfolder is visited depth first, one GetFolder call per folder.
      for (int i = 0; i < bfi.Folders.Length; i++)
      {
        GetServerBackupObjects(currentPath, bfi.Folders[i].Name, _basePathLength, _list);
      }
    }

    //----------------------------------------------------------------------------

    public string [] GetServerBackupObjects(string _appId, string _instanceId, bool _isNameComposite)
    {
      // Non-composite names are the child folder names of the instance folder; composite names are
      // gathered by the recursive walk below.
      if (!_isNameComposite)
      {
        return GetServerBackupObjects(_appId, _instanceId);
      }

      ArrayList val = new ArrayList();
      // The same virtual path as in the two-argument overload; its length plus one for the
      // following separator marks where relative names begin.
      string fullFolderPath = "" +
        ApplicationBackupItem.NonFileSystemPathRootCharIndicator +
        Path.DirectorySeparatorChar +
        _appId +
        Path.DirectorySeparatorChar +
        _instanceId;
      GetServerBackupObjects(
        GetDirectoryName(fullFolderPath),
        GetName(fullFolderPath),
        // we want start to count the other part after <pad><appid><pad><instanceid>
        fullFolderPath.Length + 1,
        val);

      return (string [])val.ToArray(typeof(string));
    }

    //----------------------------------------------------------------------------

    public BackupFileInfo [] GetServerObjectBackup(string _appId, string _instanceId, string _objectId)
    {
      // Adds the object id as a third level under app and instance, then lists that folder.
      string fullFolderPath = "" +
        ApplicationBackupItem.NonFileSystemPathRootCharIndicator +
        Path.DirectorySeparatorChar +
        _appId +
        Path.DirectorySeparatorChar +
        _instanceId +
        Path.DirectorySeparatorChar +
        _objectId;
      // Only the files of the object folder are returned, in GetFolder's sorted order; subfolders
      // are ignored.
      BackupFolderInfo bfi = GetFolder(GetDirectoryName(fullFolderPath), GetName(fullFolderPath));
      return bfi.Files;
    }

    //----------------------------------------------------------------------------

    /*<summary>
     * This method is a callback method used from unmanaged environment for both 
     * reading the header of the record and reading a recordset
     * </summary>
     * <remarks>
     * _op parameter is used to determine whether the data is a header or recordset.
     *_buffer parameter is where the data resides.
     *</remarks>
     */
    internal static int ReadRecordSet(
      IntPtr _thisPtr,
      int _op,
      IntPtr _buffer)
    { 
      // A zero state pointer returns 1 straight away, without reading the buffer.
      if (_thisPtr != IntPtr.Zero)
      {
        // The state array holds the table built so far in slot 0, a parked exception in slot 1 and
        // an optional DataTable in slot 2.
        GCHandle pinner = (GCHandle)_thisPtr;
        object[] target = pinner.Target as object[];
        // On the first call slot 0 is null, so table starts null until a header has been read.
        SQLTable table = (target == null) ? null : (target[0] as SQLTable);
        try
        {
          // Unlike the other callbacks, an unknown op goes through the catch and returns 1.
          switch (_op)
          {
            // The header record creates the SQLTable, filling the caller's DataTable from slot 2
            // when one was supplied.
            case 1:
                table = SQLTable.Read(_buffer, (target != null && target.Length > 2)
                  ? target[2] as System.Data.DataTable : null);
              // The new table is stored back in slot 0 so that later record calls, and
              // GetRecordSet, can find it.
              if (target != null && target.Length > 0)
              {
                    target[0] = table;
                  }
                return 0;

            // A data row is read into the table from slot 0.
            case 2:
              // A row that arrives before any header has no table to go into, so 1 is returned.
              if (table == null)
              {
                return 1;
              }
              table.ReadRecord(_buffer);
              return 0;

            default:
              throw new ArgumentException("_op");
          }
        }
        catch (Exception ex)
        {
          // The exception is kept for GetRecordSet to rethrow, and 1 is returned below.
          target[1] = ex;
        }
      }

      return 1;
    }

    //----------------------------------------------------------------------------

    /// <summary>
    /// Gets the record set.
    /// </summary>
    /// <param name="_sql">The _sql.</param>
    /// <returns>DataTable</returns>
    public System.Data.DataTable GetRecordSet(string _sql, string _tableName, System.Data.DataTable _table)
    {
      IntPtr ex_ptr = IntPtr.Zero;

      if (disposed)
      {
        throw new InvalidOperationException();
      }

      // The delegate wraps the static ReadRecordSet, which reaches this call's state through the
      // GCHandle.
      LibraryWrap.ReadRecordSet cb =
        new LibraryWrap.ReadRecordSet(ReadRecordSet);

      // The state is always allocated here with three slots, because the callback needs somewhere
      // to store the table even with no DataTable passed in.
      object[] state = null;
      GCHandle pinner = new GCHandle();
      {
        state = new object[3];
        pinner = GCHandle.Alloc(state);
        state[0] = null;
        // Slot 2 holds the caller's DataTable, which may be null; SQLTable.Read receives it with
        // the header.
        state[2] = _table;
      }

      // The native call runs the query and feeds one header and then the rows through the callback
      // before returning.
      LibraryWrap.GetRecordSetW_(
        Handle,
        _sql,
        _tableName,
        cb,
        (IntPtr)pinner,
        ref ex_ptr);

      // The handle is freed before either exception is raised.
      if (pinner.IsAllocated)
      {
        pinner.Free();
      }

      // A native error is thrown before any exception from the callback.
      if (ex_ptr != IntPtr.Zero)
      {
        throw DratavoException.Read(ex_ptr);
      }
      else if (state != null && (state[1] != null))
      {
        throw (Exception)state[1];
      }
        // Null when no header ever arrived; otherwise the DataTable held by the SQLTable, which
        // may be the caller's own table.
        return (state[0] == null) ? null : ((SQLTable)state[0]).Table;
    }

    //----------------------------------------------------------------------------

    public static string GetPath(string _path)
    {
      // Null stays null, and whitespace-only input becomes "", since the trimmed value is what is
      // returned.
      if (_path == null || (_path = _path.Trim()).Length == 0)
      {
        return _path;
      }
      // Removes one trailing separator only. Example: " C:\Data\ " becomes "C:\Data", and
      // "C:\Data\\" becomes "C:\Data\".
      if (_path[_path.Length - 1] == Path.DirectorySeparatorChar)
      {
        return _path.Substring(0, _path.Length - 1);
      }
      return _path;
    }

    //----------------------------------------------------------------------------

    public static string GetPath(string _path, string _name)
    {
      // With a null or blank parent the name is returned alone, untrimmed.
      if (_path == null || (_path = _path.Trim()).Length == 0)
      {
        return _name;
      }
      // A parent that already ends in a separator is joined directly. Example: "C:\" and "x" give
      // "C:\x".
      if (_path[_path.Length - 1] == Path.DirectorySeparatorChar)
      {
        return _path + _name;
      }
      // Otherwise one separator is inserted. Example: "C:\Data" and "x" give "C:\Data\x". The
      // parent is trimmed but the name is not.
      return _path + Path.DirectorySeparatorChar + _name;
    }

    //----------------------------------------------------------------------------

    public static string GetDirectoryName(string _path)
    {
      // Null or empty input gives an empty parent.
      if (_path == null || _path.Length == 0)
      {
        return "";
      }

      // Ordinary paths go through the framework helpers; virtual paths starting with the indicator
      // character are split by hand below.
      if (_path[0] != ApplicationBackupItem.NonFileSystemPathRootCharIndicator)
      {
        // A root has no parent here, so the result is "" rather than the null that
        // Path.GetDirectoryName returns for a root.
        if (_path == GetPathRoot(_path))
        {
          return "";
        }
        // For a non-root path the framework rules apply. Example: "C:\Data\Docs" gives "C:\Data".
        return Path.GetDirectoryName(_path);
      }
      else
      {
        // Virtual paths are cut at the last separator; one with no separator has an empty parent.
        int ind = _path.LastIndexOf(Path.DirectorySeparatorChar);
        return ind >= 0 ? _path.Substring(0, ind) : "";
      }
    }

    //----------------------------------------------------------------------------

    public static string GetName(string _path)
    {
      // Mirrors GetDirectoryName: null or empty gives "".
      if (_path == null || _path.Length == 0)
      {
        return "";
      }

      // Ordinary paths use the root check and then Path.GetFileName; virtual paths are split by
      // hand.
      if (_path[0] != ApplicationBackupItem.NonFileSystemPathRootCharIndicator)
      {
        if (_path == GetPathRoot(_path))
        {
          // For a root path, the name is the root with its separators removed. Example: "C:\"
          // gives "C:"; a root of separators alone ("/") keeps them. This pairs with the "" parent
          // returned by GetDirectoryName.
          string name = _path.Replace("" + Path.DirectorySeparatorChar, "");
          return name.Length > 0 ? name : _path;
        }
        // The last path component. Example: "C:\Data\Docs" gives "Docs", and a path ending in a
        // separator gives "".
        return Path.GetFileName(_path);
      }
      else
      {
        // The part after the last separator, or the whole string when it has none. Example with R
        // as the indicator: R\app\inst gives inst.
        int ind = _path.LastIndexOf(Path.DirectorySeparatorChar);
        return ind >= 0 ? _path.Substring(ind + 1) : _path;
      }
    }

    //----------------------------------------------------------------------------

    public static string GetFileName(string _path)
    {
      // A plain pass-through to Path.GetFileName, without the root and virtual path handling that
      // GetName has.
      return Path.GetFileName(_path);
    }

    //----------------------------------------------------------------------------

    public static string GetPathRoot(string _path)
    {
      // The framework result is used whenever Path.GetPathRoot does not throw; the manual rules
      // below run only if it throws.
      try
      {
        return Path.GetPathRoot(_path);
      }
      catch
      {
        // ignore
      }

      // The fallback finds the first volume separator character.
      int ind = _path.IndexOf(Path.VolumeSeparatorChar);

      if (ind >= 0)
      {
        // A separator right after the volume separator is kept with the root. Example: "C:\x"
        // gives "C:\", while "C:x" gives "C:".
        if (ind + 1 < _path.Length && _path[ind + 1] == Path.DirectorySeparatorChar)
        {
          ind++;
        }
        return _path.Substring(0, ind + 1);
      }

      // Without a volume separator, a leading directory separator is the root on its own, and
      // anything else has an empty root.
      return (_path.Length > 0 && _path[0] == Path.DirectorySeparatorChar)
        ? "" + Path.DirectorySeparatorChar
        : "";
    }

    //----------------------------------------------------------------------------
  }

  //------------------------------------------------------------------------------
}
