using System;

namespace Dratavo.CDPClientCore
{
    #region DratavoErrorCode
    /// <summary>
    /// Values are assigned implicitly in declaration order starting at 0, so every member's number
    /// depends on its position. Inserting, removing or reordering any member shifts every value
    /// after it and breaks any side that still uses the old numbering; append new codes only at the
    /// end.
    /// </summary>
    public enum DratavoErrorCode : uint
    {
        /// <summary>
        /// Zero is success; any nonzero value means failure or a status.
        /// </summary>
        ERR_NOERROR = 0,  //OK
        /// <summary>
        /// ERR_UNKNOWN is 1, and every following member counts up by one from here.
        /// </summary>
        ERR_UNKNOWN,  //General Failure
        ERR_EXC_DEFAULT,  //C++ Exception thrown from try( ) default catch
        ERR_EXC_DRATAVO,  //Dratavo C++ exception thrown from DratavoException()
        ERR_EXC_INFORMATION,  //Dratavo C++ exception thrown from Informational()
        ERR_EXC_IO,  //DratavoMAI::IOException
        ERR_EXC_NETWORK,  //DratavoMAI::DratavoNetworkException
        ERR_EXC_CONNECTION,  //DratavoMAI::DratavoConnectionException
        ERR_EXC_TIMEOUT,  //DratavoMAI::DratavoTimeoutException
        ERR_EXC_DISKFULL,  //DratavoMAI::DiskfullException
        ERR_EXC_FILE,  //DratavoMAI::DratavoFileException
        ERR_EXC_FILENOTFOUND,  //DratavoMAI::FileNotFoundException
        ERR_EXC_EOF,  //DratavoMAI::EndOfFileException
        ERR_EXC_BLD,  //DratavoMAI:DratavoBLDException
        ERR_EXC_ABORT,  //DratavoMAI:DratavoAbortException
        ERR_EXC_SYNTAX,  //DratavoMAI:DratavoSyntaxException
        ERR_EXC_DATA,  //DratavoMAI:DratavoDataException - equivalent to DratavoPersistantData exception
        ERR_EXC_PERSITANCEDATA,  //DratavoMAI:DratavoPersistantDataException - will use for mainly local code operations
        ERR_EXC_DATABASE,  //DratavoMAI::DratavoDataBaseException
        ERR_EXC_RECORDNOTFOUND,  //DratavoMAI::DratavoRecordNotFoundException
        ERR_EXC_SERVER,  //DratavoMAI::DratavoServerException
        ERR_EXC_VERSION,  //DratavoMAI::DratavoVersionException
        ERR_EXC_FEATURE,  //DratavoMAI::DratavoFeatureException
        ERR_EXC_APPBUG,  //DratavoMAI::DratavoAppBugException
        ERR_EXC_APP,  //DratavoMAI::DratavoAppException
        ERR_EXC_APPINFORMATION,  //DratavoMAI::DratavoAppInformationException
        ERR_EXC_INVALIDOPERATION,  //DratavoMAI::DratavoInvalidOperationException
        ERR_EXC_USER,  //DratavoMAI::DratavoUserException
        ERR_EXC_OUTOFRANGE,  //DratavoMAI::DratavoOutOfRangeException
        ERR_EXC_ARGUMENT,  //DratavoMAI::DratavoArgumentException
        ERR_EXC_OVERFLOW,  //DratavoMAI::DratavoOverflowException
        ERR_EXC_SECURITY,  //DratavoMAI::DratavoSecurityException
        ERR_EXC_AUTHENTICATION,  //DratavoMAI::DratavoAuthenticationException
        ERR_EXC_PRIVILEGE,  //DratavoMAI::DratavoPrivilegeException
        ERR_EXC_REGISTRY,  //DratavoMAI::DratavoRegistryException
        ERR_EXC_LOCK,  //DratavoMAI::DratavoLockException
        ERR_FEATURE_UNKNOWN,  //Requested feature unknown
        ERR_FEATURE_UNAVAILABLE,  //Requested feature not licensed
        ERR_FEATURE_NOTSUPPORTED,  //Requested feature not supported by version
        /// <summary>
        /// Despite the ERR_ prefix pattern this is a success status, so callers must not treat
        /// every nonzero code as a hard error.
        /// </summary>
        INF_REQUEST_SUCCESS,
        ERR_DISKFULL,  //Storage Subsystem unable to fullfil request (e.g. disk full)        
        ERR_OVERQUOTA,  //Storage Subsystem unable to fullfil request (e.g. owner overquota)
        ERR_OVERPARENTQUOTA,  //Parent objects are over quota, this function will fail as a result
        ERR_FILEINUSE,  //Storage subsystem unable to fullfil request, file is in use
        ERR_OWNERNOTFOUND,  //Requested file's owner not found in server 
        ERR_RECORDNOTFOUND,  //Requested record not found in server
        ERR_AUTHENTICATIONFAILED,  //CDP Server authentication failed
        ERR_UNKNOWNENCODING,  //File encoding BOM found in file is unknown
        ERR_CLIENTOUTOFDATE,  //The client product needs to be upgraded
        ERR_SERVEROUTOFDATE,  //The CDP server is assumed to needing upgrading, this usually means some error on the server has occurred
        ERR_FUNCTIONERROR,  //Function returned an internal error or failed processing
        ERR_TRANSFERABORTED,  //Transfer had to be aborted because it was deemed aborted
        ERR_STREAMCORRUPT,  //Data stream was corrupt and could not be recognized
        /// <summary>
        /// Named as an error but described as a normal outcome; callers may need to accept it.
        /// </summary>
        ERR_NOPARENTIP,  //Parent IP could not be found in server request, this is normally becasue a server will not allow Public parent IDs - This is normal
        ERR_EXC_RESOURCE,  //DratavoMAI::DratavoResourceException
        ERR_EXC_CPLUSPLUS,  //C++ EXception thrown from a try catch
        ERR_EXC_C,  //C Exception Thrown from a try catch
        ERR_EXC_UNKNOWN,  //Unknown Exception thrown from a try catch
        ERR_INVALIDCONNECTION,  //Connection is invalid so fail function
        ERR_CALLBACK_RESTOREFILE,  //Restore file callback function returned error so fail
        ERR_CALLBACK_RESTOREFILE_PROGRESS,  //Restore File Progress callback function returned failed so fail
        ERR_CALLBACK_DELETEFILE_PROGRESS,  //Delete File progress callback function, returned failed so fail
        ERR_APPLICATION_FUNCTION_NOT_IMPLEMENTED,  //Requested application function has not been implemented 
        ERR_FILE_OPEN_FAILED,  // Failed to open a file for backup
        ERR_FILE_BACKUP_RESTRICTED,  // Backup of the file is restricted. Continue failed with permission error
        ERR_FILE_BACKUP_COULDFAIL,  // Application doesn't schedule a backup. Error backing up individual file continued anyway 
        ERR_FILE_BACKUP_DELAYED,  // Backup of the file is restricted due to timeing. Application instructs to continue (failed)
        ERR_FILE_BACKUP_INVALIDBLD,  // Application failed to provide backup object
        ERR_FILE_BACKUP_DIFF_NOT_PERMITTED,  // Permission not granted for differentail change
        ERR_FILE_BACKUP_ABORTED,  // Permission not granted for backing up file(s)
        ERR_FILE_CREATE_FAILED,  // File Propagation: creation of new file failed
        ERR_FILE_DOWNLOAD_CANCELLED,  // File domnload cancelled by user
        ERR_FILE_DOWNLOAD_TRANSMISSIONERROR,  // File download complete, but transmission errors were detected
        ERR_FILE_DOWNLOAD_UNKNOWNCOMPRESSION,  // File download complete, but compression is of unknown type
        ERR_FILE_DOWNLOAD_UNCOMPRESS,  // File dowmload complete, but uncompression failed
        ERR_FILE_DOWNLOAD_INVALIDFOLDER,  // File(s) download to invalid location
        ERR_FILE_DOWNLOAD_READONLYMEDIA,  // Media is read only, we cannot write install files
        ERR_FILE_DOWNLOAD_MEDIAERROR,  // A Error when trying to get the media description
        ERR_FILE_DOWNLOAD_INVALID_PATH,  // A Invalid Path in media description
        ERR_FOLDER_NOTEMPTY,  // Folder not empty
        ERR_FOLDER_NOTEXIST,  // Folder deleted
        ERR_EXC_MESSAGE_ABORT,  // Message is aborted
        ERR_FILE_INFO_GET_FAILED,  // Get file info failed
        ERR_EXC_NULL_REFERENCE,  // Reference to an object is null
        ERR_EXC_INVALID_CAST,  // Try to cast an object to wrong type
        ERR_FILE_NOT_FOUND_IN_CDP,  // File doesn't exist in CDP
        ERR_CDP_NO_CONNECTION,  // Connection didn't exist
        ERR_COM_INITIALIZATION_FAILED,  // COM initialization error
        ERR_SQL_CMD_EXECUTE_FAILED,  // SQL call failed
        ERR_BACKUP_OBJECT_NOT_FOUND,  // The corresponding backup object (e.g. file) doesn't exist
        /// <summary>
        /// A positive outcome for the backup run rather than a failure.
        /// </summary>
        ERR_BACKUP_NOT_REQUIRED,  // There's no backup needed for the object
        /// <summary>
        /// Instructs the caller to retry with a full backup instead of a differential one.
        /// </summary>
        ERR_BACKUP_DO_FULL,  // Application specified to backup a full backup instead of differential one for the backup object
        /// <summary>
        /// Instructs the caller to retry with a wider-scope backup.
        /// </summary>
        ERR_BACKUP_DO_HIGHER_SCOPE,  // Application specified to backup a higher scope one instead of lower scope for the backup object
        ERR_BACKUP_NOT_ALLOWED,  // The application doesn't allow the backup job want to do
        ERR_BACKUP_INCOMPATIBLE_TYPE,  // The incoming backup type is not compatible with application's one
        /// <summary>
        /// Defers the backup; per its note, the filter is removed for this result.
        /// </summary>
        ERR_BACKUP_LATER, // The backup will be performed later (for the error, the filter will be removed)
        ERR_BACKUP_OBJECT_NOT_MODIFIED,  // For the backup object it's not modified at all
        ERR_BACKUP_FILE_EXISTS,  // The backup object image file already exists
        ERR_BACKUP_APP_NOT_FOUND,  // The new app of the backup didn't exist yet
        ERR_BACKUP_APP_NOT_ONLINE,  // The new app of the backup didn't exist yet
        ERR_RESTORE_FILE_NOTFOUND,  // The file to restore doesn't exist
        /// <summary>
        /// Asks the caller to retry this backup once with the default approach.
        /// </summary>
        ERR_BACKUP_FALLBACK_TO_DEFAULT_APPROACH,  // The application requests temporarily fallback to default approach to back up
        ERR_BACKUP_PRIVILEGE_REQUIRED,  // The privilege of accessing target files is required
        ERR_BACKUP_OPEN_FAILED, // VSS opening file failed
        ERR_BACKUP_METADATA_READ_FAILED, // VSS read metadata failed
        ERR_BACKUP_DATA_READ_FAILED, // VSS read data failed
        ERR_BACKUP_RESTORE_FILE_OPEN_FAILED, // VSS open restore file failed
        ERR_MSSQLVDI_OBJECT_CREATION_FAILED,  // VirtualBackupDevice object creation failed
        ERR_MSSQLVDI_DEVICE_CREATION_FAILED,  // VDI device creation failed
        ERR_MSSQLVDI_DEVICE_OPEN_FAILED,  // VDI device opening failed
        ERR_MSSQLVDI_DEVICE_CONFIG_INITIALIZATION_FAILED,  // VDI device configuration object initialization failed
        ERR_MSSQLVDI_DEVICE_CONFIG_GET_FAILED,  // VDI device configuration retrieving failed
        ERR_MSSQLVDI_DEVICE_DATA_FORMAT_UNKNOWN,  // VDI device data format is unknown
        ERR_MSSQLVDI_BACKUP_RESTORE_UNKNOWN,  // VDI unkwon error
        ERR_MSSQLVDI_BACKUP_RESTORE_NOTOPEN,  // VDI objects not opened error
        ERR_MSSQLVDI_BACKUP_RESTORE_TIMEOUT,  // VDI objects time out error
        ERR_MSSQLVDI_BACKUP_RESTORE_ABORT,  // VDI objects abortion error
        ERR_MSSQLVDI_BACKUP_RESTORE_SECURITY,  // VDI objects security error
        ERR_MSSQLVDI_BACKUP_RESTORE_INVALID,  // VDI validity error
        ERR_MSSQLVDI_BACKUP_RESTORE_INSTANCE_NAME,  // VDI instance name error
        ERR_MSSQLVDI_BACKUP_RESTORE_NOTSUPPORTED,  // the backup/restore type not supported
        ERR_MSSQLVDI_BACKUP_RESTORE_MEMORY,  // VDI memory error
        ERR_MSSQLVDI_BACKUP_RESTORE_UNEXPECTED,  // Unexpected calling sequence error between the VDI calling application and the VDI property object
        ERR_MSSQLVDI_BACKUP_RESTORE_PROTOCOL,  // The VDI application did not follow the activation protocol
        ERR_MSSQLVDI_BACKUP_RESTORE_OPEN,  // The VDI application could not open the manifest file or a database file
        ERR_MSSQLVDI_BACKUP_RESTORE_CLOSE,  // The VDI application could not close the manifest file or a database file
        ERR_MSSQLVDI_BACKUP_RESTORE_BUSY,  // The device is busy the VDI application waiting for a completion.
        /// <summary>
        /// This and the next code share a description but are separate values; keep both in place.
        /// </summary>
        ERR_UNKNOWNKEY,  // The calling code trying to use or talk to a registry which key hasn't been entered before
        ERR_KEYNOTPENDING,  // The calling code trying to use or talk to a registry which key hasn't been entered before
        ERR_KEYINUSE,  // The calling code trying to use or talk to a registry which key is being used
        ERR_FUNCTION_EXECUTION_FAILED,  // The function cannot be executed properly
        ERR_FUNCTION_EXECUTION_ABORTED,  // The function's execution is aborted
        ERR_BACKUP_OBJECT_CORRUPT,  // The backup object is corrupt
        ERR_NOPARENT,  // No parent is qualified to service in the target client side
        ERR_PARENTCONNECT,  // Problem happened in parent connect stage
        ERR_INVALIDKEY,  // The key is not a valid key (e.g has been changed by hacker)
        ERR_FUNCTION_AUTHORIZATION,  // The calling function is not authorized
        ERR_RESTORE_INVALID_BACKUP_ARCHIVE, // The backup archive is invalid
        ERR_RESTORE_UNKNOWN_BACKUP_ARCHIVE_FORMAT, // The backup archive format is unknown/unsupport
        ERR_RESTORE_CORRUPT_BACKUP_ARCHIVE, // Backup archive is corrupt
        ERR_RESTORE_INVALID_BACKUP_ARCHIVE_SEQUENCE, // The archive sequence is invalid
        ERR_RESTORE_OPEN_FAILED, // Opening backup archive failed
        ERR_RESTORE_DATAPATH_MISSING, // The backup archive's backup data location is missing
        ERR_RESTORE_OBJECT_NOTFOUND, // The object to restore doesn't exist
        ERR_RESTORE_OBJECT_INCOMPATIBLE, // The restoring type/application doesn't compatible
        ERR_RESTORE_OBJECT_EXPIRED, // The object to restore is expired
        ERR_RESTORE_OBJECT_INUSE, // The object to restore is in use (e.g. exchange is performing another restore session)
        ERR_RESTORE_OBJECT_OVERRIDE_NOTALLOWED, // The object to restore exists while override is not allowed
        ERR_RESTORE_METADATA_READ_FAILED, // The application failed to read metadata for restoring
        ERR_RESTORE_ANOTHER_RESTORE_IN_PROGRESS, // Another restore is already in progress for this application account
        ERR_RESTORE_TARGET_EXIST, // Restore target already exist;
        ERR_RESTORE_SOURCE_TARGET_NAME_DIFFER, // Restore Source Name and Target Name are not the same
        ERR_RESTORE_SOURCE_TARGET_NAME_SAME, // When source object still exist, the restore target can't be the same
        ERR_RESTORE_EXCHANGE_INSTANCE_NOT_EXIST, // Microsoft Exchange Server of destination doesn't exist
        ERR_RESTORE_EXCHANGE_SELECT_DATABASE, // Microsoft Exchange Server of destination provides database restore failed
        ERR_RESTORE_EXCHANGE_UNMOUNT_DATABASE, // Microsoft Exchange Server of destination unmount database failed
        ERR_RESTORE_RECOVERY_FAILED, // Application's recovery failed
        ERR_RESTORE_RECOVERY_TARGET_MISSING, // Application's recovery failed
        ERR_CALLBACK_RESTORE_BACKUPOBJECT_PROGRESS,  // Restore backupobject callback function returned failed so fail
        /// <summary>
        /// Some data was restored; callers should not treat this the same as a complete failure.
        /// </summary>
        ERR_RESTORE_PARTIAL_SUCCESS,  // restore has partial success
        ERR_CALLBACK_GETFOLDERPROPERTIES_PROGRESS,  //Get folder properties callback function returned failed so fail
        ERR_FILE_REVISION_EXIST, //when the file revision exist
        ERR_CALLBACK_READRECORDSET,  //Read Record Set callback function returned failed so fail
        ERR_FILE_BACKUP_CHANGE_NOT_DETECTED,  // The backup data image's round-trip change history not appeared
        ERR_BACKUP_EXCHANGE_FILE_OPEN_FAILED, // VSS Exchange open file failed
        ERR_BACKUP_EXCHANGE_STORAGEGROUP_OPEN_FAILED, // VSS Exchange open storage group failed
        ERR_FILE_BACKUP_TYPE_NOT_SUPPORTED,  // Backup type not supported by CDP

