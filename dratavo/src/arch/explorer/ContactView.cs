/*
 * Explorer node for a single contact, which is set through init and read by the path, detail and
 * command handlers. Its detail pane in the shared mViewer offers three commands: add a folder
 * share, edit the contact and remove the contact. Each command hands off to a command class with
 * the contact, its name or its email. The node reacts to share and address change messages, and it
 * reports itself as gone after an address is removed or edited.
 */
namespace dratavo.arch.explorer
{
	using System;
	using System.Windows;
	using System.Windows.Forms;
	using System.Drawing;  
	using dratavo.app.connection;
	using dratavo.app.connection.manager;
	using dratavo.arch.ui;
	using dratavo.app.ui;

	
	public class ContactView: BaseExplorerView
	{
		public static string LABEL = "Contact";
		public static int IMAGE_INDEX = 6;
		public static string INFO = "Add folder share, edit or remove selected contact.";

		Contact mContact;

		public ContactView(ExplorerView aParent) : base(aParent)
		{
			mContact = null;			
		}

		public Contact getContact()
		{
			return mContact;
		}

		public void init(Contact aContact)
		{
			mContact = aContact;
		}

		public override System.Drawing.Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		public override string getPath()
		{
			// Requires init, because mContact.Name is read without a null check.
			return getParent().getPath() + ExplorerView.getPathDivider() + mContact.Name;
		}

		public override string getDetailPath()
		{
			// Adds a line naming the current contact below the parent's detail text.
			return getParent().getDetailPath() + "\nCurrent Contact: " + mContact.Name;
		}

		/// <summary>
		/// Returns true for SHARES_CHANGED, ADDRESS_REMOVED and ADDRESS_EDITED, and false for any
		/// other message.
		/// </summary>
		public override bool update(byte aMessage, object aHint)
		{
			switch(aMessage)
			{					
				case AppMonitor.SHARES_CHANGED:
					return true;

				case AppMonitor.ADDRESS_REMOVED:
					return true;

				case AppMonitor.ADDRESS_EDITED:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Both removal and editing of an address report false; any other message keeps the view.
		/// </summary>
		public override bool exists(byte aMessage, object aHint)
		{
			if(AppMonitor.ADDRESS_REMOVED == aMessage)
				return false;

			if(AppMonitor.ADDRESS_EDITED == aMessage)
				return false;

			return true;
		}

		public override System.Windows.Forms.ColumnHeader[] getListColumns()
		{
			System.Windows.Forms.ColumnHeader[] lGridHeader = new ColumnHeader[1];
				
			System.Windows.Forms.ColumnHeader nameHeader = new System.Windows.Forms.ColumnHeader();
			nameHeader.Text = "Shared Folders";
			nameHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			nameHeader.Width = 400;
			
			lGridHeader[0] = nameHeader;

			return lGridHeader;
		}

		/// <summary>
		/// Returns null, so no child rows are produced here.
		/// </summary>
		public override ExplorerListViewItem[] getChildren(IconList aIconList)
		{
			ExplorerListViewItem[] childList = null;
			
			return childList;
		}

		public override System.Windows.Forms.Control getDetailControl()
		{
			ExplorerView.mViewer.newInit(DratavoIcons.Items.ContactsTitle, "Contact", INFO, "");
			
			ExplorerView.mViewer.addCommand(DratavoIcons.Items.FolderShare, "Add Folder Share", new System.EventHandler(addFolderShareClick), true);
			ExplorerView.mViewer.addCommand(DratavoIcons.Items.Contact, "Edit Contact", new System.EventHandler(editContactClick), true);
			ExplorerView.mViewer.addCommand(DratavoIcons.Items.Contact, "Remove Contact", new System.EventHandler(removeContactClick), true);
			return ExplorerView.mViewer;
		}

		void addFolderShareClick(object sender, System.EventArgs e)
		{
			FolderShareCommand.addShare(mContact);
		}
		
		void editContactClick(object sender, System.EventArgs e)
		{
			// Editing is keyed by the current name and email, while removal is keyed by email
			// alone.
			AddressCommand.editAddress(mContact.Name, mContact.Email);
		}

		void removeContactClick(object sender, System.EventArgs e)
		{
			AddressCommand.removeAddress(mContact.Email);
		}
	}
}
