/*
 * Records one backup archive as stored on the server, including its owner identifiers, size,
 * times, type and restore size. Its ElderSibling names the archive it builds on, and
 * BackupObjectRestoreSetInfo follows these links to build a restore chain. SortByBackupSequence
 * orders a list newest first by creation time.
 */
namespace Dratavo.CDPClientCore.Application {

using System;
using System.Collections;

[Serializable]
public sealed class ServerObjectBackupInfo {

	///<summary>
	///Backup item attributes, not BackupDaemon parameter
	///</summary>
	public UInt64      Id;
	public String      Name;
	public String      AppName;
	public String      InstanceId;
	public String      ObjectId;
	public UInt64      FileSize;
	public DateTime    CreationDateTime;
	public DateTime    LastModifiedDateTime;
	public DataBackupType           BackupType;
	public String      ElderSibling;
	public String      LLSN;
	public UInt64      RestoreSize;

	public ServerObjectBackupInfo(UInt64 _id, String _name, String _appName, String _instanceId, String _objectId, UInt64 _fileSize,
		DateTime _creationDateTime, DateTime _lastModifiedDateTime, DataBackupType _backupType, String _elderSibling, String _llsn, UInt64 _restoreSize) {
		Id = _id;
		Name = _name;
		AppName = _appName;
		InstanceId = _instanceId;
		ObjectId = _objectId;
		FileSize = _fileSize;
		CreationDateTime = _creationDateTime;
		LastModifiedDateTime = _lastModifiedDateTime;
		BackupType = _backupType;
		ElderSibling = _elderSibling;
		LLSN = _llsn;
		RestoreSize = _restoreSize;
	}

	/// <summary>
	/// Sorts ascending by CreationDateTime and then reverses the array, so the newest entry comes
	/// first and null entries move to the end. Array.Sort does not keep the relative order of
	/// entries with equal times.
	/// </summary>
	public static void SortByBackupSequence(ServerObjectBackupInfo[] _list) {
		Array.Sort(_list, null, 0, _list.Length, new CompareByCreatedDate());
		Array.Reverse(_list);
	}
	public static readonly ServerObjectBackupInfo[] EmptySet = new ServerObjectBackupInfo[0];
	private sealed class CompareByCreatedDate : IComparer {
		public int Compare(Object l, Object r) {
			ServerObjectBackupInfo l2 = l as ServerObjectBackupInfo, r2 = r as ServerObjectBackupInfo;
			// Any non-null item that is not a ServerObjectBackupInfo throws InvalidCastException.
			if ((l != null && l2 == null) || (r != null && r2 == null)) throw new InvalidCastException();

			if (l2 == null) return -1;
			if (r2 == null) return  1;

			if (l2.CreationDateTime < r2.CreationDateTime) return -1;
			if (l2.CreationDateTime == r2.CreationDateTime) return  0; 

			return 1;
		}
	}
}
} // namespace
