/*
 * Describes an application server instance: its name, whether it is the default instance and a
 * three-part version. It serializes as the name, a flag and three 16-bit numbers, and lists as a
 * count followed by the entries. A list can also be read from a native buffer, which is then
 * freed. Instances sort and search by name Id, ignoring case.
 */
namespace Dratavo.CDPClientCore.Application {

using System;

[Serializable]
public sealed class ServerInstance : IComparable {

	public ObjectName         ObName;
	public bool               IsDefault;
	public UInt16             VersionMajor;
	public UInt16             VersionMinor;
	public UInt16             VersionBuild;
	/// <summary>
	/// Write does not emit this flag, so it comes back false after any read.
	/// </summary>
	[NonSerialized] public bool  IsDeleted;
	
	/// <summary>
	/// The version fields and IsDefault are left at zero and false.
	/// </summary>
	public ServerInstance() {
		ObName = new ObjectName();
		IsDeleted = false;
	}

	public ServerInstance(ObjectName _obName, bool _isDefault, UInt16 _versionMajor, UInt16 _versionMinor, UInt16 _versionBuild) {
		ObName = (_obName != null)? _obName : (new ObjectName());
		IsDefault = _isDefault;
		VersionMajor = _versionMajor;
		VersionMinor = _versionMinor;
		VersionBuild = _versionBuild;
		IsDeleted = false;
	}

	internal static ServerInstance Read(IDratavoReader _reader) {

		return new ServerInstance(
			ObjectName.Read(_reader),
			_reader.readBool(),
			_reader.readUInt16(),
			_reader.readUInt16(),
			_reader.readUInt16()
		);
	}

	internal void Write(IDratavoWriter _writer) {
		ObName.Write(_writer);
		_writer.writeBool(IsDefault);
		_writer.writeUInt16(VersionMajor);
		_writer.writeUInt16(VersionMinor);
		_writer.writeUInt16(VersionBuild);
	}

	internal static ServerInstance[] ReadList(IDratavoReader _reader) {
		ServerInstance[] x = new ServerInstance[(int) _reader.readUInt32()];
		for (int i = 0; i < x.Length; ++i) x[i] = Read(_reader);
		return x;
	}

	internal static void WriteList(IDratavoWriter _writer, ServerInstance[] _list) {
		if (_list == null) {
			_writer.writeInt32(0);
		} else {
			_writer.writeInt32(_list.Length);
			for (int i = 0; i < _list.Length; ++i) _list[i].Write(_writer);
		}
	}

	/// <summary>
	/// A zero pointer gives an empty array. Otherwise the buffer is freed in a finally block, even
	/// if reading it throws.
	/// </summary>
	internal static ServerInstance[] ReadList(IntPtr ptr) {
		if (ptr == IntPtr.Zero) return new ServerInstance[0];
		try {
			return ReadList(DratavoStreamUtility.GetReader(ptr));
		} finally {
			LibraryWrap.FreeMemory(ptr);
		}
	}

	/// <summary>
	/// Accepts a String, an ObjectName or another ServerInstance. Null compares lower, and other
	/// types throw InvalidCastException.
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
			ServerInstance n = (ServerInstance) obj;
			return String.Compare(ObName.Id, n.ObName.Id, true);
		}
	}
}

} // namespace
