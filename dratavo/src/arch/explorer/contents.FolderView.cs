using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using dratavo.arch.lang;
using dratavo.arch.ui;
using dratavo.app.ui;
using System.Data;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using Dratavo.CDPClientCore;

namespace dratavo.arch.explorer
{		
	/// <summary>
	/// View of a single backed up folder with its subfolders and files
	/// </summary>
	public class FolderView : BaseExplorerView
	{				
		public string FOLDER_INFO;					
		public string POLICY_INFO;
		protected BackupDir mBackupDir;
		
		private string mPath;                
		private bool mRootState;

		private ArrayList mDirList;

		private string mClient;

		public static int FOLDER_IMAGE_INDEX = 8;	
		public static int FOLDER_IMAGE_DELETED_INDEX = 14;	
		public static int ROOT_IMAGE_INDEX = 10;	
		public static int ROOT_IMAGE_DELETED_INDEX = 14;	
		public static int ROOT_POLICY_IMAGE_INDEX = 22;	
			
		/// <summary>
		/// Constructor
		/// </summary>
		public FolderView(ExplorerView aParent) : base(aParent)
		{                        	
			FOLDER_INFO		  = CDPLang.GetCDPLang().GetString( "T1076", "Folder - Manage and Restore folder data" );			
			POLICY_INFO     = CDPLang.GetCDPLang().GetString( "T1077", "Policy Folder - This folder hsa been configured by the administrator." );
		}

		/// <summary>
		/// Set folder path, IsRootState (Root or child folder), and client
		/// </summary>
		public void init( BackupDir aBackupDir, string aPath, string aClient, bool isRoot)																																									
		{						
			mBackupDir = aBackupDir;
			mPath = aPath;			
			mClient = aClient;
			mRootState = isRoot;						
		}

		/// <summary>
        /// Full path of this folder
		/// </summary>
		/// <returns></returns>
		public override string getPath(){
			return mPath;
		}


		/// <summary>
		/// The the child+files list items
		/// </summary>
		/// <param name="aIconList">Icons</param>
		/// <returns></returns>
		public override ExplorerListViewItem[] getChildren( IconList aIconList)
		{													
			return buildChildren(getPath(), aIconList);
		}
		

		/// <summary>
		/// If this folder no longer exists, fire a view refresh
		/// </summary>
		/// <param name="aMessage">Refresh</param>
		/// <param name="aHint">Hint object</param>
		/// <returns>Does this folder exist</returns>
		public override bool exists(byte aMessage, object aHint )
		{
			// Only a view-removed message reports this folder as gone.
			if ( AppMonitor.ROOT_DIR_REMOVED == aMessage )
				return false;
			return true;
		}

