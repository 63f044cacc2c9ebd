namespace dratavo.tester {
    using System;
    using System.Collections;

    using Dratavo.CDPClientCore;

	/// <summary>
	/// Summary description for FolderBrowseTest.
	/// </summary>
	[Serializable()]
	public sealed class FolderBrowseTest : TesterProcessBase {

		#region Delegation of members
        /// <remarks>The following section is reserved for the declaration of class members.</remarks>
        public string FolderPath;
        #endregion

		#region Constructor

		public FolderBrowseTest() {
			mName = "Folder browse test";
			mDescription = "Tests folder browse and file revision queries.";
            FolderPath = "";
		}

		#endregion

		#region New properties
        /// <remarks>The following section is reserved for the declaration of new properties.</remarks>
        #endregion

		#region Public Methods
        public override object Clone() {
            return new FolderBrowseTest();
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

            if (_description != null && _description.Length > 0 && folderPath != null) {
                mDescription = _description;
                FolderPath = folderPath;
            }
        }

        /// <summary>
        /// Run test
        /// </summary>
        public override void Run() {
            // Only emptiness is checked; the path is browsed on the server, so the local folder
            // need not exist.
            if (FolderPath.Length == 0)
                return;
                
            DratavoConnection conn = GetCDPConnection();

            OnTaskEvent m = new OnTaskEvent(RaiseOnTaskEvent);
            // Revision-history results pass through QueryStatusOnFolderOp before reaching the main
            // event sink.
            OnTaskEvent d = (new QueryStatusOnFolderOp(conn, m)).OnTaskEvent;

            try {
                m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnStart, MessageClass.Info, "");

                TesterFunc.TraverseCDPFolder(FolderPath, true, conn, new FileGetRevisionHistoryOp(), d, EventContext);
                
                m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnEnd, MessageClass.Info, "");
            } finally {
                PutCDPConnection(conn);
            }
        }
 
        #endregion
	}
}
