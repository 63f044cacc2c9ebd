/*
 * Builds the chain of archives needed to restore one backed-up object and works on it. The chain
 * is a base archive, the differentials after it and the logs after those, each run oldest first.
 * GetRestoreBackupset assembles the chain and assigns local file names through
 * InitializeRestoreFileName; the progress handler and deletion rely on those names.
 * ExtractCDPStream hands an archive to the native library and routes its progress callbacks
 * through a GC handle back to a managed delegate.
 */
namespace Dratavo.CDPClientCore.Application {
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
public sealed class BackupObjectRestoreSetInfo {
	public ServerObjectBackupInfo            FullBackup;
	public ServerObjectBackupInfo[]          IncrementalBackup;
	public ServerObjectBackupInfo[]          LogBackup;
	public String                            FullBackupFileName;
	public String[]                          IncrementalBackupFileName;
	public String[]                          LogBackupFileName;
	/// <summary>
	/// The constructor leaves this null, and while it is null the progress handler reports false.
	/// </summary>
	internal RestoreBackupObjectProgress     OnProgress;
	public BackupObjectRestoreSetInfo(
		ServerObjectBackupInfo _fullBackup,
		ServerObjectBackupInfo[] _incrementalBackup,
		ServerObjectBackupInfo[] _logBackup)
	{
		FullBackup = _fullBackup;
		IncrementalBackup = _incrementalBackup == null ? new ServerObjectBackupInfo[0] : _incrementalBackup;
		LogBackup = _logBackup == null ? new ServerObjectBackupInfo[0] : _logBackup;
		OnProgress = null;
		FullBackupFileName = "";
		IncrementalBackupFileName = new String[0];
		LogBackupFileName = new String[0];
	}
	///<summary>
	///Restore progress data accumulation callback for Marshaling
	///</summary>
	internal static unsafe int RestoreBackupObjectProgressRaw(IntPtr _thisPtr, IntPtr _archiveName, int _archiveIndex, int _totalArchives, IntPtr _description, UInt64 _restored, UInt64 _totalSize) {
		// _thisPtr is the GC handle made in ExtractCDPStream to a two-slot object array. Slot 0
		// holds the managed callback, and slot 1 receives any exception the callback throws, so
		// the exception is not raised through the native caller. Returns 1 only when the callback
		// returns true, otherwise 0.
		if (_thisPtr != IntPtr.Zero) {
			GCHandle callbackHandle = (GCHandle) _thisPtr;
			Object[] handleArr = (Object[]) callbackHandle.Target;
			Dratavo.CDPClientCore.RestoreBackupObjectProgress callback = (handleArr == null)? null : (Dratavo.CDPClientCore.RestoreBackupObjectProgress) handleArr[0];

			// Both strings are read as null-terminated UTF-16 text; a zero pointer gives an empty
			// string.
			String archiveName = (_archiveName == IntPtr.Zero)? "" : (new String((char *) _archiveName.ToPointer()));
			String description = (_description == IntPtr.Zero)? "" : (new String((char *) _description.ToPointer()));

			if (callback != null) {
				try {
					if (callback(archiveName, _archiveIndex, _totalArchives, description, _restored, _totalSize)) return 1;
				} catch(Exception ex) {
					handleArr[1] = ex;
				}
			}
		}
		return 0;
	}
	/// <summary>
	/// Maps a reported archive to its record by comparing its file name, ignoring case, with the
	/// names from InitializeRestoreFileName. The full, differential and log names are checked in
	/// turn, so a later match replaces an earlier one. Returns false when no handler is set or no
	/// name matches.
	/// </summary>
	internal bool RestoreBackupObjectProgress(String _archiveName, int _archiveIndex, int _totalArchives, String _description, UInt64 _restored, UInt64 _totalSize) {
		if (OnProgress == null) {
			return false;
		}
		String sArchiveName = Path.GetFileName(_archiveName);
		ServerObjectBackupInfo bsi = null;
		if (String.Compare(FullBackupFileName, sArchiveName, true) == 0) {
			bsi = FullBackup;
		}
		int i;
		for(i=0; i < IncrementalBackupFileName.Length; i++) {
			if (String.Compare(IncrementalBackupFileName[i], sArchiveName, true) == 0) {
				bsi = IncrementalBackup[i];
				break;
			}
		}

		for(i=0; i < LogBackupFileName.Length; i++) {
			if (String.Compare(LogBackupFileName[i], sArchiveName, true) == 0) {
				bsi = LogBackup[i];
				break;
			}
		}

		return (bsi != null)? OnProgress.Invoke(bsi, _archiveIndex, _totalArchives, _description, _restored, _totalSize) : false;
	}
	public int GetBackupsetFileCount() {
		return 1 + IncrementalBackup.Length + LogBackup.Length;
	}
	public UInt64 GetDratavoBackupsetSize() {
		UInt64 nSize = 0;
		nSize = FullBackup.FileSize;
		for(int i=0; i < IncrementalBackup.Length; i++) {
			nSize += IncrementalBackup[i].FileSize;
		}
		for(int i=0; i < LogBackup.Length; i++) {
			nSize += LogBackup[i].FileSize;
		}
		return nSize;
	}
	/// <summary>
	/// Takes the restore size of the newest archive in the chain: the last log, else the last
	/// differential, else the base archive. A RestoreSize equal to UInt64.MaxValue falls back to
	/// the summed size of all archives.
	/// </summary>
	public UInt64 GetApplicationRestoreDataSize() {

        
		ServerObjectBackupInfo objInfo = null;
		if (LogBackup.Length > 0) {
			objInfo = LogBackup[LogBackup.Length - 1];
		} else if (IncrementalBackup.Length > 0) {
			objInfo = IncrementalBackup[IncrementalBackup.Length - 1];
		} else {
			objInfo = FullBackup;
		}
		return (objInfo.RestoreSize >= UInt64.MaxValue)? GetDratavoBackupsetSize() : objInfo.RestoreSize;
	}
	/// <summary>
	/// Example: AppName "App", InstanceId "Inst" and ObjectId "db1" give "App_Inst_db1_full.bak",
	/// then "App_Inst_db1_diff_1.bak", "App_Inst_db1_log_1.bak" and so on, numbered from 1 in chain
	/// order.
	/// </summary>
	public void InitializeRestoreFileName() {
		String sPrefix = RemoveInvalidPathCharacters(String.Format("{0}_{1}_{2}_", FullBackup.AppName, FullBackup.InstanceId, FullBackup.ObjectId));
		FullBackupFileName = sPrefix + "full.bak";
		IncrementalBackupFileName = new String[IncrementalBackup.Length];
		LogBackupFileName = new String[LogBackup.Length];
		for(int i=0; i < IncrementalBackupFileName.Length; i++) {
			IncrementalBackupFileName[i] = String.Format("{0}diff_{1}.bak", sPrefix, i+1);
		}
		for(int i=0; i < LogBackupFileName.Length; i++) {
			LogBackupFileName[i] = String.Format("{0}log_{1}.bak", sPrefix, i+1);
		}
	}
	/// <summary>
	/// When both paths share a root, the archives and the restored data must fit on that volume
	/// together. Example: with a 10 GB set, a 30 GB restore and 35 GB free, 40 is not below 35, so
	/// the check fails. Both comparisons are strict.
	/// </summary>
	public bool VerifyDiskSpaceRequirement(String _backupDataPath, String _restorePath) {
		UInt64 nBackupsetSize = GetDratavoBackupsetSize();
		UInt64 nRestoreSize = GetApplicationRestoreDataSize();
		UInt64 nBackupFreeSpace = Utility.GetFreeSpaceAvailableForProcessUser(_backupDataPath);
		UInt64 nRestorePathFreeSpace = Utility.GetFreeSpaceAvailableForProcessUser(_restorePath);

		bool bSameVolume = String.Compare(DratavoConnection.GetPathRoot(_backupDataPath), Path.GetPathRoot(_restorePath), true) == 0;
		if (bSameVolume) nBackupsetSize += nRestoreSize;

		return ((nBackupsetSize < nBackupFreeSpace) && (nRestoreSize < nRestorePathFreeSpace));    
	}
	/// <summary>
	/// Errors are swallowed, so a file that cannot be deleted does not stop the remaining
	/// deletions.
	/// </summary>
	private static void DeleteFile(String _path) {
		try {
			if (File.Exists(_path)) File.Delete(_path);
		} catch (System.Exception) {
			// ignore
		}
	}
	public void DeleteBackupArchiveFiles(String _path) {
		String sPath = (_path == null)? "" : (_path + Path.DirectorySeparatorChar);
		if (File.Exists(sPath + FullBackupFileName)) {
			DeleteFile(sPath + FullBackupFileName);
		}
		for (int i = 0; i < IncrementalBackupFileName.Length; ++i) {
			if (File.Exists(sPath + IncrementalBackupFileName[i])) {
				DeleteFile(sPath + IncrementalBackupFileName[i]);
			}
		}
		for (int i = 0; i < LogBackupFileName.Length; ++i) {
			if (File.Exists(sPath + LogBackupFileName[i])) {
				DeleteFile(sPath + LogBackupFileName[i]);
			}
		}
	}
	/// <summary>
	/// Walks backward from the selected archive through ElderSibling links, collecting logs first
	/// and then differentials. It stops at the first record of another type, which becomes the
	/// base. Each run is reversed so it is oldest first. Example: selecting L2 with links
	/// L2→L1→D1→F gives base F, differentials [D1] and logs [L1, L2]. A null or unresolved link
	/// throws DratavoException.
	/// </summary>
	public static BackupObjectRestoreSetInfo GetRestoreBackupset(ServerObjectBackupInfo[] _list, ServerObjectBackupInfo _selectedItem) {
		ServerObjectBackupInfo pivot = _selectedItem;
		ArrayList backupSet = new ArrayList();

		ServerObjectBackupInfo[] logList;
		ServerObjectBackupInfo[] incrementalList;

		// Index arrangement
		Hashtable ht = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
		// Records are keyed by Name without its extension, ignoring case, because ElderSibling is
		// looked up by that key. For a duplicate key, the later record wins.
		for (int i=0; i < _list.Length; i++) {
			ht[Path.GetFileNameWithoutExtension(_list[i].Name)] = _list[i];
		}

		pivot = _selectedItem;
		while (pivot.BackupType == DataBackupType.Log) {
			backupSet.Add(pivot);
			pivot = (pivot.ElderSibling == null)? null : ((ServerObjectBackupInfo) ht[pivot.ElderSibling]);
			if (pivot == null) {
				throw new DratavoException("Missing log/differential/full backup.");
			}
		}
		backupSet.Reverse();
		logList = (ServerObjectBackupInfo[]) backupSet.ToArray(typeof(ServerObjectBackupInfo));
		backupSet.Clear();

		while (pivot.BackupType == DataBackupType.Differential) {
			backupSet.Add(pivot);
			pivot = (pivot.ElderSibling == null)? null : ((ServerObjectBackupInfo) ht[pivot.ElderSibling]);
			if (pivot == null) {
				throw new DratavoException("Missing differential/full backup.");
			}
		}
		backupSet.Reverse();
		incrementalList = (ServerObjectBackupInfo[]) backupSet.ToArray(typeof(ServerObjectBackupInfo));
		backupSet.Clear();

		BackupObjectRestoreSetInfo brs = new BackupObjectRestoreSetInfo(pivot, incrementalList, logList);

		brs.InitializeRestoreFileName();

		return brs;
	}
	/// <summary>
	/// Example on Windows: "App:1/db*" becomes "App1db". The method removes invalid path
	/// characters, the volume, directory and path separators, and the wildcards ? and *.
	/// </summary>
	public static String RemoveInvalidPathCharacters(String _name) {
		char[] invalidNameChars = Path.InvalidPathChars;

		for(int i=0; i < invalidNameChars.Length; i++) {
			_name = _name.Replace("" + invalidNameChars[i], "");
		}
		_name = _name.Replace("" + Path.VolumeSeparatorChar, "");
		_name = _name.Replace("" + Path.DirectorySeparatorChar, "");
		_name = _name.Replace("" + Path.AltDirectorySeparatorChar, "");
		_name = _name.Replace("" + Path.PathSeparator, "");

		_name = _name.Replace("?", "");
		_name = _name.Replace("*", "");

		return _name;
	}
	///<summary>
	///Extracts the embedded CDP stream from a Dratavo Backup set
	///</summary>
	public static DratavoErrorCode ExtractCDPStream(String _archiveFile, String _extractToFolder, Dratavo.CDPClientCore.RestoreBackupObjectProgress _restoreProgress) {

		IntPtr exRec = IntPtr.Zero; // native error record

		if (_archiveFile == null || (_archiveFile = _archiveFile.Trim()).Length == 0 ||
			_extractToFolder == null || (_extractToFolder = _extractToFolder.Trim()).Length == 0) {
			throw new ArgumentException();
		}

		LibraryWrap.RestoreBackupObjectProgress cbProxy = null;

		Object[] o = null;
		GCHandle handle = new GCHandle();
		if (_restoreProgress != null) {
			cbProxy = new LibraryWrap.RestoreBackupObjectProgress(RestoreBackupObjectProgressRaw);
			o = new Object[2];
			handle = GCHandle.Alloc(o);
			o[0] = _restoreProgress;
		}

		int nStatus = LibraryWrap.ExtractCDPStreamW_(_archiveFile, _extractToFolder, cbProxy, (IntPtr) handle, ref exRec);

		// The handle is freed before any error is raised, so it is released on both paths. A
		// native error record takes precedence over an exception captured from the callback.
		if (handle.IsAllocated) handle.Free();

		if (exRec != IntPtr.Zero) {
			throw DratavoException.Read(exRec);
		}
		if (o != null && o[1] != null) throw((Exception) o[1]);
		return (DratavoErrorCode) nStatus;
	}

}
} // namespace
