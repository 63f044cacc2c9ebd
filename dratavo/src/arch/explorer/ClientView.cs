/*
 * Represents one agent node in the explorer tree, identified by the name passed to init. Its path
 * strings extend the parent's with this name. Its children are a fixed set of list items plus
 * optional ones chosen by AppMonitor settings. Its detail view is a single ClientControl shared by
 * every instance. Both getChildren and getDetailControl first make AppMonitor impersonate this
 * agent, so the items and control built afterward are created while this agent is the impersonated
 * one.
 */
namespace dratavo.arch.explorer
{
	using System.Text;
	using Dratavo.CDPClientCore;
	using System.Windows.Forms;
	using System.Collections;
	using dratavo.arch.ui;
	using System.Drawing;
	using dratavo.client;
	using dratavo.app.ui;
	using dratavo.arch.lang;

	public class ClientView : BaseExplorerView
	{
		/// <summary>
		/// Static, so every ClientView returns the same control and context menu; getDetailControl
		/// re-initializes it for the current agent on each call.
		/// </summary>
		protected static ClientControl mClientControl = new ClientControl();
		private string mClientName;

		public ClientView(ExplorerView aParent) : base(aParent)
		{
		}

		public static string GetLabel()
		{
			return CDPLang.GetCDPLang().GetString("T1262", "PritaVio CDP Agent");
		}


		public void init(string aName)
		{
			mClientName = aName;
		}

		public string getName()
		{
			return mClientName;
		}

		public override Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		public static int IMAGE_INDEX = 3;

		/// <summary>
		/// With no parent and name "alpha" the result is "Client[alpha]"; with a parent, the
		/// parent's path and the divider are put in front.
		/// </summary>
		public override string getPath()
		{
			string lPath = "";

			if(getParent() != null)
			{
				lPath = getParent().getPath() + ExplorerView.getPathDivider();
			}

			return lPath + "Client[" + mClientName + "]";
		}

		public override string getDetailPath()
		{
			string lDetailPath = "";

			if(getParent() != null)
			{
				lDetailPath = getParent().getDetailPath() + "\n";
			}

			return lDetailPath + "Client: " + mClientName;
		}

		public override ColumnHeader[] getListColumns()
		{
			ColumnHeader[] lColumnHeaders = new ColumnHeader[2];
			lColumnHeaders[0] = new ColumnHeader();  
			lColumnHeaders[0].Text = "Name";
			lColumnHeaders[0].TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			lColumnHeaders[0].Width = 175;

			lColumnHeaders[1] = new ColumnHeader();  
			lColumnHeaders[1].Text = "Description";
			lColumnHeaders[1].TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			lColumnHeaders[1].Width = 350;
 

			return lColumnHeaders;
		}

		public override void setSortOptions(ListView listView, ref int subSortTextCol)
		{
			listView.Sorting = System.Windows.Forms.SortOrder.None;
			listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;	
			subSortTextCol = 0;
		}

		/// <summary>
		/// Every column, whether listed in the switch or not, sorts as text.
		/// </summary>
		public override ListViewSortType getSortType(int column)
		{
			ListViewSortType lType = ListViewSortType.Text;

			switch(column)
			{
				case 0 :
				case 1 :
				{
					lType = ListViewSortType.Text;
					break;
				}
			}

			return lType;
		}

		public override ExplorerListViewItem[] getChildren(IconList aIconList)
		{
			AppMonitor.impersonateClient(mClientName);

			ArrayList lItems = new ArrayList();

			lItems.Add(new StatusListViewItem());
			lItems.Add(new FolderBackupListViewItem());
			lItems.Add(new ApplicationBackupListViewItem());

			// The offsite and contacts items are added only when AppMonitor reports those features
			// enabled, so the array holds three to five items.
			if(AppMonitor.getInstance().isOffsiteStorageEnabled())
			{
				lItems.Add(new OffsiteBackupListViewItem());
			}

			if(AppMonitor.getInstance().isRemoteShareEnabled() == true)
			{
				lItems.Add(new ContactsListViewItem());
			}

			return (ExplorerListViewItem[])lItems.ToArray(typeof(ExplorerListViewItem));
		}

		public override ContextMenu getContextMenu()
		{
			return mClientControl.getContextMenu();
		}

		public override System.Windows.Forms.Control getDetailControl()
		{
			// Impersonation is set before initialize so the shared control is initialized while
			// this agent is the impersonated one.
			AppMonitor.impersonateClient(mClientName);
			mClientControl.initialize();
			return mClientControl;
		}
	}
}
