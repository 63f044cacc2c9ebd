using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Dratavo.CDPClientCore
{
    #region DratavoEventManager
    /// <summary>
    /// Reads the local agent's log pool on a background thread and raises an event for each new
    /// log. Handlers run on that thread.
    /// </summary>
    public sealed class DratavoEventManager
    {
        private static readonly object s_Lock = new object();
        private static DratavoEventManager s_EventManager;

        // Past the newest log, so that reading starts with the logs written from now on.
        private ulong LastLogId = ulong.MaxValue;

        public event LogHandler OnNewLog;
        public event BackupRootEventHandler RootEntryChanged;
        public event BackupEventHandler FolderChanged;
        public event BackupEventHandler FileChanged;

        /// <summary>
        /// The one event manager; the first use starts its reader thread.
        /// </summary>
        public static DratavoEventManager EventManager
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_EventManager == null)
                    {
                        s_EventManager = new DratavoEventManager();
                        Thread reader = new Thread(new ThreadStart(s_EventManager.ReadLogs));
                        reader.IsBackground = true;
                        reader.Name = "DratavoEventManager";
                        reader.Start();
                    }
                    return s_EventManager;
                }
            }
        }

        private DratavoEventManager()
        {
        }

        private void ReadLogs()
        {
            while (true)
            {
                try
                {
                    // The native side has no capacity argument: the buffers hold 64 and 1024
                    // characters.
                    ulong ticks = 0;
                    byte objectType = 0;
                    byte op = 0;
                    StringBuilder serverIp = new StringBuilder(64);
                    StringBuilder path = new StringBuilder(1024);
                    int result = LibraryWrap.ReadNextLogW_(ref LastLogId, ref ticks, serverIp, ref objectType, ref op, path);
                    if (result == 1)
                    {
                        Raise(new DratavoEventLog(LastLogId, new DateTime((long)ticks), serverIp.ToString(), (LogObject)objectType, (LogOp)op, path.ToString()));
                        continue;
                    }
                    if (result == -1)
                    {
                        // A new id range, or the first read: reading goes on from the id given back.
                        continue;
                    }
                }
                catch (Exception)
                {
                    // A failing handler or a missing library must not end the reader.
                }
                Thread.Sleep(500);
            }
        }

        private void Raise(DratavoEventLog _log)
        {
            if (OnNewLog != null)
            {
                OnNewLog(_log);
            }

            bool isDeleted = _log.Op == LogOp.Delete || _log.Op == LogOp.LocalDelete;
            switch (_log.LogObject)
            {
                case LogObject.BackupRoot:
                    if (RootEntryChanged != null)
                    {
                        RootEntryChanged(_log.Path, !File.Exists(_log.Path), isDeleted);
                    }
                    break;
                case LogObject.Folder:
                    if (FolderChanged != null)
                    {
                        FolderChanged(_log.Path, isDeleted);
                    }
                    break;
                case LogObject.File:
                    if (FileChanged != null)
                    {
                        FileChanged(_log.Path, isDeleted);
                    }
                    break;
            }
        }
    }
    #endregion
}
