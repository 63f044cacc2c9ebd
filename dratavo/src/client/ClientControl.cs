using System;
using System.Resources;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using dratavo.apps.enterprise.appbackup;
using dratavo.app.ui;
using dratavo.app.connection.manager;
using dratavo.arch.lang;
using dratavo.arch.explorer;
using dratavo.client;

namespace dratavo.client
{
	/// <summary>
	/// Summary description for ClientControl.
	/// </summary>
	public class ClientControl : ExplorerViewer 
	{

		#region FIELDS
		private ExplorerController mExplorerController;

		private Panel panel3;
		private PictureBox pictureBox1;
		private ImageList mImageList;

		private System.ComponentModel.IContainer components;
				
		private Label mTitleLabel;
		private Panel panel2;
		private Panel mDetailPanel;

		private ContextMenu mContextMenu;
		private MenuItem mEditNameMenuItem;
		private MenuItem mEditPolicyMenuItem;
		private MenuItem mRemoveMenuItem;
		private Panel panel5;
		private Panel panel1;
		private Panel panel4;
		private ToolBarButton tbbEditName;
		private ToolBarButton tbbEditPolicy;
		private ToolBarButton tbbRemove;
		private ToolBarButton tbbSeparator1;
		private string mClientName;
		private ToolBarButton tbbFolders;
		private ToolBarButton tbbAppBackup;
		private ToolBarButton tbbShares;
		private ToolBar mToolBar;
		private ToolBarButton tbbSeparator2;
		private ToolBarButton tbbResetSecurityKey;
		private MenuItem mResetSecurityKeyMenuItem;
		#endregion FIELDS

		#region CONSTRUCTOR, INITIALIZER
		public ClientControl() 
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// One controller is kept for the control's lifetime; each setController call only
			// replaces its starting point.
			mExplorerController=new ExplorerController(new GeneralExplorerControl());

			InitLang();
		}
		#endregion CONSTRUCTOR, INITIALIZER

		#region OVERRIDE ExplorerViewer methods
		public override ContextMenu getContextMenu()
		{
			return mContextMenu;
		}
		#endregion OVERRIDE ExplorerViewer methods

		#region PUBLIC METHODS
		public void initialize() 
		{
			try
			{
				// Any failure here, including a failed connection lookup, is swallowed, leaving
				// the designer title and an empty detail panel.
				mClientName=DratavoConnectionManager.GetConnection().GetClientName();

				// For a client named "PC1" this gives "Agent [PC1 ]", with a space kept before the
				// closing bracket.
				mTitleLabel.Text=CDPLang.GetCDPLang().GetString("T1141","Agent")+" ["+mClientName+" ]";

				setController(new FolderBackupView(null));
			}
			catch {}
		}
		#endregion PUBLIC METHODS

		#region PROTECTED METHODS
		private void mToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// The index counts every button in the designer order, separators and hidden ones
			// included: 4 and 7 are separators, and 8 is the hidden Shares button, so reordering
			// or inserting a button shifts every case below.
			int	index=mToolBar.Buttons.IndexOf(e.Button);

