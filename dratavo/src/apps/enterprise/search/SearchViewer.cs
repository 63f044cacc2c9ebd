/*
 * A Windows Forms control lays out a two-button toolbar above a left criteria panel and a right
 * results panel, with a splitter between the panels. At construction it reads the admin flag and,
 * outside admin mode, the client name. It then builds one search-type picker, one results viewer
 * and three criteria viewers, which all share that results viewer. Choosing a search type swaps
 * the picker out of the left panel for the matching criteria viewer. Back clears the results and
 * restores the picker. Refresh clears the results and reloads the criteria viewer named by the
 * picker's current SearchType.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

using dratavo.app.ui;
using dratavo.arch.lang;
using dratavo.app.connection.manager;

namespace dratavo.apps.enterprise.search
{
	/// <summary>
	/// User control that hosts the search type selection, the search criteria and the search results.
	/// </summary>
	public class SearchViewer : System.Windows.Forms.UserControl
	{
		#region Design

        /// <summary>
        /// Container owned by this control; the toolbar image list is registered in it, and Dispose
        /// releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel pnlCriteria;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel pnlResultsOuter;
		private System.Windows.Forms.Panel pnlResults;
		private System.Windows.Forms.ToolBarButton tbbBack;
		private System.Windows.Forms.ToolBarButton tbbRefresh;
		private System.Windows.Forms.ImageList mNavBarImageList;
		private System.Windows.Forms.ToolBar mNavBar;

		#endregion

		/// <summary>
		/// Child viewers are created once in InitControls and reused; the Show and Hide methods
		/// move them in and out of the panels instead of rebuilding them.
		/// </summary>
		private SearchTypeViewer _searchTypeViewer;
		private CriteriaViewerClientApp _criteriaViewerClientApp;
		private CriteriaViewerServerApp _criteriaViewerServerApp;
		private CriteriaViewerFile _criteriaViewerFile;
		private ResultsViewer _resultsViewer;

		/// <summary>
		/// Read once at construction and copied to the results viewer; _clientName stays empty in
		/// admin mode.
		/// </summary>
		bool  _adminMode = false;
		string _clientName =  string.Empty; 
	

		#region Constructors and Destructors

		public SearchViewer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// InitControls must run after InitializeComponent because it adds children to panels
			// created there, and InitLang then replaces the designer's button captions.
			InitControls();
			InitLang();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed children are released only on an explicit Dispose, not on the finalizer
			// path.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitLang()
		{
			try
			{
				// Each lookup passes a key and the English fallback text; any exception is logged
				// and leaves the designer captions in place.
				CDPLang lang = CDPLang.GetCDPLang();

				tbbBack.Text = lang.GetString("T1447", "Back");
				tbbRefresh.Text = lang.GetString("T1151", "Refresh");
			}
			catch (Exception e)
			{
				AppMonitor.getInstance().logException(e);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SearchViewer));
			this.mNavBar = new System.Windows.Forms.ToolBar();
			this.tbbBack = new System.Windows.Forms.ToolBarButton();
			this.tbbRefresh = new System.Windows.Forms.ToolBarButton();
			this.mNavBarImageList = new System.Windows.Forms.ImageList(this.components);
			this.pnlCriteria = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.pnlResultsOuter = new System.Windows.Forms.Panel();
			this.pnlResults = new System.Windows.Forms.Panel();
			this.pnlResultsOuter.SuspendLayout();
			this.SuspendLayout();
			// 
			// mNavBar
			// 
			this.mNavBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.tbbBack,
																					   this.tbbRefresh});
			this.mNavBar.DropDownArrows = true;
			this.mNavBar.ImageList = this.mNavBarImageList;
			this.mNavBar.Location = new System.Drawing.Point(0, 0);
			this.mNavBar.Name = "mNavBar";
			this.mNavBar.ShowToolTips = true;
			this.mNavBar.Size = new System.Drawing.Size(632, 28);
			this.mNavBar.TabIndex = 94;
			this.mNavBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.mNavBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.mNavBar_ButtonClick);
			// 
			// tbbBack
			// 
			this.tbbBack.ImageIndex = 0;
			this.tbbBack.Text = "Back";
			// 
			// tbbRefresh
			// 
			this.tbbRefresh.ImageIndex = 1;
			this.tbbRefresh.Text = "Refresh";
			// 
			// mNavBarImageList
			// 
			this.mNavBarImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mNavBarImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.mNavBarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mNavBarImageList.ImageStream")));
			this.mNavBarImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// pnlCriteria
			// 
			this.pnlCriteria.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.pnlCriteria.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlCriteria.DockPadding.All = 2;
			this.pnlCriteria.Location = new System.Drawing.Point(0, 28);
			this.pnlCriteria.Name = "pnlCriteria";
			this.pnlCriteria.Size = new System.Drawing.Size(248, 436);
			this.pnlCriteria.TabIndex = 95;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(248, 28);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 436);
			this.splitter1.TabIndex = 97;
			this.splitter1.TabStop = false;
			// 
			// pnlResultsOuter
			// 
			this.pnlResultsOuter.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.pnlResultsOuter.Controls.Add(this.pnlResults);
			this.pnlResultsOuter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlResultsOuter.DockPadding.All = 2;
			this.pnlResultsOuter.Location = new System.Drawing.Point(251, 28);
			this.pnlResultsOuter.Name = "pnlResultsOuter";
			this.pnlResultsOuter.Size = new System.Drawing.Size(381, 436);
			this.pnlResultsOuter.TabIndex = 98;
			// 
			// pnlResults
			// 
			this.pnlResults.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlResults.Location = new System.Drawing.Point(2, 2);
			this.pnlResults.Name = "pnlResults";
			this.pnlResults.Size = new System.Drawing.Size(377, 432);
			this.pnlResults.TabIndex = 0;
			// 
			// SearchViewer
			// 
			this.Controls.Add(this.pnlResultsOuter);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.pnlCriteria);
			this.Controls.Add(this.mNavBar);
			this.Name = "SearchViewer";
			this.Size = new System.Drawing.Size(632, 464);
			this.pnlResultsOuter.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		
		/// <summary>
		/// Forwards focus to the picker, and does nothing if the picker has not been created yet.
		/// </summary>
		public void SetControlFocus()
		{
			if(_searchTypeViewer != null)
			{
				_searchTypeViewer.SetControlFocus();
			}
		}

		


		#region Page Load

		private void InitControls()
		{
			// Makes the control fill whatever container it is later placed into.
			this.ParentChanged += new EventHandler(SearchViewer_ParentChanged);

			

			// cache connection info.
			this._adminMode = AppMonitor.getInstance().isAdminClient();
			if (!this._adminMode)
				_clientName = DratavoConnectionManager.GetConnection().GetClientName();

			// create search type viewer.
			_searchTypeViewer = new SearchTypeViewer();

			// create result viewer.
			_resultsViewer = new ResultsViewer();

			// create criteria viewer.
			_criteriaViewerFile = new CriteriaViewerFile(_resultsViewer);
			// Each criteria viewer receives the shared results viewer here and again through its
			// ResultsViewer property below.
			_criteriaViewerServerApp = new CriteriaViewerServerApp(_resultsViewer);
			_criteriaViewerClientApp = new CriteriaViewerClientApp(_resultsViewer);


			// Add event handlers.
			_searchTypeViewer.SearchTypeSelected += new SearchTypeSelectedEventHandler(this._searchTypeViewer_SearchTypeSelected);
			

			// Assign connection info.
			this._resultsViewer.AdminMode = this._adminMode;
			this._resultsViewer.ClientName = this._clientName;

			this._criteriaViewerClientApp.ResultsViewer = this._resultsViewer;
			this._criteriaViewerServerApp.ResultsViewer = this._resultsViewer;
			this._criteriaViewerFile.ResultsViewer = this._resultsViewer;

			

			// Initial state: picker on the left, results on the right, toolbar buttons disabled.
			this.ShowSearchTypeViewer();
			this.ShowResultsViewer();
		}

		public void Reset()
		{
			// Criteria viewers are removed before the picker is added, so the left panel ends up
			// holding only the picker.
			this.HideCriteriaViewerAny();
			this.ShowSearchTypeViewer();

			this._resultsViewer.ClearResults(true);
		}

		#endregion

		#region Show/Hide Sub-control

		private void ShowSearchTypeViewer()
		{
			this.pnlCriteria.Controls.Add(this._searchTypeViewer);

			// With only the picker shown there is nothing to go back from or refresh.
			this.tbbBack.Enabled = false;
			this.tbbRefresh.Enabled = false;
		}
		
		private void ShowResultsViewer()
		{
			this.pnlResults.Controls.Add(this._resultsViewer);
		}

		private void ShowCriteriaViewerFile()
		{
			this.pnlCriteria.Controls.Add(this._criteriaViewerFile);
			this._criteriaViewerFile.Activate();

			// Back and Refresh become usable once a criteria viewer is on screen.
			this.tbbBack.Enabled = true;
			this.tbbRefresh.Enabled = true;
		}

		private void ShowCriteriaViewerServerApp()
		{
			this.pnlCriteria.Controls.Add(this._criteriaViewerServerApp);
			this._criteriaViewerServerApp.Activate();

			this.tbbBack.Enabled = true;
			this.tbbRefresh.Enabled = true;
		}

		private void ShowCriteriaViewerClientApp()
		{
			this.pnlCriteria.Controls.Add(this._criteriaViewerClientApp);
			this._criteriaViewerClientApp.Activate();

			this.tbbBack.Enabled = true;
			this.tbbRefresh.Enabled = true;
		}

		private void HideSearchTypeViewer()
		{

			// The Contains guard turns a hide into a no-op when the viewer is absent, which lets
			// HideCriteriaViewerAny call all three hide methods blindly.
			if (this.pnlCriteria.Controls.Contains(this._searchTypeViewer))
			{
				this.pnlCriteria.Controls.Remove(this._searchTypeViewer);
			}
		}

		private void HideResultsViewer()
		{
			if (this.pnlResults.Controls.Contains(this._resultsViewer))
			{
				this.pnlResults.Controls.Remove(this._resultsViewer);
			}
		}

		private void HideCriteriaViewerAny()
		{
			this.HideCriteriaViewerClientApp();
			this.HideCriteriaViewerFile();
			this.HideCriteriaViewerServerApp();
		}

		private void HideCriteriaViewerFile()
		{
			if (this.pnlCriteria.Controls.Contains(this._criteriaViewerFile))
			{
				this.pnlCriteria.Controls.Remove(this._criteriaViewerFile);
			}
		}

		private void HideCriteriaViewerServerApp()
		{
			if (this.pnlCriteria.Controls.Contains(this._criteriaViewerServerApp))
			{
				this.pnlCriteria.Controls.Remove(this._criteriaViewerServerApp);
			}
		}

		private void HideCriteriaViewerClientApp()
		{
			if (this.pnlCriteria.Controls.Contains(this._criteriaViewerClientApp))
			{
				this.pnlCriteria.Controls.Remove(this._criteriaViewerClientApp);
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The picker is removed before the chosen viewer is added; for a SearchType outside the
		/// three cases it is still removed and nothing replaces it.
		/// </summary>
		private void _searchTypeViewer_SearchTypeSelected(object o, SearchTypeSelectedEventArgs e)
		{
			this.HideSearchTypeViewer();

			switch(e.SearchType)
			{
				case SearchType.File:

					this.ShowCriteriaViewerFile();
					break;

				case SearchType.ServerApp:

					this.ShowCriteriaViewerServerApp();
					break;

				case SearchType.ClientApp:

					this.ShowCriteriaViewerClientApp();
					break;

				default:
					break;
			}
		}

		#endregion

		#region Form Handlers

		

		private void SearchViewer_ParentChanged(object sender, EventArgs e)
		{
			// Docking is applied only when the control is attached, and is left unchanged when it
			// is detached.
			if (this.Parent != null)
			{
				this.Dock = DockStyle.Fill;
			}
		}

		#endregion

		#region ToolBar

		private void mNavBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Buttons are identified by their position in Buttons, which follows the AddRange
			// order: 0 is Back and 1 is Refresh; any other index is ignored.
			int inx = mNavBar.Buttons.IndexOf(e.Button);

			switch(inx)
			{
				case 0 :
					//Back
					BackClick();
					break;
				case 1 :
					//Refresh
					RefreshClick();
					break;
			
			}
		}


		private void BackClick()
		{
			this._resultsViewer.ClearResults(true);

			this.HideCriteriaViewerAny();
			this.ShowSearchTypeViewer();
		}

		/// <summary>
		/// Clears the old results, then picks the viewer from the picker's remembered SearchType
		/// rather than from what the panel shows, reloads its data and activates it again.
		/// </summary>
		private void RefreshClick()
		{
			this._resultsViewer.ClearResults(true);

			switch(this._searchTypeViewer.SearchType)
			{
				case SearchType.File:
					this._criteriaViewerFile.RefreshData();
					this._criteriaViewerFile.Activate();
					break;

				case SearchType.ServerApp:
					this._criteriaViewerServerApp.RefreshData();
					this._criteriaViewerServerApp.Activate();
					break;

				case SearchType.ClientApp:
					this._criteriaViewerClientApp.RefreshData();
					this._criteriaViewerClientApp.Activate();
					break;

				default:
					break;
			}
		}

		#endregion
	}
}
