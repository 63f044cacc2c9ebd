/*
 * Holds one instance's backup description and moves it in and out of the library's binary stream
 * format. Read and Write handle one record in a fixed field order. ReadList and WriteList frame an
 * array with a leading count. The IntPtr overload wraps a native buffer in a reader and frees that
 * buffer afterwards. Store arrays are handed to MsExchangeStore's list methods, so both classes
 * share one stream layout.
 */
using System;

namespace Dratavo.CDPClientCore.Application.MSExchange
{
	/// <summary>
	/// Summary description for MsExchangeInstance.
	/// </summary>
	[Serializable]
	public class MsExchangeInstance
	{
		public UInt32 BackupType;
		public bool IsLogTruncated;
		public UInt64 Id;
		public string Annotation;
		public string Name;
		public MsExchangeStore[] Stores;
		/// <summary>
		/// Log file paths are not part of the binary layout: Read leaves this empty and Write skips
		/// it, and ExtractCDPArchive fills it after extraction.
		/// </summary>
		public string[] Logs;

		public MsExchangeInstance()
		{
			BackupType = 0;
            IsLogTruncated = true;
			Id = 0;
			Annotation = "";
			Name = "";
			Stores = new MsExchangeStore[0];
			Logs = new string[0];
		}
		public MsExchangeInstance(UInt32 _backupType,bool _isLogTruncated,UInt64 _id,string _annotation,string _name,MsExchangeStore[] _stores,string[] _logs)
		{
			BackupType = _backupType;
			IsLogTruncated = _isLogTruncated;
			Id = _id;
			Annotation = _annotation;
			Name = _name;
			// Null arrays become empty ones, so WriteList and the extraction code can use Length
			// without a null check.
			Stores = _stores == null ? new MsExchangeStore[0] : _stores;
			Logs = _logs == null ? new string[0] : _logs;
		}
        internal static MsExchangeInstance Read(IDratavoReader _reader)
        {
            // The argument order must match the field order in Write: type, flag, id, annotation,
            // name, then the store list.
            return new MsExchangeInstance(_reader.readUInt32(),
                                        _reader.readBool(),
                                        _reader.readUInt64(),
                                        _reader.readString(),
                                        _reader.readString(),
                                        MsExchangeStore.ReadList(_reader),
                                        new string[0]);
        }
        internal void Write(IDratavoWriter _writer)
        {
            _writer.writeUInt32(BackupType);
            _writer.writeBool(IsLogTruncated);
            _writer.writeUInt64(Id);
            _writer.writeString(Annotation);
            _writer.writeString(Name);
            MsExchangeStore.WriteList(_writer,Stores);
        }
        internal static MsExchangeInstance[] ReadList(IDratavoReader _reader)
        {
            // The leading count sizes the array, so a count of 0 yields an empty array without
            // reading any records.
            MsExchangeInstance[] result = new MsExchangeInstance[_reader.readUInt32()];
            for (int i = 0;i < result.Length;++i)
                result[i] = MsExchangeInstance.Read(_reader);
            return result;
        }
        internal static void WriteList(IDratavoWriter _writer,MsExchangeInstance[] _list)
        {
            // A null list is written as a count of 0, which ReadList reads back as an empty array.
            _writer.writeInt32(_list == null ? 0 : _list.Length);
            if (_list != null)
            {
                for (int i = 0;i < _list.Length;++i)
                    _list[i].Write(_writer);
            }
        }
        internal static MsExchangeInstance[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return new MsExchangeInstance[0];
            // The finally frees the native buffer even when parsing throws, so the pointer must
            // not be used after this call.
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
