/*
 * Holds a name, description and Id, where the Id is the key that this type and the other settings
 * types sort and search by, ignoring case. It serializes as three strings in that order. A list
 * can be read either from a reader or from a native buffer that is freed afterwards.
 */
namespace Dratavo.CDPClientCore.Application {

using System;

[Serializable]
public sealed class ObjectName : IComparable {

	public String                  Name;
	public String                  Description;
	public String                  Id;
	[NonSerialized] public bool    IsDeleted;

	public ObjectName() {
		Name = "";
		Description = "";
		Id = "";
		IsDeleted = false;
	}

	public ObjectName(String _name, String _description, String _id) {
		Name = _name;
		Description = _description;
		Id = _id;
		IsDeleted = false;
	}

	internal static ObjectName Read(IDratavoReader _reader) {

		String name = _reader.readString();
		String description = _reader.readString();
		String id = _reader.readString();
		return new ObjectName(name, description, id);
	}

	internal void Write(IDratavoWriter _writer) {
		_writer.writeString(Name);
		_writer.writeString(Description);
		_writer.writeString(Id);
	}

	internal static ObjectName[] ReadList(IDratavoReader _reader) {
		ObjectName[] x = new ObjectName[(int) _reader.readUInt32()];
		for (int i = 0; i < x.Length; ++i) x[i] = Read(_reader);
		return x;
	}

	internal static void WriteList(IDratavoWriter _writer, ObjectName[] _list) {
		if (_list == null) {
			_writer.writeInt32(0);
		} else {
			_writer.writeInt32(_list.Length);
			for (int i = 0; i < _list.Length; ++i) _list[i].Write(_writer);
		}
	}

	/// <summary>
	/// The native buffer is freed in a finally block, so it is released even when reading it
	/// throws.
	/// </summary>
	internal static ObjectName[] ReadList(IntPtr ptr) {
		if (ptr == IntPtr.Zero) return new ObjectName[0];
		try {
			return ReadList(DratavoStreamUtility.GetReader(ptr));
		} finally {
			LibraryWrap.FreeMemory(ptr);
		}
	}

	/// <summary>
	/// Null compares lower than this instance, and any type other than String or ObjectName throws
	/// InvalidCastException.
	/// </summary>
	public int CompareTo(Object obj) {
		if (obj == null) {
			return 1;
		}

		if (obj is String) {
			return String.Compare(Id, (String) obj, true);
		} else {
			ObjectName n = (ObjectName) obj;
			return String.Compare(Id, n.Id, true);
		}
	}
}

} // namespace
