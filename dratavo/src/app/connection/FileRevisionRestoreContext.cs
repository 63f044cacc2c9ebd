using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;

using Dratavo.CDPClientCore;
using dratavo.app.connection.manager;
using dratavo.app.ui;

namespace dratavo.app.connection
{
    /// <summary>
    /// Restore the files in a folder.
    /// </summary>
    public sealed class FileRevisionRestoreContext
    {
		/// <summary>
		/// reference to client connection object
		/// </summary>
        private DratavoClientConnection	Connection = null;

		/// <summary>
		/// Dratavo client id
		/// </summary>
        private string					ClientId = null;

		/// <summary>
		///  however many files the user has decided to restore
		/// </summary>
        private ArrayList				FileList = null;
        private DirectoryProgressInfo	mDirProgInfo = null;
        private FileRestoreContext		mFileRestoreContext = null;
        private DirectoryRestoreEventHandler mOnProgress = null;
        /// <summary>
        /// Bytes of all fully restored revisions; the current revision's progress is added to it
        /// for reporting.
        /// </summary>
        private ulong					TotalDataSent = 0;
        private ulong					LastFileSize = 0;
        private bool					CancelRestore = false;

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
        /// <param name="_fileList">Files (with their revisions) to be restored.</param>
        /// <param name="_destPath">Target directory path.</param>
        public FileRevisionRestoreContext( DratavoClientConnection aConnection, string _clientId, ArrayList _fileList, string _destPath )
        {
            Connection = aConnection;
            ClientId = _clientId; 
            FileList = _fileList;
            mDirProgInfo = new DirectoryProgressInfo(); 
            mDirProgInfo.Directory = string.Empty; 
            mDirProgInfo.DestDirectory = _destPath; 
            mDirProgInfo.ClientId = _clientId;
            mFileRestoreContext = new FileRestoreContext( aConnection, ClientId, string.Empty, 0, 0, _destPath );
            mFileRestoreContext.onProgress += new FileRestoreEventHandler(FileRestoreProgress);
            TotalDataSent = LastFileSize = 0; 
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
		/// checks whether a name or relative path contains a segment referring to a parent folder
		/// </summary>
		/// <param name="_name">name or relative path</param>
        private static bool HasParentSegment( string _name )
        {
            // A null path has no parent segment. A segment of two or more dots and spaces, such as
            // "..", counts as one.
            if( _name == null ) { return false; }
            foreach( string segment in _name.Split( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) )
            {
                string s = segment.Trim();
                if( s.Length > 1 && s.TrimEnd( '.', ' ' ).Length == 0 ) { return true; }
            }
            return false;
        }

		/// <summary>
		/// checks that a file name stays inside the folder it is restored into
		/// </summary>
		/// <param name="_name">file name</param>
        private static bool IsLocalName( string _name )
        {
            // Rejects rooted names and drive-qualified names before checking the segments.
            if( _name == null ) { return true; }
            if( _name.Length > 0 && ( _name[0] == Path.DirectorySeparatorChar || _name[0] == Path.AltDirectorySeparatorChar ) ) { return false; }
            if( _name.Length > 1 && _name[1] == Path.VolumeSeparatorChar ) { return false; }
            return !HasParentSegment( _name );
        }

		/// <summary>
		/// creates the target folder
		/// </summary>
		/// <param name="_path">target folder path</param>
        private bool createTargetFolder( string _path )
        {
            // Same rules as folder restore: an existing file at the target path is deleted, and a
            // path without a separator has to exist already.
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
				// In this case the error is reported as a media error and the restore does not go
				// on.
				mDirProgInfo.ErrorCode = FileDownloadError.MediaError;
                if( mOnProgress != null ) { mOnProgress( null, mDirProgInfo ); }
				
				return false; 
			}

			return true;
		}

