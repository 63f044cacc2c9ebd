/*
 * Holds server account details: license key, names, email, password, status, feature flags and two
 * quotas. Read decodes them from a native stream as six length-prefixed strings, an int32 status,
 * five one-byte flags and two uint64 quotas, in declaration order. The IntPtr overloads open a
 * size-prefixed block, decode it and free it.
 */
using System;

namespace Dratavo.CDPClientCore
{
    public class ServerInfo
    {
        public string LicenseKey;
        public string Description;
        public string FirstName;
        public string LastName;
        public string EmailId;
        public string Password;
        public int Status;
        public bool AllowAutoCreateOwner;
        public bool ConnectionSecurityEnabled;
        public bool OffsiteBackupEnabled;
        public bool RemoteAccessEnabled;
        public bool RemoteShareEnabled;
        public UInt64 DiskQuota;
        public UInt64 OffsiteQuota;

        public ServerInfo()
        {
        }

        public ServerInfo(string _licenseKey, string _description, string _firstName, string _lastName, string _emailId, string _password, int _status, bool _allowAutoCreateOwner, bool _connectionSecurityEnabled, bool _offsiteBackupEnabled, bool _remoteAccessEnabled, bool _remoteShareEnabled, UInt64 _diskQuota, UInt64 _offsiteQuota)
        {
            LicenseKey = _licenseKey;
            Description = _description;
            FirstName = _firstName;
            LastName = _lastName;
            EmailId = _emailId;
            Password = _password;
            Status = _status;
            AllowAutoCreateOwner = _allowAutoCreateOwner;
            ConnectionSecurityEnabled = _connectionSecurityEnabled;
            OffsiteBackupEnabled = _offsiteBackupEnabled;
            RemoteAccessEnabled = _remoteAccessEnabled;
            RemoteShareEnabled = _remoteShareEnabled;
            DiskQuota = _diskQuota;
            OffsiteQuota = _offsiteQuota;
        }

        internal static ServerInfo Read(IDratavoReader _reader)
        {
            // Arguments are evaluated left to right, so this order is the wire order. The flags
            // arrive as AllowAutoCreateOwner, ConnectionSecurityEnabled, OffsiteBackupEnabled,
            // RemoteAccessEnabled and RemoteShareEnabled, then DiskQuota and OffsiteQuota.
            return new ServerInfo(_reader.readString(), _reader.readString(), _reader.readString(), _reader.readString(), _reader.readString(), _reader.readString(), _reader.readInt32(), _reader.readBool(), _reader.readBool(), _reader.readBool(), _reader.readBool(), _reader.readBool(), _reader.readUInt64(), _reader.readUInt64());
        }

        internal static ServerInfo[] ReadList(IDratavoReader _reader)
        {
            // The leading uint32 count sets how many records follow.
            ServerInfo[] list = new ServerInfo[_reader.readUInt32()];
            for (int i = 0; i < list.Length; ++i)
                list[i] = Read(_reader);
            return list;
        }

        internal static ServerInfo Read(IntPtr ptr)
        {
            // A null pointer gives null, while ReadList gives an empty array; neither case frees
            // anything.
            if (ptr == IntPtr.Zero)
                return null;

            try
            {
                return Read(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }

        internal static ServerInfo[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return new ServerInfo[0];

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
