using System.Windows.Forms;

using dratavo.app.ui;
using dratavo.arch.explorer;

namespace dratavo.arch.explorer
{
	/// <summary>
	/// Summary description for ClientsListViewItem.
	/// </summary>
	public class ClientsListViewItem : ExplorerListViewItem
	{
		public ClientsListViewItem()
		{

			// Clearing keeps the one sub-item that mirrors the item text, so setting index 0 and
			// then adding the info column yields two columns.
			SubItems.Clear();
			UseItemStyleForSubItems=true;

			SubItems[0].Text=ClientsView.GetLabel();

			ImageIndex=ClientsView.IMAGE_INDEX;

			SubItems.Add(ClientsView.GetInfo());
		}

		#region PUBLIC METHODS
		/// <summary>
		/// The agent list can be opened to show its agents.
		/// </summary>
		public override bool isBrowsable()
		{
			return true;
		}
		#endregion PUBLIC METHODS

		#region OVERRIDE EXPLORER LISTVIEWITEM METHODS
		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			ClientsView lView=new ClientsView(aParent);
			return lView;
		}


		#endregion OVERRIDE EXPLORER LISTVIEWITEM METHODS
	}
}
