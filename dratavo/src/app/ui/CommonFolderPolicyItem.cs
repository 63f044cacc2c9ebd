/*
 * List row that shows a common data folder's Description with image 0 of the list's image list,
 * and keeps the ApplicationBackupItem behind it for getCommonFolder.
 */
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	/// <summary>
	/// Summary description for CommonFolderPolicyItem.
	/// </summary>
	public class CommonFolderPolicyItem : System.Windows.Forms.ListViewItem
	{
		private Dratavo.CDPClientCore.ApplicationBackupItem mCommonFolder;
		public CommonFolderPolicyItem()
		{
		}		

		public Dratavo.CDPClientCore.ApplicationBackupItem getCommonFolder()
		{
			return mCommonFolder;
		}

		public void init(Dratavo.CDPClientCore.ApplicationBackupItem aCommonFolder)
		{
			// Clearing first lets init run again on the same row without leftover columns.
			SubItems.Clear();
			mCommonFolder = aCommonFolder;
			base.ImageIndex = 0;
			base.SubItems[0].Text = aCommonFolder.Description;
		}
	}
}
