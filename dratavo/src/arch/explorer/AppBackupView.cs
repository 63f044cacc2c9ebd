/*
 * Explorer node for one backed-up application. It holds the ApplicationBackupItem given to init
 * and uses it for the path, the child listing and the detail pane. Children come from the server
 * connection's root directories for that application, and each one is wrapped as a file row or a
 * folder row. The detail pane is drawn into the shared ExplorerView.mViewer, which newInit resets
 * on every call before any commands are added. The click handlers pass the held item to
 * AppBackupCommand. init must run before getPath, getChildren or getDetailControl, because each of
 * them reads the item.
 */
namespace dratavo.arch.explorer
{
	using System;
	using System.Windows;
	using System.Windows.Forms;
	using System.Drawing;  
	using dratavo.app;
	using dratavo.app.connection;
	using dratavo.app.connection.manager;
	using dratavo.arch.ui;
	using dratavo.app.ui;

	
	public class AppBackupView: BaseExplorerView
	{
		/// <summary>
		/// Set only by init, and null until then.
		/// </summary>
		Dratavo.CDPClientCore.ApplicationBackupItem mAppBackupItem;

		public override System.Drawing.Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		public AppBackupView(ExplorerView aParent) : base(aParent)
		{
		}

		public void init(Dratavo.CDPClientCore.ApplicationBackupItem aAppBackupItem)
		{
			mAppBackupItem = aAppBackupItem;
		}

		public Dratavo.CDPClientCore.ApplicationBackupItem getAppItem()
		{
			return mAppBackupItem;
		}

		/// <summary>
		/// Appends the application's description to the parent's path, separated by the explorer
		/// path divider.
		/// </summary>
		public override string getPath()
		{
			return getParent().getPath() + ExplorerView.getPathDivider() + mAppBackupItem.Description;
		}

		public override string getDetailPath()
		{
			return getParent().getDetailPath();
		}

		public override System.String getInfo()
		{
			return INFO;
		}

		public override bool isBrowsable()
		{
			return true;
		}

		/// <summary>
		/// Four columns: Name, User, Size and Date. lScratchPad is incremented after each of the
		/// first three headers, so the Date header lands at index 3 without a further increment.
		/// </summary>
		public override System.Windows.Forms.ColumnHeader[] getListColumns()
		{
			System.Windows.Forms.ColumnHeader[] lGridHeader = null;
			int lScratchPad = 0;

			lGridHeader = new ColumnHeader[4];
				
			System.Windows.Forms.ColumnHeader nameHeader = new System.Windows.Forms.ColumnHeader();
			nameHeader.Text = "Name";
			nameHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			nameHeader.Width = 259;
			
			lGridHeader[lScratchPad++] = nameHeader;
			
			System.Windows.Forms.ColumnHeader userHeader = new System.Windows.Forms.ColumnHeader();
			userHeader.Text = "User";
			userHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			userHeader.Width = 150;

			lGridHeader[lScratchPad++] = userHeader;
			
			System.Windows.Forms.ColumnHeader sizeHeader = new System.Windows.Forms.ColumnHeader();
			sizeHeader.Text = "Size";
			sizeHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			sizeHeader.Width = 86;

			lGridHeader[lScratchPad++] = sizeHeader;
			
			System.Windows.Forms.ColumnHeader dateHeader = new System.Windows.Forms.ColumnHeader();
			dateHeader.Text = "Date";
			dateHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			dateHeader.Width = 69;
																	
			lGridHeader[lScratchPad] = dateHeader;

			return lGridHeader;
		}

