/*
 * Holds the tests chosen in the tester UI, runs each on its own thread for a chosen number of
 * iterations, and turns their task events into logged status updates. AddTest registers a test and
 * its thread, and StartAllTests starts every thread. RestartStoppedThreads starts a fresh thread
 * for each finished test that has iterations left. Test threads push StatusUpdate items into a
 * shared queue through TesterProcessCollection_TaskEvent. ProcessStatusUpdates drains the queue,
 * fills in iteration counts, counts errors and writes each update to its test's log. A test's list
 * index doubles as its TestNo, which links updates back to it.
 */
namespace dratavo.tester {
    using System;
    using System.IO;
    using System.Collections;
    using System.Threading;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;

    using dratavo.app.connection.manager;

    /// <summary>
    /// Summary description for TesterProcessCollection.
    /// </summary>
    public class TesterProcessCollection : IDisposable {
        #region Delegation of members

        /// <remarks>The following section is reserved for the declaration of class members.</remarks>
        private IWin32Window mOwner = null;
        /// <summary>
        /// Holds TesterInfo entries. The index of an entry equals its TestNo, which
        /// ProcessStatusUpdates uses to find it.
        /// </summary>
        private ArrayList mTests = null;
        /// <summary>
        /// Test threads fill this queue and ProcessStatusUpdates drains it, both through
        /// Queue.Synchronized under the lock on this.
        /// </summary>
        private Queue mStatusUpdates = null;
        private string mDataFolder = string.Empty;
        #endregion

        #region Constructor

        public TesterProcessCollection(IWin32Window owner) {
            mOwner = owner;
            mTests = new ArrayList();
            mStatusUpdates = new Queue();
        }

        public ArrayList TestList { 
            get { return mTests; }
        }

        /// <summary>
        /// Each call returns a new wrapper over the same list. The wrappers lock the list's
        /// SyncRoot, so all callers serialize on one object.
        /// </summary>
        public ArrayList TestListSynchronized {
            get { return ArrayList.Synchronized(mTests); }            
        }

        public Queue StatusUpdates { 
            get { return mStatusUpdates; }
        }

        public Queue StatusUpdatesSynchronized {
            get { return Queue.Synchronized(mStatusUpdates); }
        }

        public string DataFolder {
            get { return mDataFolder; }
            set { mDataFolder = value.Trim(); }
        }

        public string LogFolder {
            // For example, a data folder of C:\Data gives C:\Data\Logs on Windows.
            get { return mDataFolder + Path.DirectorySeparatorChar + "Logs"; }
        }


        #endregion

        #region Public Methods
        /// <summary>
        /// Add a non-running test
        /// </summary>
        /// <param name="test">Non-running test</param>
        /// <returns>TesterInfo of the running test</returns>
        public TesterInfo AddTest(TesterProcessBase test) {
            int iterations = GetIterationCount(test.Name);
            // Cancelling the iteration dialog or entering 0 leaves the test out and returns null.
            if (iterations == 0) return null;

            ArrayList tests = this.TestListSynchronized;
            TesterInfo info = new TesterInfo();

            // The test number is the index this entry is about to take. ProcessStatusUpdates
            // indexes the list with it, so the link holds only while entries keep their positions.
            test.TestNo = tests.Count;
            info.TesterProcess = test;
            info.Iterations = iterations;
            // The thread is created here but started by StartAllTests. A finished Thread cannot be
            // started again, so RestartStoppedThreads builds a new one.
            info.TestThread = new Thread(new ThreadStart(test.Main));
            ((TesterProcessBase) info.TesterProcess).TaskEvent += new OnTaskEvent(this.TesterProcessCollection_TaskEvent);
            tests.Add(info);
                        
            return info;
        }

        private int GetIterationCount(string testName) {
            int res = 0;

            IterationDialog dlg = new IterationDialog(testName);
            if (dlg.ShowDialog() == DialogResult.OK) {
                res = dlg.Iterations;
            }

            return res;
        }

        /// <summary>
        /// Start all tasts
        /// </summary>
        /// <returns>True if successful</returns>
        public bool StartAllTests() {
            // Nothing starts if the data folder is unset or missing. The log folder is created
            // when needed.
            if (!CheckDataFolder())
                return false;
            
            foreach(TesterInfo info in mTests) {
                info.StartDateTime = DateTime.Now;
                info.CurrentIteration = 1;
                TesterProcessBase proc = (TesterProcessBase) info.TesterProcess;
                // Each test receives the connection settings current at start time, before its
                // thread starts.
                proc.SetConnectionInfo(
                    DratavoConnectionManager.Server, 
                    DratavoConnectionManager.ServerPort,
                    DratavoConnectionManager.UserName,
                    DratavoConnectionManager.Password,
                    DratavoConnectionManager.ServerId);
                info.TestThread.Start();
            }

            return true;
        }

        /// <summary>
        /// Abort all tasks
        /// </summary>
        public void AbortAllTests() {
            foreach(TesterInfo info in TestListSynchronized) {
                info.CloseLogFile();
                if (info.TestThread.IsAlive)
                    info.TestThread.Abort();
            }
        }