		public override Control getDetailControl()
		{											
			string title = DirUtils.getLastDir(getPath()).ToUpper();

            CDPLang lang = CDPLang.GetCDPLang();
			if (mRootState ){
				if ( !mBackupDir.IsPolicyBased )
					mViewer.newInit(DratavoIcons.Items.RootFolderTitle, title, FOLDER_INFO, getPath() ) ;
				else
					mViewer.newInit(DratavoIcons.Items.RootFolderPolicyTitle, title, POLICY_INFO, getPath() ) ;
			}
			else
				mViewer.newInit(DratavoIcons.Items.FolderTitle,title,  FOLDER_INFO, getPath());

			// Policy folders never get management commands, even with local management on.
			if ( AppMonitor.getInstance().isLocalManagementEnabled() && !mBackupDir.IsPolicyBased  )
			{					
				if (mRootState )
					mViewer.addCommand(DratavoIcons.Items.RemoveFolder, lang.GetString("T1078", "Remove Folder"),			 new System.EventHandler(removeFolderClick),	 true );
				
				mViewer.addCommand(DratavoIcons.Items.RemoveMany, lang.GetString("T1068", "Remove Old Versions"),	new System.EventHandler(removeOldVersions),   true );

				AppMonitor.getInstance().isRemoteShareEnabled();

				if ( AppMonitor.getInstance().isOffsiteStorageEnabled() )
				{
					mViewer.addCommand(DratavoIcons.Items.BackupOffsite, lang.GetString("T1079", "Backup Offsite"),					 new System.EventHandler(backOffsiteClick),		  true );						
				}
				
				if ( !AppMonitor.getInstance().isAdminClient() && AppMonitor.getInstance().isLocalManagementEnabled()  )
				{
					mViewer.addCommand(DratavoIcons.Items.RemoveMany,   lang.GetString("T1073", "Remove Deleted Items") ,			 new System.EventHandler(removeDeletedItemClick),	 true );				
					// Restore Deleted Folder is enabled only when the folder no longer exists on
					// this disk.
					mViewer.addCommand(DratavoIcons.Items.RestoredDeletedFolder,   lang.GetString("T1080", "Restore Deleted Folder") ,			 new System.EventHandler(restoreDeletedFolderClick),	 !Directory.Exists( getPath() ) );				
				}				
			}					
							
			mViewer.addCommand(DratavoIcons.Items.SaveToLocation,  lang.GetString("T1081", "Save To Location")  ,  new System.EventHandler(saveToLocationClick)   , true );
			mViewer.addCommand(DratavoIcons.Items.Item, lang.GetString("T1082", "Properties"),					 	   new System.EventHandler(propertyClick) , true );
				
			return mViewer;
		}			

		/// <summary>
		/// The client this folder view belongs to
		/// </summary>
		/// <returns></returns>
		public string getCurrentClient()
		{
			return mClient;
		}

		/// <summary>
		/// Process refresh messages
		/// </summary>
		/// <param name="aMessage">Refresh</param>
		/// <param name="aHint">Hint obhect</param>
		/// <returns></returns>
		public override bool update( byte aMessage, object aHint )
		{					
			switch(aMessage){
				// A directory change refreshes this view only if checkDirectoryRefresh ties the
				// changed path to this folder.
				case AppMonitor.DIR_CHANGE            :return checkDirectoryRefresh(getPath(), (string)aHint );
				case AppMonitor.ROOT_DIR_REMOVED           :return true;
				case AppMonitor.APPLICATIONS_CHANGED             :return true;
				case AppMonitor.OFFSITE_CHANGED             :return true;
			}
			
			return false;
		}

		#region	  BaseExplorerView Overrides

		/// <summary>
		/// The dlist detail columns
		/// </summary>
		/// <returns></returns>
		public override ColumnHeader[] getListColumns()
		{
			CDPLang lang = CDPLang.GetCDPLang();
			ColumnHeader[] headerArray = new ColumnHeader[5];
			
			ColumnHeader column = new ColumnHeader();			
			column.Text      = lang.GetString("T1048", "Name");				
			column.TextAlign = HorizontalAlignment.Left;
			column.Width     = 200;
			headerArray[0]   = column;					
			
			ColumnHeader offsiteColumn = new ColumnHeader();			
			offsiteColumn.Text      = "Offsite";			
			offsiteColumn.TextAlign = HorizontalAlignment.Center;
			offsiteColumn.Width     = 50;
			headerArray[1] = offsiteColumn;								

			ColumnHeader sizeColumn = new ColumnHeader();
			sizeColumn.Text      = lang.GetString("T1062", "Size");			
			sizeColumn.TextAlign = HorizontalAlignment.Right;
			sizeColumn.Width     = 86;
			headerArray[2] = sizeColumn;							
			
			ColumnHeader typeColumn = new ColumnHeader();
			typeColumn.Text      = lang.GetString("T1083", "Type");		
			typeColumn.TextAlign = HorizontalAlignment.Left;
			typeColumn.Width     = 60;
			headerArray[3] = typeColumn;												
												   
			ColumnHeader createdColumn = new ColumnHeader();
			createdColumn.Text      = lang.GetString("T1064", "Date");		
			createdColumn.TextAlign = HorizontalAlignment.Left;
			createdColumn.Width     = 130;
			headerArray[4] = createdColumn;												

			return headerArray;
		}
		
