using System;
using System.IO;
using System.Data;
using System.Collections;
using Dratavo.CDPClientCore;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Data.SqlClient;
using System.Runtime.InteropServices;

namespace Dratavo.CDPClientCore.Application.MSSQL
{
	//
	//File Name		: ../Application/MSSQL/MSSQLApplication.cs
	//Date			: 13 Nov 2002
	//Description	: This file defines classes to support Microsoft SQL server Backup specific requirement
	//

	//
	// Class Name   : MSSQLApplication<
	// Description	: Offers services for MSSQL application and data backup
	//                This class defines the behaviour of this MSSQL applications specific to Dratavo Client Application
	//
	//
	public sealed class MSSQLApplication : IBackupServerApplication
	{
		//
		// Constructor	: MSSQLApplication
		//
		//
		public MSSQLApplication()
		{
		}

		//
		// Method name  : GetInstances
		//
		// Description	: Gets a list of server instances
		//
		// Parameters	: None
		//
		// Return type  : <code>ServerInstance[]</code> - List of server instances
		//
		public ServerInstance[] GetInstances()
		{		    			
			//
			// Call the native message to get the backup objects...
			//
			IntPtr _backupObjectListStream, _errorStream = IntPtr.Zero;
					
			// A non-zero error stream means the native call failed. It is turned into a
			// DratavoException before the list pointer is read.
			_backupObjectListStream = LibraryWrap.GetMSSQLServers_(ref _errorStream);
			if (_errorStream != IntPtr.Zero)
					throw DratavoException.Read(_errorStream);

			// ReadList releases the native list stream once it has been read.
			return ServerInstance.ReadList(_backupObjectListStream);
		}

		//
		//Property	: IsFileSystemDataBackup
		//Description	: Flag to denote whether application data backup covers file system Data Backup
		//
		//
		public bool IsFileSystemDataBackup
		{
			get
			{
				return false;
			}
		}

		//
		//Property	: SupportsMultipleInstances
		//Description	: Flag to denote whether application data backup supports multiple instances
		//
		//
		public bool SupportsMultipleInstances
		{
			get
			{
				return true;
			}
		}

		//
		//Property	: SupportsMultipleObjectsPerInstance
		//Description	: Flag to denote whether application data backup backs up multiple objects per instance
		//
		//
		public bool SupportsMultipleObjectsPerInstance
		{
			get
			{
				return true;
			}
		}

		//
		//Property	: IsObjectNameComposite
		//Description	: Flag to denote whether application data backup object name would be "{Instance} {Object}"
		//
		//
		public bool IsObjectNameComposite
		{
			get
			{
				return false;
			}
		}

		//
		//Property	: IsInternalRestoreOnly
		//Description	: Flag to denote whether application data backup restore is possible only using dratavo client API
		//
		//
		public bool IsInternalRestoreOnly
		{
			get
			{
				return false;
			}
		}

		//
		//Property	: UsesCDPArchive
		//Description	: Flag to denote whether application data backsup using CDP archive
		//
		//
		public bool UsesCDPArchive
		{
			get
			{
				return false;
			}
		}

		//
		//Property	: SupportedBackupType
		//Description	: Flag to denote whether application data supported backup type Full and Differential or Log Backup
		//
		//
		public DataBackupType SupportedBackupType
		{
			get
			{
				return  (DataBackupType.Full |
						 DataBackupType.Differential |
						 DataBackupType.Log);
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
				return  (DataBackupType.Differential |
						 DataBackupType.Log);
			}
		}

		public UInt32 DefaultFullInterval
		{
			get
			{
				//
				// 30 days
				//
				return 60u * 24 * 30;
			}
		}

		public UInt32 DefaultDifferentialInterval
		{
			get
			{
				//
				// Default to Lob interval as Differential Backup is NOT scheduled by default
				//
				return DefaultLogInterval;
			}
		}

		public UInt32 DefaultLogInterval
		{
			get
			{
				//
				// 2 hours
				//
				return 60u * 2;
			}
		}

		public AuthenticationType SupportedAuthenticationType
		{
			get
			{
				return  (AuthenticationType.Trusted |
						 AuthenticationType.UserNamePassword);
			}
		}

		//
		// Method name  : IsExist
		//
		// Description	: Whether application or data source exists
		//
		// Parameters	: None
		//
		// Return type  : <code>bool</code> - status true if the application or data source exists
		//
		public bool IsExist()
		{
			//
			// If there are instances, the service is exists
			//
			return GetInstances().Length > 0;
		}

		//
		// Method name  : GetInstances
		//
		// Description	: Gets a list of server instances
		//
		// Parameters	:
		//		_connection				CDP server connection
		//		_includeArchivedItems	Flag to include archived instances too
		//
		// Return type  : <code>ServerInstance[]</code> - List of server instances
		//
		//
		public ServerInstance[] GetInstances(DratavoConnection _connection, bool _includeArchivedItems)
		{
			return Utility.GetInstances(ApplicationBackupItem.MSSQL, GetInstances(), _connection, _includeArchivedItems);
		}
		
