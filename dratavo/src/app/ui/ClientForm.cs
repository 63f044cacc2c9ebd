/*
 * Main window of the agent client. It holds a toolbar and a main menu, and shows one view at a
 * time in a detail panel. run() marks the connection as unsecured, takes the run panel off the
 * form, hides the menus and starts the explorer controller before the base start(). The framework
 * then calls getRunPanel() for the main view, with Status selected and menus shown, or
 * getNetworkControl() for the connection screen, with menus hidden. Every View menu item goes
 * through the toolbar click handler, which picks a view by the button's position. The search and
 * application backup viewers are cached and dropped when the connected server's name changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using dratavo.arch.explorer;
using dratavo.client;
using dratavo.apps.enterprise.search;
using dratavo.apps.enterprise.appbackup;
using dratavo.app.connection.manager;
using dratavo.arch.lang;

namespace dratavo.app.ui
{
	public class ClientForm : dratavo.application.AppForm
	{
		private System.Windows.Forms.Panel mRunPanel;
		private System.Windows.Forms.Panel mToolBarPanel;
		private System.Windows.Forms.ToolBar mToolBar;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel mStatusBarPanel;
		private System.Windows.Forms.Panel mDetailPanel;
		private System.Windows.Forms.MainMenu mMainMenu;
		private System.Windows.Forms.MenuItem mChangeApplianceMenuItem;
		private System.Windows.Forms.MenuItem mCheckForUpdatesMenuItem;
		private System.Windows.Forms.MenuItem mFileMenuItem;
		private System.Windows.Forms.MenuItem mExitMenuItem;
		private System.Windows.Forms.MenuItem mViewMenuItem;
		private System.Windows.Forms.MenuItem mToolsMenuItem;
		private System.Windows.Forms.MenuItem mStatusMenuItem;
		private System.Windows.Forms.MenuItem mFolderMenuItem;
		private System.Windows.Forms.MenuItem mAppBackupMenuItem;
		private System.Windows.Forms.ToolBarButton tbbStatus;
		private System.Windows.Forms.ToolBarButton tbbFolders;
		private System.Windows.Forms.ToolBarButton tbbAppBackup;
		private System.Windows.Forms.ToolBarButton tbbSeparator1;
		private System.Windows.Forms.ToolBarButton tbbSeparator2;
		private System.Windows.Forms.ToolBarButton tbbSeparator3;
		private System.Windows.Forms.ToolBarButton tbbSearch;
		private ExplorerController mExplorerController;
		private StatusExplorerControl mStatusControl;
		private MiniStatusControl mMiniStatusControl;
		private SearchViewer mSearchViewer;
		private System.Windows.Forms.ToolBarButton tbbShares;
		private System.Windows.Forms.MenuItem mSharesMenuItem;
		private System.Windows.Forms.MenuItem mSearchMenuItem;
		private System.Windows.Forms.ImageList mImageList;
		private System.Windows.Forms.MenuItem mHelpMenuItem;
		private System.Windows.Forms.MenuItem mHelpAboutMenuItem;
		private System.Windows.Forms.MenuItem mHelpCDPHelpMenuItem;
		private System.Windows.Forms.MenuItem mHelpSeparator1MenuItem;
		private System.Windows.Forms.ToolBarButton tbbSeparator4;
		private System.Windows.Forms.ToolBarButton tbbHelp;
		private System.Windows.Forms.MenuItem mRestoreAgentMenuItem;

		/// <summary>
		/// Cached application backup viewer; CheckServerChanged sets it back to null so the next
		/// appBackupClick builds one for the current client.
		/// </summary>
		private AppBackupViewer mAppBackupViewer = null;

		/// <summary>
		/// Server name that the cached search and backup viewers were made for, compared on every
		/// toolbar click.
		/// </summary>
		private string mServerName = string.Empty;
		/// <summary>
		/// Title prefix, replaced by the localized text in the constructor and put at the start of
		/// every title from getClientLabel.
		/// </summary>
		private string CLIENT_LABEL = "Agent Tool";

		public ClientForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mExplorerController = new ExplorerController(new GeneralExplorerControl());
			CLIENT_LABEL = CDPLang.GetCDPLang().GetString("T1001", "Agent Tool");
			
			InitLang();

			// Restore Agent shows only in restore agent mode with local management enabled;
			// setMenuState repeats this test because it rewrites Visible.
			mRestoreAgentMenuItem.Visible = AppMonitor.IsRestoreAgentMode() && AppMonitor.getInstance().isLocalManagementEnabled();
		}


		#region AppForm Implementation

		public override void run()
		{
			/*
			 * Initial
			 */
			this.Text = CLIENT_LABEL;
			
			// User not enterprise so, it's unsecured connection
			DratavoConnectionManager.IsSecuredConnection = false;

			mNetworkConnectionControl = new ClientNetworkConnectionControl();

			// The run panel stays off the form until getRunPanel hands it out again.
			mRunPanel.Visible = false;
			Controls.Remove(mRunPanel);

			setMenuState(false);

			// Built once and docked in the status bar panel; homeClick passes this same instance
			// to the status control through setMini.
			if (mMiniStatusControl == null)
			{
				mMiniStatusControl = new MiniStatusControl();
				mMiniStatusControl.Dock = DockStyle.Top;
				mStatusBarPanel.Controls.Add(mMiniStatusControl);
			}
			mExplorerController.start();
			start();
		}

		public override string getApplicationName()
		{
			return CLIENT_LABEL;
		}

		public override void startProgress()
		{
		}

		public override void endProgress()
		{
		}

		public override Panel getRunPanel()
		{
			mRunPanel.Dock = DockStyle.Fill;
			mRunPanel.Visible = true;
			homeClick();
			this.Text = getClientLabel(CDPLang.GetCDPLang().GetString("T1009", "Status"));
			// Starts at 1 to unpush every other button, then pushes button 0 (Status) to match the
			// homeClick just made.
			for(int ii=1; ii < mToolBar.Buttons.Count; ii++)
			{
				mToolBar.Buttons[ii].Pushed = false;
			}
			mToolBar.Buttons[0].Pushed = true;
			setMenuState(true);
			return mRunPanel;
		}

		/// <summary>
		/// Puts the plain title back and initializes the connection control; menus are hidden
		/// because no run panel is shown behind it.
		/// </summary>
		public override INetworkConnectionControl getNetworkControl()
		{
			this.Text = CLIENT_LABEL;
			mNetworkConnectionControl.initialize();
			setMenuState(false);
			return mNetworkConnectionControl;
		}
		#endregion

		/// <summary>
		/// Only the four top-level menus are toggled in the loop; Shares and Restore Agent are then
		/// set by hand, and Restore Agent uses the constructor's test only when showing.
		/// </summary>
		public void setMenuState(bool aVisibleState)
		{
			for (int ii = 0; ii < mMainMenu.MenuItems.Count; ii++ )
			{
				MenuItem mi = mMainMenu.MenuItems[ii];
				mi.Visible = aVisibleState;
			}
			// Under Mono a menu's Visible is passed on to its items: those hidden by the designer
			// and the constructor are hidden again.
			mSharesMenuItem.Visible = false;
			mRestoreAgentMenuItem.Visible = aVisibleState && AppMonitor.IsRestoreAgentMode() && AppMonitor.getInstance().isLocalManagementEnabled();
		}

		private void mToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// if server is different from the previous one, create new search viewer
			CheckServerChanged();

			// Positions follow the AddRange in InitializeComponent: 0 Status, 2 Folders, 3
			// Applications, 5 Shares, 7 Search, 9 Help, with separators at 1, 4, 6 and 8.
			int aIndex = mToolBar.Buttons.IndexOf(e.Button);

			// Help leaves the pushed button and the title as they are, so the current view stays
			// marked; any other index, e.g. 2, pushes only that button and sets the title to
			// "Agent Tool [ server ]  [ Folders ]".
			if (aIndex!= 9)
			{
				for (int ii = 0; ii < mToolBar.Buttons.Count; ii++)
				{
					mToolBar.Buttons[ii].Pushed = (ii == aIndex);
				}
				this.Text = getClientLabel(mToolBar.Buttons[aIndex].Text);
			}

			// Separator positions match no case, so they change the title and pushed state but
			// load no view.
			switch (aIndex)
			{
				case 0: // home
					homeClick();
					break;

				case 2: //Folder
					folderClick();
					break;

				case 3: // app backup
					appBackupClick();
					break;

				case 5:	// shares
					contactClick();
					break;

				case 7: // search
					searchClick();
					break;

				case 9: // help
					helpClick();
					break;
			}
		}

		/// <summary>
		/// Runs before the view is chosen, so a viewer made for an earlier server is never shown
		/// again after the server changes.
		/// </summary>
		private void CheckServerChanged()
		{
			if (mServerName != DratavoConnectionManager.GetConnection().ServerName)
			{
				mSearchViewer = null;        // reset
				mAppBackupViewer = null;	// reset
				mServerName = DratavoConnectionManager.GetConnection().ServerName;
			}
		}

		private string getClientLabel(string aButton)
		{
			// Note the two spaces between the brackets, e.g. "Agent Tool [ desc ]  [ Search ]".
			return CLIENT_LABEL + " [ " + AppMonitor.getInstance().getServerDescription() + " ]  [ " + aButton + " ]";
		}
		#region Tool Bar Click Event Handler

		private void homeClick()
		{
			// On the first call the status control is built, linked to the mini status control and
			// made the only child of the detail panel.
			if (mStatusControl == null)
			{
				mStatusControl = new StatusExplorerControl();
				mStatusControl.setMini(mMiniStatusControl);
				mStatusControl.Dock = DockStyle.Fill;

				mDetailPanel.Controls.Clear();
				mDetailPanel.Controls.Add(mStatusControl);
			}
			// If another view holds the panel, the status control is swapped back in; initialize
			// then runs twice on this path because of the call below.
			if (mDetailPanel.Controls.Count > 0)
			{
				if (!mDetailPanel.Controls[0].Equals(mStatusControl))
				{
					mDetailPanel.Controls.Clear();
					mStatusControl.initialize();
					mDetailPanel.Controls.Add(mStatusControl);
				}
			}
			mStatusControl.initialize();
			mStatusControl.setControlFocus();

		}

		private void appBackupClick()
		{
			// The explorer is pointed at the application backup view and started, and its UI is
			// placed in the panel, which is then cleared for mAppBackupViewer.
			setController(new ApplicationBackupView(null));
			if (mAppBackupViewer == null)
				mAppBackupViewer = new AppBackupViewer(AppMonitor.getCurrentClient());

			mDetailPanel.Controls.Clear();
			mDetailPanel.Controls.Add(mAppBackupViewer);
			mAppBackupViewer.SetControlFocus();
		}

		private void folderClick()
		{
			setController(new FolderBackupView(null));
			mExplorerController.getListView().Focus();
		}

        private void contactClick()
        {
			setController(new ContactsView(null));
			mExplorerController.getListView().Focus();
		}

		private void searchClick()
		{
			// A cached viewer is reset instead of rebuilt; a new one is made only after
			// CheckServerChanged drops it.
			if (mSearchViewer == null)
				mSearchViewer = new SearchViewer();
			else
				mSearchViewer.Reset();

			setControl(mSearchViewer);
			mSearchViewer.SetControlFocus();
		}

		private void helpClick()
		{
			AppCommand.OpenWebHelp();
		}

		/// <summary>
		/// The start point must be set before getView so getUI returns the control of the new view;
		/// the controller is started before the control is shown.
		/// </summary>
		private void setController(ExplorerView aStartingPoint)
		{
			mExplorerController.setStartPoint(aStartingPoint);

			Control aControl = mExplorerController.getView().getUI();
            aControl.Dock = DockStyle.Fill;
			mExplorerController.start();
			setControl(aControl);
		}

		/// <summary>
		/// The panel holds at most one view; it is rebuilt only when the control differs from the
		/// first child, or when the panel is empty.
		/// </summary>
		private void setControl(Control control)
		{
			if (mDetailPanel.Controls.Count > 0)
			{
				if (!mDetailPanel.Controls[0].Equals(control))
				{
					mDetailPanel.Controls.Clear();
					mDetailPanel.Controls.Add(control);
				}
			}
			else
			{
				mDetailPanel.Controls.Clear();
				mDetailPanel.Controls.Add(control);
			}
		}
		#endregion


		#region CDP Client Initial
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ClientForm));
			this.mRunPanel = new System.Windows.Forms.Panel();
			this.mDetailPanel = new System.Windows.Forms.Panel();
			this.mStatusBarPanel = new System.Windows.Forms.Panel();
			this.mToolBarPanel = new System.Windows.Forms.Panel();
			this.mToolBar = new System.Windows.Forms.ToolBar();
			this.tbbStatus = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator1 = new System.Windows.Forms.ToolBarButton();
			this.tbbFolders = new System.Windows.Forms.ToolBarButton();
			this.tbbAppBackup = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator2 = new System.Windows.Forms.ToolBarButton();
			this.tbbShares = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator3 = new System.Windows.Forms.ToolBarButton();
			this.tbbSearch = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator4 = new System.Windows.Forms.ToolBarButton();
			this.tbbHelp = new System.Windows.Forms.ToolBarButton();
			this.mImageList = new System.Windows.Forms.ImageList(this.components);
			this.mMainMenu = new System.Windows.Forms.MainMenu();
			this.mFileMenuItem = new System.Windows.Forms.MenuItem();
			this.mExitMenuItem = new System.Windows.Forms.MenuItem();
			this.mViewMenuItem = new System.Windows.Forms.MenuItem();
			this.mStatusMenuItem = new System.Windows.Forms.MenuItem();
			this.mFolderMenuItem = new System.Windows.Forms.MenuItem();
			this.mAppBackupMenuItem = new System.Windows.Forms.MenuItem();
			this.mSharesMenuItem = new System.Windows.Forms.MenuItem();
			this.mSearchMenuItem = new System.Windows.Forms.MenuItem();
			this.mToolsMenuItem = new System.Windows.Forms.MenuItem();
			this.mChangeApplianceMenuItem = new System.Windows.Forms.MenuItem();
			this.mCheckForUpdatesMenuItem = new System.Windows.Forms.MenuItem();
			this.mHelpMenuItem = new System.Windows.Forms.MenuItem();
			this.mHelpCDPHelpMenuItem = new System.Windows.Forms.MenuItem();
			this.mHelpSeparator1MenuItem = new System.Windows.Forms.MenuItem();
			this.mHelpAboutMenuItem = new System.Windows.Forms.MenuItem();
			this.mRestoreAgentMenuItem = new System.Windows.Forms.MenuItem();
			this.mRunPanel.SuspendLayout();
			this.mToolBarPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mRunPanel
			// 
			this.mRunPanel.Controls.Add(this.mDetailPanel);
			this.mRunPanel.Controls.Add(this.mStatusBarPanel);
			this.mRunPanel.Controls.Add(this.mToolBarPanel);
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
			this.mDetailPanel.Location = new System.Drawing.Point(0, 45);
			this.mDetailPanel.Name = "mDetailPanel";
			this.mDetailPanel.Size = new System.Drawing.Size(790, 495);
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
			this.mToolBarPanel.Size = new System.Drawing.Size(790, 45);
			this.mToolBarPanel.TabIndex = 81;
			// 
			// mToolBar
			// 
			this.mToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.mToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.tbbStatus,
																						this.tbbSeparator1,
																						this.tbbFolders,
																						this.tbbAppBackup,
																						this.tbbSeparator2,
																						this.tbbShares,
																						this.tbbSeparator3,
																						this.tbbSearch,
																						this.tbbSeparator4,
																						this.tbbHelp});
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
			this.tbbSeparator1.ImageIndex = 3;
			this.tbbSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbFolders
			// 
			this.tbbFolders.ImageIndex = 1;
			this.tbbFolders.Text = "Folders";
			// 
			// tbbAppBackup
			// 
			this.tbbAppBackup.ImageIndex = 2;
			this.tbbAppBackup.Text = "Applications";
			// 
			// tbbSeparator2
			// 
			this.tbbSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.tbbSeparator2.Visible = false;
			// 
			// tbbShares
			// 
			this.tbbShares.Text = "Shares";
			this.tbbShares.Visible = false;
			// 
			// tbbSeparator3
			// 
			this.tbbSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbSearch
			// 
			this.tbbSearch.ImageIndex = 3;
			this.tbbSearch.Text = "Search";
			// 
			// tbbSeparator4
			// 
			this.tbbSeparator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbHelp
			// 
			this.tbbHelp.ImageIndex = 4;
			this.tbbHelp.Text = "Help";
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
			// mViewMenuItem
			// 
			this.mViewMenuItem.Index = 1;
			this.mViewMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.mStatusMenuItem,
																						  this.mFolderMenuItem,
																						  this.mAppBackupMenuItem,
																						  this.mSharesMenuItem,
																						  this.mSearchMenuItem});
			this.mViewMenuItem.Text = "View";
			// 
			// mStatusMenuItem
			// 
			this.mStatusMenuItem.Index = 0;
			this.mStatusMenuItem.Text = "&Status";
			this.mStatusMenuItem.Click += new System.EventHandler(this.mStatusMenuItem_Click);
			// 
			// mFolderMenuItem
			// 
			this.mFolderMenuItem.Index = 1;
			this.mFolderMenuItem.Text = "&Folders";
			this.mFolderMenuItem.Click += new System.EventHandler(this.mFolderMenuItem_Click);
			// 
			// mAppBackupMenuItem
			// 
			this.mAppBackupMenuItem.Index = 2;
			this.mAppBackupMenuItem.Text = "&Applications";
			this.mAppBackupMenuItem.Click += new System.EventHandler(this.mAppBackupMenuItem_Click);
			// 
			// mSharesMenuItem
			// 
			this.mSharesMenuItem.Index = 3;
			this.mSharesMenuItem.Text = "Shar&es";
			this.mSharesMenuItem.Visible = false;
			this.mSharesMenuItem.Click += new System.EventHandler(this.mSharesMenuItem_Click);
			// 
			// mSearchMenuItem
			// 
			this.mSearchMenuItem.Index = 4;
			this.mSearchMenuItem.Text = "Sea&rch";
			this.mSearchMenuItem.Click += new System.EventHandler(this.mSearchMenuItem_Click);
			// 
			// mToolsMenuItem
			// 
			this.mToolsMenuItem.Index = 2;
			this.mToolsMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.mChangeApplianceMenuItem,
																						   this.mCheckForUpdatesMenuItem,
																						   this.mRestoreAgentMenuItem});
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
			this.mCheckForUpdatesMenuItem.Text = "Check For &Updates";
			this.mCheckForUpdatesMenuItem.Click += new System.EventHandler(this.mCheckForUpdatesMenuItem_Click);
			// 
			// mHelpMenuItem
			// 
			this.mHelpMenuItem.Index = 3;
			this.mHelpMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.mHelpCDPHelpMenuItem,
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
			// mHelpSeparator1MenuItem
			// 
			this.mHelpSeparator1MenuItem.Index = 1;
			this.mHelpSeparator1MenuItem.Text = "-";
			// 
			// mHelpAboutMenuItem
			// 
			this.mHelpAboutMenuItem.Index = 2;
			this.mHelpAboutMenuItem.Text = "&About";
			this.mHelpAboutMenuItem.Click += new System.EventHandler(this.mHelpAboutMenuItem_Click);
			// 
			// mRestoreAgentMenuItem
			// 
			this.mRestoreAgentMenuItem.Index = 2;
			this.mRestoreAgentMenuItem.Text = "&Restore Agent";
			this.mRestoreAgentMenuItem.Click += new System.EventHandler(this.mRestoreAgentMenuItem_Click);
			// 
			// ClientForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Silver;
			this.ClientSize = new System.Drawing.Size(790, 564);
			this.Controls.Add(this.mRunPanel);
			this.Menu = this.mMainMenu;
			this.MinimumSize = new System.Drawing.Size(798, 598);
			this.Name = "ClientForm";
			this.Text = "PritaVio Desktop";
			this.mRunPanel.ResumeLayout(false);
			this.mToolBarPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Menus
		/// <summary>
		/// Each text comes from the language table with its built-in default; if loading throws,
		/// the exception is logged and the remaining items keep their designer text.
		/// </summary>
		private void InitLang()
		{
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();

				tbbStatus.Text = lang.GetString("T1009", "Status");
				tbbFolders.Text = lang.GetString("T1010", "Folders");
				tbbAppBackup.Text = lang.GetString("T1011", "Applications");
				tbbSearch.Text = lang.GetString("T1013", "Search");
				tbbHelp.Text = lang.GetString("T1014", "Help");

				mFileMenuItem.Text = lang.GetString("T1015", "&File");
				mExitMenuItem.Text = lang.GetString("T1016", "E&xit");

				mViewMenuItem.Text = lang.GetString("T1017", "View");
				mStatusMenuItem.Text = lang.GetString("T1018", "&Status");
				mFolderMenuItem.Text = lang.GetString("T1019", "&Folders");
				mAppBackupMenuItem.Text = lang.GetString("T1020", "&Applications");
				mSearchMenuItem.Text = lang.GetString("T1022", "Sea&rch");

				mToolsMenuItem.Text = lang.GetString("T1023", "&Tools");
				mChangeApplianceMenuItem.Text = lang.GetString("T1024", "Change &Appliance");
				mCheckForUpdatesMenuItem.Text = lang.GetString("T1025", "Check For &Updates");

				mHelpMenuItem.Text = lang.GetString("T1026", "&Help");
				mHelpCDPHelpMenuItem.Text = lang.GetString("T1027", "CDP &Help");
				mHelpAboutMenuItem.Text = lang.GetString("T1028", "&About");
				mRestoreAgentMenuItem.Text = lang.GetString("T1719", "&Restore Agent");

				// run() later replaces this title with CLIENT_LABEL.
				this.Text = lang.GetString("T1029", "PritaVio Desktop");
			}
			catch (Exception ex)
			{
				AppMonitor.getInstance().logException(ex);
			}
		}
		private void mCheckForUpdatesMenuItem_Click(object sender, System.EventArgs e)
		{
			StatusCommand.updateNow();
		}

		private void mChangeApplianceMenuItem_Click(object sender, System.EventArgs e)
		{
			AppMonitor.getInstance().selectServer(true);
		}

		private void mExitMenuItem_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// View menu items fake a click on the matching toolbar button, so the server check, the
		/// pushed state and the title behave as they do from the toolbar.
		/// </summary>
		private void mStatusMenuItem_Click(object sender, System.EventArgs e)
		{
			mToolBar_ButtonClick(mToolBar, new ToolBarButtonClickEventArgs(tbbStatus));
		}

		private void mFolderMenuItem_Click(object sender, System.EventArgs e)
		{
			mToolBar_ButtonClick(mToolBar, new ToolBarButtonClickEventArgs(tbbFolders));
		}

		private void mAppBackupMenuItem_Click(object sender, System.EventArgs e)
		{
			mToolBar_ButtonClick(mToolBar, new ToolBarButtonClickEventArgs(tbbAppBackup));
		}

		private void mSharesMenuItem_Click(object sender, System.EventArgs e)
		{
			mToolBar_ButtonClick(mToolBar, new ToolBarButtonClickEventArgs(tbbShares));
		}

		private void mSearchMenuItem_Click(object sender, System.EventArgs e)
		{
			mToolBar_ButtonClick(mToolBar, new ToolBarButtonClickEventArgs(tbbSearch));
		}

		/// <summary>
		/// Shown modally; the main window waits until the About form closes.
		/// </summary>
		private void mHelpAboutMenuItem_Click(object sender, System.EventArgs e)
		{
			dratavo.admin.HelpAboutForm helpForm = new dratavo.admin.HelpAboutForm();
			helpForm.ShowDialog();
		}

		private void mHelpCDPHelpMenuItem_Click(object sender, System.EventArgs e)
		{
			helpClick();
		}

		/// <summary>
		/// Opened modally; this item is visible only when the restore agent test in setMenuState
		/// passes.
		/// </summary>
		private void mRestoreAgentMenuItem_Click(object sender, System.EventArgs e)
		{
			RestoreAgentDialog dialog = new RestoreAgentDialog();
			dialog.ShowDialog();
		}
		#endregion
	}
}
