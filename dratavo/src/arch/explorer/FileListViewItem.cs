/*
 * List row for one backed-up file. init fills the row from a BackupFile: the name without
 * extension, a coloured dot for offsite state, the size, the extension and the modified time, and
 * it keeps the file in Tag. For non-admin clients, files that are not in sync are shown in grey.
 * Opening the row gives a FileView for the same file.
 */
namespace dratavo.arch.explorer
{
	using System.Drawing;
	using System.Windows.Forms;
	using dratavo.app;
	using dratavo.app.connection.manager;
	using dratavo.app.ui;
	using dratavo.arch.ui;
	using dratavo.arch.lang;
	using Dratavo.CDPClientCore;
	
	public class FileListViewItem : ExplorerListViewItem
	{
		BackupFile mFileInfo;

		public FileListViewItem() : base()
		{
			mFileInfo = null;
		}

		public BackupFile getFileInfo() { return mFileInfo; }

		public void init(string aDirectory, BackupFile aFileInfo, IconList aIconList)
		{
			UseItemStyleForSubItems = false;

			SubItems.Clear();

			mFileInfo = aFileInfo;
			this.Tag = mFileInfo;
			SubItems[0].Text = DirUtils.getFilenameWithoutExt(mFileInfo.Name);

			Color lSynchColor = Color.Empty;
			
			// The dot is light grey when there is no offsite revision, orange when out of sync and
			// lime green when in sync. Any other status draws it white, the same as its
			// background.
			switch(aFileInfo.OffsiteSynchStatus)
			{
				case BackupOffsiteSynchStatus.NoRevisionInOffsite:
					lSynchColor = Color.LightGray;
					break;

				case BackupOffsiteSynchStatus.RevisionOutOfSynch:
					lSynchColor = Color.Orange;
					break;

				case BackupOffsiteSynchStatus.RevisionInSynch:
					lSynchColor = Color.LimeGreen;
					break;

				default:
					lSynchColor = Color.White;
					break;
				
			}

			// Because item style is off, this sub-item keeps its own colour, white background and
			// 10pt font.
			SubItems.Add("●", lSynchColor, Color.White, new Font(FontFamily.GenericSansSerif, 10.0f));

			// A zero file time for LastModifiedTime shows "n/a" for the size and "NewBackup" in
			// the date column.
			if(mFileInfo.LastModifiedTime.ToFileTime() != 0)
				SubItems.Add(DirUtils.getFileSizeInKBString(mFileInfo.Size));
			else
				SubItems.Add(CDPLang.GetCDPLang().GetString("T1059", "n/a"));

			SubItems.Add(DirUtils.getExt(mFileInfo.Name));

			if(mFileInfo.LastModifiedTime.ToFileTime() != 0)
				SubItems.Add(mFileInfo.LastModifiedTime.ToShortDateString() + " " + mFileInfo.LastModifiedTime.ToShortTimeString());
			else
				SubItems.Add(CDPLang.GetCDPLang().GetString("T1060", "NewBackup"));

			ImageIndex = aIconList.GetIconIdx(mFileInfo.Name, true, 100);

			ForeColor = Color.Black;

			// Admin clients always see the row text in black.
			if(!AppMonitor.getInstance().isAdminClient() && aFileInfo.SynchStatus != SynchStatus.TRUE)
				ForeColor = Color.Gray;
		}

		public override bool isBrowsable()
		{
			return false;
		}

		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			FileView lFileView = new FileView(aParent);

			lFileView.init(mFileInfo);

			return lFileView;
		}
	}
}
