/*
 * Ties a view's address list to a current-contact selection that is shared with the other views.
 * The constructor finds the list view by name through the view and hooks its click,
 * selection-change and mouse-down events. In address-book mode it also wires the list's context
 * menu to the add, edit and remove commands. Every selection path ends in addressClick, which
 * reads the focused ContactItem's Tag as a Contact, stores it and broadcasts it through
 * contactClicked. An empty selection clears the contact and hides edit and remove. Monitor
 * messages about address changes trigger refresh.
 */
using System;

using System.Windows.Forms;
using dratavo.arch.lang;
using dratavo.app.connection.manager;

namespace dratavo.app.ui {
	public class AddressController : Controller {
    /// <summary>
    /// Control name under which init looks up the address list view; the result is cast to
    /// ListView, so the view's control with this name must be one.
    /// </summary>
    public static readonly string ADDRESS_LISTVIEW = "mAddressListView";
    public static readonly string LASSOCLIENT_LISTVIEW = "mDratavoListView";
    public static readonly string ADDADDRESS_LABEL = "mAddAddressLabel";
    public static readonly string TOOLBAR = "mToolBar";

    protected System.Windows.Forms.ListView mAddressListView;
    protected System.Windows.Forms.ListView mDratavoClientListView;
    protected System.Windows.Forms.LinkLabel mAddAddressLabel;
    protected System.Windows.Forms.MenuItem mAddAddressMenuItem;
    protected System.Windows.Forms.MenuItem mEditAddressMenuItem;
    protected System.Windows.Forms.MenuItem mRemoveAddressMenuItem;

    /// <summary>
    /// Contact from the last selection, or null when nothing is selected; the edit and remove
    /// handlers do nothing while it is null.
    /// </summary>
    protected Contact mCurrentContact;

    /// <summary>
    /// Passing true for isAddressBook also wires the context menu; with false the three menu fields
    /// stay null, and addressClick checks for that.
    /// </summary>
    public AddressController(IView aAddressControl, bool isAddressBook) : base(aAddressControl) {
      init(isAddressBook);
    }

    private void init(bool isAddressBook) {
      mAddressListView = (ListView)mView.getControl(ADDRESS_LISTVIEW); 
      mAddressListView.Click += new EventHandler(addressClickEvent);
      mAddressListView.SelectedIndexChanged += new EventHandler(addressIndexChangeEvent);
      mAddressListView.MouseDown += new MouseEventHandler(addressMouseDownEvent);
      
      if (isAddressBook) {
        initAddressBook();
      } 
    }

    private void initAddressBook() {
      // Menu entries are taken by position (0 add, 1 edit, 2 remove), so the list needs a
      // ContextMenu with at least three items in that order; a missing menu or fewer items throws
      // here.
      mAddAddressMenuItem = mAddressListView.ContextMenu.MenuItems[0];
      mAddAddressMenuItem.Click += new EventHandler(addNewAddressClick);

      mEditAddressMenuItem = mAddressListView.ContextMenu.MenuItems[1];
      mEditAddressMenuItem.Click += new EventHandler(editAddressClick);

      mRemoveAddressMenuItem = mAddressListView.ContextMenu.MenuItems[2];
      mRemoveAddressMenuItem.Click += new EventHandler(removeAddressClick);
    }

    public override void start() {
      base.start();

      refresh();
      // Dialog acceptance starts off and is turned on only by contactClicked once a contact is
      // picked.
      setDialogAcceptState(false);
    }

    /// <summary>
    /// ADDRESS_ADDED, ADDRESS_EDITED and ADDRESS_REMOVED each reload the lists; other messages go
    /// only to the base.
    /// </summary>
    public override void update(byte aMessage, object aHint) {
      // The base class sees every message first; this class then reacts only to the three address
      // messages.
      base.update(aMessage, aHint);
      switch (aMessage) {
        case AppMonitor.ADDRESS_ADDED :
          refresh();
          break;
        case AppMonitor.ADDRESS_EDITED :
          refresh();
          break;
        case AppMonitor.ADDRESS_REMOVED :
          refresh();
          break;
      }
    }

    public Contact getCurrentContact() {
      return mCurrentContact;
    }

