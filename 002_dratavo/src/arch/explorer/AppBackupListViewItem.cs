using System.Windows.Forms;
using dratavo.arch.io;
using dratavo.arch.ui;
using dratavo.arch.msg;
using dratavo.arch.lang;
using dratavo.arch.explorer;
using dratavo.client.common;
using dratavo.app.connection.manager;
using Dratavo.CDPClientCore;
using dratavo.client.ui;

using Dratavo.Logging;
using Dratavo.ClientUI.Properties;
using Dratavo.CDPClientCore.Msg.Auth;
using Dratavo.CDPClientCore.Msg.Global;
using Dratavo.CDPClientCore.Msg.Server;
using Dratavo.CDPClientCore.Msg.Core;
using Dratavo.CDPClientCore.Msg.Client;
using Dratavo.CDPClientCore.Msg.Admin;
using Dratavo.CDPClientCore.Msg.Api;
using Dratavo.CDPClientCore.Msg.Api.Dsm;
using Dratavo.CDPClientCore.Crypt;
using Dratavo.CDPClientCore.Members;
using Dratavo.CDPClientCore.Device;
using Dratavo.CDPClientCore.LanAdmin;
using Dratavo.CDPClientCore.Application;
namespace dratavo.arch.explorer
{
    #region AppBackupListViewItem
    /// <summary>
    /// Row for an application backup; always browsable and opens an AppBackupView.
    /// </summary>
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
            SubItems.Clear();
            mAppBackupItem = aBackupItem;
            // The icon comes from AppBackupView.IMAGE_INDEX, not from this class's own
            // IMAGE_INDEX.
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
