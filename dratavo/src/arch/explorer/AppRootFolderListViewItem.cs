/*
 * Provides the list row and the detail view for one backed-up directory of an application root.
 * The row stores the backup item, directory, profile and client name, colors itself by whether the
 * directory exists locally, and passes all four to a new AppRootFolderView when opened. The view's
 * detail panel offers a single command that restores the directory through the client name it was
 * given.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.IO;

using dratavo.arch.ui;
using dratavo.arch.lang;
using dratavo.arch.explorer;
using dratavo.client.common;
using dratavo.app.connection.manager;
using dratavo.app.ui;

using Dratavo.CDPClientCore;

namespace dratavo.arch.explorer
{
	#region AppRootFolderListViewItem
	public class AppRootFolderListViewItem : ExplorerListViewItem
	{
		private ApplicationBackupItem mApplicationBackupItem;
		private BackupDir mBackupDir;
		private string mProfileName;
		private string mClientName;

		public AppRootFolderListViewItem() : base()
		{
			mBackupDir = null;
		}
		//
		public void init(ApplicationBackupItem aAppItem, BackupDir aBackupDir, string aProfileName, string aClientName, IconList aIconList)
		{
			mApplicationBackupItem = aAppItem;
			// Three cases: an existing directory is black with the folder icon; a missing one is
			// silver outside the admin client and keeps whatever ImageIndex the row already had;
			// in the admin client a missing one is black as well.
			if(Directory.Exists(aBackupDir.Path))
			{		
				ForeColor = Color.Black;
				ImageIndex = AppRootFolderView.IMAGE_INDEX;
			}
			else if(!AppMonitor.getInstance().isAdminClient())
			{
				ForeColor = Color.Silver; //Gray light;
			}
			else
			{
				ForeColor = Color.Black;
			}
			mProfileName = aProfileName;
			mClientName = aClientName;
			mBackupDir = aBackupDir;
			Tag = mBackupDir;

			// Sub-items take the item's color, so the silver also greys the profile column.
			UseItemStyleForSubItems = true;
			SubItems.Clear();
			SubItems[0].Text = DirUtils.getLastDir(mBackupDir.Path);
			SubItems.Add(aProfileName);
			// The two empty columns give folder rows the same size and date layout that file rows
			// fill.
			SubItems.Add("");
			SubItems.Add("");
		}
		//
		override public bool isBrowsable()
		{
			return false;
		}
		//
		override public ExplorerView getExplorerView(ExplorerView aParent)
		{
			AppRootFolderView aView = new AppRootFolderView(aParent);
			aView.init(mApplicationBackupItem, mBackupDir, mProfileName, mClientName);
			return aView;
		}
	}
	#endregion
	#region AppRootFolderView
	/// <summary>
	/// Detail view for an application-root directory, opened from the list row; it supplies no icon
	/// and no children.
	/// </summary>
	public class AppRootFolderView : ExplorerView
	{
		private static string INFO = "";

		public static int IMAGE_INDEX = 8;
		public static int IMAGE_DELETED_INDEX = 14;
		//
		protected BackupDir mBackupDir;
		private string mClient;
		private string mProfileName;
		private ApplicationBackupItem mAppBackupItem;
		//
		public AppRootFolderView(ExplorerView aParent) : base(aParent)
		{
			mBackupDir = null;
		}
		//
		public void init(ApplicationBackupItem aAppBackupItem, BackupDir aBackupDir, string aProfileName, string aClient)
		{
			mAppBackupItem = aAppBackupItem;
			mBackupDir = aBackupDir;
			mProfileName = aProfileName;
			mClient = aClient;
		}
		//
		public BackupDir getBackupDir()
		{
			return mBackupDir;
		}
		//
		public string getCurrentClient()
		{
			return mClient;
		}
		//
		public override string getPath()
		{
			return mBackupDir.Path; 
		}
		//
		public string getDirectory()
		{
			return mBackupDir.Path;	
		}
		//
		public override string getDetailPath()
		{
			string detailStr = "\n\nDirectory:\n"			
				+getDirectory();
			return detailStr;
		}
		//
		public string getCurrentPath()
		{
			return mBackupDir.Path; 
		}
		//
		public string getProfileName()
		{
			return mProfileName;
		}
		//
		public override Image getIcon(IconList aIconList)
		{
			return null;
		}
		//
		public override bool exists(byte aMessage, Object aHint)
		{
			// ROOT_DIR_REMOVED tells this view it no longer exists.
			if(AppMonitor.ROOT_DIR_REMOVED == aMessage)
				return false; 
			return true;
		}
		//
		override public Control getDetailControl()
		{
			CDPLang lang = CDPLang.GetCDPLang();
			// IsEditable only changes the panel title; the Save To Location command is added
			// either way.
			if(mAppBackupItem.IsEditable)
			{
				mViewer.newInit(DratavoIcons.Items.FolderTitle, CDPLang.GetCDPLang().GetString("T1473", "Application Folder"), INFO, "");
			}
			else
			{
				mViewer.newInit(DratavoIcons.Items.FolderTitle, CDPLang.GetCDPLang().GetString("T1474", "ReadOnly - Application Folder"), INFO, "");
			}

			mViewer.addCommand(DratavoIcons.Items.Add, lang.GetString("T1081", "Save To Location"), new EventHandler(saveToLocation), true);
			
			return mViewer;
		}
		private void saveToLocation(Object sender, EventArgs e)
		{
            // Restores through the client name passed to init, not the monitor's current client.
            RestoreCommand.restoreDirectoryToLocation(this.mClient, this.getDirectory());
		}
	}
	#endregion
}
