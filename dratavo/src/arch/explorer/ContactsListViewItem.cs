/*
 * List row for the contacts node, labelled with ContactsView's label and info text. Opening it
 * creates a new ContactsView under the given parent.
 */
namespace dratavo.arch.explorer
{
	using System.Windows;
	using System.Windows.Forms;

	public class ContactsListViewItem : ExplorerListViewItem
	{
		public ContactsListViewItem() : base()
		{
			
			SubItems.Clear();
			UseItemStyleForSubItems = true;

			SubItems[0].Text = ContactsView.LABEL;
			ImageIndex = ContactsView.IMAGE_INDEX;
			SubItems.Add(ContactsView.INFO);
		}

		public override bool isBrowsable()
		{
			return true;
		}

		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			ContactsView lBackupView = new ContactsView(aParent);

			return lBackupView;
		}
	}
}
