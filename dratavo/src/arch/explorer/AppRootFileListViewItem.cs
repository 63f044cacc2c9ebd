/*
 * Shows one backed-up file of an application root as a list row with name, profile, size and date
 * columns, and opens an AppRootFileView for it. init stores the backup item, file and profile that
 * getExplorerView later hands to the view, so init must run first. The row is dimmed when the file
 * is not found on the local disk, except in the admin client.
 */
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.IO;


using Dratavo.CDPClientCore;

using dratavo.arch.ui;
using dratavo.arch.lang;
using dratavo.arch.explorer;
using dratavo.client.common;
using dratavo.app.connection.manager;
using dratavo.app.ui;

namespace dratavo.arch.explorer
{
	#region AppRootFileListViewItem
    public class AppRootFileListViewItem : ExplorerListViewItem
    {
        private BackupFile mFileInfo;
        private string mProfileName;
        private ApplicationBackupItem mApplicationBackupItem;
        public AppRootFileListViewItem() : base()
        {
            mFileInfo = null;
        }
        //
        public BackupFile getFileInfo()
        {
            return mFileInfo;
        }
        //
        public void init(ApplicationBackupItem aAppItem, BackupFile aBackupFile, string aProfileName, IconList aIconList)
        {
            mApplicationBackupItem = aAppItem;
            SubItems.Clear();
            mProfileName = aProfileName;
            mFileInfo = aBackupFile;
            // Tag carries the BackupFile so code holding only the ListViewItem can reach it.
            Tag = mFileInfo;
            SubItems[0].Text = mFileInfo.Name;
            SubItems.Add(aProfileName);
            // A last-modified time whose file time is 0 counts as unknown: the size column shows
            // the localized n/a text and the date column is left out, so such rows have one
            // sub-item fewer.
            if (mFileInfo.LastModifiedTime.ToFileTime() != 0)
            {
                SubItems.Add(DirUtils.getFileSizeInKBString(mFileInfo.Size));
            }
            else
            {
                SubItems.Add(CDPLang.GetCDPLang().GetString("T1059", "n/a"));
            }
            if (mFileInfo.LastModifiedTime.ToFileTime() != 0)
            {
                SubItems.Add(mFileInfo.LastModifiedTime.ToShortDateString() + " " + mFileInfo.LastModifiedTime.ToShortTimeString());
            }
            //
            string file = mFileInfo.Path + "\\" + mFileInfo.Name;
            //
            ImageIndex = aIconList.GetIconIdx(mFileInfo.Name, true, 100);
            //
            ForeColor = Color.Black;
            // The admin client never dims rows, because this check runs only when isAdminClient is
            // false; otherwise the icon is looked up again with a different third argument and the
            // text turns gray.
            if (!File.Exists(file) && !AppMonitor.getInstance().isAdminClient())
            {
                ImageIndex = aIconList.GetIconIdx(mFileInfo.Name, true, 50);
                ForeColor = Color.Gray;
            }
        }
        //
        override public bool isBrowsable()
        {
            return false;
        }
        //
        override public ExplorerView getExplorerView(ExplorerView aParent)
        {
            AppRootFileView aView = new AppRootFileView(aParent);
            aView.init(mApplicationBackupItem, mFileInfo, mProfileName);
            return aView;
        }
    }
    #endregion
}
