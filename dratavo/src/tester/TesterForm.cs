/*
 * A Windows Forms window for the tester: the user builds test cases from test templates, queues
 * them, runs them and follows their progress. Templates come from TesterFunc.GetTestList. Test
 * cases live in TestCases.xml in the folder shown by mDataPathLabel. Each queue, edit or delete
 * reads that file again and writes it back whole. Queued tests go into mTests with one status row
 * each, and a one-second timer drains their status updates, repaints rows by test number, detects
 * when every test is done and restarts stopped threads. mStartButton.Enabled drives the other
 * buttons, and mStopButton.Enabled serves as the "tests are running" flag.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Web;


namespace dratavo.tester {

	/// <summary>
	/// CTS Tester main program.
	/// </summary>
	public class TesterForm : System.Windows.Forms.Form {

		private System.Windows.Forms.ListView mTestListView;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ListView mStatusListView;
		private System.Windows.Forms.Button mStartButton;
		private System.Windows.Forms.Button mStopButton;
		private System.Windows.Forms.Button mClearButton;
		private System.Windows.Forms.Timer mUpdateTimer;
		private System.Windows.Forms.Button mCloseButton;
		private System.Windows.Forms.Button mDataFolderButton;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label mDataPathLabel;
		private System.Windows.Forms.Button mCreateTestCaseButton;
		private System.Windows.Forms.Button mTCDeleteButton;
		private System.Windows.Forms.Button mTCEditButton;
		private System.Windows.Forms.Button mTCQueueButton;
		private System.Windows.Forms.ListView mTestCaseListView;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Collection of tests.
		/// </summary>
		private TesterProcessCollection mTests = null;

		/// <summary>
		/// Counts empty timer ticks in a row, up to the limit. The counter is not reset when the
		/// all-done check finds unfinished tests, so after the limit every further empty tick
		/// repeats that check.
		/// </summary>
		private int mCheckAllDoneMax = 3;
		private int mCheckAllDone = 0;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TesterForm() {
			// InitControls depends on the controls that InitializeComponent creates, so it must
			// run second.
			InitializeComponent();
			InitControls();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// components owns mUpdateTimer, so disposing it also releases the timer.
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.mTestListView = new System.Windows.Forms.ListView();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.mCreateTestCaseButton = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.mStatusListView = new System.Windows.Forms.ListView();
			this.mStartButton = new System.Windows.Forms.Button();
			this.mStopButton = new System.Windows.Forms.Button();
			this.mClearButton = new System.Windows.Forms.Button();
			this.mUpdateTimer = new System.Windows.Forms.Timer(this.components);
			this.mCloseButton = new System.Windows.Forms.Button();
			this.mDataFolderButton = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.mTCDeleteButton = new System.Windows.Forms.Button();
			this.mTCEditButton = new System.Windows.Forms.Button();
			this.mTCQueueButton = new System.Windows.Forms.Button();
			this.mTestCaseListView = new System.Windows.Forms.ListView();
			this.mDataPathLabel = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// mTestListView
			// 
			this.mTestListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.mTestListView.Location = new System.Drawing.Point(16, 24);
			this.mTestListView.Name = "mTestListView";
			this.mTestListView.Size = new System.Drawing.Size(352, 168);
			this.mTestListView.TabIndex = 0;
			this.mTestListView.DoubleClick += new System.EventHandler(this.mTestListView_DoubleClick);
			this.mTestListView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mTestListView_KeyPress);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.mCreateTestCaseButton);
			this.groupBox1.Controls.Add(this.mTestListView);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(384, 232);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Test Templates";
			// 
			// mCreateTestCaseButton
			// 
			this.mCreateTestCaseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCreateTestCaseButton.Location = new System.Drawing.Point(16, 200);
			this.mCreateTestCaseButton.Name = "mCreateTestCaseButton";
			this.mCreateTestCaseButton.Size = new System.Drawing.Size(104, 23);
			this.mCreateTestCaseButton.TabIndex = 8;
			this.mCreateTestCaseButton.Text = "Create &Test Case";
			this.mCreateTestCaseButton.Click += new System.EventHandler(this.mCreateTestCaseButton_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBox2.Controls.Add(this.mStatusListView);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(8, 288);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(776, 264);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Status";
			// 
			// mStatusListView
			// 
			this.mStatusListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.mStatusListView.Location = new System.Drawing.Point(16, 24);
			this.mStatusListView.Name = "mStatusListView";
			this.mStatusListView.Size = new System.Drawing.Size(744, 224);
			this.mStatusListView.TabIndex = 0;
			this.mStatusListView.DoubleClick += new System.EventHandler(this.mStatusListView_DoubleClick);
			this.mStatusListView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mStatusListView_KeyPress);
			// 
			// mStartButton
			// 
			this.mStartButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mStartButton.Location = new System.Drawing.Point(8, 256);
			this.mStartButton.Name = "mStartButton";
			this.mStartButton.TabIndex = 4;
			this.mStartButton.Text = "St&art";
			this.mStartButton.Click += new System.EventHandler(this.mStartButton_Click);
			// 
			// mStopButton
			// 
			this.mStopButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mStopButton.Location = new System.Drawing.Point(96, 256);
			this.mStopButton.Name = "mStopButton";
			this.mStopButton.TabIndex = 5;
			this.mStopButton.Text = "St&op";
			this.mStopButton.Click += new System.EventHandler(this.mStopButton_Click);
			// 
			// mClearButton
			// 
			this.mClearButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mClearButton.Location = new System.Drawing.Point(184, 256);
			this.mClearButton.Name = "mClearButton";
			this.mClearButton.TabIndex = 6;
			this.mClearButton.Text = "&Clear";
			this.mClearButton.Click += new System.EventHandler(this.mClearButton_Click);
			// 
			// mUpdateTimer
			// 
			this.mUpdateTimer.Interval = 1000;
			this.mUpdateTimer.Tick += new System.EventHandler(this.mUpdateTimer_Tick);
			// 
			// mCloseButton
			// 
			this.mCloseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCloseButton.Location = new System.Drawing.Point(272, 256);
			this.mCloseButton.Name = "mCloseButton";
			this.mCloseButton.TabIndex = 7;
			this.mCloseButton.Text = "C&lose";
			this.mCloseButton.Click += new System.EventHandler(this.mCloseButton_Click);
			// 
			// mDataFolderButton
			// 
			this.mDataFolderButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mDataFolderButton.Location = new System.Drawing.Point(360, 256);
			this.mDataFolderButton.Name = "mDataFolderButton";
			this.mDataFolderButton.Size = new System.Drawing.Size(104, 23);
			this.mDataFolderButton.TabIndex = 8;
			this.mDataFolderButton.Text = "Set Data &Folder";
			this.mDataFolderButton.Click += new System.EventHandler(this.mDataFolderButton_Click);
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox3.Controls.Add(this.mTCDeleteButton);
			this.groupBox3.Controls.Add(this.mTCEditButton);
			this.groupBox3.Controls.Add(this.mTCQueueButton);
			this.groupBox3.Controls.Add(this.mTestCaseListView);
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox3.Location = new System.Drawing.Point(400, 8);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(384, 232);
			this.groupBox3.TabIndex = 2;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Test Cases";
			// 
			// mTCDeleteButton
			// 
			this.mTCDeleteButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mTCDeleteButton.Location = new System.Drawing.Point(192, 200);
			this.mTCDeleteButton.Name = "mTCDeleteButton";
			this.mTCDeleteButton.TabIndex = 9;
			this.mTCDeleteButton.Text = "&Delete";
			this.mTCDeleteButton.Click += new System.EventHandler(this.mTCDeleteButton_Click);
			// 
			// mTCEditButton
			// 
			this.mTCEditButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mTCEditButton.Location = new System.Drawing.Point(104, 200);
			this.mTCEditButton.Name = "mTCEditButton";
			this.mTCEditButton.TabIndex = 8;
			this.mTCEditButton.Text = "&Edit";
			this.mTCEditButton.Click += new System.EventHandler(this.mTCEditButton_Click);
			// 
			// mTCQueueButton
			// 
			this.mTCQueueButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mTCQueueButton.Location = new System.Drawing.Point(16, 200);
			this.mTCQueueButton.Name = "mTCQueueButton";
			this.mTCQueueButton.TabIndex = 7;
			this.mTCQueueButton.Text = "&Queue";
			this.mTCQueueButton.Click += new System.EventHandler(this.mTCQueueButton_Click);
			// 
			// mTestCaseListView
			// 
			this.mTestCaseListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.mTestCaseListView.Location = new System.Drawing.Point(16, 24);
			this.mTestCaseListView.Name = "mTestCaseListView";
			this.mTestCaseListView.Size = new System.Drawing.Size(352, 168);
			this.mTestCaseListView.TabIndex = 0;
			this.mTestCaseListView.DoubleClick += new System.EventHandler(this.mTestCaseListView_DoubleClick);
			this.mTestCaseListView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mTestCaseListView_KeyPress);
			// 
			// mDataPathLabel
			// 
			this.mDataPathLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mDataPathLabel.Location = new System.Drawing.Point(480, 256);
			this.mDataPathLabel.Name = "mDataPathLabel";
			this.mDataPathLabel.Size = new System.Drawing.Size(296, 23);
			this.mDataPathLabel.TabIndex = 9;
			this.mDataPathLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// TesterForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.ControlBox = false;
			this.Controls.Add(this.mDataPathLabel);
			this.Controls.Add(this.mDataFolderButton);
			this.Controls.Add(this.mCloseButton);
			this.Controls.Add(this.mClearButton);
			this.Controls.Add(this.mStopButton);
			this.Controls.Add(this.mStartButton);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox3);
			this.Name = "TesterForm";
			this.Text = "Fernhill Tester";
			this.DoubleClick += new System.EventHandler(this.mTestListView_DoubleClick);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mTestListView_KeyPress);
			this.Closing += new CancelEventHandler(this.TesterForm_Closing);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Initialize controls.
		/// </summary>
		private void InitControls() {
			// The handler is hooked first so that every later change to mStartButton.Enabled
			// re-syncs the other buttons. Setting Enabled to its current value raises no event, so
			// the Stop button is disabled explicitly below.
			this.mStartButton.EnabledChanged += new EventHandler(mStartButton_EnabledChanged);
			QueueTestListView();
			InitStatusListView();
			InitTestCaseListView();
			mTests = new TesterProcessCollection( this );
			mStartButton.Enabled = true;
			mStopButton.Enabled = false;
			// If this is empty, LoadTestCases below shows the "set data folder" message while the
			// form is still being built.
			mDataPathLabel.Text = TesterFunc.GetDataFolder();
			mTests.DataFolder = mDataPathLabel.Text;
			LoadTestCases();
		}

		/// <summary>
		/// Check if data folder is set.
		/// </summary>
		private bool CheckDataFolderSet() {
			bool returnValue = true;
			// The label text is the only place the data folder path is held; GetXmlFilePath and
			// mTests both take it from here.
			if( mDataPathLabel.Text == string.Empty ) {
				MessageBox.Show( this , "Please set data folder." , Application.CompanyName ,
					MessageBoxButtons.OK, MessageBoxIcon.Information );
				returnValue = false;
			}
			return returnValue;
		}

		/// <summary>
		/// Queue test cases for selection.
		/// </summary>
		private void QueueTestListView() {
			this.mTestListView.View = View.Details;
			this.mTestListView.FullRowSelect = true;
			this.mTestListView.Columns.Add
				("Name", 150, System.Windows.Forms.HorizontalAlignment.Left);
			this.mTestListView.Columns.Add
				("Description", 195, System.Windows.Forms.HorizontalAlignment.Left);
			mTestListView.BeginUpdate();
			// The Name column shown here is later matched by exact text in SelectTest to find the
			// template again.
			foreach( TesterProcessBase p in TesterFunc.GetTestList() ) {
				string[] items = new string[2];
				items[0] = p.Name;
				items[1] = p.Description;
				this.mTestListView.Items.Add(new ListViewItem(items, 0));
			}
			mTestListView.EndUpdate();
		}

		/// <summary>
		/// Initialize status list view.
		/// </summary>
		private void InitStatusListView() {
			this.mStatusListView.View = View.Details;
			this.mStatusListView.FullRowSelect = true;
			// These twelve columns match the twelve-element item arrays built in QueueTest and
			// mUpdateTimer_Tick, index for index.
			this.mStatusListView.Columns.Add
				("No.", 50, System.Windows.Forms.HorizontalAlignment.Left);
			this.mStatusListView.Columns.Add
				("Name", 100, System.Windows.Forms.HorizontalAlignment.Left);
			this.mStatusListView.Columns.Add
				("Description", 100, System.Windows.Forms.HorizontalAlignment.Left);
			this.mStatusListView.Columns.Add
				("Iterations", 50, System.Windows.Forms.HorizontalAlignment.Right);
			this.mStatusListView.Columns.Add
				("Current Iteration", 50, System.Windows.Forms.HorizontalAlignment.Right);
			this.mStatusListView.Columns.Add
				("Errors", 50, System.Windows.Forms.HorizontalAlignment.Right);
			this.mStatusListView.Columns.Add
				("Exceptions", 50, System.Windows.Forms.HorizontalAlignment.Right);
			this.mStatusListView.Columns.Add
				("TaskId", 75, System.Windows.Forms.HorizontalAlignment.Left);
			this.mStatusListView.Columns.Add
				("TaskOp", 75, System.Windows.Forms.HorizontalAlignment.Left);
			this.mStatusListView.Columns.Add
				("SubTask", 100, System.Windows.Forms.HorizontalAlignment.Left);
			this.mStatusListView.Columns.Add
				("EventPhase", 75, System.Windows.Forms.HorizontalAlignment.Left);
			this.mStatusListView.Columns.Add
				("Status", 165, System.Windows.Forms.HorizontalAlignment.Left);
		}

		/// <summary>
		/// Initialize test case list view.
		/// </summary>
		private void InitTestCaseListView() {
			this.mTestCaseListView.View = View.Details;
			this.mTestCaseListView.FullRowSelect = true;
			this.mTestCaseListView.Columns.Add
				("Name", 150, System.Windows.Forms.HorizontalAlignment.Left);
			this.mTestCaseListView.Columns.Add
				("Description", 195, System.Windows.Forms.HorizontalAlignment.Left);
		}

		/// <summary>
		/// Start button state has changed.
		/// </summary>
		private void mStartButton_EnabledChanged(object sender, EventArgs e) {
			// Stop is always the opposite of Start, and every other button follows Start, so
			// during a run only Stop is usable.
			mStopButton.Enabled = !mStartButton.Enabled;
			mClearButton.Enabled = mStartButton.Enabled;
			mCloseButton.Enabled = mStartButton.Enabled;
			mDataFolderButton.Enabled = mStartButton.Enabled;
			mCreateTestCaseButton.Enabled = mStartButton.Enabled;
			mTCQueueButton.Enabled = mStartButton.Enabled;
			mTCEditButton.Enabled = mStartButton.Enabled;
			mTCDeleteButton.Enabled = mStartButton.Enabled;
		}

		/// <summary>
		/// Builds and stores a new test case from the selected template. It does nothing while
		/// tests run or when no folder or template is chosen.
		/// </summary>
		private void SelectTest() {
			if( ! CheckDataFolderSet() ) {
				return;
			}
			if( ! CheckTestListViewItemSelected() ) {
				return;
			}
			if( mStopButton.Enabled ) {	// if tests are running
				return;
			}
			if( mTestListView.SelectedItems.Count > 0 ) {
				TesterProcessBase process = null;
				foreach( TesterProcessBase p in TesterFunc.GetTestList() ) {
					if( p.Name == mTestListView.SelectedItems[0].SubItems[0].Text ) {
						// If more than one template has the same name, the first one wins. Only
						// its type, description and parameter names are used.
						process = (TesterProcessBase)p.Clone();
						break;
					}
				}
				if( process != null ) {
					string[] paramNames = process.getParameterNames();
					Parameter[] param = new Parameter[paramNames.Length];
					for( int i = 0; i < paramNames.Length; i++ ) {
						// Each parameter starts with an empty value, and the case records the
						// process's full type name as its class name.
						param[i] = new Parameter( paramNames[i] , string.Empty );
					}
					TestCase tc = new TestCase(
						process.GetType().ToString() , process.Description , param );
					TestCaseForm f = new TestCaseForm( tc );
					if( f.ShowDialog() == DialogResult.OK ) {
						// The stored list is read again, grown by one and written back whole. For
						// example, 3 stored cases become a 4-element array with the new case last.
						TestCase[] tclist = TestCase.Deserialize( GetXmlFilePath() );
						TestCase[] testCases = new TestCase[tclist.Length + 1];
						tclist.CopyTo( testCases , 0 );
						testCases[tclist.Length] = tc;
						TestCase.Serialize( GetXmlFilePath() , testCases );
						LoadTestCases();
					}
				}
			}
		}

		/// <summary>
		/// This handler is also wired to the form's own DoubleClick in InitializeComponent.
		/// </summary>
		private void mTestListView_DoubleClick(object sender, System.EventArgs e) {
			SelectTest();
		}

		private void mTestListView_KeyPress(object sender,
			System.Windows.Forms.KeyPressEventArgs e) {
			// Marking the key handled stops Return from getting default processing after the case
			// is created.
			if( e.KeyChar == (char)Keys.Return ) {
				e.Handled = true;
				SelectTest();
			}
		}

		private void mCreateTestCaseButton_Click(object sender, System.EventArgs e) {
			SelectTest();
		}

		/// <summary>
		/// Execute test list.
		/// </summary>
		private void mStartButton_Click(object sender, System.EventArgs e) {
			// Each status row stands for one queued test, so no rows means nothing to run.
			if( mStatusListView.Items.Count == 0 ) {
				MessageBox.Show( this , "Please queue one or more test cases." ,
					Application.CompanyName , MessageBoxButtons.OK , MessageBoxIcon.Information );
				return;
			}
			// The UI switches only when StartAllTests reports success. Disabling Start fires
			// EnabledChanged, which enables Stop and disables the rest, and the timer then begins
			// polling.
			if( mTests.StartAllTests() ) {
				mStartButton.Enabled = false;
				mUpdateTimer.Enabled = true;
			}
		}

		/// <summary>
		/// Terminate thread.
		/// </summary>
		private void mStopButton_Click(object sender, System.EventArgs e) {
			StopAllTests();
		}

		private void StopAllTests() {
			// Start stays disabled, so EnabledChanged does not fire. Clear and Close are
			// re-enabled here by hand, while the folder and test case buttons stay off until Clear
			// re-enables Start.
			mStopButton.Enabled = false;
			mUpdateTimer.Enabled = false;
			mTests.AbortAllTests();
			mClearButton.Enabled = true;
			mCloseButton.Enabled = true;
		}

		private void mClearButton_Click(object sender, System.EventArgs e) {
			// Clearing the rows and the collection together keeps row indexes in line with test
			// numbers. Re-enabling Start also re-enables the other buttons.
			mStatusListView.Items.Clear();
			mTests.Clear();
			mStartButton.Enabled = true;
		}

		private void mCloseButton_Click(object sender, System.EventArgs e) {
			Close();
		}

		private void mDataFolderButton_Click(object sender, System.EventArgs e) {
			FolderBrowserDialog f = new FolderBrowserDialog();
			f.Description = "Fernhill Tester Data Folder";
			f.ShowNewFolderButton = true;
			// Opens the browser at the current folder when one is set.
			if( mDataPathLabel.Text != string.Empty ) {
				f.SelectedPath = mDataPathLabel.Text;
			}
			if( f.ShowDialog() == DialogResult.OK ) {
				mDataPathLabel.Text = f.SelectedPath;
				// Switching folders drops the whole queue and its status rows, and then loads the
				// case list from the new folder's TestCases.xml.
				TesterFunc.SetDataFolder( mDataPathLabel.Text );
				mTests.DataFolder = mDataPathLabel.Text;
				mStatusListView.Items.Clear();
				mTests.Clear();
				LoadTestCases();
			}
		}

		private bool CheckTestListViewItemSelected() {
			bool returnValue = true;
			if( mTestListView.SelectedIndices.Count == 0 ) {
				MessageBox.Show( this , "Please select a test template." ,
					Application.CompanyName , MessageBoxButtons.OK , MessageBoxIcon.Information );
				returnValue = false;
			}
			return returnValue;
		}

		/// <summary>
		/// Fills the case list with class name and description. GetTestCase, Edit and Delete use
		/// that same pair to find the stored case, and the first match wins. If the file is
		/// missing, the list is left empty.
		/// </summary>
		private void LoadTestCases() {
			if( ! CheckDataFolderSet() ) {
				return;
			}
			mTestCaseListView.Items.Clear();
			if( File.Exists( GetXmlFilePath() ) ) {
				TestCase[] testCaseList = TestCase.Deserialize( GetXmlFilePath() );
				foreach( TestCase tc in testCaseList ) {
					string[] items = new string[2];
					items[0] = tc.ClassName;
					items[1] = tc.Description;
					this.mTestCaseListView.Items.Add(new ListViewItem(items, 0));
				}
			}
		}

		private string GetXmlFilePath() {
			// The path is built by joining strings, so a folder "C:\data" gives
			// "C:\data\TestCases.xml".
			return mDataPathLabel.Text + Path.DirectorySeparatorChar + "TestCases.xml";
		}

		private void SelectTestCase() {
			if( ! CheckDataFolderSet() ) {
				return;
			}
			// Start stays disabled after a run ends until Clear is pressed, so more tests can be
			// queued only after clearing.
			if( ! mStartButton.Enabled ) {
				return;
			}
			if( mStopButton.Enabled ) {	// if tests are running
				return;
			}
			if( mTestCaseListView.SelectedItems.Count > 0 ) {
				TestCase testCase = GetTestCase(
					mTestCaseListView.SelectedItems[0].SubItems[0].Text ,
					mTestCaseListView.SelectedItems[0].SubItems[1].Text );
				if( testCase != null ) {
					// The stored case is turned into a runnable process, which QueueTest then adds
					// to mTests.
					TesterProcessBase process = testCase.ToTestProcess();
					QueueTest( process );
				}
			}
		}

		private TestCase GetTestCase(string className, string description) {
			TestCase returnValue = null;
			TestCase[] testCaseList = TestCase.Deserialize( GetXmlFilePath() );
			foreach( TestCase tc in testCaseList ) {
				if( tc.ClassName == className && tc.Description == description ) {
					returnValue = tc;
					break;
				}
			}
			return returnValue;
		}

		/// <summary>
		/// If AddTest returns null, no row is added. mUpdateTimer_Tick uses a test's TestNo as its
		/// row index, so rows must be appended in the same order that mTests numbers the tests.
		/// </summary>
		private void QueueTest(TesterProcessBase test) {
			TesterInfo ti = mTests.AddTest( test );
			if( ti != null ) {
				string[] items = new string[12];
				items[0] = ti.TesterProcess.TestNo.ToString();
				items[1] = ti.TesterProcess.Name;
				items[2] = ti.TesterProcess.Description;
				items[3] = ti.IterationsDisplay;
				items[4] = ti.CurrentIterationDisplay;
				items[5] = ti.ErrorCountDisplay;
				items[6] = ti.ExceptionCountDisplay;
				items[7] = string.Empty;
				items[8] = string.Empty;
				items[9] = string.Empty;
				items[10] = string.Empty;
				// The task columns stay blank and the status reads "Ready" until the first status
				// update for the test arrives.
				items[11] = "Ready";
				mStatusListView.Items.Add( new ListViewItem( items , 0 ) );
			}
		}

		private bool CheckTestCaseListViewItemSelected() {
			bool returnValue = true;
			if( mTestCaseListView.SelectedIndices.Count == 0 ) {
				MessageBox.Show( this , "Please select a test case." ,
					Application.CompanyName , MessageBoxButtons.OK , MessageBoxIcon.Information );
				returnValue = false;
			}
			return returnValue;
		}

		private void mTestCaseListView_DoubleClick(object sender, System.EventArgs e) {
			if( ! CheckTestCaseListViewItemSelected() ) {
				return;
			}
			SelectTestCase();
		}

		private void mTestCaseListView_KeyPress(object sender,
			System.Windows.Forms.KeyPressEventArgs e) {
			if( e.KeyChar == (char)Keys.Return ) {
				if( ! CheckTestCaseListViewItemSelected() ) {
					return;
				}
				e.Handled = true;
				SelectTestCase();
			}
		}

		private void mTCQueueButton_Click(object sender, System.EventArgs e) {
			if( ! CheckTestCaseListViewItemSelected() ) {
				return;
			}
			SelectTestCase();
		}

		private void mTCEditButton_Click(object sender, System.EventArgs e) {
			if( ! CheckTestCaseListViewItemSelected() ) {
				return;
			}
			// testCase is the same object held in testCaseList, so any change TestCaseForm makes
			// to it is included when the whole array is written back.
			TestCase testCase = null;
			TestCase[] testCaseList = TestCase.Deserialize( GetXmlFilePath() );
			foreach( TestCase tc in testCaseList ) {
				if( tc.ClassName == mTestCaseListView.SelectedItems[0].SubItems[0].Text &&
					tc.Description == mTestCaseListView.SelectedItems[0].SubItems[1].Text ) {
					testCase = tc;
					break;
				}
			}
			if( testCase != null ) {
				TestCaseForm f = new TestCaseForm( testCase );
				if( f.ShowDialog() == DialogResult.OK ) {
					TestCase.Serialize( GetXmlFilePath() , testCaseList );
					LoadTestCases();
				}
			}
		}

		private void mTCDeleteButton_Click(object sender, System.EventArgs e) {
			if( ! CheckTestCaseListViewItemSelected() ) {
				return;
			}
			TestCase[] testCaseList = TestCase.Deserialize( GetXmlFilePath() );
			// The new array is one element shorter, as one stored case matching the selected
			// pair is removed.
			TestCase[] tempTestCases = new TestCase[testCaseList.Length - 1];
			int i = 0;
			bool removed = false;
			foreach( TestCase tc in testCaseList ) {
				// Only the first case matching the selected row is dropped; every other case is
				// kept.
				if( removed || tc.ClassName != mTestCaseListView.SelectedItems[0].SubItems[0].Text ||
					tc.Description != mTestCaseListView.SelectedItems[0].SubItems[1].Text ) {
					// This guards the no-match case. For example, with 3 stored cases and none
					// matching, the first 2 are copied, the third finds i equal to 2 and the loop
					// ends, and removed stays false.
					if( i == tempTestCases.Length ) {
						break;
					}
					tempTestCases[i] = tc;
					i++;
				} else {
					removed = true;
				}
			}
			// The file is rewritten only when a case was removed, but the list is reloaded either
			// way.
			if( removed ) {
				TestCase.Serialize( GetXmlFilePath() , tempTestCases );
			}
			LoadTestCases();
		}

		private void mUpdateTimer_Tick(object sender, System.EventArgs e) {
			// Returns the status updates gathered since the last tick; the form dequeues and
			// displays every one of them.
			Queue statusUpdates = mTests.ProcessStatusUpdates();
			if( statusUpdates.Count == 0 ) {
				// The counter is reset when updates arrive, so the all-done check runs on the
				// fourth tick in a row with no updates (about 4 seconds at the 1000 ms interval).
				if( mCheckAllDone < mCheckAllDoneMax ) {
					mCheckAllDone++;
				} else {
					bool allDone = true;
					// StopAllTests runs only when every TesterInfo reports TestDone.
					foreach( TesterInfo ti in mTests.TestListSynchronized ) {
						if( ! ti.TestDone ) {
							allDone = false;
							break;
						}
					}
					if( allDone ) {
						StopAllTests();
					}
				}
			} else {
				mCheckAllDone = 0;
				mStatusListView.BeginUpdate();
				while( statusUpdates.Count > 0 ) {
					StatusUpdate currentUpdate = (StatusUpdate)statusUpdates.Dequeue();
					// A row is replaced by removing it and inserting the new one at the same
					// index. For example, an update for test 2 removes row 2 and inserts its
					// replacement at index 2, which relies on row index equalling test number.
					mStatusListView.Items.RemoveAt( currentUpdate.TestNo );
					// get the test process object
					TesterInfo ti = (TesterInfo)mTests.TestListSynchronized[currentUpdate.TestNo];
					string[] items = new string[12];
					items[0] = currentUpdate.TestNo.ToString();
					items[1] = ti.TesterProcess.Name;
					items[2] = ti.TesterProcess.Description;
					items[3] = ti.IterationsDisplay;
					items[4] = ti.CurrentIterationDisplay;
					items[5] = ti.ErrorCountDisplay;
					items[6] = ti.ExceptionCountDisplay;
					// The task, operation and phase values are shown by their enum member names.
					items[7] = Enum.GetName( typeof( TaskId ) , currentUpdate.TaskId );
					items[8] = Enum.GetName( typeof( TaskOp ) , currentUpdate.TaskOp );
					items[9] = currentUpdate.SubTask;
					items[10] = Enum.GetName( typeof( EventPhase ) , currentUpdate.EventPhase );
					items[11] = currentUpdate.Message;
					ListViewItem lvi = new ListViewItem( items , 0 );
					// Colour shows the final state: green means finished, orange means errors, and
					// red means exceptions, which overrides orange.
					if( ti.TestDone ) {
						lvi.ForeColor = Color.Green;
						if( ti.ErrorCount > 0 ) {
							lvi.ForeColor = Color.Orange;
						}
						if( ti.ExceptionCount > 0 ) {
							lvi.ForeColor = Color.Red;
						}
					}
					mStatusListView.Items.Insert( currentUpdate.TestNo , lvi );
				}
				mStatusListView.EndUpdate();
			}
			// This runs on every tick, whether or not updates arrived.
			mTests.RestartStoppedThreads();
		}

		private void mStatusListView_DoubleClick(object sender, System.EventArgs e) {
			SelectStatus();
		}

		private void mStatusListView_KeyPress(object sender,
			System.Windows.Forms.KeyPressEventArgs e) {
			if( e.KeyChar == (char)Keys.Return ) {
				e.Handled = true;
				SelectStatus();
			}
		}

		private void SelectStatus() {
			if( ! CheckStatusListViewItemSelected() ) {
				return;
			}
			// The first column holds the test number, which is parsed back into an index in the
			// test list. The log file opens only if it exists; otherwise nothing happens.
			TesterInfo ti = (TesterInfo)mTests.TestListSynchronized[
				int.Parse( mStatusListView.SelectedItems[0].SubItems[0].Text )];
			string logFilePath = mTests.LogFolder + Path.DirectorySeparatorChar + ti.LogFileName;
			if( File.Exists( logFilePath ) ) {
				Help.ShowHelp( this , logFilePath );
			}
		}

		private bool CheckStatusListViewItemSelected() {
			bool returnValue = true;
			if( mStatusListView.SelectedIndices.Count == 0 ) {
				MessageBox.Show( this , "Please select a status line." ,
					Application.CompanyName , MessageBoxButtons.OK , MessageBoxIcon.Information );
				returnValue = false;
			}
			return returnValue;
		}

		private void TesterForm_Closing(object sender, CancelEventArgs e) {
			// Closing is refused while a run is active. Otherwise the test collection is disposed
			// before the form closes.
			if( mStopButton.Enabled ) {
				MessageBox.Show( this , "Please stop tests." ,
					Application.CompanyName , MessageBoxButtons.OK , MessageBoxIcon.Information );
				e.Cancel = true;
				return;
			}
			if( mTests != null ) {
				mTests.Dispose();
			}
		}

	}
}