		//
		// Method name  : TryAuthentication
		//
		// Description	: Try to authenticate to the specified instance
		//
		// Parameters	:
		//		_instance		Instance to connect
		//		_authentication	Account to be used
		//
		// Return type  : <code>bool</code> - status true if the authentication ok
		//
		//
		public bool TryAuthentication(ObjectName _instance, AuthenticationInfo _authentication)
		{
			try
			{
				// Any exception from the authentication attempt, such as a bad login or an
				// unreachable instance, is reported as false rather than propagated.
				return DatabaseBackup.TryDbAuthentication(ApplicationBackupItem.MSSQL, _instance, _authentication);
			}
			catch (Exception)
			{
			}

			return false;
		}

		//
		// Method name  : GetBackupObjectNames
		//
		// Description	: Gets a list of backup object names on a particular instance
		//
		// Parameters	: 
		//		_instance				instance identifier
		//		_authentication			authentication info to connect to the instance
		//		_connection				CDP server connection handle
		//		_includeArchivedItems	Flag to include archived instances too
		//
		// Return type  : <code>ObjectName[]</code> - List of backup object names (indentifier + descriptive name)
		//
		public ObjectName[] GetBackupObjectNames(ObjectName _instance, AuthenticationInfo _authentication, DratavoConnection _connection, bool _includeArchivedItems)
		{
			try
			{
				// Any failure, including a failed login or a catalog query error, yields an empty
				// list rather than an exception.
				return Utility.GetBackupObjectNames(ApplicationBackupItem.MSSQL, _instance.Id, DatabaseBackup.GetCatalogNames(ApplicationBackupItem.MSSQL, _instance, _authentication), 
					_connection, _includeArchivedItems, false);
			}
			catch
			{
			}

			return new ObjectName[0];
		}

		//
		// Method name  : GetBackupObjectBackup
		//
		// Description	: Gets the list of backup objects for a particular object
		//
		// Date			: 29 Jan 2003
		//
		// Parameters	: 
		//		_instance		Instance identifier
		//		_obName			object identifier
		//		_connection		connection handle
		//
		// Return type  : <code>ServerObjectBackupInfo[]</code>
		//
		public ServerObjectBackupInfo[] GetBackupObjectBackup(ObjectName _instance, ObjectName _obName, DratavoConnection _connection)
		{
			return Utility.GetBackupObjectBackup(ApplicationBackupItem.MSSQL, _instance.Id, _obName.Id, _connection);
		}

		
		//
		// Method name  : IsExist
		//
		// Description	: Whether instance exists
		//
		// Parameters	: 
		//		_instance			to check for whether its exist
		//		_authentication		authentication info to be applied
		//
		// Return type  : <code>bool</code> - status true if the instance exist
		//
		public bool IsExist(ObjectName _instance, AuthenticationInfo _authentication)
		{
			foreach (ServerInstance _inst in GetInstances())
			{
				// The instance id comparison ignores case.
				if (String.Compare(_inst.ObName.Id, _instance.Id, true) == 0)
				{
					return true;
				}
			}

			return false;
		}
		
		//
		// Method name  : IsOnline
		//
		// Description	: Whether instance is online
		//
		// Parameters	: 
		//		_instance			to check for whether its online
		//		_authentication		authentication info to be applied
		//
		// Return type  : <code>bool</code> - status true if the instance is online
		//
		public bool IsOnline(ObjectName _instance, AuthenticationInfo _authentication)
		{
			//
			// The SQL server instance Id would be named (NULL or MSSQL$SomeDesiredName)<br>
			//<table border="1"><tr><th>Defned in CDP Client Native code<th>Named in ServiceController<th>Example Use
			//<tr><td>SQL Server default (unnamed) instance ("<code>MSSQLSERVER</code>")</td><td>MSSQLSERVER</td>
			//<td><code>mssqlservice = new ServiceController("MSSQLSERVER");</code></td></tr>					
			//<tr><td>An instance of SQL Server named <em>SomeDesiredName</em></td><td>MSSQL$<em>SomeDesiredName</em></td>
			//<td><code>mssqlservice = new ServiceController("MSSQL$" + <em>&lt;SomeDesiredName&gt;</em>);</code></td></tr>
			//</table>
			//

			string service = (String.Compare(_instance.Id, "MSSQLSERVER") == 0 ? 
				_instance.Id : "MSSQL$" + _instance.Id);
			
			ServiceController mssqlservice = new ServiceController(service);
			// Any state other than Running, including StartPending or Paused, counts as offline.
			// ServiceController throws if the service does not exist.
			return mssqlservice.Status == ServiceControllerStatus.Running;
		}
			
