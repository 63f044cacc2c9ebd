/*
 * Fills the server with a configurable tree of folders, files and revisions for each of several
 * client identities. InitializeTestParameter parses and clamps the numeric parameters and picks a
 * temp-file path. Run writes a one-line temp file, then for each owner recreates the client,
 * impersonates it, and archives that same temp file under every generated server path. The
 * recursive ArchiveFile overload walks the virtual tree, and the other writes the revisions of one
 * path by stepping the file's last-write time back one second each time.
 */
namespace dratavo.tester {
    using System;
    using System.IO;
    using System.Collections;

    using Dratavo.CDPClientCore;

	/// <summary>
	/// Summary description for FileVolumeTest.
	/// </summary>
	[Serializable()]
	public sealed class FileVolumeTest : TesterProcessBase {

		#region Delegation of members
        /// <remarks>The following section is reserved for the declaration of class members.</remarks>
        public string OwnerIdPrefix;
        public int OwnerIdCount;
        public string CDPFolderPath;
        public int SubfoldersPerFolder;
        /// <summary>
        /// A depth of 0 means only the top folder is filled. Each extra level adds
        /// SubfoldersPerFolder children under every folder of the level above.
        /// </summary>
        public int FolderTreeDepth;
        public int FilesPerFolder;
        public int RevisionsPerFile;
        public string TempFile;
        #endregion

		#region Constructor

		public FileVolumeTest() {
			mName = "Folder, File & Revisions volume test";
			mDescription = "Volume testing for folder, files and revisions.";
            OwnerIdPrefix = "";
            OwnerIdCount = 1;
            CDPFolderPath = "";
            SubfoldersPerFolder = 0;
            FolderTreeDepth = 0;
            FilesPerFolder = 1;
            RevisionsPerFile = 1;
            TempFile = "";
		}

		#endregion

		#region New properties
        /// <remarks>The following section is reserved for the declaration of new properties.</remarks>
        #endregion
   
		#region Public Methods
        public override object Clone() {
            return new FileVolumeTest();
		}

        /// <summary>
        /// Return an array of parameter names
        /// </summary>
        public override string[] getParameterNames() {
            string[] paramNames = new string[7];
            paramNames[0] = "OwnerIdPrefix";
            paramNames[1] = "OwnerIdCount";
            paramNames[2] = "CDPFolderPath";
            paramNames[3] = "SubfoldersPerFolder";
            paramNames[4] = "FolderTreeDepth";
            paramNames[5] = "FilesPerFolder";
            paramNames[6] = "RevisionsPerFile";
            return paramNames;
        }

        /// <summary>
        /// Initialize test parameters
        /// </summary>
        /// <param name="_description">Description of the test</param>
        /// <param name="_parameters">Values of test parameters</param>
        public override void InitializeTestParameter(string _description, Hashtable _parameters) {
            string ownerIdPrefix = (string) _parameters["OwnerIdPrefix"];
            string ownerIdCount = (string) _parameters["OwnerIdCount"];
            string cdpFolderPath = (string) _parameters["CDPFolderPath"];
            string subfolderCount = (string) _parameters["SubfoldersPerFolder"];
            string folderTreeDepth = (string) _parameters["FolderTreeDepth"];
            string fileCount = (string) _parameters["FilesPerFolder"];
            string revisionCount = (string) _parameters["RevisionsPerFile"];
            int subfolderCountValue;
            int folderTreeDepthValue;
            int fileCountValue;
            int revisionCountValue;

            int ownerIdCountValue;
            string tempFile = Environment.GetEnvironmentVariable("TEMP") + Path.DirectorySeparatorChar + Guid.NewGuid().ToString("n");

            // Missing entries become empty strings, and every value is trimmed before parsing.
            ownerIdPrefix = (ownerIdPrefix == null) ? "" : ownerIdPrefix.Trim();
            cdpFolderPath = (cdpFolderPath == null) ? "" : cdpFolderPath.Trim();
            ownerIdCount = (ownerIdCount == null) ? "" : ownerIdCount.Trim();
            subfolderCount = (subfolderCount == null) ? "" : subfolderCount.Trim();
            folderTreeDepth = (folderTreeDepth == null) ? "" : folderTreeDepth.Trim();
            fileCount = (fileCount == null) ? "" : fileCount.Trim();
            revisionCount = (revisionCount == null) ? "" : revisionCount.Trim();

            // Each numeric value that is missing or does not parse becomes 0, and the clamps below
            // then apply.
            try {
                ownerIdCountValue = int.Parse(ownerIdCount);
            } catch {
                ownerIdCountValue = 0;
            }
            try {
                subfolderCountValue = int.Parse(subfolderCount);
            } catch {
                subfolderCountValue = 0;
            }
            try {
                folderTreeDepthValue = int.Parse(folderTreeDepth);
            } catch {
                folderTreeDepthValue = 0;
            }
            try {
                fileCountValue = int.Parse(fileCount);
            } catch {
                fileCountValue = 0;
            }
            try {
                revisionCountValue = int.Parse(revisionCount);
            } catch {
                revisionCountValue = 0;
            }
            // The clamps keep at least one owner, one file per folder and one revision per file,
            // and keep subfolders and depth from going negative.
            if (ownerIdCountValue < 1) ownerIdCountValue = 1;
            if (subfolderCountValue < 0) subfolderCountValue = 0;
            if (folderTreeDepthValue < 0) folderTreeDepthValue = 0;
            if (fileCountValue < 1) fileCountValue = 1;
            if (revisionCountValue < 1) revisionCountValue = 1;
            // A positive depth with no subfolders would add no levels, so one subfolder is forced.
            // For example, depth 3 with 0 subfolders becomes a chain of three nested folders.
            if (folderTreeDepthValue > 0 && subfolderCountValue == 0) subfolderCountValue = 1;

            // Nothing changes unless both the prefix and the CDP folder path are given. The
            // description is then taken as passed, with no null or empty check.
            if (ownerIdPrefix.Length > 0 && cdpFolderPath.Length > 0 && tempFile != null) {
                mDescription = _description;
                OwnerIdPrefix = ownerIdPrefix;
                OwnerIdCount = ownerIdCountValue;
                CDPFolderPath = cdpFolderPath;
                SubfoldersPerFolder = subfolderCountValue;
                FolderTreeDepth = folderTreeDepthValue;
                FilesPerFolder = fileCountValue;
                RevisionsPerFile = revisionCountValue;
                TempFile = tempFile;
            }
        }

