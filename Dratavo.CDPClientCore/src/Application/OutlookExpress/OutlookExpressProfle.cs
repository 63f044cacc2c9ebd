/*
 * One mail profile: a name, an id and the paths of its store files, with the binary reader and
 * writer for lists of them. Write emits two strings and then a string list, which is the order
 * Read expects, and list forms carry a leading element count. A null list is written as a count of
 * 0 and comes back as an empty array, not null. The pointer overload frees the native buffer once
 * decoding is done.
 */
using System;


namespace Dratavo.CDPClientCore.Application.OutlookExpress
{
	[Serializable]
	public sealed class OutlookExpressProfle
	{
		public string Name;
		public string Id;
		public string[] StoreFiles;
		public OutlookExpressProfle()
		{
		}
		public OutlookExpressProfle(string _name, string _id, string[] _storeFiles)
		{
			this.Name = _name;
			this.Id = _id;
			this.StoreFiles = _storeFiles;
		}
	#region Reader/Writer
		internal static OutlookExpressProfle Read(IDratavoReader _reader)
		{
			return new OutlookExpressProfle(
				_reader.readString(),
				_reader.readString(),
				_reader.readStringList()
				);
		}
		/// <summary>
		/// The uint32 count sizes the array before any record is read, so each record must follow
		/// in the stream in full.
		/// </summary>
		internal static OutlookExpressProfle[] ReadList(IDratavoReader _reader)
		{
			OutlookExpressProfle[] inst = new OutlookExpressProfle[_reader.readUInt32()];
			for (int i = 0; i < inst.Length; i++)
				inst[i] = OutlookExpressProfle.Read(_reader);
			return inst;
		}
		internal void Write(IDratavoWriter _writer)
		{
			_writer.writeString(Name);
			_writer.writeString(Id);
			_writer.writeStringList(StoreFiles);
		}
		internal static void WriteList(IDratavoWriter _writer, OutlookExpressProfle[] _list)
		{
			if (_list == null)
			{
				_writer.writeInt32(0);
			}
			else
			{
				_writer.writeInt32(_list.Length);
				for (int i = 0; i < _list.Length; i++)
					_list[i].Write(_writer);
			}
		}
		/// <summary>
		/// A zero pointer gives an empty array; any other pointer is freed in the finally block
		/// even if decoding throws.
		/// </summary>
		internal static OutlookExpressProfle[] ReadList(IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
				return new OutlookExpressProfle[0];
			try
			{
				return ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				LibraryWrap.FreeMemory(ptr);
			}
		}
	#endregion
	}
}
