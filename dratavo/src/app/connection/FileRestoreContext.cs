/*
 * Restores one backed-up file revision to a local path and reports progress through a single
 * shared FileProgressInfo. restore checks the destination length, asking through a dialog when it
 * is too long, and checks folder privilege, then loops over attempts. Each attempt clears a
 * read-only flag, creates the parent folder, sends a start notice and calls Connection.RestoreFile
 * with RestoreProgress as its callback. CancelRestore is shared by restore, RestoreProgress and
 * onError, and its final value is what restore returns. Reset lets one context be reused for
 * another file.
 */
using System;
using System.IO;

using Dratavo.CDPClientCore;
using dratavo.app.connection.manager;

namespace dratavo.app.connection
{
    #region File Restore

    public sealed class FileRestoreContext
    {
        /// <summary>
        /// Path length limits. restore compares FileDest only against MAX_PATH_LENGTH, so a
        /// 260-character destination is the shortest that triggers the dialog.
        /// </summary>
        public const int MAX_PATH_LENGTH_WITHOUT_FILE = 247;
        public const int MAX_PATH_LENGTH = 259;
      
        private DratavoClientConnection Connection;
        private ulong FileID;
        private ulong RevisionID;
        /// <summary>
        /// One instance is mutated in place for every notice, so handlers always receive the same
        /// object with its fields overwritten.
        /// </summary>
        private FileProgressInfo ProgressInfo;
        /// <summary>
        /// Set by a handler's return value, by onError, by the dialog's Cancel or by a failed
        /// attempt; restore returns it.
        /// </summary>
        private bool CancelRestore;
        /// <summary>
        /// Once the dialog sets it, it stays set for the life of the context, because Reset does
        /// not clear it.
        /// </summary>
        private bool SkipAll;
        private FileRestoreEventHandler ProgressHandler;

        // === events ===
        public event FileRestoreEventHandler onProgress
        {
            // Marked Synchronized, so these accessors lock on the instance and handlers added from
            // different threads are combined one at a time.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { ProgressHandler += value; }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { ProgressHandler -= value; }
        }

        public ulong FileId
        {
            get { return FileID; }
        }
        public ulong RevisionId
        {
            get { return RevisionID; }
        }
        public string FilePath
        {
            get { return ProgressInfo.FilePath; }
        }
        public FileRestoreContext(
                          DratavoClientConnection aConnection, string aClientId, string aFilePath,
                          ulong aFileID, ulong aRevisionID,string aDestPath
                          )
        {
            Connection = aConnection;
            FileID = aFileID;
            RevisionID = aRevisionID;
            CancelRestore = false;
            SkipAll = false;
            ProgressInfo = new FileProgressInfo();
            ProgressInfo.ClientId = aClientId;
            ProgressInfo.FilePath = aFilePath;
            ProgressInfo.FileDest = aDestPath;
            ProgressInfo.ErrorCode = FileDownloadError.NoError;
        }

        /// <summary>
        /// Reuses the context for another file while keeping its handlers and SkipAll; only the
        /// IDs, paths, cancel flag and error code are renewed.
        /// </summary>
        internal void Reset(string aClientId, string aFilePath, ulong aFileID, ulong aRevisionID, string aDestPath)
        {
            RevisionID = aRevisionID;
            FileID = aFileID;
            CancelRestore = false;
            ProgressInfo.ClientId = aClientId;
            ProgressInfo.FilePath = aFilePath;
            ProgressInfo.FileDest = aDestPath;
            ProgressInfo.ErrorCode = FileDownloadError.NoError;
        }

        /// <summary>
        /// Callback handed to RestoreFile. It marks the file complete when the restored size equals
        /// the file size, e.g. 4096 of 4096. With no handler it returns CancelRestore unchanged, so
        /// an earlier onError still reports a cancel.
        /// </summary>
        private bool RestoreProgress(ulong _fileSize, ulong _restoredSize)
        {
            ProgressInfo.FileSize = _fileSize;
            ProgressInfo.TotalSent = _restoredSize;
            ProgressInfo.IsComplete = (_restoredSize == _fileSize);
            if (ProgressHandler != null)
            {
                CancelRestore = ProgressHandler(ProgressInfo);
            }
            return CancelRestore;
        }
    
