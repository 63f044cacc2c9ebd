/*
 * Describes one store of an instance, with an id, a name and its database file paths. It is
 * serialized in the same stream format as MsExchangeInstance, in the order id, name, database
 * list. The list methods add a count prefix, and the IntPtr overload parses a native buffer and
 * frees it even if parsing throws.
 */
using System;

namespace Dratavo.CDPClientCore.Application.MSExchange
{
	/// <summary>
	/// Summary description for MsExchangeStore.
	/// </summary>
	[Serializable]
	public class MsExchangeStore
	{
		public string Id;
		public string Name;
		public string[] Database;

		public MsExchangeStore()
		{
			Id = "";
			Name = "";
			Database = new string[0];
		}
		public MsExchangeStore(string _id,string _name,string[] _database)
		{
			Id = _id;
			Name = _name;
			// A null database list becomes empty, which ExtractCDPArchive relies on when it walks
			// every store's Database entries.
			Database = _database == null ? new string[0] : _database;
		}
        internal static MsExchangeStore Read(IDratavoReader _reader)
        {
            return new MsExchangeStore(_reader.readString(),
                                    _reader.readString(),
                                    _reader.readStringList());
        }
        internal void Write(IDratavoWriter _writer)
        {
            _writer.writeString(Id);
            _writer.writeString(Name);
            _writer.writeStringList(Database);
        }
        internal static MsExchangeStore[] ReadList(IDratavoReader _reader)
        {
            // The count read first sizes the array, and the records follow back to back.
            MsExchangeStore[] result = new MsExchangeStore[_reader.readUInt32()];
            for (int i = 0;i < result.Length;++i)
                result[i] = MsExchangeStore.Read(_reader);
            return result;
        }
        internal static void WriteList(IDratavoWriter _writer,MsExchangeStore[] _list)
        {
            // A null list is written as a count of 0, so readers get an empty array back.
            _writer.writeInt32(_list == null ? 0 : _list.Length);
            if (_list != null)
            {
                for (int i = 0;i < _list.Length;++i)
                    _list[i].Write(_writer);
            }
        }
        internal static MsExchangeStore[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return new MsExchangeStore[0];
            try
            {
                return ReadList(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }
	}
}
