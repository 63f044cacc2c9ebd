using System.Windows.Forms;

using dratavo.app.ui;
using dratavo.arch.explorer;

namespace dratavo.arch.explorer
{
	/// <summary>
	/// Summary description for ClientListViewItem.
	/// </summary>
	public class ClientListViewItem : ExplorerListViewItem
	{
		private string mClientName;

		public ClientListViewItem()
		{
			mClientName="";
		}

		#region PUBLIC METHODS
		/// <summary>
		/// A single agent is a leaf and cannot be browsed into.
		/// </summary>
		public override bool isBrowsable()
		{
			return false;
		}

		public void init(string aClientName)
		{
			// Clearing SubItems still leaves one sub-item, the item's own text, so index 0 stays
			// valid.
			SubItems.Clear();
			UseItemStyleForSubItems=true;

			SubItems[0].Text=aClientName;
			ImageIndex=ClientView.IMAGE_INDEX;

			mClientName=aClientName;
		}
		#endregion PUBLIC METHODS

		#region OVERRIDE EXPLORER LISTVIEWITEM METHODS
		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			// The view is built from the stored name, so init must run before the item is opened.
			ClientView lView=new ClientView(aParent);
			lView.init(mClientName);
			return lView;
		}
		#endregion OVERRIDE EXPLORER LISTVIEWITEM METHODS
	}
}
