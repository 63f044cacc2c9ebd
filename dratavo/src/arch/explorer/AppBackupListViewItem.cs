/*
 * Shows one application backup as a row in the explorer list, labelled with its description and
 * the shared application-backup icon. init must run before getExplorerView, which builds an
 * AppBackupView for the stored item each time the row is opened, and isBrowsable always returns
 * true.
 */
using System.Windows.Forms;
using dratavo.arch.ui;
using dratavo.arch.lang;
using dratavo.arch.explorer;
using dratavo.client.common;
using dratavo.app.connection.manager;
using Dratavo.CDPClientCore;

using Dratavo.CDPClientCore.Application;
namespace dratavo.arch.explorer
{
    #region AppBackupListViewItem
    public class AppBackupListViewItem : ExplorerListViewItem
    {
        public static int IMAGE_INDEX = 5;
        private ApplicationBackupItem mAppBackupItem;

        public AppBackupListViewItem() : base()
        {
        }
        //
        public ApplicationBackupItem getApplication()
        {
            return mAppBackupItem;
        }
        //
        public void init(ApplicationBackupItem aBackupItem)
        {
            // Clearing first lets a reused row be re-initialised without keeping columns from an
            // earlier item.
            SubItems.Clear();
            mAppBackupItem = aBackupItem;
            ImageIndex = AppBackupView.IMAGE_INDEX;
            SubItems[0].Text = aBackupItem.Description;
        }
        //
        override public bool isBrowsable()
        {
            return true;
        }
        //
        override public ExplorerView getExplorerView(ExplorerView aParent)
        {
            AppBackupView aView = new AppBackupView(aParent);
            aView.init(mAppBackupItem);
            return aView;
        }
    }
    #endregion
}
