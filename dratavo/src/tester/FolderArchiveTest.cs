namespace dratavo.tester {
    using System;
    using System.IO;
    using System.Collections;

    using Dratavo.CDPClientCore;

	/// <summary>
	/// Summary description for FolderArchiveTest.
	/// </summary>
	[Serializable()]
	public sealed class FolderArchiveTest : TesterProcessBase {

		#region Delegation of members
        /// <remarks>The following section is reserved for the declaration of class members.</remarks>
        public string FolderPath;
        /// <summary>
        /// A GUID path under %TEMP%, handed to the verification step.
        /// </summary>
        public string TempFile;
        #endregion

		#region Constructor

		public FolderArchiveTest() {
			mName = "Folder archive test";
			mDescription = "Validates folder archive functions.";
            FolderPath = "";
            TempFile = "";
        }

		#endregion

		#region New properties
        /// <remarks>The following section is reserved for the declaration of new properties.</remarks>
        #endregion
        #region Public Methods
        public override object Clone() {
            return new FolderArchiveTest();
		}

        /// <summary>
        /// Return an array of parameter names
        /// </summary>
        public override string[] getParameterNames() {
            string[] paramNames = new string[1];
            paramNames[0] = "FolderPath";
            return paramNames;
        }

        /// <summary>
        /// Initialize test parameters
        /// </summary>
        /// <param name="_description">Description of the test</param>
        /// <param name="_parameters">Values of test parameters</param>
        public override void InitializeTestParameter(string _description, Hashtable _parameters) {
            string folderPath = (string) _parameters["FolderPath"];
            string tempFile = Environment.GetEnvironmentVariable("TEMP") + Path.DirectorySeparatorChar + Guid.NewGuid().ToString("n");

            if (_description != null && _description.Length > 0 &&
                folderPath != null &&
                tempFile != null) 
            {
                mDescription = _description;
                FolderPath = folderPath;
                TempFile = tempFile;
            }
        }

        /// <summary>
        /// Run test
        /// </summary>
        public override void Run() {
            if (FolderPath.Length == 0 || !Directory.Exists(FolderPath) || TempFile.Length == 0 || !Directory.Exists(Path.GetDirectoryName(TempFile)))
                return;

            DratavoConnection conn = GetCDPConnection();

            OnTaskEvent m = new OnTaskEvent(RaiseOnTaskEvent);
            // Delete results are routed through DeleteFolderOp, which is given the connection and
            // the main event sink.
            OnTaskEvent d = (new DeleteFolderOp(conn, m)).OnTaskEvent;

            try {
                m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnStart, MessageClass.Info, "");

                // clear the CDP folder before running the test.
                TesterFunc.TraverseCDPFolder(FolderPath, true, conn, new FileDeleteOp(), d, EventContext);
                // Every local file is archived before any is verified, so verification sees the
                // complete set.
                TesterFunc.TraverseFSFolder(FolderPath, true, conn, new FileArchiveOp(), m, EventContext);
                TesterFunc.TraverseFSFolder(FolderPath, true, conn, new FileArchiveVerificationOp(TempFile), m, EventContext);
                // The server folder is cleared again so that repeated iterations start from empty.
                TesterFunc.TraverseCDPFolder(FolderPath, true, conn, new FileDeleteOp(), d, EventContext);

                m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnEnd, MessageClass.Info, "");
            } finally {
                PutCDPConnection(conn);
            }
        }
 
        #endregion
	}
}
