/*
 * Read-only state of the offsite synchronization process: status, queue length, current file,
 * percentage and bytes uploaded so far. Records come only from native buffers through Read and
 * ReadList; there is no Write.
 */
using System;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public class CDPServerProcessOffsiteSynch
    {
        public readonly eStatus Status;
        public readonly uint QueueSize;
        public readonly string FilePath;
        public readonly int PreogressPercentage;
        public readonly ulong CurrOSyncBytesUploaded;

        /// <summary>
        /// Stored on the wire as 16 bits. Read casts whatever value arrives, so numbers other than
        /// 0 and 1 pass through without a named member.
        /// </summary>
        public enum eStatus : ushort
        {
            Idle = 0,
            Active
        }

        public CDPServerProcessOffsiteSynch()
        {
            Status = eStatus.Idle;
            QueueSize = 0;
            FilePath = "";
            PreogressPercentage = 0;
            CurrOSyncBytesUploaded = 0;
        }

        public CDPServerProcessOffsiteSynch(eStatus _status, uint _queueSize, string _filePath, int _preogressPercentage, ulong _currOSyncBytesUploaded)
        {
            Status = _status;
            QueueSize = _queueSize;
            FilePath = _filePath;
            PreogressPercentage = _preogressPercentage;
            CurrOSyncBytesUploaded = _currOSyncBytesUploaded;
        }

        internal static CDPServerProcessOffsiteSynch Read(IDratavoReader _reader)
        {
            // Wire layout is a 16-bit status, a 32-bit queue size, the path, a 16-bit percentage
            // widened to int, and a 64-bit uploaded-byte count.
            return new CDPServerProcessOffsiteSynch((eStatus)_reader.readUInt16(), _reader.readUInt32(), _reader.readString(), _reader.readUInt16(), _reader.readUInt64());
        }

        internal static CDPServerProcessOffsiteSynch[] ReadList(IDratavoReader _reader)
        {
            UInt32 n = _reader.readUInt32();
            CDPServerProcessOffsiteSynch[] l = new CDPServerProcessOffsiteSynch[n];
            for (UInt32 i = 0; i < n; i++)
            {
                l[i] = Read(_reader);
            }
            return l;
        }

        /// <summary>
        /// A zero pointer returns an empty array. Any other buffer is freed in finally, even when
        /// parsing throws.
        /// </summary>
        internal static CDPServerProcessOffsiteSynch[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return new CDPServerProcessOffsiteSynch[0];
            }
            try
            {
                return CDPServerProcessOffsiteSynch.ReadList(DratavoStreamUtility.GetReader(ptr));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }
    }
}
