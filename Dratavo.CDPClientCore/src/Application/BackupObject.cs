/*
 * Describes the backup settings for one object within an instance: its name, backup type and
 * schedule. It serializes as the name, a 32-bit type value and the schedule, in that order, and
 * lists as a count followed by the elements. BackupInstance reads and writes its Objects through
 * these list methods.
 */
namespace Dratavo.CDPClientCore.Application {

using System;

[Serializable]
public sealed class BackupObject : IComparable {

	public ObjectName                ObName;
	public DataBackupType            BackupType;
	public ScheduleInterval          Schedule;
	[NonSerialized] public bool      IsDeleted;
	
	public BackupObject() {
		ObName = new ObjectName();
		BackupType = DataBackupType.None;
		Schedule = new ScheduleInterval();
		IsDeleted = false;
	}

	/// <summary>
	/// A null name or schedule becomes an empty default, so Write can call through both without
	/// null checks.
	/// </summary>
	public BackupObject(ObjectName _obName, DataBackupType _backupType, ScheduleInterval _schedule) {
		ObName = (_obName != null)? _obName : (new ObjectName());
		BackupType = _backupType;
		Schedule = (_schedule != null)? _schedule : (new ScheduleInterval());
		IsDeleted = false;
	}

	internal static BackupObject Read(IDratavoReader _reader) {

		return new BackupObject(
			ObjectName.Read(_reader),
			(DataBackupType) _reader.readUInt32(),
			ScheduleInterval.Read(_reader)
		);
	}

	internal void Write(IDratavoWriter _writer) {
		ObName.Write(_writer);
		_writer.writeUInt32((UInt32) BackupType);
		Schedule.Write(_writer);
	}

	internal static BackupObject[] ReadList(IDratavoReader _reader) {
		BackupObject[] x = new BackupObject[(int) _reader.readUInt32()];
		for (int i = 0; i < x.Length; ++i) x[i] = Read(_reader);
		return x;
	}

	internal static void WriteList(IDratavoWriter _writer, BackupObject[] _list) {
		if (_list == null) {
			_writer.writeInt32(0);
		} else {
			_writer.writeInt32(_list.Length);
			for (int i = 0; i < _list.Length; ++i) _list[i].Write(_writer);
		}
	}

	/// <summary>
	/// Compares ObName.Id, ignoring case, with a String, with an ObjectName's Id or with another
	/// BackupObject's Id. Null compares lower, and other types throw InvalidCastException.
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
			BackupObject n = (BackupObject) obj;
			return String.Compare(ObName.Id, n.ObName.Id, true);
		}
	}
}

} // namespace
