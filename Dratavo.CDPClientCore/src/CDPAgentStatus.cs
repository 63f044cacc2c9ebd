/*
 * Snapshot of the agent: server address, refresh time, queue length, state and the next file,
 * parsed from native buffers. GetCDPAgentStatus makes the native call, raises any reported error,
 * and then hands the pointer to Read(IntPtr), which parses it and frees it.
 */
using System;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public sealed class CDPAgentStatus
    {
        public String ServerIP;
        public DateTime RefreshedTime;
        public UInt32 QueueSize;
        public CDPAgentState State;
        public String NextFile;

        public CDPAgentStatus(String _serverIP, DateTime _refreshedTime, UInt32 _queueSize, CDPAgentState _state, String _nextFile)
        {
            ServerIP = _serverIP;
            RefreshedTime = _refreshedTime;
            QueueSize = _queueSize;
            State = _state;
            NextFile = _nextFile;
        }

        internal static CDPAgentStatus Read(IDratavoReader _reader)
        {
            // Wire order is ServerIP, a 64-bit timestamp, a 32-bit queue size, an 8-bit state and
            // NextFile. Write emits the same order and must stay in step with this.
            return new CDPAgentStatus(_reader.readString(), Timestamp.convertToDateTime(_reader.readUInt64()), _reader.readUInt32(), (CDPAgentState)_reader.readUInt8(), _reader.readString());
        }

        internal void Write(IDratavoWriter _writer)
        {
            _writer.writeString(ServerIP);
            _writer.writeInt64((Int64)Timestamp.getUInt64(RefreshedTime));
            _writer.writeUInt32(QueueSize);
            _writer.writeUInt8((byte)State);
            _writer.writeString(NextFile);
        }

        internal static CDPAgentStatus[] ReadList(IDratavoReader _reader)
        {
            UInt32 n;
            CDPAgentStatus[] l;
            n = _reader.readUInt32();
            l = new CDPAgentStatus[n];
            for (UInt32 i = 0; i < n; i++)
            {
                l[i] = Read(_reader);
            }
            return l;
        }

        internal static void WriteList(IDratavoWriter _writer, CDPAgentStatus[] _list)
        {
            Int32 n = _list == null ? 0 : _list.Length;
            _writer.writeInt32(n);
            for (Int32 i = 0; i < n; i++)
            {
                _list[i].Write(_writer);
            }
        }

        /// <summary>
        /// A zero pointer yields an Unknown-state placeholder stamped with the local current time.
        /// Any other pointer is freed after parsing, even when parsing fails.
        /// </summary>
        internal static CDPAgentStatus Read(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return new CDPAgentStatus("", DateTime.Now, 0, CDPAgentState.Unknown, "");
            }
            try
            {
                return Read(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }


        internal static CDPAgentStatus[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return new CDPAgentStatus[0];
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

        public static CDPAgentStatus GetCDPAgentStatus()
        {
            IntPtr ptr;
            IntPtr eptr = IntPtr.Zero;
            // A set error pointer means the call failed, so the exception is thrown and ptr is not
            // parsed.
            ptr = LibraryWrap.GetCDPAgentStatusA_(ref eptr);
            if (eptr != IntPtr.Zero)
                throw DratavoException.Read(eptr);

            return Read(ptr);
        }
    }
}
