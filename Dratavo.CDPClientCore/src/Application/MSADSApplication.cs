/*
 * Plugs the local Active Directory database (NTDS) into the server-backup framework as a single
 * instance that supports only full backups with trusted authentication. The existence, online,
 * authentication and restore checks each go through a LibraryWrap native call, and a non-zero
 * error handle from that call becomes a DratavoException. Instance and object lists are built from
 * the machine name and handed to Utility together with the connection. Restore passes progress
 * from the native restore through the restore set to the caller, and restore is allowed only while
 * the service is present and offline.
 */
using System;
using System.IO;

namespace Dratavo.CDPClientCore.Application {
	public sealed class MSADSApplication : IBackupServerApplication, IBackupApplication {
		public MSADSApplication() {
		}

		/// <summary>
		/// A non-zero native result means present; the error handle is checked before the result is
		/// used.
		/// </summary>
		private static bool IsNTDSExist() {
			IntPtr hDratavoError = IntPtr.Zero;
			int res = LibraryWrap.IsNTDSExist(ref hDratavoError);
			if (hDratavoError != IntPtr.Zero) {
				throw DratavoException.Read(hDratavoError);
			}
			return res != 0;
		}

		/// <summary>
		/// Trusted authentication is sent as byte 1 and any other type as 0.
		/// </summary>
		private static bool IsNtDSOnline(ObjectName _instance, AuthenticationInfo _authentication) {
			IntPtr hDratavoError = IntPtr.Zero;
			int res = LibraryWrap.IsNtDSOnlineW_(
				(byte) (_authentication.Type == AuthenticationType.Trusted ? 1 : 0),
				_authentication.UserName,
				_authentication.Password,
				ref hDratavoError);
			if (hDratavoError != IntPtr.Zero) {
				throw DratavoException.Read(hDratavoError);
			}
			return (res != 0);
		}

		private static bool TryAuthenticationInternal(ObjectName _instance, AuthenticationInfo _authentication) {
			IntPtr hDratavoError = IntPtr.Zero;
			int res = LibraryWrap.TryNTDSAuthenticationW_(
				(byte) (_authentication.Type == AuthenticationType.Trusted ? 1 : 0),
				_authentication.UserName,
				_authentication.Password,
				ref hDratavoError);
			if (hDratavoError != IntPtr.Zero) {
				throw DratavoException.Read(hDratavoError);
			}
			return (res != 0);
		}

		/// <summary>
		/// customData is kept reachable through a GCHandle whose IntPtr is handed to the native
		/// restore. Slot 0 holds the managed progress delegate. Slot 1 is read after the call, and
		/// a non-null value there is rethrown as an exception. Without a progress delegate, no
		/// callback or handle is created.
		/// </summary>
		private static DratavoErrorCode RestoreNtDS(ObjectName _instance, AuthenticationInfo _authentication,
			string _archiveFile, string _backupDataPath, Dratavo.CDPClientCore.RestoreBackupObjectProgress _restoreProgress) {
			IntPtr hDratavoError = IntPtr.Zero;
			LibraryWrap.RestoreBackupObjectProgress nativeCallback = null;
			object[] customData = null;
			System.Runtime.InteropServices.GCHandle hCustomData = new System.Runtime.InteropServices.GCHandle();
			if (_restoreProgress != null) {
				nativeCallback = new LibraryWrap.RestoreBackupObjectProgress(BackupObjectRestoreSetInfo.RestoreBackupObjectProgressRaw);
				customData = new object[2];
				hCustomData = System.Runtime.InteropServices.GCHandle.Alloc(customData);
				customData[0] = _restoreProgress;
			}
			int ret = LibraryWrap.RestoreNtDSW_(
				(byte) (_authentication.Type == AuthenticationType.Trusted ? 1 : 0),
				_authentication.UserName, _authentication.Password,
				_archiveFile, _backupDataPath,
				nativeCallback, (IntPtr) hCustomData, ref hDratavoError);
			// The handle is freed before any exception is thrown, so it is released on the error
			// paths too.
			if (hCustomData.IsAllocated) {
				hCustomData.Free();
			}
			if (hDratavoError != IntPtr.Zero) {
				throw DratavoException.Read(hDratavoError);
			}
			if (customData != null) {
				if (customData[1] != null) {
					throw (Exception) customData[1];
				}
			}
			return (DratavoErrorCode) ret;
		}

