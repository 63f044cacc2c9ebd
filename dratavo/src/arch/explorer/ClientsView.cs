/*
 * Represents the node that lists all agents, whose children are fetched from the server through
 * DratavoConnectionManager. Its path appends the localized label to the parent's path, while its
 * detail path is the parent's unchanged. The detail control is the inherited mViewer, refilled
 * with a title, a hint and an add-agent command on every call.
 */
namespace dratavo.arch.explorer
{
	using System;
	using System.Text;
	using Dratavo.CDPClientCore;
	using System.Windows.Forms;
	using System.Drawing;
	using dratavo.arch.ui;
	using dratavo.arch.lang;
	using dratavo.app.ui;

	public class ClientsView : BaseExplorerView
	{
		public ClientsView(ExplorerView aParent) : base(aParent)
		{
		}

		public static string GetLabel()
		{
			return CDPLang.GetCDPLang().GetString("T1086", "Agents");
		}

		public static string GetInfo()
		{
			return CDPLang.GetCDPLang().GetString("T1212", "Administer all agents currently connected to this CDP Server.");
		}
		
		public override Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		public static int IMAGE_INDEX = 3;

		/// <summary>
		/// Without a parent the label alone is the path, for example "Agents" when the lookup falls
		/// back to its default.
		/// </summary>
		public override string getPath()
		{
			if(getParent() == null)
			{
				return GetLabel();
			}
		
			return getParent().getPath() + ExplorerView.getPathDivider() + GetLabel();
		}

		public override string getDetailPath()
		{
			// Adds nothing of its own, so this node shows the same detail path as its parent.
			return getParent().getDetailPath();
		}
		    
		public override string getInfo()
		{
			return GetInfo();
		}

		public override ColumnHeader[] getListColumns()
		{
			ColumnHeader[] lColumnHeaders = new ColumnHeader[1];
			lColumnHeaders[0] = new ColumnHeader();  
			lColumnHeaders[0].Text = CDPLang.GetCDPLang().GetString("T1211", "PritaVio CDP Agents");
			lColumnHeaders[0].TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			lColumnHeaders[0].Width = 300;

			return lColumnHeaders;
		}

		public override void setSortOptions(ListView listView, ref int subSortTextCol)
		{
			listView.Sorting = System.Windows.Forms.SortOrder.None;
			listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;	
			subSortTextCol = 0;
		}

		public override ListViewSortType getSortType(int column)
		{
			ListViewSortType lType = ListViewSortType.Text;

			switch(column)
			{
				case 0:
				{
					lType = ListViewSortType.Text;
					break;
				}
			}

			return lType;
		}

		/// <summary>
		/// Reports true only for MakeNotification and false for any other message.
		/// </summary>
		public override bool update(byte aMessage, object aHint)
		{
			switch(aMessage)
			{
				case (byte)ViewMessages.MakeNotification :
				{
					return true;
				}
			}

			return false;
		}

		public override ExplorerListViewItem[] getChildren(IconList aIconList)
		{
			try
			{
				// The connection is closed right after the name list is fetched, before any list
				// items are built.
				dratavo.app.connection.DratavoClientConnection lConnection = dratavo.app.connection.manager.DratavoConnectionManager.GetConnection();
				string[] lClients = lConnection.GetDratavoClients();
				dratavo.app.connection.manager.DratavoConnectionManager.CloseConnection(lConnection);

				// Builds one ClientListViewItem per name, in the order returned. An empty name
				// list gives an empty array, not null.
				ExplorerListViewItem[] lListViewItems = new ExplorerListViewItem[lClients.Length];

				for(int i=0; i<lClients.Length; i++)
				{
					ClientListViewItem lListViewItem = new ClientListViewItem();
					lListViewItem.init(lClients[i]);
					lListViewItems[i] = lListViewItem;
				}

				return lListViewItems;
			}
			catch(DratavoException e)
			{
				// On a DratavoException the error is logged and null is returned rather than an
				// empty array. Other exception types are not caught here.
				AppMonitor.getInstance().logException(e);
			}

			return null;
		}

		public override System.Windows.Forms.Control getDetailControl()
		{
			// The shared mViewer is reset with newInit before the command is added, each time this
			// method runs.
			mViewer.newInit(
				DratavoIcons.Items.ClientsTitle,
				CDPLang.GetCDPLang().GetString("T1086", "Agents"),
				CDPLang.GetCDPLang().GetString("T1213", "Click on an agent to view and modify settings."),
				"");

			mViewer.addCommand(
				DratavoIcons.Items.Client, 
				CDPLang.GetCDPLang().GetString("T1210", "Add New Agent"), 
				new System.EventHandler(addNewClient),
				true);

			return mViewer;
		}

		/// <summary>
		/// Handler wired to the add-agent command in getDetailControl; sender and arguments are
		/// ignored.
		/// </summary>
		private void addNewClient(object sender, EventArgs e)
		{
			ClientCommand.addClient();
		}

	}
}
