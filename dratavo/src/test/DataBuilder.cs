using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using dratavo.app.ui;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.arch.explorer;

namespace dratavo.test
{
	/// <summary>
	/// Summary description for DataBuilder.
	/// </summary>
	public class DataBuilder
	{
		private static DataBuilderSpec mCurrentDataSpec;

		private static long mTotalBytesWritten = 0L;

		private static long mTotalDirectories = 0L;

		private static long mTotalFiles = 0L;

		private static bool mCompleteState = false;

		private static long mCurrentRevision = 0L;

		private static long mBlockCounter = 0L;

		private static ArrayList mDirList;

		private static ArrayList mDirRevisionRemaining = new ArrayList();

		private static string hundredBytes = "0123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789";

		/// <summary>
		/// Guards every progress counter and the remaining-folders list, and is public so UI
		/// threads can read status while build runs.
		/// </summary>
		public static    object  mLock = new object();


		public DataBuilder()
		{
		}

		/// <summary>
		/// Must be called before build; it resets the counters but not mCurrentRevision or the
		/// remaining list.
		/// </summary>
		public static void initData(DataBuilderSpec aSpec)
		{
			DataBuilder.mCurrentDataSpec = aSpec;

			mTotalBytesWritten = 0L;

			mTotalDirectories = 0L;

			mTotalFiles = 0L;

			mBlockCounter = 0L;

			mCompleteState = false;

			return;
		}

		public static void build()
		{
			// double check that this class has been properly configured.
			if (DataBuilder.mCurrentDataSpec != null)
			{
				try
				{
					// Start clean, so build the request dir if we need to.
					buildDir(mCurrentDataSpec.mTargetDirectory);

					// counter for file revisions we have created.
					int revisionsCreated = 0;

					// counter for the current level we have created on the current directory.
					int currDirLevelCreated = 0;

					// for keeping track of directories.
					mDirList = new ArrayList();
					
					// Uses != rather than <, so a revision count of zero or below never ends the
					// loop except through an exception.
					while (revisionsCreated != mCurrentDataSpec.mNumberOfFileRevisions)
					{
				
						currDirLevelCreated = 0;
						writeToDir(mCurrentDataSpec.mTargetDirectory, mCurrentDataSpec.mDirectoryDepth);
						// The root receives files too but is not added by writeToDir, so it is
						// added here once; Contains keeps repeat revisions from duplicating
						// entries.
						if (!DataBuilder.mDirList.Contains(mCurrentDataSpec.mTargetDirectory))
						{
							DataBuilder.mDirList.Add(mCurrentDataSpec.mTargetDirectory);
						}
						currDirLevelCreated ++;
						revisionsCreated ++;
						lock(mLock)
						{
							DataBuilder.mCurrentRevision = revisionsCreated;
						}
						
						// Blocks until the backup service reports every tracked folder in sync, so
						// the next revision only starts after this one has synced.
						isRevisionComplete(mCurrentDataSpec.mTargetDirectory);

					}
				}
				//try
				catch(Exception ex)
				{
					AppMonitor.getInstance().logException(ex);
				}
				
				lock(DataBuilder.mLock)
				{
					DataBuilder.mCompleteState = true;
				}
				
			}// if
		}// build()

