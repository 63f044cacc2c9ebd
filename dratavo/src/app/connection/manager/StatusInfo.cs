/*
 * Carries a device name and current and total counts of backup and offsite files; the constructor
 * starts with an empty name and all counts at zero.
 */
namespace dratavo.app.connection.manager
{
    #region Status definitions

    #region Status

    public class StatusInfo
    {
        public string DratavoDeviceName;
        public ulong CurrentBackupFiles;
        public ulong TotalBackupFiles;
        public ulong CurrentOffsiteFiles;
        public ulong TotalOffsiteFiles;

        public StatusInfo()
        {
            DratavoDeviceName = "";
            CurrentBackupFiles = 0;
            TotalBackupFiles = 0;
            CurrentOffsiteFiles = 0;
            TotalOffsiteFiles = 0;
        }
    }
    #endregion
    #endregion	// Status definitions
}
