/*
 * Holds a server entry (id, description, host, port and status) decoded from native memory.
 * GetDratavoServerList and GetConnectionInfo call the native library, throw a DratavoException
 * decoded from the error pointer when one is returned, and otherwise decode the result. The three
 * strings are fixed-width fields rather than length-prefixed ones.
 */
using System;

namespace Dratavo.CDPClientCore
{
    /// <summary>
    /// Description of Server.
    /// Structure in managed form to hold a server address definition.
    /// </summary>
    [Serializable]
    public sealed class ServerAddress
    {
        public String Id;           // no more than 96 chars
        public String Description;  // no more than 128 chars
        public String Server;       // no more than 128 chars: DomainName or IP address
        public UInt16 Port;
        public byte Status;
        public ServerAddress()
        {
        }

        public ServerAddress(String _id, String _description, String _server, UInt16 _port, byte _status)
        {
            Id = _id;
            Description = _description;
            Server = _server;
            Port = _port;
            Status = _status;
        }

        public static ServerAddress[] GetDratavoServerList()
        {
            var nativeRecords = IntPtr.Zero;
            var nativeError = IntPtr.Zero;
            // The native call reports failure through nativeError; a non-zero value there takes
            // priority over any returned records.
            nativeRecords = LibraryWrap.GetCDPServerList_(ref nativeError);
            if (nativeError != IntPtr.Zero)
                throw (DratavoException.Read(nativeError));

            // now get records
            return ReadList(nativeRecords);
        }

        internal static ServerAddress Read(IDratavoReader _reader)
        {
            // The id, description and server fields occupy 96, 128 and 128 bytes whatever the text
            // length, followed by a ushort port and one status byte, so each record takes 355
            // bytes.
            var address = new ServerAddress(_reader.readString(96), _reader.readString(128), _reader.readString(128), _reader.readUInt16(), _reader.readUInt8());
            return address;
        }

        internal static ServerAddress[] ReadList(IDratavoReader _reader)
        {
            var list = new ServerAddress[_reader.readUInt32()];
            for (int i = 0; i < list.Length; ++i)
                list[i] = Read(_reader);
            return list;
        }

        internal static ServerAddress Read(IntPtr ptr)
        {
            // A null pointer gives null here, whereas ReadList gives an empty array.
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

        internal static ServerAddress[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return new ServerAddress[0];

            try
            {
                return ReadList(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }

        /// <summary>
        /// Fetches the address details for a native connection handle, using the same error-first
        /// handling as GetDratavoServerList.
        /// </summary>
        internal static ServerAddress GetConnectionInfo(IntPtr _connection)
        {
            var nativeRecords = IntPtr.Zero;
            var nativeError = IntPtr.Zero;
            nativeRecords = LibraryWrap.GetServerConnectionData_(_connection, ref nativeError);
            if (nativeError != IntPtr.Zero)
                throw (DratavoException.Read(nativeError));

            // now get records
            return Read(nativeRecords);
        }
    }
}