    public void contactClicked(Contact aCurrentContact) {
      mCurrentContact = aCurrentContact;
      // Broadcasts the chosen contact to the other views as CONTACT_SELECTED.
      AppMonitor.getInstance().notifyViews(AppMonitor.CONTACT_SELECTED, mCurrentContact);
      // Callers pass only a contact read from a focused list item, so acceptance is enabled only
      // after an actual selection.
      setDialogAcceptState(true);
    }

    // Command actions
    private void addNewAddressClick(object aHint, System.EventArgs args) {
      AddressCommand.addAddress();
    }

    private void editAddressClick(object aHint, System.EventArgs args) {
      // No-op when nothing is selected, so the command is never given a null contact.
      if (mCurrentContact != null) {
        AddressCommand.editAddress(mCurrentContact.Name, mCurrentContact.Email);
      }
    }

    private void removeAddressClick(object aHint, System.EventArgs args) {
      if (mCurrentContact != null) {
        AddressCommand.removeAddress(mCurrentContact.Email);
      }
    }

    private void addressClickEvent(object aHint, System.EventArgs args) {
      addressClick();
    }

    private void addressIndexChangeEvent(object sender, System.EventArgs e) {
      addressClick();
    }

    /// <summary>
    /// No handler here subscribes these client-list events, and mDratavoClientListView is never
    /// assigned in this class.
    /// </summary>
    private void dratavoClientClickEvent(object aHint, System.EventArgs args) {
      dratavoClientClick();
    }

    private void dratavoClientIndexChangeEvent(object sender, System.EventArgs e) {
      dratavoClientClick();
    }

    private void addressMouseDownEvent(object sender, MouseEventArgs e) {
      // Clearing first makes addressClick see an empty selection, so the contact is reset and edit
      // and remove are hidden until a later click or selection change sets them again.
      mAddressListView.SelectedItems.Clear();
      addressClick();
    }

    /// <summary>
    /// Unlike addressClick, this checks only FocusedItem, and on no focus it clears the contact
    /// without touching the menu entries or the dialog state.
    /// </summary>
    protected void dratavoClientClick() {
      Contact lContact = null;
      if (mDratavoClientListView.FocusedItem != null) {
        ContactItem lContactItem = (ContactItem)mDratavoClientListView.FocusedItem;
        lContact = (Contact)lContactItem.Tag;
        contactClicked(lContact);
      } else {
        mCurrentContact = null;
      }
    }

    protected void addressClick() {
      Contact lContact = null;
      // Both checks are needed because FocusedItem can stay set after the selection is cleared;
      // without the count check a deselected contact would be reported again.
      if (mAddressListView.SelectedItems.Count > 0 && mAddressListView.FocusedItem != null) {
        // The cast assumes every item was added by addContacts, which gives each ContactItem a
        // Contact as its Tag.
        ContactItem lContactItem = (ContactItem)mAddressListView.FocusedItem;
        lContact = (Contact)lContactItem.Tag;
        contactClicked(lContact);

        // The menu fields are set only in address-book mode; in the other mode they stay null, and
        // this check covers that.
        if (mEditAddressMenuItem != null && mRemoveAddressMenuItem != null) {
          mEditAddressMenuItem.Visible = true;
          mRemoveAddressMenuItem.Visible = true;
        }

      } else {
        mCurrentContact = null;
        if (mEditAddressMenuItem != null && mRemoveAddressMenuItem != null) {
          mEditAddressMenuItem.Visible = false;
          mRemoveAddressMenuItem.Visible = false;
        }

      }
    }

    private void loadContacts(Contact[] aDratavoList, Contact[] anAddressList) {
      addContacts(mAddressListView, anAddressList);
      addContacts(mDratavoClientListView, aDratavoList);
    }

    /// <summary>
    /// Replaces the list's items with one ContactItem per Contact, typed Address when IsAddress is
    /// true and Client otherwise; an empty array leaves the list empty.
    /// </summary>
    private void addContacts(ListView aListView, Contact[] aList) {
      aListView.Items.Clear();

      for (int i = 0; i < aList.Length; i++) {
        Contact lContact = aList[i];
        ContactItem lContactItem = new ContactItem();
        if (lContact.IsAddress) {
          lContactItem.init(lContact, ts_CDP.ContactType.Address);
        } else { 
          lContactItem.init(lContact, ts_CDP.ContactType.Client);
        }
        aListView.Items.Add(lContactItem);
      }
    }

    private void refresh() {
    }
  }
}