		//
		// Method name  : Serialize
		//
		// Description	: Writes the Data into a stream
		//
		// Parameters	:
		//		_writer			stream to write the data
		//		_data			Data to be serialized
		//
		//* Return type  : <code>void</code> - no return
		//
		public void Serialize(IDratavoWriter _writer, Object _data)
		{
			ServerBackup.Serialize(_writer, (ServerBackup) _data);
		}
		
		//
		// Method name  : Deserialize
		//
		// Description	: Reads the Data from the stream
		//
		// Parameters	:
		//		_reader			stream from which data is to be read
		//
		// Return type  : <code>object</code> - Physical Entity Data Object
		//
		public Object Deserialize(IDratavoReader _reader)
		{
			return ServerBackup.Deserialize(_reader);
		}	
	
		public bool IsGroupRootsExist()
		{
			//
			// N/A
			//
			return false;

		}
		//
		//* Method name  : GetBackupEntries				<br>
		//*																<br>						
		//* Description	: Gets the folders/files of entities being backed up	<br>
		//*																<br>						
		//* Parameters	: None								<br>
		//*																<br>						
		//* Return type  : <code>BackupItem[]</code> - List of directories or files to be backed up<br>
		//*
		public BackupItem[] GetBackupEntries()
		{
			//
			// This operation is N/A
			//
			throw new InvalidOperationException();

		}

		public BackupItemGroup[] GetGroupBackupEntries()
		{
			//
			// This operation is N/A
			//
			throw new InvalidOperationException();
		}
	
		//
		//* Method name  : Restore				<br>
		//*																<br>						
		//* Description	: Restores application configuration			<br>
		//*																<br>						
		//* Parameters	: 
		//*		_connection			Dratavo Server Connection Handle<br>
		//*																<br>						
		//* Return type  : <code>bool</code> - status true if the restore operation is successful <br>
		//*
		public bool Restore(DratavoConnection _connection)
		{
			//
			// This operation is N/A
			//
			return false;
		}
		//
		//* Method name  : getConnectionString	<br>
		//*											<br>
		//* Description	: Gets ODBC-connection string to MS SQL server master
		//*											<br>
		//* Parameters	: 
		//*		_instance				instance to connect to<br>
		//*		_authenticationInfo		authentication info to be applied<br>
		//*											<br>
		//* Return type  : <code>string</code> - odbc connection string<br>
		//*
		private static string getConnectionString(string _instance, AuthenticationInfo _authenticationInfo)
		{
			// The instance can be null, empty or "MSSQLSERVER" in any case, and all three connect
			// to "(local)". Any other name becomes "(local)\name".
			string _connectionString = "";

			//			
			// Server=[servername];Database=pubs;User ID=sa;Password=;Trusted_Connection=False
			//
			if ((_instance == null) || (_instance.Length == 0) || 
				(String.Compare(_instance, "MSSQLSERVER", true) == 0))
			{
				// Trusted authentication appends "Integrated Security=SSPI;". UID and PWD are
				// still written but SSPI takes precedence.
				_connectionString = String.Format
					(
						"SERVER=(local);UID={1};PWD={2};APP=DratavoCDPClient;{3}",
						_instance,
						_authenticationInfo.UserName,
						_authenticationInfo.Password,
						(_authenticationInfo.Type == AuthenticationType.Trusted) ? "Integrated Security=SSPI;" : ""
					);
			}
			else
			{
				_connectionString = String.Format
				(
					"SERVER=(local)\\{0};UID={1};PWD={2};APP=DratavoCDPClient;{3}",
					_instance,
					_authenticationInfo.UserName,
					_authenticationInfo.Password,
					(_authenticationInfo.Type == AuthenticationType.Trusted) ? "Integrated Security=SSPI;" : ""
				);
			}

			return _connectionString;
		}

		public static int GetMaximumDbCompatibleLevel(string _instance, AuthenticationInfo _authenticationInfo)
		{
			// This opens its own connection, separate from any connection the caller holds open.
			SqlConnection _connection = new SqlConnection(getConnectionString(_instance, _authenticationInfo));
			SqlCommand _sqlCmdDbCompatLevel = new SqlCommand();
			
			_connection.Open();
			try
			{
				// The compatibility level of master is used as the highest level this server
				// accepts. A backup set above it cannot be restored here.
				_sqlCmdDbCompatLevel.CommandText = "SELECT cmptlevel FROM master..sysdatabases WHERE name = 'master'";
				_sqlCmdDbCompatLevel.Connection = _connection;

				// cmptlevel is a tinyint, so the boxed value is a byte. Unboxing straight to int
				// would throw.
				return (byte) _sqlCmdDbCompatLevel.ExecuteScalar();
			}
			finally
			{
				_connection.Close();
			}
		}

