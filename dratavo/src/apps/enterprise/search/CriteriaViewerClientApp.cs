using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Windows.Forms;
using System.Threading;

using dratavo.app.connection.manager;
using dratavo.app.ui;
using dratavo.arch.lang;
using dratavo.apps.enterprise.reporting;

namespace dratavo.apps.enterprise.search
{
	public class CriteriaViewerClientApp : System.Windows.Forms.UserControl
	{
		// member vars
			private delegate void DoneCallback();
			private System.Windows.Forms.ComboBox cbApplication;
			private System.Windows.Forms.Label lblClient;
			private System.Windows.Forms.ComboBox cbClient;

			private ResultsViewer _resultsViewer;

			private System.Data.DataSet _backupDataSet;
			private bool _done=false;
			private bool _adminMode=false;
			private string _clientName=String.Empty;

			DoneCallback _postLoadData;
			private System.Windows.Forms.Button btnSearch;
			private System.Windows.Forms.Button btnReset;
			
			private System.Windows.Forms.Label lblStatus;
			private System.Windows.Forms.ProgressBar pbStatus;
			private System.Windows.Forms.Timer timerGo;
			private System.Windows.Forms.Label lblApplication;

			private System.ComponentModel.IContainer components;


		// props    
			public ResultsViewer ResultsViewer
			{
				get {return _resultsViewer;}
				set {_resultsViewer = value;}
			}

			public bool AdminMode
			{
				get {return _adminMode;}
				set {_adminMode = value;}
			}
			public string ClientName
			{
				get {return _clientName;}
				set {_clientName = value;}
			}
		
		// methods
			public CriteriaViewerClientApp(ResultsViewer resultsViewer)
			{
				InitializeComponent();

				this.ParentChanged+=new EventHandler(CriteriaViewerClientApp_ParentChanged);

				_resultsViewer = resultsViewer;
				// The delegate is kept so the worker thread can hand PostLoadData to BeginInvoke.
				this._postLoadData = new DoneCallback(this.PostLoadData);
				// SetAdminMode must run before InitControls and before Activate, because the
				// layout and the search filter both depend on _adminMode.
				SetAdminMode();
				InitControls();		
				InitLang();
			}

			
			/// <summary> 
			/// Clean up any resources being used.
			/// </summary>
			protected override void Dispose( bool disposing )
			{
				if( disposing )
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}

			private void InitLang()
			{
				try
				{
					CDPLang lang = CDPLang.GetCDPLang();

					this.lblApplication.Text = lang.GetString("T1162","Application") + ":";
					this.lblClient.Text = lang.GetString("T1141","Agent") + ":";
					this.btnReset.Text = lang.GetString("T1389", "R&eset");
					this.btnSearch.Text = lang.GetString("T1022","Sea&rch");
				}
				catch(Exception e)
				{
					// Any failure is logged and the labels keep their designer text.
					AppMonitor.getInstance().logException(e);
				}
			}

