/*
 * Builds a file block by block, archiving only each newly appended 8 KB block as a delta, then
 * watches the server trim the revision history and checks each restored version.
 * InitializeTestParameter sets BldCount, the number of blocks written, and RevisionLimit, the
 * revision count the polling loop waits for. Each block k is filled with the byte value k, so a
 * restored file can be checked for content and order without keeping a copy. The pooled connection
 * is returned in a finally block.
 */
namespace dratavo.tester {
    using System;
    using System.IO;
    using System.Collections;
    using System.Threading;

    using Dratavo.CDPClientCore;

	/// <summary>
	/// Summary description for FileDeltaBackupTest.
	/// </summary>
	[Serializable()]
	public sealed class FileDeltaBackupTest : TesterProcessBase {

		#region Delegation of members
        /// <remarks>The following section is reserved for the declaration of class members.</remarks>
        public int BldCount;
        public int RevisionLimit;
        #endregion

		#region Constructor

		public FileDeltaBackupTest() {
			mName = "File delta backup and bld test";
			mDescription = "Tests BLD at file delta-backup level.";
            // These defaults match the fallbacks InitializeTestParameter uses before parsing.
            BldCount = 50;
            RevisionLimit = 15;
		}

		#endregion

		#region New properties
        /// <remarks>The following section is reserved for the declaration of new properties.</remarks>
        #endregion
   
		#region Public Methods
        public override object Clone() {
            return new FileDeltaBackupTest();
		}

        /// <summary>
        /// Return an array of parameter names
        /// </summary>
        public override string[] getParameterNames() {
            string[] paramNames = new string[2];
            paramNames[0] = "BldCount";
            paramNames[1] = "RevisionLimit";
            return paramNames;
        }

        /// <summary>
        /// Initialize test parameters
        /// </summary>
        /// <param name="_description">Description of the test</param>
        /// <param name="_parameters">Values of test parameters</param>
        public override void InitializeTestParameter(string _description, Hashtable _parameters) {
            string bldCount = (string) _parameters["BldCount"];
            string revisionLimit = (string) _parameters["RevisionLimit"];
            int iBldCount = 50;
            int iRevisionLimit = 15;

            // Both parameters must be present and non-empty; otherwise the current values stay
            // untouched.
            if (bldCount == null || bldCount.Length == 0 ||
                revisionLimit == null || revisionLimit.Length == 0) 
            {
                return;
            }
            // If either string fails to parse, neither value is applied.
            try {
                iBldCount = int.Parse(bldCount);
                iRevisionLimit = int.Parse(revisionLimit);
            } catch {
                return;
            }
            if (iBldCount > 0 && _description != null && _description.Length > 0) {
                mDescription = _description;
                // RevisionLimit is raised to at least 1, and BldCount to at least one more than
                // the requested limit. Example: BldCount 10 and RevisionLimit 15 give
                // RevisionLimit 15 and BldCount 16, while RevisionLimit -3 gives 1 and leaves
                // BldCount as given.
                RevisionLimit = Math.Max(1, iRevisionLimit);
                BldCount = Math.Max(iRevisionLimit + 1, iBldCount);
            }
        }

        /// <summary>
        /// Run test
        /// </summary>
        public override void Run() {
            DratavoConnection conn = GetCDPConnection();

            OnTaskEvent m = new OnTaskEvent(RaiseOnTaskEvent);

            try {
                m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnStart, MessageClass.Info, "");

                byte[] block = new byte[8 * 1024];
                // GetTempFileName creates empty files with unique names. srcFile is deleted at
                // once so the append loop starts from zero length, and any server history under
                // that name is cleared.
                string srcFile = Path.GetTempFileName();
                string dstFile = Path.GetTempFileName();

                if (File.Exists(srcFile)) File.Delete(srcFile);
                if (TesterFunc.GetFileRevisionHistory(srcFile, conn, m, EventContext).Length > 0) 
                    TesterFunc.DeleteFile(srcFile, conn, m, EventContext);

                for(int i = 0; i < BldCount; i++) {
                    // Block i holds the value (byte) i throughout, which wraps every 256 blocks;
                    // the verifier below applies the same cast.
                    for(int j = 0; j < block.Length; j++) {
                        block[j] = (byte) i;
                    }

                    using (FileStream out_fs = new FileStream(srcFile,  FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) {
                        out_fs.Write(block, 0, block.Length);
                        out_fs.Close();
                    }

                    // Only the new block is sent, at offset i × 8192 with length 8192. For
                    // example, the third block (i = 2) starts at 16384.
                    TesterFunc.ArchiveFile(srcFile, (ulong) (i * block.Length), (ulong) block.Length, conn, m, EventContext);
                }

                // Starting at Int32.MaxValue makes the first poll always count as a change, so at
                // least one restore is verified.
                int lastRevisionCount = Int32.MaxValue;                
                do {
                    Thread.Sleep(3 * 1000);

                    FileRevisionInfo[] revisions = TesterFunc.GetFileRevisionHistory(srcFile, conn, m, EventContext);
                    // A restore and check runs only when the revision count differs from the
                    // previous poll, so it happens once for each trimming step seen.
                    if (revisions.Length != lastRevisionCount) {
                        m(EventContext, TaskId.File, TaskOp.Get, "FileDeltaBackupTest", EventPhase.OnStart, MessageClass.Info, string.Format("RevisionCount: {0}", revisions.Length));

                        if (File.Exists(dstFile)) File.Delete(dstFile);                

                        TesterFunc.RestoreFile(srcFile, dstFile, conn, m, EventContext);
                        try {
                            uint blockNo = 0;
                            int bytesRead;
                            using (FileStream restoreStream = new FileStream(dstFile, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                                while ((bytesRead = restoreStream.Read(block, 0, block.Length)) > 0) {
                                    // A read shorter than 8192 bytes is reported as a wrong
                                    // restored size, and checking of this restore stops there.
                                    if (bytesRead != block.Length) {
                                        m(EventContext, TaskId.File, TaskOp.Get, "FileDeltaBackupTest", EventPhase.OnProgress, MessageClass.Error, "Incorrect restore file size.");
                                        break;
                                    } else {
                                        int j;
                                        for(j = 0; j < block.Length; j++) {
                                            if (block[j] != (byte) blockNo) 
                                                break;
                                        }
                                        if (j < block.Length) {
                                            // Block numbers in the message are 1-based, so a
                                            // mismatch in the first block is reported as block 1.
                                            m(EventContext, TaskId.File, TaskOp.Get, "FileDeltaBackupTest", EventPhase.OnProgress, MessageClass.Error, string.Format("Data curuption at block {0}.", blockNo + 1));
                                            break;
                                        }
                                        blockNo++;
                                    }
                                }
                                restoreStream.Close();
                            }
                        } catch (Exception ex) {
                            m(EventContext, TaskId.File, TaskOp.Get, "FileDeltaBackupTest", EventPhase.OnProgress, MessageClass.Error, ex.Message);
                        }

                        if (File.Exists(dstFile)) File.Delete(dstFile);
                        m(EventContext, TaskId.File, TaskOp.Get, "FileDeltaBackupTest", EventPhase.OnEnd, MessageClass.Info, "");
                    }
                    lastRevisionCount = revisions.Length;
                } while(lastRevisionCount > RevisionLimit);

                TesterFunc.DeleteFile(srcFile, conn, m, EventContext);
                m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnEnd, MessageClass.Info, "");
            } finally {
                PutCDPConnection(conn);
            }
        }
 
        #endregion
	}
}
