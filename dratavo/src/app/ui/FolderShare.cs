/*
 * Holds the folder-share screen's controller, the list item type for its shared folders, and the
 * static ContactShareCommands entry points. FolderShareController takes its list view, labels and
 * picture box from the view by name, wires list events and context menu items, then clears
 * everything through reset. AppMonitor messages decide whether the view is rebuilt from a Contact
 * hint or simply cleared. Selecting a folder shows its path and the remove link, and the share and
 * contact actions use mCurrentContact and do nothing while it is null.
 */
using System;
using System.Windows.Forms;


using dratavo.app.connection;
using dratavo.app.connection.manager;

using Dratavo.CDPClientCore;


using dratavo.arch;

namespace dratavo.app.ui
{
	//======================================================================
	public class FolderShareController : Controller
	{
		/// <summary>
		/// Each of these strings must equal the Name of the matching control in the view given to
		/// the constructor.
		/// </summary>
		public static readonly String FOLDER_LISTVIEW = "mFolderListView";
		public static readonly String EMAIL_LABEL = "mEmailLabel";
		
		public static readonly string PATH_PICTURE = "mPathPictureBox";
		public static readonly String TOOL_BAR = "mToolBar";
		public static readonly String CURRENTFOLDER_LABEL = "mCurrentFolderLabel";
		public static readonly String REMOVESHARE_LABEL = "mRemoveShareLabel";

		protected ListView mFolderListView;
		protected System.Windows.Forms.Label mCurrentFolderLabel;
		protected System.Windows.Forms.Label mRemoveShareLabel;

		protected MenuItem mAddShareMenuItem;
		protected MenuItem mRemoveShareMenuItem;
		protected PictureBox mPathPictureBox;
		
		/// <summary>
		/// reset clears this field, and every action handler below checks it for null before
		/// acting.
		/// </summary>
		protected Contact mCurrentContact;
		
		//======================================================================
		public FolderShareController(IView aFolderControl) : base(aFolderControl)
		{
			// Both constructors end here. A supplied view must have controls under the same names
			// and a context menu with at least two items on the folder list.
			init();
		}

		//======================================================================
		public FolderShareController() : base(new FolderShareControl())
		{
			init();
		}

		//======================================================================
		private void init()
		{
			mFolderListView = (ListView)mView.getControl(FOLDER_LISTVIEW);			
			mFolderListView.Click += new System.EventHandler( folderClickEvent );
			mFolderListView.SelectedIndexChanged += new EventHandler(folderIndexChangeEvent);
			mFolderListView.MouseDown += new MouseEventHandler(folderMouseDownEvent);


			mCurrentFolderLabel = (System.Windows.Forms.Label)mView.getControl(CURRENTFOLDER_LABEL);
			// The view's control must be a LinkLabel or this cast throws; it is then held as a
			// plain Label.
			mRemoveShareLabel = (LinkLabel)mView.getControl(REMOVESHARE_LABEL);
			mRemoveShareLabel.Click += new System.EventHandler( removeShareClick );


			mPathPictureBox = (PictureBox)mView.getControl(PATH_PICTURE);
			// The lookups above and initContextMenu must come before reset, because reset and
			// resetPath use the menu items, labels and picture box.
			initContextMenu();
			reset();
		}

		//======================================================================
		public void initContextMenu()
		{
			// Index 0 is taken as the add item and index 1 as the remove item.
			mAddShareMenuItem = mFolderListView.ContextMenu.MenuItems[0];
			mAddShareMenuItem.Click += new System.EventHandler( addShareClick );

			mRemoveShareMenuItem = mFolderListView.ContextMenu.MenuItems[1];
			// The remove menu item and the remove link both run removeShareClick.
			mRemoveShareMenuItem.Click += new System.EventHandler( removeShareClick );
		}

		//======================================================================
		public override void update(byte aMessage, Object aHint)
		{
			base.update(aMessage, aHint);
			// SHARES_CHANGED and CONTACT_SELECTED rebuild the view from the hint; ADDRESS_ADDED,
			// ADDRESS_REMOVED and APP_STOPPED only clear it.
			switch (aMessage)
			{
				case AppMonitor.CONTACT_SELECTED:
				{
					refresh(aHint);
					break;
				}

				case AppMonitor.SHARES_CHANGED:
				{
					refresh(aHint);
					break;
				}

				case AppMonitor.ADDRESS_ADDED:
				{
					reset();
					break;
				}

				case AppMonitor.ADDRESS_REMOVED:
				{
					reset();
					break;
				}

				case AppMonitor.APP_STOPPED:
				{
					reset();	
					break;
				}
			}
		}

		//======================================================================
		private void folderClickEvent(Object aHint, EventArgs args)
		{
			folderClick();
		}

		//======================================================================
		private void folderIndexChangeEvent(Object sender, EventArgs e)
		{
			folderClick();
			
		}

		//======================================================================
		private void folderMouseDownEvent(Object sender, MouseEventArgs e)
		{
			// Clearing the selection first means that, if an item has focus, folderClick finds no
			// selected item and hides the path controls.
			mFolderListView.SelectedItems.Clear();
			folderClick();
		}
		