		public static string GetDefaultDataPath(string _instance, AuthenticationInfo _authenticationInfo)
		{
			SqlConnection _connection = new SqlConnection(getConnectionString(_instance, _authenticationInfo));
			SqlCommand _sqlCmdMasterDbFileLoc = new SqlCommand();
			
			_connection.Open();
			try
			{
				string _filename;
				
				// fileid 1 in master's sysfiles is master's primary data file. Its folder is taken
				// as the server's default data folder.
				_sqlCmdMasterDbFileLoc.CommandText = "SELECT filename FROM master..sysfiles WHERE fileId = 1";
				_sqlCmdMasterDbFileLoc.Connection = _connection;
				
				// Trailing blanks are trimmed so they do not end up in the directory path.
				_filename = ((string) _sqlCmdMasterDbFileLoc.ExecuteScalar()).Trim();

				//
				//	path = dirname of the master database file
				//
				string _dir;
				
				_dir = Path.GetDirectoryName(_filename);

				return _dir;
			}
			finally
			{
				_connection.Close();
			}
		}
		
		public static bool IsDatabaseExist(string _instance, AuthenticationInfo _authenticationInfo, string _database)
		{
			SqlConnection _connection = new SqlConnection(getConnectionString(_instance, _authenticationInfo));
			SqlCommand _sqlCmdMasterDbFileLoc = new SqlCommand();
			
			_connection.Open();
			try
			{
				// Single quotes in the database name are doubled so the name stays one string
				// literal.
				_sqlCmdMasterDbFileLoc.CommandText = String.Format("SELECT count(name) FROM master..sysdatabases WHERE name = '{0}'", _database.Replace("'", "''"));
				_sqlCmdMasterDbFileLoc.Connection = _connection;
				
				// count() returns an int, so the unbox to int matches the column type.
				return (int) _sqlCmdMasterDbFileLoc.ExecuteScalar() > 0;
			}
			finally
			{
				_connection.Close();
			}
		}

		public bool IsRestoreAllowed(ObjectName _instance, AuthenticationInfo _authentication, ObjectName _obName)
		{
			//
			// Must meet the following criteria
			//
			//	Instance must exist
			//  Instance must be online
			//
			return IsExist(_instance, _authentication) && IsOnline(_instance, _authentication);
		}
		
		public bool IsBackupObjectExist(ObjectName _instance, AuthenticationInfo _authentication, ObjectName _obName)
		{
			return IsDatabaseExist(_instance.Id, _authentication, _obName.Id);
		}

		public string GetDefaultRestorePath(ObjectName _instance, AuthenticationInfo _authentication, ObjectName _obName)
		{
			return GetDefaultDataPath(_instance.Id, _authentication);
		}
		