			// Decide on action for according to the button
			switch (index) 
			{
				case 0:
					ClientCommand.editClientName(mClientName);
					break;

				case 1:
					ClientCommand.updateClientPolicy(mClientName);
					break;

				case 2:
					ClientCommand.resetClientCookie(mClientName);
					break;

				case 3:
					ClientCommand.removeClient(mClientName);
					break;

				// Folders reloads the explorer view through setController, while Applications
				// bypasses the controller and places a new viewer directly.
				case 5:
					folderClick();
					break;

				case 6:
					appClick();
					break;

				case 8:
					contactClick();
					break;
			}				 
		}

		private void appClick()
		{
			// A new viewer is created on every click, and clearing the panel removes the previous
			// one without disposing it.
			AppBackupViewer	lAppBackupViewer=new AppBackupViewer(mClientName);
			mDetailPanel.Controls.Clear();
			mDetailPanel.Controls.Add(lAppBackupViewer);
		}

		private void folderClick()
		{
			setController(new FolderBackupView(null));
		}

		private void contactClick()
		{
			setController(new ContactsView(null));
		}

		private void setController(ExplorerView aStartingPoint)
		{
			// set controller
			mExplorerController.setStartPoint(aStartingPoint);
			// The view's UI is fetched before start() so it can be docked first; it is added to
			// the panel only when it differs from the control already shown, which avoids flicker
			// on a repeated Folders click.
			Control lDetailControl=mExplorerController.getView().getUI();
			lDetailControl.Dock=DockStyle.Fill;

			// start control
			mExplorerController.start();

			// add control to the detail panel
			if (mDetailPanel.Controls.Count>0)
			{
				// Only the first child is compared because this panel never holds more than one
				// control.
				if (!mDetailPanel.Controls[0].Equals(lDetailControl))
				{
					mDetailPanel.Controls.Clear();
					mDetailPanel.Controls.Add(lDetailControl);
				}
			}
			else
			{
				mDetailPanel.Controls.Clear();
				mDetailPanel.Controls.Add(lDetailControl);
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
				CDPLang lLang=CDPLang.GetCDPLang();

				tbbEditName.Text=lLang.GetString("T1206", "Edit Name");
				tbbEditPolicy.Text=lLang.GetString("T1207", "Edit Policy");
				tbbResetSecurityKey.Text=lLang.GetString("T1208", "Reset Key");
				tbbRemove.Text=lLang.GetString("T1209", "Remove Agent");
				tbbFolders.Text=lLang.GetString("T1010", "Folders");
				tbbAppBackup.Text=lLang.GetString("T1011", "Applications");
				
				// The menu and toolbar share key T1206 and T1207, but reset and remove use
				// different keys, so their texts can differ between toolbar and menu.
				mEditNameMenuItem.Text=lLang.GetString("T1206", "Edit Name");
				mResetSecurityKeyMenuItem.Text=lLang.GetString("T1613", "Reset Security Key");
				mEditPolicyMenuItem.Text=lLang.GetString("T1207", "Edit Policy");
				mRemoveMenuItem.Text=lLang.GetString("T1177", "Remove");
			}
			catch (Exception lException)
			{
				// A failed lookup leaves the remaining designer texts in English, and construction
				// still succeeds.
				AppMonitor.getInstance().logException(lException);
			}
		}
		#endregion PROTECTED METHODS

		#region WINDOW DESIGNER DECLARATION
		/// <summary> 
		/// Required designer variable.
		/// </summary>

		#region INITIALIZE COMPONENT
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ClientControl));
			this.panel3 = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.mImageList = new System.Windows.Forms.ImageList(this.components);
			this.mTitleLabel = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.mToolBar = new System.Windows.Forms.ToolBar();
			this.tbbEditName = new System.Windows.Forms.ToolBarButton();
			this.tbbEditPolicy = new System.Windows.Forms.ToolBarButton();
			this.tbbResetSecurityKey = new System.Windows.Forms.ToolBarButton();
			this.tbbRemove = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator1 = new System.Windows.Forms.ToolBarButton();
			this.tbbFolders = new System.Windows.Forms.ToolBarButton();
			this.tbbAppBackup = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator2 = new System.Windows.Forms.ToolBarButton();
			this.tbbShares = new System.Windows.Forms.ToolBarButton();
			this.panel5 = new System.Windows.Forms.Panel();
			this.mDetailPanel = new System.Windows.Forms.Panel();
			this.mContextMenu = new System.Windows.Forms.ContextMenu();
			this.mEditNameMenuItem = new System.Windows.Forms.MenuItem();
			this.mResetSecurityKeyMenuItem = new System.Windows.Forms.MenuItem();
			this.mEditPolicyMenuItem = new System.Windows.Forms.MenuItem();
			this.mRemoveMenuItem = new System.Windows.Forms.MenuItem();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel5.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.White;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.TabIndex = 0;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// mImageList
			// 
			this.mImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
			this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mTitleLabel
			// 
			this.mTitleLabel.BackColor = System.Drawing.Color.Silver;
			this.mTitleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mTitleLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mTitleLabel.ForeColor = System.Drawing.Color.White;
			this.mTitleLabel.Location = new System.Drawing.Point(0, 0);
			this.mTitleLabel.Name = "mTitleLabel";
			this.mTitleLabel.Size = new System.Drawing.Size(516, 22);
			this.mTitleLabel.TabIndex = 2;
			this.mTitleLabel.Text = "SampleComputer";
			this.mTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Control;
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Controls.Add(this.panel5);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.DockPadding.Left = 2;
			this.panel2.DockPadding.Right = 2;
			this.panel2.DockPadding.Top = 2;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(520, 64);
			this.panel2.TabIndex = 95;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.panel4);
			this.panel1.Controls.Add(this.mToolBar);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(2, 24);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(516, 40);
			this.panel1.TabIndex = 96;
			// 
			// panel4
			// 
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.Location = new System.Drawing.Point(0, 176);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(516, 0);
			this.panel4.TabIndex = 89;
			// 
			// mToolBar
			// 
			this.mToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.mToolBar.AutoSize = false;
			this.mToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.tbbEditName,
																						this.tbbEditPolicy,
																						this.tbbResetSecurityKey,
																						this.tbbRemove,
																						this.tbbSeparator1,
																						this.tbbFolders,
																						this.tbbAppBackup,
																						this.tbbSeparator2,
																						this.tbbShares});
			this.mToolBar.ButtonSize = new System.Drawing.Size(1, 1);
			this.mToolBar.CausesValidation = false;
			this.mToolBar.Divider = false;
			this.mToolBar.DropDownArrows = true;
			this.mToolBar.ImageList = this.mImageList;
			this.mToolBar.Location = new System.Drawing.Point(0, 0);
			this.mToolBar.Name = "mToolBar";
			this.mToolBar.ShowToolTips = true;
			this.mToolBar.Size = new System.Drawing.Size(516, 176);
			this.mToolBar.TabIndex = 87;
			this.mToolBar.Wrappable = false;
			this.mToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.mToolBar_ButtonClick);
			// 
			// tbbEditName
			// 
			this.tbbEditName.ImageIndex = 0;
			this.tbbEditName.Text = "Edit Name";
			// 
			// tbbEditPolicy
			// 
			this.tbbEditPolicy.ImageIndex = 1;
			this.tbbEditPolicy.Text = "Edit Policy";
			// 
			// tbbResetSecurityKey
			// 
			this.tbbResetSecurityKey.ImageIndex = 5;
			this.tbbResetSecurityKey.Text = "Reset Key";
			// 
			// tbbRemove
			// 
			this.tbbRemove.ImageIndex = 2;
			this.tbbRemove.Text = "Remove Agent";
			// 
			// tbbSeparator1
			// 
			this.tbbSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbFolders
			// 
			this.tbbFolders.ImageIndex = 3;
			this.tbbFolders.Text = "Folders";
			// 
			// tbbAppBackup
			// 
			this.tbbAppBackup.ImageIndex = 4;
			this.tbbAppBackup.Text = "Applications";
			// 
			// tbbSeparator2
			// 
			this.tbbSeparator2.Visible = false;
			// 
			// tbbShares
			// 
			this.tbbShares.ImageIndex = 6;
			this.tbbShares.Text = "Shares";
			this.tbbShares.Visible = false;
			// 
			// panel5
			// 
			this.panel5.BackColor = System.Drawing.Color.Gray;
			this.panel5.Controls.Add(this.mTitleLabel);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel5.Location = new System.Drawing.Point(2, 2);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(516, 22);
			this.panel5.TabIndex = 95;
			// 
			// mDetailPanel
			// 
			this.mDetailPanel.BackColor = System.Drawing.SystemColors.Control;
			this.mDetailPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDetailPanel.Location = new System.Drawing.Point(0, 64);
			this.mDetailPanel.Name = "mDetailPanel";
			this.mDetailPanel.Size = new System.Drawing.Size(520, 304);
			this.mDetailPanel.TabIndex = 96;
			// 
			// mContextMenu
			// 
			this.mContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.mEditNameMenuItem,
																						 this.mResetSecurityKeyMenuItem,
																						 this.mEditPolicyMenuItem,
																						 this.mRemoveMenuItem});
			// 
			// mEditNameMenuItem
			// 
			this.mEditNameMenuItem.Index = 0;
			this.mEditNameMenuItem.Text = "Edit Name";
			this.mEditNameMenuItem.Click += new System.EventHandler(this.mEditNameMenuItem_Click);
			// 
			// mResetSecurityKeyMenuItem
			// 
			this.mResetSecurityKeyMenuItem.Index = 1;
			this.mResetSecurityKeyMenuItem.Text = "Reset Security Key";
			this.mResetSecurityKeyMenuItem.Click += new System.EventHandler(this.mResetSecurityKeyMenuItem_Click);
			// 
			// mEditPolicyMenuItem
			// 
			this.mEditPolicyMenuItem.Index = 2;
			this.mEditPolicyMenuItem.Text = "Edit Policy";
			this.mEditPolicyMenuItem.Click += new System.EventHandler(this.mEditPolicyMenuItem_Click);
			// 
			// mRemoveMenuItem
			// 
			this.mRemoveMenuItem.Index = 3;
			this.mRemoveMenuItem.Text = "Remove";
			this.mRemoveMenuItem.Click += new System.EventHandler(this.mRemoveMenuItem_Click);
			// 
			// ClientControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.mDetailPanel);
			this.Controls.Add(this.panel2);
			this.Name = "ClientControl";
			this.Size = new System.Drawing.Size(520, 368);
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion INITIALIZE COMPONENT

		/// <summary>
		/// Menu handlers run the same commands as toolbar indexes 0 to 3, keyed on the client name
		/// read in initialize.
		/// </summary>
		private void mRemoveMenuItem_Click(object sender, System.EventArgs e)
		{
			ClientCommand.removeClient(mClientName);
		}

		private void mEditPolicyMenuItem_Click(object sender, System.EventArgs e)
		{
			ClientCommand.updateClientPolicy(mClientName);
		}

		private void mEditNameMenuItem_Click(object sender, System.EventArgs e)
		{
			ClientCommand.editClientName(mClientName);
		}

		private void mResetSecurityKeyMenuItem_Click(object sender, System.EventArgs e)
		{
			ClientCommand.resetClientCookie(mClientName);
		}

		#endregion WINDOW DESIGNER DECLARATION
	}
}
