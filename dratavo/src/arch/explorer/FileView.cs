/*
 * Explorer node for one backed-up file, set by init. Its path joins the parent folder's path with
 * the file name. That path drives both the local File.Exists checks and every restore or remove
 * command. The detail pane in the shared mViewer offers commands that depend on three things:
 * impersonation, whether the file still exists locally, and admin or local management rights.
 * Removing a deleted file also notifies views that its directory changed.
 */
namespace dratavo.arch.explorer
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using dratavo.app.connection.manager;
	using dratavo.arch.lang;
	using dratavo.arch.ui;
	using dratavo.app.ui;

	
	public class FileView : BaseExplorerView
	{
		public string FILE_INFO;
		BackupFile mBackupFile;

		public FileView(ExplorerView aParent) : base(aParent)
		{
			mBackupFile = null;
			// Looked up once per view through the language table, with the English text as the
			// fallback.
			FILE_INFO = CDPLang.GetCDPLang().GetString("T1061", "Manage And Restore A File");
		}

		public void init(BackupFile aBackupFile)
		{
			mBackupFile = aBackupFile;		
		}

		public BackupFile getBackupFile()
		{
			return mBackupFile;
		}
		
		/// <summary>
		/// If the parent is not a FolderView the prefix is empty, so the path is the directory
		/// separator followed by the name, e.g. "\report.txt" on Windows.
		/// </summary>
		public override string getPath()
		{
			return getCurrentPath() + Path.DirectorySeparatorChar + mBackupFile.Name;
		}
		
		public override string getDetailPath()
		{
			string lPath = "";
			lPath = mBackupFile.Name.ToUpper();

			CDPLang lLangObj = CDPLang.GetCDPLang();
			string lSizeString = lLangObj.GetString("T1062", "Size");
			string lSizeBytes = lLangObj.GetString("T1063", "bytes");
			string lDate = lLangObj.GetString("T1064", "Date");
			
			// The size appears twice, as a KB string and as a grouped byte count. With
			// "###,###,####", 1234567 prints as "1,234,567" and 0 prints as an empty string.
			lPath = lPath + "\n" + lSizeString + ": " + DirUtils.getFileSizeInKBString(getBackupFile().Size);
			lPath = lPath + "\n" + lSizeString + ": " + string.Format("{0:###,###,####}", getBackupFile().Size) + " " + lSizeBytes;
			lPath = lPath + "\n" + lDate + ": " + getBackupFile().LastModifiedTime;

			// Non-admin clients also see whether a file exists at that path on this machine.
			if( !AppMonitor.getInstance().isAdminClient() )
				lPath = lPath + "\n" + lLangObj.GetString("T1065", "Exists") + ": " + lLangObj.BoolToString( File.Exists(getPath()) );

			return lPath;
		}

		/// <summary>
		/// Returns the empty string when there is no parent or the parent is not a FolderView.
		/// </summary>
		public string getCurrentPath()
		{
			ExplorerView lCurView = getParent();
			string lCurPath = "";
			if(lCurView != null && lCurView is FolderView)
			{
				FolderView lCurFolder = (FolderView)lCurView;
				lCurPath = lCurFolder.getPath();
			}

			return lCurPath;
		}

		public override bool isBrowsable()
		{
			return false;
		}

		public override System.Windows.Forms.Control getDetailControl()
		{
			CDPLang lang = CDPLang.GetCDPLang();

			string lSizeString = lang.GetString("T1062", "Size");
			string lDate = lang.GetString("T1064", "Date");

			string lFileInfo = lSizeString + ": " + DirUtils.getFileSizeInKBString(getBackupFile().Size);
			lFileInfo += " " + lDate + ": " + getBackupFile().LastModifiedTime;

			ExplorerView.mViewer.newInit(DratavoIcons.Items.FileBackupTitle, mBackupFile.Name.ToUpper(), FILE_INFO, lFileInfo);
			
			// Without impersonation, the local file check decides whether the deleted-file
			// commands appear. An impersonated connection gets only restore and, with rights,
			// trimming of old versions.
			if(!dratavo.app.connection.manager.DratavoConnectionManager.GetConnection().IsImpersonated())
			{
				ExplorerView.mViewer.addCommand(DratavoIcons.Items.SaveToLocation, lang.GetString("T1066", "Restore File Version"), new System.EventHandler(restoreRevisionClick), true);

				// A missing local file is treated as deleted. This enables restore and, with admin
				// or local management rights, removal.
				if(!File.Exists( getPath() ) )
				{
					ExplorerView.mViewer.addCommand(DratavoIcons.Items.SaveToLocation, lang.GetString("T1067", "Restore Deleted File"), new System.EventHandler(restoreDeletedClick), true);

					if(AppMonitor.getInstance().isAdminClient() || AppMonitor.getInstance().isLocalManagementEnabled())
						ExplorerView.mViewer.addCommand(DratavoIcons.Items.RemoveSingle, lang.GetString("T1528", "Remove Deleted File"), new System.EventHandler(removeDeletedClick), true);
				}

				if(AppMonitor.getInstance().isAdminClient() || AppMonitor.getInstance().isLocalManagementEnabled())
					ExplorerView.mViewer.addCommand(DratavoIcons.Items.RemoveMany, lang.GetString("T1068", "Remove Old Versions"), new System.EventHandler(removeVersionClick), true);
			}
			else
			{
				ExplorerView.mViewer.addCommand(DratavoIcons.Items.SaveToLocation, lang.GetString("T1066", "Restore File Version"), new System.EventHandler(restoreRevisionClick), true);
				
				if(AppMonitor.getInstance().isAdminClient() || AppMonitor.getInstance().isLocalManagementEnabled())
					ExplorerView.mViewer.addCommand(DratavoIcons.Items.RemoveMany, lang.GetString("T1068", "Remove Old Versions"), new System.EventHandler(removeVersionClick), true);				
			}

			return ExplorerView.mViewer;
		}

		void removeDeletedClick(object sender, System.EventArgs e)
		{
			FolderBackupCommand.removeDeletedFile( getPath() );
			
			// The directory part of the path is sent with ROOT_DIR_CHANGE after the removal.
			AppMonitor.getInstance().notifyViews(AppMonitor.ROOT_DIR_CHANGE, Dratavo.CDPClientCore.DratavoConnection.GetDirectoryName( getPath() ));
		}
		
		void removeVersionClick(object sender, System.EventArgs e)
		{
			FolderBackupCommand.trimFileRevisions(AppMonitor.getCurrentClient(), getPath());
		}

		void restoreRevisionClick(object sender, System.EventArgs e)
		{
			RestoreCommand.restoreRevision(AppMonitor.getCurrentClient(), getPath());
		}

		void restoreDeletedClick(object sender, System.EventArgs e)
		{
			RestoreCommand.restoreDeletedFile(getPath());
		}
	}
}
