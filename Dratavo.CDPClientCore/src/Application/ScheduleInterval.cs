/*
 * Holds three 32-bit interval values, for full, differential and log backups, plus a list of
 * BackupWindow entries, serialized in that order. The default constructor and a null list argument
 * both give an empty window array, so a newly built instance has no null list.
 */
namespace Dratavo.CDPClientCore.Application {

using System;

[Serializable]
public sealed class ScheduleInterval {

	public UInt32          FullBackupInterval;
	public UInt32          DifferentialBackupInterval;
	public UInt32          LogBackupInterval;
	public BackupWindow[]           BackupHours;

	public ScheduleInterval() {
		FullBackupInterval = 0;
		DifferentialBackupInterval = 0;
		LogBackupInterval = 0;
		BackupHours = new BackupWindow[0];
	}

	public ScheduleInterval(UInt32 _fullBackupInterval, UInt32 _differentialBackupInterval, UInt32 _logBackupInterval, BackupWindow[] _backupHours) {

		FullBackupInterval = _fullBackupInterval;
		DifferentialBackupInterval = _differentialBackupInterval;
		LogBackupInterval = _logBackupInterval;
		BackupHours = (_backupHours != null)? _backupHours : (new BackupWindow[0]);
	}

	/// <summary>
	/// BackupInstance, BackupObject and ServerBackup all read their Schedule through this method,
	/// so its field order is part of all three formats.
	/// </summary>
	internal static ScheduleInterval Read(IDratavoReader _reader) {

		return new ScheduleInterval(
			_reader.readUInt32(),
			_reader.readUInt32(),
			_reader.readUInt32(),
			BackupWindow.ReadList(_reader)
		);
	}

	internal void Write(IDratavoWriter _writer) {
		_writer.writeUInt32(FullBackupInterval);
		_writer.writeUInt32(DifferentialBackupInterval);
		_writer.writeUInt32(LogBackupInterval);
		BackupWindow.WriteList(_writer, BackupHours);
	}

}

} // namespace