		private static byte isRevisionComplete(string aTargetDirectory)
		{
			try
			{
				//This pulls all directories back as to we can see if there are any files that have not been revised yet.
				lock(mLock)
				{
					// The remaining list is a copy, so removing finished folders leaves mDirList
					// intact for the next revision's check.
					DataBuilder.mDirRevisionRemaining = (ArrayList)DataBuilder.mDirList.Clone();
				}

				while(DataBuilder.mDirRevisionRemaining.Count > 0)
				{
					int num = DataBuilder.checkRemainingRevisions();
					// The wait grows with the number of files still out of sync; e.g. 5 unsynced
					// files with mFileCountSleep 200 sleep one second before checking again.
					System.Threading.Thread.Sleep(mCurrentDataSpec.mFileCountSleep*num);
				}//while

			}
			catch(Exception ex)
			{
				AppMonitor.getInstance().logException(ex);
			}
			return 1;
		}
	
		
		/// <summary>
		/// Checks remaining files for new revisions. Files with 1 or more dirty files are left 
		/// alone, while files with 0 dirty files are marked as complete, then removed from the 
		/// list of 	directories that we are checking for.
		/// 
		/// Closes the connection.
		/// </summary>
		private static int checkRemainingRevisions()
		{
			int currDirty = 0;
            DratavoClientConnection connection = DratavoConnectionManager.OpenConnection();
			ArrayList completedDirs = new ArrayList();
			for(int x = 0; x < DataBuilder.mDirRevisionRemaining.Count; x++)
			{
				// setting a local val for what is in the list.
				string currentDir = (string)DataBuilder.mDirRevisionRemaining[x];
				bool complete = true;
				// A folder holding no files counts as complete, because the loop below finds
				// nothing dirty.
				BackupFile[] files = connection.GetFiles(FolderBackupCommand.getMachineName(), currentDir);
				// searching the files in the folder for any dirty files.
				foreach(BackupFile f in files)
				{
					// Any status other than InSynch counts as dirty, so the folder stays on the
					// list.
					if(f.SynchStatus != SynchStatus.TRUE)
					{
						complete = false;
						currDirty ++;
					}// if
				}//foreach
				if(complete == true)
				{
					completedDirs.Add(currentDir);
				}// if
			}// for

			// Lock and remove any completed dirs from the progress list.
			lock(mLock)
			{
				for(int x = 0; x < completedDirs.Count; x++)
				{
					string currentDir = (string)completedDirs[x];
					// remove the current directory
					DataBuilder.mDirRevisionRemaining.Remove(currentDir);
				}//for
			}
			// close the connection.
			DratavoConnectionManager.CloseConnection(connection);

			return currDirty;

		}// checkRemainingRevisions()

		public static long getCurrentRevision()
		{
			long currentRevisionNumber = 0L;

			lock(mLock)
			{
				currentRevisionNumber = DataBuilder.mCurrentRevision;
			}

			return currentRevisionNumber;
		}

		// These are various status methods, they lock for thread safety.

		public static long getRevisionDirRemaining()
		{
			// The current amount of directories that need to be looked at for "dirtiness"
			long numDirRemaining = 0L;

			lock(mLock)
			{
				numDirRemaining = DataBuilder.mDirRevisionRemaining.Count;
			}

			return numDirRemaining;
		}

		public static long getCurrentBytes()
		{
			// The current amount of bytes that have been written.
			long revisionsCreated = 0L;

			lock(mLock)
			{
				revisionsCreated = DataBuilder.mTotalBytesWritten;
			}

			return revisionsCreated;
		}

		public static long getTotalDirectories()
		{
			long totalDirectories = 0L;

			lock(mLock)
			{
				totalDirectories = DataBuilder.mTotalDirectories;
			}

			return totalDirectories;
		}

		public static long getTotalFiles()
		{
			long totalFiles = 0L;

			lock(mLock)
			{
				totalFiles = DataBuilder.mTotalFiles;
			}

			return totalFiles;
		}

		public static bool getCompleteState()
		{
			bool state = false;

			lock(mLock)
			{
				state = DataBuilder.mCompleteState;
			}

			return state;
		}

