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
    public sealed class DirRestoreContext
    {
        /// <summary>
        /// Progress events are raised on the thread that calls restore(); cancellation is only
        /// observed when a handler returns true.
        /// </summary>
        private DratavoClientConnection	Connection = null;
        private DirectoryProgressInfo	mDirProgInfo = null;
        private FileRestoreContext		mFileRestoreContext = null;
        private DirectoryRestoreEventHandler mOnProgress = null;
        /// <summary>
        /// Bytes of all files that finished restoring; the current file's partial count is added on
        /// top when progress is reported.
        /// </summary>
        private ulong					TotalDataSent = 0;
        private ulong					LastFileSize = 0;
        private bool					CancelRestore = false;

        /// <summary>
        /// Folder node of RestoreSet node.
        /// </summary>
        private sealed class Folder
        {
            /// <summary>
            /// Empty folder array
            /// </summary>
            public static readonly Folder[] m_EmptySet = new Folder[0];
            /// <summary>
            /// Single empty folder
            /// </summary>
            public static readonly Folder m_Empty = new Folder( null, null, null );

            /// <summary>
            /// Folder name.
            /// </summary>
            public string Name = null;
            /// <summary>
            /// Array of Relative file name(s).
            /// </summary>
            public string[] Files = null;
            /// <summary>
            /// Array of Relative directory name(s).
            /// </summary>
            public Folder[] Folders = null;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="_name">Folder name.</param>
            /// <param name="_files">Relative file name(s).</param>
            /// <param name="_folders">Relative directory name(s).</param>
            public Folder( string _name, string[] _files, Folder[] _folders )
            {
                // Nulls are replaced with empty values so the walk can read Length without null
                // checks.
                this.Name = ( _name == null ? "" : _name );
                this.Files = ( _files == null ? new string[0] : _files );
                this.Folders = ( _folders == null ? m_EmptySet : _folders );
            }
        }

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
        /// <param name="aClientId">Client ID.</param>
        /// <param name="aSourcePath">Directory path on the server.</param>
        /// <param name="aDestPath">Target directory path.</param>
        public DirRestoreContext( DratavoClientConnection aConnection, string aClientId, string aSourcePath, string aDestPath )
        {
            Connection = aConnection;
            mDirProgInfo = new DirectoryProgressInfo();
            mDirProgInfo.ClientId = aClientId;
            mDirProgInfo.Directory = aSourcePath;
            mDirProgInfo.DestDirectory = aDestPath;
            // One file context is reused for every file; Reset points it at the next source and
            // target before each download.
            mFileRestoreContext = new FileRestoreContext( aConnection, aClientId, "", 0, 0, "" );
            mFileRestoreContext.onProgress += new FileRestoreEventHandler(FileRestoreProgress);
            TotalDataSent = LastFileSize = 0;
            CancelRestore = false;
            mDirProgInfo.ErrorCode = FileDownloadError.NoError;
        }

        /// <summary>
        /// Get folder from the server.
        /// </summary>
        /// <param name="_path">Folder to be retrieved.</param>
        private Folder GetFolder( string _path )
        {
            // Walks the server tree depth first and fills FileCount, FolderCount and TotalData as
            // it goes. Returns null once a progress handler asks to cancel, and the shared m_Empty
            // when the folder is missing or has nothing in it.
            int m;
            BackupFolderInfo f = Connection.GetFolder( mDirProgInfo.ClientId, _path );
            if( f == null || ( f.Files.Length == 0 && f.Folders.Length == 0 ) ) { return Folder.m_Empty; }
            // Starts from empty arrays so a folder holding only files, or only subfolders, still
            // has both arrays set.
            Folder folder = new Folder( _path, Folder.m_Empty.Files, Folder.m_EmptySet );
            if( f.Files.Length != 0 )
            {
                folder.Files = new string[f.Files.Length];
                for( m = 0; m < f.Files.Length; ++m )
                {
                    folder.Files[m] = f.Files[m].Name;
                    mDirProgInfo.TotalData += f.Files[m].FileSize;
                }
            }
            if( f.Folders.Length != 0 )
            {
                // At the top level the listing can contain an entry with an empty name or one that
                // starts with the non-file-system marker. That entry is removed, and only the
                // first such entry.
                if (_path.Length == 0 )
                {
                    for (m = 0; m < f.Folders.Length; ++m)
                    {
                        if (f.Folders[m].Name.Length <= 0 || f.Folders[m].Name[0] ==
                            ApplicationBackupItem.NonFileSystemPathRootCharIndicator)
                        {
                            // The array is rebuilt without the entry and the loop breaks, because
                            // the indexes after it have shifted.
                            ArrayList processedFolders = new ArrayList(f.Folders);
                            processedFolders.RemoveAt(m);
                            f.Folders = (BackupFolderInfo[])processedFolders.ToArray(typeof(BackupFolderInfo));
                            break;
                        }
                    }
                }

                folder.Folders = new Folder[f.Folders.Length];
                for( m = 0; m < f.Folders.Length; ++m )
                {
                    folder.Folders[m] = new Folder( f.Folders[m].Name, null, null );
                }
                string p = _path;
                for( m = 0; m < folder.Folders.Length; ++m )
                {
                    Folder tfolder = GetFolder( DratavoConnection.GetPath( p, folder.Folders[m].Name ) );
                    // A null result means cancellation deeper in the tree, so it is passed
                    // straight up without counting this level.
                    if( tfolder == null ) { return tfolder; }
                    folder.Folders[m].Files = tfolder.Files;
                    folder.Folders[m].Folders = tfolder.Folders;
                }
            }
            mDirProgInfo.FileCount += folder.Files.Length;
            mDirProgInfo.FolderCount += folder.Folders.Length;
            // Each folder reports once its subtree is finished. A true return from the handler
            // cancels the whole scan.
            if( mOnProgress != null && mOnProgress( null, mDirProgInfo ) ) { return null; }
            return folder;
        }

        /// <summary>
        /// Checks that a name received for a file or folder stays below the folder it is restored into.
        /// </summary>
        /// <param name="_name">File or folder name.</param>
        /// <returns>True if the name is neither rooted nor refers to a parent folder.</returns>
        private static bool IsLocalName( string _name )
        {
            // A null name is treated as local. Names starting with a separator or a drive letter,
            // such as "C:x", are rejected. So is any segment made only of dots and spaces with
            // length 2 or more, such as ".." or ". .".
            if( _name == null ) { return true; }
            if( _name.Length > 0 && ( _name[0] == Path.DirectorySeparatorChar || _name[0] == Path.AltDirectorySeparatorChar ) ) { return false; }
            if( _name.Length > 1 && _name[1] == Path.VolumeSeparatorChar ) { return false; }
            foreach( string segment in _name.Split( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) )
            {
                string s = segment.Trim();
                if( s.Length > 1 && s.TrimEnd( '.', ' ' ).Length == 0 ) { return false; }
            }
            return true;
        }

        /// <summary>
        /// File restore progress event handler.
        /// </summary>
        /// <param name="aFileProgressInfo">File restore progress information.</param>
        /// <returns>True if user wants to cancel restore.</returns>
        private bool FileRestoreProgress( FileProgressInfo aFileProgressInfo )
        {
            // TotalSent is the running count for the current file, so it replaces LastFileSize
            // rather than being added to it.
            LastFileSize = aFileProgressInfo.TotalSent;
            mDirProgInfo.TotalDataSent = TotalDataSent + LastFileSize;
            if( mOnProgress != null ) { CancelRestore = mOnProgress( aFileProgressInfo, mDirProgInfo ); }
            return CancelRestore;
		}

        /// <summary>
        /// Restore the files in a Dratavo folder with pre-retrieved folder structure.
        /// </summary>
        /// <param name="_srcPath">Source folder path.</param>
        /// <param name="_targetPath">Target path of root folder.</param>
        /// <param name="_isRoot">True to restore the folder itself.</param>
        /// <param name="_folder">Root folder to be restored.</param>
        /// <returns>True to abort further restore.</returns>
        private bool restore( string _srcPath, string _targetPath, bool _isRoot, Folder _folder)
		{
			//handle the case of attempting to restore a folder with no files/folders
			//If this is the root folder of the Dratavo folder, just return immediately. In the case when the
			//larger directory contains files/subdirectories, the empty folder will
			//be restored by the recursion at the bottom of this method since there will be 0 files
			//and 0 directories for this folder, but will also cause a directory to be created.
            if(_isRoot && _folder.Files.Length == 0 && _folder.Folders.Length == 0) {return false;}

			//get source path for files
			//if we're doing root folder, just use the path on the server (e.g. first folder of path in the tree to expand from)
			//in all other cases, append the pathnames portion of the Dratavo folder path (represented by the _folder.Name (foo) in our _srcPath (root/c/foo) 
            string srcPath = _isRoot ? _srcPath : DratavoConnection.GetPath(_srcPath, _folder.Name);

			//calculate target path the same way we did source path above
            string path = _isRoot ? _targetPath : DratavoConnection.GetPath(_targetPath, _folder.Name);

			//if the length of the restore path is longer than the
			//maximum windows path allows, warn the user and ask if they would like to abort
			//the restore or skip this folder.
			//This needs to be handled separately from restoring a long document name as if the folder
			//name is too long, the file download will fail.
			if(path.Length > FileRestoreContext.MAX_PATH_LENGTH_WITHOUT_FILE)
			{
				// Yes skips this folder and keeps going, while No stops the whole restore. 247
				// characters leaves room below the system path limit for the file names inside.
				DialogResult res = MessageBox.Show("The restore path of this folder would exceed the maximum path length allowed by the system. This folder cannot be restored:\n\n" + path + "\n\nContinue restoring other folders? Answer Yes to continue, No to cancel restore." 
					, Application.CompanyName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

				if(res == DialogResult.Yes)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		
            // A path with no separator, such as a bare drive or a relative name, is never created.
            // It has to exist already, or the restore stops.
            if(path.IndexOf( Path.DirectorySeparatorChar ) >= 0) 
            {
				//handle the case when the directory is actually already a file - this occurs when a file with the root path
				//we're restoring exists - delete it and create a directory in its place.
                if(File.Exists(path)) {File.Delete(path);}

                if( !Directory.Exists( path ) )
                {
                    try
                    {
                        Directory.CreateDirectory( path );
                    }
                    catch
                    {
                        // Any failure to create the folder is reported as read-only media. Only
                        // this folder is skipped; the rest of the restore continues.
                        mDirProgInfo.ErrorCode = FileDownloadError.ReadOnlyMedia;
                        if( mOnProgress != null ) { mOnProgress( null, mDirProgInfo ); }
                        return false;
                    }
                }
            }
            else if( path.Length > 0 && !Directory.Exists( path + Path.DirectorySeparatorChar ) ) { return true; }
            // For a non-root folder, the directory is still created above even when it is empty,
            // so empty folders come back as well.
            if( _folder.Files.Length == 0 && _folder.Folders.Length == 0 ) { return false; }
            mDirProgInfo.CurrentRestoreDirectory = path;
            for( int m = 0; m < _folder.Files.Length; ++m )
            {
                // File and folder names come from the server and are skipped if they would land
                // outside the target folder.
                if( !IsLocalName( _folder.Files[m] ) ) { continue; }
                string dstPath = DratavoConnection.GetPath(path, _folder.Files[m]);
                mFileRestoreContext.Reset( mDirProgInfo.ClientId, DratavoConnection.GetPath(srcPath, _folder.Files[m]), 0, 0, dstPath );
                LastFileSize = 0;
                // A true return means the user cancelled during this file, so the rest of the
                // restore stops.
                if( mFileRestoreContext.restore() ) { return true; }
                mDirProgInfo.TotalFilesSent++;
                // LastFileSize now holds the last byte count reported for the finished file.
                TotalDataSent += LastFileSize;
            }
            for( int m = 0; m < _folder.Folders.Length; ++m )
            {
                // Below a restore of everything (no target) stand the drive roots themselves.
                if( path.Length > 0 && !IsLocalName( _folder.Folders[m].Name ) ) { continue; }
                if( restore( srcPath, path, false, _folder.Folders[m] ) ) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Restore the files in a Dratavo directory (folder).
        /// </summary>
        public void restore()
        {
            // All counters are cleared so the same context can be restored more than once.
            mDirProgInfo.FileCount = mDirProgInfo.FolderCount = 0;
            mDirProgInfo.TotalData = mDirProgInfo.TotalDataSent = 0;
            mDirProgInfo.TotalFilesSent = 0;
            mDirProgInfo.IsComplete = false;
            mDirProgInfo.CurrentRestoreDirectory = "";
            CancelRestore = false;

            // if user is not admin, disallow if the directory being restored is part
            // of a restricted folder
            if (!Connection.IsAdmin && ClientUtility.isFolderRestricted(mDirProgInfo.Directory) )
            {
                // The restriction check uses the server source folder, and only non-administrators
                // are blocked.
                UIManager.DisplayErrorMessage(null,DratavoErrorCode.ERR_EXC_PRIVILEGE, mDirProgInfo.Directory );
            }
            else
            {
                Folder folder = GetFolder( mDirProgInfo.Directory );
                // A null folder means the user cancelled during the scan, so nothing is written.
                if( folder != null ) { restore( mDirProgInfo.Directory, mDirProgInfo.DestDirectory, true, folder ); }
            }
            // The final event is always raised, even after cancellation or denial, so listeners
            // can close their progress display.
            mDirProgInfo.IsComplete = true;
            if( mOnProgress != null ) { mOnProgress( null, mDirProgInfo ); }			
        }
    }
}
