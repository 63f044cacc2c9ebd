using dratavo.app.connection;
using dratavo.arch.ui;
using dratavo.arch.lang;
using dratavo.app.ui;

namespace dratavo.arch.explorer
{
	/// <summary>
	/// List item that opens the offsite applications view
	/// </summary>
	public class OffsiteApplicationsListViewItem : ExplorerListViewItem
	{						
		/// <summary>
		/// Constructor
		/// </summary>	
		public OffsiteApplicationsListViewItem()
		{								
			// The first sub-item survives Clear and takes the label; the info text goes in a
			// second column.
			SubItems.Clear();
			// Sub-items share the item style, unlike the folder items.
			UseItemStyleForSubItems = true;

			ImageIndex     = OffsiteApplicationsView.IMAGE_INDEX;
			SubItems[0].Text = OffsiteApplicationsView.GetLabel();
			SubItems.Add(OffsiteApplicationsView.GetInfo());				
		}
		
		/// <summary>
		/// Is the list item selectable
		/// </summary>
		/// <returns></returns>
		public override bool isBrowsable()
		{
			return true;
		}
	
		/// <summary>
        /// Loads the offsite applications view
		/// </summary>
		/// <returns></returns>
		public override ExplorerView getExplorerView(ExplorerView aParent)
		{					
			OffsiteApplicationsView retVal = new OffsiteApplicationsView(aParent);
			return retVal;
		}				
	}
}