			#region Windows Form Designer generated code
			/// <summary> 
			/// Required method for Designer support - do not modify 
			/// the contents of this method with the code editor.
			/// </summary>
			private void InitializeComponent()
			{
				this.components = new System.ComponentModel.Container();
				this.lblApplication = new System.Windows.Forms.Label();
				this.cbApplication = new System.Windows.Forms.ComboBox();
				this.lblClient = new System.Windows.Forms.Label();
				this.cbClient = new System.Windows.Forms.ComboBox();
				this.btnReset = new System.Windows.Forms.Button();
				this.btnSearch = new System.Windows.Forms.Button();
				this.lblStatus = new System.Windows.Forms.Label();
				this.pbStatus = new System.Windows.Forms.ProgressBar();
				this.timerGo = new System.Windows.Forms.Timer(this.components);
				this.SuspendLayout();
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
				this.cbApplication.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right;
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
				this.cbClient.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right;
				this.cbClient.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.cbClient.Location = new System.Drawing.Point(16, 72);
				this.cbClient.Name = "cbClient";
				this.cbClient.Size = new System.Drawing.Size(208, 21);
				this.cbClient.TabIndex = 6;
				// 
				// btnReset
				// 
				this.btnReset.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.btnReset.Location = new System.Drawing.Point(16, 104);
				this.btnReset.Name = "btnReset";
				this.btnReset.Size = new System.Drawing.Size(96, 23);
				this.btnReset.TabIndex = 121;
				this.btnReset.Text = "R&eset";
				this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
				// 
				// btnSearch
				// 
				this.btnSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.btnSearch.Location = new System.Drawing.Point(120, 104);
				this.btnSearch.Name = "btnSearch";
				this.btnSearch.Size = new System.Drawing.Size(96, 23);
				this.btnSearch.TabIndex = 120;
				this.btnSearch.Text = "Sea&rch";
				this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
				// 
				// lblStatus
				// 
				this.lblStatus.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right;
				this.lblStatus.Location = new System.Drawing.Point(16, 160);
				this.lblStatus.Name = "lblStatus";
				this.lblStatus.Size = new System.Drawing.Size(208, 23);
				this.lblStatus.TabIndex = 125;
				// 
				// pbStatus
				// 
				this.pbStatus.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right;
				this.pbStatus.Location = new System.Drawing.Point(16, 136);
				this.pbStatus.Name = "pbStatus";
				this.pbStatus.Size = new System.Drawing.Size(208, 12);
				this.pbStatus.TabIndex = 124;
				// 
				// timerGo
				// 
				this.timerGo.Tick += new System.EventHandler(this.timerGo_Tick);
				// 
				// CriteriaViewerClientApp
				// 
				this.Controls.Add(this.lblStatus);
				this.Controls.Add(this.pbStatus);
				this.Controls.Add(this.btnReset);
				this.Controls.Add(this.btnSearch);
				this.Controls.Add(this.cbApplication);
				this.Controls.Add(this.lblClient);
				this.Controls.Add(this.lblApplication);
				this.Controls.Add(this.cbClient);
				this.Name = "CriteriaViewerClientApp";
				this.Size = new System.Drawing.Size(248, 432);
				this.ResumeLayout(false);

			}
			#endregion
			private void SetAdminMode()
			{
				// set the controller
				_adminMode = AppMonitor.getInstance().isAdminClient();
				if (!_adminMode)
				{
					// Outside admin mode the client name is fixed here and is later used as the
					// only agent filter.
					_clientName = DratavoConnectionManager.GetConnection().GetClientName();
				}

				PrepMode();
			}

			private void InitControls()
			{
				//set some default visuals & populate the controls
					this.BackColor = Color.FromKnownColor(KnownColor.Control);
				
				//disable the controls
					DisableControls();
			}

			/// <summary>
			/// Runs once from the constructor. Outside admin mode it hides the agent row and closes
			/// the gap it leaves.
			/// </summary>
			private void PrepMode()
			{
				// in user mode -- display only client user's machines
					if (!this._adminMode)
					{
						this.SuspendLayout();

						// the vertical distance between the application row and the agent row
						int iSpacing = this.lblClient.Top - this.lblApplication.Top;

						this.lblClient.Visible = false;
						this.cbClient.Visible = false;

						this.btnReset.Location = new Point(
							this.btnReset.Location.X,
							this.btnReset.Location.Y - iSpacing);
						
						this.btnSearch.Location = new Point(
							this.btnSearch.Location.X,
							this.btnSearch.Location.Y - iSpacing);

						this.lblStatus.Location = new Point(
							this.lblStatus.Location.X,
							this.lblStatus.Location.Y - iSpacing);

						this.pbStatus.Location = new Point(
							this.pbStatus.Location.X,
							this.pbStatus.Location.Y - iSpacing);

						this.ResumeLayout();
					}
			}