        /// <summary>
        /// Subscribed to Connection.OnError only while an attempt runs; any reported error makes
        /// that attempt count as cancelled.
        /// </summary>
        private void onError(string _message)
        {
            CancelRestore = true;
        }
        /// <summary>
        /// Returns true after a cancel or after a failure that is not retried. Returns false when
        /// the file is skipped, is blocked by the privilege check, or finishes without a cancel.
        /// </summary>
        public bool restore()
        {
            CancelRestore = false;
            if (ProgressInfo.FileDest.Length > MAX_PATH_LENGTH)
            {
                if (SkipAll) return false;
                dratavo.app.ui.arch.connection.RestorePathLengthDialog dlg = new dratavo.app.ui.arch.connection.RestorePathLengthDialog(ProgressInfo.FileDest);
                dlg.ShowDialog();
                switch (dlg.Result)
                {
                    case dratavo.app.ui.arch.connection.RestorePathLengthDialog.RestorePathLengthResult.SkipFile:
                        return false;
                    case dratavo.app.ui.arch.connection.RestorePathLengthDialog.RestorePathLengthResult.SkipAll:
                        SkipAll = true;
                        return false;
                    // Cancel sets the flag and falls through to the privilege check. If that check
                    // passes, the attempt loop never starts and restore returns true.
                    case dratavo.app.ui.arch.connection.RestorePathLengthDialog.RestorePathLengthResult.Cancel:
                        CancelRestore = true;
                        break;
                }
            }

            // Applies when ClientUtility.isFolderRestricted reports the source FilePath on a
            // non-admin connection. The user sees an error, the handler gets a failure notice with
            // CreateFailed, and restore returns false whatever the handler answers.
            if (!Connection.IsAdmin && Dratavo.CDPClientCore.ClientUtility.isFolderRestricted(ProgressInfo.FilePath))
            {
                dratavo.app.ui.UIManager.DisplayErrorMessage(null, DratavoErrorCode.ERR_EXC_PRIVILEGE, ProgressInfo.FilePath);
                // FileSize and TotalSent both set to ulong.MaxValue is how this code marks a
                // failure notice, as it does again after a failed attempt.
                ProgressInfo.FileSize = ulong.MaxValue;
                ProgressInfo.TotalSent = ulong.MaxValue;
                ProgressInfo.IsComplete = false;
                ProgressInfo.ErrorCode = FileDownloadError.CreateFailed;
                if (ProgressHandler != null)
                {
                    ProgressHandler(ProgressInfo);
                }
                return false;
            }

            // count tallies retries across attempts. retry is cleared at the top of each pass, and
            // only the catch block sets it again.
            bool retry = true;
            int count = 0;
            while (!CancelRestore && retry)
            {
                retry = false;
                // Clears the read-only attribute on an existing destination so the restore can
                // write over it.
                FileInfo finfo = new FileInfo(ProgressInfo.FileDest);
                if (finfo.Exists && (finfo.Attributes & FileAttributes.ReadOnly) != 0)
                {
                 finfo.Attributes &= ~FileAttributes.ReadOnly;
                } 
                // Subscribed on each pass and removed at its end. Removing a new delegate works
                // because delegates compare equal by target and method.
                Connection.OnError += new DratavoClientConnection.ErrorHandler(onError);

                if (!Directory.Exists(DratavoConnection.GetDirectoryName(ProgressInfo.FileDest)))
                {
                    Directory.CreateDirectory(DratavoConnection.GetDirectoryName(ProgressInfo.FileDest));
                }

                // Start notice: FileSize is ulong.MaxValue, TotalSent is 0 and the code is
                // NoError, which also clears an error left by a failed attempt. The handler's
                // answer can cancel before any data is fetched.
                if (ProgressHandler != null)
                {
                    ProgressInfo.FileSize = ulong.MaxValue;
                    ProgressInfo.TotalSent = 0;
                    ProgressInfo.IsComplete = false;
                    ProgressInfo.ErrorCode = FileDownloadError.NoError;
                    CancelRestore = ProgressHandler(ProgressInfo);
                }

                try
                {
                    // Files from another client are never restored here; the loop ends with no
                    // error. A cancel from the start notice restores nothing.
                    if (!CancelRestore && Connection.IsLocalClient(ProgressInfo.ClientId))
                    {
                        Connection.RestoreFile(ProgressInfo.FilePath, FileID, RevisionID, ProgressInfo.FileDest, RestoreProgress);
                    }
                }
                catch (System.Exception e)
                {
                    // Every exception ends the attempt as cancelled with Unknown, unless a known
                    // Dratavo error code or message prefix below maps it to a more specific code.
                    CancelRestore = true;
                    ProgressInfo.ErrorCode = FileDownloadError.Unknown;
                    if (e is DratavoException)
                    {
                        DratavoException le = (DratavoException)e;
                        if (le.ErrorCode == DratavoErrorCode.ERR_FILE_CREATE_FAILED)
                            ProgressInfo.ErrorCode = FileDownloadError.CreateFailed;
                        else if (le.ErrorCode == DratavoErrorCode.ERR_FILE_DOWNLOAD_TRANSMISSIONERROR)
                            ProgressInfo.ErrorCode = FileDownloadError.TransmissionError;
                        else if (le.ErrorCode == DratavoErrorCode.ERR_DISKFULL)
                            ProgressInfo.ErrorCode = FileDownloadError.DiskSpaceFull;
                        else if (le.ErrorCode == DratavoErrorCode.ERR_FILEINUSE)
                            ProgressInfo.ErrorCode = FileDownloadError.InUse;
                        else if (le.ErrorCode == DratavoErrorCode.ERR_FILE_DOWNLOAD_CANCELLED)
                            ProgressInfo.ErrorCode = FileDownloadError.Cancelled;
                        else if (le.ErrorCode == DratavoErrorCode.ERR_FILE_DOWNLOAD_READONLYMEDIA)
                            ProgressInfo.ErrorCode = FileDownloadError.ReadOnlyMedia;
                        else if (le.ErrorCode == DratavoErrorCode.ERR_FILE_DOWNLOAD_INVALIDFOLDER)
                            ProgressInfo.ErrorCode = FileDownloadError.InvalidFolder;
                        else if (le.ErrorCode == DratavoErrorCode.ERR_FILE_DOWNLOAD_INVALID_PATH)
                            ProgressInfo.ErrorCode = FileDownloadError.InvalidPath;
                        else if (le.ErrorCode == DratavoErrorCode.ERR_FILE_DOWNLOAD_MEDIAERROR)
                            ProgressInfo.ErrorCode = FileDownloadError.MediaError;
                        else if (le.Message.StartsWith("FileDownload_ServerFileInUse:"))
                            ProgressInfo.ErrorCode = FileDownloadError.ServerFileInUse;
                        else if (le.Message.StartsWith("FileDownload_ServerError:"))
                            ProgressInfo.ErrorCode = FileDownloadError.ServerError;


                        // Only a bad response or a broken connection is retried. Up to 3 retries,
                        // for 4 attempts in all, and only while the connection still reports
                        // itself established. A planned retry clears CancelRestore, set above.
                        if (le.ErrorCode == DratavoErrorCode.ERR_STREAMCORRUPT ||
                            le.ErrorCode == DratavoErrorCode.ERR_EXC_CONNECTION)
                        {
                            // count is tested before it grows, so values 0, 1 and 2 allow a retry
                            // and the fourth failure sees 3 and stops. A connection that is not
                            // Open ends retrying at once.
                            if (count++ < 3)
                            {
                                if (Connection.GetConnectionState() == DratavoConnectionState.Open)
                                {
                                    retry = true;
                                    CancelRestore = false;
                                }
                            }
                        }
                    }
                    // A failure notice goes out only when no retry follows; a retried attempt
                    // starts again with a fresh start notice.
                    if (!retry && ProgressHandler != null)
                    {
                        ProgressInfo.FileSize = ulong.MaxValue;
                        ProgressInfo.TotalSent = ulong.MaxValue;
                        ProgressInfo.IsComplete = false;
                        ProgressHandler(ProgressInfo);
                    }
                }

                Connection.OnError -= new DratavoClientConnection.ErrorHandler(onError);
            }
            return CancelRestore;
        }
    }
    #endregion
}
