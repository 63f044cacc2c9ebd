/*
 * Defines the view side of the explorer: each ExplorerView links to its parent and one child,
 * answers refresh messages through update and exists, and fills the one shared detail control.
 * BaseExplorerView adds a walk up the chain to the nearest ClientView. AppRootFileView shows a
 * backed-up file with its size, date and path, and offers restore and trim commands. A view's
 * constructor links it under its parent, so creating a view replaces that parent's current child.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.IO;
using Dratavo.CDPClientCore;



using dratavo.app.connection.manager;
using dratavo.app.ui;

using dratavo.arch.lang;
using dratavo.arch.ui;
using dratavo.client.common;
using dratavo.arch.explorer;


namespace dratavo.arch.explorer
{
	#region ExplorerView
	public class ExplorerView : ListViewItem
	{
        /// <summary>
        /// One detail control shared by all views; each getDetailControl re-initialises it, so it
        /// shows only the view that set it last.
        /// </summary>
        static public ExplorerViewer mViewer = new dratavo.client.common.DetailControl();

		private ExplorerView mParent = null;
		/// <summary>
		/// Holds a single child; addChild overwrites it and clearChild drops the link.
		/// </summary>
		private ExplorerView mChild = null;
		//
		public ExplorerView(ExplorerView aParentView)
		{
			mParent = aParentView;
			if(mParent != null)
				mParent.addChild(this);
		}
		//
		public static string getPathDivider()
		{
			return "\\";
		}
		//
		public void clearChild()
		{
			mChild = null;
		}
		//
		public void addChild(ExplorerView aChildView)
		{
			mChild = aChildView;
		}
		//
		public ExplorerView getParent()
		{
			return mParent;
		}
		//
		public ExplorerView getChild()
		{
			return mChild;
		}
		//
		public virtual bool update(byte aMessage, Object aHint)
		{
			return false;
		}
		//
		public virtual bool exists(byte aMessage, Object aHint)
		{
			return true;
		}

		//
		public virtual Image getIcon(IconList aIconList)
		{
			return null;
		}

		//
		public virtual string getPath()
		{
			return "";
		}

		//
		public virtual string getDetailPath()
		{
			return "";
		}

		public virtual string getInfo()
		{
			return "None.";
		}

		//
		public virtual ColumnHeader[] getListColumns()
		{
			return null;
		}

		//
		public virtual ExplorerListViewItem[] getChildren(IconList aIconList)
		{
			return null;
		}
		//
		public virtual ContextMenu getContextMenu()
		{
			return mViewer.getContextMenu();
		}
		//
		public virtual Control getDetailControl()
		{
			return mViewer;
		}
		//
		public virtual bool isBrowsable()
		{
			return true;
		}
		//				
		public virtual void setSortOptions(ListView listView, ref int subSortTextCol)
		{
			listView.Sorting = System.Windows.Forms.SortOrder.None;
			listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			subSortTextCol = -1;
		}
		//
		public virtual ListViewSortType getSortType(int column)
		{
			return ListViewSortType.Text;
		}
        
		//
	}
	#endregion
	#region BaseExplorerView
	public class BaseExplorerView : ExplorerView
	{
		public BaseExplorerView(ExplorerView aParent) : base(aParent)
		{
		}
		/// <summary>
		/// Walks up from the parent to the nearest ClientView ancestor and returns null when the
		/// chain ends without one.
		/// </summary>
		private ClientView getClientView()
		{
			ExplorerView parentView = getParent();
			ClientView clientView = null;
			for(; parentView != null; parentView = parentView.getParent())
			{
				if(parentView is ClientView)
				{
					clientView = (ClientView)parentView;
					break;
				}
			}
			return clientView;
		}

	}
	#endregion

	#region AppRootFileView
    public class AppRootFileView : BaseExplorerView
    {
        private static string INFO = "";

        private BackupFile mBackupFile;
        private string mProfileName;
        private ApplicationBackupItem mAppBackupItem;
        public AppRootFileView(ExplorerView aParent) : base(aParent)
        {
            mBackupFile = null;
        }
        public void init(ApplicationBackupItem aAppItem, BackupFile aBackupFile, string aProfileName)
        {
            mAppBackupItem = aAppItem;
            mBackupFile = aBackupFile;
            mProfileName = aProfileName;
        }
        public BackupFile getBackupFile()
        {
            return mBackupFile;
        }
        /// <summary>
        /// Joins the stored path and name with a backslash, e.g. path C:\Data and name a.txt give
        /// C:\Data\a.txt.
        /// </summary>
        public override string getPath()
        {
            return mBackupFile.Path + "\\" + mBackupFile.Name;
        }
        public override string getDetailPath()
        {
            string detailStr = "";
            string path = getPath();
            // Builds the detail text in order: upper-cased name, then size, date, an Exists line
            // and finally the file's folder.
            detailStr = getBackupFile().Name.ToUpper() + "\n";
            CDPLang lang = CDPLang.GetCDPLang();
            detailStr = detailStr + "\n" + lang.GetString("T1051", "Size") + ": " + DirUtils.getFileSizeInKBString(getBackupFile().Size);
            detailStr = detailStr + "\n" + lang.GetString("T1064", "Date") + ": " + getBackupFile().LastModifiedTime;
            // The local existence line appears only outside the admin client.
            if (!AppMonitor.getInstance().isAdminClient())
            {
                detailStr = detailStr + "\n" + lang.GetString("T1065", "Exists") + ": " + lang.BoolToString(File.Exists(path));
            }
            detailStr = detailStr + "\n\n" + getBackupFile().Path;
            return detailStr;
        }
        override public bool isBrowsable()
        {
            return false;
        }
        override public Control getDetailControl()
        {
            CDPLang lang = CDPLang.GetCDPLang();
            if (this.mAppBackupItem.IsEditable)
            {
                mViewer.newInit(DratavoIcons.Items.FolderTitle, CDPLang.GetCDPLang().GetString("T1517", "Application File"), INFO, "");
            }
            else
            {
                mViewer.newInit(DratavoIcons.Items.FolderTitle, CDPLang.GetCDPLang().GetString("T1518", "ReadOnly - Application File"), INFO, "");
            }
            mViewer.addCommand(DratavoIcons.Items.Add, lang.GetString("T1519", "Restore a File Version"), new EventHandler(saveToLocation), true);
            // Trimming old versions is offered only for editable items, while restoring a version
            // is always offered.
            if (this.mAppBackupItem.IsEditable)
            {
                mViewer.addCommand(DratavoIcons.Items.Add, lang.GetString("T1068", "Remove Old Versions"), new EventHandler(trimFileRevisions), true);
            }
            return mViewer;
        }
        private void saveToLocation(Object sender, EventArgs e)
        {
            // Both commands use the monitor's current client, not a client stored in the view.
            RestoreCommand.restoreRevision(AppMonitor.getCurrentClient(), getPath());
        }
        private void trimFileRevisions(Object sender, EventArgs e)
        {
            FolderBackupCommand.trimFileRevisions(AppMonitor.getCurrentClient(), this.getPath());
        }
    }
    #endregion
}
