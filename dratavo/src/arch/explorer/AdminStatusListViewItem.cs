/*
 * Browsable entry row that leads into the system status view: the constructor takes its icon,
 * label and info column from AdminStatusView's static members, and opening it builds an
 * AdminStatusView under the given parent.
 */
namespace dratavo.arch.explorer
{
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for AdminStatusListViewItem.
	/// </summary>
	public class AdminStatusListViewItem : ExplorerListViewItem
	{
		public AdminStatusListViewItem()
		{
			SubItems.Clear();
			UseItemStyleForSubItems = true;
			this.ImageIndex = AdminStatusView.IMAGE_INDEX;
			this.SubItems[0].Text = AdminStatusView.GetLabel();
			this.SubItems.Add(AdminStatusView.GetInfo());
		}

		public override bool isBrowsable()
		{
			return true;
		}

		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			AdminStatusView ret = new AdminStatusView(aParent);
			return ret;
		}
	}
}
