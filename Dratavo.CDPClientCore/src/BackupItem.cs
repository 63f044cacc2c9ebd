/*
 * Holds one backup selection rule (owner, folder, file pattern, type and flags) and moves lists of
 * them to and from native buffers. ReadList(IntPtr) parses a count-prefixed buffer with Read and
 * then frees it, and WriteList and Write emit the same field order. BuildFolderTree turns a flat
 * list into a nested, sorted BackupFolderInfo tree by splitting each folder path on the directory
 * separator, so paths with a common prefix share nodes. CompareTo and BackupItemAppComparer order
 * items so that a folder sorts directly before its own subfolders, with the file pattern breaking
 * ties and, for the comparer, the Application after that.
 */
using System;
using System.Collections;
using System.IO;
using Dratavo.CDPClientCore.Application;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public sealed class BackupItem : IComparable
    {
        public String OwnerPath;
        public String FolderPathName;
        public String FileNamePattern;
        public UInt64 DataType;
        public BackupType BackupType;
        public Boolean IsExclusion;
        public Boolean IsActive;
        public UInt64 PolicyId;
        public String Application;
        /// <summary>
        /// Marked NonSerialized, so a copy made through runtime serialization comes back false;
        /// Read and Write do not carry it either.
        /// </summary>
        [NonSerialized]
        public Boolean IsEditable;
        public Boolean IsOffsite;

        /// <summary>
        /// Uses empty strings rather than nulls, so the path comparisons and BuildFolderTree can
        /// call string members without checks. IsEditable is left false here, while the full
        /// constructor sets it true.
        /// </summary>
        public BackupItem()
        {
            OwnerPath = "";
            FolderPathName = "";
            FileNamePattern = "";
            DataType = 0;
            BackupType = BackupType.FolderTree;
            IsExclusion = false;
            IsActive = true;
            PolicyId = 0;
            Application = "";
        }

        public BackupItem(String _ownerPath, String _folderPathName, String _fileNamePattern, UInt64 _dataType, BackupType _backupType, Boolean _isExclusion, Boolean _isActive, UInt64 _policyId, String _application)
        {
            OwnerPath = _ownerPath;
            FolderPathName = _folderPathName;
            FileNamePattern = _fileNamePattern;
            DataType = _dataType;
            BackupType = _backupType;
            IsExclusion = _isExclusion;
            IsActive = _isActive;
            PolicyId = _policyId;
            Application = _application;
            IsEditable = true;
            IsOffsite = false;
        }

        /// <summary>
        /// Each level of the working table maps a lower-cased path segment to a two-slot array.
        /// Slot 0 holds the child table, which stays null until a deeper segment needs it, and slot
        /// 1 holds the BackupFolderInfo for that segment. Example with '\\' as separator:
        /// "C:\\Data\\Docs" creates or reuses the keys "c:" and then "data", and its leaf "docs"
        /// gets the Name "Docs" in the item's own case. A null or empty list yields an empty array.
        /// </summary>
        public static BackupFolderInfo[] BuildFolderTree(BackupItem[] _list)
        {
            BackupFolderInfo bfi;
            Hashtable h = new Hashtable();

            if (_list == null || _list.Length == 0)
            {
                return new BackupFolderInfo[0];
            }
            for (int i = 0; i < _list.Length; i++)
            {
                Hashtable h2;
                String name, name2;
                Object[] oo2;

                name = _list[i].FolderPathName.ToLower();
                h2 = h;
                int lastLoc = 0, loc;
                // The walk stops when IndexOf returns -1 or 0, so a path that starts with a
                // separator skips it and becomes a single top-level key. Intermediate nodes get
                // only a lower-cased Name.
                while ((loc = name.IndexOf(Path.DirectorySeparatorChar, lastLoc)) > 0)
                {
                    name2 = name.Substring(lastLoc, loc - lastLoc);
                    oo2 = (Object[])h2[name2];
                    if (oo2 == null)
                    {
                        bfi = new BackupFolderInfo();
                        bfi.Name = name2;
                        oo2 = new Object[] { null, bfi };
                        h2.Add(name2, oo2);
                    }
                    if ((h2 = (Hashtable)oo2[0]) == null)
                    {
                        oo2[0] = h2 = new Hashtable();
                    }
                    lastLoc = loc + 1;
                }
                // Whatever follows the last separator is the leaf, and a trailing separator gives
                // it an empty-string key. When several items name the same folder, the last one's
                // BackupType and IsExclusion win.
                name2 = name.Substring(lastLoc);
                oo2 = (Object[])h2[name2];
                if (oo2 == null)
                {
                    h2.Add(name2, oo2 = new Object[2]);
                }
                if ((bfi = (BackupFolderInfo)oo2[1]) == null)
                {
                    oo2[1] = bfi = new BackupFolderInfo();
                }
                bfi.Name = _list[i].FolderPathName.Substring(lastLoc);
                bfi.BackupType = _list[i].BackupType;
                bfi.IsExclusion = _list[i].IsExclusion;
            }
            return BuildFolderTree(h);
        }

        /// <summary>
        /// Recursively turns one table level into an array and gives each node its Folders, which
        /// is empty when it has no children. The siblings are then sorted by BackupFolderInfo's own
        /// comparison.
        /// </summary>
        private static BackupFolderInfo[] BuildFolderTree(Hashtable _ht)
        {
            ICollection c;
            BackupFolderInfo[] bfa;
            int n;

            c = _ht.Values;
            bfa = new BackupFolderInfo[c.Count];
            n = 0;
            foreach (Object[] o in c)
            {
                bfa[n] = (BackupFolderInfo)o[1];
                bfa[n].Folders = o[0] == null ? new BackupFolderInfo[0] : BuildFolderTree((Hashtable)o[0]);
                n++;
            }
            Array.Sort(bfa);
            return bfa;
        }

        internal static BackupItem Read(IDratavoReader _reader)
        {
            // Arguments are evaluated left to right, so the wire order is three strings, a 64-bit
            // DataType, an 8-bit BackupType, two booleans, a 64-bit PolicyId and Application.
            // Write must keep the same order.
            return new BackupItem(_reader.readString(), _reader.readString(), _reader.readString(), _reader.readUInt64(), (BackupType)_reader.readUInt8(), _reader.readBool(), _reader.readBool(), _reader.readUInt64(), _reader.readString());
        }

        internal void Write(IDratavoWriter _writer)
        {
            _writer.writeString(OwnerPath);
            _writer.writeString(FolderPathName);
            _writer.writeString(FileNamePattern);
            _writer.writeUInt64(DataType);
            _writer.writeUInt8((byte)BackupType);
            _writer.writeBool(IsExclusion);
            _writer.writeBool(IsActive);
            _writer.writeUInt64(PolicyId);
            _writer.writeString(Application);
        }

        internal static BackupItem[] ReadList(IDratavoReader _reader)
        {
            UInt32 n = _reader.readUInt32();
            BackupItem[] a = new BackupItem[n];
            for (UInt32 i = 0; i < n; i++)
            {
                a[i] = Read(_reader);
            }
            return a;
        }

        internal static void WriteList(IDratavoWriter _writer, BackupItem[] _list)
        {
            _writer.writeInt32(_list == null ? 0 : _list.Length);
            if (_list != null)
            {
                for (Int32 i = 0; i < _list.Length; i++)
                {
                    _list[i].Write(_writer);
                }
            }
        }

        /// <summary>
        /// A zero pointer yields an empty array and nothing is freed. Any other buffer is freed in
        /// finally even when parsing throws, so the pointer must not be used afterwards.
        /// </summary>
        internal static BackupItem[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return new BackupItem[0];
            }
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
            int c;
            if (obj == null)
            {
                return 1;
            }
            // A string argument is compared with FolderPathName alone, ignoring case and without
            // the separator rule below. Any other type that is not a BackupItem fails the cast.
            if (obj is String)
            {
                return String.Compare(FolderPathName, (String)obj, true);
            }
            BackupItem o = (BackupItem)obj;
            // Compares the shared prefix ignoring case. When one path is a prefix of the other,
            // the separator is compared with the next character of the longer path. With '\\':
            // "C:\\Data" against "C:\\Data\\x" gives 0 there, so the shorter path sorts first.
            // Against "C:\\Data2" it gives 92 - 50 = 42, so "C:\\Data" sorts after "C:\\Data2" and
            // stays next to its own subfolders.
            c = String.Compare(FolderPathName, 0, o.FolderPathName, 0, Math.Min(FolderPathName.Length, o.FolderPathName.Length), true);
            if (c == 0 && FolderPathName.Length != o.FolderPathName.Length)
            {
                if ((c = (FolderPathName.Length < o.FolderPathName.Length)
                    ? (Path.DirectorySeparatorChar - o.FolderPathName[FolderPathName.Length])
                    : (FolderPathName[o.FolderPathName.Length] - Path.DirectorySeparatorChar)) == 0)
                {
                    c = FolderPathName.Length < o.FolderPathName.Length ? -1 : 1;
                }
            }
            return c == 0
                ? String.Compare(FileNamePattern, o.FileNamePattern, true)
                : c;
        }
    }

    /// <summary>
    /// Uses the same folder ordering as BackupItem.CompareTo. A null item sorts before any non-null
    /// one, and Application, ignoring case, is the last tie-breaker after the file pattern.
    /// </summary>
    public sealed class BackupItemAppComparer : IComparer
    {
        public int Compare(object _l, object _r)
        {
            int c;
            BackupItem l = (BackupItem)_l;
            BackupItem r = (BackupItem)_r;

            if (l == null)
            {
                if (r != null)
                    return -1;
                return 0;
            }

            if (r == null)
                return 1;

            c = String.Compare(l.FolderPathName, 0, r.FolderPathName, 0, Math.Min(l.FolderPathName.Length, r.FolderPathName.Length), true);
            if (c == 0 && l.FolderPathName.Length != r.FolderPathName.Length)
            {
                if ((c = (l.FolderPathName.Length < r.FolderPathName.Length)
                    ? (Path.DirectorySeparatorChar - r.FolderPathName[l.FolderPathName.Length])
                    : (l.FolderPathName[r.FolderPathName.Length] - Path.DirectorySeparatorChar)) == 0)
                {
                    c = l.FolderPathName.Length < r.FolderPathName.Length ? -1 : 1;
                }
            }
            if (c == 0)
                c = String.Compare(l.FileNamePattern, r.FileNamePattern, true);

            if (c == 0)
                c = String.Compare(l.Application, r.Application, true);

            return c;
        }
    }
}
