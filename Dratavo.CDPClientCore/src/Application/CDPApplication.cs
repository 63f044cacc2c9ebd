using System;
using Dratavo.CDPClientCore;

namespace Dratavo.CDPClientCore.Application
{
    #region RestoreBackupObjectProgress
    /// <summary>
    /// Return false to stop the restore. This delegate shares its name with the one in
    /// Dratavo.CDPClientCore but takes a backup object rather than an archive name, so callers
    /// must pick the namespace explicitly.
    /// </summary>
    public delegate bool RestoreBackupObjectProgress(ServerObjectBackupInfo _object, int _objectIndex, int _totalObjects,
        string _description, UInt64 _restored, UInt64 _restoreSize);
    #endregion

    #region ServerAppStatus
    /// <summary>
    /// Define server-type of Dratavo based application's status
    /// </summary>
    public enum ServerAppStatus : byte
    {
        /// <summary>
        /// Zero is the default, so an unset status reads as Unknown.
        /// </summary>
        Unknown			= 0,
        DoesNotExist	= 1,
        Offline			= 2,
        /// <summary>
        /// Byte values may be stored or sent, so keep existing numbers when adding states.
        /// </summary>
        Online			= 3,
    }
    #endregion
}
