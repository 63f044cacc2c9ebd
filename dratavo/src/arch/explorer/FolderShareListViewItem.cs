/*
 * List row for one folder share path. The constructor shows the contact placeholders, and init
 * replaces them with the share string as both text and Tag and switches to FolderShareView's icon.
 * The row reports itself as not browsable, but getExplorerView still builds a FolderShareView for
 * the same share.
 */
namespace dratavo.arch.explorer
{
	using System.Windows;
	using System.Windows.Forms;
	using System.Data.OleDb;

	
	public class FolderShareListViewItem : ExplorerListViewItem
	{
		string mShare;

		public FolderShareListViewItem() : base()
		{
			
			SubItems.Clear();
			UseItemStyleForSubItems = true;

			SubItems[0].Text = ContactView.LABEL;
			ImageIndex = ContactView.IMAGE_INDEX;
			
			mShare = "";
		}

		public void init(string aShare)
		{
			SubItems.Clear();
			
			mShare = aShare;

			this.Tag = mShare;

			SubItems[0].Text = mShare;

			ImageIndex = FolderShareView.IMAGE_INDEX;
		}

		public override bool isBrowsable()
		{
			return false;
		}

		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			FolderShareView lFolderShareView = new FolderShareView(aParent);

			lFolderShareView.init(mShare);

			return lFolderShareView;
		}
	}
}
