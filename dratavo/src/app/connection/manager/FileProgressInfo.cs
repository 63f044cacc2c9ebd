/*
 * Mutable progress records handed to restore handlers: FileProgressInfo covers one file, and
 * DirectoryProgressInfo covers a folder with file, folder and data totals.
 */
using System;

namespace dratavo.app.connection.manager
{
    #region File and Restore definitions

    #region Progress Objects

    public sealed class FileProgressInfo
    {
        public string ClientId;
        public string FilePath;
        public string FileDest;
        public ulong TotalSent;
        /// <summary>
        /// FileRestoreContext puts ulong.MaxValue here in its start and failure notices, so in
        /// those notices it is not a size.
        /// </summary>
        public ulong FileSize;
        public bool IsComplete;
        public FileDownloadError ErrorCode;

        public FileProgressInfo()
        {
        }
    }
    public sealed class DirectoryProgressInfo
    {
        public string ClientId;
        public string Directory;
        public string DestDirectory;
        public int FileCount;
        public int FolderCount;
        public ulong TotalData;
        public int TotalFilesSent;
        public ulong TotalDataSent;
        public string CurrentRestoreDirectory;
        public bool IsComplete;
        public FileDownloadError ErrorCode;

        public DirectoryProgressInfo()
        {
        }
    }

    #endregion	// Progress Objects
    #endregion	// File and Restore definitions
}
