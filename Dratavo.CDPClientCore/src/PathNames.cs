/*
 * Groups five lists of names (files, folders, offsite folders, local shares and public shares)
 * decoded from a native stream. Each list is stored as a uint32 count followed by length-prefixed
 * strings, and the IntPtr overloads wrap a size-prefixed block and free it afterwards.
 */
using System;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public sealed class PathNames
    {
        public string[] Files;
        public string[] Folders;
        public string[] OffsiteFolders;
        public string[] LocalShares;
        public string[] PublicShares;

        public PathNames()
            : this(null, null, null, null, null)
        {
        }

        public PathNames(string[] _files, string[] _folders, string[] _offsiteFolders, string[] _localShares, string[] _publicShares)
        {
            // Every null argument is replaced by an empty array, so callers can iterate any field
            // without a null check.
            Files = (_files == null) ? new string[0] : _files;
            Folders = (_folders == null) ? new string[0] : _folders;
            OffsiteFolders = (_offsiteFolders == null) ? new string[0] : _offsiteFolders;
            LocalShares = (_localShares == null) ? new string[0] : _localShares;
            PublicShares = (_publicShares == null) ? new string[0] : _publicShares;
        }

        internal static PathNames Read(IDratavoReader _reader)
        {
            // The five lists must be read in exactly this order to match the native layout. Method
            // arguments are evaluated left to right, so Files is decoded first and PublicShares
            // last.
            var names = new PathNames(_reader.readStringList(), _reader.readStringList(), _reader.readStringList(), _reader.readStringList(), _reader.readStringList());
            return names;
        }

        internal static PathNames[] ReadList(IDratavoReader _reader)
        {
            // The leading uint32 gives the number of PathNames records that follow; each record is
            // itself five counted lists.
            var list = new PathNames[_reader.readUInt32()];
            for (int i = 0; i < list.Length; ++i)
                list[i] = Read(_reader);
            return list;
        }

        internal static PathNames Read(IntPtr ptr)
        {
            // A null pointer gives a PathNames with five empty arrays rather than null.
            if (ptr == IntPtr.Zero)
                return new PathNames();

            try
            {
                return Read(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }

        internal static PathNames[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return new PathNames[0];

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
