using System;
using System.Windows.Forms;

namespace dratavo.app.ui
{
	/// <summary>
	/// Application-wide actions: the web pages for help and software, and the folder picker.
	/// </summary>
	public class AppCommand
	{
		/// <summary>
		/// The software and documentation page named on the login screen.
		/// </summary>
		private static readonly string SOFTWARE_URL = "http://software.vendor.example/applications/dataprotect/";

		public AppCommand()
		{
		}

		/// <summary>
		/// The documentation lives on the software page, so help opens that page.
		/// </summary>
		public static void OpenWebHelp()
		{
			openBrowser(SOFTWARE_URL);
		}

		public static void OpenSoftwareDownload()
		{
			openBrowser(SOFTWARE_URL);
		}

		/// <summary>
		/// Returns the chosen folder, or "" when the user cancels.
		/// </summary>
		public static string getBackupDirDialog(string aTitle, string aLabel, string anAcceptLabel)
		{
			FolderBrowserDialog lDialog = new FolderBrowserDialog();
			lDialog.Description = aTitle + ": " + aLabel;
			lDialog.ShowNewFolderButton = true;
			if (lDialog.ShowDialog() == DialogResult.OK)
			{
				return lDialog.SelectedPath;
			}
			return "";
		}

		/// <summary>
		/// Opens the page in the default browser, as the report files are opened; a failure (no
		/// browser) is only logged.
		/// </summary>
		private static void openBrowser(string anUrl)
		{
			try
			{
				Help.ShowHelp(null, anUrl);
			}
			catch (Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
		}
	}
}
