/*
 * Explorer view that presents server status. getChildren opens a connection, reads the server
 * info, disk space and default policy, and lays them out as a fixed 13-slot list of bold red group
 * headers followed by indented name/value rows, and getListColumns supplies the matching Name and
 * Description columns. getDetailControl fills the shared explorer viewer with commands whose
 * handlers pass on to policy, status and port command helpers or to server selection. The static
 * label, info text and icon index are shared with AdminStatusListViewItem, so the entry and the
 * view show the same text and image.
 */
namespace dratavo.arch.explorer
{
    using dratavo.app.connection;
    using dratavo.app.connection.manager;
    using dratavo.app.ui;
    using dratavo.arch.lang;
    using dratavo.arch.ui;
    using System;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using Dratavo.CDPClientCore;


	/// <summary>
	/// Summary description for AdminStatusView.
	/// </summary>
	public class AdminStatusView : BaseExplorerView
	{
		// constants ---------------------------------
		public static int IMAGE_INDEX = 17;

		public AdminStatusView(ExplorerView aParent) : base(aParent) 
		{ 
		}

		public static String GetLabel()
		{
			return CDPLang.GetCDPLang().GetString("T1103", "System");
		}

		public static String GetInfo()
		{
			return CDPLang.GetCDPLang().GetString("T1105", "Disk usage, settings, quota, etc.");
		}

		public override Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		public override String getPath() 
		{
			if(getParent() == null)
				return GetLabel();

			return getParent().getPath() + ExplorerView.getPathDivider() 
				+ GetLabel();
		}

		/// <summary>
		/// Adds nothing of its own: the detail path is exactly the parent's, so a parent must exist
		/// here.
		/// </summary>
		public override String getDetailPath()
		{
			return getParent().getDetailPath();
		}

		public override String getInfo()
		{
			return GetInfo();
		}

