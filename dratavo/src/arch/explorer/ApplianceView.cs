/*
 * Explorer node for the appliance: it shows the server description as its name, fixed info text
 * and icon, a two-column list sorted as text, and three fixed child items for admin status,
 * policies and clients. The name is fetched once in the constructor, so the path strings built
 * later reuse that value rather than asking the server again.
 */
using dratavo.arch.ui;
using dratavo.arch.lang;
using dratavo.app.connection.manager;
using System.Windows.Forms;
using dratavo.app.ui;
using System.Drawing;
namespace dratavo.arch.explorer
{
	public class ApplianceView : ExplorerView
	{
		private string mApplianceName;
		public ApplianceView( ExplorerView aParent ) : base(aParent)
		{
			// Starts empty so the name and paths still render when the server cannot be reached; a
			// Dratavo exception is only logged and the view is still built.
			mApplianceName = "";
			try
			{
				dratavo.app.connection.DratavoClientConnection cc = DratavoConnectionManager.GetConnection();
				mApplianceName = cc.GetServerDescription();
			}
			catch( Dratavo.CDPClientCore.DratavoException e ) { AppMonitor.getInstance().logException( e ); }
		}

		public string getName()
		{
			return mApplianceName;
		}

		/// <summary>
		/// With an empty name, as after a failed lookup, this returns "Appliance []".
		/// </summary>
		public override string getPath()
		{
			return "Appliance [" + mApplianceName + "]";
		}
		public override string getDetailPath()
		{
			return "Appliance: " + mApplianceName;
		}
		public override string getInfo()
		{
			return "Administer clients and general server settings";
		}
		public override Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		/// <summary>
		/// Public and static, so every ApplianceView shares this one index into the icon list.
		/// </summary>
		public static int IMAGE_INDEX = 0;

		public override ColumnHeader[] getListColumns()
		{
			ColumnHeader[] columns = new ColumnHeader[2];

			columns[0] = new ColumnHeader();
			columns[0].Text = "Name";
			columns[0].TextAlign = HorizontalAlignment.Left;
			columns[0].Width = 175; 

			columns[1] = new ColumnHeader();
			columns[1].Text = "Description";
			columns[1].TextAlign = HorizontalAlignment.Left;
			columns[1].Width = 350; 

			return columns;
		}

		public override void setSortOptions( ListView listView, ref int subSortTextCol )
		{
			listView.Sorting = SortOrder.None;
			listView.HeaderStyle = ColumnHeaderStyle.Clickable;
			// subSortTextCol is passed by reference and reset to column 0 here.
			subSortTextCol = 0;
		}

		public override ListViewSortType getSortType( int column )
		{
			// Both columns sort as text, and any other column index keeps this same default.
			ListViewSortType lvSortType = ListViewSortType.Text;

			switch( column )
			{
				case 0:
					lvSortType = ListViewSortType.Text;
					break;
				case 1:
					lvSortType = ListViewSortType.Text;
					break;
			}

			return lvSortType;
		}

		public override ExplorerListViewItem[] getChildren(IconList aIconList)
		{
			// A fresh array of three items is built on each call; aIconList is not used by this
			// method.
			ExplorerListViewItem[] items = new ExplorerListViewItem[3];
			items[0] = new AdminStatusListViewItem();
			items[1] = new PoliciesListViewItem();
			items[2] = new ClientsListViewItem();

			return items;
		}
	}
}
