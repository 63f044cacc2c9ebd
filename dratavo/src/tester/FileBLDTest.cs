namespace dratavo.tester {
    using System;
    using System.IO;
    using System.Collections;
    using System.Threading;

    using Dratavo.CDPClientCore;

	/// <summary>
	/// Summary description for FileBLDTest.
	/// </summary>
	[Serializable()]
	public sealed class FileBLDTest : TesterProcessBase {

		#region Delegation of members
        /// <remarks>The following section is reserved for the declaration of class members.</remarks>
        public string FileName;
		#endregion

		#region Constructor

		public FileBLDTest() {
			mName = "File BLD test";
			mDescription = "Tests BLD at file level.";
            FileName = "";
		}

		#endregion

		#region New properties
        /// <remarks>The following section is reserved for the declaration of new properties.</remarks>
        #endregion
   
		#region Public Methods
        public override object Clone() {
			return new FileBLDTest();
		}

        /// <summary>
        /// Return an array of parameter names
        /// </summary>
        public override string[] getParameterNames() {
            string[] paramNames = new string[1];
            paramNames[0] = "FileName";
            return paramNames;
        }

        /// <summary>
        /// Initialize test parameters
        /// </summary>
        /// <param name="_description">Description of the test</param>
        /// <param name="_parameters">Values of test parameters</param>
        public override void InitializeTestParameter(string _description, Hashtable _parameters) {
            string fileName = (string) _parameters["FileName"];

            if (_description != null && _description.Length > 0 && fileName != null) {
                mDescription = _description;
                FileName = fileName;
            }
        }

        /// <summary>
        /// Run test
        /// </summary>
        public override void Run() {
            // Nothing runs, and no events are raised, when the file does not exist.
            if (FileName.Length == 0 || !File.Exists(FileName)) 
                return;
                       
            DratavoConnection conn = GetCDPConnection();

            OnTaskEvent m = new OnTaskEvent(RaiseOnTaskEvent);
            FileInfo info = new FileInfo(FileName);

            try {
                m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnStart, MessageClass.Info, "");

                if (TesterFunc.GetFileRevisionHistory(FileName, conn, m, EventContext).Length > 0) 
                    TesterFunc.DeleteFile(FileName, conn, m, EventContext);

                TesterFunc.ArchiveFile(FileName, conn, m, EventContext);
                // Moves the write time back by one second so that the second archive is seen as a
                // new revision of unchanged content.
                info.LastWriteTimeUtc = info.LastWriteTimeUtc.Add(new TimeSpan(0, 0, 0, -1, 0));
                TesterFunc.ArchiveFile(FileName, conn, m, EventContext);

                // Polls every three seconds until the server reports the two revisions with
                // different backup sizes; sizes still equal after a minute are reported as an
                // error.
                for (int poll = 1; ; poll++) {
                    Thread.Sleep(3 * 1000);

                    FileRevisionInfo[] revisions = TesterFunc.GetFileRevisionHistory(FileName, conn, m, EventContext);

                    // Any count other than two means another archive or delete touched this file
                    // during the test.
                    if (revisions.Length != 2) {
                        m(EventContext, TaskId.File, TaskOp.Get, "BLDTest", EventPhase.OnEnd, MessageClass.Error, "Testing overlaps with other activity for " + FileName);
                        break;
                    }
                    if (revisions[0].SizeOnBackup != revisions[1].SizeOnBackup) {
                        break;
                    }
                    if (poll == 20) {
                        m(EventContext, TaskId.File, TaskOp.Get, "BLDTest", EventPhase.OnEnd, MessageClass.Error, "Both revisions keep the same backup size for " + FileName);
                        break;
                    }
                }

                TesterFunc.DeleteFile(FileName, conn, m, EventContext);

                m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnEnd, MessageClass.Info, "");
            } finally {
                PutCDPConnection(conn);
            }
        }
 
        #endregion
	}
}