		public override bool update (Byte aMessage, Object aHint)
		{
			switch(aMessage)
			{
				// Only ACCOUNTSETTING_CHANGED makes this view refresh.
				case AppMonitor.ACCOUNTSETTING_CHANGED:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Two columns, Name then Description, matching the two sub-items that
		/// AdminStatusInfoListViewItem.init produces.
		/// </summary>
		public override ColumnHeader[] getListColumns()
		{
			ColumnHeader[] ret;
			ret = new ColumnHeader[2];
			ColumnHeader aHeader = new ColumnHeader();
			aHeader.Text = "Name";
			aHeader.TextAlign = HorizontalAlignment.Left;
			aHeader.Width = 250;
			ret[0] = aHeader;
			aHeader = new ColumnHeader();
			aHeader.Text = "Description";
			aHeader.TextAlign = HorizontalAlignment.Left;
			aHeader.Width = 300;
			ret[1] = aHeader;
			return ret;
		}

		/// <summary>
		/// Slots are positional: 0 and 10 are group headers, 1 to 9 and 11 to 12 are rows. When the
		/// server has no default policy, slots 10 to 12 stay null. If a DratavoException is thrown
		/// after the array is created, the caller gets it with the later slots still null; if it is
		/// thrown earlier, the result is null.
		/// </summary>
		public override ExplorerListViewItem[] getChildren(IconList aIconList)
		{
			ExplorerListViewItem[] ret = null;
			try
			{
				DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
				ServerInfo info = conn.GetServerInfo();

				ret = new ExplorerListViewItem[13];
				buildAdminStatusGroup("Administrative Settings",0, ret);
				buildAdminStatusItem("Name", info.Description, 1, ret);
				buildAdminStatusItem("Administrator Email", info.EmailId, 2, ret);
				buildAdminStatusItem("Serial Number", info.LicenseKey, 3, ret);
				buildAdminStatusItem("Current Version", DratavoClientConnection.GetClientVersion(), 4, ret);
				buildAdminStatusItem("Connection Security", info.ConnectionSecurityEnabled ? "Enabled" : "Disabled", 5, ret);
				StorageFreeSpace aDisk = conn.GetServerDiskspace();
				StorageFreeSpace aOffsiteDisk = conn.GetOffsiteDiskspace();
				string localDiskUsed = DirUtils.getFileSizeInKBString(aDisk.Used);
				// Available space is capacity minus used; for example, a capacity of 500 and 120
				// used give 380, which is then formatted like the used figure.
				string localDiskAvailable = DirUtils.getFileSizeInKBString(aDisk.Capacity - aDisk.Used);
				// ulong.MaxValue from the offsite query marks a figure that is not available, and
				// it is shown as n/a instead of being formatted; the available figure checks only
				// Capacity for that marker.
				string offsiteDiskUsed = (aOffsiteDisk.Used == ulong.MaxValue) ? "n/a" : DirUtils.getFileSizeInKBString(aOffsiteDisk.Used);
				string offsiteDiskAvailable = (aOffsiteDisk.Capacity == ulong.MaxValue) ? "n/a" : DirUtils.getFileSizeInKBString(aOffsiteDisk.Capacity - aOffsiteDisk.Used);
				buildAdminStatusItem("Local Disk Space Used", localDiskUsed, 6, ret);
				buildAdminStatusItem("Local Disk Space Available", localDiskAvailable, 7, ret);
				buildAdminStatusItem("Offsite Disk Space Used", offsiteDiskUsed, 8, ret);
				buildAdminStatusItem("Offsite Disk Space Available", offsiteDiskAvailable, 9, ret);

				Policy defaultPolicy = conn.GetDefaultPolicy();
				if(defaultPolicy != null)
				{
					buildAdminStatusGroup("Default Policy",10, ret);
					// LocalQuota is converted as it is and given a GB suffix, with no unit
					// conversion here.
					buildAdminStatusItem("Local Quota", Convert.ToString(defaultPolicy.LocalQuota) + "GB", 11, ret);
					CDPLang lang = CDPLang.GetCDPLang();
					// A null filter and an empty filter both show the localized "None set." text,
					// so the Filters row is filled whenever a policy exists.
					if (defaultPolicy.BackupExclusionFilter == null || defaultPolicy.BackupExclusionFilter.Length == 0)
					{
						buildAdminStatusItem(lang.GetString("T1033", "Filters"), lang.GetString("T1640", "None set."), 12, ret);
					}
					else
					{
						buildAdminStatusItem(lang.GetString("T1033", "Filters"), defaultPolicy.BackupExclusionFilter, 12, ret);
					}
				}

				// Skipped when a DratavoException is thrown, and other exception types are not
				// caught here.
				DratavoConnectionManager.CloseConnection(conn);
			}
			catch(DratavoException ex)
			{
				AppMonitor.getInstance().logException(ex);
			}
			return ret;
		}

		/// <summary>
		/// Rows get four leading spaces so they read as indented beneath the preceding group
		/// header, and the index fixes the row's position in the list.
		/// </summary>
		private void buildAdminStatusItem( string aName, string aDescription, int anIndex, ExplorerListViewItem[] aExplorerItemList )
		{
			AdminStatusInfoListViewItem aAdminStatusInfoListViewItem = new AdminStatusInfoListViewItem();
			aAdminStatusInfoListViewItem.init("    " + aName, aDescription);
			aExplorerItemList[anIndex] = aAdminStatusInfoListViewItem;
		}

		/// <summary>
		/// Headers carry only the name column and are drawn bold and red; the bold font is derived
		/// from the item's current font, so only the style changes.
		/// </summary>
		private void buildAdminStatusGroup( string aName, int anIndex, ExplorerListViewItem[] aExplorerItemList )
		{
			AdminStatusInfoListViewItem aAdminStatusInfoListViewItem = new AdminStatusInfoListViewItem();
			aAdminStatusInfoListViewItem.SubItems.Clear();
			aAdminStatusInfoListViewItem.SubItems[0].Text = aName;
			aAdminStatusInfoListViewItem.Font = new Font(aAdminStatusInfoListViewItem.Font, FontStyle.Bold);
			aAdminStatusInfoListViewItem.ForeColor = Color.Red;
			aExplorerItemList[anIndex] = aAdminStatusInfoListViewItem;
		}

		// ** the control for the detail view **
		public override Control getDetailControl()
		{
			CDPLang lang = CDPLang.GetCDPLang();
			ExplorerView.mViewer.newInit(DratavoIcons.Items.StatusTitle,"Status", "", "");
			ExplorerView.mViewer.addCommand(DratavoIcons.Items.Item, lang.GetString("T1264", "Edit Default Policy"),
						new EventHandler(this.editDefaultPolicy), true);
			ExplorerView.mViewer.addCommand(DratavoIcons.Items.Item,  lang.GetString("T1004", "Change Appliance"),
						new EventHandler(this.changeAppliance), true);
			ExplorerView.mViewer.addCommand(DratavoIcons.Items.Item, lang.GetString("T1460", "Edit Settings"),
						new EventHandler(this.editConnectionSettings), true);
			ExplorerView.mViewer.addCommand(DratavoIcons.Items.Item, lang.GetString("T1461", "Encryption Settings"),
						new EventHandler(this.manageEncryption), true);
			ExplorerView.mViewer.addCommand(DratavoIcons.Items.Item, lang.GetString("T1462", "Check For Updates"),
						new EventHandler(this.updateNow), true);
			ExplorerView.mViewer.addCommand(DratavoIcons.Items.Item, lang.GetString("T1463", "Portal Connection"),
						new EventHandler(this.managePort), true);
			return ExplorerView.mViewer;
		}

		private void editDefaultPolicy(object sender, EventArgs e)
		{
			PolicyCommand.editMasterPolicy();
		}

		/// <summary>
		/// The network control is refreshed only when selectServer(false) returns true; otherwise
		/// nothing further happens.
		/// </summary>
		private void changeAppliance(object sender, EventArgs e)
		{
			if(AppMonitor.getInstance().selectServer(false))
			{
				AppMonitor.getInstance().getForm().setNetworkControl();
			}
		}

		private void editConnectionSettings(object sender, EventArgs e)
		{
			StatusCommand.updateAdminSettings();
		}

		private void manageEncryption(object sender, EventArgs e)
		{
			StatusCommand.manageEncryption();
		}

		private void updateNow(object sender, EventArgs e)
		{
			StatusCommand.updateNow();
		}

		private void managePort(object sender, EventArgs e)
		{
			PortCommand.managePort();
		}
	}
}
