using dratavo.app.ui;

namespace dratavo.arch.explorer
{
	/// <summary>
	/// Browsable entry that opens the offsite folders view. Its label and info come from
	/// OffsiteFoldersView, so both places show the same text.
	/// </summary>
	public class OffsiteFoldersListViewItem: ExplorerListViewItem
	{

		public OffsiteFoldersListViewItem()
		{
			// Init GUI control attributes
			SubItems.Clear();
			UseItemStyleForSubItems = true;
			ImageIndex = OffsiteFoldersView.IMAGE_INDEX;
			SubItems[0].Text = OffsiteFoldersView.GetLabel();
			SubItems.Add( OffsiteFoldersView.GetInfo() );
		}

        public override bool isBrowsable()
        {
            return true;
        }

        public override ExplorerView getExplorerView(ExplorerView aParent)
        {
            // Have the explorer create the corresponding view for this item.
            OffsiteFoldersView aView = new OffsiteFoldersView(aParent);
            return aView;
        }

	}
}