		//======================================================================
		protected void folderClick()
		{
			String folder = null;
			
			// With no focused item nothing changes, so any path already shown stays visible.
			if ( mFolderListView.FocusedItem != null )
			{				
				if ( mFolderListView.SelectedItems.Count > 0 )
				{				
					ShareFolderItem item = (ShareFolderItem)mFolderListView.FocusedItem;					
					// Tag holds the folder path that ShareFolderItem.init stored.
					folder = (String)item.Tag;
					mCurrentFolderLabel.Text = folder;
					UITools.setLabelText(mCurrentFolderLabel);
					mRemoveShareLabel.Visible = true;
					mCurrentFolderLabel.Visible = true;
					mPathPictureBox.Visible = true;	
					mRemoveShareMenuItem.Visible = true;				
				}
				else
				{
					mRemoveShareMenuItem.Visible = false;					
					resetPath();
				}

			}
		}
		
		//======================================================================
		public void removeContactClick(Object sender, EventArgs e)
		{
			if ( mCurrentContact != null )
			{
				AddressCommand.removeAddress(mCurrentContact.Email);
			}
		}

		//======================================================================
		public void editContactClick(Object sender, EventArgs e)
		{
			if ( mCurrentContact != null )
			{
				AddressCommand.editAddress(mCurrentContact.Name, mCurrentContact.Email);			
			}
		}

		//======================================================================
		public void addShareClick(Object sender, EventArgs e)
		{
			if ( mCurrentContact != null )
			{
				FolderShareCommand.addShare(mCurrentContact);
			}
		}
		
		//======================================================================
		public void removeShareClick(Object sender, EventArgs e)
		{
			if ( mCurrentContact != null )
			{
				// The folder comes from the label text, which resetPath clears when no folder is
				// selected.
				ContactShareCommands.removeShare(mCurrentContact, mCurrentFolderLabel.Text);
			}
		}

		//======================================================================
		void refresh(Object aHint)
		{
			reset();
			// The is test is already false for null, so a hint that is not a Contact leaves the
			// view in its reset state.
			if ( aHint != null && aHint is Contact )
			{			
				setContact((Contact)aHint);
			}
		}
		
		//======================================================================
		void setContact(Contact aContact)
		{
		}

		//======================================================================
		void reset()
		{
			resetPath();
			setContainerTitle("");
			// Dropping the contact here stops all share and contact actions until a new contact is
			// set.
			mCurrentContact = null;

			mFolderListView.Items.Clear();
			// Both menu items are hidden after a reset, and folderClick shows the remove item
			// again only when a folder is selected.
			mAddShareMenuItem.Visible = false;
			mRemoveShareMenuItem.Visible = false;
		}

		//======================================================================
		public void resetPath()
		{
			mCurrentFolderLabel.Text = "";

			mCurrentFolderLabel.Visible = false;
			mPathPictureBox.Visible = false;	
			mRemoveShareLabel.Visible = false;
		}
		
		//======================================================================
		void showControls ( bool isAddress )
		{
			mAddShareMenuItem.Visible = true;
			mRemoveShareMenuItem.Visible = true;
		}

		//======================================================================
		void loadFolders(string[] aFolderList)
		{
			// Adds one ShareFolderItem per string, in array order. An empty array leaves the list
			// empty, and a null array throws at Length.
			mFolderListView.Items.Clear();
			for ( int i = 0; i < aFolderList.Length; i++ )
			{
				String loggedFolder = aFolderList[i];
				ShareFolderItem item = new ShareFolderItem();
				item.init(loggedFolder);
				mFolderListView.Items.Add(item);
			}		
		}
	}
	
	//======================================================================
	public class ShareFolderItem : ListViewItem
	{
		
		public ShareFolderItem()
		{
		}

		//======================================================================
		public void init( String aShare )
		{
			this.SubItems.Clear();
			// The path is kept in Tag so folderClick and getDirectory can read it back.
			this.Tag = aShare;
			this.SubItems[0].Text = aShare;

			this.ImageIndex = 4;
		}

		public String getDirectory()
		{
			return (String)this.Tag;
		}

	}

	//======================================================================
	public class ContactShareCommands
	{		
		//======================================================================
		public ContactShareCommands()
		{
		}

		//======================================================================
		static public void manageShares(String aFolder)
		{
			// The controller gets the full path, while the dialog subtitle shows only the name
			// that DirUtils.getLastDir returns.
			ContactShareController aController = new ContactShareController();
			aController.setFolder(aFolder);

			String folderName = DirUtils.getLastDir (aFolder );

			DialogController dialog = UIManager.getDialog("Manage Shares",
				"for " + folderName, "" , aController);
			// Only a Close button remains, so the result of show is not used and this method makes
			// no share change itself; changes come from the controller's menu handlers.
			dialog.hideAcceptButton();
			dialog.setCancel("Close");
			dialog.show();

			// Close doesn't clean up properly, so views are told to refresh
			AppMonitor.getInstance().notifyViews(AppMonitor.MY_SHARES_CHANGED, null);
		}
		
		//======================================================================
		static public void addShare(String aFolder)
		{
		}
		
		//======================================================================
		static public void removeShare(Contact aContact, String aDirectory)
		{
		}
	}
}
