/*
 * Represents the policies node. It lists each policy from the server as a PolicyListViewItem under
 * name and quota columns, and offers commands to add a policy or edit the default one. Path
 * strings follow the same scheme as the other explorer views, appending the localized label to the
 * parent's path. Both commands call the same PolicyCommand methods as PoliciesControl's toolbar.
 */
namespace dratavo.arch.explorer
{
	using System;
	using System.Text;
	using System.Windows.Forms;
	using dratavo.arch.ui;
	using System.Drawing;
	using dratavo.app.ui;
	using dratavo.arch.lang;
	using dratavo.admin;
	using dratavo.app.connection;
	using dratavo.app.connection.manager;
	using Dratavo.CDPClientCore;

	public class PoliciesView : BaseExplorerView
	{
		public PoliciesView(ExplorerView aParent) : base(aParent)
		{
		}

		public static string GetLabel()
		{
			return CDPLang.GetCDPLang().GetString("T1265", "Policies");
		}

		public static string GetInfo()
		{
			return CDPLang.GetCDPLang().GetString("T1266", "Create policies to set client features and quotas.");
		}
		
		public override Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		/// <summary>
		/// PoliciesListViewItem uses this as its image index, so the list entry and the view show
		/// the same icon.
		/// </summary>
		public static int IMAGE_INDEX = 18;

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
			return getParent().getDetailPath();
		}
		    
		public override string getInfo()
		{
			return GetInfo();
		}

		/// <summary>
		/// Returns true for RefreshPolicies and RefreshFromServer and false for every other
		/// message.
		/// </summary>
		public override bool update(byte aMessage, object aHint)
		{

			switch(aMessage)
			{
				case (byte)ViewMessages.RefreshPolicies :
				{
					return true;
				}
				case (byte)ViewMessages.RefreshFromServer :
				{
					return true;
				}
			}

			return false;
		}

		public override ColumnHeader[] getListColumns()
		{
			ColumnHeader[] lColumnHeaders = new ColumnHeader[2];
			lColumnHeaders[0] = new ColumnHeader();  
			lColumnHeaders[0].Text = CDPLang.GetCDPLang().GetString("T1048", "Name");
			lColumnHeaders[0].TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			lColumnHeaders[0].Width = 195;

			lColumnHeaders[1] = new ColumnHeader();  
			lColumnHeaders[1].Text = CDPLang.GetCDPLang().GetString("T1034", "Quota");
			lColumnHeaders[1].TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			lColumnHeaders[1].Width = 65;

			return lColumnHeaders;
		}

		public override void setSortOptions(ListView listView, ref int subSortTextCol)
		{
			listView.Sorting = System.Windows.Forms.SortOrder.None;
			listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;	
			subSortTextCol = 0;
		}

		/// <summary>
		/// Column 1 holds quotas and uses SizeOneUnit ordering; column 0 and any other index sort
		/// as text.
		/// </summary>
		public override ListViewSortType getSortType(int column)
		{
			ListViewSortType lType = ListViewSortType.Text;

			switch(column)
			{
				case 0 :
				{
					lType = ListViewSortType.Text;
					break;
				}
				case 1 :
				{
					lType = ListViewSortType.SizeOneUnit;
					break;
				}
			}

			return lType;
		}


		/// <summary>
		/// Any exception is caught and logged; if it happens before the array is created, null is
		/// returned.
		/// </summary>
		public override ExplorerListViewItem[] getChildren(IconList aIconList)
		{
			ExplorerListViewItem[] lListViewItems = null;

			try
			{
				DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
				Policy[] lPolicies = lConnection.GetPolicies();

				// A server returning no policies yields an empty array rather than null.
				lListViewItems = new ExplorerListViewItem[lPolicies.Length];

				for(int i=0; i<lPolicies.Length; i++)
				{
					Policy lPolicy = lPolicies[i];
					PolicyListViewItem lListViewItem = new PolicyListViewItem();
					lListViewItem.init(lPolicy);
					lListViewItems[i] = lListViewItem;
				}
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}

			return lListViewItems;
		}

		/// <summary>
		/// Each call resets mViewer and then adds the two commands in order: add new policy, then
		/// edit default policy.
		/// </summary>
		public override System.Windows.Forms.Control getDetailControl()
		{
			CDPLang lLang = CDPLang.GetCDPLang();

			mViewer.newInit(
				DratavoIcons.Items.FileBackupTitle,
				lLang.GetString("T1265", "Policies"),
				lLang.GetString("T1267", "Click on a policy to view and modify settings."),
				"");

			mViewer.addCommand(
				DratavoIcons.Items.Policy, 
				lLang.GetString("T1643", "Add New Policy"), 
				new System.EventHandler(addNewPolicy),
				true);

			mViewer.addCommand(
				DratavoIcons.Items.Policy, 
				lLang.GetString("T1644", "Edit Default Policy"), 
				new System.EventHandler(editDefaultPolicy),
				true);

			return mViewer;
		}

		/// <summary>
		/// These handlers ignore sender and arguments and call the same PolicyCommand methods as
		/// PoliciesControl's toolbar.
		/// </summary>
		private void addNewPolicy(object sender, EventArgs e)
		{
			PolicyCommand.addPolicy();
		}

		private void editDefaultPolicy(object sender, EventArgs e)
		{
			PolicyCommand.editMasterPolicy();
		}


	}
}
