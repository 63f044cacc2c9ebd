/*
 * Holds one folder share as three strings decoded from a native stream. ReadList(IntPtr) opens a
 * size-prefixed block, reads a uint32 count and that many records, and frees the block.
 */
using System;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public class LocalFolderShare
    {
        public readonly string OwnerPath;
        public readonly string PathName;
        public readonly string DeviceId;

        public LocalFolderShare()
        {
        }

        public LocalFolderShare(string _ownerPath, string _pathName, string _deviceId)
        {
            OwnerPath = _ownerPath;
            PathName = _pathName;
            DeviceId = _deviceId;
        }

        internal static LocalFolderShare Read(IDratavoReader _reader)
        {
            // The three strings are read in order as owner path, path name and device id, each
            // with a 16-bit length prefix.
            return new LocalFolderShare(_reader.readString(), _reader.readString(), _reader.readString());
        }

        internal static LocalFolderShare[] ReadList(IDratavoReader _reader)
        {
            var shares = new LocalFolderShare[_reader.readUInt32()];
            for (int i = 0; i < shares.Length; ++i)
                shares[i] = Read(_reader);
            return shares;
        }

        internal static LocalFolderShare[] ReadList(IntPtr ptr)
        {
            // A null pointer yields an empty array, not null, and nothing is freed.
            if (ptr == IntPtr.Zero)
                return new LocalFolderShare[0];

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
