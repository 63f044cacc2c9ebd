/*
 * Read-only state of the revision-limiting process: status, queue length, current file, percentage
 * and space recovered. It is only ever built from native data through Read or ReadList, and every
 * field is fixed at construction.
 */
using System;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public class CDPServerProcessRevisionLimiter
    {
        public readonly eStatus Status;
        public readonly uint QueueSize;
        public readonly string FilePath;
        public readonly int PreogressPercentage;
        public readonly ulong SpaceRecovered;

        /// <summary>
        /// Arrives as a 16-bit value; Read casts it without checking, so unknown numbers are kept
        /// as unnamed enum values.
        /// </summary>
        public enum eStatus : ushort
        {
            Idle = 0,
            Active
        }

        public CDPServerProcessRevisionLimiter()
        {
            Status = eStatus.Idle;
            QueueSize = 0;
            FilePath = "";
            PreogressPercentage = 0;
            SpaceRecovered = 0;
        }

        public CDPServerProcessRevisionLimiter(eStatus _status, uint _queueSize, string _filePath, int _preogressPercentage, ulong _spaceRecovered)
        {
            Status = _status;
            QueueSize = _queueSize;
            FilePath = _filePath;
            PreogressPercentage = _preogressPercentage;
            SpaceRecovered = _spaceRecovered;
        }

        internal static CDPServerProcessRevisionLimiter Read(IDratavoReader _reader)
        {
            // Reads a 16-bit status, a 32-bit queue size, the file path, a 16-bit percentage
            // widened to int, and a 64-bit recovered-space value, in that order.
            return new CDPServerProcessRevisionLimiter((eStatus)_reader.readUInt16(), _reader.readUInt32(), _reader.readString(), _reader.readUInt16(), _reader.readUInt64());
        }

        internal static CDPServerProcessRevisionLimiter[] ReadList(IDratavoReader _reader)
        {
            UInt32 n = _reader.readUInt32();
            CDPServerProcessRevisionLimiter[] l = new CDPServerProcessRevisionLimiter[n];
            for (UInt32 i = 0; i < n; i++)
            {
                l[i] = Read(_reader);
            }
            return l;
        }

        /// <summary>
        /// A zero pointer gives an empty array without any native call. Any other buffer is
        /// released in finally after parsing.
        /// </summary>
        internal static CDPServerProcessRevisionLimiter[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return new CDPServerProcessRevisionLimiter[0];
            }
            try
            {
                return CDPServerProcessRevisionLimiter.ReadList(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }
    }
}
