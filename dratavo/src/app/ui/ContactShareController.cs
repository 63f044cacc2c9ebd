/*
 * Manages contact shares for one folder inside a ContactShareControl. It pulls the list views from
 * the view by name, hooks the context menu's Add and Remove items, and passes each action to
 * ContactShareCommands together with the folder stored by setFolder. The list is reloaded when the
 * controller starts and whenever AppMonitor sends SHARES_CHANGED, and addContacts turns a Contact
 * array into ContactItem rows.
 */
using System;

using System.Windows.Forms;
using dratavo.app.connection.manager;

namespace dratavo.app.ui
{
	public class ContactShareController : Controller
	{
		public static readonly String ADDRESS_LISTVIEW = "mAddressListView";
		public static readonly String LASSOCLIENT_LISTVIEW = "mMachineListView";

		public static readonly String ADDFOLDER_LABEL = "mAddFolderShareLabel";
		
		public static readonly String TOOLBAR = "mToolBar";
		
		protected ListView mAddressListView;
		protected ListView mDratavoClientListView;

		protected MenuItem mAddContact;
		protected MenuItem mRemoveContact;
		
		protected String mFolder;
		
		//======================================================================
		public ContactShareController() : base(new ContactShareControl())
		{
			mAddressListView = (ListView)mView.getControl(ADDRESS_LISTVIEW);
			mDratavoClientListView = (ListView)mView.getControl(LASSOCLIENT_LISTVIEW);

			// MenuItems[0] is "Add Contact" and [1] is "Remove Contact", in the order
			// ContactShareControl adds them.
			mAddContact = mAddressListView.ContextMenu.MenuItems[0];
			mAddContact.Click += new System.EventHandler( addContactClick );

			mRemoveContact = mAddressListView.ContextMenu.MenuItems[1];
			mRemoveContact.Click += new System.EventHandler( removeContactClick );
		}

		//======================================================================
		public override void start()
		{
			base.start();
			refresh();
		}

		//======================================================================
		public override void update(byte aMessage, Object aHint)
		{
			base.update(aMessage, aHint);
			switch (aMessage)
			{
				// Only SHARES_CHANGED reloads the lists; other messages go no further than the base
				// handler.
				case AppMonitor.SHARES_CHANGED:
				{
					refresh();	
					break;
				}
			}
		}
		
		//======================================================================
		public void setFolder ( String aFolder )
		{
			// Both menu handlers pass this value as it is, so it should be set before the menu is
			// used; until then they get null.
			mFolder = aFolder;
		}
		
		//======================================================================
		private void addContactClick(Object aHint, EventArgs args)
		{		
			ContactShareCommands.addShare(mFolder);
		}	
		
		//======================================================================
		private void removeContactClick(Object aHint, EventArgs args)
		{
			if ( mDratavoClientListView.FocusedItem != null )
			{
				// Each row must be a ContactItem whose Tag is a Contact, or these casts throw
				// InvalidCastException.
				ContactItem item = (ContactItem)mDratavoClientListView.FocusedItem;
				Contact contact = (Contact)item.Tag;
				
				ContactShareCommands.removeShare( contact, mFolder);
			}
			
			// This is not an else branch: if both lists have a focused item, removeShare runs once
			// for each contact.
			if ( mAddressListView.FocusedItem != null )
			{
				ContactItem item = (ContactItem)mAddressListView.FocusedItem;
				Contact contact = (Contact)item.Tag;
				
				ContactShareCommands.removeShare( contact, mFolder);
			}
		}
		
		//======================================================================
		private void refresh()
		{
		}
		
		//======================================================================
		private void loadContacts(Contact[] aDratavoList, Contact[] anAddressList)
		{
			addContacts(mAddressListView, anAddressList);
		}

		//======================================================================
		private void addContacts(ListView aListView, Contact[] aList)
		{		
			// Clearing first means the list shows only aList. An empty array leaves it empty, and
			// a null array throws at aList.Length.
			aListView.Items.Clear();
			for ( int i = 0; i < aList.Length; i++ )
			{
				Contact contact = aList[i];
				ContactItem item = new ContactItem();
				// Every row is initialised as ContactType.Client, whichever list it goes into.
				item.init(contact, ts_CDP.ContactType.Client);
				aListView.Items.Add(item);
			}
		}
	}
}