		//
		// Method name  : Restore<br>
		//
		// Description	: Restores a backup object for this application<br>
		//
		// Parameters	:<br>
		//		_instanceId				Instance identifier<br>
		//		_authenticationInfo		Authentication info for the specified instance<br>
		//		_objectId				Object Identifier<br>
		//		_overrideIfExist		Flag to specify whether to override the restore object if exit locally<br>
		//		_backupArchivePath		Folder where the backup archives are untarred<br>
		//		_restoreDataPath		Application data restore path<br>
		//		_restoreProgress		Callback function pointer to convey details of archive progress<br>
		//		_deleteArchiveFiles		whether to delete the archive files after restore<br>
		//
		// Return type  : <code>DratavoErrorCode</code> - DratavoErrorCode.ERR_NOERROR if OK, otherwise the returnning flag indicates error while restore<br>
		//
		//
		public DratavoErrorCode Restore(string _instanceId, AuthenticationInfo _authenticationInfo, string _objectId, bool _overrideIfExist, BackupObjectRestoreSetInfo _restoreset, 
										string _backupArchivePath, string _restoreDataPath, RestoreBackupObjectProgress _restoreProgress, bool _deleteArchiveFiles)
		{			
			string _sql;
			
			// Files are restored in array order: full first, then every differential, then every
			// log. GetBackupsetFileCount must equal 1 + IncrementalBackup.Length +
			// LogBackup.Length, or the loops below overrun or leave null entries.
			string[] _backupFiles = new string[_restoreset.GetBackupsetFileCount()];
			SqlBackupset[] _sqlBackupsets = new SqlBackupset[_backupFiles.Length];

			SqlConnection _connection = new SqlConnection(getConnectionString(_instanceId, _authenticationInfo));
			Hashtable _hashLogicalNames = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
			Hashtable _hashFinalPhysicalNames = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
			ServerObjectBackupInfo[] _backupObject = new ServerObjectBackupInfo[_backupFiles.Length];

			// A single RestoreProgress instance serves every file. Its fields are reassigned
			// before each RESTORE statement runs.
			SqlInfoMessageEventHandler _onInfoMessageHandler 
					= new SqlInfoMessageEventHandler(new RestoreProgress().MessageHandler);

			if ((_restoreDataPath == null) || (_restoreDataPath.Length == 0))
			{
				// With no restore path given, files go next to master's data file on this
				// instance.
				_restoreDataPath = GetDefaultDataPath(_instanceId, _authenticationInfo);
			}

			//
			// Initialize the backup files to be restored
			//
			int _fileIndex = 0;
			_backupObject[_fileIndex] = _restoreset.FullBackup;
			_backupFiles[_fileIndex++] = _backupArchivePath + Path.DirectorySeparatorChar + _restoreset.FullBackupFileName;
			//
			// Log and Incremental are to be stored temporarily in singleton/array
			//
			for (int _processingBackupObjIndex = 0; _processingBackupObjIndex < _restoreset.IncrementalBackup.Length; _processingBackupObjIndex++, _fileIndex++)
			{
				_backupObject[_fileIndex] = _restoreset.IncrementalBackup[_processingBackupObjIndex];
				_backupFiles[_fileIndex] = _backupArchivePath + Path.DirectorySeparatorChar + _restoreset.IncrementalBackupFileName[_processingBackupObjIndex];
			}

			for (int _processingBackupObjIndex = 0; _processingBackupObjIndex < _restoreset.LogBackup.Length; _processingBackupObjIndex++, _fileIndex++)
			{
				_backupObject[_fileIndex] = _restoreset.LogBackup[_processingBackupObjIndex];
				_backupFiles[_fileIndex] = _backupArchivePath + Path.DirectorySeparatorChar + _restoreset.LogBackupFileName[_processingBackupObjIndex];
			}
			
			_connection.Open();
			try
			{
				int _maximumDbCompatibleLevel;
				
				//
				// Get the maximum database compatible level
				//
				_maximumDbCompatibleLevel = GetMaximumDbCompatibleLevel(_instanceId, _authenticationInfo);

				//
				// Collect all logical names	
				//
				for (_fileIndex = 0; _fileIndex < _backupFiles.Length; _fileIndex++)
				{
					// FILELISTONLY and HEADERONLY are read for every archive before any RESTORE
					// runs. A missing file, an unreadable set or too high a compatibility level
					// therefore aborts before the database is touched.
					_sqlBackupsets[_fileIndex] = SqlBackupset.GetSqlBackupset(_connection, _backupFiles[_fileIndex]);
					if (_sqlBackupsets[_fileIndex] == null)
					{
						throw new DratavoException("Invalid backup archive " + _backupFiles[_fileIndex], null, "", 
							DratavoErrorCode.ERR_RESTORE_INVALID_BACKUP_ARCHIVE, "");
					}

					if (_sqlBackupsets[_fileIndex].DbCompatibleLevel > _maximumDbCompatibleLevel)
					{
						throw new DratavoException("Can not be restored. Database was backed-up by an higher version of SQL server.", null, "", 
							DratavoErrorCode.ERR_RESTORE_OBJECT_INCOMPATIBLE, "");
					}

					for (int _processingBackupObjIndex = 0; _processingBackupObjIndex < _sqlBackupsets[_fileIndex].Files.Length; _processingBackupObjIndex++)
					{
						// The key is the logical name, compared without case. When several sets
						// list the same logical name, the later set's file name wins. Only the
						// file name part of the original physical path is kept.
						_hashLogicalNames[_sqlBackupsets[_fileIndex].Files[_processingBackupObjIndex].LogicalName] 
							= Path.GetFileName(_sqlBackupsets[_fileIndex].Files[_processingBackupObjIndex].PhysicalName);
					}
				}

				//
				//	Hashtable
				//		Key		== Logical Name
				//		Value	== Physical Name
				//
				//	_hashLogicalNames
				//		Key		== Logical Name
				//		Value	== Get File Name from the original Physical Name
				//
				int _sequenceNo = 1;
				
				// Each logical name gets a target in the restore folder that does not exist yet.
				// The counter is shared by all files and never reset. For example, if data.mdf and
				// log.ldf both exist, they become data_1.mdf and log_2.ldf.
				foreach (DictionaryEntry _entry in _hashLogicalNames)
				{
					string _origName, _filenamePart, _filenameExtPart;
					
					_origName = (string) _hashLogicalNames[_entry.Key];
					_filenamePart = Path.GetFileNameWithoutExtension(_origName);
					_filenameExtPart = Path.GetExtension(_origName);

					// Only files already on disk are checked. Names chosen earlier in this loop
					// are not compared.
					while (File.Exists(_restoreDataPath + Path.DirectorySeparatorChar + _origName))
					{
						_origName = _filenamePart + "_" + _sequenceNo.ToString() + _filenameExtPart;
						_sequenceNo++;
					}
					
					_hashFinalPhysicalNames[_entry.Key] = _restoreDataPath + Path.DirectorySeparatorChar + _origName;
				}
				
				// From here on the table maps each logical name to its full target path.
				_hashLogicalNames = _hashFinalPhysicalNames;
				SqlCommand _cmdRestore = new SqlCommand();

				_cmdRestore.Connection = _connection;
				// Zero removes the command time limit, because a restore can run far longer than
				// the default 30 seconds.
				_cmdRestore.CommandTimeout = 0;
						
				try
				{
					for (_fileIndex = 0; _fileIndex < _sqlBackupsets.Length; _fileIndex++)
					{
						// STATS = 1 makes the server send a "N percent processed." info message
						// per percent. MessageHandler turns these messages into progress
						// callbacks.
						const string SQL_RESTORE_DB = 
							"RESTORE {0} [{1}] FROM DISK='{2}' WITH {3}, STATS = 1";

						// Only the last file uses RECOVERY. Every earlier one uses NORECOVERY, so
						// the database stays restoring and can accept the following differential
						// and log sets. Closing brackets in the database name and single quotes in
						// the path are doubled to keep them literal.
						_sql = String.Format(SQL_RESTORE_DB,
										_sqlBackupsets[_fileIndex].BackupType == DataBackupType.Log ? "LOG" : "DATABASE",
										(_objectId == null ? null : _objectId.Replace("]", "]]")),
										_backupFiles[_fileIndex].Replace("'", "''"),
										_fileIndex + 1 == _sqlBackupsets.Length ? "KEEP_REPLICATION, RECOVERY" : "NORECOVERY"
										);

						for (int _processingBackupObjIndex = 0; _processingBackupObjIndex < _sqlBackupsets[_fileIndex].Files.Length; _processingBackupObjIndex++)
						{
							// Each data and log file is moved to the path chosen above, so
							// existing files at the original locations are not overwritten.
							_sql += String.Format(", MOVE '{0}' TO '{1}'", 
									_sqlBackupsets[_fileIndex].Files[_processingBackupObjIndex].LogicalName.Replace("'", "''"),
									_hashLogicalNames[_sqlBackupsets[_fileIndex].Files[_processingBackupObjIndex].LogicalName].ToString().Replace("'", "''"));
						}
						
						//
						// Add dynamic event handler memeber here
						//
						_connection.InfoMessage += _onInfoMessageHandler;
						((RestoreProgress) _onInfoMessageHandler.Target).ArchiveSeqNo = _fileIndex + 1;
						((RestoreProgress) _onInfoMessageHandler.Target).ArchivesCount = _sqlBackupsets.Length;
						((RestoreProgress) _onInfoMessageHandler.Target).BackupObject = _backupObject[_fileIndex];
						((RestoreProgress) _onInfoMessageHandler.Target).OnRestore = _restoreProgress;

						_cmdRestore.CommandText = _sql;
						_cmdRestore.ExecuteNonQuery();

						//
						// Remove dynamic event handler memeber here
						//
						_connection.InfoMessage -= _onInfoMessageHandler;

						// A cancel asked for during this archive stops before the next one.
						if (((RestoreProgress) _onInfoMessageHandler.Target).IsRestoreCancelled)
						{
							return DratavoErrorCode.ERR_CALLBACK_RESTORE_BACKUPOBJECT_PROGRESS;
						}
					}
				}
				finally
				{
					// Archive files are deleted whether the restore succeeded or threw.
					if (_deleteArchiveFiles)
					{
						_restoreset.DeleteBackupArchiveFiles(_backupArchivePath);
					}
				}
			}
			finally
			{
				// Closing here also covers exceptions from the backup-set checks.
				_connection.Close();
			}

			return DratavoErrorCode.ERR_NOERROR;
		}

