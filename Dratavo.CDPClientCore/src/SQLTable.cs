using System;
using System.Data;

namespace Dratavo.CDPClientCore
{
	#region Serializable form (without IntPtr) that might be needed for .NET Remoting
	/// <summary>
	/// SQLTable class to define read write operations for the wrapper layer
	/// to handle reading and writing of SQLTables and their SQLColumns definitions 
	/// from and to unmanaged memory or streams.
	/// Convertion methods to convert SQLTable definitions to ADO.NET tables.
	/// </summary>
	[Serializable()]
	internal sealed class SQLTable : IComparable
	{
		#region Public members
		public string Name;
		public SQLColumn[] Columns;
		public DataTable Table;
		#endregion

		#region Constructors
		public SQLTable()
			: this("", null, null)
		{
		}

		/// <summary>
		/// SQLTable constructor
		/// </summary>
		/// <param name="_name">name of the table</param>
		/// <param name="_columns">array of SQLColumns that belong to the table</param>
		public SQLTable(string _name, SQLColumn[] _columns)
			: this(_name, _columns, null)
		{ }

		/// <summary>
		/// SQLTable constructor
		/// </summary>
		/// <param name="_name">name of the table</param>
		/// <param name="_columns">array of SQLColumns that belong to the table</param>
		/// <param name="_table">associated datatable values are read into</param>
		public SQLTable(string _name, SQLColumn[] _columns, DataTable _table)
		{
			Name = (_name == null) ? "" : _name;
			Columns = (_columns == null) ? new SQLColumn[0] : _columns;

			// The DataTable is built here from Columns. A DataTable passed in loses the columns it
			// had before.
			Table = ToDataTable(Name, Columns, _table);
		}
		#endregion

		#region Write and read over stream

		/// <summary>
		/// Reads a SQLTable from the given stream
		/// </summary>
		/// <param name="_reader">IDratavoReader to use for reading</param>
		/// <param name="_table">associated datatable values are read into</param>
		/// <returns>SQLTable object being read</returns>
		internal static SQLTable Read(IDratavoReader _reader, DataTable _table)
		{
			// The name comes first and then the column list, the same order Write uses.
			return new SQLTable(
				_reader.readString(),      // name
				SQLColumn.ReadList(_reader),   // columns
				_table
				);
		}

		/// <summary>
		/// Reads a SQLTable from the given stream
		/// </summary>
		/// <param name="_reader">IDratavoReader to use for reading</param>
		/// <returns>SQLTable object being read</returns>
		internal static SQLTable Read(IDratavoReader _reader)
		{
			// With no DataTable given, a new one named after the table is created.
			return Read(_reader, null);
		}


		/// <summary>
		/// Writes a SQLTable to the given stream
		/// </summary>
		/// <param name="_writer">IDratavoWriter to use for writing</param>
		internal void Write(IDratavoWriter _writer)
		{
			_writer.writeString(Name);
			SQLColumn.WriteList(_writer, Columns);
		}
		#endregion

		#region Special read methods for unmanaged memory
		/// <summary>
		/// Read from unmanaged memory location and free the memory after
		/// deserializing it.
		/// </summary>
		/// <param name="ptr">ptr to the start of the SQLTable</param>
		/// <param name="_table">associated datatable values are read into</param>
		/// <returns>deserialized SQLTable</returns>
		internal static SQLTable Read(System.IntPtr ptr, DataTable _table)
		{
			if (ptr == IntPtr.Zero)
			{
				// shortcut at worst case
				return new SQLTable();
			}
			else
			{
				try
				{
					// The given DataTable receives this table's columns before the pointer is
					// freed.
					return Read(DratavoStreamUtility.GetReader(ptr), _table);
				}
				finally
				{
					// free the memory at any rate (when we read from memory we always free it after reading, no option for the external wrapper)
					LibraryWrap.FreeMemory(ptr);
				}
			}
		}

		/// <summary>
		/// Read from unmanaged memory location.
		/// </summary>
		/// <param name="ptr">ptr to the start of the SQLTable</param>
		/// <returns>deserialized SQLTable</returns>
		internal static SQLTable Read(System.IntPtr ptr)
		{
			return Read(ptr, null);
		}


		/// <summary>
		/// read a list of SQLTables from a stream
		/// </summary>
		/// <param name="_reader">IDratavoReader to use for reading</param>
		/// <returns>read SQLTables in an array</returns>
		internal static SQLTable[] ReadList(IDratavoReader _reader)
		{
			// Each table read through here gets its own new DataTable.
			SQLTable[] arr = new SQLTable[(int)_reader.readUInt32()];
			for (int i = 0; i < arr.Length; ++i)
				arr[i] = Read(_reader);

			return arr;
		}

		/// <summary>
		/// write a list of SQLTables to a stream
		/// </summary>
		/// <param name="_writer">IDratavoWriter to use for writing</param>
		/// <param name="_list">list to write</param>
		internal static void WriteList(IDratavoWriter _writer, SQLTable[] _list)
		{
			int len = (_list == null) ? 0 : _list.Length;
			_writer.writeInt32(len);
			for (int i = 0; i < len; ++i)
				_list[i].Write(_writer);
		}

