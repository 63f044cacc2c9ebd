/*
 * Stores one time range as start and end hour and minute bytes. It serializes as four single bytes
 * in that order, and lists as a 32-bit count followed by the entries. BackupWindow carries a list
 * of these ranges.
 */
namespace Dratavo.CDPClientCore.Application {

using System;

[Serializable]
public sealed class BackupTime {

	public byte  FromHour;
	public byte  FromMinute;
	public byte  ToHour;
	public byte  ToMinute;

	public BackupTime() {

	}

	/// <summary>
	/// Values are stored as given, without checking them against hour or minute ranges; the default
	/// constructor leaves all four at zero.
	/// </summary>
	public BackupTime(byte _fromHour, byte _fromMinute, byte _toHour, byte _toMinute) {

		FromHour = _fromHour;
		FromMinute = _fromMinute;
		ToHour = _toHour;
		ToMinute = _toMinute;

	}

	internal static BackupTime Read(IDratavoReader _reader) {

		return new BackupTime(
			_reader.readUInt8(),
			_reader.readUInt8(),
			_reader.readUInt8(),
			_reader.readUInt8()
		);
	}

	internal void Write(IDratavoWriter _writer) {
		_writer.writeUInt8(FromHour);
		_writer.writeUInt8(FromMinute);
		_writer.writeUInt8(ToHour);
		_writer.writeUInt8(ToMinute);
	}

	internal static BackupTime[] ReadList(IDratavoReader _reader) {
		BackupTime[] x = new BackupTime[(int) _reader.readUInt32()];
		for (int i = 0; i < x.Length; ++i) x[i] = Read(_reader);
		return x;
	}

	internal static void WriteList(IDratavoWriter _writer, BackupTime[] _list) {
		if (_list == null) {
			_writer.writeInt32(0);
		} else {
			_writer.writeInt32(_list.Length);
			for (int i = 0; i < _list.Length; ++i) _list[i].Write(_writer);
		}
	}
}

} // namespace
