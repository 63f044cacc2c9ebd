/*
 * Declares P/Invoke entry points: three Win32 calls for disk space, drive type and the remote name
 * behind a mapped drive, plus a large set of Cdecl functions exported by CDPClientCore.dll. The
 * library functions cover a local log pool, lists of registered and backup servers, connection
 * sessions, and work on clients, policies, files, folders, backup entries, user profiles and
 * database or directory restores. The connection-scoped imports all take the IntPtr that
 * GetCDPConnectionW_ returns, and CloseCDPConnection takes that same handle. Most library imports
 * end with a `ref IntPtr _pException` slot, many return raw pointers the runtime leaves
 * unconverted, and long-running calls take a callback delegate plus a `_thisPtr` value, with the
 * delegate types declared at the end.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;
using System.Text;
using System.Net.NetworkInformation;

namespace Dratavo.CDPClientCore {
    /// <summary>
    /// Calls to the external functions that are defined in "CDPClientCore.dll" library
    /// </summary>
    internal sealed class LibraryWrap {
        /// <summary>
        /// Reports space on the volume that holds _path, writing three byte counts: the space
        /// available to the calling user (quotas can make this smaller than the true free space),
        /// the total size, and the total free space. The int result is a Win32 BOOL, where zero
        /// means failure. Because SetLastError is true, the error code can then be read with
        /// Marshal.GetLastWin32Error. Kernel32 exports only suffixed forms of this name, and the
        /// runtime picks the wide one because CharSet is Unicode.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int GetDiskFreeSpaceEx([In] string _path,
            [In, Out] ref ulong _freeBytesAvailable, [In, Out] ref ulong _totalNumberOfBytes,
            [In, Out] ref ulong _totalNumberOfFreeBytes);

        /// <summary>
        /// Returns one of the Win32 DRIVE_* codes for the root in _path, such as DRIVE_REMOTE for a
        /// network share or DRIVE_FIXED for a local disk. A drive root is written with its trailing
        /// backslash, as in "C:\\". The unsigned result comes back unchanged and the code is
        /// compared by the caller.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint GetDriveTypeW([In] string _path);
        /// <summary>
        /// For a local device such as "Z:", writes the name of the network resource mapped to it
        /// into _remoteName. _remoteNameLength is counted in characters and carries the buffer size
        /// in, so it has to match the StringBuilder's capacity, for example 260 for a 260-character
        /// buffer. If the buffer is too small, the call returns ERROR_MORE_DATA and writes back the
        /// length it needs. A result of NO_ERROR (zero) means the name was filled in. This import
        /// comes from Mpr.dll, not Kernel32.
        /// </summary>
        [DllImport("Mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint WNetGetConnectionW([In] string _path,
            [In, Out] StringBuilder _remoteName, [In, Out] ref uint _remoteNameLength);

        /// <summary>
        /// Free a memory block that was allocated by the library
        /// </summary>
        /// <param name="_ptr">a memory block address</param>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void FreeMemory([In] IntPtr _ptr);

        
        /// <summary>
        /// Read next log from the log pool
        /// </summary>
        /// <param name="_lastReadLogId">A last read log id</param>
        /// <param name="_dateTime">A log time in ticks</param>
        /// <param name="_serverIP">A target server IP</param>
        /// <param name="_objectType">An object type</param>
        /// <param name="_op">An operation</param>
        /// <param name="_path">A path of the object</param>
        /// <returns>0: No log,  1: Success,   -1: New ID found</returns>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReadNextLogW_([In, Out] ref ulong _lastReadLogId, [In, Out] ref ulong _dateTime,
            [In, Out] StringBuilder _serverIP, [In, Out] ref byte _objectType, [In, Out] ref byte _op, [In, Out] StringBuilder _path);

        /// <summary>
        /// Write a log into the log pool.
        /// </summary>
        /// <param name="_server">A target server name</param>
        /// <param name="_objectType">An object type</param>
        /// <param name="_op">An operation</param>
        /// <param name="_path">A path of the object</param>
        /// <param name="_pathName">A name in the path</param>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WriteLogW_([In] string _server, [In] byte _objectType,
            [In] byte _op, [In] string _path, [In] string _pathName);

        /// <summary>
        /// Get root change event count.
        /// </summary>
        /// <returns>root change event count</returns>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ulong GetRootChangeEventCount();
        
        /// <summary>
        /// Get the total number of files being uploaded to offsite server.
        /// </summary>
        /// <param name="_server">The UID of the CDP server</param>
        /// <returns>Number of files</returns>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ulong GetPendingFilesCountW_([In] string _server);


        /// <summary>
        /// Needs no connection handle. The result is a raw pointer that the runtime neither
        /// converts nor releases, and FreeMemory's summary names it as the way to free blocks the
        /// library allocated. _pException is passed by reference, so the library can overwrite
        /// whatever pointer the caller put there. The same slot closes most of the imports below.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetCDPAgentStatusA_([In, Out] ref IntPtr _pException);

        /// <summary>
        /// Same shape as the agent-status call: no connection, one by-reference slot, and an
        /// unconverted pointer result.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetBackupLogsA_([In, Out] ref IntPtr _pException);

        /// <summary>
        /// The int result is passed through as is, with its meaning set by the library. No strings
        /// are involved, so CharSet has no effect on this import.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int IsShellIconOverlayDisplayEnabled();
        /// <summary>
        /// Takes the flag as a 32-bit integer rather than a bool, so a C# bool has to be converted
        /// first, for example true to 1.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void EnableShellIconOverlayDisplay(Int32 _enable);
        /// <summary>
        /// One of two getters for the overlay display mode; the other is named for the user's own
        /// setting. Both return a bare UInt32 code whose values the library defines.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern UInt32 GetEffectiveUserShellIconOverlayDisplayMode();
        /// <summary>
        /// This is the getter that pairs with UpdateUserShellIconOverlayDisplayMode just below.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern UInt32 GetUserShellIconOverlayDisplayMode();
        /// <summary>
        /// Writes a mode in the same UInt32 form that the two getters above return.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void UpdateUserShellIconOverlayDisplayMode(UInt32 _displayMode);
        /// <summary>
        /// Takes no argument and returns an unconverted pointer, unlike the lookup below, which
        /// needs a server id string.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetDefaultCDPServerIdA_();
        /// <summary>
        /// Looks up one registered server by its id string and returns a raw pointer. This call has
        /// no by-reference slot, so the return value is the only thing that comes back.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetRegisteredCDPServerW_([In] string _dratavoServerId);
        /// <summary>
        /// Returns the whole registered list as one raw pointer, with no count parameter, so the
        /// size has to be readable from the returned data itself.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetRegisteredCDPServerList_();
        /// <summary>
        /// The port is a UInt16, so it fits only 0 to 65535. The Int32 result is the only outcome
        /// this call reports.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 RegisterCDPServerW_([In] string _dratavoServerId, [In] string _description, [In] string _host, UInt16 _port);
        /// <summary>
        /// Removes a registration by the same id string that RegisterCDPServerW_ takes. Outcome
        /// comes back as an Int32.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 UnregisterCDPServerW_([In] string _dratavoServerId);
        /// <summary>
        /// Marks one registered id as the default. The default id is then what
        /// GetDefaultCDPServerIdA_ reports.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 SetRegisteredCDPServerAsDefaultW_([In] string _dratavoServerId);

        /// <summary>
        /// Counterpart of the default-server getter for the backup-server list, with the same
        /// pointer-returning shape.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetDefaultCDPBackupServerIdA_();
        /// <summary>
        /// Looks up one backup server by id, with the same parameter and return shape as
        /// GetRegisteredCDPServerW_.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetCDPBackupServerW_([In] string _dratavoServerId);
        /// <summary>
        /// Returns the backup-server list as a single raw pointer with no count.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetCDPBackupServerList_();
        /// <summary>
        /// Same parameters as RegisterCDPServerW_, including the 16-bit port range, applied to the
        /// backup-server list.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 RegisterCDPBackupServerW_([In] string _dratavoServerId, [In] string _description, [In] string _host, UInt16 _port);
        /// <summary>
        /// Removes a backup-server registration by id. There is no backup-list counterpart to
        /// SetRegisteredCDPServerAsDefaultW_ among these imports.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 UnregisterCDPBackupServerW_([In] string _dratavoServerId);

        /// <summary>
        /// Unlike the registered-list getters above, this list call carries the _pException slot.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetCDPServerList_([In, Out] ref IntPtr _pException);

        /// <summary>
        /// Opens a session. The returned IntPtr is the _connection handle that every
        /// connection-scoped import below takes. The address, user name, password and id all go
        /// across as UTF-16 strings, and the port is limited to 16 bits.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetCDPConnectionW_([In] string ip, UInt16 port, [In] string userName, [In] string password, [In] string id, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Reads a state code for a handle from GetCDPConnectionW_. The Int32 values are defined by
        /// the library.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 GetCDPConnectionState([In] IntPtr _connection);
        /// <summary>
        /// Takes the handle returned by GetCDPConnectionW_. This call has no result and no
        /// by-reference slot, so nothing comes back from it.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CloseCDPConnection([In] IntPtr _connection);
        /// <summary>
        /// Returns a pointer to data describing the session behind the handle, left unconverted by
        /// the runtime.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetServerConnectionData_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns the version as a plain 64-bit integer rather than a pointer, so nothing needs
        /// freeing afterwards.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern UInt64 GetServerVersion_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Takes a client name and returns an Int32 outcome in addition to the _pException slot.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ImpersonateClientW_([In] IntPtr _connection, [In] string _clientName, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns a raw pointer to the name, which the caller decodes itself.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetClientName_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns the appliance's network settings as an unconverted pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetApplianceNetworkSettings_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// The port is 16 bits and the timeout a signed 32-bit value. The Int32 result carries the
        /// connectivity outcome.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 TestInternetConnectivityW([In] IntPtr _connection, [In] string _url, [In] UInt16 _port, [In] Int32 _timeout, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Six UTF-16 strings are passed by position. The call returns nothing, so the _pException
        /// slot is its only way to report back.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetMailConfigurationW([In] IntPtr _connection, [In] string _toEmail, [In] string _fromEmail, [In] string _fromDomain,
            [In] string _mailServer, [In] string _userName, [In] string _password, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Reads back the settings written by SetMailConfigurationW as a raw pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetMailConfiguration_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Has only the handle and the slot, so the slot is the only result.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TestMailConfiguration([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns an Int32 for the session's registration state.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 IsRegistered([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns the list of clients as one unconverted pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetClients_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// The description and email are UTF-16 strings. The call has a void result.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void UpdateClientInfoW_([In] IntPtr _connection, [In] string description, [In] string emailId, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns the application backup data as a raw pointer, the read side of
        /// SetClientApplicationBackup_.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetClientApplicationBackup_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Each byte array is followed by its length because a byte[] crosses as a bare pointer and
        /// the library has no other way to learn how long it is. For example, a 40-byte stream goes
        /// with a size of 40. Both sizes are Int32.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetClientApplicationBackup_([In] IntPtr _connection, [In] byte[] _applicationBackupsStream, [In] Int32 _applicationBackupsStreamSize,
            [In] byte[] _backupRootPathNameStream, [In] Int32 _backupRootPathNameStreamSize, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Returns the server configuration as an unconverted pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetServerConfiguration_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// All arguments are matched by position, so reordering the C# parameters without the
        /// native side shifts every value that follows. Flags go across as Int32 values and the two
        /// quotas as UInt64.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetServerConfigurationW_([In] IntPtr _connection, [In] string licenseKey, [In] string description,
            [In] string firstName, [In] string lastName, [In] string emailId, [In] string password, [In] Int32 status,
            [In] Int32 allowAutoCreateOwner, [In] Int32 connectionSecurityEnabled, [In] Int32 offsiteBackupEnabled,
            [In] Int32 remoteAccessEnabled, [In] Int32 remoteShareEnabled, [In] UInt64 diskQuota, [In] UInt64 offsiteQuota, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Carries only the handle and the slot, so the slot is the only outcome.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ResetServerAdminPassword([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns the port list as a raw pointer with no count beside it.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetParentTCPConnectionPorts([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// The array crosses as a bare pointer, so portCount has to equal the array length; three
        /// ports means an array of 3 and portCount 3.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetParentTCPConnectionPorts([In] IntPtr _connection, [In] UInt16[] port, [In] UInt32 portCount, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Returns appliance status as an unconverted pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetApplianceStatus_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Needs no connection, and the slot is the only thing it reports.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CheckApplianceIsPritaVio_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// The _type byte selects which key is read. The key comes back as a raw pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetEncryptionKey([In] IntPtr _connection, [In] Byte _type, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// The key bytes cross as a bare pointer, so _keyLength has to match the array length.
        /// _type and _action are single bytes whose values the library defines.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetEncryptionKey([In] IntPtr _connection, [In] Byte _type, [In] Byte _action, [In] byte[] _key, Int32 _keyLength, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Same parameters as GetEncryptionKey, returning the generated key as a raw pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GenerateEncryptionKey([In] IntPtr _connection, [In] Byte _type, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Client management calls from here on take the client name as a UTF-16 string and return
        /// nothing, reporting only through the slot.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void AddClientW_([In] IntPtr _connection, [In] string clientName, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Removes a client by name and has a void result.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DeleteClientW_([In] IntPtr _connection, [In] string clientName, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Takes both the current and the new name, in that order.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void RenameClientW_([In] IntPtr _connection, [In] string clientName, [In] string newClientName, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Acts on one client by name and has a void result.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ResetClientCookieW_([In] IntPtr _connection, [In] string clientName, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// All parameters are matched by position. Flags are Int32 values, quotas are UInt64, and
        /// the revision limit and priority are signed 32-bit. The two byte streams are each
        /// followed by their own Int32 length, because the arrays cross as bare pointers.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void AddPolicyW_([In] IntPtr _connection, [In] UInt64 _id, [In] string _name, [In] string _description, [In] Int32 _remoteAccessEnabled,
            [In] Int32 _remoteShareEnabled, [In] Int32 _offsiteStorageEnabled, [In] Int32 _isDefault, [In] Int32 _localManagementEnabled,
            [In] UInt64 _localQuota, [In] UInt64 _offsiteQuota, [In] Int32 _revisionLimit, [In] Int32 _priority, [In] string _backupExclusionFilter,
            [In] byte[] _backupEntryStream, [In] Int32 _backupEntryStreamSize, [In] byte[] _applicationBackupsStream, [In] Int32 _applicationBackupsStreamSize, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Removes a policy by name, whereas AddPolicyW_ also takes a numeric id.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DeletePolicyW_([In] IntPtr _connection, [In] string policyName, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns all policies as one unconverted pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetPolicies_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Looks a policy up by the 64-bit id that AddPolicyW_ takes.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetPolicyById_([In] IntPtr _connection, [In] UInt64 policyId, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Looks a policy up by name instead of id, returning a raw pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetPolicyByNameW_([In] IntPtr _connection, [In] string policyName, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Takes no name or id and returns a raw pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetDefaultPolicy_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Returns the policy of the session's client as a raw pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetClientPolicy_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Assigns a policy to a client, with both given as names.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void UpdateClientPolicyW_([In] IntPtr _connection, [In] string clientName, [In] string policyName, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Disk space getters from here on return raw pointers and differ only in scope: backup
        /// server, server chain, local user, or a named user.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetBackupServerDiskspace_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Same return shape as GetBackupServerDiskspace_.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetBackupServerChainDiskspace_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Needs only the handle, unlike GetUserDiskspaceW_, which names a user.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetLocalUserDiskspace_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Takes the user name as a UTF-16 string.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetUserDiskspaceW_([In] IntPtr _connection, [In] string userName, [In, Out] ref IntPtr _pException);
        
        /// <summary>
        /// File calls split a file into a folder path and a file name. The reserved argument is a
        /// UInt64, and the Int32 result is returned alongside the slot.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ArchiveFileW_([In] IntPtr _connection, [In] string filePath, [In] string fileName, [In] UInt64 reserved, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Adds an upload-as path and name, plus a 64-bit offset and size, to ArchiveFileW_'s
        /// arguments.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ArchiveFileEx2TestW_([In] IntPtr _connection, [In] string filePath, [In] string fileName, [In] string uploadAsPath, [In] string uploadAsName, [In] UInt64 reserved, [In] UInt64 _offset, [In] UInt64 _size, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Identifies the file by path and name plus a 64-bit fileId. The fileId is given without
        /// an [In] attribute because value types are passed in by default.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CDPDeleteFileW_([In] IntPtr _connection, [In] string filePath, [In] string fileName, UInt64 fileId, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// The new name is passed after the fileId.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void RenameFileW_([In] IntPtr _connection, [In] string filePath, [In] string fileName, UInt64 fileId, [In] string nameName, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Takes the destination as a separate path and name after the fileId.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CDPMoveFileW_([In] IntPtr _connection, [In] string filePath, [In] string fileName, UInt64 fileId,
            [In] string namePath, [In] string nameName, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Besides the revision and target, it takes a progress callback and an opaque _thisPtr.
        /// The runtime keeps the passed delegate alive only for the duration of the call, so a
        /// callback the library kept after returning would need its delegate held by the caller.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void RestoreFileW_([In] IntPtr _connection, [In] string filePath, [In] string fileName, UInt64 fileId, UInt64 revisionId,
            [In] string targetPath, [In] string targetName, [In] RestoreFileProgress _callback, [In] IntPtr _thisPtr, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Same file identification as CDPDeleteFileW_, with a void result.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TrimFileRevisionsW_([In] IntPtr _connection, [In] string filePath, [In] string fileName, UInt64 fileId, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns the revision list as an unconverted pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetFileRevisionHistoryW_([In] IntPtr _connection, [In] string filePath, [In] string fileName, UInt64 fileId, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// _isRecursive is an Int32 flag. Progress arrives through a DeleteFilesProgress callback
        /// with the same _thisPtr pairing, and there is also an Int32 result.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 PurgeDeletedFilesW_([In] IntPtr _connection, [In] string folderPath, [In] string folderName, [In] Int32 _isRecursive,
            [In] DeleteFilesProgress _callback,
            [In] IntPtr _thisPtr, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Needs no folder arguments and uses the same callback shape as PurgeDeletedFilesW_.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 PurgeAllDeletedFiles_([In] IntPtr _connection, [In] DeleteFilesProgress _callback,
            [In] IntPtr _thisPtr, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Timestamp is passed by value, so its field layout has to match what the library expects
        /// byte for byte.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void UpdateFolderCreationDateTimeW_([In] IntPtr _connection, [In] string folderPath, [In] string folderName,
            Timestamp timestamp, [In, Out]  ref IntPtr _pException);
        
        /// <summary>
        /// Returns the folder contents as one raw pointer. GetFolderExW_ delivers them through a
        /// callback instead.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetFolderW_([In] IntPtr _connection, [In] string folderPath, [In] string folderName, [In, Out]  ref IntPtr _pException);
        /// <summary>
        /// Delivers records through GetFolderCallback, each with a record type and a raw stream
        /// pointer, rather than through a return value.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void GetFolderExW_([In] IntPtr _connection, [In] string folderPath, [In] string folderName,
            [In] GetFolderCallback _callback, [In] IntPtr _thisPtr, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// The three totals are written through out parameters. Running counts reach the
        /// GetFolderPropertiesProgress callback while the call works.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 GetFolderPropertiesW_([In] IntPtr _connection, [In] string folderPath, [In] string folderName,
            out UInt64 _folderCount, out UInt64 _fileCount, out UInt64 _size,
            [In] GetFolderPropertiesProgress _callback, [In] IntPtr _thisPtr, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// recursiveDelete is an Int32 flag. Progress uses the DeleteFilesProgress shape shared
        /// with the purge calls.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DeleteFolderW_([In] IntPtr _connection, [In] string folderPath, [In] string folderName,
            Int32 recursiveDelete, [In] DeleteFilesProgress _callback, [In] IntPtr _thisPtr, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Takes only a new name; MoveFolderW_ takes a new path as well.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void RenameFolderW_([In] IntPtr _connection, [In] string folderPath, [In] string folderName,
            [In] string newName, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// The destination is given as a separate new path and new name.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void MoveFolderW_([In] IntPtr _connection, [In] string folderPath, [In] string folderName,
            [In] string newPath, [In] string newName, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Returns the hierarchy as a single unconverted pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr BrowseFolderHierarchy_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// The two counts are passed by reference next to an Int32 result.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 GetFolderCount([In] IntPtr _connection, [In] ref UInt64 folderCount, [In] ref UInt64 fileCount, [In, Out] ref IntPtr _pException);

        
        /// <summary>
        /// Takes a single path string, not the path and name pair the other folder calls use.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetFolderStatusW_([In] IntPtr _connection, [In] string folderPath, [In, Out] ref IntPtr _pException);
        
        /// <summary>
        /// fileNamePattern and the readType byte narrow what is read. The result is a raw pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ReadBackupEntryW_([In] IntPtr _connection, [In] string path, [In] string fileNamePattern, [In] byte readType, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Arguments are matched by position. dataType is 64-bit, backupType a byte, the exclusion
        /// and active flags Int32, and policyId the same 64-bit id used by the policy calls.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void UpdateBackupEntryW_([In] IntPtr _connection, [In] string path,
            [In] string fileNamePattern, UInt64 dataType, Byte backupType,
            Int32 isExclusion, Int32 isActive, UInt64 policyId, [In] string application, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Identifies the entry by the same path and pattern pair that UpdateBackupEntryW_ takes.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DeleteBackupEntryW_([In] IntPtr _connection, [In] string path, [In] string fileNamePattern, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// The byte buffer crosses as a bare pointer, so dataLength has to equal its length.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DeleteBackupEntriesA_([In] IntPtr _connection, [In] byte[] data, [In] Int32 dataLength, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Carries only the handle and the slot.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DeleteAbortedBackupEntries([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Takes a byte buffer with its length, the same way as DeleteBackupEntriesA_, and returns
        /// a raw pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetDanglingPathsA_([In] IntPtr _connection, [In] byte[] data, [In] Int32 dataLength, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns every path as one unconverted pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetAllPathsA_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Returns the offsite folder list as a raw pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetOffsiteFolders_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// The offsite marking calls take a single path and return an Int32.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 IsFolderMarkedForOffsiteW_([In] IntPtr _connection, [In] string path, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Same shape as IsFolderMarkedForOffsiteW_.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 MarkFolderForOffsiteW_([In] IntPtr _connection, [In] string path, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Same shape as MarkFolderForOffsiteW_.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 UnmarkFolderForOffsiteW_([In] IntPtr _connection, [In] string path, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Returns the upload counters as an unconverted pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetAgentOffsiteUploadCounters_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Returns the client's backup policy as a raw pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetClientBackupPolicy_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Needs the handle. The profile getters that follow take only the slot.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetCurrentUserBackupPolicy_([In] IntPtr _connection, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// The profile getters from here on need no connection and come in pairs, one for the
        /// current user and one list. Each pair returns raw pointers.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetCurrentUserMSOutlookUserProfle_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// List form of the getter above.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetMSOutlookUserProfles_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// Current-user form of the next pair.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetCurrentUserMSOutlookExpressUserProfle_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// List form of the getter above.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetMSOutlookExpressUserProfles_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// Current-user form of the next pair.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetCurrentUserWindowsDesktopUserProfle_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// List form of the getter above.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetWindowsDesktopUserProfles_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// Current-user form of the next pair.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetCurrentUserWindowsFavoritesUserProfle_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// List form of the getter above.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetWindowsFavoritesUserProfles_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// Current-user form of the last pair.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetCurrentUserWindowsPersonalUserProfle_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// List form of the getter above.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetWindowsPersonalUserProfles_([In, Out] ref IntPtr _pException);

        /// <summary>
        /// Needs no CDP connection. The trusted-connection flag is a single byte, and the
        /// credentials are passed as UTF-16 strings.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int TryDbAuthenticationW_([In] string _dbmsVendor, [In] string _instanceId, Byte _useTrustedConnection,
            [In] string _userName, [In] string _password, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Same arguments as TryDbAuthenticationW_, but returns a raw pointer instead of an int.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetCatalogsW_([In] string _dbmsVendor, [In] string _instanceId, Byte _useTrustedConnection,
            [In] string _userName, [In] string _password, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Takes only the slot and returns a raw pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetMSSQLServers_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns a plain int alongside the slot.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int IsNTDSExist([In, Out] ref IntPtr _pException);
        /// <summary>
        /// _processUser is a byte flag, followed by the credentials as strings.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int IsNtDSOnlineW_(Byte _processUser, [In] string _userName, [In] string _password, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Same parameters as IsNtDSOnlineW_.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int TryNTDSAuthenticationW_(Byte _processUser, [In] string _userName, [In] string _password, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Takes an archive file and a data folder. Progress is reported through
        /// RestoreBackupObjectProgress with the _thisPtr pairing, and an int result is also
        /// returned.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int RestoreNtDSW_(Byte _processUser, [In] string _userName, [In] string _password, [In] string _archiveFile, [In] string _backupDataFolder,
            [In] RestoreBackupObjectProgress _callback, [In] IntPtr _thisPtr, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns a plain int alongside the slot.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int IsMSExchangeExist([In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns the backup objects as an unconverted pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetMSExchangeBackupObjects_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// Returns the server name as a raw pointer, which the caller decodes itself.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetMSExchangeServerName_([In, Out] ref IntPtr _pException);
        /// <summary>
        /// Takes an instance id and an object id and returns a raw pointer.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetMSExchangeDefaultDataPathW_([In] string _instanceId, [In] string _objectId, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// The archive path stream is a byte array followed by its Int32 length. Three path strings
        /// follow, then the shared restore progress callback.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int RestoreMSExchangeW_([In] string _instanceId, [In] string _objectId, [In] byte[] _backupArchivePathStream, [In] Int32 _backupArchivePathStreamSize,
            [In] string _restoreDataPath, [In] string _restoreLogPath, [In] string _backupLogPath,
            [In] RestoreBackupObjectProgress _callback, [In] IntPtr _thisPtr, [In, Out] ref IntPtr _pException);
        /// <summary>
        /// Takes a whole instance stream with its length instead of the two ids, with the other
        /// arguments the same as RestoreMSExchangeW_.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int RestoreMSExchangeInstanceW_([In] byte[] _instanceStream, [In] Int32 _instanceStreamSize,
            [In] string _restoreDataPath, [In] string _restoreLogPath, [In] string _backupLogPath,
            [In] RestoreBackupObjectProgress _callback, [In] IntPtr _thisPtr, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Needs no connection. It reuses the restore progress callback shape.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int ExtractCDPStreamW_([In] string _archiveFile, [In] string _extractToFolder,
            [In] RestoreBackupObjectProgress _callback, [In] IntPtr _thisPtr, [In, Out] ref IntPtr _pException);

        /// <summary>
        /// Passes an SQL string and a table name. Records are delivered only through the
        /// ReadRecordSet callback, since the result is void.
        /// </summary>
        [DllImport("CDPClientCore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void GetRecordSetW_([In] IntPtr _connection, [In] string _sql, [In] string _tableName,
            [In] ReadRecordSet _callback, [In] IntPtr _thisPtr, [In, Out] ref IntPtr _pException);


        /// <summary>
        /// Progress callback for RestoreFileW_. Every callback here opens with an IntPtr _thisPtr,
        /// matching the _thisPtr argument passed beside it.
        /// </summary>
        internal delegate Int32 RestoreFileProgress(IntPtr _thisPtr, UInt64 _fileSize, UInt64 _restoredSize);

        /// <summary>
        /// The file path arrives as a raw pointer, not a string, so the handler decodes it itself.
        /// </summary>
        internal delegate int DeleteFilesProgress(IntPtr _thisPtr, IntPtr _filePath, UInt32 _deletedFiles, UInt32 _total);

        /// <summary>
        /// Receives a record type and a raw stream pointer for each record that GetFolderExW_
        /// delivers.
        /// </summary>
        internal delegate Int32 GetFolderCallback(IntPtr _thisPtr, Int32 _recordType, IntPtr _stream);

        /// <summary>
        /// Receives running folder, file and size totals while GetFolderPropertiesW_ works.
        /// </summary>
        internal delegate int GetFolderPropertiesProgress(IntPtr _thisPtr, UInt64 _folderCount, UInt64 _fileCount, UInt64 _size);

        /// <summary>
        /// Receives an operation code and a raw buffer pointer for each step of GetRecordSetW_.
        /// </summary>
        internal delegate int ReadRecordSet(IntPtr _thisPtr, Int32 _op, IntPtr _buffer);

        /// <summary>
        /// The archive name and description arrive as raw pointers. The index and total are Int32
        /// values, and the restored and total sizes are UInt64.
        /// </summary>
        internal delegate Int32 RestoreBackupObjectProgress(IntPtr _thisPtr, IntPtr _archiveName, Int32 _archiveIndex, Int32 _totalArchives,
            IntPtr _description, UInt64 _restored, UInt64 _totalSize);

        /// <summary>
        /// Receives a raw buffer pointer and its size as a UInt64.
        /// </summary>
        internal delegate int RestoredFileData(IntPtr _thisPtr, IntPtr _buffer, UInt64 _size);
    }
}