        /// <summary>
        /// Abort a task
        /// </summary>
        /// <param name="_testNo">Test number</param>
        public void AbortTest(int _testNo) {
            foreach(TesterInfo info in TestListSynchronized) {
                if (info.TesterProcess.TestNo == _testNo) {
                    info.CloseLogFile();
                    info.TestThread.Abort();
                    break;
                }
            }
        }

        /// <summary>
        /// Restart tasks according to the number of iteration
        /// Tasks will be automatically restated if the current iteration is less than the iteration number.
        /// Other wise the task will remain in a stopped state.
        /// </summary>
        public void RestartStoppedThreads() {
            foreach(TesterInfo info in TestListSynchronized) {
                // A thread is restarted only when its state is exactly Stopped and iterations
                // remain. The counter is raised before the new thread starts, so updates from that
                // thread report the new iteration.
                if (info.TestThread.ThreadState == ThreadState.Stopped && info.CurrentIteration < info.Iterations) {
                    info.CurrentIteration++;
                    info.TestThread = new Thread(new ThreadStart(info.TesterProcess.Main));
                    info.TestThread.Start();
                }
            }
        }

        public void Clear() {
            // Threads are aborted and waited for first so that none of them enqueues into the list
            // or queue after it has been cleared.
            AbortAllTests();
            foreach(TesterInfo info in TestListSynchronized) {
                if (info.TestThread.IsAlive)
                    info.TestThread.Join();
            }

            if (TestListSynchronized != null)
                TestListSynchronized.Clear();
            if (StatusUpdatesSynchronized != null)
                StatusUpdatesSynchronized.Clear();
        }

        /// <summary>
        /// For specific OnTaskEvent
        /// </summary>
        /// <param name="_taskId">Task id</param>
        /// <param name="_taskOp">Task operation</param>
        /// <param name="_subTask">Sub task</param>
        /// <param name="_eventPhase">Event phase</param>
        /// <param name="_messageClass">Message class</param>
        /// <param name="_message">Message</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void TesterProcessCollection_TaskEvent(
            object _context, 
            TaskId _taskId, 
            TaskOp _taskOp, 
            string _subTask, 
            EventPhase _eventPhase, 
            MessageClass _messageClass, 
            string _message
        ) {
            // The context must be the TesterProcessBase that raised the event, because its TestNo
            // routes the update. The Synchronized attribute locks on this, the same lock
            // ProcessStatusUpdates takes while draining, so enqueuing and draining never overlap.
            TesterProcessBase proc = (TesterProcessBase) _context;
            
            StatusUpdate info = new StatusUpdate();
            info.Time = DateTime.Now;
            info.TestNo = proc.TestNo;
            info.TaskId = _taskId;
            info.TaskOp = _taskOp;
            info.SubTask = _subTask;
            info.EventPhase = _eventPhase;
            info.MessageClass = _messageClass;
            info.Message = _message;
            StatusUpdatesSynchronized.Enqueue(info);
        }

        /// <summary>
        /// Process Status Updates, only process status update messages that the main form is catching. Basically,
        /// status update for OnProgress task event.
        /// </summary>
        public Queue ProcessStatusUpdates() {
            Queue updates = new Queue();

            // In the first phase the queue is drained under the lock, and each test's iteration
            // counters are copied onto its updates. Logging happens after the lock is released, so
            // file writes do not block test threads from enqueuing.
            lock(this) {
                Queue queuedUpdates = StatusUpdatesSynchronized;
                while(queuedUpdates.Count > 0) {
                    StatusUpdate info = (StatusUpdate) queuedUpdates.Dequeue();
                 
                    info.Iterations = ((TesterInfo) TestListSynchronized[info.TestNo]).Iterations;
                    info.CurrentIteration = ((TesterInfo) TestListSynchronized[info.TestNo]).CurrentIteration;                  
                    updates.Enqueue(info);
                }
            }

            Queue res = new Queue();

            while(updates.Count > 0) {
                StatusUpdate info = (StatusUpdate) updates.Dequeue();
                TesterInfo ti = (TesterInfo) TestListSynchronized[info.TestNo];

                // Updates of class Error and Exception raise the per-test counters. Every update
                // is logged and returned in arrival order.
                if (info.MessageClass == MessageClass.Error) ti.ErrorCount++;
                if (info.MessageClass == MessageClass.Exception) ti.ExceptionCount++;

                ti.LogEvent(LogFolder, info);
                res.Enqueue(info);
            }
            
            return res;
        }

        #endregion

        #region Private Methods        
        private bool CheckDataFolder() {
            // Failures are shown in a message box owned by mOwner and captioned with the
            // application's company name.
            if (mDataFolder == string.Empty) {
                MessageBox.Show(mOwner, "Data folder is not set.", Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            } else if (!Directory.Exists(mDataFolder)) {
                MessageBox.Show(mOwner, "Data folder does not exist: " + mDataFolder, Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            if (!Directory.Exists(LogFolder)) 
                Directory.CreateDirectory(LogFolder);

            return true;
        }
        #endregion
 
        #region IDisposable Members

        public void Dispose() {
            this.Clear();
            // After disposal, the list and queue properties return null.
            mTests = null;
            mStatusUpdates = null;            
        }

        #endregion
    }
}
