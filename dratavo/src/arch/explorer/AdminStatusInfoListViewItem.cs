/*
 * Non-browsable two-column list row (name, then description) used inside the system status view;
 * opening it builds a fresh AdminStatusView, and init clears any existing columns before filling
 * them.
 */
namespace dratavo.arch.explorer
{
    using System;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for AdminStatusInfoListViewItem.
	/// </summary>
	public class AdminStatusInfoListViewItem : ExplorerListViewItem
	{
		public AdminStatusInfoListViewItem()
		{
		}

		public void init(String aName, String aDesc)
		{
			this.SubItems.Clear();
			UseItemStyleForSubItems = true;
			this.SubItems[0].Text = aName;
			this.SubItems.Add(aDesc);
		}

		public override bool isBrowsable()
		{
			return false;
		}

		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			AdminStatusView ret = new AdminStatusView(aParent);
			return ret;
		}
	}
}
