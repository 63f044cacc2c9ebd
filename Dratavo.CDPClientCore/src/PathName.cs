/*
 * Represents a file as a folder path plus a file name, encoded as two length-prefixed strings by
 * matching Read and Write methods. Lists use a 32-bit count followed by the items. CompareTo
 * orders entries case-insensitively, first by folder and then by file name.
 */
using System;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public sealed class PathName : IComparable
    {
        public string FolderPath;   //IN: Folder path to the file relative to the target customer
        public string FileName;     //IN: Name of the file to restore

        public PathName()
            : this(null, null)
        {
        }

        public PathName(string _folderPath, string _fileName)
        {
            // Null inputs become empty strings, so Write and CompareTo always work with non-null
            // text.
            FolderPath = (_folderPath == null) ? "" : _folderPath;
            FileName = (_fileName == null) ? "" : _fileName;
        }
        internal static PathName Read(IDratavoReader _reader)
        {
            return new PathName(_reader.readString(), _reader.readString());
        }

        internal void Write(IDratavoWriter _writer)
        {
            // Field order must mirror Read: folder first, then file name.
            _writer.writeString(FolderPath);
            _writer.writeString(FileName);
        }

        internal static PathName[] ReadList(IDratavoReader _reader)
        {
            PathName[] list = new PathName[_reader.readUInt32()];
            for (int i = 0; i < list.Length; ++i)
                list[i] = Read(_reader);
            return list;
        }

        internal static void WriteList(IDratavoWriter _writer, PathName[] _list)
        {
            // A null list is written as a count of 0, which ReadList reads back as an empty array.
            int count = (_list == null) ? 0 : _list.Length;
            _writer.writeInt32(count);
            for (int i = 0; i < count; ++i)
                _list[i].Write(_writer);
        }

        internal static PathName Read(IntPtr ptr)
        {
            // A null pointer yields an empty PathName with both fields "" rather than null.
            if (ptr == IntPtr.Zero)
                return new PathName();

            try
            {
                return Read(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }

        internal static PathName[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return new PathName[0];

            try
            {
                return ReadList(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }

        public int CompareTo(Object obj)
        {
            if (obj == null)
                return 1;

            // When compared with a plain string, only FolderPath is compared and FileName is
            // ignored.
            if (obj is System.String)
                return String.Compare(FolderPath, (String)obj, true);

            // Any object that is neither a string nor a PathName makes this cast throw
            // InvalidCastException.
            PathName other = (PathName)obj;
            int compare = String.Compare(FolderPath, other.FolderPath, true);
            // Example: ("a", "X") against ("A", "y") gives equal folders ignoring case, then "X"
            // against "y" gives a negative result.
            if (compare == 0)
                return String.Compare(FileName, other.FileName, true);
            return compare;
        }
    }
}
