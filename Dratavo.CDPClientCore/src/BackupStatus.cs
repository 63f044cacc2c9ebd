/*
 * Carries 24 signed 64-bit totals for backup progress: folder counts, file counts and file sizes.
 * Each group is split into device, deleted, synched and pending figures, both for local and for
 * offsite copies. Read parses them from a native stream, and Read(IntPtr) adds a zero-pointer
 * fallback and frees the buffer afterwards.
 */
using System;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public sealed class BackupStatus
    {
        public Int64 DeviceFolderCount;
        public Int64 DeviceDeletedFolderCount;
        public Int64 SynchedFolderCount;
        public Int64 SynchPendingFolderCount;
        public Int64 OffsiteDeviceFolderCount;
        public Int64 OffsiteDeletedFolderCount;
        public Int64 OffsiteSynchedFolderCount;
        public Int64 OffsiteSynchPendingFolderCount;
        /// <summary>
        /// The file-count group; Read fills it after all eight folder counts.
        /// </summary>
        public Int64 DeviceFilesCount;
        public Int64 DeviceDeletedFilesCount;
        public Int64 SynchedFilesCount;
        public Int64 SynchPendingFilesCount;
        public Int64 OffsiteDeviceFilesCount;
        public Int64 OffsiteDeletedFilesCount;
        public Int64 OffsiteSynchedFilesCount;
        public Int64 OffsiteSynchPendingFilesCount;
        /// <summary>
        /// The size group; Read fills it last, after both count groups.
        /// </summary>
        public Int64 DeviceFilesSize;
        public Int64 DeviceDeletedFilesSize;
        public Int64 SynchedFilesSize;
        public Int64 SynchPendingFilesSize;
        public Int64 OffsiteDeviceFilesSize;
        public Int64 OffsiteDeletedFilesSize;
        public Int64 OffsiteSynchedFilesSize;
        public Int64 OffsiteSynchPendingFilesSize;

        /// <summary>
        /// Zeroing every counter gives the empty status that Read(IntPtr) returns when the native
        /// side hands back no buffer.
        /// </summary>
        public BackupStatus()
        {
            DeviceFolderCount = 0L;
            DeviceDeletedFolderCount = 0L;
            SynchedFolderCount = 0L;
            SynchPendingFolderCount = 0L;
            OffsiteDeviceFolderCount = 0L;
            OffsiteDeletedFolderCount = 0L;
            OffsiteSynchedFolderCount = 0L;
            OffsiteSynchPendingFolderCount = 0L;
            DeviceFilesCount = 0L;
            DeviceDeletedFilesCount = 0L;
            SynchedFilesCount = 0L;
            SynchPendingFilesCount = 0L;
            OffsiteDeviceFilesCount = 0L;
            OffsiteDeletedFilesCount = 0L;
            OffsiteSynchedFilesCount = 0L;
            OffsiteSynchPendingFilesCount = 0L;
            DeviceFilesSize = 0L;
            DeviceDeletedFilesSize = 0L;
            SynchedFilesSize = 0L;
            SynchPendingFilesSize = 0L;
            OffsiteDeviceFilesSize = 0L;
            OffsiteDeletedFilesSize = 0L;
            OffsiteSynchedFilesSize = 0L;
            OffsiteSynchPendingFilesSize = 0L;
        }

        /// <summary>
        /// Reads exactly 24 unsigned 64-bit values in field declaration order, so adding, removing
        /// or reordering a field shifts every later value. Each value is cast to Int64; in an
        /// unchecked context, values above Int64.MaxValue become negative.
        /// </summary>
        internal static BackupStatus Read(IDratavoReader _reader)
        {
            BackupStatus bs = new BackupStatus();
            bs.DeviceFolderCount = (Int64)_reader.readUInt64();
            bs.DeviceDeletedFolderCount = (Int64)_reader.readUInt64();
            bs.SynchedFolderCount = (Int64)_reader.readUInt64();
            bs.SynchPendingFolderCount = (Int64)_reader.readUInt64();
            bs.OffsiteDeviceFolderCount = (Int64)_reader.readUInt64();
            bs.OffsiteDeletedFolderCount = (Int64)_reader.readUInt64();
            bs.OffsiteSynchedFolderCount = (Int64)_reader.readUInt64();
            bs.OffsiteSynchPendingFolderCount = (Int64)_reader.readUInt64();
            bs.DeviceFilesCount = (Int64)_reader.readUInt64();
            bs.DeviceDeletedFilesCount = (Int64)_reader.readUInt64();
            bs.SynchedFilesCount = (Int64)_reader.readUInt64();
            bs.SynchPendingFilesCount = (Int64)_reader.readUInt64();
            bs.OffsiteDeviceFilesCount = (Int64)_reader.readUInt64();
            bs.OffsiteDeletedFilesCount = (Int64)_reader.readUInt64();
            bs.OffsiteSynchedFilesCount = (Int64)_reader.readUInt64();
            bs.OffsiteSynchPendingFilesCount = (Int64)_reader.readUInt64();
            bs.DeviceFilesSize = (Int64)_reader.readUInt64();
            bs.DeviceDeletedFilesSize = (Int64)_reader.readUInt64();
            bs.SynchedFilesSize = (Int64)_reader.readUInt64();
            bs.SynchPendingFilesSize = (Int64)_reader.readUInt64();
            bs.OffsiteDeviceFilesSize = (Int64)_reader.readUInt64();
            bs.OffsiteDeletedFilesSize = (Int64)_reader.readUInt64();
            bs.OffsiteSynchedFilesSize = (Int64)_reader.readUInt64();
            bs.OffsiteSynchPendingFilesSize = (Int64)_reader.readUInt64();
            return bs;
        }

        /// <summary>
        /// A zero pointer returns an all-zero status rather than null, so callers can read the
        /// counters directly. Any other pointer is freed in finally whether or not parsing
        /// succeeds.
        /// </summary>
        internal static BackupStatus Read(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return new BackupStatus();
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
    }
}
