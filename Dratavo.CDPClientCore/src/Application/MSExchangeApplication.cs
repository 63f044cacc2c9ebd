/*
 * Connects the application to the backup framework through IBackupServerApplication. It reports
 * fixed capabilities, finds at most one instance and its backup objects through native LibraryWrap
 * calls, and restores in one of two ways: it hands archive paths to the native library, or it
 * extracts CDP archives to disk. Each native wrapper passes a ref error pointer and turns a
 * non-zero one into a DratavoException. Restores with progress wrap a two-slot object array in a
 * GCHandle. Slot 0 carries the managed callback, and any exception left in slot 1 is rethrown
 * after the native call returns.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Collections;

namespace Dratavo.CDPClientCore.Application
{
	/// <summary>
	/// Summary description for MSExchangeApplication.
	/// </summary>
	public sealed class MSExchangeApplication : IBackupServerApplication
	{
		public MSExchangeApplication() {}
		//
		// external method implementation
		//
		private bool IsMSExchangeExist()
		{
			IntPtr pError = IntPtr.Zero;
			// A non-zero result means the application was found, but a set error pointer throws
			// before that result is used.
			int iPos = LibraryWrap.IsMSExchangeExist(ref pError);
			if (pError != IntPtr.Zero)
				throw DratavoException.Read(pError);
			return iPos != 0;
		}
		private string GetMSExchangeServerName()
		{
			IntPtr pError = IntPtr.Zero;
			// The string is read from the returned pointer before pError is checked, and an error
			// still throws afterwards and discards it.
			string szServerName = DratavoStreamUtility.ReadSzString(LibraryWrap.GetMSExchangeServerName_(ref pError));
			if (pError != IntPtr.Zero)
				throw DratavoException.Read(pError);
			return szServerName;
		}
		private string[] GetMSExchangeBackupObjects()
		{
			IntPtr pError = IntPtr.Zero;
			IntPtr pStream = LibraryWrap.GetMSExchangeBackupObjects_(ref pError);
			if (pError != IntPtr.Zero)
				throw DratavoException.Read(pError);
			// The stream is parsed only after the error check, so a failed call throws instead of
			// reading it.
			return DratavoStreamUtility.ReadStringList(pStream);
		}
		private string GetMSExchangeDefaultDataPath(ObjectName _instance,AuthenticationInfo _authentication,ObjectName _obName)
		{
			IntPtr pError = IntPtr.Zero;
			// Only the Ids of the instance and object names reach the native call; the
			// authentication argument is not used.
			string szResult = DratavoStreamUtility.ReadSzString(LibraryWrap.GetMSExchangeDefaultDataPathW_(_instance.Id,_obName.Id,ref pError));
			if (pError != IntPtr.Zero)
				throw DratavoException.Read(pError);
			return szResult;
		}
		private DratavoErrorCode RestoreMSExchange(string _instanceId,
												string _objectId,
												string[] _backupArchivePath,
												string _restoreDataPath,
												string _restoreLogPath,
												string _backupLogPath,
												Dratavo.CDPClientCore.RestoreBackupObjectProgress _restoreProgress)
		{
			IntPtr pError = IntPtr.Zero;
			// The archive paths are serialized into a buffer, and its StreamData and Length are
			// passed to the native restore.
			IDratavoWriter writer = DratavoStreamUtility.GetWriter();
			writer.writeStringList(_backupArchivePath);
			LibraryWrap.RestoreBackupObjectProgress progress = null;
			object[] oStatus = null;
			// A default GCHandle is unallocated, so without a callback the IsAllocated check below
			// skips Free.
			System.Runtime.InteropServices.GCHandle pStatus = new System.Runtime.InteropServices.GCHandle();
			if (_restoreProgress != null)
			{
				// The native side gets the raw callback, while the caller's managed callback
				// travels in oStatus[0] through the handle.
				progress = new LibraryWrap.RestoreBackupObjectProgress(BackupObjectRestoreSetInfo.RestoreBackupObjectProgressRaw);
				oStatus = new object[2];
				pStatus = System.Runtime.InteropServices.GCHandle.Alloc(oStatus);
				oStatus[0] = _restoreProgress;
			}
			int iPos = LibraryWrap.RestoreMSExchangeW_(_instanceId,
													_objectId,
													writer.StreamData,
													writer.Length,
													_restoreDataPath,
													_restoreLogPath,
													_backupLogPath,
													progress,
													(IntPtr)pStatus,
													ref pError);
			// The handle is released before any throw, so it is freed whether the call succeeded
			// or failed.
			if (pStatus.IsAllocated)
				pStatus.Free();

			if (pError != IntPtr.Zero)
				throw DratavoException.Read(pError);
			// A native error is checked first and takes precedence; only then is an exception left
			// in slot 1 by a callback rethrown.
			if (oStatus != null && oStatus[1] != null)
				throw (Exception)oStatus[1];
			return (DratavoErrorCode)iPos;
		}
		/// <summary>
		/// Restores a whole instance from its description. Annotation, name, store list and log
		/// list are serialized in that order, which is not the MsExchangeInstance.Write layout: it
		/// has no type, flag or id, and it adds the logs.
		/// </summary>
		public DratavoErrorCode RestoreMSExchange(MSExchange.MsExchangeInstance _instance,
												string _restoreDataPath,
												string _restoreLogPath,
												string _backupLogPath,
												RestoreBackupObjectProgress _restoreProgress)
		{
			IntPtr pError = IntPtr.Zero;
			IDratavoWriter writer = DratavoStreamUtility.GetWriter();
			writer.writeString(_instance.Annotation);
			writer.writeString(_instance.Name);
			MSExchange.MsExchangeStore.WriteList(writer, _instance.Stores);
			writer.writeStringList(_instance.Logs);
			LibraryWrap.RestoreBackupObjectProgress progress = null;
			object[] oStatus = null;
			System.Runtime.InteropServices.GCHandle pStatus = new System.Runtime.InteropServices.GCHandle();
			if (_restoreProgress != null)
			{
				progress = new LibraryWrap.RestoreBackupObjectProgress(BackupObjectRestoreSetInfo.RestoreBackupObjectProgressRaw);
				oStatus = new object[2];
				pStatus = System.Runtime.InteropServices.GCHandle.Alloc(oStatus);
				oStatus[0] = _restoreProgress;
			}
			// The callback, handle and error handling are the same as in the per-object restore
			// above.
			int iPos = LibraryWrap.RestoreMSExchangeInstanceW_(writer.StreamData,
															writer.Length,
															_restoreDataPath,
															_restoreLogPath,
															_backupLogPath,
															progress,
															(IntPtr)pStatus,
															ref pError);
			if (pStatus.IsAllocated)
				pStatus.Free();

			if (pError != IntPtr.Zero)
				throw DratavoException.Read(pError);
			if (oStatus != null && oStatus[1] != null)
				throw (Exception)oStatus[1];
			return (DratavoErrorCode)iPos;
		}
        public bool IsFileSystemDataBackup { get { return false; } }
        public bool SupportsMultipleInstances { get { return false; } }
        public bool SupportsMultipleObjectsPerInstance { get { return true; } }
        public bool IsObjectNameComposite { get { return true; } }
        public bool IsInternalRestoreOnly { get { return false; } }
        public bool UsesCDPArchive { get { return true; } }
        /// <summary>
        /// The mandatory Full type plus the optional Differential and Log types together make up
        /// this supported set.
        /// </summary>
        public DataBackupType SupportedBackupType { get { return DataBackupType.Full | DataBackupType.Differential | DataBackupType.Log; } }
        public DataBackupType MandatoryBackupType { get { return DataBackupType.Full; } }
        public DataBackupType OptionalBackupType { get { return DataBackupType.Differential | DataBackupType.Log; } }
        //
        // 30 days, 7 days, 2 hours
        //
        public uint DefaultFullInterval { get { return 60 * 24 * 30; } }
        public uint DefaultDifferentialInterval { get { return 7 * 24 * 60; } }
        public uint DefaultLogInterval { get { return 2 * 60; } }
		public AuthenticationType SupportedAuthenticationType { get { return AuthenticationType.AuthenticationNotRequired; } }
        public bool IsExist()
        {
            return IsMSExchangeExist();
        }
        public ServerInstance[] GetInstances(DratavoConnection _connection,bool _includeArchivedItems)
        {
			ServerInstance[] sources;
			string szServerName = "";
			// At most one instance is reported, and the server name is used for all three parts of
			// its ObjectName.
			if (!IsMSExchangeExist())
				sources = new ServerInstance[0];
			else
			{
				szServerName = GetMSExchangeServerName();
				sources = new ServerInstance[]{new ServerInstance(new ObjectName(szServerName,szServerName,szServerName),true,0,0,0)};
			}
			return Utility.GetInstances(ApplicationBackupItem.MSExchange,sources,_connection,_includeArchivedItems);
		}
        public bool TryAuthentication(ObjectName _instance,AuthenticationInfo _authentication)
        {
			if (!IsMSExchangeExist())
				throw new InvalidOperationException("Application doesn't exist.");
            return true;
        }
        public ObjectName[] GetBackupObjectNames(ObjectName _instance,AuthenticationInfo _authentication,DratavoConnection _connection,bool _includeArchivedItems)
        {
			ObjectName[] sources;
			// Each object string becomes an ObjectName with the same text in all three parts.
			if (!IsMSExchangeExist() || !TryAuthentication(_instance,_authentication))
				sources = new ObjectName[0];
			else
			{
				string[] szMSExchange = GetMSExchangeBackupObjects();
				sources = new ObjectName[szMSExchange.Length];
				for (int i = 0;i < szMSExchange.Length;++i)
					sources[i] = new ObjectName(szMSExchange[i],szMSExchange[i],szMSExchange[i]);
			}
			return Utility.GetBackupObjectNames(ApplicationBackupItem.MSExchange,_instance.Id,sources,_connection,_includeArchivedItems,true);
        }
        public ServerObjectBackupInfo[] GetBackupObjectBackup(ObjectName _instance,ObjectName _obName,DratavoConnection _connection)
        {
            return Utility.GetBackupObjectBackup(ApplicationBackupItem.MSExchange,_instance.Id,_obName.Id,_connection);
        }
        public bool IsExist(ObjectName _instance,AuthenticationInfo _authentication)
        {
			return IsMSExchangeExist();
        }
        public bool IsOnline(ObjectName _instance,AuthenticationInfo _authentication)
        {
			// Online means the named Windows service is running; ServiceController throws
			// InvalidOperationException when the service is not installed. The instance and
			// authentication arguments are ignored.
			string MSExchangeISServiceName = "MSExchangeIS";
			ServiceController srv = new ServiceController(MSExchangeISServiceName);
			return srv.Status == ServiceControllerStatus.Running;
        }
        public void Serialize(IDratavoWriter _writer,object _data)
        {
            ServerBackup info = (ServerBackup)_data;
            // With no data given, a default is built for the first discovered instance: all
            // supported backup types, trusted authentication and IsAllObjects set. With no
            // instance found, null is serialized.
            if (info == null)
            {
                // A null connection is passed here, and no archived items are included.
                ServerInstance[] instances = GetInstances(null,false);
                if (instances.Length > 0)
                {
                    info = new ServerBackup(SupportedBackupType,new ScheduleInterval(),new BackupInstance[1]);
                    info.Instances[0] = new BackupInstance(instances[0].ObName,
                                                            true,
                                                            SupportedBackupType,
                                                            new AuthenticationInfo(AuthenticationType.Trusted,"","",(byte[])null),
                                                            new ScheduleInterval(),
                                                            new BackupObject[0]);
                    info.Instances[0].IsAllObjects = true;
                }
            }
            ServerBackup.Serialize(_writer,info);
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
        public bool IsRestoreAllowed(ObjectName _instance,AuthenticationInfo _authentication,ObjectName _obName)
        {
			// A restore needs the application present and its service running; a missing service
			// makes IsOnline throw instead of returning false.
			return IsExist(_instance,_authentication) && IsOnline(_instance,_authentication);
		}
        public bool IsBackupObjectExist(ObjectName _instance,AuthenticationInfo _authentication,ObjectName _obName)
        {
			return false;
		}
        public string GetDefaultRestorePath(ObjectName _instance,AuthenticationInfo _authentication,ObjectName _obName)
        {
            return GetMSExchangeDefaultDataPath(_instance,_authentication,_obName);
		}
        public DratavoErrorCode Restore(string _instanceId,AuthenticationInfo _authenticationInfo,string _objectId,bool _overrideIfExist,BackupObjectRestoreSetInfo _restoreset,string _backupArchivePath,string _restoreDataPath,RestoreBackupObjectProgress _restoreProgress,bool _deleteArchiveFiles)
        {
			// Paths are ordered full first, then incremental, then log, so one full, two
			// incremental and one log backup give four entries; GetBackupsetFileCount must cover
			// all of them.
			string[] backupSet = new string[_restoreset.GetBackupsetFileCount()];
			int i,j = 0;
			backupSet[j++] = _backupArchivePath + Path.DirectorySeparatorChar + _restoreset.FullBackupFileName;
			for (i = 0;i < _restoreset.IncrementalBackup.Length;++i,++j)
				backupSet[j] = _backupArchivePath + Path.DirectorySeparatorChar + _restoreset.IncrementalBackupFileName[i];
			for (i = 0;i < _restoreset.LogBackup.Length;++i,++j)
				backupSet[j] = _backupArchivePath + Path.DirectorySeparatorChar + _restoreset.LogBackupFileName[i];
            try
            {
                // The caller's handler is subscribed to OnProgress only for this call, while the
                // set's own RestoreBackupObjectProgress is what the native restore receives.
                _restoreset.OnProgress += _restoreProgress;
                return
					RestoreMSExchange(_instanceId,
									_objectId,
									backupSet,
									_restoreDataPath,/*data - target location, log - temp location, backup log - temp location*/
									_restoreDataPath,
									_restoreDataPath,
									new Dratavo.CDPClientCore.RestoreBackupObjectProgress(_restoreset.RestoreBackupObjectProgress));
            }
            finally
            {
                _restoreset.OnProgress -= _restoreProgress;
                // When requested, archive files are deleted after both success and failure.
                if (_deleteArchiveFiles)
                    _restoreset.DeleteBackupArchiveFiles(_backupArchivePath);
            }
		}

        /// <summary>
        /// Marked unsafe for the fixed block that parses the instance file from a pinned byte
        /// array.
        /// </summary>
        public unsafe DratavoErrorCode ExtractCDPArchive(string[] _backupArchives,string _restoreDataPath,Dratavo.CDPClientCore.RestoreBackupObjectProgress _progress)
        {
			DratavoErrorCode iPos;
			byte[] data = new byte[0];
			MSExchange.MsExchangeInstance restoreInfo = null;
			// The keys are case-insensitive, so file names that differ only by case count as the
			// same.
			Hashtable fileNames = new Hashtable(new CaseInsensitiveHashCodeProvider(),new CaseInsensitiveComparer());
			// Gathers the file names the extractor reports through its progress callback, while
			// passing progress on to _progress.
			ExtractedFiles extractedFiles = new ExtractedFiles(_progress);
			ArrayList logs = new ArrayList();
			int j,k;
			for (int i = 0;i < _backupArchives.Length;++i)
			{
				// Archive i goes to a numbered folder counted from 1, so the third archive (i = 2)
				// lands in Backup0003.
				string szExtractPath = _restoreDataPath + Path.DirectorySeparatorChar + String.Format("Backup{0:D4}",i + 1);
				if (!Directory.Exists(szExtractPath))
					Directory.CreateDirectory(szExtractPath);
				// The first extraction error stops the loop and is returned, and folders already
				// extracted stay on disk.
				if ((iPos = BackupObjectRestoreSetInfo.ExtractCDPStream(_backupArchives[i],szExtractPath,new Dratavo.CDPClientCore.RestoreBackupObjectProgress(extractedFiles.RestoreBackupObjectProgress))) != DratavoErrorCode.ERR_NOERROR)
					return iPos;
				// Each archive is deleted once it is extracted, and a failed delete is ignored.
				try{ File.Delete(_backupArchives[i]); }catch{}

				// read the instance info from the first archive holding it
				string szInstanceFile = szExtractPath + Path.DirectorySeparatorChar + "$Instance$1";
				// Only the first archive holding the instance file supplies restoreInfo; later
				// copies stay on disk and are filtered out of logs below.
				if (restoreInfo == null && File.Exists(szInstanceFile))
				{
					using (FileStream stream = new FileStream(szInstanceFile,FileMode.Open,FileAccess.Read,FileShare.Read))
					{
						data = new byte[stream.Length];
						stream.Read(data,0,(int)stream.Length);
						stream.Close();
					}
					File.Delete(szInstanceFile);
					// &data[0] needs a non-empty file, and the reader's pointer is valid only
					// inside the fixed block.
					fixed (byte* pData = &data[0])
					{
						restoreInfo = MSExchange.MsExchangeInstance.Read(new MemoryBinaryReader((IntPtr)pData,data.Length));
					}
					data = new byte[0];
				}
				// Every file reported for this archive is recorded under this archive's folder,
				// and then the list is reset for the next archive.
				for (j = 0;j < extractedFiles.m_Files.Count;++j)
					logs.Add(szExtractPath + Path.DirectorySeparatorChar + Path.GetFileName((string)extractedFiles.m_Files[j]));
				extractedFiles.m_Files.Clear();

				string szTruncatedLogFile = szExtractPath + Path.DirectorySeparatorChar + "$TruncatedLog$1";
				if (File.Exists(szTruncatedLogFile))
					File.Delete(szTruncatedLogFile);
			}

			// keep only extracted log files, dropping database and info files and duplicates
			if (restoreInfo != null)
			{
				// Database file names and the two marker files are collected as names to exclude
				// from the log list.
				for (j = 0;j < restoreInfo.Stores.Length;++j)
					for (k = 0;k < restoreInfo.Stores[j].Database.Length;++k)
						fileNames[Path.GetFileName(restoreInfo.Stores[j].Database[k])] = null;
				fileNames["$Instance$1"] = null;
				fileNames["$TruncatedLog$1"] = null;
				// Walks backwards so that RemoveAt does not shift entries not yet visited. It
				// drops entries whose file is missing on disk or whose name is excluded.
				for (j = logs.Count - 1;j >= 0;--j)
				{
					string szFileName = Path.GetFileName((string)logs[j]);
					string szRelativeName = Path.GetFileName(Path.GetDirectoryName((string)logs[j])) + Path.DirectorySeparatorChar + szFileName;
					// The path is rebuilt as folder plus file name under _restoreDataPath, for
					// example Backup0002\a.log.
					if (!File.Exists(_restoreDataPath + Path.DirectorySeparatorChar + szRelativeName) || fileNames.ContainsKey(szFileName))
						logs.RemoveAt(j);
				}
				// The set is reused to drop duplicate folder-relative paths and keep the first;
				// --j revisits the index that now holds the next entry.
				fileNames.Clear();
				for (j = 0;j < logs.Count;++j)
				{
					string szFileName = Path.GetFileName((string)logs[j]);
					string szRelativeName = Path.GetFileName(Path.GetDirectoryName((string)logs[j])) + Path.DirectorySeparatorChar + szFileName;
					if (fileNames.ContainsKey(szRelativeName))
					{
						logs.RemoveAt(j);
						--j;
					}
					else
						fileNames[szRelativeName] = null;
				}
				restoreInfo.Logs = (string[])logs.ToArray(typeof(string));
			}

			// make the log and database paths relative to the restore path and save the info
			if (restoreInfo != null)
			{
				// Logs become folder-relative, so C:\R\Backup0002\a.log becomes Backup0002\a.log.
				for (j = 0;j < restoreInfo.Logs.Length;++j)
				{
					string szFileName = Path.GetFileName(restoreInfo.Logs[j]);
					restoreInfo.Logs[j] = Path.GetFileName(Path.GetDirectoryName(restoreInfo.Logs[j])) + Path.DirectorySeparatorChar + szFileName;
				}
				for (j = 0;j < restoreInfo.Stores.Length;++j)
					for (k = 0;k < restoreInfo.Stores[j].Database.Length;++k)
					{
						// Each database path gets "|Backup0001\" plus its file name appended,
						// always pointing into the first archive's folder: D:\db\x.edb becomes
						// D:\db\x.edb|Backup0001\x.edb.
						string szFileName = Path.GetFileName(restoreInfo.Stores[j].Database[k]);
						string szRelativeName = String.Format("Backup{0:D4}",1) + Path.DirectorySeparatorChar + szFileName;
						restoreInfo.Stores[j].Database[k] = restoreInfo.Stores[j].Database[k] + "|" + szRelativeName;
					}
				// The description is written as UTF-8 XML to CDPMsExchangeBackup.xml in the
				// restore path, overwriting any existing file.
				using (System.IO.TextWriter writer = new StreamWriter(_restoreDataPath + Path.DirectorySeparatorChar + "CDPMsExchangeBackup.xml",false,System.Text.Encoding.UTF8))
				{
					System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Dratavo.CDPClientCore.Application.MSExchange.MsExchangeInstance));
					serializer.Serialize(writer,restoreInfo);
					writer.Close();
				}
			}
			// Success is returned even when no instance file was found and no XML was written.
			return DratavoErrorCode.ERR_NOERROR;
		}

        public DratavoErrorCode ExtractCDPArchive(BackupObjectRestoreSetInfo _restoreset,string _backupArchivePath,string _restoreDataPath,RestoreBackupObjectProgress _restoreProgress,bool _deleteArchiveFiles)
        {
			// Builds the same full, incremental and log path order as Restore, but extracts the
			// archives instead of restoring natively.
			string[] backupSet = new string[_restoreset.GetBackupsetFileCount()];
			int i,j = 0;
			backupSet[j++] = _backupArchivePath + Path.DirectorySeparatorChar + _restoreset.FullBackupFileName;
			for (i = 0;i < _restoreset.IncrementalBackup.Length;++i,++j)
				backupSet[j] = _backupArchivePath + Path.DirectorySeparatorChar + _restoreset.IncrementalBackupFileName[i];
			for (i = 0;i < _restoreset.LogBackup.Length;++i,++j)
				backupSet[j] = _backupArchivePath + Path.DirectorySeparatorChar + _restoreset.LogBackupFileName[i];
            try
            {
                _restoreset.OnProgress += _restoreProgress;
				return 
					ExtractCDPArchive(backupSet,
									_restoreDataPath,
									new Dratavo.CDPClientCore.RestoreBackupObjectProgress(_restoreset.RestoreBackupObjectProgress));
            }
            finally
            {
                _restoreset.OnProgress -= _restoreProgress;
                if (_deleteArchiveFiles)
                    _restoreset.DeleteBackupArchiveFiles(_backupArchivePath);
            }
        }
		/// <summary>
		/// Records the names the extractor reports in its progress description, one entry for each
		/// run of equal names.
		/// </summary>
		internal sealed class ExtractedFiles
		{
			public ArrayList m_Files;
			public Dratavo.CDPClientCore.RestoreBackupObjectProgress m_Progress;
			public ExtractedFiles(Dratavo.CDPClientCore.RestoreBackupObjectProgress _progress)
			{
				m_Files = new ArrayList();
				m_Progress = _progress;
			}
			public bool RestoreBackupObjectProgress(string _archiveName,int _archiveIndex,int _totalArchives,string _description,UInt64 _restored,UInt64 _totalSize)
			{
				// A name is added only when it differs, ignoring case, from the last one, so
				// repeated progress calls for one file give one entry.
				if (m_Files.Count == 0 || String.Compare((string)m_Files[m_Files.Count - 1],_description,true) != 0)
					m_Files.Add(_description);
                // Returns the forwarded callback's result, or false when none is set.
                if (m_Progress != null)
                    return m_Progress.Invoke(_archiveName,_archiveIndex,_totalArchives,_description,_restored,_totalSize);
                return false;
			}
		}
    }
}
