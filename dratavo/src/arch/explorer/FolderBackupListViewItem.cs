/*
 * List row for the system folder backup node. Its label and description are looked up through
 * CDPLang with English fallbacks, and FolderBackupView supplies the icon. Opening the row creates
 * a new FolderBackupView under the parent.
 */
namespace dratavo.arch.explorer
{
	using System.Windows;
	using System.Windows.Forms;

	using dratavo.arch.lang;
	using dratavo.app.connection.manager;
	using Dratavo.CDPClientCore;

	
	public class FolderBackupListViewItem : ExplorerListViewItem
	{
		public FolderBackupListViewItem() : base()
		{
			
			SubItems.Clear();
			UseItemStyleForSubItems = true;

			SubItems[0].Text = CDPLang.GetCDPLang().GetString("T1103", "System");
			ImageIndex = FolderBackupView.IMAGE_INDEX;
			SubItems.Add(CDPLang.GetCDPLang().GetString("T1104", "Policy to set predetermined backups and restrict access."));
		}

		public override bool isBrowsable()
		{
			return true;
		}

		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			FolderBackupView lBackupView = new FolderBackupView(aParent);

			return lBackupView;
		}
	}
}
