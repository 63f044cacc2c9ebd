/*
 * List row for the application list node. It shows ApplicationBackupView's label, icon and info
 * text, and opening it creates a fresh ApplicationBackupView under the given parent.
 */
namespace dratavo.arch.explorer
{
	using System.Windows;
	using System.Windows.Forms;

	public class ApplicationBackupListViewItem : ExplorerListViewItem
	{
		public ApplicationBackupListViewItem() : base()
		{
			SubItems.Clear();
			UseItemStyleForSubItems = true;

			SubItems[0].Text = ApplicationBackupView.LABEL;
			ImageIndex = ApplicationBackupView.IMAGE_INDEX;
			SubItems.Add(ApplicationBackupView.INFO);
		}

		public override bool isBrowsable()
		{
			return true;
		}

		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			ApplicationBackupView lBackupView = new ApplicationBackupView(aParent);

			return lBackupView;
		}
	}
}
