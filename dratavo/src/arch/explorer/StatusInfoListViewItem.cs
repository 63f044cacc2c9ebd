using System;

using dratavo.app.ui;
 
namespace dratavo.arch.explorer
{
	/// <summary>
	/// Name and description row used by the status list. It is not browsable, and its explorer view
	/// is a StatusInfoView.
	/// </summary>
	public class StatusInfoListViewItem: ExplorerListViewItem
	{
		public StatusInfoListViewItem()
		{
		}
		
		/// <summary>
		/// Clear drops earlier cells first, so both texts are set again on every call.
		/// </summary>
		public void init( String aName, String aDesc )
		{
			// Init GUI control attributes
			SubItems.Clear();
			UseItemStyleForSubItems = true;
			SubItems[0].Text = aName;
			SubItems.Add( aDesc );
		}

        public override bool isBrowsable()
        {
            return false;
        }

        public override ExplorerView getExplorerView(ExplorerView aParent)
        {
            // Have the explorer create the corresponding view for this item.
            StatusInfoView aView = new StatusInfoView(aParent);
            return aView;
        }

	}
}
