/*
 * Holds a server-wide backup type, schedule and list of instance settings, written after a leading
 * format version number. Serialize and Deserialize wrap that data with a flag that marks a null
 * value, so a missing configuration round-trips as null. Reading follows the same nested order:
 * version, type, schedule, then each BackupInstance with its objects.
 */
namespace Dratavo.CDPClientCore.Application {

using System;

[Serializable]
public sealed class ServerBackup {

	/// <summary>
	/// Both constructors set this to 1, and nothing shown changes it. It is written first, and Read
	/// rejects any other value.
	/// </summary>
	private UInt32 DataSerializationFormatVersion;

	public  DataBackupType    BackupType;
	public  ScheduleInterval           Schedule;
	public  BackupInstance[]    Instances;

	public ServerBackup() {
		this.DataSerializationFormatVersion = 1;
		this.Schedule = (new ScheduleInterval());
		this.BackupType = DataBackupType.None;
		this.Instances = (new BackupInstance[0]);
	}

	public ServerBackup(DataBackupType _backupType, ScheduleInterval _schedule, BackupInstance[] _instances) {
		this.DataSerializationFormatVersion = 1;
		this.BackupType = _backupType;
		this.Schedule = (_schedule != null)? _schedule : (new ScheduleInterval());
		this.Instances = (_instances != null)? _instances : (new BackupInstance[0]);
	}

	internal static ServerBackup Read(IDratavoReader _reader) {
		UInt32 nVersion = _reader.readUInt32();
		// An unsupported version throws before any further fields are read, which leaves the
		// reader positioned just after the version.
		if (nVersion != 1) throw new Exception();

		return new ServerBackup(
			(DataBackupType) _reader.readUInt32(),
			ScheduleInterval.Read(_reader),
			BackupInstance.ReadList(_reader)
		);
	}

	internal void Write(IDratavoWriter _writer) {
		_writer.writeUInt32(DataSerializationFormatVersion);
		_writer.writeUInt32((UInt32) this.BackupType);
		this.Schedule.Write(_writer);
		BackupInstance.WriteList(_writer, this.Instances);
	}

	internal static ServerBackup[] ReadList(IDratavoReader _reader) {
		ServerBackup[] x = new ServerBackup[(int) _reader.readUInt32()];
		for (int i = 0; i < x.Length; ++i) x[i] = Read(_reader);
		return x;
	}

	internal static void WriteList(IDratavoWriter _writer, ServerBackup[] _list) {
		if (_list == null) {
			_writer.writeInt32(0);
		} else {
			_writer.writeInt32(_list.Length);
			for (int i = 0; i < _list.Length; ++i) _list[i].Write(_writer);
		}
	}

	public static void Serialize(IDratavoWriter _writer, ServerBackup _serverBackup) {
		// The flag is true for a null value, the reverse of a presence flag; Deserialize reads it
		// with the same meaning.
		_writer.writeBool(_serverBackup == null);
		if (_serverBackup != null) _serverBackup.Write(_writer);
	}
	public static ServerBackup Deserialize(IDratavoReader _reader) {
		bool isNull = _reader.readBool();
		if (!isNull) {
			return ServerBackup.Read(_reader);
		}
		return null;
	}
}

} // namespace