		/// <summary>
		/// Set the sort behaviour
		/// </summary>
		/// <param name="listView"></param>
		/// <param name="subSortTextCol"></param>
		public override void setSortOptions( ListView listView, ref int subSortTextCol)
		{			
			listView.Sorting = SortOrder.None;
			listView.HeaderStyle = ColumnHeaderStyle.Clickable;
			subSortTextCol  = 0;			
		}

		/// <summary>
        /// Columns can sort their views in different ways.  Set the sort order for the different columns
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		public override ListViewSortType getSortType(int column)
		{			
			ListViewSortType retVal  = ListViewSortType.Text;
			
			// Column 2 sorts sizes with one unit and column 4 by date; unknown columns sort as
			// text.
			switch (column)
			{
				case 0 : retVal = ListViewSortType.Text; break;				
				case 3 : retVal = ListViewSortType.Text; break;				
				case 2 : retVal = ListViewSortType.SizeOneUnit; break;
				case 4 : retVal = ListViewSortType.Date; break;
				case 1 : retVal = ListViewSortType.Bool; break;
			}
			return retVal;
		}		
		#endregion 

		#region   Context Commands namely properties, restore folder, duplicate folder, remove folder, etc...

		/// <summary>
		/// Show the properties command
		/// </summary>
		private void propertyClick( Object sender, EventArgs e )
		{			
			FolderBackupCommand.getFolderProperties( getPath() );
		}

		/// <summary>
		/// Remove a folderg from the list of folders
		/// </summary>
		private void removeFolderClick( Object sender, EventArgs e )
		{
			FolderBackupCommand.removeDirectory( mBackupDir);			
		}

		/// <summary>
		/// Remove old file versions from this folder (all children recursively, include files)
		/// </summary>
		private void removeOldVersions( Object sender, EventArgs e )
		{
			FolderBackupCommand.trimDirectoryRevisions( getPath() );			
		}
						
		private void removeDeletedItemClick( Object sender, EventArgs e )
		{						
			// Removing deleted items leaves the folder's modified time unchanged, so the refresh
			// is sent by hand.
			FolderBackupCommand.removeDeletedFiles( getPath() );		
			//this explicitly refreshes just because the remove does not change last modified on the folder
			AppMonitor.getInstance().notifyViews(AppMonitor.DIR_CHANGE, getPath());		
		}											
			
		/// <summary>
		/// Helper to manage duplicate shares
		/// </summary>
		private void manageSharesClick( Object sender, EventArgs e )
		{						
			ContactShareCommands.manageShares( getPath() );					
		}	
		
		private void backOffsiteClick( Object sender, EventArgs e )
		{						
			FolderOffsiteCommand.setOffsiteStatus( getPath() );					
		}

		/// <summary>
		/// Restore the folder to a different location
		/// </summary>
		private void saveToLocationClick( Object sender, EventArgs e )
		{						
			RestoreCommand.restoreDirectoryToLocation( mClient, getPath() );					
		}

		private void restoreDeletedFolderClick( object sender, EventArgs e )
		{
			RestoreCommand.restoreDeletedDir(mClient, getPath());
		}

		#endregion

