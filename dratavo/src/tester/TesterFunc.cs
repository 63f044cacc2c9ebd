/*
 * Static helpers that the tester's test cases use to drive a DratavoConnection and to inspect
 * local files. Most methods follow one shape: they raise an OnStart event through the optional
 * OnTaskEvent callback, then make one connection call with each path split by
 * DratavoConnection.GetDirectoryName and GetName, then raise a matching OnEnd event. The OnEnd
 * event carries the same TaskId, TaskOp and sub-task label, often with a summary of the result.
 * Exceptions from the connection are not caught, so a failing call leaves an OnStart with no
 * matching OnEnd. The two traversal methods walk a local or server folder tree and hand each file
 * to an ICDPFileOperation, while the registry helpers read and write the tester's data folder.
 */
using System;
using System.IO;
using System.Collections;
using Microsoft.Win32;
using Dratavo.CDPClientCore;

namespace dratavo.tester {
	/// <summary>
	/// Summary description for TesterFunc.
	/// </summary>
	public class TesterFunc {
		public const string LogSubFolder = "Logs";

		/// <summary>
		/// Private so callers use the static members without creating an instance.
		/// </summary>
		private TesterFunc() {
		}

		#region client-side cdp helper methods

		/// <summary>
		/// Builds a fresh instance of each of the eleven test types on every call, in a fixed
		/// order, so callers can configure the returned objects without affecting later calls.
		/// ToArray is given the element type so the result is a typed TesterProcessBase array
		/// rather than an object array.
		/// </summary>
		public static TesterProcessBase[] GetTestList() {
			ArrayList list = new ArrayList();
			list.Add(new FileArchiveTest());
			list.Add(new FileBLDTest());
			list.Add(new FileDeltaBackupTest());
			list.Add(new FolderArchiveTest());
			list.Add(new FolderBrowseTest());
			list.Add(new FolderRevisionTest());
			list.Add(new PolicyTest());
			list.Add(new FileVolumeTest());
			list.Add(new PolicyVolumeTest());
			list.Add(new OwnerPolicyMappingVolumeTest());
			list.Add(new MaximumConnectionTest());
			return (TesterProcessBase[]) list.ToArray( typeof(TesterProcessBase) );
		}

		/// <summary>
		/// Forwards to the full overload with an empty archive path, offset 0 and size
		/// UInt64.MaxValue.
		/// </summary>
		public static void ArchiveFile(string _path, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			ArchiveFile(_path, "", 0, UInt64.MaxValue, _connection, _event, _context);
		}
		
		/// <summary>
		/// Same as the full overload with an empty archive path, for archiving the byte range given
		/// by _offset and _size.
		/// </summary>
		public static void ArchiveFile(string _path, UInt64 _offset, UInt64 _size, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			ArchiveFile(_path, "", _offset, _size, _connection, _event, _context);
		}
		
		/// <summary>
		/// Both events describe the operation as the path alone when no archive path is given,
		/// otherwise as path&gt;archivePath; for example, C:\a.txt with \x\b.txt gives
		/// "C:\a.txt&gt;\x\b.txt".
		/// </summary>
		public static void ArchiveFile(string _path, string _archivePath, UInt64 _offset, UInt64 _size, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.File, TaskOp.Create, "", EventPhase.OnStart, MessageClass.Info, (_archivePath == null || _archivePath.Length == 0) ? _path : _path + ">" + _archivePath);
			}

			// The source and archive paths are each split into a folder part and a name part
			// before the call.
			_connection.ArchiveFile(DratavoConnection.GetDirectoryName(_path), DratavoConnection.GetName(_path), DratavoConnection.GetDirectoryName(_archivePath), DratavoConnection.GetName(_archivePath), _offset, _size);

