/*
 * Runs one archive round trip for a single file against the CDP server. InitializeTestParameter
 * stores the file path and a fresh temp-file path, and Run uses them. Run clears any revisions the
 * server already holds for the file, archives it, restores it to the temp path, compares the two
 * copies, then deletes it from the server and removes the temp copy. Every step reports through
 * the OnTaskEvent delegate, framed by OnStart and OnEnd events.
 */
namespace dratavo.tester {
    using System;
    using System.IO;
    using System.Collections;

    using Dratavo.CDPClientCore;

	/// <summary>
	/// Summary description for FileArchiveTest.
	/// </summary>
	[Serializable()]
	public sealed class FileArchiveTest : TesterProcessBase {

		#region Delegation of members
        /// <remarks>The following section is reserved for the declaration of class members.</remarks>
        public string FileName;
        public string TempFile;
		#endregion

		#region Constructor

		/// <summary>
		/// Empty strings mark the test as unconfigured, and Run returns at once until
		/// InitializeTestParameter fills both fields.
		/// </summary>
		public FileArchiveTest() {
			mName = "File archive test";
			mDescription = "Validates file backup/restore functions.";
            FileName = "";
            TempFile = "";
		}

		#endregion

		#region New properties
        /// <remarks>The following section is reserved for the declaration of new properties.</remarks>
        #endregion
   
		#region Public Methods
        /// <summary>
        /// Clone objecto
        /// </summary>
		public override object Clone() {
			// The copy starts from constructor defaults, so FileName and TempFile have to be set
			// again through InitializeTestParameter.
			return new FileArchiveTest();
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
            // The temp path is the TEMP folder plus a dash-free 32-digit GUID, so every call
            // yields a new name.
            string tempFile = Environment.GetEnvironmentVariable("TEMP") + Path.DirectorySeparatorChar + Guid.NewGuid().ToString("n");
            
            if (_description != null && _description.Length > 0 &&
                fileName != null &&
                tempFile != null) 
            {
                mDescription = _description;
                FileName = fileName;
                TempFile = tempFile;
            }
        }

        /// <summary>
        /// Run test
        /// </summary>
        public override void Run() {
            // A missing source file or temp folder skips the run quietly, without raising any
            // event.
            if (FileName.Length == 0 || TempFile.Length == 0 || !File.Exists(FileName) || !Directory.Exists(Path.GetDirectoryName(TempFile)))
                return;
            
            DratavoConnection conn = GetCDPConnection();

            OnTaskEvent m = new OnTaskEvent(RaiseOnTaskEvent);
            try {
                m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnStart, MessageClass.Info, "");

                // Revisions left on the server by earlier runs are deleted first, so the archive
                // below starts a fresh history.
                if (TesterFunc.GetFileRevisionHistory(FileName, conn, m, EventContext).Length > 0) 
                    TesterFunc.DeleteFile(FileName, conn, m, EventContext);

                // The order matters: the restore needs the revision just archived, the compare
                // needs the restored copy, and the server copy is deleted only after the compare.
                TesterFunc.ArchiveFile(FileName, conn, m, EventContext);
                TesterFunc.RestoreFile(FileName, TempFile, conn, m, EventContext);
                TesterFunc.CompareFiles(FileName, TempFile, m, EventContext);
                TesterFunc.DeleteFile(FileName, conn, m, EventContext);

                // The temp copy is removed only on this normal path; if a step throws, the finally
                // block still returns the connection.
                if (File.Exists(TempFile)) 
                    File.Delete(TempFile);

                m(EventContext, TaskId.Test, TaskOp.None, Description, EventPhase.OnEnd, MessageClass.Info, "");
            } finally {
                PutCDPConnection(conn);
            }
        }
 
        #endregion
	}
}
