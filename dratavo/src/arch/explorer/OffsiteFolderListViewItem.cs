using System;

using dratavo.app.ui;

namespace dratavo.arch.explorer
{
	/// <summary>
	/// Non-browsable entry for one offsite folder. init must run before getExplorerView, or the
	/// view gets a null folder.
	/// </summary>
	public class OffsiteFolderListViewItem: ExplorerListViewItem
	{
		private String mFolder;

		public OffsiteFolderListViewItem()
		{
		}

		public void init( String aFolder )
		{
			// Init GUI control attributes
			SubItems.Clear();
			// Index 0 is reused after Clear, so only the folder name is shown.
			SubItems[0].Text = aFolder;
			ImageIndex = OffsiteFolderView.IMAGE_INDEX;
			UseItemStyleForSubItems = true;

			mFolder = aFolder;
		}

		public override bool isBrowsable()
		{
			return false;
		}

		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			// Have the explorer create the corresponding view for this item.
			OffsiteFolderView aView = new OffsiteFolderView(aParent);
			aView.init( mFolder );
			return aView;
		}

	}
}
