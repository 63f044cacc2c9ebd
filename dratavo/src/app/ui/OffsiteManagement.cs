/*
 * Gathers, for every agent, its applications and root folders with offsite and policy flags,
 * folder and file counts, sizes, per-extension totals and revision sizes, then shows them in an
 * OffsiteManageForm. manage opens one connection that buildClientInfo shares, and getApplications
 * and getRootDirs each impersonate the agent on it before asking for data. The folder walk in
 * getFolderInfo and getFileInfo opens its own short-lived connections and passes the agent name
 * explicitly. Totals accumulate in the ClientDetailInfo and RootDirInfo objects as the walk goes
 * on, so each walk needs fresh instances.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using dratavo.arch;
using dratavo.arch.lang;
using dratavo.app.ui;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	public class OffsiteManagement
	{
		public OffsiteManagement()
		{
		}

		public static void manage()
		{			
			OffsiteManageForm lForm = new OffsiteManageForm();

			try
			{
				DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();				
				// The whole tree of every agent is walked before the form opens, so the wait grows
				// with the number of folders, files and revisions.
				ClientDetailInfo[] lClientInfo = buildClientInfo(lConnection);

				lForm.initialize(lClientInfo);
				lForm.ShowDialog(); 
	
				DratavoConnectionManager.CloseConnection(lConnection);
			}
			catch (Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
		}

		private static ClientDetailInfo[] buildClientInfo(DratavoClientConnection aConnection)
		{
			ArrayList lClientInfoList = new ArrayList();
			String[] lClients = aConnection.GetDratavoClients();

			for (int i = 0; i < lClients.Length; i++)
			{
				ClientDetailInfo lClientInfo = new ClientDetailInfo();

				lClientInfo.mClientName = lClients[i];

				// Each helper impersonates the agent itself, so neither relies on the other having
				// done so first.
				getApplications(				
					lClientInfo, 
					aConnection);

				getRootDirs(			
					lClientInfo,										 
					aConnection);
				
				lClientInfoList.Add(lClientInfo);
			}

			return (ClientDetailInfo[])lClientInfoList.ToArray(typeof(ClientDetailInfo));
		}

		private static void getApplications(
			ClientDetailInfo aClientInfo, 			
			DratavoClientConnection aClientConnection)
		{
			// Impersonation selects which agent the following GetClientApplications call answers
			// for on this shared connection.
			aClientConnection.ImpersonateClient(aClientInfo.mClientName);
			
			ApplicationBackupItem[] lApps = aClientConnection.GetClientApplications();
			ArrayList lAppInfoList = new ArrayList();

			for (int i = 0; i < lApps.Length; i++)            
			{
				ApplicationBackupItem lApp = (ApplicationBackupItem)lApps[i];
				AppInfo lAppInfo = new AppInfo();

				// Only name, offsite flag and policy flag come from the item; the counts and
				// version size stay at their defaults.
				lAppInfo.mName = lApp.Description;
				
				// Load the offsite setting.
				lAppInfo.mOffsiteSetting = lApp.IsOffsite;

				// Set the policy based flag.
				lAppInfo.mPolicyFlag = lApp.IsEditable;

				// Set the file size..
				lAppInfo.mSize = 5000;

				lAppInfoList.Add(lAppInfo);
			}

			aClientInfo.mApplications = (AppInfo[])lAppInfoList.ToArray(typeof(AppInfo));
		}


		private static void getRootDirs(
			ClientDetailInfo aClientInfo,						  
			DratavoClientConnection aClientConnection)
		{
			CaseInsensitiveComparer lComparer = new CaseInsensitiveComparer();
			String[] lOffsiteDirs = new String[0];

			aClientConnection.ImpersonateClient(aClientInfo.mClientName);
	
			BackupDir[] lDirs = aClientConnection.GetRootDirectories();

			// Get the offsite folders..
			if (lDirs.Length > 0)
			{
				// Offsite folders are fetched only when the agent has root folders; otherwise the
				// empty array makes every BinarySearch below return a negative index.
				lOffsiteDirs = aClientConnection.GetOffsiteFolders();				
				// The sort must use the same case-insensitive comparer as the BinarySearch below;
				// for example, the list ["d:\Docs", "C:\Data"] becomes ["C:\Data", "d:\Docs"], and
				// the root "c:\data" is then found.
				Array.Sort(lOffsiteDirs, null, 0, lOffsiteDirs.Length, lComparer);
			}
		
			ArrayList lDirInfoList = new ArrayList();
			for (int i = 0; i < lDirs.Length; i++)
			{
				RootDirInfo lDirInfo = new RootDirInfo();
					
				lDirInfo.mName = lDirs[i].Path;
				lDirInfo.mOffsiteSetting = (Array.BinarySearch(lOffsiteDirs, lDirs[i].Path, lComparer) >= 0);
                lDirInfo.mPolicyFlag = lDirs[i].IsPolicyBased;
				lDirInfo.mSize = 0;
				lDirInfo.mFolderCount = 0;

				// The root's own files are counted first, then its subfolders are walked, and both
				// add into the same RootDirInfo.
				getFileInfo(aClientInfo, lDirInfo, lDirInfo.mName);
				getFolderInfo(aClientInfo, lDirInfo, lDirInfo.mName);

				lDirInfoList.Add(lDirInfo);

				// The client count includes each root plus every subfolder that getFolderInfo
				// adds; for example, two roots with three subfolders each give the client 8 and
				// each root 3.
				aClientInfo.mFolderCount++;
			}

			aClientInfo.mRootDirs = (RootDirInfo[])lDirInfoList.ToArray(typeof(RootDirInfo));
		}
	
		/// <summary>
		/// Walks the whole folder tree by recursion, opening a new connection at each level. Child
		/// paths are built from the parent folder's path plus the child's own Path.
		/// </summary>
		private static void getFolderInfo(
			ClientDetailInfo aClientInfo,
			RootDirInfo aDirInfo,
			string aDirectory)
		{			
			DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
			BackupDir[] lDirs = lConnection.GetDirectories(aClientInfo.mClientName, aDirectory);
			// The listing connection is closed before recursing, so no connection stays open while
			// the deeper levels are walked.
			DratavoConnectionManager.CloseConnection(lConnection);
			
			foreach (BackupDir lDir in lDirs)
			{
				String lDirName = aDirectory + @"\" + lDir.Path;

				getFileInfo(aClientInfo, aDirInfo, lDirName);
				getFolderInfo(aClientInfo, aDirInfo, lDirName);

				// Counters are bumped after the subfolder's own subtree has been processed.
				aClientInfo.mFolderCount++;
				aDirInfo.mFolderCount++;
			}
		}

		private static void getFileInfo(
			ClientDetailInfo aClientInfo,
			RootDirInfo aDirInfo,
			string aDirectory)
		{
			DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
			// This connection stays open for the whole file loop, including one revision query per
			// file.
			BackupFile[] lFiles = lConnection.GetFiles(aClientInfo.mClientName, aDirectory);

            foreach (BackupFile lFile in lFiles)
            {
                // getExt upper-cases the extension and returns "n/a" when there is no dot, so
                // "a.txt" and "b.TXT" are tallied under the same key "TXT".
                String lExt = DirUtils.getExt(lFile.Name);
                long lFileSize = Convert.ToInt64(lFile.Size);

                aClientInfo.addExtensionInfo(lExt, lFileSize);
                aDirInfo.addExtensionInfo(lExt, lFileSize);
                aDirInfo.mSize += lFileSize;
                aDirInfo.mFileCount++;

                // The revision query is given the full file path only; revision sizes are summed
                // per root folder, not per client.
                BackupRevision[] lRevisions = lConnection.GetRevisions(aDirectory + @"\" + lFile.Name);

                for (int i = 0; i < lRevisions.Length; i++)
                {
                    aDirInfo.mVersionSize += Convert.ToInt64(lRevisions[i].SizeOnBackup);
                }
            }

			DratavoConnectionManager.CloseConnection(lConnection);
		}
    }

    /// <summary>
    /// Per-agent results; mFolderCount counts roots and all their subfolders, and the extension
    /// table totals file sizes across all roots.
    /// </summary>
    public class ClientDetailInfo
    {
        public RootDirInfo[] mRootDirs;
        public AppInfo[] mApplications;
        public String mClientName;
        public long mFolderCount;
        /// <summary>
        /// Maps an extension string to the ExtensionInfo holding its total size.
        /// </summary>
        private Hashtable mExtensionInfoList;

        public ClientDetailInfo()
        {
            mExtensionInfoList = new Hashtable();
        }

        /// <summary>
        /// Adds aFileSize to the running total for aExtension; for example, calls with ("TXT", 100)
        /// and then ("TXT", 50) leave one entry of 150.
        /// </summary>
        public void addExtensionInfo(String aExtension, long aFileSize)
        {
            ExtensionInfo lFileInfo = null;

            if (!mExtensionInfoList.Contains(aExtension))
                lFileInfo = new ExtensionInfo();
            else
            {
                lFileInfo = (ExtensionInfo)mExtensionInfoList[aExtension];
                // The entry is removed before being added back because Hashtable.Add throws when
                // the key already exists.
                mExtensionInfoList.Remove(aExtension);
            }

            lFileInfo.mExtensionSize += aFileSize;
            mExtensionInfoList.Add(aExtension, lFileInfo);
        }
    }

    /// <summary>
    /// Fields shared by root folders and applications as displayed in the offsite form.
    /// </summary>
    public class BackupItemInfo
    {
        public string mName;
        public long mSize;
        public long mFileCount;
        public long mVersionSize;
        public bool mPolicyFlag;
        public bool mOffsiteSetting;
    }

    /// <summary>
    /// Per-root totals plus its own extension table, which is filled in the same way as the
    /// client's.
    /// </summary>
    public class RootDirInfo : BackupItemInfo
    {
        public long mFolderCount;
        private Hashtable mExtensionInfoList;

        public RootDirInfo()
        {
            mExtensionInfoList = new Hashtable();
        }

        public void addExtensionInfo(String aExtension, long aFileSize)
        {
            ExtensionInfo lFileInfo = null;

            if (!mExtensionInfoList.Contains(aExtension))
                lFileInfo = new ExtensionInfo();
            else
            {
                lFileInfo = (ExtensionInfo)mExtensionInfoList[aExtension];
                mExtensionInfoList.Remove(aExtension);
            }

            lFileInfo.mExtensionSize += aFileSize;
            mExtensionInfoList.Add(aExtension, lFileInfo);
        }
    }

	public class AppInfo : BackupItemInfo
	{
	}

    /// <summary>
    /// Only mExtensionSize is updated by the addExtensionInfo methods here.
    /// </summary>
    public class ExtensionInfo
    {
        public long mExtensionSize;
        public long mFileCount;
        public string mExtension;

        public ExtensionInfo()
        {
            mExtensionSize = 0;
            mFileCount = 0;
        }
    }
}
