using System;
using Dratavo.CDPClientCore;

namespace Dratavo.CDPClientCore.Application
{
	#region DataBackupType
	//Backup types supported by the application
	//NOTE: these values HAVE to match the values in the corresponding enum in 
	//      MobilityServer
	[Flags]
	public enum DataBackupType : uint
	{
		/// <summary>
		/// Flags values, so a type set such as Full | Log is stored as 0x0A; each new member needs
		/// its own unused bit.
		/// </summary>
		None 				= 0,
		File 				= (1 << 0),  //0x00000001
		Full 				= (1 << 1),  //0x00000002
		Differential 		= (1 << 2),  //0x00000004
		Log 				= (1 << 3),   //0x00000008
		/// <summary>
		/// Highest bit in use is 0x10; the uint base leaves room up to bit 31.
		/// </summary>
		MultiFileData		= (1 << 4)	//0x00000010
	}
	#endregion

	//Flags for data backup type
	//Fresh data back up: Returned custom new MIME type that will restore data directly in SW
	//							(i.e. stored data is "in cooked format")
    //Archive data backup: Returned custom new MIME type that will restore CDP archive(s)
    //                            to client side: Restore() will be called to extract content into specified local directory
    //Individual file back up: Application don't (or cannot) provide rooted location
    //							Files are stored directly in CDP
	//Individual data file(s) backup: Application provided rooted location for known data files
	//								Only those specific files are stored directly in CDP
	#region IBackupApplication
	/// <summary>
	/// This is the interface required by CDP to access Dratavo based application
	/// </summary>
	public interface IBackupApplication
	{
        /// <summary>
        /// Decides which backup path the caller takes for this application, so implementations
        /// should keep it constant.
        /// </summary>
        bool IsFileSystemDataBackup { get; }		//true - file system backup; false - internal data backup
		bool IsExist();
		/// <summary>
		/// Returns the individual entries; GetGroupBackupEntries returns the grouped form of the
		/// same data.
		/// </summary>
		BackupItem[] GetBackupEntries();
		BackupItemGroup[] GetGroupBackupEntries();
        bool IsGroupRootsExist();

		//Restore the application in specified directory
        bool Restore(DratavoConnection  _connection);

        #region Serialization
        //Serialization
        void Serialize(IDratavoWriter _writer, Object _data);
        /// <summary>
        /// Must read back exactly what Serialize wrote, in the same order, or later fields are
        /// misread.
        /// </summary>
        Object Deserialize(IDratavoReader _reader);
        #endregion
    }
	#endregion

	#region IBackupServerApplication
	/// <summary>
	/// This is the interface required by CDP to access Server-type Dratavo based application
	/// </summary>
	public interface IBackupServerApplication : IBackupApplication
	{
        /// <summary>
        /// These capability flags tell the caller which of the instance and object calls below make
        /// sense for this application.
        /// </summary>
        bool SupportsMultipleInstances { get; }
        bool SupportsMultipleObjectsPerInstance { get; }
        bool IsObjectNameComposite { get; }
        bool IsInternalRestoreOnly { get; }
        bool UsesCDPArchive{ get; }
        /// <summary>
        /// Combined bit set; MandatoryBackupType and OptionalBackupType are expected to be subsets
        /// of it.
        /// </summary>
        DataBackupType SupportedBackupType { get; }
        DataBackupType MandatoryBackupType { get; }
        DataBackupType OptionalBackupType { get; }
        /// <summary>
        /// Default scheduling intervals for each backup type; the unit is set by the scheduler that
        /// reads them.
        /// </summary>
        uint DefaultFullInterval { get; }
        uint DefaultDifferentialInterval { get; }
        uint DefaultLogInterval { get; }
        /// <summary>
        /// May hold several AuthenticationType bits at once; test with a bitwise AND, not equality.
        /// </summary>
        AuthenticationType SupportedAuthenticationType { get; }


        //Instances related interfaces
		ServerInstance [] GetInstances(DratavoConnection  _connection, bool _includeArchivedItems);

		//Authentications
        bool TryAuthentication(ObjectName _instance, AuthenticationInfo _authentication);

		//Backup related interfaces
		ObjectName[] GetBackupObjectNames(ObjectName _instance, AuthenticationInfo _authentication, DratavoConnection _connection, bool _includeArchivedItems);
        /// <summary>
        /// Lists the stored backups of one object; each entry can be passed back through a restore
        /// set.
        /// </summary>
        ServerObjectBackupInfo[] GetBackupObjectBackup(ObjectName _instance, ObjectName _obName, DratavoConnection _connection);

        /// <summary>
        /// Overloads IBackupApplication.IsExist; this form checks one instance with its
        /// credentials.
        /// </summary>
        bool IsExist(ObjectName _instance, AuthenticationInfo _authentication);
        bool IsOnline(ObjectName _instance, AuthenticationInfo _authentication);
        
		//Restore related interfaces
        bool IsRestoreAllowed(ObjectName _instance, AuthenticationInfo _authentication, ObjectName _obName);
		bool IsBackupObjectExist(ObjectName _instance, AuthenticationInfo _authentication, ObjectName _obName);
		string GetDefaultRestorePath(ObjectName _instance, AuthenticationInfo _authentication, ObjectName _obName);

        /// <summary>
        /// Returns ERR_NOERROR on success; the progress callback can stop the restore by returning
        /// false.
        /// </summary>
        DratavoErrorCode Restore(String _instanceId, AuthenticationInfo _authenticationInfo, String _objectId,
            bool _overrideIfExist, BackupObjectRestoreSetInfo _restoreset,
            String _backupArchivePath, String _restoreDataPath, RestoreBackupObjectProgress _restoreProgress,
            bool _deleteArchiveFiles);
        /// <summary>
        /// Used when the data is kept as a CDP archive; unpacks it into _restoreDataPath.
        /// </summary>
        DratavoErrorCode ExtractCDPArchive(BackupObjectRestoreSetInfo _restoreset, string _backupArchivePath, string _restoreDataPath, RestoreBackupObjectProgress _restoreProgress, bool _deleteArchiveFiles);
	}
	#endregion 

	#region IUserProfile
	/// <summary>
	/// User profile interface
	/// </summary>
	public interface IUserProfile
    {
    	string GetUserName();
    	string GetUserSid();
    }
	#endregion

	#region IUserProfileBackupApplication
	/// <summary>
	/// User profile related inteface
	/// </summary>
	public interface IUserProfileBackupApplication : IBackupApplication
    {
    	/// <summary>
    	/// Each profile returned here can be passed to the profile overloads below.
    	/// </summary>
    	IUserProfile[] GetLocalUserProfiles();
    	IUserProfile GetCurrentUserProfile();

    	/// <summary>
    	/// Profile-scoped overload of GetBackupEntries; same result shape as the parameterless
    	/// form.
    	/// </summary>
    	BackupItem[] GetBackupEntries(IUserProfile _profile);
    	BackupItemGroup[] GetGroupBackupEntries(IUserProfile _profile);
    }
	#endregion
}
