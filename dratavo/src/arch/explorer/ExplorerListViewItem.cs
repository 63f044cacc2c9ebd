/*
 * Base for explorer list rows: each one says whether it can be opened and builds its ExplorerView
 * under a given parent.
 */
using System.Windows.Forms;

namespace dratavo.arch.explorer
{
	#region ExplorerListViewItem
	public abstract class ExplorerListViewItem : ListViewItem
	{
		public ExplorerListViewItem()
		{
		}
		//
		public abstract bool isBrowsable();
		//
		public abstract ExplorerView getExplorerView(ExplorerView aParent);
	}
	#endregion
}
