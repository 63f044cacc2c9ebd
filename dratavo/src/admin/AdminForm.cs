/*
 * Window of the administration client in which a toolbar and a main menu switch one detail panel
 * between several views: a status view, an alert view, agent and policy explorers, and search,
 * reporting and application viewers. The View menu items replay a toolbar click, so both paths go
 * through one handler. That handler first drops cached viewers if the connected server changed,
 * then marks the pressed button, retitles the window and swaps the panel. run hides the run panel
 * and the menus, getRunPanel later shows the panel with the status view and the menus, and
 * getNetworkControl hides the menus again. The other menu items call static commands or open
 * dialogs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using dratavo.arch.explorer;

namespace dratavo.admin
{
	/// <summary>
	/// Extends the application form base: run, getRunPanel, getNetworkControl and
	/// getApplicationName override its hooks, and mNetworkConnectionControl and start come from it.
	/// </summary>
	public class AdminForm : dratavo.application.AppForm
	{
		#region Data Section
		private System.Windows.Forms.Panel mRunPanel;
		private System.Windows.Forms.Panel mToolBarPanel;
		private System.Windows.Forms.ToolBar mToolBar;
		private System.Windows.Forms.ImageList mImageList;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel mStatusBarPanel;
		private System.Windows.Forms.Panel mDetailPanel;
		private System.Windows.Forms.MainMenu mMainMenu;
		private System.Windows.Forms.ToolBarButton tbbStatus;
		private System.Windows.Forms.ToolBarButton tbbPolicies;
		private System.Windows.Forms.ToolBarButton tbbSearch;
		private System.Windows.Forms.MenuItem mFileMenuItem;
		private System.Windows.Forms.MenuItem mExitMenuItem;
		private System.Windows.Forms.MenuItem mEditMenuItem;
		private System.Windows.Forms.MenuItem mDefaultPolicyMenuItem;
		private System.Windows.Forms.MenuItem mAdministratorSettingsMenuItem;
		private System.Windows.Forms.MenuItem mEncryptionSettingsMenuItem;
		private System.Windows.Forms.MenuItem mViewMenuItem;
		private System.Windows.Forms.MenuItem mStatusMenuItem;
		private System.Windows.Forms.MenuItem mPoliciesMenuItem;
		private System.Windows.Forms.MenuItem mSearchMenuItem;
		private System.Windows.Forms.MenuItem mReportsMenuItem;
		private System.Windows.Forms.MenuItem mToolsMenuItem;
		private System.Windows.Forms.MenuItem mChangeApplianceMenuItem;
		private System.Windows.Forms.MenuItem mCheckForUpdatesMenuItem;
		private System.Windows.Forms.ToolBarButton tbbReporting;
		private System.Windows.Forms.ToolBarButton tbbAppBackup;
		private System.Windows.Forms.MenuItem mAlertsMenuItem;
		private System.Windows.Forms.MenuItem mAppBackupMenuItem;
		private System.Windows.Forms.ToolBarButton tbbSeparator1;
		private System.Windows.Forms.ToolBarButton tbbSeparator2;
		private System.Windows.Forms.ToolBarButton tbbAlerts;

		/// <summary>
		/// Created on first use by statusClick and kept for the life of the form, even across a
		/// server change.
		/// </summary>
		private dratavo.client.AdminStatusExplorerControl		mAdminStatusControl = null;
		private dratavo.app.ui.AlertControl					mAlertControl = null;
		/// <summary>
		/// Cached viewers are created on first use and set back to null by CheckServerChanged when
		/// the server name changes, so the next click builds fresh ones.
		/// </summary>
		private dratavo.apps.enterprise.search.SearchViewer	mSearchViewer = null;
		private dratavo.apps.enterprise.reporting.ReportViewer mReportViewer = null;
		private dratavo.apps.enterprise.appbackup.AppBackupViewer	mAppBackupViewer = null;
		/// <summary>
		/// Both controllers are created once in the constructor, and each click gives them a fresh
		/// start view.
		/// </summary>
		private ExplorerController							mPolicyController;
		private ExplorerController							mClientsController;
		private System.Windows.Forms.ToolBarButton tbbSeparator3;
		private System.Windows.Forms.ToolBarButton tbbTester;
		private System.Windows.Forms.MenuItem mAgentsMenuItem;
		private System.Windows.Forms.ToolBarButton tbbAgents;
		private System.Windows.Forms.MenuItem mHelpAboutMenuItem;
		private System.Windows.Forms.MenuItem mOffsiteConnectionMenuItem;
		private System.Windows.Forms.MenuItem mHelpMenuItem;
		private System.Windows.Forms.MenuItem mHelpCDPHelpMenuItem;
		private System.Windows.Forms.MenuItem mHelpCDPDownloadsMenuItem;
		private System.Windows.Forms.MenuItem mHelpSeparator1MenuItem;
		private System.Windows.Forms.ToolBarButton tbbHelp;
		private System.Windows.Forms.ToolBarButton tbbSeparator4;
		private System.Windows.Forms.MenuItem mMailServerSettingsMenuItem;

		/// <summary>
		/// Localized product label, read once in the constructor and used both as the plain window
		/// title and as the prefix of every title built by getClientLabel.
		/// </summary>
		private string ADMIN_LABEL;

		/// <summary>
		/// Server name the cached viewers belong to. It starts empty, so the first toolbar click
		/// with any non-empty server name records it.
		/// </summary>
		private string mServerName = string.Empty;

		#endregion

		#region Constructor Section
		public AdminForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The controllers must exist before any toolbar click, because agentClick and
			// policyClick use them without a null check.
			mClientsController = new ExplorerController( new ClientsControl() );
			mPolicyController = new ExplorerController( new PoliciesControl() );
			mOffsiteConnectionMenuItem.Visible = dratavo.app.ui.AppMonitor.IsShowPortMode();
			ADMIN_LABEL = dratavo.arch.lang.CDPLang.GetCDPLang().GetString("T1084", "Enterprise Manager" );
			// InitLang overwrites the designer texts, including the window title, which run and
			// getRunPanel later replace with titles based on ADMIN_LABEL.
			InitLang();
		}

		#endregion

		#region Public Methods Section

		/// <summary>
		/// Prepares the form for connecting: the run panel is hidden and taken out of the form's
		/// controls and the menus are hidden, so neither shows until getRunPanel hands the panel
		/// back.
		/// </summary>
		public override void run()
		{
			PrepTester();
			Text = ADMIN_LABEL;
			// The flag is set before start is called, so it is already in place for whatever start
			// does.
			dratavo.app.connection.manager.DratavoConnectionManager.IsSecuredConnection = true;
			mNetworkConnectionControl = new dratavo.app.ui.AdminNetworkConnectionControl();
			mRunPanel.Visible = false;
			Controls.Remove( mRunPanel );
			setMenuState( false );
			start();
		}

		/// <summary>
		/// Both progress hooks are left empty, so no progress is shown by this form.
		/// </summary>
		public override void startProgress()
		{
		}

		public override void endProgress()
		{
		}
		
		/// <summary>
		/// Makes the run panel ready for the caller to host. It is docked to fill and made visible,
		/// shows the status view with only the Status button pushed, is titled with the localized
		/// Home label, and has the menus shown again.
		/// </summary>
		public override System.Windows.Forms.Panel getRunPanel()
		{    
			Text = ADMIN_LABEL;
			mRunPanel.Dock = DockStyle.Fill;
			mRunPanel.Visible = true;
			statusClick();
			Text = getClientLabel( dratavo.arch.lang.CDPLang.GetCDPLang().GetString("T1085", "Home" ) );
			#region Button Pushed
			// Starts at 1 because button 0, Status, is pushed right after the loop.
			for( int i = 1; i < mToolBar.Buttons.Count; i++ )
			{
				mToolBar.Buttons[ i ].Pushed = false;
			}
			mToolBar.Buttons[ 0 ].Pushed = true;
			#endregion
			setMenuState( true );
			return mRunPanel;
		}

		/// <summary>
		/// Initializes the network control created in run and hides the menus before returning it.
		/// </summary>
		public override dratavo.app.ui.INetworkConnectionControl getNetworkControl()
		{
			Text = ADMIN_LABEL;
			mNetworkConnectionControl.initialize();
			setMenuState( false );
			return mNetworkConnectionControl;
		}

		#endregion Public Methods Section

		#region Set Menu State
		/// <summary>
		/// Only the five top-level menus are toggled here; submenu items keep their own Visible
		/// value.
		/// </summary>
		public void setMenuState( bool aVisibleState )
		{
			for( int i = 0; i < mMainMenu.MenuItems.Count; i++ )
			{
				MenuItem menu = mMainMenu.MenuItems[ i ];
				menu.Visible = aVisibleState;
			}
			// Under Mono a menu's Visible is passed on to its items: the one the constructor
			// hides is hidden again.
			mOffsiteConnectionMenuItem.Visible = dratavo.app.ui.AppMonitor.IsShowPortMode();
		}
		#endregion

		#region Method Control
		/// <summary>
		/// The tester button and its separator start hidden from the designer and are shown only in
		/// tester mode; nothing here hides them again.
		/// </summary>
		private void PrepTester()
		{
			if( dratavo.app.ui.AppMonitor.IsTesterMode() )
			{
				tbbSeparator4.Visible = true;
				tbbTester.Visible = true;
			}
		}
		#endregion

		#region OnButtonClick - Select which button from the main toolBar

		/// <summary>
		/// Single dispatcher for toolbar and View menu clicks. Indices are positions in the button
		/// list built by InitializeComponent, separators included: 0 Status, 2 Agents, 3
		/// Applications, 4 Policies, 6 Search, 7 Reporting, 8 Alerts, 10 Help, 12 Tester.
		/// Reordering or adding buttons therefore means updating both switches.
		/// </summary>
		private void mToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Runs first so that a changed server drops the cached viewers before the chosen view
			// is shown.
			CheckServerChanged();
			int index = mToolBar.Buttons.IndexOf( e.Button );
			#region Button Pushed
			switch( index )
			{
				// Help and Tester open something outside the detail panel, so they leave the
				// pushed button and the window title as they were.
				case 10:
				case 12:
					break;
				default:
					for( int i = 0; i < mToolBar.Buttons.Count; i++ )
					{
						// Exactly one button stays pushed. For example, clicking Search (index 6)
						// unpushes Status and pushes button 6.
						mToolBar.Buttons[ i ].Pushed = (( i == index ) ? true : false );
					}
					// The title uses the button's current text, which InitLang has localized.
					Text = getClientLabel( mToolBar.Buttons[ index ].Text );
					break;
			}
			#endregion
			switch( index )
			{
				case 0 :
					statusClick();
					break;
				case 2:
					agentClick();
					break;
				case 3:
					appBackupClick();
					break;
				case 4 :
					policyClick();
					break;
				case 6 :
					searchClick();
					break;
				case 7:
					reportingClick();
					break;
				case 8:
					alertClick();
					break;
				case 10:
					helpClick();
					break;
				case 12:
					testerClick();
					break;
			}
		}
		#endregion OnButtonClick - Select which button from the main toolBar 

		#region Check Control Changed
		/// <summary>
		/// Compares against the live connection's server name. Only the search, application and
		/// report viewers are dropped, and each is rebuilt lazily on its next click.
		/// </summary>
		private void CheckServerChanged()
		{
			if( mServerName != dratavo.app.connection.manager.DratavoConnectionManager.GetConnection().ServerName )
			{
				mSearchViewer = null;
				mAppBackupViewer = null;
				mReportViewer = null;
				mServerName = dratavo.app.connection.manager.DratavoConnectionManager.GetConnection().ServerName;
			}
		}
		#endregion

		#region Get Client VersionNumber & Label
		public override string getApplicationName()
		{
			return ADMIN_LABEL;
		}

		/// <summary>
		/// For example, label Enterprise Manager, server description srv1 and button Search give
		/// Enterprise Manager [ srv1 ]  [ Search ], with two spaces between the bracket groups.
		/// </summary>
		private string getClientLabel( string aButton )
		{
			return ADMIN_LABEL
						+ " [ "
						+ dratavo.app.ui.AppMonitor.getInstance().getServerDescription()
						+ " ]  [ "
						+ aButton
						+ " ]";
		}
		#endregion

		#region statusClick - Displays the status of Dratavo Status control
		/// <summary>
		/// Shows the status control in the detail panel. The first call creates it and puts it
		/// alone in the panel, and later calls put it back only if another view is first.
		/// initialize runs at the end of every call, so status is refreshed each time it is shown,
		/// and a control that is swapped back is initialized twice.
		/// </summary>
		private void statusClick()
		{
			if( mAdminStatusControl == null )
			{
				mAdminStatusControl = new dratavo.client.AdminStatusExplorerControl();
				mAdminStatusControl.Dock = DockStyle.Fill;
				mDetailPanel.Controls.Clear();
				mDetailPanel.Controls.Add( mAdminStatusControl );
			}
 			if( mDetailPanel.Controls.Count > 0 )
			{
				if( !mDetailPanel.Controls[ 0 ].Equals( mAdminStatusControl ) )
				{
					mDetailPanel.Controls.Clear();
					mAdminStatusControl.initialize();
					mDetailPanel.Controls.Add( mAdminStatusControl );
				}
			}

			mAdminStatusControl.initialize();
			mAdminStatusControl.setControlFocus();
		}
		#endregion

		#region alertClick - Displays the alerts of Dratavo AlertControl
		/// <summary>
		/// Same pattern as statusClick for the alert control: created once, put back if another
		/// view is first, then initialized and focused on every call.
		/// </summary>
		private void alertClick()
		{
			if( mAlertControl == null )
			{
				mAlertControl = new dratavo.app.ui.AlertControl();
				mAlertControl.Dock = DockStyle.Fill;
				mDetailPanel.Controls.Clear();
				mDetailPanel.Controls.Add( mAlertControl );
			}
 			if( mDetailPanel.Controls.Count > 0 )
			{
				if( !mDetailPanel.Controls[ 0 ].Equals( mAlertControl ) )
				{
					mDetailPanel.Controls.Clear();
					mAlertControl.initialize();
					mDetailPanel.Controls.Add( mAlertControl );
				}
			}

			mAlertControl.initialize();
			mAlertControl.setControlFocus();
		}
		#endregion

		#region agentClick
		/// <summary>
		/// Gives the clients controller a new start view on every click, so the explorer starts
		/// over. start runs before setControl places the view, and focus moves to the list view
		/// last.
		/// </summary>
		private void agentClick()
		{
			mClientsController.setStartPoint( new ClientsView( null ) );
			System.Windows.Forms.Control view = mClientsController.getView().getUI();
			view.Dock = DockStyle.Fill;
			mClientsController.start();
			setControl( view );
			mClientsController.getListView().Focus();
		}
		#endregion

		#region policyClick
		/// <summary>
		/// Same sequence as agentClick, driven by the policy controller.
		/// </summary>
		private void policyClick()
		{
			mPolicyController.setStartPoint( new PoliciesView( null ) );
			System.Windows.Forms.Control view = mPolicyController.getView().getUI();
			view.Dock = DockStyle.Fill;
			mPolicyController.start();
			setControl( view );
			mPolicyController.getListView().Focus();
		}
		#endregion

		#region reportingClick
		/// <summary>
		/// The report viewer keeps its state between visits; only a server change seen by
		/// CheckServerChanged leads to a new one.
		/// </summary>
		private void reportingClick()
		{
			if( mReportViewer == null )
			{
				mReportViewer = new dratavo.apps.enterprise.reporting.ReportViewer();
			}
			setControl( mReportViewer );
			mReportViewer.SetControlFocus();
		}
		#endregion reportingClick

		#region searchClick
		/// <summary>
		/// Unlike the report and application viewers, a reused search viewer is Reset, so each
		/// visit starts from a fresh search.
		/// </summary>
		private void searchClick()
		{
			if( mSearchViewer == null )
			{
				mSearchViewer = new dratavo.apps.enterprise.search.SearchViewer();
			}
			else
			{
				mSearchViewer.Reset();
			}
			setControl( mSearchViewer );
			mSearchViewer.SetControlFocus();
		}
		#endregion searchClick

		#region appBackupClick
		/// <summary>
		/// Created lazily and then reused as it is until a server change.
		/// </summary>
		private void appBackupClick()
		{
			if( mAppBackupViewer == null )
			{
				mAppBackupViewer = new dratavo.apps.enterprise.appbackup.AppBackupViewer();
			}
			setControl( mAppBackupViewer );
			mAppBackupViewer.SetControlFocus();
		}
		#endregion appBackupClick

		#region helpClick
		private void helpClick()
		{
			dratavo.app.ui.AppCommand.OpenWebHelp();
		}
		#endregion helpClick

		#region testerClick
		/// <summary>
		/// Opens a new non-modal tester window on each click, and the form keeps no reference to
		/// it.
		/// </summary>
		private void testerClick()
		{
			dratavo.tester.TesterForm form = new dratavo.tester.TesterForm();
			form.Show();
		}
		#endregion testerClick

		#region setControl
		/// <summary>
		/// Keeps at most one view in the detail panel. If the given control is already first it is
		/// left alone, which avoids removing and re-adding it; otherwise the panel is emptied and
		/// the control is added.
		/// </summary>
		private void setControl( System.Windows.Forms.Control control )
		{
			if( mDetailPanel.Controls.Count > 0 )
			{
				if( !mDetailPanel.Controls[ 0 ].Equals( control ) )
				{
					mDetailPanel.Controls.Clear();
					mDetailPanel.Controls.Add( control );
				}
			}
			else
			{
				mDetailPanel.Controls.Clear();
				mDetailPanel.Controls.Add( control );
			}
		}
		#endregion

		#region Disposed
		/// <summary>
		/// Only the designer container, which owns the image list, is disposed here; the base call
		/// handles the rest.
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
		#endregion

		/// <summary>
		/// Replaces the designer texts of the toolbar buttons, the menus and the window title with
		/// strings looked up by key, each passed together with its English text. An exception is
		/// logged and skips the remaining assignments, so those items keep their designer texts.
		/// </summary>
		private void InitLang()
		{
			try
			{ 
				dratavo.arch.lang.CDPLang lang = dratavo.arch.lang.CDPLang.GetCDPLang();
				tbbStatus.Text = lang.GetString("T1009", "Status" );
				tbbAgents.Text = lang.GetString("T1086", "Agents" );
				tbbAppBackup.Text = lang.GetString("T1011", "Applications" );
				tbbPolicies.Text = lang.GetString("T1265", "Policies" );
				tbbSearch.Text = lang.GetString("T1013", "Search" );
				tbbReporting.Text = lang.GetString("T1088", "Reporting" );
				tbbAlerts.Text = lang.GetString("T1089", "Alerts" );
				tbbHelp.Text = lang.GetString("T1014", "Help" );

				mFileMenuItem.Text = lang.GetString("T1015", "&File" );
				mExitMenuItem.Text = lang.GetString("T1016", "E&xit" );
				mEditMenuItem.Text = lang.GetString("T1090", "&Edit" );
				mDefaultPolicyMenuItem.Text = lang.GetString("T1091", "&Default Policy" );
				mAdministratorSettingsMenuItem.Text = lang.GetString("T1092", "&Administrative Settings" );
				mEncryptionSettingsMenuItem.Text = lang.GetString("T1093", "&Encryption Settings" );
				mViewMenuItem.Text = lang.GetString("T1094", "&View" );
				mStatusMenuItem.Text = lang.GetString("T1018", "&Status" );
				mAgentsMenuItem.Text = lang.GetString("T1095", "A&gents" );
				mPoliciesMenuItem.Text = lang.GetString("T1096", "&Policies" );
				mAppBackupMenuItem.Text = lang.GetString("T1020", "&Applications" );
				mSearchMenuItem.Text = lang.GetString("T1097", "S&earch" );
				mReportsMenuItem.Text = lang.GetString("T1098", "&Reports" );
				mAlertsMenuItem.Text = lang.GetString("T1099", "Aler&ts" );
				mToolsMenuItem.Text = lang.GetString("T1023", "&Tools" );
				mMailServerSettingsMenuItem.Text = lang.GetString("T1687", "&Mail Server Settings" );
				mChangeApplianceMenuItem.Text = lang.GetString("T1024", "Change &Appliance" );
				mCheckForUpdatesMenuItem.Text = lang.GetString("T1025", "Check for &Updates" );
				mOffsiteConnectionMenuItem.Text = lang.GetString("T1100", "Set &Offsite Connection" );
				mHelpMenuItem.Text = lang.GetString("T1026", "&Help" );
				mHelpCDPHelpMenuItem.Text = lang.GetString("T1027", "CDP &Help" );
				mHelpCDPDownloadsMenuItem.Text = lang.GetString("T1101", "CDP &Downloads" );
				mHelpAboutMenuItem.Text = lang.GetString("T1028", "&About" );
				Text = lang.GetString("T1102", "PritaVio Enterprise Manager" );
			}
			catch( Exception ee )
			{
				dratavo.app.ui.AppMonitor.getInstance().logException( ee );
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AdminForm));
			this.mRunPanel = new System.Windows.Forms.Panel();
			this.mDetailPanel = new System.Windows.Forms.Panel();
			this.mStatusBarPanel = new System.Windows.Forms.Panel();
			this.mToolBarPanel = new System.Windows.Forms.Panel();
			this.mToolBar = new System.Windows.Forms.ToolBar();
			this.tbbStatus = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator1 = new System.Windows.Forms.ToolBarButton();
			this.tbbAgents = new System.Windows.Forms.ToolBarButton();
			this.tbbAppBackup = new System.Windows.Forms.ToolBarButton();
			this.tbbPolicies = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator2 = new System.Windows.Forms.ToolBarButton();
			this.tbbSearch = new System.Windows.Forms.ToolBarButton();
			this.tbbReporting = new System.Windows.Forms.ToolBarButton();
			this.tbbAlerts = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator3 = new System.Windows.Forms.ToolBarButton();
			this.tbbHelp = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator4 = new System.Windows.Forms.ToolBarButton();
			this.tbbTester = new System.Windows.Forms.ToolBarButton();
			this.mImageList = new System.Windows.Forms.ImageList(this.components);
			this.mMainMenu = new System.Windows.Forms.MainMenu();
			this.mFileMenuItem = new System.Windows.Forms.MenuItem();
			this.mExitMenuItem = new System.Windows.Forms.MenuItem();
			this.mEditMenuItem = new System.Windows.Forms.MenuItem();
			this.mDefaultPolicyMenuItem = new System.Windows.Forms.MenuItem();
			this.mAdministratorSettingsMenuItem = new System.Windows.Forms.MenuItem();
			this.mEncryptionSettingsMenuItem = new System.Windows.Forms.MenuItem();
			this.mViewMenuItem = new System.Windows.Forms.MenuItem();
			this.mStatusMenuItem = new System.Windows.Forms.MenuItem();
			this.mAgentsMenuItem = new System.Windows.Forms.MenuItem();
			this.mPoliciesMenuItem = new System.Windows.Forms.MenuItem();
			this.mAppBackupMenuItem = new System.Windows.Forms.MenuItem();
			this.mSearchMenuItem = new System.Windows.Forms.MenuItem();
			this.mReportsMenuItem = new System.Windows.Forms.MenuItem();
			this.mAlertsMenuItem = new System.Windows.Forms.MenuItem();
			this.mToolsMenuItem = new System.Windows.Forms.MenuItem();
			this.mChangeApplianceMenuItem = new System.Windows.Forms.MenuItem();
			this.mCheckForUpdatesMenuItem = new System.Windows.Forms.MenuItem();
			this.mOffsiteConnectionMenuItem = new System.Windows.Forms.MenuItem();
			this.mHelpMenuItem = new System.Windows.Forms.MenuItem();
			this.mHelpCDPHelpMenuItem = new System.Windows.Forms.MenuItem();
			this.mHelpCDPDownloadsMenuItem = new System.Windows.Forms.MenuItem();
			this.mHelpSeparator1MenuItem = new System.Windows.Forms.MenuItem();
			this.mHelpAboutMenuItem = new System.Windows.Forms.MenuItem();
			this.mMailServerSettingsMenuItem = new System.Windows.Forms.MenuItem();
			this.mRunPanel.SuspendLayout();
			this.mToolBarPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mRunPanel
			// 
			this.mRunPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.mDetailPanel,
																					this.mStatusBarPanel,
																					this.mToolBarPanel});
			this.mRunPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mRunPanel.Location = new System.Drawing.Point(0, 0);
			this.mRunPanel.Name = "mRunPanel";
			this.mRunPanel.Size = new System.Drawing.Size(790, 564);
			this.mRunPanel.TabIndex = 0;
			// 
			// mDetailPanel
			// 
			this.mDetailPanel.BackColor = System.Drawing.SystemColors.Control;
			this.mDetailPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDetailPanel.Location = new System.Drawing.Point(0, 48);
			this.mDetailPanel.Name = "mDetailPanel";
			this.mDetailPanel.Size = new System.Drawing.Size(790, 492);
			this.mDetailPanel.TabIndex = 84;
			// 
			// mStatusBarPanel
			// 
			this.mStatusBarPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.mStatusBarPanel.Location = new System.Drawing.Point(0, 540);
			this.mStatusBarPanel.Name = "mStatusBarPanel";
			this.mStatusBarPanel.Size = new System.Drawing.Size(790, 24);
			this.mStatusBarPanel.TabIndex = 83;
			// 
			// mToolBarPanel
			// 
			this.mToolBarPanel.BackColor = System.Drawing.SystemColors.Control;
			this.mToolBarPanel.Controls.Add(this.mToolBar);
			this.mToolBarPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mToolBarPanel.Location = new System.Drawing.Point(0, 0);
			this.mToolBarPanel.Name = "mToolBarPanel";
			this.mToolBarPanel.Size = new System.Drawing.Size(790, 48);
			this.mToolBarPanel.TabIndex = 81;
			// 
			// mToolBar
			// 
			this.mToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.mToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.tbbStatus,
																						this.tbbSeparator1,
																						this.tbbAgents,
																						this.tbbAppBackup,
																						this.tbbPolicies,
																						this.tbbSeparator2,
																						this.tbbSearch,
																						this.tbbReporting,
																						this.tbbAlerts,
																						this.tbbSeparator3,
																						this.tbbHelp,
																						this.tbbSeparator4,
																						this.tbbTester});
			this.mToolBar.ButtonSize = new System.Drawing.Size(1, 1);
			this.mToolBar.Divider = false;
			this.mToolBar.DropDownArrows = true;
			this.mToolBar.ImageList = this.mImageList;
			this.mToolBar.Location = new System.Drawing.Point(0, 0);
			this.mToolBar.Name = "mToolBar";
			this.mToolBar.ShowToolTips = true;
			this.mToolBar.Size = new System.Drawing.Size(790, 48);
			this.mToolBar.TabIndex = 80;
			this.mToolBar.Wrappable = false;
			this.mToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.mToolBar_ButtonClick);
			// 
			// tbbStatus
			// 
			this.tbbStatus.ImageIndex = 0;
			this.tbbStatus.Text = "Status";
			// 
			// tbbSeparator1
			// 
			this.tbbSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbAgents
			// 
			this.tbbAgents.ImageIndex = 1;
			this.tbbAgents.Text = "Agents";
			// 
			// tbbAppBackup
			// 
			this.tbbAppBackup.ImageIndex = 2;
			this.tbbAppBackup.Text = "Applications";
			// 
			// tbbPolicies
			// 
			this.tbbPolicies.ImageIndex = 3;
			this.tbbPolicies.Text = "Policies";
			// 
			// tbbSeparator2
			// 
			this.tbbSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbSearch
			// 
			this.tbbSearch.ImageIndex = 4;
			this.tbbSearch.Text = "Search";
			// 
			// tbbReporting
			// 
			this.tbbReporting.ImageIndex = 5;
			this.tbbReporting.Text = "Reporting";
			// 
			// tbbAlerts
			// 
			this.tbbAlerts.ImageIndex = 6;
			this.tbbAlerts.Text = "Alerts";
			// 
			// tbbSeparator3
			// 
			this.tbbSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbHelp
			// 
			this.tbbHelp.ImageIndex = 7;
			this.tbbHelp.Text = "Help";
			// 
			// tbbSeparator4
			// 
			this.tbbSeparator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.tbbSeparator4.Visible = false;
			// 
			// tbbTester
			// 
			this.tbbTester.ImageIndex = 0;
			this.tbbTester.Text = "Tester";
			this.tbbTester.Visible = false;
			// 
			// mImageList
			// 
			this.mImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mImageList.ImageSize = new System.Drawing.Size(24, 24);
			this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
			this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mMainMenu
			// 
			this.mMainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mFileMenuItem,
																					  this.mEditMenuItem,
																					  this.mViewMenuItem,
																					  this.mToolsMenuItem,
																					  this.mHelpMenuItem});
			// 
			// mFileMenuItem
			// 
			this.mFileMenuItem.Index = 0;
			this.mFileMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.mExitMenuItem});
			this.mFileMenuItem.Text = "&File";
			// 
			// mExitMenuItem
			// 
			this.mExitMenuItem.Index = 0;
			this.mExitMenuItem.Text = "E&xit";
			this.mExitMenuItem.Click += new System.EventHandler(this.mExitMenuItem_Click);
			// 
			// mEditMenuItem
			// 
			this.mEditMenuItem.Index = 1;
			this.mEditMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.mDefaultPolicyMenuItem,
																						  this.mAdministratorSettingsMenuItem,
																						  this.mEncryptionSettingsMenuItem,
																						  this.mMailServerSettingsMenuItem});
			this.mEditMenuItem.Text = "&Edit";
			// 
			// mDefaultPolicyMenuItem
			// 
			this.mDefaultPolicyMenuItem.Index = 0;
			this.mDefaultPolicyMenuItem.Text = "&Default Policy";
			this.mDefaultPolicyMenuItem.Click += new System.EventHandler(this.mDefaultPolicyMenuItem_Click);
			// 
			// mAdministratorSettingsMenuItem
			// 
			this.mAdministratorSettingsMenuItem.Index = 1;
			this.mAdministratorSettingsMenuItem.Text = "&Administrative Settings";
			this.mAdministratorSettingsMenuItem.Click += new System.EventHandler(this.mAdministratorSettingsMenuItem_Click);
			// 
			// mEncryptionSettingsMenuItem
			// 
			this.mEncryptionSettingsMenuItem.Index = 2;
			this.mEncryptionSettingsMenuItem.Text = "&Encryption Settings";
			this.mEncryptionSettingsMenuItem.Click += new System.EventHandler(this.mEncryptionSettingsMenuItem_Click);
			// 
			// mViewMenuItem
			// 
			this.mViewMenuItem.Index = 2;
			this.mViewMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.mStatusMenuItem,
																						  this.mAgentsMenuItem,
																						  this.mPoliciesMenuItem,
																						  this.mAppBackupMenuItem,
																						  this.mSearchMenuItem,
																						  this.mReportsMenuItem,
																						  this.mAlertsMenuItem});
			this.mViewMenuItem.Text = "&View";
			// 
			// mStatusMenuItem
			// 
			this.mStatusMenuItem.Index = 0;
			this.mStatusMenuItem.Text = "&Status";
			this.mStatusMenuItem.Click += new System.EventHandler(this.mStatusMenuItem_Click);
			// 
			// mAgentsMenuItem
			// 
			this.mAgentsMenuItem.Index = 1;
			this.mAgentsMenuItem.Text = "A&gents";
			this.mAgentsMenuItem.Click += new System.EventHandler(this.mClientsMenuItem_Click);
			// 
			// mPoliciesMenuItem
			// 
			this.mPoliciesMenuItem.Index = 2;
			this.mPoliciesMenuItem.Text = "&Policies";
			this.mPoliciesMenuItem.Click += new System.EventHandler(this.mPoliciesMenuItem_Click);
			// 
			// mAppBackupMenuItem
			// 
			this.mAppBackupMenuItem.Index = 3;
			this.mAppBackupMenuItem.Text = "&Applications";
			this.mAppBackupMenuItem.Click += new System.EventHandler(this.mAppBackupMenuItem_Click);
			// 
			// mSearchMenuItem
			// 
			this.mSearchMenuItem.Index = 4;
			this.mSearchMenuItem.Text = "S&earch";
			this.mSearchMenuItem.Click += new System.EventHandler(this.mSearchMenuItem_Click);
			// 
			// mReportsMenuItem
			// 
			this.mReportsMenuItem.Index = 5;
			this.mReportsMenuItem.Text = "&Reports";
			this.mReportsMenuItem.Click += new System.EventHandler(this.mReportsMenuItem_Click);
			// 
			// mAlertsMenuItem
			// 
			this.mAlertsMenuItem.Index = 6;
			this.mAlertsMenuItem.Text = "Aler&ts";
			this.mAlertsMenuItem.Click += new System.EventHandler(this.mAlertsMenuItem_Click);
			// 
			// mToolsMenuItem
			// 
			this.mToolsMenuItem.Index = 3;
			this.mToolsMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.mChangeApplianceMenuItem,
																						   this.mCheckForUpdatesMenuItem,
																						   this.mOffsiteConnectionMenuItem});
			this.mToolsMenuItem.Text = "&Tools";
			// 
			// mChangeApplianceMenuItem
			// 
			this.mChangeApplianceMenuItem.Index = 0;
			this.mChangeApplianceMenuItem.Text = "Change &Appliance";
			this.mChangeApplianceMenuItem.Click += new System.EventHandler(this.mChangeApplianceMenuItem_Click);
			// 
			// mCheckForUpdatesMenuItem
			// 
			this.mCheckForUpdatesMenuItem.Index = 1;
			this.mCheckForUpdatesMenuItem.Text = "Check for &Updates";
			this.mCheckForUpdatesMenuItem.Click += new System.EventHandler(this.mCheckForUpdatesMenuItem_Click);
			// 
			// mOffsiteConnectionMenuItem
			// 
			this.mOffsiteConnectionMenuItem.Index = 2;
			this.mOffsiteConnectionMenuItem.Text = "Set &Offsite Connection";
			this.mOffsiteConnectionMenuItem.Visible = false;
			this.mOffsiteConnectionMenuItem.Click += new System.EventHandler(this.mOffsiteConnectionMenuItem_Click);
			// 
			// mHelpMenuItem
			// 
			this.mHelpMenuItem.Index = 4;
			this.mHelpMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.mHelpCDPHelpMenuItem,
																						  this.mHelpCDPDownloadsMenuItem,
																						  this.mHelpSeparator1MenuItem,
																						  this.mHelpAboutMenuItem});
			this.mHelpMenuItem.Text = "&Help";
			// 
			// mHelpCDPHelpMenuItem
			// 
			this.mHelpCDPHelpMenuItem.Index = 0;
			this.mHelpCDPHelpMenuItem.Text = "CDP &Help";
			this.mHelpCDPHelpMenuItem.Click += new System.EventHandler(this.mHelpCDPHelpMenuItem_Click);
			// 
			// mHelpCDPDownloadsMenuItem
			// 
			this.mHelpCDPDownloadsMenuItem.Index = 1;
			this.mHelpCDPDownloadsMenuItem.Text = "CDP &Downloads";
			this.mHelpCDPDownloadsMenuItem.Click += new System.EventHandler(this.mHelpCDPDownloadsMenuItem_Click);
			// 
			// mHelpSeparator1MenuItem
			// 
			this.mHelpSeparator1MenuItem.Index = 2;
			this.mHelpSeparator1MenuItem.Text = "-";
			// 
			// mHelpAboutMenuItem
			// 
			this.mHelpAboutMenuItem.Index = 3;
			this.mHelpAboutMenuItem.Text = "&About";
			this.mHelpAboutMenuItem.Click += new System.EventHandler(this.mHelpAboutMenuItem_Click);
			// 
			// mMailServerSettingsMenuItem
			// 
			this.mMailServerSettingsMenuItem.Index = 3;
			this.mMailServerSettingsMenuItem.Text = "&Mail Server Settings";
			this.mMailServerSettingsMenuItem.Click += new System.EventHandler(this.mMailServerSettingsMenuItem_Click);
			// 
			// AdminForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Silver;
			this.ClientSize = new System.Drawing.Size(790, 564);
			this.Controls.Add(this.mRunPanel);
			this.Menu = this.mMainMenu;
			this.MinimumSize = new System.Drawing.Size(798, 598);
			this.Name = "AdminForm";
			this.Text = "PritaVio Enterprise Manager";
			this.mRunPanel.ResumeLayout(false);
			this.mToolBarPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		#region That Why I create this event
		/// <summary>
		/// The Tools and Edit handlers delegate to static commands; only mail settings and About
		/// open forms directly here.
		/// </summary>
		private void mCheckForUpdatesMenuItem_Click(object sender, System.EventArgs e)
		{
			dratavo.app.ui.StatusCommand.updateNow();
		}

		private void mChangeApplianceMenuItem_Click(object sender, System.EventArgs e)
		{
			// The network control is set again only when the server selection returns true.
			if( dratavo.app.ui.AppMonitor.getInstance().selectServer( false ) )
			{
				dratavo.app.ui.AppMonitor.getInstance().getForm().setNetworkControl();
			}
		}
		private void mOffsiteConnectionMenuItem_Click(object sender, System.EventArgs e)
		{
			dratavo.app.ui.PortCommand.managePort();
		}
		#endregion

		private void mDefaultPolicyMenuItem_Click(object sender, System.EventArgs e)
		{
			dratavo.app.ui.PolicyCommand.editMasterPolicy();
		}

		private void mAdministratorSettingsMenuItem_Click(object sender, System.EventArgs e)
		{
			dratavo.app.ui.StatusCommand.updateAdminSettings();
		}

		private void mEncryptionSettingsMenuItem_Click(object sender, System.EventArgs e)
		{
			dratavo.app.ui.StatusCommand.manageEncryption();
		}

		private void mMailServerSettingsMenuItem_Click(object sender, System.EventArgs e)
		{
			// Shown modally with this form as owner, and disposed once it closes.
			dratavo.app.ui.MailServerSettings admin = new dratavo.app.ui.MailServerSettings();
			admin.ShowDialog( this );
			admin.Dispose();
		}

		private void mExitMenuItem_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Each View menu handler replays a click on its matching toolbar button, so the push
		/// state, title, server check and view switching stay the same as for the toolbar.
		/// </summary>
		private void mStatusMenuItem_Click(object sender, System.EventArgs e)
		{
			mToolBar_ButtonClick( mToolBar, new ToolBarButtonClickEventArgs(tbbStatus) );
		}

		private void mClientsMenuItem_Click(object sender, System.EventArgs e)
		{
			mToolBar_ButtonClick( mToolBar, new ToolBarButtonClickEventArgs(tbbAgents) );
		}

		private void mPoliciesMenuItem_Click(object sender, System.EventArgs e)
		{
			mToolBar_ButtonClick( mToolBar, new ToolBarButtonClickEventArgs(tbbPolicies) );
		}

		private void mSearchMenuItem_Click(object sender, System.EventArgs e)
		{
			mToolBar_ButtonClick( mToolBar, new ToolBarButtonClickEventArgs(tbbSearch) );
		}

		private void mReportsMenuItem_Click( object sender, System.EventArgs e )
		{
			mToolBar_ButtonClick( mToolBar,	new ToolBarButtonClickEventArgs( tbbReporting ) );
		}

		private void mHelpTopicsMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void mAlertsMenuItem_Click(object sender, System.EventArgs e)
		{
			mToolBar_ButtonClick( mToolBar, new ToolBarButtonClickEventArgs(tbbAlerts) );
		}

		private void mAppBackupMenuItem_Click(object sender, System.EventArgs e)
		{
			mToolBar_ButtonClick( mToolBar, new ToolBarButtonClickEventArgs(tbbAppBackup) );
		}

		private void mHelpAboutMenuItem_Click(object sender, System.EventArgs e)
		{
			HelpAboutForm form = new HelpAboutForm();
			form.ShowDialog();
		}

		/// <summary>
		/// Same action as the Help toolbar button, but it does not go through mToolBar_ButtonClick,
		/// so no server check runs.
		/// </summary>
		private void mHelpCDPHelpMenuItem_Click(object sender, System.EventArgs e)
		{
			this.helpClick();
		}

		private void mHelpCDPDownloadsMenuItem_Click(object sender, System.EventArgs e)
		{
			dratavo.app.ui.AppCommand.OpenSoftwareDownload();
		}
	}
}