			public void Activate()
			{
				// The results view is prepared before LoadData starts the background load.
				_resultsViewer.PrepControls(new SearchLogicClientApp());
						
				LoadData();
				// While a load is running, PostLoadData enables the controls when it finishes.
				// cbApplication always holds at least one item here, either the placeholder or the
				// full list, so index 0 is valid. The agent list may still be empty, which is why
				// it is checked.
				if (_done)
				{
					ResetControls();
					EnableControls();
				}
			}

			private void ResetControls()
			{
				// set the controls to their default
					this.cbApplication.SelectedIndex = 0;

					if(this.cbClient.Items.Count>0){
						this.cbClient.SelectedIndex = 0;
					}				
			}
			
			private void EnableControls()
			{
				this.cbApplication.Enabled = true;
				// The agent box is enabled only when it has entries. Outside admin mode it is
				// never filled, so it stays disabled.
				this.cbClient.Enabled = this.cbClient.Items.Count>0;

				UnHighlightControls();
				
				EnableNavigationPreSearch();

				// put the focus on the first control
					this.cbApplication.Focus();

				// flush the events for this sub routine
					Application.DoEvents();
			}

			private void DisableControls()
			{
				this.cbApplication.Enabled = false;
				this.cbClient.Enabled = false;
				this.btnSearch.Enabled = false;		
				this.btnReset.Enabled = false;
	
				// flush the events for this sub routine
					Application.DoEvents();
			}

			private void HighlightControls()
			{
				if (this.cbApplication.SelectedIndex>0)
				{
					SearchUIFunc.HighlightControl(this.cbApplication);
				}
				
				// Index 0 is the "all" entry, so only a real choice is highlighted.
				if (this.cbClient.SelectedIndex>0)
				{
					SearchUIFunc.HighlightControl(this.cbClient);
				}
			}
			
			private void UnHighlightControls()
			{	
				SearchUIFunc.UnHighlightControl(this.cbApplication);
				SearchUIFunc.UnHighlightControl(this.cbClient);
			}

			private void EnableNavigationPreSearch()
			{
				//need to reset the next and previous buttons to the regular now
				this.btnSearch.Enabled = true;
				this.btnReset.Enabled = true;

				this.cbApplication.Focus();
			
				// flush the events for this sub routine
					Application.DoEvents();
			}

			private void EnableNavigationPostSearch()
			{	
				EnableControls();

				// set the focus to the results control
					this._resultsViewer.SetFocus();

				// flush the events for this sub routine
					Application.DoEvents();
			}

			private void LoadData()
			{
				// Data is loaded only once. RefreshData clears the data set, and the next Activate
				// then loads it again.
				if(_backupDataSet==null){
					_done=false;
					// The handler is detached while the data set is still null. Otherwise
					// selecting the "Loading..." placeholder would call PopulateClientDDL against
					// a table that does not exist yet.
					this.cbApplication.SelectedIndexChanged -= new EventHandler(this.cbApplication_SelectedIndexChanged);

					// show the load message
					SetLoadingMessage();

					DisableControls();

					// start the unbounded progress bar (tick will then govern it)
					this.timerGo.Enabled = true;

					ClientAppBackupData cabd = new ClientAppBackupData();

					// load the data asynchronously 
					WaitCallback aCallBack = new WaitCallback(LoadDataAsync);
					ThreadPool.QueueUserWorkItem(aCallBack,cabd);
				}
			}

			private void LoadDataAsync(Object param)
			{   
				ClientAppBackupData cabd = (ClientAppBackupData) param;

				// Runs on a thread-pool thread, so the data set is assigned off the UI thread;
				// PostLoadData is the only path back to the controls.
				try
				{
					_backupDataSet = cabd.GetData(new ManualResetEvent(false));
				}
				catch (Exception e)
				{
					AppMonitor.getInstance().logException(e);
				}

				// signal that the task is complete
				PostLoadData();
			}

			private void PostLoadData()
			{   
				// Called from the worker thread, so the call is re-posted to the UI thread with
				// BeginInvoke; the controls are only touched on the second, UI-thread pass.
				if(this.InvokeRequired)
				{
					object[] param = {};
					this.BeginInvoke(this._postLoadData,param);
					return;
				}
				// signal that the task is complete
				_done=true;

				if (_backupDataSet == null)
				{
					return;
				}

				PopulateApplicationDDL();

				EnableControls();
			}

