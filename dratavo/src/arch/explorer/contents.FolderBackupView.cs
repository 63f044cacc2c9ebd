/*
 * Lists the backed-up root folders at the top of the folder tree and builds the command panel for
 * them. getChildren reads the root directories and the offsite folder list over one connection,
 * closes it, then wraps each directory in a root FolderListViewItem whose offsite flag comes from
 * a case-insensitive binary search. The hide-files flag kept here is read by FolderView, which
 * walks up to its nearest FolderBackupView to choose between listing folders with files or folders
 * only.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using dratavo.arch.lang;
using dratavo.arch.ui;
using dratavo.app.ui;
using dratavo.app.connection;
using dratavo.app.connection.manager;

namespace dratavo.arch.explorer
{	
	/// <summary>
    /// This is the view for the Folders in the Dratavo Client Application
	/// The folders can be user defined or the program can automatically add Common folders
	/// </summary>
	public class FolderBackupView : BaseExplorerView
	{						
		public static int IMAGE_INDEX = 10;	
		public string LABEL;		
		public string INFO;	
		/// <summary>
		/// Starts false and is only ever set to true, by hideFiles; nothing here turns files back
		/// on.
		/// </summary>
		private bool mHideFilesState;

		public FolderBackupView( ExplorerView aParent ) : base( aParent )
		{												
			mHideFilesState = false;

			LABEL = CDPLang.GetCDPLang().GetString("T1010", "Folders"); 
			INFO = CDPLang.GetCDPLang().GetString("T1069", "Configure and restore folder backups");			
		}
		
		/// <summary>
		/// use the hide files flag to instruct Folder to show+made on the list only folders not files
		/// </summary>
		public void hideFiles()
		{
			mHideFilesState = true;
		}
		public bool isFileVisible()
		{
			return !mHideFilesState;
		}

		public override Image getIcon( IconList aIconList )
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];				
		}
			
		/// <summary>
		/// With no parent the path is just the label; otherwise it is the parent's path, the
		/// divider and the label, so a parent path P gives P + divider + "Folders" with the default
		/// text.
		/// </summary>
		public override string getPath(){
			string path;
			 
			if ( getParent() == null)
				path = LABEL;
			else
				path = getParent().getPath() + ExplorerView.getPathDivider() + LABEL;
			return path;	
		}

		/// <summary>
		/// Below a parent this view adds nothing of its own, so the detail path equals the
		/// parent's.
		/// </summary>
		public override string getDetailPath()
		{
			if ( getParent() == null)
				return LABEL;
			else
				return getParent().getDetailPath();
		}

		public override string getInfo(){
			return INFO;
		}
		
		/// <summary>
		/// Returns true only for root-folder, application and offsite changes, the data this list
		/// is built from; any other message gives false.
		/// </summary>
		public override bool update(byte aMessage, object aHint)
		{					
			switch(aMessage){
				case AppMonitor.ROOT_DIR_CHANGE				:return true;
				case AppMonitor.APPLICATIONS_CHANGED:return true;
				case AppMonitor.OFFSITE_CHANGED				:return true;
			}
			
			return false;
		}	
		
		#region   Interfaces for ListView //BaseExplorerView Overrides
		
		/// <summary>
		/// These two columns match the first two subitems that FolderListViewItem.init fills, the
		/// folder path and the offsite dot; the later subitems it adds have no column here.
		/// </summary>
		public override ColumnHeader[] getListColumns()
		{
			ColumnHeader[] headerArray = new ColumnHeader[2];

            CDPLang lang = CDPLang.GetCDPLang();
			ColumnHeader column1 = new ColumnHeader();			
			column1.Text      = lang.GetString("T1048", "Name");
			column1.TextAlign = HorizontalAlignment.Center;
			column1.Width     = 450;
			headerArray[0] = column1;			

			ColumnHeader column2 = new ColumnHeader();			
			column2.Text      = "Offsite"; 
			column2.TextAlign = HorizontalAlignment.Left	;
			column2.Width     = 50;
			headerArray[1] = column2;							

			return headerArray;
		}		

		public override void setSortOptions( ListView listView, ref int subSortTextCol)
		{			
			// Sorting None keeps the list view from reordering items by itself, while clickable
			// headers raise column clicks.
			listView.Sorting = SortOrder.None;
			listView.HeaderStyle = ColumnHeaderStyle.Clickable;
			subSortTextCol  = 0;			
		}


		/// <summary>
		/// Column 1 holds the offsite dot and sorts as a boolean; column 0 and any other index sort
		/// as text.
		/// </summary>
		public override ListViewSortType getSortType(int column)
		{						
			ListViewSortType retVal  = ListViewSortType.Text;
			
			switch (column)
			{
				case 0 : retVal = ListViewSortType.Text;break;				
				case 1 : retVal = ListViewSortType.Bool;break;
			}
			return retVal;
		}
		
		public override ExplorerListViewItem[] getChildren( IconList aIconList)
		{	
			try
			{
				CaseInsensitiveComparer comp = new CaseInsensitiveComparer();
				string[] dirArray = new string[0];
				DratavoClientConnection connection = DratavoConnectionManager.GetConnection();


				//Get the directories at this root
                BackupDir[] directories = connection.GetRootDirectories();				
				
				// Offsite folders are fetched only when there are directories; otherwise dirArray
				// stays empty and the loop builds no items.
				if (directories.Length > 0)
				{
                    //Get offsite folders
					dirArray = connection.GetOffsiteFolders();
					// The sort must use the same case-insensitive comparer as the BinarySearch
					// below, or lookups can miss matching paths.
					Array.Sort(dirArray, null, 0, dirArray.Length, comp);
				}
				
				DratavoConnectionManager.CloseConnection(connection);


				ExplorerListViewItem[] retVal = new ExplorerListViewItem[directories.Length];

				for (int i = 0; i < directories.Length; i++)
				{
                    BackupDir backupDir = directories[i];
					FolderListViewItem item = new FolderListViewItem();					

					// BinarySearch returns a negative value when the path is absent, so any index
					// of 0 or more means the folder is offsite.
					bool isOffsite = -1 < Array.BinarySearch(dirArray, backupDir.Path, comp);								

					int defaultIconOverlay = FolderView.ROOT_IMAGE_INDEX;
					int deletedIconOverlay = FolderView.ROOT_IMAGE_DELETED_INDEX;					
					// Policy-based folders use the policy icon for both the present and the
					// deleted state, so a missing policy folder keeps its normal icon.
					if ( backupDir.IsPolicyBased )
					{
						//Root Folders and Common Folders are off the same type of BackupDir
						//Check the policy flag to see if it is folders controlled by the admin
						defaultIconOverlay = FolderView.ROOT_POLICY_IMAGE_INDEX;
						deletedIconOverlay = FolderView.ROOT_POLICY_IMAGE_INDEX;							
					}
					// isRoot is true, so the item shows the full BackupDir path and opens a root
					// FolderView when browsed.
					item.init( AppMonitor.getCurrentClient(), backupDir, backupDir.Path, defaultIconOverlay, deletedIconOverlay , isOffsite, true);
					
					retVal[i] = item;
				}

				return retVal;
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);	
			}

			return null;
		}		
		#endregion					

		public override Control getDetailControl()
		{						
			mViewer.newInit(DratavoIcons.Items.FolderBackupTitle, LABEL, INFO, "");
									
			// Admin clients, or clients with local management, get Add Folder, Add Common Folder
			// and Remove Old Versions; a non-admin client with local management also gets Remove
			// Deleted Items and so sees four commands, while a non-admin without it sees none.
			if ( AppMonitor.getInstance().isAdminClient() || AppMonitor.getInstance().isLocalManagementEnabled() )
			{
				//Add folder based command if the client is the admin or if local management is enabled
				mViewer.addCommand(DratavoIcons.Items.Add,       CDPLang.GetCDPLang().GetString("T1071", "Add Folder") ,						new System.EventHandler(addFolderClick),			true );
                mViewer.addCommand(DratavoIcons.Items.Add, CDPLang.GetCDPLang().GetString("T1072", "Add Common Folder"),  new System.EventHandler(addCommonFolderClick), true);
                mViewer.addCommand(DratavoIcons.Items.RemoveMany, CDPLang.GetCDPLang().GetString("T1068", "Remove Old Versions"), new System.EventHandler(removeOldVersionClick), true);    
			}

			if ( !AppMonitor.getInstance().isAdminClient() && AppMonitor.getInstance().isLocalManagementEnabled() )
			{				
				mViewer.addCommand(DratavoIcons.Items.RemoveMany,   CDPLang.GetCDPLang().GetString("T1073", "Remove Deleted Items") ,			 new System.EventHandler(removeDeletedItemClick),	 true );
			}
			
			return mViewer;
		}

		private void addFolderClick( Object sender, EventArgs e )
		{   
			if ( AppMonitor.getInstance().isAdminClient() )
			{
				FolderBackupCommand.addNewDirectoryString();
			}
			else
			{
				FolderBackupCommand.addNewDirectory();
			}
		}

		private void removeDeletedItemClick( Object sender, EventArgs e )
		{
			FolderBackupCommand.removeAllDeletedFiles();	
		}

		private void removeOldVersionClick( Object sender, EventArgs e )
		{			
			FolderBackupCommand.trimAllRevisions();			
		}
				
		private void addCommonFolderClick( Object sender, EventArgs e )
		{
			AppBackupCommand.addCommonFolder();			
		}
	}
}
