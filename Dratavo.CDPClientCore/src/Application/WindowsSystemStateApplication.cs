/*
 * Presents the machine's system state as a backup server application with exactly one instance,
 * named after the machine and carrying the OS version, and one object, identified by the OS
 * version string. It accepts only trusted authentication and full backups, and archived server
 * items are merged in through Utility under the system-state application id. Serializing null
 * creates a default configuration for this machine. Restore deletes archive files when asked and
 * then reports failure, and the flat and grouped entry queries throw.
 */
using System;

namespace Dratavo.CDPClientCore.Application
{
	public sealed class WindowsSystemStateApplication : IBackupServerApplication
	{
		public WindowsSystemStateApplication()
		{
		}
	#region IBackupServerApplication Members
		public bool IsFileSystemDataBackup
		{
			get
			{
				return false;
			}
		}
		public bool SupportsMultipleInstances
		{
			get
			{
				return false;
			}
		}
		public bool SupportsMultipleObjectsPerInstance
		{
			get
			{
				return false;
			}
		}
		public bool IsObjectNameComposite
		{
			get
			{
				return false;
			}
		}
		public bool IsInternalRestoreOnly
		{
			get
			{
				return true;
			}
		}
		public bool UsesCDPArchive
		{
			get
			{
				return true;
			}
		}
		public DataBackupType SupportedBackupType
		{
			get
			{
				return DataBackupType.Full;
			}
		}
		public DataBackupType MandatoryBackupType
		{
			get
			{
				return DataBackupType.Full;
			}
		}
		public DataBackupType OptionalBackupType
		{
			get
			{
				return DataBackupType.None;
			}
		}
		/// <summary>
		/// Defaults are in minutes: 7*24*60 = 10080.
		/// </summary>
		public uint DefaultFullInterval
		{
			get
			{
				return 7*24*60;//7 days
			}
		}
		/// <summary>
		/// Follows the log default, which is 1440 minutes.
		/// </summary>
		public uint DefaultDifferentialInterval
		{
			get
			{
				return DefaultLogInterval;
			}
		}
		public uint DefaultLogInterval
		{
			get
			{
				return 1*24*60;//1 day
			}
		}
		public AuthenticationType SupportedAuthenticationType
		{
			get
			{
				return AuthenticationType.Trusted;
			}
		}
		/// <summary>
		/// The version parts are cast to ushort. With a null connection, _includeArchivedItems must
		/// be false, or Utility throws ArgumentException.
		/// </summary>
		public ServerInstance[] GetInstances(DratavoConnection _connection, bool _includeArchivedItems)
		{
			ServerInstance[] instances = new ServerInstance[1];//only one instance

			OperatingSystem osVersion = System.Environment.OSVersion;
			instances[0] = new ServerInstance(
				new ObjectName(System.Environment.MachineName, System.Environment.MachineName, System.Environment.MachineName),
				true,
				(ushort)osVersion.Version.Major,
				(ushort)osVersion.Version.Minor,
				(ushort)osVersion.Version.Build);
			
			return Dratavo.CDPClientCore.Application.Utility.GetInstances(ApplicationBackupItem.MSNTSystemState, instances, _connection, _includeArchivedItems);
		}
		/// <summary>
		/// Only the authentication type is checked; the instance is ignored.
		/// </summary>
		public bool TryAuthentication(ObjectName _instance, AuthenticationInfo _authentication)
		{
			return _authentication.Type == AuthenticationType.Trusted;
		}
		/// <summary>
		/// The object's id is the full OS version string, its second name part is empty, and the
		/// instance Id is used for the server lookup of archived objects.
		/// </summary>
		public ObjectName[] GetBackupObjectNames(ObjectName _instance, AuthenticationInfo _authentication, DratavoConnection _connection, bool _includeArchivedItems)
		{
			ObjectName[] objObjects = new ObjectName[1];
			objObjects[0] = new ObjectName(
				System.Environment.OSVersion.ToString(),
				"",
				System.Environment.MachineName);

			return Dratavo.CDPClientCore.Application.Utility.GetBackupObjectNames(ApplicationBackupItem.MSNTSystemState, _instance.Id, objObjects, _connection, _includeArchivedItems, false);
		}
		public ServerObjectBackupInfo[] GetBackupObjectBackup(ObjectName _instance, ObjectName _obName, DratavoConnection _connection)
		{
			return Dratavo.CDPClientCore.Application.Utility.GetBackupObjectBackup(ApplicationBackupItem.MSNTSystemState, _instance.Id, _obName.Id, _connection);
		}
		public bool IsExist()
		{
			return true;
		}
		public bool IsExist(ObjectName _instance, AuthenticationInfo _authentication)
		{
			return true;
		}
		public bool IsOnline(ObjectName _instance, AuthenticationInfo _authentication)
		{
			return true;
		}
		/// <summary>
		/// A _data of any type other than ServerBackup makes the cast throw. For null, a default is
		/// built: one instance with trusted blank credentials and one object, all with
		/// DataBackupType.None. Passing null and false means no server is contacted.
		/// </summary>
		public void Serialize(IDratavoWriter _writer, object _data)
		{
			ServerBackup inst = (ServerBackup)_data;
			if (inst == null)
			{
				ServerInstance[] instances = this.GetInstances(null, false);
				if (instances.Length > 0)
				{
					inst = new ServerBackup(SupportedBackupType, new ScheduleInterval(), new BackupInstance[1]);
					inst.Instances[0] = new BackupInstance(instances[0].ObName, true, DataBackupType.None,
						new AuthenticationInfo(AuthenticationType.Trusted, "", "", null),
						new ScheduleInterval(), new BackupObject[1]);
					ObjectName[] objNames = this.GetBackupObjectNames(inst.Instances[0].ObName, inst.Instances[0].Authentication,
						null, false);
					inst.Instances[0].Objects[0] = new BackupObject(objNames[0], DataBackupType.None, new ScheduleInterval());
				}
			}

			ServerBackup.Serialize(_writer, inst);
		}
		public object Deserialize(IDratavoReader _reader)
		{
			return ServerBackup.Deserialize(_reader);
		}
		public bool IsGroupRootsExist()
		{
			return false;
		}
		public BackupItem[] GetBackupEntries()
		{
			throw new InvalidOperationException();
		}
		public BackupItemGroup[] GetGroupBackupEntries()
		{
			throw new InvalidOperationException();
		}
		public bool Restore(DratavoConnection _connection)
		{
			return false;
		}
		/// <summary>
		/// Always true, since both checks return true here.
		/// </summary>
		public bool IsRestoreAllowed(ObjectName _instance, AuthenticationInfo _authentication, ObjectName _obName)
		{
			return IsExist(_instance, _authentication) && IsOnline(_instance, _authentication);
		}
		public bool IsBackupObjectExist(ObjectName _instance, AuthenticationInfo _authentication, ObjectName _obName)
		{
			return true;
		}
		public string GetDefaultRestorePath(ObjectName _instance, AuthenticationInfo _authentication, ObjectName _obName)
		{
			return "";
		}
		public DratavoErrorCode Restore(string _instanceId, AuthenticationInfo _authenticationInfo, string _objectId, bool _overrideIfExist, BackupObjectRestoreSetInfo _restoreset, string _backupArchivePath, string _restoreDataPath, RestoreBackupObjectProgress _restoreProgress, bool _deleteArchiveFiles)
		{
			// Restore removes the archive files when asked and reports failure, since system state is
			// restored only internally.
			if (_deleteArchiveFiles)
				_restoreset.DeleteBackupArchiveFiles(_backupArchivePath);
			return DratavoErrorCode.ERR_UNKNOWN;
		}
		/// <summary>
		/// Extraction is not supported. It returns an invalid-operation code and, unlike Restore,
		/// never deletes archive files.
		/// </summary>
		public DratavoErrorCode ExtractCDPArchive(BackupObjectRestoreSetInfo _restoreset, string _backupArchivePath, string _restoreDataPath, RestoreBackupObjectProgress _restoreProgress, bool _deleteArchiveFiles)
		{
			return DratavoErrorCode.ERR_EXC_INVALIDOPERATION;
		}
	#endregion
	}
}
