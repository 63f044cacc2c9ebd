/*
 * Turns a restore error code into a message for the user, checking a table for SQL Server, Active
 * Directory or Exchange first and then a generic table. The four tables are static Hashtables,
 * built together on the first lookup and flagged by mSetupState, so later calls reuse them. Every
 * lookup also logs the code through the client connection before a message is chosen. One code can
 * mean different things in different tables, and several codes share one message.
 */
using Dratavo.CDPClientCore;
using dratavo.app.connection;
using System.Collections;

namespace dratavo.app.ui
{
	public class AppErrorRegistry
	{
		//Used to store the error messages
		static private Hashtable mADReg = null;
		static private Hashtable mSQLReg = null;
		static private Hashtable mExchangeReg = null;
		static private Hashtable mGenericReg = null;
		/// <summary>
		/// Set only after all four tables are built, so it tells whether lookups can run.
		/// </summary>
		static private bool mSetupState = false;

		public AppErrorRegistry() {}

		public static string getErrorMessage(string anApplication, DratavoErrorCode anErrorCode)
		{
			// Logging happens on every call, before the tables are built or searched.
			DratavoClientConnection.LogError(new DratavoException("", null,"", anErrorCode,""));
		
			string error = "";
			if (!mSetupState)
			{	
				setupRegs();
			}

			// An application name matching none of the three constants goes straight to the
			// generic table.
			if (anApplication == ApplicationBackupItem.MSSQL)
			{
				error = (string)mSQLReg[anErrorCode];
			}
			else if (anApplication == ApplicationBackupItem.MSADS)
			{
				error = (string)mADReg[anErrorCode];
			}
			else if (anApplication == ApplicationBackupItem.MSExchange)
			{
				// Example: ERR_TRANSFERABORTED for Exchange returns the dismount message here. For
				// SQL Server the same code misses its table and ends with the generic disk-space
				// message.
				error = (string)mExchangeReg[anErrorCode];
			}

			// A code missing from the application table gives null, so the generic table is tried
			// next; the same code can mean different things in each, for example ERR_RESTORE_OBJECT_INUSE.
			if (error == "" || error == null) 
			{
				error = (string) mGenericReg[anErrorCode];
			}

			if (error == "" || error == null)
			{
				// Last resort shows the numeric code, e.g. a code with value 42 gives "PritaVio
				// Error Code: 42".
				error = "PritaVio Error Code: " + ((int)anErrorCode).ToString();
			}

			return error;
		}



		/// <summary>
		/// Builds the tables in a fixed order and only then sets the flag. If a step throws, the
		/// flag stays false and the next lookup rebuilds all four tables.
		/// </summary>
		private static void setupRegs()
		{
			setupAD();
			setupSQL();
			setupExchange();
			setupGeneric();
			mSetupState = true;
		}

		/// <summary>
		/// Hashtable.Add throws on a duplicate key, so a code may appear only once per table,
		/// though it may appear in several tables.
		/// </summary>
		private static void setupSQL()
		{
			mSQLReg = new Hashtable();
			//Access is denied
			string accessDenied = "Windows user account must be part of the admin or backup domain group.  If you are using SQL authentication, the account "
								+ "must be a db owner.";
			// The access-denied text is returned for ERR_RESTORE_OBJECT_NOTFOUND, as in the AD and
			// Exchange tables.
			mSQLReg.Add(DratavoErrorCode.ERR_RESTORE_OBJECT_NOTFOUND, accessDenied);

			//Database in use
			string inuse = "Either the administrator has restarted in single user mode or users are still " +
							"accessing the target DB.  All users most be logged out for restore.";
			mSQLReg.Add(DratavoErrorCode.ERR_RESTORE_OBJECT_INUSE, inuse);
			mSQLReg.Add(DratavoErrorCode.ERR_BACKUP_RESTORE_FILE_OPEN_FAILED, inuse);
			mSQLReg.Add(DratavoErrorCode.ERR_SQL_CMD_EXECUTE_FAILED, inuse);

			//Incompatible version
			string incompatibleVersion = "You are trying restore a database to an incompatible version. Restore failed.";
			mSQLReg.Add(DratavoErrorCode.ERR_RESTORE_OBJECT_INCOMPATIBLE, incompatibleVersion);
		}

