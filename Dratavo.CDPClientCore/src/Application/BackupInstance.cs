/*
 * Describes one instance's backup settings: its name, whether all objects are included, the backup
 * type, credentials, schedule and per-object entries. Serialization nests the Read and Write
 * methods of ObjectName, AuthenticationInfo, ScheduleInterval and BackupObject. Lists are written
 * as a 32-bit count followed by each element. Instances are ordered and searched by their name Id,
 * compared without regard to case.
 */
namespace Dratavo.CDPClientCore.Application {

using System;

[Serializable]
public sealed class BackupInstance : IComparable {

	public ObjectName                ObName;
	public bool                      IsAllObjects;
	public DataBackupType            BackupType;
	public AuthenticationInfo        Authentication;
	public ScheduleInterval          Schedule;
	public BackupObject[]            Objects;
	/// <summary>
	/// Write does not emit this flag, so it never survives a round trip and is false after Read.
	/// </summary>
	[NonSerialized] public bool      IsDeleted;
	
	public BackupInstance() {
		ObName = new ObjectName();
		IsAllObjects = false;
		BackupType = DataBackupType.None;
		Authentication = new AuthenticationInfo();
		Schedule = new ScheduleInterval();
		Objects = new BackupObject[0];
		IsDeleted = false;
	}

	/// <summary>
	/// Null arguments are replaced by empty defaults, so the reference fields are non-null after
	/// construction and Write can call through them.
	/// </summary>
	public BackupInstance(ObjectName _obName, bool _isAllObjects, DataBackupType _backupType,
		AuthenticationInfo _authentication, ScheduleInterval _schedule, BackupObject[] _objects) {

		ObName = (_obName != null)? _obName : (new ObjectName());
		IsAllObjects = _isAllObjects;
		BackupType = _backupType;
		Authentication = (_authentication != null)? _authentication : (new AuthenticationInfo());
		Schedule = (_schedule != null)? _schedule : (new ScheduleInterval());
		Objects = (_objects != null)? _objects : (new BackupObject[0]);
		IsDeleted = false;
	}

	internal static BackupInstance Read(IDratavoReader _reader) {

		return new BackupInstance(
			ObjectName.Read(_reader),
			_reader.readBool(),
			(DataBackupType) _reader.readUInt32(),
			AuthenticationInfo.Read(_reader),
			ScheduleInterval.Read(_reader),
			BackupObject.ReadList(_reader)
		);
	}

	internal void Write(IDratavoWriter _writer) {
		ObName.Write(_writer);
		_writer.writeBool(IsAllObjects);
		_writer.writeUInt32((UInt32) BackupType);
		Authentication.Write(_writer);
		Schedule.Write(_writer);
		BackupObject.WriteList(_writer, Objects);
	}

	internal static BackupInstance[] ReadList(IDratavoReader _reader) {
		BackupInstance[] x = new BackupInstance[(int) _reader.readUInt32()];
		for (int i = 0; i < x.Length; ++i) x[i] = Read(_reader);
		return x;
	}

	/// <summary>
	/// A null list is written as a count of zero, which ReadList turns into an empty array rather
	/// than null.
	/// </summary>
	internal static void WriteList(IDratavoWriter _writer, BackupInstance[] _list) {
		if (_list == null) {
			_writer.writeInt32(0);
		} else {
			_writer.writeInt32(_list.Length);
			for (int i = 0; i < _list.Length; ++i) _list[i].Write(_writer);
		}
	}

	/// <summary>
	/// Accepts a String, an ObjectName or another BackupInstance and compares it with ObName.Id,
	/// ignoring case. Null compares lower than this instance, and any other type throws
	/// InvalidCastException.
	/// </summary>
	public int CompareTo(Object obj) {
		if (obj == null) {
			return 1;
		}

		if (obj is String) {
			return String.Compare(ObName.Id, (String) obj, true);
		} else if (obj is ObjectName) {
			return String.Compare(ObName.Id, ((ObjectName) obj).Id, true);
		} else {
			BackupInstance n = (BackupInstance) obj;
			return String.Compare(ObName.Id, n.ObName.Id, true);
		}
	}
}

} // namespace
