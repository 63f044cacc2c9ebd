/*
 * Represents one row of the file version list and carries the backup revision ID alongside the
 * cells it displays.
 */
using System;
using System.Windows.Forms;

namespace dratavo.app.ui
{
	public class FileVersionItem : System.Windows.Forms.ListViewItem
	{
		private ulong mRevisionID;

		public FileVersionItem()
		{
			// Placeholder ID until init replaces it with the revision's own ID.
			mRevisionID = 0xFF;
		}

		public ulong getRevisionID()
		{
			return mRevisionID;
		}

		/// <summary>
		/// Fills cells in the dialog's column order: version number, modified date and time, size,
		/// and size on backup, both sizes as KB text from getFileSizeInKBString.
		/// </summary>
		public void init(dratavo.app.connection.manager.BackupRevision aRevision, int aRevisionLabelID)
		{
			SubItems.Clear();
			mRevisionID = aRevision.ID;
			ImageIndex = 0;
			this.SubItems[0].Text = System.Convert.ToString(aRevisionLabelID);
			this.SubItems.Add(aRevision.LastModifiedTime.ToShortDateString() + " " + aRevision.LastModifiedTime.ToShortTimeString());
			this.SubItems.Add(dratavo.arch.DirUtils.getFileSizeInKBString(aRevision.Size));
			this.SubItems.Add(dratavo.arch.DirUtils.getFileSizeInKBString(aRevision.SizeOnBackup));
		}
	}
}
