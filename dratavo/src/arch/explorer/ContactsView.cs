/*
 * Explorer node for the contact list, labelled "Shares". It defines the Name and Email columns
 * that contact rows fill, answers address change messages, and puts an Add Contact command in the
 * shared detail pane that hands off to AddressCommand.addAddress. Its own getChildren returns
 * null.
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
	
	public class ContactsView: BaseExplorerView
	{
		public static int IMAGE_INDEX = 2;
		public static string LABEL = "Shares";
		public static string INFO = "Manage contacts and associated remote folder shares.";

		public override System.Drawing.Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[ContactView.IMAGE_INDEX];
		}

		public ContactsView(ExplorerView aParent) : base(aParent)
		{
		}

		/// <summary>
		/// With no parent the path is just "Shares"; otherwise it is the parent path, the divider,
		/// then "Shares".
		/// </summary>
		public override string getPath()
		{
			if(getParent() == null)
				return LABEL;
			
			return getParent().getPath() + ExplorerView.getPathDivider() + LABEL;
		}

		public override string getDetailPath()
		{
			return getParent().getDetailPath();
		}

		public override System.String getInfo()
		{
			return INFO;
		}

		/// <summary>
		/// Any address add, edit or removal returns true; other messages return false.
		/// </summary>
		public override bool update(byte aMessage, object aHint)
		{
			switch(aMessage)
			{
				case AppMonitor.ADDRESS_ADDED:
					return true;

				case AppMonitor.ADDRESS_EDITED:
					return true;

				case AppMonitor.ADDRESS_REMOVED:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Two columns, each 259 wide. lScratchPad is 1 after the first header, so Email lands at
		/// index 1.
		/// </summary>
		public override System.Windows.Forms.ColumnHeader[] getListColumns()
		{

			System.Windows.Forms.ColumnHeader[] lGridHeader = null;
			int lScratchPad = 0;

			lGridHeader = new ColumnHeader[2];
				
			System.Windows.Forms.ColumnHeader ColumnHeader3 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader3.Text = "Name";
			ColumnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			ColumnHeader3.Width = 259;

			lGridHeader[lScratchPad++] = ColumnHeader3;
			
			System.Windows.Forms.ColumnHeader ColumnHeader4 = new System.Windows.Forms.ColumnHeader();
			ColumnHeader4.Text = "Email";
			ColumnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			ColumnHeader4.Width = 259;
									
			lGridHeader[lScratchPad] = ColumnHeader4;
	
			return lGridHeader;
		}

		public override ExplorerListViewItem[] getChildren(IconList aIconList)
		{
			ExplorerListViewItem[] childList = null;
			
			return childList;
		}

		/// <summary>
		/// newInit resets the shared viewer before the single command is added.
		/// </summary>
		public override System.Windows.Forms.Control getDetailControl()
		{
			ExplorerView.mViewer.newInit(DratavoIcons.Items.ContactsTitle, LABEL, INFO, "");
			
			ExplorerView.mViewer.addCommand(DratavoIcons.Items.Contact, "Add Contact", new System.EventHandler(addContactClick), true);
			return ExplorerView.mViewer;
		}

		void addContactClick(object sender, System.EventArgs e)
		{
			AddressCommand.addAddress();
		}
	}
}
