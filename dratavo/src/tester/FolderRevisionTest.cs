/*
 * Builds a revision history for every file in a local folder, then checks each file's server
 * history. Run clears the folder on the server first. It then makes RevisionCount passes, each
 * handing FileTouchOp a time one second earlier than the pass before and archiving the whole
 * folder. A trim check and a final delete follow. Deletions report through a DeleteFolderOp
 * handler rather than directly to RaiseOnTaskEvent.
 */
namespace dratavo.tester {
    using System;
	using System.IO;
    using System.Collections;

    using Dratavo.CDPClientCore;

	/// <summary>
	/// Summary description for FolderRevisionTest.
	/// </summary>
	[Serializable()]
	public sealed class FolderRevisionTest : TesterProcessBase {

		#region Delegation of members
        /// <remarks>The following section is reserved for the declaration of class members.</remarks>
        public string FolderPath;
        public int RevisionCount;
        #endregion

		#region Constructor

		public FolderRevisionTest() {
            mName = "Folder revision test";
            mDescription = "Tests revision functionality at folder level.";
            FolderPath = "";
            RevisionCount = 50;
		}

		#endregion

		#region New properties
        /// <remarks>The following section is reserved for the declaration of new properties.</remarks>
        #endregion
   
		#region Public Methods
        public override object Clone() {
            return new FolderRevisionTest();
		}

        /// <summary>
        /// Return an array of parameter names
        /// </summary>
        public override string[] getParameterNames() {
            string[] paramNames = new string[2];
            paramNames[0] = "FolderPath";
            paramNames[1] = "RevisionCount";
            return paramNames;
        }

        /// <summary>
        /// Initialize test parameters
        /// </summary>
        /// <param name="_description">Description of the test</param>
        /// <param name="_parameters">Values of test parameters</param>
        public override void InitializeTestParameter(string _description, Hashtable _parameters) {
            string folderPath = (string) _parameters["FolderPath"];
            string revisionCount = (string) _parameters["RevisionCount"];

            if (_description != null && _description.Length > 0 && 
                folderPath != null &&
                revisionCount != null && revisionCount.Length > 0) 
            {
                mDescription = _description;
                FolderPath = folderPath;
                try {
                    // A count that does not parse keeps the previous value (50 from the
                    // constructor), while the description and folder path are still updated.
                    RevisionCount = int.Parse(revisionCount);
                } catch {}
            }
        }

        /// <summary>
        /// Run test
        /// </summary>
        public override void Run() {
            // Run returns silently for an empty or missing folder or a count of zero.
            if (FolderPath.Length == 0 || !Directory.Exists(FolderPath) || RevisionCount == 0) 
                return;

            DratavoConnection conn = GetCDPConnection();

            OnTaskEvent m = new OnTaskEvent(RaiseOnTaskEvent);
            // The base time is five days before the current UTC time.
            DateTime now = DateTime.UtcNow.Add(new TimeSpan(-5, 0, 0, 0));
            OnTaskEvent d = (new DeleteFolderOp(conn, m)).OnTaskEvent;

            try {
                m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnStart, MessageClass.Info, "");

                // clear the CDP folder before running the test.
                TesterFunc.TraverseCDPFolder(FolderPath, true, conn, new FileDeleteOp(), d, EventContext);

                for(int i = 0; i < RevisionCount; i++) {
                    // Pass i gives FileTouchOp the base time minus i seconds, so passes 0, 1 and 2
                    // use base, base−1 s and base−2 s. This traversal is given no connection.
                    TesterFunc.TraverseFSFolder(FolderPath, true, null, new FileTouchOp(now.Add(new TimeSpan(-i * 10000000L))), m, EventContext);
                    TesterFunc.TraverseFSFolder(FolderPath, true, conn, new FileArchiveOp(), m, EventContext);
                }
                // The trim check runs only after all RevisionCount archives are done, and before
                // the final delete clears the server folder.
                TesterFunc.TraverseCDPFolder(FolderPath, true, conn, new FileRevisionTrimCheckOp(), m, EventContext);
                TesterFunc.TraverseCDPFolder(FolderPath, true, conn, new FileDeleteOp(), d, EventContext);

                m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnEnd, MessageClass.Info, "");
            } finally {
                PutCDPConnection(conn);
            }
        }
 
        #endregion
	}
}
