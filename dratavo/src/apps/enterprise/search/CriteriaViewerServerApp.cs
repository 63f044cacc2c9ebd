/*
 * Search-criteria panel that loads a backup summary data set on a thread-pool thread. It fills
 * chained dropdowns from that data set: application, then agent, instance and object. On search it
 * turns the selections into a DataTable filter and passes the matching rows to the results viewer.
 * Activate starts the load, and the timer then spins a progress bar on the UI thread until the
 * shared _done flag is set. In non-admin mode the agent, instance and object boxes are hidden, and
 * every search is limited to the connection's own client name.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Threading;

using dratavo.arch.lang;
using dratavo.app.ui;
using dratavo.app.connection.manager;
using dratavo.apps.enterprise.reporting;

namespace dratavo.apps.enterprise.search
{
	/// <summary>
	/// Summary description for CriteriaViewerServerApp.
	/// </summary>
	public class CriteriaViewerServerApp : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.ComboBox cbObject;
		private System.Windows.Forms.ComboBox cbInstance;
		private System.Windows.Forms.ComboBox cbApplication;
		private System.Windows.Forms.Label lblClient;
		private System.Windows.Forms.ComboBox cbClient;
		private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.Button btnReset;
		private System.Windows.Forms.ProgressBar pbStatus;
		private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Timer timerGo;
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblObject;
		private System.Windows.Forms.Label lblInstance;
		private System.Windows.Forms.Label lblApplication;
		/// <summary>
		/// Set by PostLoadData on the UI thread, or by the worker when loading fails;
		/// MoveProgressBar keeps looping until it becomes true.
		/// </summary>
		private bool _done = false;
		private bool _adminMode = false;
		/// <summary>
		/// Filled only in non-admin mode, where it replaces the agent selection in the search
		/// filter.
		/// </summary>
		private string _clientName = string.Empty;

		private ResultsViewer _resultsViewer;
		/// <summary>
		/// Kept as a delegate so PostLoadData can hand itself to BeginInvoke when it is called from
		/// the worker thread.
		/// </summary>
		private DoneCallback _postLoadData;
		/// <summary>
		/// A null value means the data still has to be loaded; LoadData fetches it only in that
		/// case, and RefreshData clears it so the next Activate reloads it.
		/// </summary>
		private DataSet _backupDataSet;

		private delegate void DoneCallback();

        public ResultsViewer ResultsViewer
        {
            get { return _resultsViewer; }
            set { _resultsViewer = value; }
        }

        public bool AdminMode
        {
            get { return _adminMode; }
            set { _adminMode = value; }
        }

        public string ClientName
        {
            get { return _clientName; }
            set { _clientName = value; }
        }

		/// <summary>
		/// SetAdminMode runs before InitControls because PrepMode moves controls; InitLang runs
		/// last to replace the designer captions.
		/// </summary>
		public CriteriaViewerServerApp(ResultsViewer resultsViewer)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Added to support the removal/re-addition of the user control from a tab
            // due to issues with the reseting of the order in which the tabs are accessed
            // via the tab key as well as the anchoring of the controls.
            this.ParentChanged += new EventHandler(CriteriaViewerServerApp_ParentChanged);

			_resultsViewer = resultsViewer;
			_postLoadData = new DoneCallback(PostLoadData);
            
			SetAdminMode();
			InitControls();
            InitLang();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Each lookup passes the designer's text as the fallback. Any exception is logged, and the
        /// captions that are already set stay in place.
        /// </summary>
        private void InitLang()
        {
            try
            {
                CDPLang lang = CDPLang.GetCDPLang();
                btnReset.Text = lang.GetString("T1389", "R&eset");
                btnSearch.Text = lang.GetString("T1022", "Sea&rch");
                lblObject.Text = lang.GetString("T1422", "Object") + ":";
                lblInstance.Text = lang.GetString("T1423", "Instance") + ":";
                lblApplication.Text = lang.GetString("T1424", "Application") + ":";
                lblClient.Text = lang.GetString("T1398", "Agent") + ":";
            }
            catch (Exception exception)
            {
                AppMonitor.getInstance().logException(exception);
            }
        }

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnSearch = new System.Windows.Forms.Button();
            this.cbObject = new System.Windows.Forms.ComboBox();
            this.lblObject = new System.Windows.Forms.Label();
            this.cbInstance = new System.Windows.Forms.ComboBox();
            this.lblInstance = new System.Windows.Forms.Label();
            this.lblApplication = new System.Windows.Forms.Label();
            this.cbApplication = new System.Windows.Forms.ComboBox();
            this.lblClient = new System.Windows.Forms.Label();
            this.cbClient = new System.Windows.Forms.ComboBox();
            this.pbStatus = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.timerGo = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // btnReset
            // 
            this.btnReset.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnReset.Location = new System.Drawing.Point(16, 200);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(96, 23);
            this.btnReset.TabIndex = 117;
            this.btnReset.Text = "R&eset";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // btnSearch
            // 
            this.btnSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSearch.Location = new System.Drawing.Point(120, 200);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(96, 23);
            this.btnSearch.TabIndex = 116;
            this.btnSearch.Text = "Sea&rch";
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // cbObject
            // 
            this.cbObject.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbObject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbObject.Location = new System.Drawing.Point(16, 168);
            this.cbObject.Name = "cbObject";
            this.cbObject.Size = new System.Drawing.Size(208, 21);
            this.cbObject.TabIndex = 10;
            // 
            // lblObject
            // 
            this.lblObject.Location = new System.Drawing.Point(16, 152);
            this.lblObject.Name = "lblObject";
            this.lblObject.Size = new System.Drawing.Size(184, 16);
            this.lblObject.TabIndex = 115;
            this.lblObject.Text = "Object:";
            // 
            // cbInstance
            // 
            this.cbInstance.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbInstance.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbInstance.Location = new System.Drawing.Point(16, 120);
            this.cbInstance.Name = "cbInstance";
            this.cbInstance.Size = new System.Drawing.Size(208, 21);
            this.cbInstance.TabIndex = 8;
            this.cbInstance.SelectedIndexChanged += new System.EventHandler(this.cbInstance_SelectedIndexChanged);
            // 
            // lblInstance
            // 
            this.lblInstance.Location = new System.Drawing.Point(16, 104);
            this.lblInstance.Name = "lblInstance";
            this.lblInstance.Size = new System.Drawing.Size(184, 16);
            this.lblInstance.TabIndex = 9;
            this.lblInstance.Text = "Instance:";
            // 
            // lblApplication
            // 
            this.lblApplication.Location = new System.Drawing.Point(16, 8);
            this.lblApplication.Name = "lblApplication";
            this.lblApplication.Size = new System.Drawing.Size(184, 16);
            this.lblApplication.TabIndex = 5;
            this.lblApplication.Text = "Application:";
            // 
            // cbApplication
            // 
            this.cbApplication.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbApplication.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbApplication.Location = new System.Drawing.Point(16, 24);
            this.cbApplication.Name = "cbApplication";
            this.cbApplication.Size = new System.Drawing.Size(208, 21);
            this.cbApplication.TabIndex = 4;
            // 
            // lblClient
            // 
            this.lblClient.Location = new System.Drawing.Point(16, 56);
            this.lblClient.Name = "lblClient";
            this.lblClient.Size = new System.Drawing.Size(184, 16);
            this.lblClient.TabIndex = 2;
            this.lblClient.Text = "Agent:";
            // 
            // cbClient
            // 
            this.cbClient.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbClient.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbClient.Location = new System.Drawing.Point(16, 72);
            this.cbClient.Name = "cbClient";
            this.cbClient.Size = new System.Drawing.Size(208, 21);
            this.cbClient.TabIndex = 6;
            this.cbClient.SelectedIndexChanged += new System.EventHandler(this.cbClient_SelectedIndexChanged);
            // 
            // pbStatus
            // 
            this.pbStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbStatus.Location = new System.Drawing.Point(16, 240);
            this.pbStatus.Name = "pbStatus";
            this.pbStatus.Size = new System.Drawing.Size(208, 12);
            this.pbStatus.TabIndex = 120;
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.Location = new System.Drawing.Point(16, 264);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(208, 23);
            this.lblStatus.TabIndex = 121;
            // 
            // timerGo
            // 
            this.timerGo.Tick += new System.EventHandler(this.timerGo_Tick);
            // 
            // CriteriaViewerServerApp
            // 
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.pbStatus);
            this.Controls.Add(this.cbApplication);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.lblClient);
            this.Controls.Add(this.cbClient);
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.cbObject);
            this.Controls.Add(this.lblObject);
            this.Controls.Add(this.cbInstance);
            this.Controls.Add(this.lblInstance);
            this.Controls.Add(this.lblApplication);
            this.Name = "CriteriaViewerServerApp";
            this.Size = new System.Drawing.Size(248, 432);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// PrepMode depends on _adminMode, so the mode has to be decided before the layout is
		/// adjusted.
		/// </summary>
		private void SetAdminMode()
		{
			_adminMode = AppMonitor.getInstance().isAdminClient();

			if (!_adminMode)
			{
				// get client name
				_clientName = DratavoConnectionManager.GetConnection().GetClientName();
			}
			PrepMode();
		}

		private void InitControls()
		{
            BackColor = Color.FromKnownColor(KnownColor.Control);

			DisableControls();
            pbStatus.Visible = false;
		}

		private void PrepMode()
		{
			if (!_adminMode)
			{
				this.SuspendLayout();

				// This is the height of the hidden rows: 152 - 8 = 144. The buttons move up from y
				// 200 to 56, the progress bar from 240 to 96, and the status label from 264 to
				// 120.
				int ypos = lblObject.Top - lblApplication.Top;

                lblClient.Visible = false;
				cbClient.Visible = false;
				lblInstance.Visible = false;
				cbInstance.Visible = false;
				lblObject.Visible = false;
				cbObject.Visible = false;

				btnReset.Location = new Point(btnReset.Location.X, btnReset.Location.Y - ypos);
				btnSearch.Location = new Point(btnSearch.Location.X, btnSearch.Location.Y - ypos);
				lblStatus.Location = new Point(lblStatus.Location.X, lblStatus.Location.Y - ypos);
				pbStatus.Location = new Point(pbStatus.Location.X, pbStatus.Location.Y - ypos);

				this.ResumeLayout();
			}
		}

		/// <summary>
		/// Each activation gives the results viewer a fresh SearchLogicServerApp. If data is
		/// already loaded, the controls are enabled here; otherwise PostLoadData enables them once
		/// the load finishes.
		/// </summary>
		public void Activate()
		{
			_resultsViewer.PrepControls(new SearchLogicServerApp());
			LoadData();
			ResetControls();

			if (_done && _backupDataSet != null)
				EnableControls();
		}

		private void DisableControls()
		{
			cbApplication.Enabled = false;
			cbClient.Enabled = false;
			cbInstance.Enabled = false;
            cbObject.Enabled = false;

			btnSearch.Enabled = false;
			btnReset.Enabled = false;

			// Pumps pending messages so the disabled state is painted before the work that
			// follows.
			Application.DoEvents();
		}

		private void ResetControls()
		{
			// Set to zero which is the Search all
			cbApplication.SelectedIndex = 0;
            // The agent box stays empty until PopulateClientDDL fills it, and setting index 0 on
            // an empty list would throw.
            if (cbClient.Items.Count > 0)
            {
                cbClient.SelectedIndex = 0;
            }
			
		}

		private void EnableControls()
		{
			cbApplication.Enabled = true;

            // The agent list is only non-empty after the application box has triggered
            // PopulateClientDDL.
            cbClient.Enabled = cbClient.Items.Count > 0;
            
            // Index 0 in each box is the "search all" entry, so the instance box is usable only
            // when both a specific application and a specific agent are chosen.
            cbInstance.Enabled = ((cbApplication.SelectedIndex > 0) && (cbClient.SelectedIndex > 0));
            cbObject.Enabled = (cbInstance.SelectedIndex > 0);

            UnHighlightControls();
			EnableNavigationPreSearch();
            
            cbApplication.Focus();
            Application.DoEvents();
		}

		/// <summary>
		/// Only selections that narrow the search are highlighted, because index 0 means "all".
		/// </summary>
		private void HighlightControls()
		{
            if (cbApplication.SelectedIndex > 0) 
            {
                dratavo.apps.enterprise.search.SearchUIFunc.HighlightControl(this.cbApplication);
            }
            if (cbClient.SelectedIndex > 0)
            {
                dratavo.apps.enterprise.search.SearchUIFunc.HighlightControl(this.cbClient);
            }
            if(cbInstance.SelectedIndex > 0) 
            {
                dratavo.apps.enterprise.search.SearchUIFunc.HighlightControl(this.cbInstance);
            }	
            if(cbObject.SelectedIndex > 0)
            {
                dratavo.apps.enterprise.search.SearchUIFunc.HighlightControl(this.cbObject);
            }
		}

		private void UnHighlightControls()
		{
			dratavo.apps.enterprise.search.SearchUIFunc.UnHighlightControl(this.cbApplication);
			dratavo.apps.enterprise.search.SearchUIFunc.UnHighlightControl(this.cbClient);
			dratavo.apps.enterprise.search.SearchUIFunc.UnHighlightControl(this.cbInstance);
            dratavo.apps.enterprise.search.SearchUIFunc.UnHighlightControl(this.cbObject);
		}

		private void EnableNavigationPreSearch()
		{
			btnSearch.Enabled = true;
			btnReset.Enabled = true;

			// set the initial focus
			cbApplication.Focus();
			Application.DoEvents();
		}

		/// <summary>
		/// EnableControls moves focus to the application box; focus then goes on to the results
		/// viewer.
		/// </summary>
		private void EnableNavigationPostSearch()
		{
			EnableControls();

			// set the focus
			_resultsViewer.SetFocus();
			Application.DoEvents();
		}

		private void LoadData()
		{
			if (_backupDataSet == null) 
			{
				_done = false;
				// The handler is detached so that filling the placeholder below does not run
				// PopulateClientDDL against a missing data set. PopulateApplicationDDL attaches it
				// again, and detaching first prevents a double subscription on reload.
				this.cbApplication.SelectedIndexChanged -= new System.EventHandler(this.cbApplication_SelectedIndexChanged);
				SetLoadingMessage();
				DisableControls();
				// The first timer tick starts the progress loop on the UI thread while the worker
				// thread fetches the data.
				timerGo.Enabled = true;
				AppBackupSummaryData sourceObj = new AppBackupSummaryData();
				WaitCallback cb = new WaitCallback(this.LoadDataAsync);
				ThreadPool.QueueUserWorkItem(cb, sourceObj);
			}
		}

		private void LoadDataAsync(object param)
		{
			AppBackupSummaryData sourceObj = (AppBackupSummaryData)param;
			try
			{
				// Runs on the worker thread; the data set is assigned here and read later on the
				// UI thread.
				_backupDataSet = sourceObj.GetData(new ManualResetEvent(false));
			}
			catch (Exception ex)
			{
				AppMonitor.getInstance().logException(ex);
				// On failure only _done is set. The progress loop stops, but PostLoadData is not
				// called, so the controls stay as DisableControls left them.
				_done = true;
				return;
			}

			this.PostLoadData();
		}

		private void PostLoadData()
		{
			// When called from the worker thread, this queues itself onto the UI thread and
			// returns. The queued call then does the work.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(_postLoadData);
				return;
			}

			_done = true;
			
			this.PopulateApplicationDDL();
			EnableControls();
		}

		private void timerGo_Tick(object sender, EventArgs e)
		{
			// The timer is disabled first so the tick runs only once; MoveProgressBar blocks here
			// and pumps messages, so another tick could otherwise re-enter it.
			timerGo.Enabled = false;
			MoveProgressBar();
		}

		private void MoveProgressBar()
		{
			this.pbStatus.Visible = true;
			this.lblStatus.Text = CDPLang.GetCDPLang().GetString("T1390", "Loading application data...");

			// This loop runs on the UI thread. DoEvents lets the PostLoadData call queued by
			// BeginInvoke run inside the loop and set _done. With the default range of 0 to 100,
			// one sweep takes about 100 × 30 ms = 3 s before wrapping back to the minimum.
			while (!_done) 
			{
				pbStatus.Value = pbStatus.Value + 1;
				if (pbStatus.Value == pbStatus.Maximum) 
				{
					pbStatus.Value = pbStatus.Minimum;
				}
				Thread.Sleep(30);
				Application.DoEvents();
			}

			this.pbStatus.Visible = false;
			this.lblStatus.Text = string.Empty;
		}

		/// <summary>
		/// A single placeholder entry shows the loading text and makes index 0 valid for
		/// ResetControls.
		/// </summary>
		private void SetLoadingMessage()
		{
			this.cbApplication.Items.Clear();
			this.cbApplication.DisplayMember = "Name";

			this.cbApplication.BeginUpdate();
			this.cbApplication.Items.Add(new NameValuePair(CDPLang.GetCDPLang().GetString("T1420", "Loading..."), string.Empty ));

			this.cbApplication.SelectedIndex = 0;
			this.cbApplication.EndUpdate();

			Application.DoEvents();
		}

		private void PopulateApplicationDDL()
		{
			// The handler is attached again here. After Clear the index is -1, so setting it to 0
			// below fires the handler and fills the agent list from the loaded data.
			this.cbApplication.SelectedIndexChanged += new System.EventHandler(this.cbApplication_SelectedIndexChanged);
			CDPLang lang = CDPLang.GetCDPLang();

			this.cbApplication.Items.Clear();
			this.cbApplication.DisplayMember = "Name";

			this.cbApplication.BeginUpdate();
			this.cbApplication.Items.Add(new NameValuePair(lang.GetString("T1468", "Search all applications"), string.Empty ));
            // ToString returns these values, and the filters compare them against the Id and AppId
            // columns.
            this.cbApplication.Items.Add(new NameValuePair(lang.GetString("T1617", "MS SQL Server"), Dratavo.CDPClientCore.ApplicationBackupItem.MSSQL));
            this.cbApplication.Items.Add(new NameValuePair(lang.GetString("T1618", "MS Exchange"), Dratavo.CDPClientCore.ApplicationBackupItem.MSExchange));
            this.cbApplication.Items.Add(new NameValuePair(lang.GetString("T1619", "MS Active Directory"), Dratavo.CDPClientCore.ApplicationBackupItem.MSADS));

			this.cbApplication.SelectedIndex = 0;
			this.cbApplication.EndUpdate();
		}

		/// <summary>
		/// Doubles single quotes so the value stays inside a quoted DataTable.Select literal; for
		/// example, it's becomes it''s. A null value passes through and concatenates as empty.
		/// </summary>
		private static string EscapeFilterValue(string value)
		{
			if (value == null)
				return value;

			return value.Replace("'", "''");
		}

		private void PopulateClientDDL()
		{
			string filter = string.Empty;
			string sortExpr = "ClientName";
			this.cbClient.Items.Clear();

			// Index 0 is "Search all applications". It leaves the filter empty, and Select then
			// returns every row, sorted by ClientName.
			if (this.cbApplication.SelectedIndex != 0) 
			{
				filter = "Id = '" + EscapeFilterValue(cbApplication.SelectedItem.ToString()) + "'";
			}

			DataRow[] rows = this._backupDataSet.Tables["ClientApp"].Select(filter, sortExpr);
			this.cbClient.DisplayMember = "Name";

			this.cbClient.BeginUpdate();
			this.cbClient.Items.Add(new NameValuePair(CDPLang.GetCDPLang().GetString("T1419", "Search all agents"), string.Empty ));
			foreach (DataRow dr in rows)
			{
				// Several rows can share a ClientName, and Contains uses NameValuePair.Equals to
				// add each name only once.
				if (!this.cbClient.Items.Contains(new NameValuePair(dr["ClientName"].ToString(), dr["ClientName"].ToString())))
				{
					this.cbClient.Items.Add(new NameValuePair(dr["ClientName"].ToString(), dr["ClientName"].ToString()));
				}
			}
			this.cbClient.SelectedIndex = 0;
			this.cbClient.EndUpdate();
		}

		private void PopulateInstanceDDL()
		{
            string filter = string.Empty;
			string sortExpr = "Name";
			this.cbInstance.Items.Clear();

            // This is called only when a specific agent and application are selected, so the
            // filter always includes the agent.
            filter = "ClientName = '" + EscapeFilterValue(cbClient.SelectedItem.ToString()) + "'";

			if (this.cbApplication.SelectedIndex != 0) 
            {
                filter = filter + " AND AppId = '" + EscapeFilterValue(cbApplication.SelectedItem.ToString()) + "'";
            }

			DataRow[] rows = this._backupDataSet.Tables["ClientAppInstance"].Select(filter, sortExpr);
			this.cbInstance.DisplayMember = "Name";

			this.cbInstance.BeginUpdate();
			this.cbInstance.Items.Add(new NameValuePair(CDPLang.GetCDPLang().GetString("T1620", "Search all instances"), string.Empty ));
			foreach (DataRow dr in rows)
			{
				this.cbInstance.Items.Add(new NameValuePair(dr["Name"].ToString(), dr["Name"].ToString()));
			}
			this.cbInstance.SelectedIndex =  0;
			this.cbInstance.EndUpdate();			
		}

		private void PopulateObjectDDL()
		{
			string filter = string.Empty;
			string sortExpr = "Name";
			this.cbObject.Items.Clear();

            // This is reached only after a specific instance is chosen, and the instance box is
            // filled only for a specific application and agent, so all three conditions apply.
            filter = "AppId = '" + EscapeFilterValue(cbApplication.SelectedItem.ToString()) + "'";
            filter = filter + " AND ClientName = '" + EscapeFilterValue(cbClient.SelectedItem.ToString()) + "'";
			filter = filter + " AND InstanceName = '" + EscapeFilterValue(cbInstance.SelectedItem.ToString()) + "'";

			DataRow[] rows = this._backupDataSet.Tables["ClientAppInstObj"].Select(filter, sortExpr);
			this.cbObject.DisplayMember = "Name";

			this.cbObject.BeginUpdate();
			// Unlike the other "search all" entries, this caption is not looked up through
			// CDPLang.
			this.cbObject.Items.Add(new NameValuePair("Search all objects", string.Empty ));
			foreach (DataRow dr in rows)
			{
				this.cbObject.Items.Add(new NameValuePair(dr["Name"].ToString(), dr["Name"].ToString()));
			}
			this.cbObject.SelectedIndex =  0;
			this.cbObject.EndUpdate();			
		}

		private void cbApplication_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			PopulateClientDDL();
		}

		private void cbClient_SelectedIndexChanged(object sender, EventArgs e)
		{
			// When either box is on its "all" entry, the dependent instance and object boxes are
			// emptied and disabled.
			if ((cbApplication.SelectedIndex > 0) && (cbClient.SelectedIndex > 0) )
			{
				this.cbInstance.Enabled = true;
				PopulateInstanceDDL();
			}
			else
			{
				this.cbInstance.Items.Clear();
				this.cbInstance.Enabled = false;

                this.cbObject.Items.Clear();
				this.cbObject.Enabled = false;
			}
		}

		private void cbInstance_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 0, or -1 after the list is cleared, means no specific instance, so the object
			// box is emptied.
			if (cbInstance.SelectedIndex > 0) 
			{
                this.cbObject.Enabled = true;
                PopulateObjectDDL();
			}
			else
			{
                this.cbObject.Items.Clear();
                this.cbObject.Enabled = false;
			}
		}

		/// <summary>
		/// Builds an AND-joined filter from each narrowing selection, for example AppId = 'a' AND
		/// ClientName = 'b'. It then copies each matching object row into criteria for the results
		/// viewer. In non-admin mode the agent clause always uses _clientName.
		/// </summary>
		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			try
			{
				DisableControls();

				HighlightControls();
				ClearResults();
				_resultsViewer.SetSearchingMessage();

				ArrayList searchCriterias = new ArrayList();
				string filter = string.Empty;

				// Get application i.e. MS SQL, MS Exchange, MS ADS
				if (this.cbApplication.SelectedIndex > 0)
				{
					if (filter != string.Empty)
						filter += " AND ";

					filter = filter + "AppId = '" + EscapeFilterValue(cbApplication.SelectedItem.ToString()) + "'";
                    
                
				}

				// get clients selected
				if (_adminMode) 
				{
					if (this.cbClient.SelectedIndex > 0) 
                    {
                        if (filter != string.Empty)
                            filter += " AND ";
                        
                        filter = filter + "ClientName = '" + EscapeFilterValue(cbClient.SelectedItem.ToString()) + "'";
                    }
				}
				else
				{
                    if (filter != string.Empty)
                        filter += " AND ";
                        
                    filter = filter + "ClientName = '" + EscapeFilterValue(_clientName) + "'";
				}

				// Get Instance name i.e. repository name
				if (this.cbInstance.SelectedIndex > 0) 
                {
                    if (filter != string.Empty)
                        filter += " AND ";

                    filter = filter + "InstanceName = '" + EscapeFilterValue(cbInstance.SelectedItem.ToString()) + "'";
                }

				// Name of ojb simulates name of file
				if (this.cbObject.SelectedIndex > 0) 
                {
                    if (filter != string.Empty)
                        filter += " AND ";
                    
                    filter = filter + "Name = '" + EscapeFilterValue(cbObject.SelectedItem.ToString()) + "'";
                }

				// With no selections the filter is empty, and every object row is returned.
				DataRow[] rows = _backupDataSet.Tables["ClientAppInstObj"].Select(filter);

				
				SearchLogicServerApp.ClientAppInstObj csci;
				
				foreach (DataRow row in rows) 
				{
					csci = new SearchLogicServerApp.ClientAppInstObj();
					csci.ClientName = row["ClientName"].ToString();
					csci.AppId = row["AppId"].ToString();
					csci.InstanceName = row["InstanceName"].ToString();
					csci.ObjName = row["Name"].ToString();
					// These are direct unboxing casts, so the columns must hold exactly long and
					// int; any other type throws and is handled by the catch below.
					csci.FileSize = (long)row["FileSize"];
					csci.Revisions = (int)row["Revisions"];

					searchCriterias.Add(csci);
				}

				SearchLogicServerApp slsa = new SearchLogicServerApp();
				slsa.SetSearchCriteria(searchCriterias);
                // This is the Value of the selected agent entry, an empty string for "Search all
                // agents".
                slsa.ClientName = cbClient.SelectedItem.ToString();
				SetData(slsa);
			}
			catch (Exception ex)
			{
				AppMonitor.getInstance().logException(ex);
				MessageBox.Show(this, "Unable to complete search.", Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				_resultsViewer.ClearResults(false);
			}
			finally
			{
				// Runs whether or not the search succeeded, so the controls are always enabled
				// again.
				EnableNavigationPostSearch();
			}
		}

		/// <summary>
		/// Setting the application index to 0 fires its handler. That refills the agents with "all"
		/// selected, which in turn empties and disables the instance and object boxes.
		/// </summary>
		private void btnReset_Click(object sender, EventArgs e)
		{
			ClearResults();
			ResetControls();

			EnableControls();
		}

		private void ClearResults()
		{

			if (_resultsViewer != null)
			{
				_resultsViewer.ClearResults(false);
			}
		}

        private void SetData(SearchLogicServerApp searchLogicServerApp)
		{
            _resultsViewer.SetData(searchLogicServerApp);
		}

		/// <summary>
		/// Only drops the cached data; the reload happens on the next Activate.
		/// </summary>
		public void RefreshData()
		{
			_backupDataSet = null;
		}

        private void CriteriaViewerServerApp_ParentChanged(object sender, EventArgs e)
        {
            // Added to support the removal/re-addition of the user control from a tab
            // due to issues with the reseting of the order in which the tabs are accessed
            // via the tab key.
            if (Parent != null)
            {
                // Fill docking is applied again whenever the control is placed into a new parent.
                this.Dock = DockStyle.Fill;
            }
        }
	}
}
