/*
 * List row for one contact. The constructor shows the contact placeholder label and icon, and init
 * replaces them with the contact's name and email and stores the contact in Tag. Opening the row
 * builds a ContactView that carries the same contact.
 */
namespace dratavo.arch.explorer
{
	using System.Data.OleDb;
	using System.Windows;
	using System.Windows.Forms;
	using dratavo.app.connection.manager;

	
	public class ContactListViewItem : ExplorerListViewItem
	{
		Contact mContact;

		public ContactListViewItem() : base()
		{
			
			SubItems.Clear();

			UseItemStyleForSubItems = true;
			SubItems[0].Text = ContactView.LABEL;
			ImageIndex = ContactView.IMAGE_INDEX;
			
			mContact = null;
		}
	
		public void init(Contact aContact)
		{
			// Clearing first drops the placeholder, so the row fills ContactsView's Name and Email
			// columns in order.
			SubItems.Clear();
			
			mContact = aContact;

			this.Tag = mContact;

			SubItems[0].Text = mContact.Name;
			SubItems.Add(mContact.Email);			

			ImageIndex = ContactView.IMAGE_INDEX;

			mContact = aContact;
		}

		public override bool isBrowsable()
		{
			return true;
		}

		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			ContactView lContactView = new ContactView(aParent);

			lContactView.init(mContact);

			return lContactView;
		}
	}
}