			private void timerGo_Tick(object sender, EventArgs e)
			{
				// The timer is switched off on the first tick, so MoveProgressBar runs once and
				// its own loop drives the bar until loading finishes.
				this.timerGo.Enabled = false;

				MoveProgressBar();
			}

			private void MoveProgressBar()
			{
				// show the progress bar and the status
					this.pbStatus.Visible = true;	
					this.lblStatus.Text = CDPLang.GetCDPLang().GetString("T1390","Loading application data...");

				// do the move the bar monitor work until the job is done
					while (! _done)
					{
						// prepare for movement
							this.pbStatus.Value ++;

						// move the position back to begnning
							if(this.pbStatus.Value	== this.pbStatus.Maximum)
							{ 
								// The value wraps as soon as it reaches Maximum, so the next
								// increment never goes past it. With the default range 0 to 100
								// and a 30 ms pause, one sweep takes about 3 seconds.
								this.pbStatus.Value = this.pbStatus.Minimum;
							}

						// pace the movement of the bar
							System.Threading.Thread.Sleep(30);

						// flush the eventss
							Application.DoEvents();
					}// end task monitor loop

				// hide the progress bar and the status
					this.pbStatus.Visible = false;	
					this.lblStatus.Text = String.Empty;	
			}

			private void SetLoadingMessage()
			{
				// clear the combo box items
					this.cbApplication.Items.Clear();
					this.cbApplication.DisplayMember="Name";
					this.cbApplication.BeginUpdate();
					this.cbApplication.Items.Add	(new NameValuePair(CDPLang.GetCDPLang().GetString("T1420","Loading..."),String.Empty));
					this.cbApplication.SelectedIndex = 0;
					this.cbApplication.EndUpdate();
				// flush the events
					Application.DoEvents();
			}

			private void PopulateApplicationDDL()
			{		
				CDPLang lang = CDPLang.GetCDPLang();

				// The handler is attached again before SelectedIndex is set to 0 below, so that
				// selection fills the agent list.
				this.cbApplication.SelectedIndexChanged += new EventHandler(this.cbApplication_SelectedIndexChanged);

				// clear the combo box items
					this.cbApplication.Items.Clear();
					this.cbApplication.DisplayMember="Name";
					this.cbApplication.BeginUpdate();

					this.cbApplication.Items.Add(new NameValuePair(lang.GetString("T1468","Search all applications"),String.Empty));
					this.cbApplication.Items.Add(new NameValuePair(lang.GetString("T1469","MS Outlook"),Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlook));
					this.cbApplication.Items.Add(new NameValuePair(lang.GetString("T1470","MS Outlook Express"),Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlookExpress));

					// set it to the default item populate the client combo-box
						this.cbApplication.SelectedIndex = 0;

					this.cbApplication.EndUpdate();
			}

			private void PopulateClientDDL()
			{
				string selectExpr = String.Empty;
				string sortOrder = "ClientName" ;

				// clear the combo box items
					this.cbClient.Items.Clear();

				// this is necessary at this point because the grid may have been populated before
				// this call and we want the combobox to be repopulated with a new filter const
					if(this.cbApplication.SelectedIndex !=0)
					{
						// Single quotes are doubled so the text stays inside the quoted literal of
						// the DataTable.Select expression.
						selectExpr = "Id = '" + this.cbApplication.SelectedItem.ToString().Replace("'", "''") + "'";
					}

				// get the clients based on teh criteria provided
					DataRow [] foundRows = this._backupDataSet.Tables["ClientApp"].Select(selectExpr,sortOrder);

				// populate the combo box
					this.cbClient.DisplayMember="Name";
					this.cbClient.BeginUpdate();
				
					this.cbClient.Items.Add(new NameValuePair(CDPLang.GetCDPLang().GetString("T1419","Search all agents"),String.Empty));

					// The same client name can appear in several rows, so each name is added only
					// once.
					foreach (DataRow row in foundRows)
					{
						// check if item already in collection, this is a data repitition situation
						if (!this.cbClient.Items.Contains(new NameValuePair(row["ClientName"].ToString(),row["ClientName"].ToString())))
						{
							this.cbClient.Items.Add(new NameValuePair(row["ClientName"].ToString(),row["ClientName"].ToString()));
						}
					}
					
					// set it to the default item populate the client combo-box
						this.cbClient.SelectedIndex = 0;

					this.cbClient.EndUpdate();
			}
			