		#region IBackupApplication members

		public bool IsFileSystemDataBackup {
			get { return false; }
		}

		#endregion

		#region IBackupServerApplication members

		public bool SupportsMultipleInstances {
			get { return false; }
		}

		public bool SupportsMultipleObjectsPerInstance {
			get { return false; }
		}

		public bool IsObjectNameComposite {
			get { return false; }
		}

		public bool IsInternalRestoreOnly {
			get { return true; }
		}

		public bool UsesCDPArchive {
			get { return true; }
		}

		public DataBackupType SupportedBackupType {
			get { return DataBackupType.Full; }
		}
		public DataBackupType MandatoryBackupType {
			get { return DataBackupType.Full; }
		}
		public DataBackupType OptionalBackupType {
			get { return DataBackupType.None; }
		}
		/// <summary>
		/// Evaluates to 10080, in the same unit as DefaultLogInterval's 120; the differential
		/// interval reuses that 120.
		/// </summary>
		public uint DefaultFullInterval {
			get { return (7 * 24) * 60; }
		}
		public uint DefaultDifferentialInterval {
			get { return DefaultLogInterval; }
		}
		public uint DefaultLogInterval {
			get { return 2 * 60; }
		}
		public AuthenticationType SupportedAuthenticationType {
			get { return AuthenticationType.Trusted; }
		}

		public bool IsExist() {
			return IsNTDSExist();
		}
		/// <summary>
		/// When NTDS exists, one instance is built whose three name parts are all the machine name;
		/// otherwise an empty array goes to Utility.GetInstances.
		/// </summary>
		public ServerInstance[] GetInstances(DratavoConnection _connection, bool _includeArchivedItems) {
			ServerInstance[] all = new ServerInstance[0];
			if (IsNTDSExist()) {
				all = new ServerInstance[] { new ServerInstance(new ObjectName(Environment.MachineName, Environment.MachineName, Environment.MachineName), true, 0, 0, 0) };
			}
			return Utility.GetInstances(ApplicationBackupItem.MSADS, all, _connection, _includeArchivedItems);
		}
		public bool TryAuthentication(ObjectName _instance, AuthenticationInfo _authentication) {
			if(!IsNTDSExist()) {
				throw new InvalidOperationException("Application doesn't exist.");
			}
			return TryAuthenticationInternal(_instance, _authentication);
		}
		public ObjectName[] GetBackupObjectNames(ObjectName _instance, AuthenticationInfo _authentication,
			DratavoConnection _connection, bool _includeArchivedItems) {
			ObjectName[] possible = new ObjectName[0];
			if (IsNTDSExist()) {
				// Builds at most one object, the directory services database, tied to the machine
				// name.
				possible = new ObjectName[] { new ObjectName("Windows Active Directory Services", "Windows Active Directory Services", Environment.MachineName) };
			}
			return Utility.GetBackupObjectNames(ApplicationBackupItem.MSADS, _instance.Id, possible, _connection, _includeArchivedItems, false);
		}
		public ServerObjectBackupInfo[] GetBackupObjectBackup(ObjectName _instance, ObjectName _obName, DratavoConnection _connection) {
			return Utility.GetBackupObjectBackup(ApplicationBackupItem.MSADS, _instance.Id, _obName.Id, _connection);
		}