		private static void writeToDir(string aCurrentDirPath, long aDirDepthLevel)
		{

			// At depth zero only files are written here; each level above adds mDirectoryLength
			// numbered subfolders and recurses into each of them.
			if(aDirDepthLevel > 0)
			{
				// decriment the dir Depth level.
				aDirDepthLevel --;

				for(int x = 0; x < DataBuilder.mCurrentDataSpec.mDirectoryLength; x ++)
				{

					// make sure the directory exists.
					string currentDirPath = aCurrentDirPath + "\\" + Convert.ToString(x);

					// Create the dir if it needs to.
					DataBuilder.buildDir(currentDirPath);

					// Add it to the list.
					if (!DataBuilder.mDirList.Contains(currentDirPath))
					 {
 						DataBuilder.mDirList.Add(currentDirPath);
					 }

					writeToDir(currentDirPath, aDirDepthLevel);
	
				}// for

			}// if

			// Every folder at every level gets mNumberOfFiles files named 0.txt, 1.txt and so on,
			// which are rewritten on each revision.
			for(int y = 0; y < DataBuilder.mCurrentDataSpec.mNumberOfFiles; y++)
			{
				string currentFilePath = aCurrentDirPath + "\\" + Convert.ToString(y) + ".txt";
				DataBuilder.writeFile(currentFilePath);
			}

			return;
		}

		/// <summary>
		/// Creates or truncates the file, writes a block of data to it and closes the stream.
		/// </summary>
		/// <param name="aCurrentFilePath"></param>
		private static void writeFile(string aCurrentFilePath)
		{

			// Create a FileStream
			FileInfo fileInfo = new FileInfo(aCurrentFilePath);
			FileStream stream = null;

			//Open or Create the file.
			if(fileInfo.Exists)
			{
				// An existing file is truncated instead of recreated, so mTotalFiles counts each
				// path only once across revisions.
				stream = fileInfo.Open(FileMode.Truncate, FileAccess.Write, FileShare.None);
			}//if
			else
			{
				stream = fileInfo.Create();

				lock(DataBuilder.mLock)
				{
					DataBuilder.mTotalFiles++;
				}
		
			}// else

			// Write to the file.
			DataBuilder.writeBlock(stream, DataBuilder.mCurrentDataSpec.mBlockSize);

			// update the state.
			lock(DataBuilder.mLock)
			{
				// Each file holds the "<begin n>" line, mBlockSize lines of hundredBytes and
				// "<end>", so the count adds 13 bytes for those markers on top of hundredBytes.Length
				// per line; e.g. mBlockSize 10 adds 1013.
				DataBuilder.mTotalBytesWritten = DataBuilder.mTotalBytesWritten + 13 + (long)DataBuilder.mCurrentDataSpec.mBlockSize * DataBuilder.hundredBytes.Length;
			}

			

			stream.Close();

			return;
		}

		// pass it the stream to write the blocks to.
		// This could be wrapped up into writeFileToDir but having it here is a holdover.
		private static void writeBlock(FileStream aStream, int aBlockCount)
		{

			StreamWriter writer = new StreamWriter(aStream);

			// The running block counter makes each write's content differ, so every revision gives
			// the backup service a real change to sync.
			writer.WriteLine("<begin " + Convert.ToString(DataBuilder.mBlockCounter) + ">");
			DataBuilder.mBlockCounter++;

			for(int x = 0; x < aBlockCount; x++)
			{
				writer.WriteLine(DataBuilder.hundredBytes);
				// Flushing after each line keeps the StreamWriter buffer small whatever the block
				// count.
				writer.Flush();
			}
			
		
			writer.WriteLine("<end>");
			writer.Flush();
			// Closing the writer also closes the underlying stream, so the later stream.Close in
			// writeFile has nothing left to release.
			writer.Close();
			return;
		}


		private static bool buildDir(string aDir)
		{
			try
			{
				if(!Directory.Exists(aDir))
				{
					Directory.CreateDirectory(aDir);
					lock(mLock)
					{
						// Only directories that did not already exist are counted, so re-running
						// on an existing tree adds nothing.
						mTotalDirectories++;
					}
					
				}// if
			}

			catch
			{
				// Creation failures are swallowed; the caller goes on, and writing files into the
				// folder then fails.
				return false;
			}
			
			return true;
		}// buildDir(string)

	}// class func.
}// namespace
