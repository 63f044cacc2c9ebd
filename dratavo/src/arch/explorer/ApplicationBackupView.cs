/*
 * Explorer node that lists the client's backup applications. getChildren pulls the application
 * list from a server connection, drops user profile entries and wraps each remaining one as a
 * server row or a plain application row. The detail pane reuses the shared ExplorerView.mViewer
 * and offers an add command only when local management is enabled. Sorting is turned off, and the
 * single column is treated as text.
 */
namespace dratavo.arch.explorer
{
	using System;
	using System.Drawing;  
	using System.Windows;
	using System.Windows.Forms;
	using dratavo.app.connection;
	using dratavo.app.connection.manager;
	using dratavo.arch.ui;
	using dratavo.app.ui;
	
	public class ApplicationBackupView : BaseExplorerView
	{
		public static string LABEL = "Applications";
		public static int IMAGE_INDEX = 5;
		public static string INFO = "Select specific applications for backup";
		
		public override System.Drawing.Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		public ApplicationBackupView(ExplorerView aParent) : base(aParent)
		{
		}

		/// <summary>
		/// With no parent this node is the root, so its path is just "Applications".
		/// </summary>
		public override string getPath()
		{
			if(getParent() == null)
				return LABEL;
			
			return getParent().getPath() + ExplorerView.getPathDivider() + LABEL;
		}

		public override string getDetailPath()
		{
			return getParent().getDetailPath();
		}

		public override System.String getInfo()
		{
			return INFO;
		}

		/// <summary>
		/// Only DETAIL_PANE_REFRESH returns true; every other message returns false.
		/// </summary>
		public override bool update(byte aMessage, object aHint)
		{
			switch(aMessage)
			{
				case AppMonitor.DETAIL_PANE_REFRESH:
					return true;
			}

			return false;
		}

		public override System.Windows.Forms.ColumnHeader[] getListColumns()
		{
			System.Windows.Forms.ColumnHeader[] lGridHeader = new ColumnHeader[1];
				
			System.Windows.Forms.ColumnHeader nameHeader = new System.Windows.Forms.ColumnHeader();
			nameHeader.Text = "Application";
			nameHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			nameHeader.Width = 400;

			lGridHeader[0] = nameHeader;
			
			return lGridHeader;
		}

		/// <summary>
		/// Turns off sorting and makes headers non-clickable. A subSortTextCol of -1 marks that
		/// there is no secondary text column.
		/// </summary>
		public override void setSortOptions(ListView listView, ref int subSortTextCol)
		{
			listView.Sorting = System.Windows.Forms.SortOrder.None;
			listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			subSortTextCol = -1;
		}

		/// <summary>
		/// Every column, column 0 included, is reported as text.
		/// </summary>
		public override ListViewSortType getSortType(int column)
		{							
			ListViewSortType lStype = ListViewSortType.Text; 
						
			switch(column)
			{				
				case 0:
					lStype = ListViewSortType.Text;
					break;
			}
			
			return lStype;
		}


		/// <summary>
		/// The array is rebuilt after each loop pass, so it holds the items kept so far. With an
		/// empty application list the loop never runs and null is returned. If an exception occurs,
		/// it is logged and the last array built is returned.
		/// </summary>
		public override ExplorerListViewItem[] getChildren(IconList aIconList)
		{
			ExplorerListViewItem[] childList = null;

			try
			{	
				dratavo.app.connection.DratavoClientConnection con = dratavo.app.connection.manager.DratavoConnectionManager.GetConnection();
				Dratavo.CDPClientCore.ApplicationBackupItem[] lBackupItemList = con.GetClientApplications();

				System.Collections.ArrayList lExplorerChildList = new System.Collections.ArrayList();

				// Filter out the client user profile apps
				for(int idx = 0; idx < lBackupItemList.Length; idx++)
				{
					Dratavo.CDPClientCore.ApplicationBackupItem lBackupItem = lBackupItemList[idx];
					// The match is case-sensitive: any description containing "User Profile" is
					// skipped.
					if(!(lBackupItem.Description.IndexOf("User Profile") != -1))
					{
						// Applications that implement IBackupServerApplication get the server row
						// type.
						if(lBackupItem.BackupApplication is Dratavo.CDPClientCore.Application.IBackupServerApplication)
						{
							ServerAppBackupListViewItem lBackupItemView = new ServerAppBackupListViewItem();
							lBackupItemView.init(lBackupItem);
							lExplorerChildList.Add(lBackupItemView);
						}
						else
						{
							AppBackupListViewItem lBackupItemView = new AppBackupListViewItem();
							lBackupItemView.init(lBackupItem);
							lExplorerChildList.Add(lBackupItemView);
						}
					}

					childList = (ExplorerListViewItem[])lExplorerChildList.ToArray(typeof(ExplorerListViewItem));
				}
			}
			catch(System.Exception exp)
			{
				dratavo.app.ui.AppMonitor.getInstance().logException(exp);
			}

			return childList;
		}

		public override bool isBrowsable()
		{
			return true;
		}

		public override System.Windows.Forms.Control getDetailControl()
		{
			ExplorerView.mViewer.newInit(DratavoIcons.Items.ApplicationBackupTitle, LABEL, INFO, "");

			// "Add Application" is offered only when local management is enabled.
			if(AppMonitor.getInstance().isLocalManagementEnabled())
			{
				ExplorerView.mViewer.addCommand(DratavoIcons.Items.Add, "Add Application", new System.EventHandler(addApplication), true);
			}

			return ExplorerView.mViewer;
		}

		void addApplication(object sender, EventArgs e)
		{			
			AppBackupCommand.addAppBackup();
		}
	}
}
