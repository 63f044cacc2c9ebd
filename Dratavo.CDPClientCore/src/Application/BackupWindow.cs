/*
 * Pairs a day entry with the backup type it allows and a list of time ranges. Serialization writes
 * the day-of-week flag, the day byte, the type as 32 bits and then the BackupTime list.
 * ScheduleInterval reads and writes its BackupHours through these list methods.
 */
namespace Dratavo.CDPClientCore.Application {

using System;

[Serializable]
public sealed class BackupWindow {

	public bool             IsDayOfWeek;
	public byte             Day;
	public DataBackupType   AllowedBackupType;
	public BackupTime[]     BackupHours;

	/// <summary>
	/// Only the list is set here, so IsDayOfWeek, Day and AllowedBackupType keep their default
	/// values of false, zero and zero.
	/// </summary>
	public BackupWindow() {
		BackupHours = new BackupTime[0];
	}

	public BackupWindow(bool _isDayOfWeek, byte _day, DataBackupType _allowedBackupType, BackupTime[] _backupHours) {

		IsDayOfWeek = _isDayOfWeek;
		Day = _day;
		AllowedBackupType = _allowedBackupType;
		BackupHours = (_backupHours != null)? _backupHours : (new BackupTime[0]);
	}

	internal static BackupWindow Read(IDratavoReader _reader) {

		return new BackupWindow(
			_reader.readBool(),
			_reader.readUInt8(),
			(DataBackupType) _reader.readUInt32(),
			BackupTime.ReadList(_reader)
		);
	}

	internal void Write(IDratavoWriter _writer) {
		_writer.writeBool(IsDayOfWeek);
		_writer.writeUInt8(Day);
		_writer.writeUInt32((UInt32) AllowedBackupType);
		BackupTime.WriteList(_writer, BackupHours);
	}

	internal static BackupWindow[] ReadList(IDratavoReader _reader) {
		BackupWindow[] x = new BackupWindow[(int) _reader.readUInt32()];
		for (int i = 0; i < x.Length; ++i) x[i] = Read(_reader);
		return x;
	}

	internal static void WriteList(IDratavoWriter _writer, BackupWindow[] _list) {
		if (_list == null) {
			_writer.writeInt32(0);
		} else {
			_writer.writeInt32(_list.Length);
			for (int i = 0; i < _list.Length; ++i) _list[i].Write(_writer);
		}
	}
}

} // namespace
