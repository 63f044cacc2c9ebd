using System;

namespace Dratavo.CDPClientCore
{
	#region Serializable form (without IntPtr) that might be needed for .NET Remoting
	/// <summary>
	/// SQLColumn class to define read write operations for the wrapper layer
	/// to handle reading and writing of SQLColumn definitions from and to
	/// unmanaged memory.
	/// </summary>
	[Serializable()]
	internal sealed class SQLColumn : IComparable
	{
		#region SQL Datatypes
		public enum DataType : ushort
		{
			Unknwon = 0,
			Boolean,
			Char, WChar,
			Int8, UInt8,
			Int16, UInt16,
			Int32, UInt32,
			Int64, UInt64,
			Float, Double,
			Datetime,
			String, WString,
			Blob,
		}
		#endregion

		#region Public members
		public string Name;
		public DataType Datatype;
		public bool Nullable;
		public int Size;
		#endregion

		#region Constructors
		/// <summary>
		/// This is the fallback when no native pointer is given: empty name, Unknwon type,
		/// nullable, size 0.
		/// </summary>
		public SQLColumn()
			: this("", DataType.Unknwon, true, 0)
		{ }

		/// <summary>
		/// SQLColumn constructor
		/// </summary>
		/// <param name="_name">name of the SQL column</param>
		/// <param name="_datatype">datatype of the SQL column</param>
		/// <param name="_nullable">nullable flag of the SQL column</param>
		/// <param name="_size">size of the SQL column</param>
		public SQLColumn(string _name, DataType _datatype, bool _nullable, int _size)
		{
			// Name is never null, so CompareTo and the DataColumn built from it can use it without
			// a check.
			Name = (_name == null) ? "" : _name;
			Datatype = _datatype;
			Nullable = _nullable;
			Size = _size;
		}
		#endregion

		#region Write and read over stream

		/// <summary>
		/// Reads a SQLColumn from the given stream
		/// </summary>
		/// <param name="_reader">IDratavoReader to use for reading</param>
		/// <returns>SQLColumn object being read</returns>
		internal static SQLColumn Read(IDratavoReader _reader)
		{
			// The read order must match Write: name, type as UInt16, nullable flag, then size as
			// Int32. C# evaluates arguments left to right, so the reads happen in this order.
			return new SQLColumn(
				_reader.readString(),
				(DataType)_reader.readUInt16(),
				_reader.readBool(),
				_reader.readInt32()
				);
		}

		/// <summary>
		/// Writes a SQLColumn to the given stream
		/// </summary>
		/// <param name="_writer">IDratavoWriter to use for writing</param>
		internal void Write(IDratavoWriter _writer)
		{
			_writer.writeString(Name);
			_writer.writeUInt16((ushort)Datatype);
			_writer.writeBool(Nullable);
			_writer.writeInt32(Size);
		}
		#endregion

		#region Special read methods for unmanaged memory

		/// <summary>
		/// Read from unmanaged memory location and free the memory after
		/// deserializing it.
		/// </summary>
		/// <param name="ptr">ptr to the start of the SQLColumn</param>
		/// <returns>deserialized SQLColumn</returns>
		internal static SQLColumn Read(System.IntPtr ptr)
		{
			// A zero pointer gives a default column and nothing is freed.
			if (ptr == IntPtr.Zero)
			{
				// shortcut at worst case
				return new SQLColumn();
			}
			else
			{
				try
				{
					// The finally block frees the pointer even when reading throws, so the caller
					// must never use or free it afterwards.
					return Read(DratavoStreamUtility.GetReader(ptr));
				}
				finally
				{
					// free the memory at any rate (when we read from memory we always free it after reading, no option for the external wrapper)
					LibraryWrap.FreeMemory(ptr);
				}
			}
		}

		/// <summary>
		/// read a list of SQLColumns from a stream
		/// </summary>
		/// <param name="_reader">IDratavoReader to use for reading</param>
		/// <returns>read SQLColumns in an array</returns>
		internal static SQLColumn[] ReadList(IDratavoReader _reader)
		{
			// The count is read as UInt32 and cast to int. A count of zero gives an empty array.
			SQLColumn[] arr = new SQLColumn[(int)_reader.readUInt32()];
			for (int i = 0; i < arr.Length; ++i)
				arr[i] = Read(_reader);

			return arr;
		}

		/// <summary>
		/// write a list of SQLColumns to a stream
		/// </summary>
		/// <param name="_writer">IDratavoWriter to use for writing</param>
		/// <param name="_list">list to write</param>
		internal static void WriteList(IDratavoWriter _writer, SQLColumn[] _list)
		{
			// A null list is written as count 0, so reading it back gives an empty array, not
			// null.
			int len = (_list == null) ? 0 : _list.Length;
			_writer.writeInt32(len);
			for (int i = 0; i < len; ++i)
				_list[i].Write(_writer);
		}

		/// <summary>
		/// read a list of SQLColumns from unmanaged memory
		/// </summary>
		/// <param name="ptr">start of the list</param>
		/// <returns>read SQLColumns in an array</returns>
		internal static SQLColumn[] ReadList(System.IntPtr ptr)
		{
			// A zero pointer gives an empty array and nothing is freed.
			if (ptr == IntPtr.Zero)
			{
				// shortcut at worst case
				return new SQLColumn[0];
			}

			try
			{
				return ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				// free the memory at any rate (when we read from memory we always free it after reading, no option for the external wrapper)
				LibraryWrap.FreeMemory(ptr);
			}
		}
		#endregion

		#region IComparable Members

		/// <summary>
		/// Names are compared without regard to case. A plain string is also accepted, so a column
		/// can be matched by name alone. Any other type throws InvalidCastException.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null)
				return 1;
			if (obj is string)
				return String.Compare(Name, (string)obj, true);
			return String.Compare(Name, ((SQLColumn)obj).Name, true);
		}

		#endregion
	}
	#endregion
}
