using System;
using System.IO;
using System.Windows.Forms;

using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;
using dratavo.app.connection.manager;
using dratavo.app.ui;

namespace dratavo.app.connection
{
    /// <summary>
    /// Restore the files of a server backup set.
    /// </summary>
    public sealed class ServerBackupObjectRestoreContext
    {
        private DratavoClientConnection		Connection = null;
        private string                      ClientId = null;
        private BackupObjectRestoreSetInfo  RestoreSet = null;
        private DirectoryProgressInfo       mDirProgInfo = null;
        private FileRestoreContext          mFileRestoreContext = null;
        private DirectoryRestoreEventHandler mOnProgress = null;
        /// <summary>
        /// Bytes of all finished backup files; the current file's progress is added to it for
        /// reporting.
        /// </summary>
        private ulong                       TotalDataSent = 0;
        private ulong                       LastFileSize = 0;
        private bool                        CancelRestore = false;

        /// <summary>
        /// Event for directory restore progress.
        /// </summary>
        public event DirectoryRestoreEventHandler onProgress
        {
            add { lock(this) { this.mOnProgress += value; } }
            remove { lock(this) { this.mOnProgress -= value; } }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="aConnection">Connection to Dratavo server.</param>
        /// <param name="_clientId">Client ID.</param>
        /// <param name="_restoreSet">Backup set to be restored.</param>
        /// <param name="_destPath">Target directory path.</param>
        public ServerBackupObjectRestoreContext( DratavoClientConnection aConnection, string _clientId, BackupObjectRestoreSetInfo _restoreSet, string _destPath )
        {
            Connection = aConnection;
            ClientId = _clientId; 
            RestoreSet = _restoreSet;
            mDirProgInfo = new DirectoryProgressInfo(); 
            mDirProgInfo.Directory = string.Empty; 
            mDirProgInfo.DestDirectory = _destPath; 
            mDirProgInfo.ClientId = _clientId;
            mFileRestoreContext = new FileRestoreContext( aConnection, ClientId, string.Empty, 0, 0, string.Empty );
            mFileRestoreContext.onProgress += new FileRestoreEventHandler(FileRestoreProgress);
            TotalDataSent = 0; 
            LastFileSize = 0; 
            CancelRestore = false;
            mDirProgInfo.ErrorCode = FileDownloadError.NoError;
        }

        /// <summary>
        /// File restore progress event handler.
        /// </summary>
        /// <param name="aFileProgressInfo">File restore progress information.</param>
        /// <returns>True if user wants to cancel restore.</returns>
        private bool FileRestoreProgress( FileProgressInfo aFileProgressInfo )
        {
            LastFileSize = aFileProgressInfo.TotalSent;
            mDirProgInfo.TotalDataSent = TotalDataSent + LastFileSize;
            if( mOnProgress != null ) { CancelRestore = mOnProgress( aFileProgressInfo, mDirProgInfo ); }
            return CancelRestore;
		}

        /// <summary>
        /// creates the target folder
        /// </summary>
        /// <param name="_path">target folder path</param>
        private bool createTargetFolder( string _path )
        {
            // An existing file at the target path is replaced by a folder. A path with no
            // separator has to exist already.
            if(_path.IndexOf( Path.DirectorySeparatorChar ) >= 0) 
            {
                if(File.Exists(_path)) {File.Delete(_path);}

                if( !Directory.Exists( _path ) )
                {
                    try
                    {
                        Directory.CreateDirectory( _path );
                    }
                    catch
                    {
                        mDirProgInfo.ErrorCode = FileDownloadError.ReadOnlyMedia;
                        if( mOnProgress != null ) { mOnProgress( null, mDirProgInfo ); }
                        return false;
                    }
                }
            }
            else if( _path.Length > 0 && !Directory.Exists( _path + Path.DirectorySeparatorChar ) ) 
            { 
                mDirProgInfo.ErrorCode = FileDownloadError.MediaError;
                if( mOnProgress != null ) { mOnProgress( null, mDirProgInfo ); }

                return false; 
            }

            return true;
        }

        /// <summary>
        /// restore specified backup object, based on client id
        /// </summary>
        /// <param name="_clientId">client of file to be restored</param>
        /// <param name="_backupObject">backup object to restore</param>
        /// <param name="_targetPath">path to place the restored file</param>
        /// <param name="_fileName">name of the restored file</param>
        private bool restoreFile(string _clientId, ServerObjectBackupInfo _backupObject, string _targetPath, string _fileName )
        {           
            System.IO.FileInfo fileInfo = new System.IO.FileInfo( DratavoConnection.GetPath(_targetPath, _fileName));
            // Clears the read-only flag so the download can overwrite an existing file.
            if( fileInfo.Exists && ( fileInfo.Attributes & System.IO.FileAttributes.ReadOnly ) != 0 )
                fileInfo.Attributes = fileInfo.Attributes & (~System.IO.FileAttributes.ReadOnly);

            // Backup objects are fetched by object id, with an empty path and revision 0.
            mFileRestoreContext.Reset( _clientId, "", _backupObject.Id, 0, fileInfo.FullName );
            LastFileSize = 0;

            if( mFileRestoreContext.restore() ) { return true; }

            mDirProgInfo.TotalFilesSent++;
            TotalDataSent += LastFileSize;

            return false;
        }

        /// <summary>
        /// Restore the full, incremental and log backups of a backup set.
        /// </summary>
        /// <param name="_restoreSet">Backup set to be restored.</param>
        /// <param name="_targetPath">Target path of root folder.</param>
        /// <returns>True to abort further restore.</returns>
        private bool restoreBackup( BackupObjectRestoreSetInfo _restoreSet, string _targetPath )
        {
            //get target path for files
			string path = DratavoConnection.GetPath(_targetPath);
            
            //first make the target folder
            if(!createTargetFolder(_targetPath)) {return false;}
					
            mDirProgInfo.CurrentRestoreDirectory = path;

            // FileCount and TotalData come from the set itself, not from adding up what is
            // restored.
            mDirProgInfo.FileCount = _restoreSet.GetBackupsetFileCount();
            mDirProgInfo.FolderCount = 1;
            mDirProgInfo.TotalData = _restoreSet.GetDratavoBackupsetSize();
            // This has to run before the file name properties below are read, because it sets up
            // the names used to save each part.
            _restoreSet.InitializeRestoreFileName();

            // Order is full backup, then incrementals, then logs. Cancelling during any part stops
            // the rest.
            if(restoreFile(mDirProgInfo.ClientId, _restoreSet.FullBackup, path, _restoreSet.FullBackupFileName)) {return true;}

            for( int i = 0; i < _restoreSet.IncrementalBackup.Length; i++ )
            {
                if( restoreFile(mDirProgInfo.ClientId, _restoreSet.IncrementalBackup[i], path, _restoreSet.IncrementalBackupFileName[i] )) {return true;}
            }

            for( int i = 0; i < _restoreSet.LogBackup.Length; i++ )
            {
                if( restoreFile(mDirProgInfo.ClientId, _restoreSet.LogBackup[i], path, _restoreSet.LogBackupFileName[i] )) {return true;}
            }
            
            return false;
        }

        /// <summary>
        /// Restore the backup set.
        /// </summary>
        public void restore()
        {
            mDirProgInfo.FileCount = mDirProgInfo.FolderCount = 0;
            mDirProgInfo.TotalData = mDirProgInfo.TotalDataSent = 0;
            mDirProgInfo.TotalFilesSent = 0;
            mDirProgInfo.IsComplete = false;
            mDirProgInfo.CurrentRestoreDirectory = "";
            CancelRestore = false;

            // There is no admin or restricted-folder check for backup sets.
            restoreBackup( RestoreSet, mDirProgInfo.DestDirectory );
            
            mDirProgInfo.IsComplete = true;
            if( mOnProgress != null ) { mOnProgress( null, mDirProgInfo ); }			
        }
    }
}