			private void cbApplication_SelectedIndexChanged(object sender, System.EventArgs e)
			{
				PopulateClientDDL();
			}

			private void btnSearch_Click(object sender, System.EventArgs e)
			{
				try  
				{
					DisableControls();
					HighlightControls();
					ClearResults();

					this._resultsViewer.SetSearchingMessage();

					string finalExpr = string.Empty;

					// Index 0 is the "Search all applications" entry, so an application filter is
					// added only for a real application.
					if(this.cbApplication.SelectedIndex > 0)
					{
						if(finalExpr!=String.Empty)
						{
							finalExpr+= " AND ";
						}

						finalExpr += "AppId = '" + cbApplication.SelectedItem.ToString().Replace("'", "''") + "'"  ;
					}

					if (this._adminMode)
					{
						if(this.cbClient.SelectedIndex > 0)
						{
							if(finalExpr!=String.Empty)
							{
								finalExpr+= " AND ";
							}

							finalExpr += "ClientName = '" + cbClient.SelectedItem.ToString().Replace("'", "''") + "'"  ;
						}
					}
					else 
					{
						// Outside admin mode the search is always limited to the connected
						// client's name. A null name becomes an empty literal.
						if(finalExpr!=String.Empty)
						{
							finalExpr+= " AND ";
						}

						// Quotes are doubled here for the same reason as in the application term.
						finalExpr += "ClientName = '" + (_clientName == null ? String.Empty : _clientName.Replace("'", "''")) + "'"  ;   
					}

					SearchLogicClientApp searchLogicClientApp = new SearchLogicClientApp();
					searchLogicClientApp.SetSearchCriteria(new SearchLogicClientApp.ClientAppDataSet(this._backupDataSet.Tables["ClientAppObj"],finalExpr));
					// Items are added with DisplayMember "Name", and ToString of the selected item
					// is what goes into the search.
					searchLogicClientApp.ClientName = cbClient.SelectedItem.ToString();
									
					SetData(searchLogicClientApp);	
				}
				catch (Exception err)
				{
					AppMonitor.getInstance().logException(err);
					
					System.Windows.Forms.MessageBox.Show(	this,
						CDPLang.GetCDPLang().GetString("T1531","Unable to complete search."),
						System.Windows.Forms.Application.CompanyName,
						System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Stop);
					
					// Clears any partial results left after the error message.
					_resultsViewer.ClearResults(false);
				}
				finally
				{
					// Runs on success and on failure, so the controls disabled at the start of the
					// search are always turned back on.
					EnableNavigationPostSearch();
				}
			}

			private void btnReset_Click(object sender, System.EventArgs e)
			{
				// clear any and all results
					ClearResults();
				// reset the controls
					ResetControls();
				// enable the controls
					EnableControls();
			}

			private void ClearResults()
			{
				if (this._resultsViewer!=null)
				{
					this._resultsViewer.ClearResults(false);
				}
			}

			private void SetData(SearchLogicClientApp searchLogicClientApp)
			{
				this._resultsViewer.SetData(searchLogicClientApp);
			}

			public void RefreshData()
			{
				// Forces a fresh load from the next Activate call.
				this._backupDataSet = null;
			}

			private void CriteriaViewerClientApp_ParentChanged(object sender, System.EventArgs e)
			{
				if (Parent!=null)
				{
					// Fills the new parent whenever the control is placed in one.
					this.Dock = DockStyle.Fill;
				}
			}
	}
}