        ERR_FILE_DOWNLOAD_CRYPTO_FAILURE, //(e.g. file is tampered locally; validation failure when downloading SW3 manual)
        ERR_SYSTEM_BUSY, // Server has too many connect and cannot process your connection
        /// <summary>
        /// The suffix gives the suggested retry delay in minutes: 1, 5, 15 and 60.
        /// </summary>
        ERR_SYSTEM_BUSY_RETRY_IN_1, // Server has too many connect and cannot process your connection, try 1 min latter
        ERR_SYSTEM_BUSY_RETRY_IN_5, // Server has too many connect and cannot process your connection, try 5 min latter
        ERR_SYSTEM_BUSY_RETRY_IN_15, // Server has too many connect and cannot process your connection, try 15 min latter
        ERR_SYSTEM_BUSY_RETRY_IN_60, // Server has too many connect and cannot process your connection, try 1 hour latter
        ERR_CONNECTION_DNS_FAILED, // specific target name doesn't deliver DNS resolution
        ERR_CONNECTION_OUTBOUND_FAILED, // specific target address is not accessible from this device (for outbound to MO); routing is masked inbound blocked
        /// <summary>
        /// These three registration codes share a description but stay distinct values.
        /// </summary>
        ERR_REGISTRATION_KEY_IN_USE, // License key is in use by another device
        ERR_REGISTRATION_REMOTE, // License key is in use by another device
        ERR_REGISTRATION_LOCAL, // License key is in use by another device
        ERR_REGISTRATION_MYSW_UNAVAILABLE, //the service of MYSW is unavailable
        ERR_REGISTRATION_MYSW_UNKNOWNKEY, //the key is unknown
        /// <summary>
        /// Status reports rather than failures, though they still sit in the error numbering.
        /// </summary>
        ERR_STATUS_BEGIN,	// status report
        ERR_STATUS_TERMINATED, // status report
        /// <summary>
        /// Reports success despite the ERR_ prefix.
        /// </summary>
        ERR_PASSWORD_EXISTS, // set password success
        ERR_ANONYMOUS_DISALLOWED, // write service <not allow anonymous>
        ERR_ACCESS_FAILED, // Access failed
        ERR_CALLBACK_GETFOLDER, // Get folder from callback failed.
        ERR_EXC_SYNC,
        ERR_UNKNOWN_REV_FOR_DIFF,
        ERR_LICENSE_INVALID,	// License key is invalide to use
        ERR_REGISTRATION_PARTNER_NEW_KEY, // license key has been upgraded to a partner
        ERR_REGISTRATION_PORTAL_NEW_KEY, // license key has been upgraded to CDP MOSMG
        /// <summary>
        /// Last defined code; append new ones after this line so existing values stay unchanged.
        /// </summary>
        ERR_REGISTRATION_PORTAL_NO_POLICY, // CDP MOSMG registration w/o policy
        //End of defined Error Codes
    }
    #endregion
}
