/*
 * Adapts a deletion callback to a BackupRootDeleteEventHandler, passing CDPResource.File with the
 * path and counts; it returns false when no handler is set.
 */
using Dratavo.CDPClientCore;

namespace dratavo.app.connection.manager
{
    #region File deletion progress

    internal sealed class FileProgress
    {
        private BackupRootDeleteEventHandler ProgressEvent;

        public FileProgress(BackupRootDeleteEventHandler _progressEvent)
        {
            ProgressEvent = _progressEvent;
        }

        public bool FileDeletionEvent(string _filePath, uint _deletedFiles, uint _total)
        {
            // Counts above int.MaxValue turn negative in the cast.
            return ProgressEvent != null && ProgressEvent(CDPResource.File, _filePath, (int)_deletedFiles, (int)_total);
        }
    }

    #endregion	// File deletion progress
}
