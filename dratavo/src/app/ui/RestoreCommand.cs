/*
 * Static entry points for restoring backed-up files and folders from a named machine to local
 * disk. A file restore may ask for a revision (FileVersionDialog) and a destination folder
 * (getFileSelectionDialog). restoreFileToLocation then checks the path length and read-only
 * overwrites, and restoreFile runs a RestoreFileController inside a DialogController. A folder
 * restore goes through SaveFolderToLocationDialog and checkRestoreDirectory before a
 * RestoreDirController runs. Callers that pick no revision pass 0, an empty string from the folder
 * picker means stop, and the two check*CompleteStatus methods turn download error codes into user
 * messages.
 */
using System;
using System.Windows.Forms;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.arch;
using dratavo.arch.explorer;
using dratavo.arch.lang;
using System.IO;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	public class RestoreCommand
	{
		public RestoreCommand()
		{
		}
		
		
	
		/// <summary>
		/// Same as the three-argument overload, but the revision dialog is shown with no owner
		/// window.
		/// </summary>
		public static void restoreRevision(string aMachineName,string aFilePath)
		{
			restoreRevision(null,aMachineName,aFilePath);
		}
		/// <summary>
		/// A null path does nothing. The folder picker opens only after the revision dialog returns
		/// OK, and the revision ID chosen there is passed to the restore.
		/// </summary>
		public static void restoreRevision(IWin32Window owner,string aMachineName,string aFilePath)
		{
			if (aFilePath != null)
			{
				FileVersionDialog dlg = new FileVersionDialog();
				dlg.setFilePath(aMachineName,aFilePath);
				DialogResult res;
				if (owner!=null)
				{
					res = dlg.ShowDialog(owner);
				}else
				{
					res = dlg.ShowDialog();
				}
				if (res == DialogResult.OK)
				{
					string destPath = getFileSelectionDialog(aFilePath);
					// An empty string means the picker was cancelled or the overwrite prompt was
					// declined.
					if (destPath!="")
						restoreFileToLocation(aMachineName,aFilePath,destPath,dlg.getRevisionID()); 
				}
			}
		}

		/// <summary>
		/// Skips the revision dialog and passes revision 0 to the restore.
		/// </summary>
		public static void restoreLatestToLocation(string aMachineName,string aFilePath)
		{
			if (aFilePath != null)
			{
				string destPath = getFileSelectionDialog(aFilePath);
				if (destPath!="")
					restoreFileToLocation(aMachineName,aFilePath,destPath,0); 
			}
		}

		/// <summary>
		/// No folder prompt: the destination is the directory part of aFilePath, and the machine
		/// name comes from FolderBackupCommand.
		/// </summary>
		public static void restoreDeletedFile(string aFilePath)
		{
			if (aFilePath != null)
			{
				string destPath =DratavoConnection.GetDirectoryName(aFilePath);
				restoreFileToLocation(FolderBackupCommand.getMachineName(),aFilePath,destPath,0); 
			}
		}

		/// <summary>
		/// A separator is inserted only when the destination is not a root drive, so "D:\" gives
		/// "D:\a.txt" and "D:\out" gives "D:\out\a.txt", each with one separator.
		/// </summary>
		private static void restoreFileToLocation(string aMachineName,string aSourceFile,string aDestPath, ulong aRevisionID)
		{
			string destFile = "";
			if (!DirUtils.isRootDrive(aDestPath))
				destFile = aDestPath + Path.DirectorySeparatorChar + DratavoConnection.GetFileName(aSourceFile);
			else
				destFile = aDestPath + DratavoConnection.GetFileName(aSourceFile);
			// Over-long targets are refused with a warning, and nothing is restored.
			if (destFile.Length > FileRestoreContext.MAX_PATH_LENGTH)
			{
				MessageBox.Show("The restore path for this file would exceed the maximum path length allowed by the system. " +
								"The file cannot be restored to this location. Please select a restore location " +
								"with a shorter path.\n\n" + destFile, Application.CompanyName, 
								MessageBoxButtons.OK , MessageBoxIcon.Warning);
				return;
			}
			FileInfo fInfo = new FileInfo(destFile);
			// Only an existing read-only target triggers this prompt, and answering No abandons
			// the restore. An existing writable file goes straight to restoreFile.
			if (fInfo.Exists == true && (fInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				DialogResult res = MessageBox.Show("This file exists in the destination directory and is read-only.  Do you wish to overwrite?\n\n" + destFile, "PritaVio CDP", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (res == DialogResult.Yes)
				{
					restoreFile(aMachineName,aSourceFile,aDestPath,aRevisionID);	
				}
			}else
			{
				restoreFile(aMachineName,aSourceFile,aDestPath,aRevisionID);	
			}
		}
		
		/// <summary>
		/// The controller receives the destination folder, not destFile. show() is followed by
		/// shutdown and only then is the error message read; a non-empty message is shown in a
		/// message box.
		/// </summary>
		private static void restoreFile(string aMachineName,string aSourceFile,string aDestPath,ulong aRevisionID)
		{
			DialogController controller = new DialogController();
			controller.hideAcceptButton();
			controller.setTitle(CDPLang.GetCDPLang().GetString("T1577","Restore File"));
			RestoreFileController restController = new RestoreFileController();
			restController.setInfo(aMachineName,aSourceFile,aDestPath,aRevisionID);
			controller.addMain(restController);
			controller.show();
			restController.shutdown();
			string errorMessage = restController.getErrorMessage();
			if (errorMessage.Length >0 )
			{
				MessageBox.Show(errorMessage);
			}
		}

		/// <summary>
		/// Folder picker rooted at the Desktop. Returns the chosen folder, or "" if the user
		/// cancels or refuses to overwrite a same-named file already in that folder.
		/// </summary>
		private static string getFileSelectionDialog(string aFilePath)
		{
			FolderBrowserDialog fileDialog = new FolderBrowserDialog();
			fileDialog.RootFolder = Environment.SpecialFolder.Desktop;
			fileDialog.ShowNewFolderButton = true;
			fileDialog.Description = "Select a folder to restore " + aFilePath;
			DialogResult retval = fileDialog.ShowDialog();
			if (retval == DialogResult.OK)
			{
				string fileName = DratavoConnection.GetFileName(aFilePath);
				if (System.IO.File.Exists(fileDialog.SelectedPath + System.IO.Path.DirectorySeparatorChar + fileName))
				{
					bool result = UIManager.getConfirmDialog("File Exists In Folder", "Do you wish to overwrite " + fileName + "?","");
					if (result)
					{
						return fileDialog.SelectedPath;
					}else
						return "";
				}else
					return fileDialog.SelectedPath;
			}
			return "";
		}

		/// <summary>
		/// Restores the local machine's backup with empty source and destination strings. Unlike
		/// the other paths, it neither checks for an existing folder nor reports an error message.
		/// </summary>
		public static void restoreAll()
		{
			bool cont = true;
			if (cont)
			{
				DialogController controller = new DialogController();
				controller.hideAcceptButton();
				controller.setTitle("Restore PritaVio CDP");
				RestoreDirController restController = new RestoreDirController();
				restController.setInfo(FolderBackupCommand.getMachineName(),"","");
				controller.addMain(restController);
				controller.show();
				restController.shutdown();
			}
		}

		/// <summary>
		/// On OK, the dialog's RestoreAllVersions flag selects the all-versions restore with its
		/// file list; otherwise only the plain folder restore runs.
		/// </summary>
		public static void restoreDirectoryToLocation(string aMachineName,string aDirectory)
		{
			if (aDirectory != null)
			{
				SaveFolderToLocationDialog dialog = new SaveFolderToLocationDialog(aMachineName,aDirectory);
				DialogResult res = dialog.ShowDialog();
				if (res == DialogResult.OK)
				{
					if(dialog.RestoreAllVersions)
					{
						restoreDirectoryAllVersions(aMachineName,aDirectory,dialog.DestinationPath,dialog.RestoreAllVerFileList);
					}
					else
						restoreDirectory(aMachineName,aDirectory,dialog.DestinationPath);
				}
			}
		}
		/// <summary>
		/// Uses the folder's own path as the destination.
		/// </summary>
		public static void restoreDeletedDir(string aMachineName, string aDirectory)
		{
			restoreDirectory(aMachineName,aDirectory,aDirectory);
		}

		/// <summary>
		/// The title is set before the check, but if checkRestoreDirectory returns false the dialog
		/// is never shown.
		/// </summary>
		public static void restoreDirectory(string aMachineName,string aDir,string aDestDir)
		{
			DialogController controller = new DialogController();
			controller.hideAcceptButton();
			controller.setTitle(CDPLang.GetCDPLang().GetString("T1584","Restore Folder"));
			if (checkRestoreDirectory(aDir,aDestDir))
			{
				RestoreDirController restController = new RestoreDirController();
				restController.setInfo(aMachineName,aDir,aDestDir);
				controller.addMain(restController);
				controller.show();
				string errorMessage = restController.getErrorMessage();
				if (errorMessage.Length >0 )
				{
					MessageBox.Show(errorMessage);
				}
			}
		}
		/// <summary>
		/// Same flow as restoreDirectory, except the controller is given the file list through
		/// setFolderAllVerInfo.
		/// </summary>
		public static void restoreDirectoryAllVersions(string aMachineName,string aDirectory,string aDestDir,System.Collections.ArrayList aFileList)
		{
			DialogController controller = new DialogController();
			controller.hideAcceptButton();
			controller.setTitle(CDPLang.GetCDPLang().GetString("T1584","Restore Folder"));
			if (checkRestoreDirectory(aDirectory,aDestDir))
			{
				RestoreDirController restController = new RestoreDirController();
				restController.setFolderAllVerInfo(aMachineName,aDirectory,aDestDir,aFileList);
				controller.addMain(restController);
				controller.show();
				string errorMessage = restController.getErrorMessage();
				if (errorMessage.Length >0 )
				{
					MessageBox.Show(errorMessage);
				}
			}
		}

		/// <summary>
		/// The folder to check is the destination plus the last component of aDir. For example,
		/// "C:\data\proj" restored to "E:\bak" is checked as "E:\bak\proj". Returns true when that
		/// folder is absent or the user answers Yes.
		/// </summary>
		public static bool checkRestoreDirectory(string aDir,string aDestDir)
		{
			string lastDir = DirUtils.getLastDir(aDir);
			string localDestDir = "";
			if (DirUtils.isRootDrive(aDestDir))
			{
				localDestDir = aDestDir + lastDir;
			}
			else
			{
				localDestDir = aDestDir + Path.DirectorySeparatorChar + lastDir;
			}
			if (Directory.Exists(localDestDir))
			{
				DialogResult res = MessageBox.Show("The directory currently exists, all read-only files will be overwritten.  Do you wish to proceed? \n\n" + localDestDir, "Directory Exists", MessageBoxButtons.YesNo,MessageBoxIcon.Warning);
				if (res == DialogResult.Yes)
				{
					return true;
				}else
					return false;
			}
			return true;
		}

		/// <summary>
		/// Only InUse names the destination file. NoError and Cancelled return "", which callers
		/// treat as nothing to show.
		/// </summary>
		public static string checkCompleteStatus(FileProgressInfo aFileProgInfo)
		{
			string destFile = aFileProgInfo.FileDest;
			string errorMessage = "";
			switch (aFileProgInfo.ErrorCode)
			{
				case FileDownloadError.InUse:
					errorMessage = destFile + " is currently in use. Restore has failed.";
					break;
				case FileDownloadError.DiskSpaceFull:
					errorMessage = "Either disk is full or drive is unavailable, Restore failed";
					break;
				case FileDownloadError.CreateFailed:
					errorMessage = "Either drive is read-only or you don't have permission to write data. Restore failed";
					break;
				case FileDownloadError.ReadOnlyMedia:
					errorMessage = "You cannot restore to read-only media. Restore failed.";
					break;
				case FileDownloadError.NoError:
				case FileDownloadError.Cancelled:
					errorMessage = "";
					break;
				default:
					errorMessage = "PritaVio CDP failed to restore the file for an unknown reason";
					break;
			}
			return errorMessage;
		}

		/// <summary>
		/// Folder results distinguish only ReadOnlyMedia. Every other failing code gets the generic
		/// message.
		/// </summary>
		public static string checkDirCompleteStatus(DirectoryProgressInfo aDirProgInfo)
		{
			string destFile = aDirProgInfo.DestDirectory;
			string errorMessage = "";
			switch (aDirProgInfo.ErrorCode)
			{
				case FileDownloadError.ReadOnlyMedia:
					errorMessage = "You cannot restore to read-only media. Restore failed.";
					break;
				case FileDownloadError.NoError:
				case FileDownloadError.Cancelled:
					errorMessage = "";
					break;
				default:
					errorMessage = "PritaVio CDP failed to restore the file for an unknown reason";
					break;
			}
			return errorMessage;
		}
	}
}
