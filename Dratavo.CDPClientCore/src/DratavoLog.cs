using System;

namespace Dratavo.CDPClientCore
{
    #region DratavoLog
    /// <summary>
    /// Counters of the local agent's log.
    /// </summary>
    public static class DratavoLog
    {
        /// <summary>
        /// Grows each time the backup roots change; pollers compare two values.
        /// </summary>
        public static UInt64 GetSystemRootChangeEventCount()
        {
            return LibraryWrap.GetRootChangeEventCount();
        }

        /// <summary>
        /// The number of files waiting to be uploaded to the server's offsite server.
        /// </summary>
        public static UInt64 GetPendingFilesCount(string _serverId)
        {
            return LibraryWrap.GetPendingFilesCountW_(_serverId);
        }
    }
    #endregion
}