		private static void setupAD()
		{
			mADReg = new Hashtable();
			//Access is denied
			string accessDenied = "Local Windows user account must be part of the administrator or backup operator group of the system.";
			mADReg.Add(DratavoErrorCode.ERR_RESTORE_OBJECT_NOTFOUND, accessDenied);

			//Database in use
			string inuse = "System must be booted in Active Directory restore mode in order to restore.";
			mADReg.Add(DratavoErrorCode.ERR_RESTORE_OBJECT_INUSE, inuse);

			//Expired backup
			string expired = "Backup is no longer valid.  Windows has expired this backup.";
			// For Active Directory this code gives the expired-backup text; other applications get
			// the generic shutdown message.
			mADReg.Add(DratavoErrorCode.ERR_RESTORE_OBJECT_EXPIRED, expired);
		}

		private static void setupExchange()
		{
			mExchangeReg = new Hashtable();
			//Access is denied
			string accessDenied = "Windows user account must be part of the admin, backup or exchange domain group.";
			mExchangeReg.Add(DratavoErrorCode.ERR_RESTORE_OBJECT_NOTFOUND, accessDenied);

			//Database in use
			string inuse = "Exchange store must be dismounted for restore to work properly.";
			mExchangeReg.Add(DratavoErrorCode.ERR_RESTORE_OBJECT_INUSE, inuse);
			mExchangeReg.Add(DratavoErrorCode.ERR_BACKUP_RESTORE_FILE_OPEN_FAILED, inuse);
			// A transfer abort on Exchange gets the in-use text in place of the generic disk-space
			// message.
			mExchangeReg.Add(DratavoErrorCode.ERR_TRANSFERABORTED, inuse);

			//Storage group creation
			string sgroup = "Please create a storage group to properly restore exchange data.";
			mExchangeReg.Add(DratavoErrorCode.ERR_RESTORE_EXCHANGE_INSTANCE_NOT_EXIST, sgroup);

			//MDB creation
			string mdb = "Please create mail stores to properly restore";
			mExchangeReg.Add(DratavoErrorCode.ERR_RESTORE_EXCHANGE_SELECT_DATABASE, mdb);

			//MDB dismount
			string mdbUMount = "Please umount the mailbox and public for restore.";
			mExchangeReg.Add(DratavoErrorCode.ERR_RESTORE_EXCHANGE_UNMOUNT_DATABASE, mdbUMount);

		}

		/// <summary>
		/// Fallback for codes that no application table defines and for applications without a
		/// table.
		/// </summary>
		private static void setupGeneric()
		{

			mGenericReg = new Hashtable();

			//Corrupted file
			string corrupt = "The temporary files have been modified during the restore.  Please restart the restore process";
			mGenericReg.Add(DratavoErrorCode.ERR_RESTORE_CORRUPT_BACKUP_ARCHIVE, corrupt);
			mGenericReg.Add(DratavoErrorCode.ERR_RESTORE_INVALID_BACKUP_ARCHIVE, corrupt);
			mGenericReg.Add(DratavoErrorCode.ERR_RESTORE_INVALID_BACKUP_ARCHIVE_SEQUENCE, corrupt);
			mGenericReg.Add(DratavoErrorCode.ERR_STREAMCORRUPT, corrupt);
		
			mGenericReg.Add(DratavoErrorCode.ERR_TRANSFERABORTED, "Disk space is full. Please allocate the appropriate restore disk space.");

			//Process stopped
			string stopped = "The target application has been shutdown during the restore process. Restore failed to complete.";
			mGenericReg.Add(DratavoErrorCode.ERR_RESTORE_OBJECT_EXPIRED, stopped);

			//File does not exist
			string noFile = "The required temp files have been deleted during the restore process. Restore failed to complete.";
			mGenericReg.Add(DratavoErrorCode.ERR_RESTORE_FILE_NOTFOUND, noFile);
			mGenericReg.Add(DratavoErrorCode.ERR_RESTORE_RECOVERY_TARGET_MISSING, noFile);

			//Service not running
			string noService = "The application service you are trying to restore to is not currently running.";
			// Never reached for SQL Server, AD or Exchange, since each of their tables defines
			// ERR_RESTORE_OBJECT_INUSE.
			mGenericReg.Add(DratavoErrorCode.ERR_RESTORE_OBJECT_INUSE, noService);
			mGenericReg.Add(DratavoErrorCode.ERR_BACKUP_APP_NOT_ONLINE, noService);
			
			string inBackup = "Currently another restore is in progress. Try again later.";
			// Used for application names other than SQL Server, whose own table maps this code to
			// its in-use text.
			mGenericReg.Add(DratavoErrorCode.ERR_SQL_CMD_EXECUTE_FAILED, inBackup);
			
		}




	}

}
