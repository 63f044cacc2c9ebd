/*
 * Describes one upload run by the agent and turns native log buffers into arrays ordered for
 * display. Read parses each record, fills a missing end time with the current UTC time, and
 * recasts a record still marked as begun as terminated once its end is two minutes old. The
 * constructor then derives IsApplicationBackup and rewrites application paths into a readable
 * form. ReadList(IntPtr) puts unfinished runs first, each group newest start first, and
 * GetBackupLogs is the public entry that fetches, checks for a native error and parses.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Dratavo.CDPClientCore.Application;

namespace Dratavo.CDPClientCore
{
    [Serializable]
    public sealed class CDPAgentBackupLog
    {
        public DateTime StartTime;
        public DateTime EndTime;
        public UInt64 UploadDataSize;
        public DratavoErrorCode Result;
        public FileBackupMode UploadMode;
        public Boolean IsUploadComplete;
        public String Path;
        public Boolean IsApplicationBackup;

        public CDPAgentBackupLog(DateTime _startTime, DateTime _endTime, UInt64 _uploadDataSize, DratavoErrorCode _result, FileBackupMode _uploadMode, Boolean _isUploadComplete, String _path)
        {
            StartTime = _startTime;
            EndTime = _endTime;
            UploadDataSize = _uploadDataSize;
            Result = _result;
            UploadMode = _uploadMode;
            IsUploadComplete = _isUploadComplete;
            Path = _path;
            // An application backup is recognized only by its first character being
            // ApplicationBackupItem.NonFileSystemPathRootCharIndicator. Null or empty paths count
            // as plain file paths.
            IsApplicationBackup = Path != null && Path.Length > 0 && Path[0] == ApplicationBackupItem.NonFileSystemPathRootCharIndicator;

            if (IsApplicationBackup)
            {
                // Both slash kinds split the path. Segment 1 is the application, segment 2 the
                // instance and segment 3 the object; fewer than four segments leave Path
                // unchanged.
                String[] paths = Path.Split(new Char[] { '\\', '/' });
                if (paths.Length >= 4)
                {
                    String appName = paths[1];
                    String instanceName = paths[2];
                    String objName = paths[3];
                    String additionalPath = "";
                    // Appends segments 4 through the second-to-last to objName, so the last
                    // segment is never added. With six segments, only segment 4 is appended, and
                    // objName becomes segment 3, a separator, then segment 4.
                    for (int i = 4; i < paths.Length - 1; objName += System.IO.Path.DirectorySeparatorChar + paths[i++]) ;
                    ApplicationBackupItem appBackupItem = ApplicationBackupItem.getApplicationBackupItem(appName);
                    IBackupServerApplication server = appBackupItem == null ? null : appBackupItem.BackupApplication as IBackupServerApplication;
                    // Path is rewritten only when the application is registered and its
                    // BackupApplication is an IBackupServerApplication; otherwise the raw path is
                    // kept. The new path is the description, plus the instance name and the object
                    // name only when the server supports several of each.
                    if (server != null)
                    {
                        additionalPath = appBackupItem.Description;
                        if (server.SupportsMultipleInstances)
                            additionalPath += System.IO.Path.DirectorySeparatorChar + instanceName;
                        if (server.SupportsMultipleObjectsPerInstance)
                            additionalPath += System.IO.Path.DirectorySeparatorChar + objName;

                        Path = additionalPath;
                    }
                }
            }
        }

        /// <summary>
        /// Field order is start, end, size, result, mode, path. Write emits end as 0 when the
        /// upload is incomplete.
        /// </summary>
        internal static CDPAgentBackupLog Read(IDratavoReader _reader)
        {
            DateTime start = Timestamp.convertToDateTime(_reader.readUInt64());
            DateTime end = Timestamp.convertToDateTime(_reader.readUInt64());
            UInt64 size = _reader.readUInt64();
            DratavoErrorCode result = (DratavoErrorCode)_reader.readUInt32();
            FileBackupMode uploadMode = (FileBackupMode)_reader.readUInt8();
            string p = _reader.readString();

            // If matching end time is not available, use current time (in case of active backups)
            if (end == DateTime.MinValue)
            {
                end = DateTime.UtcNow;
            }

            // If no change in status for a while, then mark it incomplete
            if (result == DratavoErrorCode.ERR_STATUS_BEGIN && (DateTime.UtcNow - end) >= new TimeSpan(0, 2, 0))
            {
                result = DratavoErrorCode.ERR_STATUS_TERMINATED;
            }

            // IsUploadComplete is true for every result except ERR_STATUS_BEGIN, so a terminated
            // record counts as complete.
            return new CDPAgentBackupLog(start,
                end,
                size,
                result,
                uploadMode,
                result != DratavoErrorCode.ERR_STATUS_BEGIN,
                p);
        }

        internal void Write(IDratavoWriter _writer)
        {
            _writer.writeInt64((Int64)Timestamp.getUInt64(StartTime));
            _writer.writeInt64(IsUploadComplete ? (Int64)Timestamp.getUInt64(EndTime) : 0);
            _writer.writeUInt64(UploadDataSize);
            _writer.writeUInt32((UInt32)Result);
            _writer.writeUInt8((byte)UploadMode);
            _writer.writeString(Path);
        }

        internal static CDPAgentBackupLog[] ReadList(IDratavoReader _reader)
        {
            UInt32 n = _reader.readUInt32();
            CDPAgentBackupLog[] l = new CDPAgentBackupLog[n];
            for (UInt32 i = 0; i < n; i++)
            {
                l[i] = Read(_reader);
            }
            return l;
        }

        internal static void WriteList(IDratavoWriter _writer, CDPAgentBackupLog[] _list)
        {
            Int32 n = _list == null ? 0 : _list.Length;
            _writer.writeInt32(n);
            for (Int32 i = 0; i < n; i++)
            {
                _list[i].Write(_writer);
            }
        }

        /// <summary>
        /// A zero pointer yields a placeholder rather than null: local current times, ERR_NOERROR,
        /// Unknown mode and an empty path.
        /// </summary>
        internal static CDPAgentBackupLog Read(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return new CDPAgentBackupLog(DateTime.Now, DateTime.Now, 0, DratavoErrorCode.ERR_NOERROR, FileBackupMode.Unknown, false, "");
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

        internal static CDPAgentBackupLog[] ReadList(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return new CDPAgentBackupLog[0];
            }
            try
            {
                return SortByStartTime(ReadList(DratavoStreamUtility.GetReader(ptr)));
            }
            finally
            {
                LibraryWrap.FreeMemory(ptr);
            }
        }

        /// <summary>
        /// Sorts in place and returns the same array; a null array throws. The ascending sort puts
        /// complete runs before incomplete ones, each by start time. The reversal then puts
        /// incomplete runs first, with the newest start first in each group.
        /// </summary>
        public static CDPAgentBackupLog[] SortByStartTime(CDPAgentBackupLog[] _list)
        {
            Array.Sort(_list, null, 0, _list.Length, new CompareByActiveStartTime());
            Array.Reverse(_list);
            return _list;
        }

        private sealed class CompareByActiveStartTime : IComparer
        {
            public int Compare(Object _l, Object _r)
            {
                CDPAgentBackupLog l = _l as CDPAgentBackupLog;
                CDPAgentBackupLog r = _r as CDPAgentBackupLog;
                // An argument that is not a log throws here instead of being treated as null.
                if ((_l != null && l == null) || (_r != null && r == null))
                {
                    throw new InvalidCastException();
                }
                if (l == null)
                    return -1;
                if (r == null)
                    return 1;
                if (l.IsUploadComplete && !r.IsUploadComplete)
                {
                    return -1;
                }
                if (!l.IsUploadComplete && r.IsUploadComplete)
                {
                    return 1;
                }
                if (l.StartTime < r.StartTime)
                {
                    return -1;
                }
                if (l.StartTime != r.StartTime)
                {
                    return 1;
                }
                return 0;
            }
        }

        public static CDPAgentBackupLog[] GetBackupLogs()
        {
            IntPtr ptr;
            IntPtr eptr = IntPtr.Zero;
            // The native call reports failure through eptr. When it is set, the error becomes an
            // exception before ptr is parsed.
            ptr = LibraryWrap.GetBackupLogsA_(ref eptr);
            if (eptr != IntPtr.Zero)
                throw DratavoException.Read(eptr);

            return ReadList(ptr);
        }
    }
}