		/// <summary>
		/// restore specified revision, based on client id
		/// </summary>
		/// <param name="_clientId">client of file to be restored</param>
		/// <param name="_file">file the revision belongs to</param>
		/// <param name="_revision">revision to restore</param>
		/// <param name="_targetPath">path to place the restored file</param>
		/// <param name="_fileName">name of the restored file</param>
		private bool restoreFile(string _clientId, FileAllVer _file, FileRevisionInfo _revision, string _targetPath, string _fileName )
		{           
            // A read-only file at the target is made writable first, so the download can overwrite
            // it.
            System.IO.FileInfo fileInfo = new System.IO.FileInfo( DratavoConnection.GetPath(_targetPath, _fileName));
            if( fileInfo.Exists && ( fileInfo.Attributes & System.IO.FileAttributes.ReadOnly ) != 0 )
				fileInfo.Attributes = fileInfo.Attributes & (~System.IO.FileAttributes.ReadOnly);

            // The shared context is pointed at this file's path and id, its revision and target.
            mFileRestoreContext.Reset( _clientId, DratavoConnection.GetPath(_file.Path, _file.Name), _file.FileId, _revision.RevisionId, fileInfo.FullName );
            LastFileSize = 0;

            if( mFileRestoreContext.restore() ) { return true; }

            mDirProgInfo.TotalFilesSent++;
            TotalDataSent += LastFileSize;

            return false;
		}

        /// <summary>
        /// Restore the selected file revisions.
        /// </summary>
        /// <param name="_fileList">Files to be restored.</param>
        /// <param name="_targetPath">Target path of root folder.</param>
        /// <returns>True to abort further restore.</returns>
        private bool restoreBackup( ArrayList _fileList, string _targetPath )
        {
            //get target path for files
            string path = DratavoConnection.GetPath(_targetPath);

			//first make the target folder
			if(!createTargetFolder(_targetPath)) {return false;}

			// GetPath is called with the target alone; its result is the prefix that each file's
			// RelPath is appended to.
			mDirProgInfo.CurrentRestoreDirectory = path;

			//now offically set counts and directory for progress bar - only restoring a single folder
			mDirProgInfo.FolderCount = 1;

			//count up files to be restored
			foreach(FileAllVer _fileInfo in _fileList)
			{
				// Totals cover every revision of every file, including files that are skipped
				// further down for unsafe names.
				mDirProgInfo.FileCount += _fileInfo.Revisions.Length;

				foreach(FileRevisionInfo fri in _fileInfo.Revisions)
				{
					mDirProgInfo.TotalData += fri.FilePropertyInfo.fileSize;
				}
			}

			string _fileName;
			foreach(FileAllVer file in _fileList)
			{
				// Both the name and the relative path come from the server. A file is skipped if
				// either could escape the target folder.
				if(!IsLocalName(file.Name) || HasParentSegment(file.RelPath)) {continue;}

				for(int i = 0; i < file.Revisions.Length; i++)
				{
					_fileName = file.Name;
					
					//don't modify the original file name if we're restoring the latest rev
					//of a file.
					if(i < (file.Revisions.Length - 1))
					{
						string revisionTimeStamp = file.Revisions[i].FilePropertyInfo.lastModifiedDateTime.ToString("yyyy-MM-dd_HHmmss");
						_fileName = Path.GetFileNameWithoutExtension(file.Name) + "_" + revisionTimeStamp + Path.GetExtension(file.Name);
					}
					
					//restore file passing in list of revisions, clientid, and target path
					if(restoreFile(mDirProgInfo.ClientId, file, file.Revisions[i], path + file.RelPath, _fileName))
					{
						// The user cancelled, so the remaining files and revisions are not
						// restored.
						return true;
					}
				}
			}
			return false;
        }

        /// <summary>
        /// Restore the selected file revisions.
        /// </summary>
        public void restore()
        {
            mDirProgInfo.FileCount = mDirProgInfo.FolderCount = 0;
            mDirProgInfo.TotalData = mDirProgInfo.TotalDataSent = 0;
            mDirProgInfo.TotalFilesSent = 0;
            mDirProgInfo.IsComplete = false;
            mDirProgInfo.CurrentRestoreDirectory = "";
            CancelRestore = false;

            // if user is not admin, disallow if the target directory is part
            // of a restricted folder
            if (!Connection.IsAdmin && ClientUtility.isFolderRestricted(mDirProgInfo.DestDirectory) )
            {
                // Here the restriction check applies to the local destination, not to a server
                // folder.
                UIManager.DisplayErrorMessage(null,DratavoErrorCode.ERR_EXC_PRIVILEGE, mDirProgInfo.DestDirectory );
            }
            else
            {
                restoreBackup(FileList, mDirProgInfo.DestDirectory );
            }
            mDirProgInfo.IsComplete = true;
            if( mOnProgress != null ) { mOnProgress( null, mDirProgInfo ); }			
        }
    }
}
