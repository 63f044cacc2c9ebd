using dratavo.app.connection;
using dratavo.arch.lang;
using dratavo.arch.ui;
using dratavo.app.ui;

namespace dratavo.arch.explorer
{
	/// <summary>
	/// A single application marked for offsite storage
	/// </summary>
	public class OffsiteAppBackupListViewItem :  ExplorerListViewItem
	{				
		private Dratavo.CDPClientCore.ApplicationBackupItem mAppBackupItem;
				
		public OffsiteAppBackupListViewItem()
		{								
		}

		/// <summary>
		/// Get the application backup item
		/// </summary>
		/// <returns></returns>
		public Dratavo.CDPClientCore.ApplicationBackupItem getApplication()
		{
			return mAppBackupItem;
		}

		/// <summary>
		/// Set the data to the list item
		/// </summary>
		/// <param name="aBackupItem">Application backup item</param>
		public void init(Dratavo.CDPClientCore.ApplicationBackupItem aBackupItem)															
		{							
			// SubItems keeps its first entry after Clear, so index 0 can be set.
			SubItems.Clear();

			mAppBackupItem = aBackupItem;			

			ImageIndex     = OffsiteApplicationView.IMAGE_INDEX;

			SubItems[0].Text = aBackupItem.Description;						
		}
		
		/// <summary>
		/// Is the list item selectable
		/// </summary>
		/// <returns></returns>
		public override bool isBrowsable()
		{
			// Offsite application items cannot be opened into a deeper view.
			return false;
		}
				
		/// <summary>
        /// Does not yet define further details
		/// </summary>
		/// <returns></returns>
		public override ExplorerView getExplorerView(ExplorerView aParent)
		{					
			// Returns a new OffsiteApplicationView for this item's application.
			OffsiteApplicationView retVal = new OffsiteApplicationView(aParent);
			retVal.init(mAppBackupItem);
			return retVal;
		}						
	}
}
