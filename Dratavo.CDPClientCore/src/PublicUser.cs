/*
 * Holds one public user as three strings (owner path, public id and display name) decoded in that
 * order from a native stream. ReadList(IntPtr) reads a uint32 count of records from a
 * size-prefixed block and frees the block afterwards.
 */
using System;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public class PublicUser
    {
        public readonly string OwnerPath;
        public readonly string PublicId;
        public readonly string DisplayName;

        public PublicUser()
        {
        }

        public PublicUser(string _ownerPath, string _publicId, string _displayName)
        {
            OwnerPath = _ownerPath;
            PublicId = _publicId;
            DisplayName = _displayName;
        }

        internal static PublicUser Read(IDratavoReader _reader)
        {
            return new PublicUser(_reader.readString(), _reader.readString(), _reader.readString());
        }

        internal static PublicUser[] ReadList(IDratavoReader _reader)
        {
            // The leading uint32 count sets the array size, and each element then consumes three
            // length-prefixed strings.
            PublicUser[] users = new PublicUser[_reader.readUInt32()];
            for (int i = 0; i < users.Length; ++i)
                users[i] = Read(_reader);
            return users;
        }

        internal static PublicUser[] ReadList(IntPtr ptr)
        {
            // A null pointer yields an empty array, and nothing is freed.
            if (ptr == IntPtr.Zero)
                return new PublicUser[0];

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
