using dratavo.app.ui;

namespace dratavo.arch.explorer
{
	/// <summary>
	/// Browsable list entry that opens the "Offsite Data." view. Its two cells are that view's
	/// label and info text.
	/// </summary>
	public class OffsiteBackupListViewItem: ExplorerListViewItem
	{

		public OffsiteBackupListViewItem()
		{
			// Init GUI control attributes
			SubItems.Clear();
			// The index-0 write below relies on SubItems[0] being available again after Clear.
			UseItemStyleForSubItems = true;
			ImageIndex = OffsiteBackupView.IMAGE_INDEX;
			SubItems[0].Text = OffsiteBackupView.LABEL;
			SubItems.Add( OffsiteBackupView.INFO );
		}

        public override bool isBrowsable()
        {
            return true;
        }

        public override ExplorerView getExplorerView(ExplorerView aParent)
        {
            // Have the explorer create the corresponding view for this item.
            OffsiteBackupView aView = new OffsiteBackupView(aParent);
            return aView;
        }

	}
}
