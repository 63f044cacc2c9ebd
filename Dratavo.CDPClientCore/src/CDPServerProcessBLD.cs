/*
 * Read-only progress record for a server-side process, with status, queue size, current file,
 * percentage and recovered space. It is parsed field by field from the native stream and has no
 * Write, so data flows only from native code into managed code.
 */
using System;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public class CDPServerProcessBLD
    {
        public readonly eStatus Status;
        public readonly uint QueueSize;
        public readonly string FilePath;
        public readonly int PreogressPercentage;
        public readonly ulong SpaceRecovered;

        public enum eStatus : ushort
        {
            Idle = 0,
            Active
        }

        public CDPServerProcessBLD()
        {
            Status = eStatus.Idle;
            QueueSize = 0;
            FilePath = "";
            PreogressPercentage = 0;
            SpaceRecovered = 0;
        }

        public CDPServerProcessBLD(eStatus _status, uint _queueSize, string _filePath, int _preogressPercentage, ulong _spaceRecovered)
        {
            Status = _status;
            QueueSize = _queueSize;
            FilePath = _filePath;
            PreogressPercentage = _preogressPercentage;
            SpaceRecovered = _spaceRecovered;
        }

        internal static CDPServerProcessBLD Read(IDratavoReader _reader)
        {
            // Wire order is a 16-bit status, a 32-bit queue size, the file path, a 16-bit
            // percentage widened to int, and a 64-bit recovered-space value.
            // CDPServerProcesses.Read relies on this exact layout.
            return new CDPServerProcessBLD((eStatus)_reader.readUInt16(), _reader.readUInt32(), _reader.readString(), _reader.readUInt16(), _reader.readUInt64());
        }

        internal static CDPServerProcessBLD[] ReadList(IDratavoReader _reader)
        {
            UInt32 n = _reader.readUInt32();
            CDPServerProcessBLD[] l = new CDPServerProcessBLD[n];
            for (UInt32 i = 0; i < n; i++)
            {
                l[i] = Read(_reader);
            }
            return l;
        }

        /// <summary>
        /// A zero pointer gives an empty array; otherwise the buffer is freed once parsing ends or
        /// fails.
        /// </summary>
        internal static CDPServerProcessBLD[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return new CDPServerProcessBLD[0];
            }
            try
            {
                return CDPServerProcessBLD.ReadList(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }
    }
}