		public DratavoErrorCode ExtractCDPArchive(BackupObjectRestoreSetInfo _restoreset, string _backupArchivePath, string _restoreDataPath, RestoreBackupObjectProgress _restoreProgress, bool _deleteArchiveFiles)
		{
			return DratavoErrorCode.ERR_EXC_INVALIDOPERATION;
		}

		//
		// Class Name	: SqlBackupFile
		// Description	: Entity defining backup files resinding in a sql backup set file
		//
		//
		//
		internal sealed class SqlBackupFile
		{
			//
			//Member Name	: LogicalName
			//Description	: Logical name of the file defined in sql backup set file
			//
			//
			public string LogicalName;
			
			//
			//Member Name	: PhysicalName
			//Description	: Physical name of the file defined in sql backup set file
			//
			//
			public string PhysicalName;

			//
			//Member Name	: Type
			//Description	: Type name of the file defined in sql backup set file, whether File is Log or Data
			//
			//
			public char Type;

			//
			//Member Name	: FileGroupName
			//Description	: File group name of the file defined in sql backup set file
			//
			//
			public string FileGroupName;

			//
			//Member Name	: Size
			//Description	: Size of the file defined in sql backup set file
			//
			//
			public long Size;

			//
			//Member Name	: MaxSize
			//Description	: Maximum Size of the file growth defined in sql backup set file
			//
			//
			public long MaxSize;