        /// <summary>
        /// Run test
        /// </summary>
        public override void Run() {
            if (OwnerIdPrefix.Length == 0 || CDPFolderPath.Length == 0 || TempFile.Length == 0 || !Directory.Exists(Path.GetDirectoryName(TempFile)))
                return;

            DratavoConnection conn = GetCDPConnection();

            OnTaskEvent m = new OnTaskEvent(RaiseOnTaskEvent);

            try {
                if (File.Exists(TempFile)) File.Delete(TempFile);
                // The temp file's content is its own path, so this one small file is the payload
                // for every archived path.
                StreamWriter writer = File.CreateText(TempFile);
                writer.WriteLine(TempFile);
                writer.Close();

                for (int i = 0; i < OwnerIdCount; i++) {
                    // An owner id is the prefix, a space and the 1-based index zero-padded to 11
                    // digits. For example, prefix QA with i = 0 gives "QA 00000000001".
                    string ownerId = OwnerIdPrefix + " " + (i + 1).ToString("0##########");

                    m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnStart, MessageClass.Info, "");

                    TesterFunc.DeleteClient(ownerId, conn, m, EventContext);   // delete first so existing file revisiions can be removed
                    TesterFunc.AddClient(ownerId, conn, m, EventContext);
                    // Impersonation makes the archives below land under this owner. The next
                    // iteration impersonates the next owner on the same connection.
                    conn.ImpersonateClient(ownerId);
                    ArchiveFile(SubfoldersPerFolder, FolderTreeDepth, FilesPerFolder, TempFile, CDPFolderPath, RevisionsPerFile, conn, m, EventContext);

                    m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnEnd, MessageClass.Info, "");
                }
            } finally {
                PutCDPConnection(conn);
                // The temp file is deleted even when a step throws.
                if (File.Exists(TempFile)) File.Delete(TempFile);
            }
        }
 
        #endregion

        #region private static methods
        /// <summary>
        /// Writes the revisions of one server path. Each pass sets the local file's last-write time
        /// iter seconds before the original (10,000,000 ticks per second) and archives the whole
        /// file from offset 0. A count of 3 gives stamps t, t−1 s and t−2 s. The do-while writes
        /// one revision even for a count of 0 or less, and the original time is put back
        /// afterwards.
        /// </summary>
        private static void ArchiveFile(string _filePath, string _cdpFilePath, int _revisionCount, DratavoConnection _connection, OnTaskEvent _event, object _context) {
            FileInfo fileInfo = new FileInfo(_filePath);
            DateTime originalTime = fileInfo.LastWriteTimeUtc;
            int iter = 0;

            do {
                fileInfo.LastWriteTimeUtc = originalTime.Add(new TimeSpan(-iter * 10000000L));
                TesterFunc.ArchiveFile(_filePath, _cdpFilePath, 0, ulong.MaxValue, _connection, _event, _context);
                iter++;
            } while(--_revisionCount > 0);

            fileInfo.LastWriteTimeUtc = originalTime;
        }
        /// <summary>
        /// Archives FilesPerFolder files, named File00000000001 upward, into the current server
        /// folder. While depth remains, it then recurses into Folder00000000001 upward with one
        /// less level of depth. Example: 2 subfolders, depth 2 and 3 files per folder give 1 + 2 +
        /// 4 = 7 folders and 21 paths, each with RevisionsPerFile revisions.
        /// </summary>
        private static void ArchiveFile(int _subFolderCount, int _depth, int _filesPerFolder, string _filePath, string _cdpFolderPath, int _revisionCount, DratavoConnection _connection, OnTaskEvent _event, object _context) {
            for(int i = 0; i < _filesPerFolder; i++) {
                ArchiveFile(_filePath, DratavoConnection.GetPath(_cdpFolderPath) + Path.DirectorySeparatorChar + "File" + (i + 1).ToString("0##########"), _revisionCount, _connection, _event, _context);
            }


            if (_depth > 0) {
                for(int j = 0; j < _subFolderCount; j++) {
                    string subFolderCDPFilePath = DratavoConnection.GetPath(_cdpFolderPath) + Path.DirectorySeparatorChar + "Folder" + (j + 1).ToString("0##########");

                    ArchiveFile(_subFolderCount, _depth - 1, _filesPerFolder, _filePath, subFolderCDPFilePath, _revisionCount, _connection, _event, _context);
                }
            }
        }       
        #endregion
	}

}
