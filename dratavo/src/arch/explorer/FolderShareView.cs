/*
 * Explorer node for one folder shared with a contact, set through init with the share path. Its
 * detail pane in the shared mViewer offers a single removal command. That command passes the
 * parent contact and the share to ContactShareCommands.
 */
namespace dratavo.arch.explorer
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;  
	using dratavo.app.connection;
	using dratavo.app.connection.manager;
	using dratavo.arch.ui;
	using dratavo.app.ui;

	
	public class FolderShareView: BaseExplorerView
	{
		public static int IMAGE_INDEX = 7;
		public static string LABEL = "Folder Share With Contact";
		public static string INFO = "Shared folder with currently selected contact";
		
		string mShare;

		public FolderShareView(ExplorerView aParent) : base(aParent)
		{
			mShare = null;			
		}

		public void init(string aShare)
		{
			mShare = aShare;

			if(getParent() != null && getParent() is ContactView)
			{
				ContactView lContactView = (ContactView)getParent();
				Contact lContact = lContactView.getContact();
			}
		}

		public string getFolder()
		{
			return mShare;
		}

		/// <summary>
		/// The contact comes from the parent only when the parent is a ContactView. Otherwise null
		/// is returned and passed on to removeShare.
		/// </summary>
		public Contact getCurrentContact()
		{
			if(getParent() is ContactView && getParent() != null)
			{
				ContactView lAddressView = (ContactView)getParent();
				return lAddressView.getContact();				
			}

			return null;
		}
		public override System.Drawing.Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[ContactView.IMAGE_INDEX];
		}

		/// <summary>
		/// Puts the share's last directory in upper case first, followed by a blank line and then
		/// the parent's detail text.
		/// </summary>
		public override string getDetailPath()
		{
			return DirUtils.getLastDir(mShare).ToUpper() + "\n\n" + getParent().getDetailPath();
		}

		public override System.Windows.Forms.Control getDetailControl()
		{
			ExplorerView.mViewer.newInit(DratavoIcons.Items.FolderShareTitle, "Folder Share", INFO, "");
	
			ExplorerView.mViewer.addCommand(DratavoIcons.Items.FolderShare, "Remove Folder Share", new System.EventHandler(removeFolderShareClick), true);
			return ExplorerView.mViewer;
		}

		void removeFolderShareClick(object sender, System.EventArgs e)
		{
			ContactShareCommands.removeShare(getCurrentContact(), getFolder());
		}
	}
}