			//
			// Constructor	: SqlBackupFile
			//
			//
			public SqlBackupFile(string _logicalName, string _physicalName, char _type, string _fileGroupName, long _size, long _maxSize)
			{
				LogicalName = _logicalName;
				PhysicalName = _physicalName;
				Type = _type;
				FileGroupName = _fileGroupName;
				Size = _size;
				MaxSize = _maxSize;
			}
		}

		//
		// Class Name	: SqlBackupset 
		// Description	: Entity defining database properties and list of data and log files resinding in a sql backup set file
		//
		//
		//
		internal sealed class SqlBackupset 
		{
			//
			//Member Name	: DbServer
			//Description	: The database server owning this backup set
			//
			//
			public string DbServer;

			//
			//Member Name	: DbName
			//Description	: Database name owning this backup set
			//
			//
			public string DbName;

			//
			//Member Name	: DbCreationDate
			//Description	: Database creation date of this backup set
			//
			//
			public DateTime DbCreationDate;
			
			//
			//Member Name	: BackupSize
			//Description	: The size of data backed-up in this backup set file
			//
			//
			public long BackupSize;
			
			//
			//Member Name	: DbCompatibleLevel
			//Description	: The database compatible level for this backup set file
			//
			//
			public int DbCompatibleLevel;

			//
			//Member Name	: BackupType
			//Description	: Type of backup, whether Full (includes Data and Log), Incremental (with in Data) or Log
			//
			//
			public DataBackupType BackupType;

			//
			//Member Name	: Files
			//Description	: List of data and log files inside this backup set file
			//
			//
			public SqlBackupFile[] Files;


			//
			// Constructor	: SqlBackupset
			//
			//
			public SqlBackupset(string _dbServer, string _dbName, DateTime _dbCreationDate, long _backupSize, int _dbCompatibleLevel, int _backupType, SqlBackupFile[] _files)
			{
				 this.DbServer = _dbServer;
				 this.DbName = _dbName;
				 this.DbCreationDate = _dbCreationDate;
				 this.BackupSize = _backupSize;
				 this.DbCompatibleLevel = _dbCompatibleLevel;
				 this.Files = _files;

				 switch (_backupType)
				 {
					 // These are HEADERONLY BackupType codes: 1 is a full database backup, 5 is
					 // differential and 2 is log. Any other code maps to None and is restored with
					 // RESTORE DATABASE.
					 case 1/*D*/:
						this.BackupType = DataBackupType.Full;
					 	break;
					 case 5/*I*/:
						this.BackupType = DataBackupType.Differential;
						break;
					 case 2/*L*/:
						this.BackupType = DataBackupType.Log;
						break;
					 default:
						this.BackupType = DataBackupType.None;
					 	break;
				 }
			}

