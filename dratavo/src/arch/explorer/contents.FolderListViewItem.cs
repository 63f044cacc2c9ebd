using System.Drawing;
using System.IO;
using System.Windows.Forms;
using dratavo.arch.lang;
using dratavo.arch.ui;
using dratavo.app.ui;
using dratavo.app.connection.manager;

namespace dratavo.arch.explorer
{		
	/// <summary>
    /// Defines a specific backup folder (one of possibly many which are entered by the user)
	/// </summary>
	public class FolderListViewItem : ExplorerListViewItem
	{				
		string FOLDER_TYPE;		
		string COMMON_FOLDER_TYPE;

		private BackupDir mBackupDir;
		private string mPath;
		private string mClient;
		private bool mRootState;

		/// <summary>
		/// Constructor
		/// </summary>
		public FolderListViewItem()
		{									
			mBackupDir = null;
			mPath = "";

			FOLDER_TYPE						= CDPLang.GetCDPLang().GetString( "T1074", "Folder" );			
			COMMON_FOLDER_TYPE   = CDPLang.GetCDPLang().GetString( "T1075", "Common Folder" );
		}

		/// <summary>
        /// Get the full folder path for display purposes
		/// </summary>
		/// <returns></returns>
		private string getPath()
		{	
			string path = "";
			// A root item shows its stored path as is; a child item shows only the last folder of
			// parent path plus name.
			if ( mRootState  )
				path = mBackupDir.Path;
			else
			{
				path = mPath + DirUtils.SLASH + mBackupDir.Path;
				path = DirUtils.getLastDir(path);
			}
			
			return path;
		}

		/// <summary>
		/// Set values into the lvitem
		/// </summary>
		/// <param name="aClient">Client</param>
        /// <param name="aBackupDir">A BackupDir object from the server</param>
		/// <param name="aPath">Subfolder</param>
		/// <param name="aImageIndex">An icon</param>
		/// <param name="aImageDeleteIndex">The icon if the folder is not accessible on the client hard drive</param>
		/// <param name="isOffsite">Offsite status</param>
		/// <param name="isRoot">Whether this is a root folder or a child folder</param>
		public void init(string aClient, BackupDir aBackupDir, string aPath, int aImageIndex, int aImageDeleteIndex, bool isOffsite, bool isRoot)											
		{
			mBackupDir = aBackupDir;
			mPath      = aPath;
			mClient    = aClient;
			mRootState = isRoot;			

			// A folder missing on this disk is grayed with the deleted icon, except on the admin
			// client, where local folders belong to another machine and are always drawn normally.
			if (Directory.Exists(aPath))
			{
				ForeColor = System.Drawing.Color.Black;
				ImageIndex = aImageIndex;
			}
			else if (! AppMonitor.getInstance().isAdminClient() )
			{
				//If the path cannot be found, graymeout the item in the list (it has been deleted by the user)
				ForeColor = System.Drawing.Color.Silver;
				ImageIndex = aImageDeleteIndex;					
			}
			else
			{
				ForeColor = System.Drawing.Color.Black;
				ImageIndex = aImageIndex;
			}
			
			// Sub-items must not inherit the item style, or the offsite dot would lose its own
			// colour.
			UseItemStyleForSubItems = false;
			// After Clear, SubItems still holds the item text entry, so index 0 stays valid.
			SubItems.Clear();

			//Column 1 - display full folder path
			SubItems[0].Text = getPath();
			
			//Column 2 - offsite image
			Color color = System.Drawing.Color.Empty;
			// A non-offsite dot is drawn white on white, so it is invisible but the column still
			// has a value to sort.
			if (isOffsite) 
				color = Color.RoyalBlue;					
			else 
				color = Color.White;					

			SubItems.Add("●", color, Color.White, new Font(FontFamily.GenericSansSerif, 10f));		

			//Column 3 - unused
			SubItems.Add("");

			//Column 4 - Folder or Common Folder			
			if ( !mBackupDir.IsApplicationBased && !mBackupDir.IsEditable )
				SubItems.Add(COMMON_FOLDER_TYPE);
			else
				SubItems.Add(FOLDER_TYPE);

			//Column 5 - unused
			SubItems.Add("");
		}
		
		/// <summary>
		/// Is the list item selectable
		/// </summary>
		/// <returns></returns>
		public override bool isBrowsable()
		{
			return true;
		}
		
		/// <summary>
		/// Use the path information in the list item to build a FolderView
		/// </summary>
		public override ExplorerView getExplorerView(ExplorerView aParent)
		{					
			FolderView mgrView = new FolderView( aParent );			
			mgrView.init(mBackupDir, mPath, mClient, mRootState);
			return mgrView;
		}		

	}
}