		/// <summary>
		/// Process refresh messages for folders: simple directory rename
		/// </summary>
		/// <param name="aAppPath">Subfolder path the 'old' name</param>
		/// <param name="aEventPath">Subfolder path with the 'new' name</param>
		/// <returns>Does the refresh apply</returns>
		private bool checkDirectoryRefresh(string aAppPath, string aEventPath)
		{						
			// Equal paths in any letter case match first; a compare where both are null also
			// counts as equal.
			if ( string.Compare(aAppPath, aEventPath, true) == 0  )
                return true;
			
			if (aAppPath == null || aEventPath == null )
				return false;

			aAppPath   = aAppPath.ToLower();
			aEventPath = aEventPath.ToLower();
								
			// A longer event path matches only when its direct parent is this folder; deeper paths
			// do not refresh.
			if ( aAppPath.Length < aEventPath.Length)
			{
				string parentEventDir = DirUtils.getParentDirectory(aEventPath);
					
				if (parentEventDir.Equals(aAppPath))
					return true;					
				
			}else if ( !Directory.Exists(aEventPath))
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
        /// Add a list of child directory structures to the FolderListViewItem which will display
        /// the subfolder; this is used when the user commands the folders to be displayed and not the files inside the folder
		/// </summary>		
		/// <param name="aPath">Folder path</param>
		/// <param name="aIconList">Folder icons</param>
		private void addDirs(string aMachineName, string aPath, IconList aIconList)
		{						
			DratavoClientConnection connection = DratavoConnectionManager.GetConnection();
			CaseInsensitiveComparer comp = new CaseInsensitiveComparer();			
			string[] dirArray = new string[0];			

            BackupDir[] directories = connection.GetDirectories(aMachineName, aPath);						

			if (directories.Length > 0)
			{
				dirArray = connection.GetOffsiteFolders();
				// Sorted with the same case-insensitive comparer the BinarySearch below relies on.
				Array.Sort(dirArray, null, 0, dirArray.Length, comp);
			}							
			DratavoConnectionManager.CloseConnection(connection);

			for (int i = 0; i < directories.Length; i++)
			{								
				BackupDir backupDir = directories[i];
				// The child path must be parent path plus name; the item and its later FolderView
				// use this full path, and the offsite lookup matches on it.
				string dir = aPath + Path.DirectorySeparatorChar + backupDir.Path;//      !-----IMPORTANT------!      //

				
				FolderListViewItem item = new FolderListViewItem();				
				item.init( aMachineName, backupDir, dir, FOLDER_IMAGE_INDEX, FOLDER_IMAGE_DELETED_INDEX,  (-1 < Array.BinarySearch(dirArray, dir, comp)), false );
				mDirList.Add(item);		
			}	
		}

		/// <summary>
        /// Add a list of child file structures to the FolderListViewItem which will display
        /// the files; this is used when the user commands the files to be displayed and not the subfolder inside the folder
		/// </summary>
		/// <param name="aPath">Folder path</param>
		/// <param name="aIconList">Folder icons</param>
		private void addFiles(string aMachineName, string aPath, IconList aIconList )
		{
			DratavoClientConnection connection = DratavoConnectionManager.GetConnection();                    
			BackupFile[] files = connection.GetFiles(aMachineName, aPath);

			DratavoConnectionManager.CloseConnection(connection);
						
			AppMonitor.getInstance().getExtenionFilters();

			for (int i = 0; i < files.Length; i++)
			{				
				BackupFile  record = files[i];				

				// Files with status FALSE_NEW_BACKUP are never listed.
				if ( record.SynchStatus != SynchStatus.FALSE_NEW_BACKUP ) 
				{									
					FileListViewItem item = new FileListViewItem();
					item.init(aPath, record, aIconList);
					mDirList.Add(item);
				}					
			}									
		}

		/// <summary>
		/// Individual files and folders are returned using one SQL query to optimize performance, since directory and files
		/// are always displayed together in tandem with one another
		/// 
		/// The files are sorted using the directory id.  The directory and its files are sorted then 
		/// searched using a binary search, which is much more optimize than the Find method include in ICollection (which uses a linear search).
		/// 
		/// This method adds directories and files together into a single ArrayList of DirectoryList object and BackupFile objects
		/// </summary>
		/// <param name="aPath">Folder path</param>
		/// <param name="aIconList">Icons</param>
		private void addDirsAndFiles( string aMachineName, string aPath, IconList aIconList )	
		{	
			DratavoClientConnection connection = DratavoConnectionManager.GetConnection();
			CaseInsensitiveComparer comp = new CaseInsensitiveComparer();						
			string[] dirArray = new string[0];						

			ulong dirId;	
			bool offsiteState = false;
			//Get the directory and files of the directory for this path.  
			//2 lower lever structures: used to determine offsite status and last modified
			ulong[] tmpSortDir = new ulong[0];
			byte[] tmpSortStatus = new byte[0];

            BackupFile[] files = null;
            BackupDir[] directories = connection.GetDirectories(aMachineName, aPath, out files, out dirId);
						
			//Get the list of offsited directories
			if  ( directories.Length > 0 || files.Length > 0 )
			{
				dirArray = connection.GetOffsiteFolders();
				Array.Sort(dirArray, null, 0, dirArray.Length, comp);
			}
						
			//loop thru parents to see if this is in a offsite folder			
			string checkPath = aPath;
			// Walks from this folder up through its parents; the folder counts as offsite if it or
			// any ancestor is in the list. A trailing separator is cut so the path matches the
			// stored form.
			do
			{
				if ( checkPath[ checkPath.Length-1] == Path.DirectorySeparatorChar  )
					checkPath = checkPath.Substring(0, checkPath.Length-1);
									
				offsiteState = -1 < Array.BinarySearch(dirArray, checkPath, comp);	
				
				checkPath = DratavoConnection.GetDirectoryName( checkPath );				
			}while ( !offsiteState && checkPath != null && checkPath.Length > 0);
				
						
			// Per-file offsite status is queried only for a known directory id with files, inside
			// an offsite tree.
			if ( dirId > 0 && files.Length > 0)			
			{												
				if (offsiteState)
				{
                    int i = 0;

                    //Don't query the offsite revisions table if the revision is not in synch OR if no revisions are marked for offsite storage,
                    //which is poential if the client has not created any revisions in their FOREVER POLICY FOLDERS
                    for (; i < files.Length && files[i].FileId == 0; i++);
					// Status per file: 1 when parentRevision is null, 3 when it equals the file's
					// newest revision, otherwise 2.
					DataTable dt = (i < files.Length) ? connection.GetRecordSet( "select fileId, CASE WHEN parentRevision IS NULL THEN 1 WHEN (parentRevision = (select max( revisionId ) from Revision where Revision.fileId = File.fileId)) THEN 3 ELSE 2 END as offsiteSynchStatus from File where directoryId = " + dirId.ToString(), "OffsiteFileSynchStatus" ) : null;

                    if ( dt != null && dt.Rows.Count > 0)
					{													
						//Create two arrays, a syncId array and a revisionArray
						tmpSortDir    = new ulong[ dt.Rows.Count ];
						tmpSortStatus = new byte[ dt.Rows.Count ];	

						for (i=0; i < tmpSortDir.Length; i++)
						{							
							tmpSortDir[i]    = (ulong)dt.Rows[i][0];
							tmpSortStatus[i] = (byte)(uint) dt.Rows[i][1];
						}			
						
						// The file ids are sorted with the statuses kept in step, so BinarySearch
						// below finds each file's status at the same index.
						Array.Sort( tmpSortDir, tmpSortStatus, 0, tmpSortDir.Length); 
					}											
				}
			}
																								
			DratavoConnectionManager.CloseConnection(connection);
            			
            for (int i = 0; i < directories.Length; i++)
			{
                BackupDir record = directories[i];				
				string dir = aPath + Path.DirectorySeparatorChar + record.Path;//IMPORTANT		we have to add the directory name to the folder path  for these to show up under this dir		
														//below we save dir as the subfolder listviewitem path (column 1 value)

				FolderListViewItem item = new FolderListViewItem();
				item.init( aMachineName, record, dir , FOLDER_IMAGE_INDEX, FOLDER_IMAGE_DELETED_INDEX, 
							(-1 < Array.BinarySearch(dirArray, dir, comp)), false );				

				//Folders are added to the list first but sorted distinctly from the files
				mDirList.Add(item);					
			}									
			
			AppMonitor.getInstance().getExtenionFilters();		
			for (int i = 0; i < files.Length; i++)
			{								
                BackupFile file = files[i];

				// Files with id 0, or no status data, get -1 and so status 0.
				int tmpSortIndex = (file.FileId > 0 && tmpSortDir.Length > 0 ) ? Array.BinarySearch( tmpSortDir, 0, tmpSortDir.Length, file.FileId ) : -1;
				//Revision with a null parent revision or a revision which has the parent set to zero have nothing to sych
				byte offsiteSynchValue = ( tmpSortIndex < 0 ) ? (byte)0 : tmpSortStatus[ tmpSortIndex ];
				// Status 0 or any value outside 1 to 3 means not marked for offsite.
				switch (offsiteSynchValue)
				{
					case 1 : file.OffsiteSynchStatus = BackupOffsiteSynchStatus.NoRevisionInOffsite  ;break;
					case 2 : file.OffsiteSynchStatus = BackupOffsiteSynchStatus.RevisionOutOfSynch   ;break;
					case 3 : file.OffsiteSynchStatus = BackupOffsiteSynchStatus.RevisionInSynch      ;break;
                    default: file.OffsiteSynchStatus = BackupOffsiteSynchStatus.NotMarkedForOffsite  ;break;
				}
				
				if (file.SynchStatus != SynchStatus.FALSE_NEW_BACKUP ) 
				{
					FileListViewItem item = new FileListViewItem();	
					item.init(aPath, file, aIconList);	
					mDirList.Add(item);
				}				
			}						
		}
		
		/// <summary>
        /// Staic method which parses get the extension from the filename
		/// </summary>
		/// <param name="aFileName">Filename</param>
		/// <returns>Extension</returns>		
		private string getExtension(string aFileName)
		{
			// Example: "report.txt" gives ".TXT", then "TXT"; a bare "." stays as is since its
			// length is not over 2.
			FileInfo file = new FileInfo(aFileName);			
			string ext = file.Extension.ToUpper();

			int dotIndex = ext.IndexOf(".");			
			if (dotIndex != -1 && ext.Length > 2)
			{			
				ext = ext.Substring(1);
			}
			
			return ext;
		}
        
		/// <summary>
        /// Due to the architecture of Dratavo, folder, subfolders and files all display in the same tree, with 
        /// FolderBackupView as the root foldetr and the individual folders are FolderView
        /// 
        /// the FolderView asks the parent if it is in files state
		/// </summary>
		/// <returns>Files visible</returns>
		private bool filesVisibleState()
		{
			// Walks up the parents to the nearest FolderBackupView; with none, files are shown.
			ExplorerView currentParent = getParent();
			FolderBackupView folderRootView = null;

			while ( currentParent != null )
			{
				if  ( currentParent is FolderBackupView )
				{
					folderRootView = ( FolderBackupView ) currentParent;
					break;
				}
				currentParent = currentParent.getParent();
			}
			
			if ( folderRootView == null )
				return true;

			return folderRootView.isFileVisible();

		}
				
		/// <summary>
		/// Decides how to display and builds the folders for itself and its subfolders
		/// </summary>
		/// <param name="aDirectory">Folder</param>
		/// <param name="aIconList">Icons</param>
		/// <returns>Subfolders+files</returns>
		protected ExplorerListViewItem[] buildChildren( string aDirectory, IconList aIconList )
		{						
			try
			{						
				string currentClient = getCurrentClient();	
			
				// mDirList is rebuilt on every call so old children never carry over.
				mDirList = new ArrayList();
				// An empty folder path or client returns null with mDirList left empty.
				if (aDirectory != "" && currentClient != "")
				{						
					//Add full folders view
					if (filesVisibleState())
					{	                            
						addDirsAndFiles(currentClient, aDirectory, aIconList);	
					}
					//Build Directories Only
					else 
					{        
						addDirs(currentClient, aDirectory, aIconList);										
					}	
		
					//Return the directory explorer list view items
					ExplorerListViewItem[] retVal = new ExplorerListViewItem[mDirList.Count];
					for (int i = 0; i < mDirList.Count; i++)
					{
						retVal[i] = (ExplorerListViewItem)mDirList[i];
					}								
					return retVal;
				}
			}                        
            catch(Exception e)
            {
                AppMonitor.getInstance().logException(e);
            }

			return null;
		}	
	}
}
