/*
 * Opens the folder-removal progress dialog for a single path, but only after the user confirms the
 * removal.
 */
using System.Windows.Forms;
using dratavo.arch;
using dratavo.app;
using dratavo.app.connection.manager;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	public class RemoveCommand
	{
		public RemoveCommand()
		{
		}
		
		/// <summary>
		/// Builds the dialog and its RemoveFolderController before asking; if the user declines,
		/// show() is never reached and no removal starts from here.
		/// </summary>
		public static void removeFolder(string aPath)
		{
			//start the remove dialog
			DialogController remover = new DialogController();
			remover.hideAcceptButton();
			remover.setTitle("Removing Folder");
			RemoveFolderController removeFolder = new RemoveFolderController();
			removeFolder.setFolderInfo(aPath);
			remover.addMain(removeFolder);

			bool show = UIManager.getConfirmDialog("Remove CDP Folder", "Do you wish to remove this CDP folder?", aPath);

			if (show)
			{
				remover.show();
			}
		}
	}
}
