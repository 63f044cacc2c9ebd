/*
 * Restores one SQL Server, Active Directory or Exchange application backup and shows any failure
 * in a message box. restoreItem picks the restore method by the item's Id. Each method calls
 * AppBackupCommand.restoreFileBackup with the restore set and temp folder, then progressRestore.
 * progressRestore runs a ServerRestoreController inside a progress dialog and returns its error
 * code. AppErrorRegistry turns a failing code into text, and an exception gives a fixed message;
 * restoreItem returns true only when neither happens.
 */
using System;
using System.Windows.Forms;

using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.arch.ui;
using dratavo.arch.explorer;
using Dratavo.CDPClientCore.Application.MSSQL;

namespace dratavo.app.ui
{
	public class AppRestoreFactory
	{

		public AppRestoreFactory() {} 
		
		public static bool restoreItem(ApplicationBackupItem aAppBackupItem, 
										   AuthenticationInfo aAuthInfo, 
										   BackupObjectRestoreSetInfo aBackupRestoreInfo, 
										   String aTempFolder, 
										   String aRestorePath,
										   bool _extractOnly)
		{
	
			// Stays ERR_NOERROR when the Id matches none of the three applications, so such an
			// item returns true without any restore.
			DratavoErrorCode result = DratavoErrorCode.ERR_NOERROR;
			// Passed to the error registry to choose its application table.
			string applicationName = "";
			try
			{
				if (aAppBackupItem.Id == ApplicationBackupItem.MSSQL)
				{
					result = restoreSQL(aAppBackupItem, aAuthInfo, aBackupRestoreInfo, aTempFolder, aRestorePath, _extractOnly);
					applicationName = ApplicationBackupItem.MSSQL;
				}
				else if (aAppBackupItem.Id == ApplicationBackupItem.MSADS)
				{
					result = restoreAD(aAppBackupItem, aAuthInfo, aBackupRestoreInfo, aTempFolder, aRestorePath, _extractOnly);
					applicationName = ApplicationBackupItem.MSADS;
				}
				else if (aAppBackupItem.Id == ApplicationBackupItem.MSExchange)
				{
					result = restoreExchange(aAppBackupItem, aAuthInfo, aBackupRestoreInfo, aTempFolder, aRestorePath, _extractOnly);
					applicationName = ApplicationBackupItem.MSExchange;
				}


				if (result != DratavoErrorCode.ERR_NOERROR)
				{
					MessageBox.Show(AppErrorRegistry.getErrorMessage(applicationName, result));
					return false;
				}
			} catch {MessageBox.Show("Error Code: 10342.  Please try again later"); return false;}

			return true;
		}

		public static DratavoErrorCode restoreSQL(ApplicationBackupItem aAppBackupItem,
												AuthenticationInfo aAuthInfo, 
												BackupObjectRestoreSetInfo aBackupRestoreInfo,
												string aTempFolder, 
												string aRestorePath,
												bool _extractOnly)
		{
			// The target instance is chosen before any files are restored. Any dialog result other
			// than OK skips the restore and returns ERR_NOERROR, which restoreItem treats as
			// success.
			TargetInstanceDialog TargetInstDialog = new TargetInstanceDialog();
			TargetInstDialog.initalize(aAppBackupItem, AppBackupCommand.getAgentSettings(aAppBackupItem));
			DialogResult tiResult = TargetInstDialog.ShowDialog();

			if (tiResult == DialogResult.OK)
			{
				ServerInstance instance = TargetInstDialog.getInstance();
				AppBackupCommand.restoreFileBackup(aBackupRestoreInfo, aTempFolder);

				MSSQLApplication mssqlApp = (MSSQLApplication)aAppBackupItem.BackupApplication;
				// Only the SQL path passes the caller's credentials, the chosen instance id and
				// the full backup's object id.
				DratavoErrorCode errorCode = progressRestore(mssqlApp,instance.ObName.Id,
					aAuthInfo,
					aBackupRestoreInfo.FullBackup.ObjectId,
					true,
					aBackupRestoreInfo,
					aTempFolder,
					aRestorePath,
					true,
					_extractOnly);
				return errorCode;

			}

			return DratavoErrorCode.ERR_NOERROR;
		}

		public static DratavoErrorCode restoreAD(ApplicationBackupItem aAppBackupItem,
											   AuthenticationInfo aAuthInfo,
											   BackupObjectRestoreSetInfo aBackupRestoreInfo, 
											   string aTempFolder, 
											   string aRestorePath,
											   bool _extractOnly)
		{
			// Ignores aAuthInfo and restores with trusted authentication, an empty instance id and
			// an empty object id.
			AppBackupCommand.restoreFileBackup(aBackupRestoreInfo, aTempFolder);

			IBackupServerApplication backupApp = (IBackupServerApplication)aAppBackupItem.BackupApplication;
			DratavoErrorCode errorCode = progressRestore(
				backupApp,
				"",
				new AuthenticationInfo(AuthenticationType.Trusted,"","",null),
				"", 
				true, 
				aBackupRestoreInfo, 
				aTempFolder, 
				aRestorePath, 
				true, 
				_extractOnly);

			return errorCode;

		}

		public static DratavoErrorCode restoreExchange(ApplicationBackupItem aAppBackupItem,
																AuthenticationInfo aAuthInfo,
																BackupObjectRestoreSetInfo aBackupRestoreInfo, 
																string aTempFolder, 
																string aRestorePath,
																bool _extractOnly)
		{

			// Uses the same steps and arguments as the Active Directory path.
			AppBackupCommand.restoreFileBackup(aBackupRestoreInfo, aTempFolder);

			IBackupServerApplication backupApp = (IBackupServerApplication)aAppBackupItem.BackupApplication;
			DratavoErrorCode errorCode = progressRestore(
				backupApp,
				"",
				new AuthenticationInfo(AuthenticationType.Trusted,"","",null),
				"", 
				true, 
				aBackupRestoreInfo, 
				aTempFolder, 
				aRestorePath, 
				true, 
				_extractOnly);

			return errorCode;

		}

		/// <summary>
		/// _backupArchivePath gets the same temp folder that restoreFileBackup was given. Every
		/// caller here passes true for _overrideIfExist and _deleteArchiveFiles.
		/// </summary>
		private static DratavoErrorCode progressRestore(IBackupServerApplication anApp,
																string _instanceId,
																AuthenticationInfo _authenticationInfo,
																string _objectId, 
																bool _overrideIfExist, 
																BackupObjectRestoreSetInfo _restoreset,
																string _backupArchivePath,
																string _restoreDataPath,
																bool _deleteArchiveFiles,
																bool _extractOnly)
		{
			DialogController progressDialog = new DialogController();
			progressDialog.hideAcceptButton();
			progressDialog.setTitle("Extracting Files For Restore");
			ServerRestoreController restoreController = new ServerRestoreController();
			restoreController.init(anApp, _instanceId, _authenticationInfo,
								   _objectId, _overrideIfExist, _restoreset, 
								   _backupArchivePath,_restoreDataPath,
								   _deleteArchiveFiles, _extractOnly);
			progressDialog.addMain(restoreController);
			progressDialog.show();
			// The code is read from the controller after show returns, so it holds whatever the
			// controller recorded by then.
			return restoreController.getErrorCode();
		}	




	}
}