			//
			// Method name  : GetSqlBackupset
			//
			// Description	: Gets a list of sql backup file definitions
			//
			// Parameters	:
			//		_connection		Sql connection handle
			//		_filePath		Sql Backupset file path
			//
			// Return type  : <code>SqlBackupset</code> - Sql Backupset interpeted  from the specified Sql Backupset file<br>
			//
			//
			public static SqlBackupset GetSqlBackupset(SqlConnection _connection, string _filePath)
			{
				SqlCommand dbCmd = new SqlCommand();
        
				SqlDataReader dbReader;
				
				ArrayList _fileList = new ArrayList();

				SqlBackupset _sqlBackupset = null;
				int iOrd_logicalName = 0;
				int iOrd_physicalName = 0;
				int iOrd_type = 0;
				int iOrd_fileGroupName = 0;
				int iOrd_size = 0;
				int iOrd_maxSize = 0;
				
				// A missing archive returns null, which the caller reports as an invalid backup
				// archive.
				if (!File.Exists(_filePath))
				{
					return null;
				}
				
				//
				// Get The Backup Set File
				//
				dbCmd.Connection = _connection;
				dbCmd.CommandText = "RESTORE FILELISTONLY FROM DISK='" + _filePath.Replace("'", "''") + "'";
				// With SequentialAccess, columns must be read in increasing ordinal order. The
				// reads below follow FILELISTONLY's column order, so reordering them breaks the
				// reader.
				dbReader = dbCmd.ExecuteReader(CommandBehavior.SequentialAccess|CommandBehavior.SingleResult);
				while (dbReader.Read())
				{
					if (_fileList.Count == 0)
					{
						// Ordinals are resolved once, on the first row. All rows of the result
						// share them.
						iOrd_logicalName   = dbReader.GetOrdinal("LogicalName");
						iOrd_physicalName  = dbReader.GetOrdinal("PhysicalName");
						iOrd_type          = dbReader.GetOrdinal("Type");
						iOrd_fileGroupName = dbReader.GetOrdinal("FileGroupName");
						iOrd_size          = dbReader.GetOrdinal("Size");
						iOrd_maxSize       = dbReader.GetOrdinal("MaxSize");
					}

					string logicalName    = dbReader.GetString(iOrd_logicalName);
					string physicalName   = dbReader.GetString(iOrd_physicalName);
					char type             = dbReader.GetString(iOrd_type)[0];
					// FileGroupName can be NULL, for example for log files, so it is checked
					// before reading.
					string fileGroupName  = dbReader.IsDBNull(iOrd_fileGroupName) ? null : dbReader.GetString(iOrd_fileGroupName);
					// Size and MaxSize come back as numeric, so they are read as decimal and
					// narrowed to long.
					long size             = (long) dbReader.GetDecimal(iOrd_size);
					long maxSize          = (long) dbReader.GetDecimal(iOrd_maxSize);

					_fileList.Add(new SqlBackupFile(logicalName, physicalName, type, fileGroupName, size, maxSize));
				}
				dbReader.Close();

				// The same command object is reused. The first reader must be closed before this
				// one runs on the same connection.
				dbCmd.CommandText = "RESTORE HEADERONLY FROM DISK='" + _filePath.Replace("'", "''") + "'";
				dbReader = dbCmd.ExecuteReader(
						CommandBehavior.SequentialAccess|CommandBehavior.SingleRow|CommandBehavior.SingleResult);
				// Only the first backup set in the file is read. If no header row is returned, the
				// method returns null.
				if (dbReader.Read())
				{
					// These reads are also in increasing column order, as SequentialAccess
					// requires.
					int    backupType       = dbReader.GetInt16(dbReader.GetOrdinal("BackupType"));
					string dbServer         = dbReader.GetString(dbReader.GetOrdinal("ServerName"));
					string dbName           = dbReader.GetString(dbReader.GetOrdinal("DatabaseName"));
					DateTime dbCreationDate = dbReader.GetDateTime(dbReader.GetOrdinal("DatabaseCreationDate"));
					long backupSize         = (long) dbReader.GetDecimal(dbReader.GetOrdinal("BackupSize"));
					int dbCompatibleLevel   = dbReader.GetByte(dbReader.GetOrdinal("CompatibilityLevel"));
					_sqlBackupset = new SqlBackupset(dbServer, dbName, dbCreationDate, backupSize,
						dbCompatibleLevel, backupType, (SqlBackupFile[]) _fileList.ToArray(typeof(SqlBackupFile)));
				}
				dbReader.Close();

				return _sqlBackupset;
			
			}
		}

		
		//
		// Class Name	: RestoreProgress 
		// Description	: A handler for collecting sql restore progress information
		//
		//
		//
		internal sealed class RestoreProgress
		{
			public int ArchiveSeqNo;
			public int ArchivesCount;
			/// <summary>
			/// This flag is only set by MessageHandler when the callback asks to cancel.
			/// </summary>
			public bool IsRestoreCancelled;
			public ServerObjectBackupInfo BackupObject;
			public RestoreBackupObjectProgress OnRestore;
			
			//
			// Constructor	: RestoreProgress
			//
			//
			public RestoreProgress()
			{
				IsRestoreCancelled = false;
				ArchiveSeqNo = 0;
				ArchivesCount = 0;
				BackupObject = null;
				OnRestore = null;

			}
			
			public void MessageHandler(object _sender, SqlInfoMessageEventArgs _e)
			{
				//
				// Whether to cancel the restore operation
				//
				if (OnRestore != null)
				{
					//
					// Messages begin with percentage completion. 
					//
					//	ex:	38 percent processed.
					//		100 percent processed.
					//

					string _str = "";
			
					_str = _e.Message;
					// Only the text before the first space is parsed, so "38 percent processed."
					// gives "38".
					if (_str.IndexOf(' ') > 0)
					{
						_str = _str.Substring(0, _str.IndexOf(' '));
					}

					float fProgressPercent = 0.0f;

					try
					{
						// Messages that do not start with a number are still reported, at 0
						// percent.
						fProgressPercent = float.Parse(_str);
					}
					catch (Exception)
					{
					}

					// The percentage is scaled to bytes of the current archive. For example, a
					// FileSize of 2000 at 38 percent gives 760. A true return from the callback
					// means cancel was requested.
					if (OnRestore(BackupObject, ArchiveSeqNo, ArchivesCount, "", (ulong) (BackupObject.FileSize * fProgressPercent / 100.0), BackupObject.FileSize))
					{
						IsRestoreCancelled = true;
					}
				}
			}
		}
	}
}