		public bool IsExist(ObjectName _instance, AuthenticationInfo _authentication) {
			return IsNTDSExist();
		}
		public bool IsOnline(ObjectName _instance, AuthenticationInfo _authentication) {
			return IsNtDSOnline(_instance, _authentication);
		}
		/// <summary>
		/// A null data object is replaced by a default backup of the first local instance, with
		/// trusted empty-credential authentication and all objects selected. If no instance exists,
		/// null is still passed to ServerBackup.Serialize.
		/// </summary>
		public void Serialize(IDratavoWriter _writer, object _data) {
			ServerBackup sb = (ServerBackup) _data;
			if (sb == null) {
				ServerInstance[] res = GetInstances(null,false);
				if(res.Length > 0) {
					sb = new ServerBackup(SupportedBackupType, new ScheduleInterval(), new BackupInstance[1]);
					sb.Instances[0] =  new BackupInstance(res[0].ObName, true, SupportedBackupType,
						new AuthenticationInfo(AuthenticationType.Trusted, "", "", null), new ScheduleInterval(), new BackupObject[0]);
					sb.Instances[0].IsAllObjects = true;
				}
			}
			ServerBackup.Serialize(_writer, sb);
		}
		public object Deserialize(IDratavoReader _reader) {
			return ServerBackup.Deserialize(_reader);
		}
		public bool IsGroupRootsExist() {
			return false;
		}
		public BackupItem[] GetBackupEntries() {
			throw new InvalidOperationException();
		}

		public BackupItemGroup[] GetGroupBackupEntries() {
			throw new InvalidOperationException();
		}
		public bool Restore(DratavoConnection _connection) {
			return false;
		}
		/// <summary>
		/// Restore is allowed only when NTDS is present and the native online check returns false.
		/// </summary>
		public bool IsRestoreAllowed(ObjectName _instance, AuthenticationInfo _authentication, ObjectName _obName) {
			return IsExist(_instance, _authentication) && !IsOnline(_instance, _authentication);
		}
		public bool IsBackupObjectExist(ObjectName _instance, AuthenticationInfo _authentication, ObjectName _obName) {
			return IsNTDSExist();
		}
		/// <summary>
		/// Reads the DSA Working Directory registry value. Registry.GetValue returns the default
		/// when the value is missing and null when the key is missing, so both cases give windir
		/// plus NTDS, for example C:\Windows\NTDS.
		/// </summary>
		public string GetDefaultRestorePath(ObjectName _instance, AuthenticationInfo _authentication, ObjectName _obName) {
			string defaultPath = System.Environment.GetEnvironmentVariable("windir") + Path.DirectorySeparatorChar + "NTDS";
			return (string) (Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\NTDS\\Parameters", "DSA Working Directory", defaultPath) ?? defaultPath);
		}
		public DratavoErrorCode Restore(string _instanceId, AuthenticationInfo _authenticationInfo, string _objectId,
			bool _overrideIfExist, BackupObjectRestoreSetInfo _restoreset, string _backupArchivePath,
			string _restoreDataPath, RestoreBackupObjectProgress _restoreProgress,
			bool _deleteArchiveFiles) {
			// The caller's handler is attached to the set's OnProgress event, while the set's own
			// RestoreBackupObjectProgress is passed as the native callback, so progress reaches
			// the caller through the set. The archive file is the archive path joined with
			// FullBackupFileName; for example, D:\arch and full.bak give D:\arch\full.bak.
			try {
				_restoreset.OnProgress += _restoreProgress;
				return RestoreNtDS(null, _authenticationInfo,
					_backupArchivePath + Path.DirectorySeparatorChar + _restoreset.FullBackupFileName,
					_backupArchivePath, new Dratavo.CDPClientCore.RestoreBackupObjectProgress(_restoreset.RestoreBackupObjectProgress));
			}
			finally {
				// Detaching here keeps the caller's handler from staying on the set after success
				// or failure. Archive files are deleted on request even if the restore throws.
				_restoreset.OnProgress -= _restoreProgress;
				if (_deleteArchiveFiles) {
					_restoreset.DeleteBackupArchiveFiles(_backupArchivePath);
				}
			}
		}

		public DratavoErrorCode ExtractCDPArchive(BackupObjectRestoreSetInfo _restoreset,
			string _backupArchivePath, string _restoreDataPath,
			RestoreBackupObjectProgress _restoreProgress,
			bool _deleteArchiveFiles) {
			// Returns an invalid-operation code without touching the archive.
			return DratavoErrorCode.ERR_EXC_INVALIDOPERATION;
		}
		#endregion
	}
}