		/// <summary>
		/// Opens a connection, asks it for the application's root directories and converts them to
		/// rows. The connection is closed before the list is copied to an array. Any exception is
		/// logged and null is returned instead of a partial list.
		/// </summary>
		public override ExplorerListViewItem[] getChildren(IconList aIconList)
		{
			System.Collections.ArrayList childList = new System.Collections.ArrayList();

			try
			{	
				dratavo.app.connection.DratavoClientConnection lConn = dratavo.app.connection.manager.DratavoConnectionManager.GetConnection();
				dratavo.app.connection.manager.BackupDir[] lAppRootList = lConn.GetRootDirectories(mAppBackupItem);

				addExplorerChildren(childList, lAppRootList, aIconList);

				dratavo.app.connection.manager.DratavoConnectionManager.CloseConnection(lConn);

				return (ExplorerListViewItem[])childList.ToArray(typeof(ExplorerListViewItem));
			}
			catch(Exception exp)
			{
				dratavo.app.ui.AppMonitor.getInstance().logException(exp);
			}
			
			return null;
		}

		/// <summary>
		/// BackupFile entries become file rows, and every other BackupDir becomes a folder row that
		/// also receives the current client. Both kinds keep the application item and the entry's
		/// user name.
		/// </summary>
		void addExplorerChildren(System.Collections.ArrayList aExplorerChildList, dratavo.app.connection.manager.BackupDir[] aBackupItemList, IconList aIconList)
		{
			for(int idx = 0; idx < aBackupItemList.Length; idx++)
			{
				dratavo.app.connection.manager.BackupDir lBackupItem = aBackupItemList[idx];

				if(lBackupItem is BackupFile)
				{
					AppRootFileListViewItem lFolderItem = new AppRootFileListViewItem();
					lFolderItem.init(mAppBackupItem, (BackupFile)lBackupItem, lBackupItem.UserName, aIconList);
					aExplorerChildList.Add(lFolderItem);			
				}
				else
				{
					AppRootFolderListViewItem fileNewBackupItem = new AppRootFolderListViewItem();
					fileNewBackupItem.init(mAppBackupItem, lBackupItem, lBackupItem.UserName, AppMonitor.getCurrentClient(), aIconList );
					aExplorerChildList.Add(fileNewBackupItem);			
				}
			}
		}

		public override System.Windows.Forms.Control getDetailControl()
		{
			// Editable applications under local management get the offsite and remove commands.
			// Non-editable ones get a pane with no commands.
			if(AppMonitor.getInstance().isLocalManagementEnabled())
			{
				if(mAppBackupItem.IsEditable)
				{
					ExplorerView.mViewer.newInit(DratavoIcons.Items.ApplicationBackupTitle, mAppBackupItem.Description, ApplicationBackupView.INFO, "");

					ExplorerView.mViewer.addCommand(DratavoIcons.Items.BackupOffsite, "Backup Offsite", new System.EventHandler(offsiteBackupClick), true);
					ExplorerView.mViewer.addCommand(DratavoIcons.Items.RemoveSingle, "Remove Application", new System.EventHandler(removeAppClick), true);
				}
				else
				{
					ExplorerView.mViewer.newInit(DratavoIcons.Items.ApplicationBackupTitle, mAppBackupItem.Description, ApplicationBackupView.INFO, "");
				}
			}
			else
			{
				// Without local management the pane is read-only: it uses the application list
				// label and the INFO text prefixed with "(ReadOnly)".
				ExplorerView.mViewer.newInit(DratavoIcons.Items.ContactsTitle, ApplicationBackupView.LABEL, "(ReadOnly)" + INFO, "");
			}
			return ExplorerView.mViewer;
		}
		
		void removeAppClick(object sender, System.EventArgs e)
		{
			// A fresh connection is taken only to read the local client name, which is passed
			// along with the removal.
			AppBackupCommand.removeAppBackup(mAppBackupItem, DratavoConnectionManager.GetConnection().GetLocalClientName());
		}

		void offsiteBackupClick(object sender, System.EventArgs e)
		{
			AppBackupCommand.offsiteBackupSetting(mAppBackupItem);
		}

		/// <summary>
		/// Same icon slot as ApplicationBackupView.IMAGE_INDEX.
		/// </summary>
		public static int IMAGE_INDEX = 5;
		public static string INFO = "Double click to view/restore data for application.";
	}
}