		/// <summary>
		/// read a list of SQLTables from unmanaged memory
		/// </summary>
		/// <param name="ptr">start of the list</param>
		/// <returns>read SQLTables in an array</returns>
		internal static SQLTable[] ReadList(System.IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
			{
				// shortcut at worst case
				return new SQLTable[0];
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

		#region Read SQLTable data stream
		/// <summary>
		/// Reads one row from native memory, appends it to Table and always frees the pointer. A
		/// zero pointer adds no row. Fields must appear in the order of Columns.
		/// </summary>
		internal void ReadRecord(System.IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
			{
				// shortcut at worst case
				return;
			}

			try
			{
				IDratavoReader reader = DratavoStreamUtility.GetReader(ptr);

				// Entries left unset stay null, which is what a null column keeps.
				object[] row = new object[Columns.Length];

				for (int i = 0; i < Columns.Length; ++i)
				{
					// Only nullable columns carry a leading bool flag; non-nullable ones start
					// with the value. If Nullable disagrees with the writer, every later field is
					// read at the wrong offset.
					bool _isNull = (Columns[i].Nullable) ? reader.readBool() : false;
					if (_isNull)
						continue;

					switch (Columns[i].Datatype)
					{
						case SQLColumn.DataType.Boolean:
							row[i] = reader.readBool();
							break;
						case SQLColumn.DataType.Char:
							// Char is one byte widened to char, while WChar is a 16-bit unit. Both
							// land in a char column.
							row[i] = (char)reader.readUInt8();
							break;
						case SQLColumn.DataType.WChar:
							row[i] = (char)reader.readUInt16();
							break;
						case SQLColumn.DataType.Int8:
							row[i] = reader.readInt8();
							break;
						case SQLColumn.DataType.UInt8:
							row[i] = reader.readUInt8();
							break;
						case SQLColumn.DataType.Int16:
							row[i] = reader.readInt16();
							break;
						case SQLColumn.DataType.UInt16:
							row[i] = reader.readUInt16();
							break;
						case SQLColumn.DataType.Int32:
							row[i] = reader.readInt32();
							break;
						case SQLColumn.DataType.UInt32:
							row[i] = reader.readUInt32();
							break;
						case SQLColumn.DataType.Int64:
							row[i] = reader.readInt64();
							break;
						case SQLColumn.DataType.UInt64:
							row[i] = reader.readUInt64();
							break;
						case SQLColumn.DataType.Float:
							row[i] = reader.readFloat();
							break;
						case SQLColumn.DataType.Double:
							row[i] = reader.readDouble();
							break;
						case SQLColumn.DataType.Datetime:
							row[i] = reader.readTimestamp();
							break;
						case SQLColumn.DataType.String:
							row[i] = reader.readString();
							break;
						case SQLColumn.DataType.WString:
							row[i] = reader.readWString();
							break;
						case SQLColumn.DataType.Blob:
							row[i] = reader.readBytes();
							break;
						// An Unknwon or unlisted type throws before any row is added; the memory
						// is still freed.
						default:
							throw new ArgumentException("Datatype");
					};
				}
				// add row to datable
				Table.Rows.Add(row);
			}
			finally
			{
				// free the memory at any rate (when we read from memory we always free it after reading, no option for the external wrapper)
				LibraryWrap.FreeMemory(ptr);
			}
		}
		#endregion

		#region DataTable conversion helpers

		/// <summary>
		/// Construct a data table out of SQLColumns
		/// </summary>
		/// <param name="_name">name of the table</param>
		/// <param name="_columns">columns the table should have</param>
		/// <param name="_table">reference to DataTable, if desired code creates a new one on demand</param>
		/// <returns>the DataTable object</returns>
		public static DataTable ToDataTable(string _name, SQLColumn[] _columns, DataTable _table)
		{
			if (_table == null)
				_table = new DataTable(_name);
			else if (_table.Columns.Count > 0)
				_table.Columns.Clear();

			// DataTable columns are added in the order of Columns, so the object[] built in
			// ReadRecord lines up by index.
			for (int i = 0; i < _columns.Length; ++i)
			{
				// Each type here must give the same CLR type ReadRecord stores, or Rows.Add may
				// fail or convert the value. AllowDBNull is then set on the column just added.
				switch (_columns[i].Datatype)
				{
					case SQLColumn.DataType.Boolean:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(bool)));
						break;
					case SQLColumn.DataType.Char:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(char)));
						break;
					case SQLColumn.DataType.WChar:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(char)));
						break;
					case SQLColumn.DataType.Int8:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(sbyte)));
						break;
					case SQLColumn.DataType.UInt8:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(byte)));
						break;
					case SQLColumn.DataType.Int16:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(short)));
						break;
					case SQLColumn.DataType.UInt16:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(ushort)));
						break;
					case SQLColumn.DataType.Int32:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(int)));
						break;
					case SQLColumn.DataType.UInt32:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(uint)));
						break;
					case SQLColumn.DataType.Int64:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(long)));
						break;
					case SQLColumn.DataType.UInt64:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(ulong)));
						break;
					case SQLColumn.DataType.Float:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(float)));
						break;
					case SQLColumn.DataType.Double:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(double)));
						break;
					case SQLColumn.DataType.Datetime:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(DateTime)));
						break;
					case SQLColumn.DataType.String:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(string)));
						break;
					case SQLColumn.DataType.WString:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(string)));
						break;
					case SQLColumn.DataType.Blob:
						_table.Columns.Add(new DataColumn(_columns[i].Name, typeof(byte[])));
						break;
					// Unknwon has no mapping, so a default SQLColumn cannot be part of a table.
					default:
						throw new ArgumentException("Datatype");
				};

				// workaround to set allow db null flag of last column if so desired
				_table.Columns[_table.Columns.Count - 1].AllowDBNull = _columns[i].Nullable;
			}

			return _table;
		}
		#endregion

		#region IComparable Members

		/// <summary>
		/// This compares names without regard to case, in the same way as SQLColumn.CompareTo.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null)
				return 1;
			if (obj is string)
				return String.Compare(Name, (string)obj, true);
			return String.Compare(Name, ((SQLTable)obj).Name, true);
		}

		#endregion
	}
	#endregion
}
