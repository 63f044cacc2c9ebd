/*
 * List entry leading to the status view. It takes StatusView's image index, shows a label and a
 * description from CDPLang, and builds a StatusView under the given parent when opened.
 */
using dratavo.app.ui;
using dratavo.arch.lang;

namespace dratavo.arch.explorer
{
	public class StatusListViewItem: ExplorerListViewItem
	{

		public StatusListViewItem()
		{
			// Init GUI control attributes
			SubItems.Clear();
			UseItemStyleForSubItems = true;
            ImageIndex = StatusView.IMAGE_INDEX;
            SubItems[0].Text = CDPLang.GetCDPLang().GetString("T1103", "System");
            SubItems.Add(CDPLang.GetCDPLang().GetString("T1104", "Policy to set predetermined backups and restrict access."));
		}

        public override bool isBrowsable()
        {
            return true;
        }

        /// <summary>
        /// Each call creates a fresh view, and nothing is cached on the item.
        /// </summary>
        public override ExplorerView getExplorerView(ExplorerView aParent)
        {
            // Have the explorer create the corresponding view for this item.
            StatusView aView = new StatusView(aParent);
            return aView;
        }

	}
}