			if (_event != null) {
				_event(_context, TaskId.File, TaskOp.Create, "", EventPhase.OnEnd, MessageClass.Info, (_archivePath == null || _archivePath.Length == 0) ? _path : _path + ">" + _archivePath);
			}
		}

		/// <summary>
		/// Restores a server file to a local destination; only the source path appears in the event
		/// text.
		/// </summary>
		public static void RestoreFile(string _srcPath, string _destPath, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.File, TaskOp.Get, "", EventPhase.OnStart, MessageClass.Info, _srcPath);
			}

			_connection.RestoreFile(DratavoConnection.GetDirectoryName(_srcPath), DratavoConnection.GetName(_srcPath), 0, 0, DratavoConnection.GetDirectoryName(_destPath), DratavoConnection.GetName(_destPath), null);

			if (_event != null) {
				_event(_context, TaskId.File, TaskOp.Get, "", EventPhase.OnEnd, MessageClass.Info, _srcPath);
			}
		}

		public static void DeleteFile(string _path, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.File, TaskOp.Delete, "", EventPhase.OnStart, MessageClass.Info, _path);
			}

			_connection.DeleteFile(DratavoConnection.GetDirectoryName(_path), DratavoConnection.GetName(_path), 0);

			if (_event != null) {
				_event(_context, TaskId.File, TaskOp.Delete, "", EventPhase.OnEnd, MessageClass.Info, _path);
			}
		}
		
		/// <summary>
		/// The "RevisionTrim" sub-task label tells this File Update event apart from other file
		/// updates in the log.
		/// </summary>
		public static void TrimFileRevisions(string _path, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.File, TaskOp.Update, "RevisionTrim", EventPhase.OnStart, MessageClass.Info, _path);
			}

			_connection.TrimFileRevisions(DratavoConnection.GetDirectoryName(_path), DratavoConnection.GetName(_path), 0);

			if (_event != null) {
				_event(_context, TaskId.File, TaskOp.Update, "RevisionTrim", EventPhase.OnEnd, MessageClass.Info, _path);
			}
		}
		
		/// <summary>
		/// Returns the revision array exactly as the connection gives it; the events only carry the
		/// path.
		/// </summary>
		public static FileRevisionInfo[] GetFileRevisionHistory(string _path, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.File, TaskOp.Get, "RevisionHistory", EventPhase.OnStart, MessageClass.Info, _path);
			}

			FileRevisionInfo[] infos = _connection.GetFileRevisionHistory(DratavoConnection.GetDirectoryName(_path), DratavoConnection.GetName(_path), 0);

			if (_event != null) {
				_event(_context, TaskId.File, TaskOp.Get, "RevisionHistory", EventPhase.OnEnd, MessageClass.Info, _path);
			}

			return infos;
		}

		/// <summary>
		/// Compares two local files byte by byte. It returns an empty string when they match,
		/// otherwise a short reason. A non-empty result raises the OnEnd event as an Error instead
		/// of Info.
		/// </summary>
		public static string CompareFiles(string _srcFile, string _destFile, OnTaskEvent _event, object _context) {
			// Stays empty unless a check fails, and serves both as the return value and as the
			// OnEnd message.
			string msg = "";
			
			if (_event != null) {
				_event(_context, TaskId.File, TaskOp.None, "FileCompare", EventPhase.OnStart, MessageClass.Info, _srcFile);
			}

			// Checks run in order, so a missing source is reported even when the destination is
			// missing too.
			if (!File.Exists(_srcFile)) {
				msg = _srcFile + " is missing.";
			}
			else if (!File.Exists(_destFile)) {
				msg = _destFile + " is missing.";
			}
			else {
				FileInfo srcInfo = new FileInfo(_srcFile);
				FileInfo destInfo = new FileInfo(_destFile);
				// Lengths are compared first, so files of different sizes are never opened or
				// read.
				if (srcInfo.Length == destInfo.Length) {
					using (Stream srcStream = new FileStream(_srcFile, FileMode.Open, FileAccess.Read, FileShare.Read)) {
						using (Stream destStream = new FileStream(_destFile, FileMode.Open, FileAccess.Read, FileShare.Read)) {
							// Two 64 KB buffers are filled in lockstep, one block from each stream
							// per pass.
							byte[] buf = new byte[64*1024];
							byte[] buf1 = new byte[64*1024];
							int nread;
							// The loop ends after the first short read: a 150 KB pair reads 65536,
							// 65536 and then 22528 bytes, while an exact multiple such as 128 KB
							// ends on a final read of 0 bytes.
							do {
								nread = srcStream.Read(buf, 0, buf.Length);
								int nread1 = destStream.Read(buf1, 0, buf1.Length);
								// Equal lengths were already confirmed, so unequal read counts
								// mean one stream returned fewer bytes than the other in this
								// pass.
								if (nread != nread1) {
									msg = "File read failed.";
									break;
								}
					        
								// Compares only the bytes read in this pass; the break on a
								// difference leaves this for loop.
								for (int i = 0; i < nread; i++) {
									if (buf[i] != buf1[i])
									{
										msg = "File content differs.";
										break;
									}
								}
							} while(nread == buf.Length);

							destStream.Close();
						}
						
						srcStream.Close();
					}
				}
				else {
					msg = "File size differs";
				}
			}

			// OnEnd is classed as Error with msg as its text when a check failed; a match sends
			// Info with an empty message.
			if (_event != null) {
				_event(_context, TaskId.File, TaskOp.None, "FileCompare", EventPhase.OnEnd, (msg.Length > 0) ? MessageClass.Error : MessageClass.Info, msg);
			}

			return msg;
		}
		
		public static void DeleteFolder(string _path, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.Folder, TaskOp.Delete, "", EventPhase.OnStart, MessageClass.Info, _path);
			}

			_connection.DeleteFolder(DratavoConnection.GetDirectoryName(_path), DratavoConnection.GetName(_path), false, null);

			if (_event != null) {
				_event(_context, TaskId.Folder, TaskOp.Delete, "", EventPhase.OnEnd, MessageClass.Info, _path);
			}
		}

		/// <summary>
		/// Depth-first walk of a local folder: the current folder's files go to _fileOp first, then
		/// each subfolder is visited, so a folder's OnEnd follows those of all its descendants.
		/// With a null _fileOp it only raises the folder events.
		/// </summary>
		public static void TraverseFSFolder(string _path, bool _recurse, DratavoConnection _connection, ICDPFileOperation _fileOp, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.Folder, TaskOp.None, "", EventPhase.OnStart, MessageClass.Info, _path);
			}

			string[] items = Directory.GetFiles(_path);
			
			if (_fileOp != null) {
				for (int i = 0; i < items.Length; i++) {
					// The operation receives the folder path and the bare file name separately,
					// not the joined full path.
					_fileOp.Execute(_connection, _path, Path.GetFileName(items[i]), _event, _context);
				}
			}

			if (_recurse) {
				items = Directory.GetDirectories(_path);

				for (int i = 0; i < items.Length; i++) {
					// The child path is rebuilt from _path, the separator and the subfolder's
					// name; for example, C:\data with the entry C:\data\sub gives C:\data\sub.
					TraverseFSFolder(_path + System.IO.Path.DirectorySeparatorChar + Path.GetFileName(items[i]), true, _connection, _fileOp, _event, _context);
				}
			}

			if (_event != null) {
				_event(_context, TaskId.Folder, TaskOp.None, "", EventPhase.OnEnd, MessageClass.Info, _path);
			}
		}

		/// <summary>
		/// Server-side counterpart of TraverseFSFolder: a single GetFolder call per folder supplies
		/// both the file names and the subfolder names, and child paths are joined with the local
		/// directory separator.
		/// </summary>
		public static void TraverseCDPFolder(string _path, bool _recurse, DratavoConnection _connection, ICDPFileOperation _fileOp, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.Folder, TaskOp.Get, "", EventPhase.OnStart, MessageClass.Info, _path);
			}

			BackupFolderInfo info = _connection.GetFolder(DratavoConnection.GetDirectoryName(_path), DratavoConnection.GetName(_path));

			if (_fileOp != null) {
				for (int i = 0; i < info.Files.Length; i++) {
					_fileOp.Execute(_connection, _path, info.Files[i].Name, _event, _context);
				}
			}

			// Swaps the file array for an empty one before recursing, so this info no longer holds
			// the file list while the subtree is walked; only Folders is read below.
			info.Files = new BackupFileInfo[0];
			
			if (_recurse) {
				for (int i = 0; i < info.Folders.Length; i++) {
					TraverseCDPFolder(_path + System.IO.Path.DirectorySeparatorChar + info.Folders[i].Name, true, _connection, _fileOp, _event, _context);
				}
			}

			if (_event != null) {
				_event(_context, TaskId.Folder, TaskOp.Get, "", EventPhase.OnEnd, MessageClass.Info, _path);
			}
		}
		
		public static string[] GetOffsiteFolders(DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.OffsiteFolder, TaskOp.Get, "", EventPhase.OnStart, MessageClass.Info, "");
			}

			string[] offsiteFolders = _connection.GetOffsiteFolders();

			if (_event != null) {
				// The OnEnd text carries the number of folders returned, e.g.
				// "OffsiteFolderCount:3".
				_event(_context, TaskId.OffsiteFolder, TaskOp.Get, "", EventPhase.OnEnd, MessageClass.Info, "OffsiteFolderCount:" + offsiteFolders.Length);
			}

			return offsiteFolders;
		}

		public static Policy GetPolicy(string _policyName, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.Policy, TaskOp.Get, "", EventPhase.OnStart, MessageClass.Info, _policyName);
			}

			Policy policy = _connection.GetPolicy(_policyName);

			if (_event != null) {
				_event(_context, TaskId.Policy, TaskOp.Get, "", EventPhase.OnEnd, MessageClass.Info, _policyName);
			}

			return policy;
		}

		public static void DeletePolicy(string _policyName, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.Policy, TaskOp.Delete, "", EventPhase.OnStart, MessageClass.Info, _policyName);
			}

			_connection.DeletePolicy(_policyName);

			if (_event != null) {
				_event(_context, TaskId.Policy, TaskOp.Delete, "", EventPhase.OnEnd, MessageClass.Info, _policyName);
			}
		}

		/// <summary>
		/// When a handler is attached, _policy must be non-null because its Name is read for the
		/// event text.
		/// </summary>
		public static void AddPolicy(Policy _policy, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.Policy, TaskOp.Create, "", EventPhase.OnStart, MessageClass.Info, _policy.Name);
			}

			_connection.AddPolicy(_policy);

			if (_event != null) {
				_event(_context, TaskId.Policy, TaskOp.Create, "", EventPhase.OnEnd, MessageClass.Info, _policy.Name);
			}
		}

		public static Policy[] GetPolicies(DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.Policy, TaskOp.Get, "", EventPhase.OnStart, MessageClass.Info, "");
			}

			Policy[] items = _connection.GetPolicies();

			if (_event != null) {
				_event(_context, TaskId.Policy, TaskOp.Get, "", EventPhase.OnEnd, MessageClass.Info, "PolicyCount:" + items.Length);
			}

			return items;
		}
		
		public static Policy GetClientPolicy(DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.Policy, TaskOp.Get, "ClientPolicy", EventPhase.OnStart, MessageClass.Info, "");
			}

			Policy clientPolicy = _connection.GetClientPolicy();

			if (_event != null) {
				// The name of the returned policy goes into the OnEnd text.
				_event(_context, TaskId.Policy, TaskOp.Get, "ClientPolicy", EventPhase.OnEnd, MessageClass.Info, "PolicyName:" + clientPolicy.Name);
			}

			return clientPolicy;
		}

		/// <summary>
		/// Queries usage for the local client name and keeps only the first entry; an empty result
		/// yields a new default StorageFreeSpace instead of an index error.
		/// </summary>
		public static StorageFreeSpace GetUserDiskspace(DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.StorageSpaceQuery, TaskOp.Get, "UserDiskspace", EventPhase.OnStart, MessageClass.Info, "");
			}

			StorageFreeSpace[] items = _connection.GetUserDiskspace(_connection.GetLocalClientName());
			StorageFreeSpace item = items.Length > 0 ? items[0] : new StorageFreeSpace();

			if (_event != null) {
				_event(_context, TaskId.StorageSpaceQuery, TaskOp.Get, "UserDiskspace", EventPhase.OnEnd, MessageClass.Info, "SpaceUsed:" + item.Used);
			}

			return item;
		}

		public static StorageFreeSpace GetBackupServerDiskspace(DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.StorageSpaceQuery, TaskOp.Get, "BackupServerDiskspace", EventPhase.OnStart, MessageClass.Info, "");
			}

			StorageFreeSpace item = _connection.GetBackupServerDiskspace();

			if (_event != null) {
				_event(_context, TaskId.StorageSpaceQuery, TaskOp.Get, "BackupServerDiskspace", EventPhase.OnEnd, MessageClass.Info, "SpaceUsed:" + item.Used);
			}

			return item;
		}

		/// <summary>
		/// Fetches both counts through ref parameters but returns only the file count; the folder
		/// count appears only in the OnEnd text, e.g. "FileCount:120, FolderCount:8".
		/// </summary>
		public static UInt64 GetFolderCount(DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.StatusQuery, TaskOp.Get, "FileCount", EventPhase.OnStart, MessageClass.Info, "");
			}

			UInt64 folderCount = 0;
			UInt64 fileCount = 0;
			_connection.GetFolderCount(ref folderCount, ref fileCount);

			if (_event != null) {
				_event(_context, TaskId.StatusQuery, TaskOp.Get, "FileCount", EventPhase.OnEnd, MessageClass.Info, "FileCount:" + fileCount + ", FolderCount:" + folderCount);
			}

			return fileCount;
		}
		
		public static ServerInfo GetServerInfo(DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.ServerInfo, TaskOp.Get, "", EventPhase.OnStart, MessageClass.Info, "");
			}

			ServerInfo serverInfo = _connection.GetServerInfo();

			if (_event != null) {
				_event(_context, TaskId.ServerInfo, TaskOp.Get, "", EventPhase.OnEnd, MessageClass.Info, "Description:" + serverInfo.Description);
			}

			return serverInfo;
		}
		
		/// <summary>
		/// As in DeleteClient and UpdateClientPolicy, OnStart carries empty text and the owner id
		/// appears only in the OnEnd message.
		/// </summary>
		public static void AddClient(string _ownerId, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.Owner, TaskOp.Create, "", EventPhase.OnStart, MessageClass.Info, "");
			}

			_connection.AddClient(_ownerId);

			if (_event != null) {
				_event(_context, TaskId.Owner, TaskOp.Create, "", EventPhase.OnEnd, MessageClass.Info, "OwnerId:" + _ownerId);
			}
		}
		
		public static void DeleteClient(string _ownerId, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.Owner, TaskOp.Delete, "", EventPhase.OnStart, MessageClass.Info, "");
			}

			_connection.DeleteClient(_ownerId);

			if (_event != null) {
				_event(_context, TaskId.Owner, TaskOp.Delete, "", EventPhase.OnEnd, MessageClass.Info, "OwnerId:" + _ownerId);
			}
		}

		/// <summary>
		/// Returns the array as received, and OnEnd reports its length as "Returned N clients.".
		/// </summary>
		public static DratavoClient[] GetClients(DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.Owner, TaskOp.Get, "", EventPhase.OnStart, MessageClass.Info, "");
			}

			DratavoClient[] items = _connection.GetClients();

			if (_event != null) {
				_event(_context, TaskId.Owner, TaskOp.Get, "", EventPhase.OnEnd, MessageClass.Info, string.Format("Returned {0} clients.", items.Length));
			}

			return items;
		}

		/// <summary>
		/// _policyName is sent to the connection but does not appear in either event.
		/// </summary>
		public static void UpdateClientPolicy(string _ownerId, string _policyName, DratavoConnection _connection, OnTaskEvent _event, object _context) {
			if (_event != null) {
				_event(_context, TaskId.Owner, TaskOp.Update, "", EventPhase.OnStart, MessageClass.Info, "");
			}

			_connection.UpdateClientPolicy(_ownerId, _policyName);

			if (_event != null) {
				_event(_context, TaskId.Owner, TaskOp.Update, "", EventPhase.OnEnd, MessageClass.Info, "OwnerId:" + _ownerId);
			}
		}

		#endregion

		#region support methods

		/// <summary>
		/// Reads from HKEY_LOCAL_MACHINE. CreateSubKey opens the key or creates it when absent,
		/// which needs write access to that hive, and a missing value comes back as an empty
		/// string.
		/// </summary>
		public static string GetDataFolder() {
			RegistryKey regKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Dratavo Logic\\Tester");
			return regKey.GetValue("TesterDataFolder", string.Empty).ToString();
		}

		/// <summary>
		/// Writes under the same key path that GetDataFolder reads, so the two key strings must
		/// stay identical.
		/// </summary>
		public static void SetDataFolder( string testerDataFolder ) {
			RegistryKey regKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Dratavo Logic\\Tester");
			regKey.SetValue("TesterDataFolder", testerDataFolder);
			return;
		}

		#endregion
	}
}
