/*
 * Shows a backup agent's status in a WinForms view: a left panel of agent and policy labels, a
 * toolbar, and a list of recent file uploads with the current directory and next queued file above
 * it. A timer drives all refreshing. Each tick bumps two counters: agent status is reloaded every
 * third tick, or on every tick until the status manager reports it is initialized, and the upload
 * log and queue state are reloaded every second tick. initialize starts the timer and resets the
 * view when the connection's server name changes. Upload records are merged into the list newest
 * first, keyed by full path plus start time, and clicking a row copies its Tag into the
 * selected-file box.
 */
#region Imports

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Threading;

using dratavo.arch;
using dratavo.arch.explorer;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.app.ui;

using Dratavo.CDPClientCore;
using dratavo.arch.lang;

#endregion

namespace dratavo.client
{
	#region Class: StatusExplorerControl
	/// <summary>
	/// The view is placed in a container by outside code. IsActive tests that placement to decide
	/// whether the full panel or only the mini status bar is refreshed.
	/// </summary>
	public class StatusExplorerControl : dratavo.app.ui.ViewControl
	{

        #region Constructor

		/// <summary>
		/// Handlers are attached after InitializeComponent because the controls exist only from
		/// then on. InitLang then replaces the designer's English texts.
		/// </summary>
		public StatusExplorerControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The toolbar gets one handler, which tells the buttons apart by their position in
			// mNavBar.Buttons.
			mNavBar.ButtonClick +=new ToolBarButtonClickEventHandler(toolBarClick);

            // Enter, click, double click and selection change all go to itemClick, so the
            // selected-file box follows keyboard and mouse alike.
            this.mActivityLogListView.KeyDown += new System.Windows.Forms.KeyEventHandler(keyDown);
            this.mActivityLogListView.DoubleClick += new EventHandler(doubleClick);
            this.mActivityLogListView.Click += new EventHandler(singleClick);
            mActivityLogListView.SelectedIndexChanged += new EventHandler(selectIndexChange);
                        
            this.InitLang();
        }

        private void doubleClick(Object sender, EventArgs e)
        {
            this.itemClick();
        }

        private void keyDown(Object sender, KeyEventArgs e)
        {
            // KeyValue 13 is the Enter key. Other keys leave the selected-file box as it is.
            if (e.KeyValue.Equals(((char)13)))
            {
                this.itemClick();
            }
        }

        private void singleClick(Object sender, EventArgs e)
        {
            this.itemClick();
        }

        private void selectIndexChange(object sender, EventArgs e)
        {
            this.itemClick();
        }

        /// <summary>
        /// Nothing happens unless the list has a focused item. MultiSelect is off, so
        /// SelectedItems[0] is the only selection. The Tag holds the directory for file rows and
        /// the full path for application rows, as set in buildListViewItem.
        /// </summary>
        private void itemClick()
        {
            if (this.mActivityLogListView.FocusedItem != null)
            {
                if (this.mActivityLogListView.SelectedItems.Count > 0)
                {
                    ListViewItem lSelectedItem = this.mActivityLogListView.SelectedItems[0];
                    mCurrentDir.Text = ((string)lSelectedItem.Tag);
                    this.mSelectedLabel.Visible = true;
                }
                else
                {
                    // With a focused item but no selection, the box is cleared and its caption
                    // hidden.
                    mCurrentDir.Text = "";
                    this.mSelectedLabel.Visible = false;

                }
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the designer container, which owns the image lists, the timer and the tooltip,
        /// before the base class disposes the child controls.
        /// </summary>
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

		#endregion

        #region Windows Form Designer generated code

		/// <summary>
		/// Designer layout. Two orders here are relied on elsewhere. The toolbar buttons sit at
		/// indices 0 to 3 with a hidden toggle at 0, which toolBarClick depends on. The five list
		/// columns fix SubItems 0 to 4 as name, start date, time, size and status.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StatusExplorerControl));
			this.mToolBarImages = new System.Windows.Forms.ImageList(this.components);
			this.mToolBarContainer = new System.Windows.Forms.Panel();
			this.mNavBar = new System.Windows.Forms.ToolBar();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.mAddClientToolButton = new System.Windows.Forms.ToolBarButton();
			this.mAddFolderToolButton = new System.Windows.Forms.ToolBarButton();
			this.mAddApplicationButton = new System.Windows.Forms.ToolBarButton();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel8 = new System.Windows.Forms.Panel();
			this.panel28 = new System.Windows.Forms.Panel();
			this.mVersionLabel = new System.Windows.Forms.Label();
			this.panel26 = new System.Windows.Forms.Panel();
			this.mFiltersLabel = new System.Windows.Forms.Label();
			this.mFiltersCapLabel = new System.Windows.Forms.Label();
			this.mQuotaLabel = new System.Windows.Forms.Label();
			this.mQuotaCapLabel = new System.Windows.Forms.Label();
			this.mManagementCapLabel = new System.Windows.Forms.Label();
			this.mManagementLabel = new System.Windows.Forms.Label();
			this.mOffsiteBackupLabel = new System.Windows.Forms.Label();
			this.mOffsiteBackupCapLabel = new System.Windows.Forms.Label();
			this.mPolicyNameLabel = new System.Windows.Forms.Label();
			this.mPolicyNameCapLabel = new System.Windows.Forms.Label();
			this.mAgentStateLabel = new System.Windows.Forms.Label();
			this.mAgentStateCapLabel = new System.Windows.Forms.Label();
			this.mUploadQueueCapLabel = new System.Windows.Forms.Label();
			this.mFileUploadQueueLabel = new System.Windows.Forms.Label();
			this.mDiskAvailableLabel = new System.Windows.Forms.Label();
			this.mDiskAvailCapLabel = new System.Windows.Forms.Label();
			this.mDiskUsedLabel = new System.Windows.Forms.Label();
			this.mDiskUsedCapLabel = new System.Windows.Forms.Label();
			this.mFileCountLabel = new System.Windows.Forms.Label();
			this.mFileCountCapLabel = new System.Windows.Forms.Label();
			this.mApplCapLabel = new System.Windows.Forms.Label();
			this.mApplianceLabel = new System.Windows.Forms.Label();
			this.mCopyRightLabel = new System.Windows.Forms.Label();
			this.mPolicySettingsLabel = new System.Windows.Forms.Label();
			this.mAgentStatusLabel = new System.Windows.Forms.Label();
			this.mAgentInfoLabel = new System.Windows.Forms.Label();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.mSplitter = new System.Windows.Forms.Splitter();
			this.mDetailControlContainer = new System.Windows.Forms.Panel();
			this.mLogControl = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.mActivityLogListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.mSelectedFilePanel = new System.Windows.Forms.Panel();
			this.panel29 = new System.Windows.Forms.Panel();
			this.mCurrentDir = new System.Windows.Forms.TextBox();
			this.mSelectedLabel = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.panel30 = new System.Windows.Forms.Panel();
			this.panel31 = new System.Windows.Forms.Panel();
			this.panel5 = new System.Windows.Forms.Panel();
			this.mStatusDetailControl = new System.Windows.Forms.Panel();
			this.mStatusLabel = new System.Windows.Forms.TextBox();
			this.mFileLabel = new System.Windows.Forms.TextBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.mNextFileTitleLabel = new System.Windows.Forms.TextBox();
			this.mDirLabel = new System.Windows.Forms.TextBox();
			this.mDirTitleLabel = new System.Windows.Forms.TextBox();
			this.mTitleLabel = new System.Windows.Forms.Label();
			this.mTimer = new System.Windows.Forms.Timer(this.components);
			this.mToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.mToolBarContainer.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel8.SuspendLayout();
			this.mDetailControlContainer.SuspendLayout();
			this.mLogControl.SuspendLayout();
			this.panel2.SuspendLayout();
			this.mSelectedFilePanel.SuspendLayout();
			this.panel29.SuspendLayout();
			this.panel30.SuspendLayout();
			this.panel5.SuspendLayout();
			this.mStatusDetailControl.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// mToolBarImages
			// 
			this.mToolBarImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mToolBarImages.ImageSize = new System.Drawing.Size(16, 16);
			this.mToolBarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mToolBarImages.ImageStream")));
			this.mToolBarImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mToolBarContainer
			// 
			this.mToolBarContainer.Controls.Add(this.mNavBar);
			this.mToolBarContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.mToolBarContainer.DockPadding.Left = 2;
			this.mToolBarContainer.DockPadding.Top = 2;
			this.mToolBarContainer.Location = new System.Drawing.Point(0, 0);
			this.mToolBarContainer.Name = "mToolBarContainer";
			this.mToolBarContainer.Size = new System.Drawing.Size(798, 28);
			this.mToolBarContainer.TabIndex = 94;
			// 
			// mNavBar
			// 
			this.mNavBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.mNavBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.toolBarButton1,
																					   this.mAddClientToolButton,
																					   this.mAddFolderToolButton,
																					   this.mAddApplicationButton});
			this.mNavBar.ButtonSize = new System.Drawing.Size(100, 22);
			this.mNavBar.Divider = false;
			this.mNavBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mNavBar.DropDownArrows = true;
			this.mNavBar.ImageList = this.mToolBarImages;
			this.mNavBar.Location = new System.Drawing.Point(2, 2);
			this.mNavBar.Name = "mNavBar";
			this.mNavBar.ShowToolTips = true;
			this.mNavBar.Size = new System.Drawing.Size(796, 26);
			this.mNavBar.TabIndex = 0;
			this.mNavBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.toolBarButton1.Visible = false;
			// 
			// mAddClientToolButton
			// 
			this.mAddClientToolButton.ImageIndex = 0;
			this.mAddClientToolButton.Text = "Change Appliance";
			// 
			// mAddFolderToolButton
			// 
			this.mAddFolderToolButton.ImageIndex = 1;
			this.mAddFolderToolButton.Text = "Add New Folder";
			// 
			// mAddApplicationButton
			// 
			this.mAddApplicationButton.ImageIndex = 1;
			this.mAddApplicationButton.Text = "Add Application";
			// 
			// imageList2
			// 
			this.imageList2.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Gray;
			this.panel1.Controls.Add(this.panel8);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.DockPadding.All = 2;
			this.panel1.Location = new System.Drawing.Point(0, 28);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(232, 524);
			this.panel1.TabIndex = 98;
			// 
			// panel8
			// 
			this.panel8.BackColor = System.Drawing.Color.White;
			this.panel8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel8.Controls.Add(this.panel28);
			this.panel8.Controls.Add(this.mVersionLabel);
			this.panel8.Controls.Add(this.panel26);
			this.panel8.Controls.Add(this.mFiltersLabel);
			this.panel8.Controls.Add(this.mFiltersCapLabel);
			this.panel8.Controls.Add(this.mQuotaLabel);
			this.panel8.Controls.Add(this.mQuotaCapLabel);
			this.panel8.Controls.Add(this.mManagementCapLabel);
			this.panel8.Controls.Add(this.mManagementLabel);
			this.panel8.Controls.Add(this.mOffsiteBackupLabel);
			this.panel8.Controls.Add(this.mOffsiteBackupCapLabel);
			this.panel8.Controls.Add(this.mPolicyNameLabel);
			this.panel8.Controls.Add(this.mPolicyNameCapLabel);
			this.panel8.Controls.Add(this.mAgentStateLabel);
			this.panel8.Controls.Add(this.mAgentStateCapLabel);
			this.panel8.Controls.Add(this.mUploadQueueCapLabel);
			this.panel8.Controls.Add(this.mFileUploadQueueLabel);
			this.panel8.Controls.Add(this.mDiskAvailableLabel);
			this.panel8.Controls.Add(this.mDiskAvailCapLabel);
			this.panel8.Controls.Add(this.mDiskUsedLabel);
			this.panel8.Controls.Add(this.mDiskUsedCapLabel);
			this.panel8.Controls.Add(this.mFileCountLabel);
			this.panel8.Controls.Add(this.mFileCountCapLabel);
			this.panel8.Controls.Add(this.mApplCapLabel);
			this.panel8.Controls.Add(this.mApplianceLabel);
			this.panel8.Controls.Add(this.mCopyRightLabel);
			this.panel8.Controls.Add(this.mPolicySettingsLabel);
			this.panel8.Controls.Add(this.mAgentStatusLabel);
			this.panel8.Controls.Add(this.mAgentInfoLabel);
			this.panel8.Controls.Add(this.pictureBox5);
			this.panel8.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel8.DockPadding.Bottom = 5;
			this.panel8.DockPadding.Left = 4;
			this.panel8.DockPadding.Right = 3;
			this.panel8.DockPadding.Top = 15;
			this.panel8.Location = new System.Drawing.Point(2, 2);
			this.panel8.Name = "panel8";
			this.panel8.Size = new System.Drawing.Size(228, 520);
			this.panel8.TabIndex = 64;
			// 
			// panel28
			// 
			this.panel28.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel28.BackColor = System.Drawing.Color.Gray;
			this.panel28.Location = new System.Drawing.Point(8, 480);
			this.panel28.Name = "panel28";
			this.panel28.Size = new System.Drawing.Size(200, 1);
			this.panel28.TabIndex = 86;
			// 
			// mVersionLabel
			// 
			this.mVersionLabel.ForeColor = System.Drawing.Color.Gray;
			this.mVersionLabel.Location = new System.Drawing.Point(8, 56);
			this.mVersionLabel.Name = "mVersionLabel";
			this.mVersionLabel.Size = new System.Drawing.Size(208, 16);
			this.mVersionLabel.TabIndex = 85;
			this.mVersionLabel.Text = "Agent Tool";
			// 
			// panel26
			// 
			this.panel26.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel26.BackColor = System.Drawing.Color.Gray;
			this.panel26.Location = new System.Drawing.Point(8, 72);
			this.panel26.Name = "panel26";
			this.panel26.Size = new System.Drawing.Size(200, 1);
			this.panel26.TabIndex = 84;
			// 
			// mFiltersLabel
			// 
			this.mFiltersLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mFiltersLabel.BackColor = System.Drawing.Color.White;
			this.mFiltersLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mFiltersLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(20)), ((System.Byte)(68)));
			this.mFiltersLabel.Location = new System.Drawing.Point(112, 328);
			this.mFiltersLabel.Name = "mFiltersLabel";
			this.mFiltersLabel.Size = new System.Drawing.Size(104, 15);
			this.mFiltersLabel.TabIndex = 83;
			this.mFiltersLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mFiltersCapLabel
			// 
			this.mFiltersCapLabel.BackColor = System.Drawing.Color.White;
			this.mFiltersCapLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mFiltersCapLabel.Location = new System.Drawing.Point(8, 328);
			this.mFiltersCapLabel.Name = "mFiltersCapLabel";
			this.mFiltersCapLabel.Size = new System.Drawing.Size(96, 15);
			this.mFiltersCapLabel.TabIndex = 82;
			this.mFiltersCapLabel.Text = "Filters";
			this.mFiltersCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mQuotaLabel
			// 
			this.mQuotaLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mQuotaLabel.BackColor = System.Drawing.Color.White;
			this.mQuotaLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mQuotaLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(20)), ((System.Byte)(68)));
			this.mQuotaLabel.Location = new System.Drawing.Point(112, 312);
			this.mQuotaLabel.Name = "mQuotaLabel";
			this.mQuotaLabel.Size = new System.Drawing.Size(104, 15);
			this.mQuotaLabel.TabIndex = 81;
			this.mQuotaLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mQuotaCapLabel
			// 
			this.mQuotaCapLabel.BackColor = System.Drawing.Color.White;
			this.mQuotaCapLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mQuotaCapLabel.Location = new System.Drawing.Point(8, 312);
			this.mQuotaCapLabel.Name = "mQuotaCapLabel";
			this.mQuotaCapLabel.Size = new System.Drawing.Size(96, 15);
			this.mQuotaCapLabel.TabIndex = 80;
			this.mQuotaCapLabel.Text = "Quota";
			this.mQuotaCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mManagementCapLabel
			// 
			this.mManagementCapLabel.BackColor = System.Drawing.Color.White;
			this.mManagementCapLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mManagementCapLabel.Location = new System.Drawing.Point(8, 296);
			this.mManagementCapLabel.Name = "mManagementCapLabel";
			this.mManagementCapLabel.Size = new System.Drawing.Size(96, 15);
			this.mManagementCapLabel.TabIndex = 79;
			this.mManagementCapLabel.Text = "Management:";
			this.mManagementCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mManagementLabel
			// 
			this.mManagementLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mManagementLabel.BackColor = System.Drawing.Color.White;
			this.mManagementLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mManagementLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(20)), ((System.Byte)(68)));
			this.mManagementLabel.Location = new System.Drawing.Point(112, 296);
			this.mManagementLabel.Name = "mManagementLabel";
			this.mManagementLabel.Size = new System.Drawing.Size(104, 15);
			this.mManagementLabel.TabIndex = 78;
			this.mManagementLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mOffsiteBackupLabel
			// 
			this.mOffsiteBackupLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mOffsiteBackupLabel.BackColor = System.Drawing.Color.White;
			this.mOffsiteBackupLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mOffsiteBackupLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(20)), ((System.Byte)(68)));
			this.mOffsiteBackupLabel.Location = new System.Drawing.Point(112, 280);
			this.mOffsiteBackupLabel.Name = "mOffsiteBackupLabel";
			this.mOffsiteBackupLabel.Size = new System.Drawing.Size(104, 15);
			this.mOffsiteBackupLabel.TabIndex = 77;
			this.mOffsiteBackupLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mOffsiteBackupCapLabel
			// 
			this.mOffsiteBackupCapLabel.BackColor = System.Drawing.Color.White;
			this.mOffsiteBackupCapLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mOffsiteBackupCapLabel.Location = new System.Drawing.Point(8, 280);
			this.mOffsiteBackupCapLabel.Name = "mOffsiteBackupCapLabel";
			this.mOffsiteBackupCapLabel.Size = new System.Drawing.Size(96, 15);
			this.mOffsiteBackupCapLabel.TabIndex = 76;
			this.mOffsiteBackupCapLabel.Text = "Offsite Backup:";
			this.mOffsiteBackupCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mPolicyNameLabel
			// 
			this.mPolicyNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mPolicyNameLabel.BackColor = System.Drawing.Color.White;
			this.mPolicyNameLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mPolicyNameLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(20)), ((System.Byte)(68)));
			this.mPolicyNameLabel.Location = new System.Drawing.Point(112, 264);
			this.mPolicyNameLabel.Name = "mPolicyNameLabel";
			this.mPolicyNameLabel.Size = new System.Drawing.Size(104, 15);
			this.mPolicyNameLabel.TabIndex = 73;
			this.mPolicyNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mPolicyNameCapLabel
			// 
			this.mPolicyNameCapLabel.BackColor = System.Drawing.Color.White;
			this.mPolicyNameCapLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mPolicyNameCapLabel.Location = new System.Drawing.Point(8, 264);
			this.mPolicyNameCapLabel.Name = "mPolicyNameCapLabel";
			this.mPolicyNameCapLabel.Size = new System.Drawing.Size(96, 15);
			this.mPolicyNameCapLabel.TabIndex = 72;
			this.mPolicyNameCapLabel.Text = "Policy Name:";
			this.mPolicyNameCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mAgentStateLabel
			// 
			this.mAgentStateLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mAgentStateLabel.BackColor = System.Drawing.Color.White;
			this.mAgentStateLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mAgentStateLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(20)), ((System.Byte)(68)));
			this.mAgentStateLabel.Location = new System.Drawing.Point(112, 216);
			this.mAgentStateLabel.Name = "mAgentStateLabel";
			this.mAgentStateLabel.Size = new System.Drawing.Size(104, 15);
			this.mAgentStateLabel.TabIndex = 71;
			this.mAgentStateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mAgentStateCapLabel
			// 
			this.mAgentStateCapLabel.BackColor = System.Drawing.Color.White;
			this.mAgentStateCapLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mAgentStateCapLabel.Location = new System.Drawing.Point(8, 216);
			this.mAgentStateCapLabel.Name = "mAgentStateCapLabel";
			this.mAgentStateCapLabel.Size = new System.Drawing.Size(96, 15);
			this.mAgentStateCapLabel.TabIndex = 70;
			this.mAgentStateCapLabel.Text = "Agent State:";
			this.mAgentStateCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mUploadQueueCapLabel
			// 
			this.mUploadQueueCapLabel.BackColor = System.Drawing.Color.White;
			this.mUploadQueueCapLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mUploadQueueCapLabel.Location = new System.Drawing.Point(8, 200);
			this.mUploadQueueCapLabel.Name = "mUploadQueueCapLabel";
			this.mUploadQueueCapLabel.Size = new System.Drawing.Size(96, 15);
			this.mUploadQueueCapLabel.TabIndex = 69;
			this.mUploadQueueCapLabel.Text = "Upload Queue:";
			this.mUploadQueueCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mFileUploadQueueLabel
			// 
			this.mFileUploadQueueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mFileUploadQueueLabel.BackColor = System.Drawing.Color.White;
			this.mFileUploadQueueLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mFileUploadQueueLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(20)), ((System.Byte)(68)));
			this.mFileUploadQueueLabel.Location = new System.Drawing.Point(112, 200);
			this.mFileUploadQueueLabel.Name = "mFileUploadQueueLabel";
			this.mFileUploadQueueLabel.Size = new System.Drawing.Size(104, 15);
			this.mFileUploadQueueLabel.TabIndex = 68;
			this.mFileUploadQueueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mDiskAvailableLabel
			// 
			this.mDiskAvailableLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mDiskAvailableLabel.BackColor = System.Drawing.Color.White;
			this.mDiskAvailableLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDiskAvailableLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(20)), ((System.Byte)(68)));
			this.mDiskAvailableLabel.Location = new System.Drawing.Point(112, 152);
			this.mDiskAvailableLabel.Name = "mDiskAvailableLabel";
			this.mDiskAvailableLabel.Size = new System.Drawing.Size(96, 15);
			this.mDiskAvailableLabel.TabIndex = 67;
			this.mDiskAvailableLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mDiskAvailCapLabel
			// 
			this.mDiskAvailCapLabel.BackColor = System.Drawing.Color.White;
			this.mDiskAvailCapLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDiskAvailCapLabel.Location = new System.Drawing.Point(8, 152);
			this.mDiskAvailCapLabel.Name = "mDiskAvailCapLabel";
			this.mDiskAvailCapLabel.Size = new System.Drawing.Size(96, 15);
			this.mDiskAvailCapLabel.TabIndex = 66;
			this.mDiskAvailCapLabel.Text = "Disk Available:";
			this.mDiskAvailCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mDiskUsedLabel
			// 
			this.mDiskUsedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mDiskUsedLabel.BackColor = System.Drawing.Color.White;
			this.mDiskUsedLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDiskUsedLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(20)), ((System.Byte)(68)));
			this.mDiskUsedLabel.Location = new System.Drawing.Point(112, 136);
			this.mDiskUsedLabel.Name = "mDiskUsedLabel";
			this.mDiskUsedLabel.Size = new System.Drawing.Size(96, 15);
			this.mDiskUsedLabel.TabIndex = 65;
			this.mDiskUsedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mDiskUsedCapLabel
			// 
			this.mDiskUsedCapLabel.BackColor = System.Drawing.Color.White;
			this.mDiskUsedCapLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDiskUsedCapLabel.Location = new System.Drawing.Point(8, 136);
			this.mDiskUsedCapLabel.Name = "mDiskUsedCapLabel";
			this.mDiskUsedCapLabel.Size = new System.Drawing.Size(96, 15);
			this.mDiskUsedCapLabel.TabIndex = 64;
			this.mDiskUsedCapLabel.Text = "Disk Used:";
			this.mDiskUsedCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mFileCountLabel
			// 
			this.mFileCountLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mFileCountLabel.BackColor = System.Drawing.Color.White;
			this.mFileCountLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mFileCountLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(20)), ((System.Byte)(68)));
			this.mFileCountLabel.Location = new System.Drawing.Point(112, 120);
			this.mFileCountLabel.Name = "mFileCountLabel";
			this.mFileCountLabel.Size = new System.Drawing.Size(104, 15);
			this.mFileCountLabel.TabIndex = 63;
			this.mFileCountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mFileCountCapLabel
			// 
			this.mFileCountCapLabel.BackColor = System.Drawing.Color.White;
			this.mFileCountCapLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mFileCountCapLabel.Location = new System.Drawing.Point(8, 120);
			this.mFileCountCapLabel.Name = "mFileCountCapLabel";
			this.mFileCountCapLabel.Size = new System.Drawing.Size(96, 15);
			this.mFileCountCapLabel.TabIndex = 62;
			this.mFileCountCapLabel.Text = "File Count:";
			this.mFileCountCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mApplCapLabel
			// 
			this.mApplCapLabel.BackColor = System.Drawing.Color.White;
			this.mApplCapLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mApplCapLabel.Location = new System.Drawing.Point(8, 104);
			this.mApplCapLabel.Name = "mApplCapLabel";
			this.mApplCapLabel.Size = new System.Drawing.Size(96, 15);
			this.mApplCapLabel.TabIndex = 61;
			this.mApplCapLabel.Text = "Appliance:";
			this.mApplCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mApplianceLabel
			// 
			this.mApplianceLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mApplianceLabel.BackColor = System.Drawing.Color.White;
			this.mApplianceLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mApplianceLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(20)), ((System.Byte)(68)));
			this.mApplianceLabel.Location = new System.Drawing.Point(112, 104);
			this.mApplianceLabel.Name = "mApplianceLabel";
			this.mApplianceLabel.Size = new System.Drawing.Size(104, 15);
			this.mApplianceLabel.TabIndex = 60;
			this.mApplianceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mCopyRightLabel
			// 
			this.mCopyRightLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.mCopyRightLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mCopyRightLabel.ForeColor = System.Drawing.Color.Gray;
			this.mCopyRightLabel.Location = new System.Drawing.Point(4, 489);
			this.mCopyRightLabel.Name = "mCopyRightLabel";
			this.mCopyRightLabel.Size = new System.Drawing.Size(219, 24);
			this.mCopyRightLabel.TabIndex = 57;
			this.mCopyRightLabel.Text = "copyright goes here";
			this.mCopyRightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mPolicySettingsLabel
			// 
			this.mPolicySettingsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mPolicySettingsLabel.BackColor = System.Drawing.Color.White;
			this.mPolicySettingsLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mPolicySettingsLabel.Location = new System.Drawing.Point(8, 240);
			this.mPolicySettingsLabel.Name = "mPolicySettingsLabel";
			this.mPolicySettingsLabel.Size = new System.Drawing.Size(208, 20);
			this.mPolicySettingsLabel.TabIndex = 24;
			this.mPolicySettingsLabel.Text = "Policy Settings";
			this.mPolicySettingsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mAgentStatusLabel
			// 
			this.mAgentStatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mAgentStatusLabel.BackColor = System.Drawing.Color.White;
			this.mAgentStatusLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mAgentStatusLabel.Location = new System.Drawing.Point(8, 176);
			this.mAgentStatusLabel.Name = "mAgentStatusLabel";
			this.mAgentStatusLabel.Size = new System.Drawing.Size(210, 20);
			this.mAgentStatusLabel.TabIndex = 15;
			this.mAgentStatusLabel.Text = "Agent Status";
			this.mAgentStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mAgentInfoLabel
			// 
			this.mAgentInfoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mAgentInfoLabel.BackColor = System.Drawing.Color.White;
			this.mAgentInfoLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mAgentInfoLabel.Location = new System.Drawing.Point(8, 80);
			this.mAgentInfoLabel.Name = "mAgentInfoLabel";
			this.mAgentInfoLabel.Size = new System.Drawing.Size(210, 20);
			this.mAgentInfoLabel.TabIndex = 7;
			this.mAgentInfoLabel.Text = "Agent Information";
			this.mAgentInfoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBox5
			// 
			this.pictureBox5.Dock = System.Windows.Forms.DockStyle.Top;
			this.pictureBox5.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox5.Image")));
			this.pictureBox5.Location = new System.Drawing.Point(4, 15);
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.Size = new System.Drawing.Size(129, 30);
			this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox5.TabIndex = 5;
			this.pictureBox5.TabStop = false;
			// 
			// mSplitter
			// 
			this.mSplitter.Location = new System.Drawing.Point(232, 28);
			this.mSplitter.Name = "mSplitter";
			this.mSplitter.Size = new System.Drawing.Size(4, 524);
			this.mSplitter.TabIndex = 99;
			this.mSplitter.TabStop = false;
			// 
			// mDetailControlContainer
			// 
			this.mDetailControlContainer.BackColor = System.Drawing.SystemColors.Control;
			this.mDetailControlContainer.Controls.Add(this.mLogControl);
			this.mDetailControlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDetailControlContainer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDetailControlContainer.Location = new System.Drawing.Point(236, 28);
			this.mDetailControlContainer.Name = "mDetailControlContainer";
			this.mDetailControlContainer.Size = new System.Drawing.Size(562, 524);
			this.mDetailControlContainer.TabIndex = 100;
			// 
			// mLogControl
			// 
			this.mLogControl.BackColor = System.Drawing.SystemColors.Control;
			this.mLogControl.Controls.Add(this.panel2);
			this.mLogControl.Controls.Add(this.mSelectedFilePanel);
			this.mLogControl.Controls.Add(this.panel5);
			this.mLogControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mLogControl.Location = new System.Drawing.Point(0, 0);
			this.mLogControl.Name = "mLogControl";
			this.mLogControl.Size = new System.Drawing.Size(562, 524);
			this.mLogControl.TabIndex = 2;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Gray;
			this.panel2.Controls.Add(this.mActivityLogListView);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.DockPadding.Bottom = 2;
			this.panel2.DockPadding.Left = 2;
			this.panel2.DockPadding.Right = 2;
			this.panel2.Location = new System.Drawing.Point(0, 104);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(562, 368);
			this.panel2.TabIndex = 83;
			// 
			// mActivityLogListView
			// 
			this.mActivityLogListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mActivityLogListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								   this.columnHeader1,
																								   this.columnHeader2,
																								   this.columnHeader4,
																								   this.columnHeader5,
																								   this.columnHeader6});
			this.mActivityLogListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mActivityLogListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mActivityLogListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mActivityLogListView.Location = new System.Drawing.Point(2, 0);
			this.mActivityLogListView.MultiSelect = false;
			this.mActivityLogListView.Name = "mActivityLogListView";
			this.mActivityLogListView.Size = new System.Drawing.Size(558, 366);
			this.mActivityLogListView.TabIndex = 71;
			this.mActivityLogListView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 171;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Start Date";
			this.columnHeader2.Width = 129;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Time";
			this.columnHeader4.Width = 68;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Size";
			this.columnHeader5.Width = 83;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Complete";
			this.columnHeader6.Width = 69;
			// 
			// mSelectedFilePanel
			// 
			this.mSelectedFilePanel.BackColor = System.Drawing.Color.Gray;
			this.mSelectedFilePanel.Controls.Add(this.panel29);
			this.mSelectedFilePanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.mSelectedFilePanel.DockPadding.Bottom = 2;
			this.mSelectedFilePanel.DockPadding.Left = 2;
			this.mSelectedFilePanel.DockPadding.Right = 2;
			this.mSelectedFilePanel.Location = new System.Drawing.Point(0, 472);
			this.mSelectedFilePanel.Name = "mSelectedFilePanel";
			this.mSelectedFilePanel.Size = new System.Drawing.Size(562, 52);
			this.mSelectedFilePanel.TabIndex = 82;
			// 
			// panel29
			// 
			this.panel29.BackColor = System.Drawing.Color.White;
			this.panel29.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel29.Controls.Add(this.mCurrentDir);
			this.panel29.Controls.Add(this.mSelectedLabel);
			this.panel29.Controls.Add(this.textBox2);
			this.panel29.Controls.Add(this.panel30);
			this.panel29.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel29.DockPadding.All = 2;
			this.panel29.Location = new System.Drawing.Point(2, 0);
			this.panel29.Name = "panel29";
			this.panel29.Size = new System.Drawing.Size(558, 50);
			this.panel29.TabIndex = 1;
			// 
			// mCurrentDir
			// 
			this.mCurrentDir.BackColor = System.Drawing.Color.White;
			this.mCurrentDir.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mCurrentDir.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mCurrentDir.Enabled = false;
			this.mCurrentDir.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mCurrentDir.ForeColor = System.Drawing.Color.Gray;
			this.mCurrentDir.Location = new System.Drawing.Point(2, 18);
			this.mCurrentDir.Multiline = true;
			this.mCurrentDir.Name = "mCurrentDir";
			this.mCurrentDir.Size = new System.Drawing.Size(552, 28);
			this.mCurrentDir.TabIndex = 155;
			this.mCurrentDir.Text = "";
			// 
			// mSelectedLabel
			// 
			this.mSelectedLabel.BackColor = System.Drawing.Color.White;
			this.mSelectedLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mSelectedLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mSelectedLabel.Enabled = false;
			this.mSelectedLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mSelectedLabel.ForeColor = System.Drawing.Color.Gray;
			this.mSelectedLabel.Location = new System.Drawing.Point(2, 2);
			this.mSelectedLabel.Multiline = true;
			this.mSelectedLabel.Name = "mSelectedLabel";
			this.mSelectedLabel.Size = new System.Drawing.Size(552, 16);
			this.mSelectedLabel.TabIndex = 154;
			this.mSelectedLabel.Text = "Selected File";
			// 
			// textBox2
			// 
			this.textBox2.BackColor = System.Drawing.Color.White;
			this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox2.Enabled = false;
			this.textBox2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox2.ForeColor = System.Drawing.Color.Gray;
			this.textBox2.Location = new System.Drawing.Point(4, 75);
			this.textBox2.Multiline = true;
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(944, 16);
			this.textBox2.TabIndex = 153;
			this.textBox2.Text = "";
			// 
			// panel30
			// 
			this.panel30.BackColor = System.Drawing.Color.Gray;
			this.panel30.Controls.Add(this.panel31);
			this.panel30.Location = new System.Drawing.Point(8, 93);
			this.panel30.Name = "panel30";
			this.panel30.Size = new System.Drawing.Size(472, 1);
			this.panel30.TabIndex = 152;
			// 
			// panel31
			// 
			this.panel31.BackColor = System.Drawing.Color.Gray;
			this.panel31.Location = new System.Drawing.Point(0, 144);
			this.panel31.Name = "panel31";
			this.panel31.Size = new System.Drawing.Size(472, 1);
			this.panel31.TabIndex = 152;
			// 
			// panel5
			// 
			this.panel5.BackColor = System.Drawing.Color.Gray;
			this.panel5.Controls.Add(this.mStatusDetailControl);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel5.DockPadding.Bottom = 2;
			this.panel5.DockPadding.Left = 2;
			this.panel5.DockPadding.Right = 2;
			this.panel5.DockPadding.Top = 2;
			this.panel5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.panel5.Location = new System.Drawing.Point(0, 0);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(562, 104);
			this.panel5.TabIndex = 80;
			// 
			// mStatusDetailControl
			// 
			this.mStatusDetailControl.BackColor = System.Drawing.Color.White;
			this.mStatusDetailControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mStatusDetailControl.Controls.Add(this.mStatusLabel);
			this.mStatusDetailControl.Controls.Add(this.mFileLabel);
			this.mStatusDetailControl.Controls.Add(this.panel3);
			this.mStatusDetailControl.Controls.Add(this.mNextFileTitleLabel);
			this.mStatusDetailControl.Controls.Add(this.mDirLabel);
			this.mStatusDetailControl.Controls.Add(this.mDirTitleLabel);
			this.mStatusDetailControl.Controls.Add(this.mTitleLabel);
			this.mStatusDetailControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mStatusDetailControl.Location = new System.Drawing.Point(2, 2);
			this.mStatusDetailControl.Name = "mStatusDetailControl";
			this.mStatusDetailControl.Size = new System.Drawing.Size(558, 100);
			this.mStatusDetailControl.TabIndex = 0;
			// 
			// mStatusLabel
			// 
			this.mStatusLabel.BackColor = System.Drawing.Color.White;
			this.mStatusLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mStatusLabel.Enabled = false;
			this.mStatusLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mStatusLabel.ForeColor = System.Drawing.Color.Gray;
			this.mStatusLabel.Location = new System.Drawing.Point(176, 8);
			this.mStatusLabel.Multiline = true;
			this.mStatusLabel.Name = "mStatusLabel";
			this.mStatusLabel.Size = new System.Drawing.Size(264, 16);
			this.mStatusLabel.TabIndex = 144;
			this.mStatusLabel.Text = "";
			// 
			// mFileLabel
			// 
			this.mFileLabel.BackColor = System.Drawing.Color.White;
			this.mFileLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mFileLabel.Enabled = false;
			this.mFileLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mFileLabel.ForeColor = System.Drawing.Color.Gray;
			this.mFileLabel.Location = new System.Drawing.Point(4, 75);
			this.mFileLabel.Multiline = true;
			this.mFileLabel.Name = "mFileLabel";
			this.mFileLabel.Size = new System.Drawing.Size(2000, 16);
			this.mFileLabel.TabIndex = 153;
			this.mFileLabel.Text = "";
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.Gray;
			this.panel3.Controls.Add(this.panel4);
			this.panel3.Location = new System.Drawing.Point(6, 25);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(472, 1);
			this.panel3.TabIndex = 151;
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.Color.Gray;
			this.panel4.Location = new System.Drawing.Point(0, 144);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(472, 1);
			this.panel4.TabIndex = 152;
			// 
			// mNextFileTitleLabel
			// 
			this.mNextFileTitleLabel.BackColor = System.Drawing.Color.White;
			this.mNextFileTitleLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mNextFileTitleLabel.Enabled = false;
			this.mNextFileTitleLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mNextFileTitleLabel.ForeColor = System.Drawing.Color.Gray;
			this.mNextFileTitleLabel.Location = new System.Drawing.Point(0, 62);
			this.mNextFileTitleLabel.Multiline = true;
			this.mNextFileTitleLabel.Name = "mNextFileTitleLabel";
			this.mNextFileTitleLabel.Size = new System.Drawing.Size(944, 16);
			this.mNextFileTitleLabel.TabIndex = 150;
			this.mNextFileTitleLabel.Text = "Next File In Queue";
			// 
			// mDirLabel
			// 
			this.mDirLabel.BackColor = System.Drawing.Color.White;
			this.mDirLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mDirLabel.Enabled = false;
			this.mDirLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDirLabel.ForeColor = System.Drawing.Color.Gray;
			this.mDirLabel.Location = new System.Drawing.Point(8, 46);
			this.mDirLabel.Multiline = true;
			this.mDirLabel.Name = "mDirLabel";
			this.mDirLabel.Size = new System.Drawing.Size(2000, 16);
			this.mDirLabel.TabIndex = 149;
			this.mDirLabel.Text = "";
			// 
			// mDirTitleLabel
			// 
			this.mDirTitleLabel.BackColor = System.Drawing.Color.White;
			this.mDirTitleLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mDirTitleLabel.Enabled = false;
			this.mDirTitleLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDirTitleLabel.ForeColor = System.Drawing.Color.Gray;
			this.mDirTitleLabel.Location = new System.Drawing.Point(0, 33);
			this.mDirTitleLabel.Multiline = true;
			this.mDirTitleLabel.Name = "mDirTitleLabel";
			this.mDirTitleLabel.Size = new System.Drawing.Size(944, 16);
			this.mDirTitleLabel.TabIndex = 148;
			this.mDirTitleLabel.Text = "Current Directory Upload";
			// 
			// mTitleLabel
			// 
			this.mTitleLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mTitleLabel.Location = new System.Drawing.Point(2, 6);
			this.mTitleLabel.Name = "mTitleLabel";
			this.mTitleLabel.Size = new System.Drawing.Size(166, 16);
			this.mTitleLabel.TabIndex = 145;
			this.mTitleLabel.Text = "File Activity Log";
			this.mTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mTimer
			// 
			this.mTimer.Tick += new System.EventHandler(this.mTimer_Tick);
			// 
			// mToolTip
			// 
			this.mToolTip.Active = false;
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// StatusExplorerControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.mDetailControlContainer);
			this.Controls.Add(this.mSplitter);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.mToolBarContainer);
			this.Name = "StatusExplorerControl";
			this.Size = new System.Drawing.Size(798, 552);
			this.mToolBarContainer.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel8.ResumeLayout(false);
			this.mDetailControlContainer.ResumeLayout(false);
			this.mLogControl.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.mSelectedFilePanel.ResumeLayout(false);
			this.panel29.ResumeLayout(false);
			this.panel30.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.mStatusDetailControl.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        #region Init Lang
        /// <summary>
        /// Each caption is looked up by key, with the English text as fallback. Caption labels get
        /// a colon appended. If any lookup throws, the exception is logged and the labels not yet
        /// reached keep their designer text.
        /// </summary>
        private void InitLang()
        {
            try
            {
                CDPLang lCdpLang = CDPLang.GetCDPLang();
                this.mAddClientToolButton.Text = lCdpLang.GetString("T1030", "Change Appliance");
                this.mAddFolderToolButton.Text = lCdpLang.GetString("T1031", "Add New Folder");
                this.mAddApplicationButton.Text = lCdpLang.GetString("T1032", "Add Application");

                this.mVersionLabel.Text = lCdpLang.GetString("T1001", "Agent Tool");

                this.mFiltersCapLabel.Text = lCdpLang.GetString("T1033", "Filters") + ":";
                this.mQuotaCapLabel.Text = lCdpLang.GetString("T1034", "Quota") + ":";
                this.mManagementCapLabel.Text = lCdpLang.GetString("T1035", "Management") + ":";
                this.mOffsiteBackupCapLabel.Text = lCdpLang.GetString("T1036", "Offsite Backup") + ":";
                this.mPolicyNameCapLabel.Text = lCdpLang.GetString("T1037", "Policy Name") + ":";
                this.mAgentStateCapLabel.Text = lCdpLang.GetString("T1038", "Agent State") + ":";
                this.mUploadQueueCapLabel.Text = lCdpLang.GetString("T1039", "Upload Queue") + ":";
                this.mDiskAvailCapLabel.Text = lCdpLang.GetString("T1040", "Disk Available") + ":";
                this.mDiskUsedCapLabel.Text = lCdpLang.GetString("T1041", "Disk Used") + ":";
                this.mFileCountCapLabel.Text = lCdpLang.GetString("T1042", "File Count") + ":";
                this.mApplCapLabel.Text = lCdpLang.GetString("T1043", "Appliance") + ":";
                this.mCopyRightLabel.Text = lCdpLang.Copyright + "       ";
                this.mPolicySettingsLabel.Text = lCdpLang.GetString("T1045", "Policy Settings");
                this.mAgentStatusLabel.Text = lCdpLang.GetString("T1046", "Agent Status");
                this.mAgentInfoLabel.Text = lCdpLang.GetString("T1047", "Agent Information");

                this.columnHeader1.Text = lCdpLang.GetString("T1048", "Name");
                this.columnHeader2.Text = lCdpLang.GetString("T1049", "Start Date");
                this.columnHeader4.Text = lCdpLang.GetString("T1050", "Time");
                this.columnHeader5.Text = lCdpLang.GetString("T1051", "Size");
                this.columnHeader6.Text = lCdpLang.GetString("T1052", "Complete");

                this.mSelectedLabel.Text = lCdpLang.GetString("T1053", "Selected File");

                this.mNextFileTitleLabel.Text = lCdpLang.GetString("T1054", "Next File In Queue");
                this.mDirTitleLabel.Text = lCdpLang.GetString("T1055", "Current Directory Upload");
                this.mTitleLabel.Text = lCdpLang.GetString("T1056", "File Activity Log");
            }
            catch (Exception aException)
            {
                AppMonitor.getInstance().logException(aException);
            }
        }
        #endregion

        #region Public

        public void setControlFocus()
        {
            this.mActivityLogListView.Focus();
        }

        /// <summary>
        /// mServerName starts empty, so the first call only records the server name and applies the
        /// button visibility. A later call that sees a different server stops the timer, clears the
        /// list, reloads state and the log, marks agent status as uninitialized so the next ticks
        /// poll it, and switches to the faster interval.
        /// </summary>
        public void initialize()
        {
            DratavoClientConnection lDratavoConnection = DratavoConnectionManager.GetConnection();

            if (this.mServerName != lDratavoConnection.ServerName)
            {
                if (this.mServerName != String.Empty)
                {
                    mTimer.Enabled = false;
                    mSelectedLabel.Visible = false;
                    this.mActivityLogListView.Items.Clear();
                    this.refreshState();
                    this.refreshActivityLog();
                    mAgentStatusInitialized = false;

                    // mTimerInterval1 is 500 ms. The tick handler raises the interval to
                    // mTimerInterval2 once the agent status reports initialized.
                    mTimer.Interval = this.mTimerInterval1;
                    refreshAgentStatus();
                }
                this.mServerName = lDratavoConnection.ServerName;

                // The folder and application buttons are only hidden here, and only when the
                // server name changes. No shown code makes them visible again.
                if(!AppMonitor.getInstance().isLocalManagementEnabled())
                {
                    mAddApplicationButton.Visible = false;
                    mAddFolderToolButton.Visible = false;
                }
            }
            // The timer is enabled on every call, including when the server is unchanged.
            mTimer.Enabled = true;
        }

        /// <summary>
        /// Takes one status snapshot and copies its fields into the value labels, then passes the
        /// same snapshot to the mini bar. Storing Initialized here is what lets mTimer_Tick stop
        /// polling on every tick.
        /// </summary>
        public void refreshAgentStatus()
        {
            AgentStatusManager lAgentStatusManager = AgentStatusManager.GetAgentStatusManager();
            AgentStatusData lStatus = lAgentStatusManager.GetAgentStatusData();
            mAgentStatusInitialized = lAgentStatusManager.Initialized;

            mVersionLabel.Text = lStatus.VersionLong;
            mApplianceLabel.Text = lStatus.Appliance;
            mFileCountLabel.Text = lStatus.FileCount;
            mDiskUsedLabel.Text = lStatus.DiskUsed;
            mDiskAvailableLabel.Text = lStatus.DiskAvailable;
            mPolicyNameLabel.Text = lStatus.PolicyName;
            mOffsiteBackupLabel.Text = lStatus.OffsiteBackup;
            mManagementLabel.Text = lStatus.Management;
            mQuotaLabel.Text = lStatus.Quota;
            mFiltersLabel.Text = lStatus.Filters;

            refreshMiniStatusBar(lStatus);
        }

        /// <summary>
        /// Used while the view has no parent. Only the mini bar is updated, but the initialized
        /// flag is still recorded.
        /// </summary>
        public void refreshMiniStatusBar()
        {
            AgentStatusManager lAgentStatusManager = AgentStatusManager.GetAgentStatusManager();
            AgentStatusData lStatus = lAgentStatusManager.GetAgentStatusData();
            mAgentStatusInitialized = lAgentStatusManager.Initialized;
            refreshMiniStatusBar(lStatus);
        }

        /// <summary>
        /// setMini must have been called before this, because mMiniStatusControl is only assigned
        /// there.
        /// </summary>
        public void refreshMiniStatusBar(AgentStatusData agentStatusData)
        {
            mMiniStatusControl.setStatusInfo(
                agentStatusData.VersionShort, 
                agentStatusData.DiskUsed,
                agentStatusData.FileCount);
        }

        private static string GetCurrentDirUpload()
        {
            return CDPLang.GetCDPLang().GetString("T1055", "Current Directory Upload");
        }

        private static string GetIdle()
        {
            return CDPLang.GetCDPLang().GetString("T1616", "Idle");
        }

        /// <summary>
        /// Rows are classified by comparing their status text with this translated string, so the
        /// same key must be used wherever Complete is written or checked.
        /// </summary>
        private static string GetComplete()
        {
            return CDPLang.GetCDPLang().GetString("T1052", "Complete");
        }

        private static string GetInProgress()
        {
            return CDPLang.GetCDPLang().GetString("T1642", "In Progress");
        }

        public void setMini(MiniStatusControl aMiniStatusControl)
        {
            this.mMiniStatusControl = aMiniStatusControl;
        }

        /// <summary>
        /// Uses at most the first 100 records and walks them from the last back to the first. Each
        /// new row is inserted at the top, so record 0 ends up first. With 3 records, [2] is
        /// inserted, then [1], then [0], giving the order 0, 1, 2.
        /// </summary>
        public void refreshActivityLog()
        {
            CDPAgentBackupLog[] lLogs = CDPAgentBackupLog.GetBackupLogs();
            int lSize = 0;
            if (lLogs.Length > 100)
            {
                lSize = 100;
            }
            else 
            {
                lSize = lLogs.Length;
            }

            bool lNoCurrentDirUpload = false;
            
            for (int i = lSize - 1; i >= 0; i--)
            {
                ListViewItem lItem = this.buildListViewItem(lLogs[i]);
                // updateListView returns true when a row was inserted or changed. A row that is
                // still in progress is always removed and reinserted, so while any upload is
                // running this branch runs on every pass.
                if (lItem != null && this.updateListView(lItem))
                {
                    lNoCurrentDirUpload = true;
                    mDirTitleLabel.Text = GetCurrentDirUpload();
                    mNextFileTitleLabel.Visible = true;
                    mDirLabel.Visible = true;
                    mFileLabel.Visible = true;
                }
            }

            // No row was added or changed in this pass, so the header shows Idle, with a leading
            // space, and the directory and next-file lines are hidden.
            if (!lNoCurrentDirUpload)
            {
                mDirTitleLabel.Text =  " " + GetIdle();
                mNextFileTitleLabel.Visible = false;
                mDirLabel.Visible = false;
                mFileLabel.Visible = false;
            }
        }

        /// <summary>
        /// Reads the agent's queue size and state once. It writes them both to the combined status
        /// line and to the left panel labels, and shows only the file name of the next queued file.
        /// </summary>
        public void refreshState()
        {
            CDPAgentStatus lStatus = CDPAgentStatus.GetCDPAgentStatus();
            string lQueueSize = Convert.ToString(lStatus.QueueSize);
            string lState = this.getState(lStatus);

            CDPLang lCdpLang = CDPLang.GetCDPLang();
            mStatusLabel.Text = lCdpLang.GetString("T1057", "File Queue") + ": "
                + lQueueSize + " " + lCdpLang.GetString("T1058", "State") + ": " + lState;
            mFileLabel.Text = DratavoConnection.GetFileName(lStatus.NextFile);
            mFileUploadQueueLabel.Text = lQueueSize;
            mAgentStateLabel.Text = lState;
        }

        #endregion

        #region Private

        /// <summary>
        /// Turns the agent state into translated text. A state outside the six listed cases yields
        /// an empty string.
        /// </summary>
        private string getState(CDPAgentStatus aStatus)
        {
            CDPLang lCDPLang = CDPLang.GetCDPLang();
            string lState = "";
            switch (aStatus.State)
            {
                case CDPAgentState.Normal:
                    lState = lCDPLang.GetString("T1475", "Normal");
                    break;
                case CDPAgentState.FailedToRefresh:
                    lState = lCDPLang.GetString("T1476", "FailedToRefresh");
                    break;
                case CDPAgentState.Refreshing:
                    lState = lCDPLang.GetString("T1477", "Refreshing");
                    break;
                case CDPAgentState.Seeding:
                    lState = lCDPLang.GetString("T1478", "Seeding");
                    break;
                case CDPAgentState.Shutdown:
                    lState = lCDPLang.GetString("T1479", "Shutdown");
                    break;
                case CDPAgentState.Unknown:
                    lState = lCDPLang.GetString("T1480", "Unknown");
                    break;
            }

            return lState;
        }

        /// <summary>
        /// Returns null, meaning no row, for results that are not worth listing. For example, an
        /// incomplete upload with UploadDataSize 0 is skipped, while the same upload with 512 bytes
        /// is shown as In Progress. Out-of-date-client and could-fail results are likewise dropped
        /// only when nothing was uploaded.
        /// </summary>
        private ListViewItem buildListViewItem(CDPAgentBackupLog aFileUpload)
        {
            ListViewItem lLvItem = null;

            if (
                aFileUpload.Result == DratavoErrorCode.ERR_BACKUP_NOT_REQUIRED ||
                aFileUpload.Result == DratavoErrorCode.ERR_FILE_BACKUP_ABORTED ||
                aFileUpload.Result == DratavoErrorCode.ERR_BACKUP_LATER ||
                aFileUpload.Result == DratavoErrorCode.ERR_OVERQUOTA ||
                ((aFileUpload.Result == DratavoErrorCode.ERR_CLIENTOUTOFDATE ||
                aFileUpload.Result == DratavoErrorCode.ERR_FILE_BACKUP_COULDFAIL ||
                !aFileUpload.IsUploadComplete) && aFileUpload.UploadDataSize == 0))
            {
                return lLvItem;
            }

            lLvItem = new ListViewItem();
            // The Tag is the full path for application backups. For file backups it is replaced
            // below by the directory, and that value reaches the selected-file box and the
            // current-directory line.
            lLvItem.Tag = aFileUpload.Path;
            
            if (aFileUpload.IsApplicationBackup)
            {
                lLvItem.SubItems[0].Text = aFileUpload.Path;
            }
            else
            {
                lLvItem.SubItems[0].Text = DratavoConnection.GetFileName(aFileUpload.Path);
                lLvItem.Tag = DratavoConnection.GetDirectoryName(aFileUpload.Path);
            }

            // The formatted start time doubles as half of the row's identity in updateListView.
            // Two records with the same path and the same start second are therefore treated as
            // one row.
            lLvItem.SubItems.Add(aFileUpload.StartTime.ToLocalTime().ToString("MM/dd/yy hh:mm:ss tt"));

            TimeSpan lTimeSpan;
            if (aFileUpload.IsUploadComplete)
            {
                lTimeSpan = aFileUpload.EndTime - aFileUpload.StartTime;
            }
            else
            {
                // An unfinished upload is timed against UtcNow, so StartTime is treated as UTC,
                // the same assumption the ToLocalTime call above makes.
                lTimeSpan = DateTime.UtcNow - aFileUpload.StartTime;
            }

            // The whole hours are printed, days included. For example, a span of 1 day 2 hours
            // shows as 26:00:00.
            string lDurationString = String.Format("{0:00}:{1:00}:{2:00}", 
                (long)lTimeSpan.TotalHours, lTimeSpan.Minutes, lTimeSpan.Seconds);

            lLvItem.SubItems.Add(lDurationString);
            lLvItem.SubItems.Add(DirUtils.getFileSizeInKBString(aFileUpload.UploadDataSize));

            string lCode = "";
            // A finished upload is gray when its result is no error, and red with the error name
            // otherwise. A running upload is bold and also sets the current-directory line from
            // its Tag.
            if (aFileUpload.IsUploadComplete)
            {
                lCode = this.getErrorCode(aFileUpload.Result);
                if (lCode.Equals(GetComplete()))
                {
                    lLvItem.Font = new Font(lLvItem.Font, FontStyle.Regular);
                    lLvItem.ForeColor = Color.Gray;
                }
                else
                {
                    lLvItem.Font = new Font(lLvItem.Font, FontStyle.Regular);
                    lLvItem.ForeColor = Color.Red;
                }
                lLvItem.SubItems.Add(lCode);
            }
            else
            {
                lLvItem.SubItems.Add(GetInProgress());
                lLvItem.Font = new Font(lLvItem.Font, FontStyle.Bold);
                lLvItem.ForeColor = Color.FromArgb(8, 20, 68);
                this.setCurrentDir((string)lLvItem.Tag);
            }
            
            // This sixth subitem, the full path, has no column header. It exists only as the match
            // key at index 5 in updateListView.
            lLvItem.SubItems.Add(aFileUpload.Path);

            return lLvItem;
        }

        /// <summary>
        /// A row matches when both the full path (index 5) and the start time text (index 1) are
        /// equal. A matching in-progress row is removed and the new row is inserted at the top. A
        /// matching finished row has its time, size, status and path overwritten, and is restyled
        /// only if hasItemChanged reports a difference.
        /// </summary>
        private bool updateListView(ListViewItem aLogItem)
        {
            bool lAdd = false;
            bool lExist = false;
            for (int i = 0; i < this.mActivityLogListView.Items.Count; i ++)
            {
                ListViewItem lItem = (ListViewItem)this.mActivityLogListView.Items[i];
                string s = lItem.SubItems[5].Text;
                string s2 = aLogItem.SubItems[5].Text;
                if (s.Equals(s2) && lItem.SubItems[1].Text.Equals(aLogItem.SubItems[1].Text))
                {
                    lExist = true;
                   if (lItem.SubItems[4].Text.Equals(GetInProgress()))
                   {
                       this.mActivityLogListView.Items.RemoveAt(i);
                       lExist = false;
                   }
                   else
                   {
                       lAdd = this.hasItemChanged(lItem, aLogItem);
                
                        if (lAdd)
                        {
                            lItem.SubItems[2].Text = aLogItem.SubItems[2].Text; //duration
                            lItem.SubItems[3].Text = aLogItem.SubItems[3].Text; //size
                            lItem.SubItems[4].Text = aLogItem.SubItems[4].Text; //complete
                            lItem.SubItems[5].Text = aLogItem.SubItems[5].Text; //path

                            if (lItem.SubItems[4].Text.Equals(GetComplete()))
                            {
                                lItem.Font = new Font(lItem.Font, FontStyle.Regular);
                                lItem.ForeColor = Color.Gray;
                            }
                            else if(lItem.SubItems[4].Text.Equals(GetInProgress()))
                            {
                                lItem.Font = new Font(lItem.Font, FontStyle.Bold);
                                // Running rows refreshed in place get this blue, which differs
                                // from the navy that buildListViewItem gives new running rows.
                                lItem.ForeColor = Color.FromArgb(6, 116, 177);
                            }
                            else
                            {
                                lItem.Font = new Font(lItem.Font, FontStyle.Regular);
                                lItem.ForeColor = Color.Red;
                            }
                        }
                    }
                }
            }

            if (!lExist)
            {
                // Trimming happens only above 100 rows, before the insert. With 101 rows, one is
                // dropped and one added, so the list holds at most 101.
                if (this.mActivityLogListView.Items.Count > 100)
                {
                    int lIndex = this.mActivityLogListView.Items.Count - 1;
                    this.mActivityLogListView.Items.RemoveAt(lIndex);
                }
                this.mActivityLogListView.Items.Insert(0, aLogItem);
                lAdd = true;
            }

            return lAdd;
        }

        /// <summary>
        /// Compares only the time, size and status columns, indices 2 to 4. A change in the name or
        /// path alone does not count.
        /// </summary>
        public bool hasItemChanged(ListViewItem aItem, ListViewItem aNewItem)
        {
            bool lChanged = false;
            for (int i = 2; i <= 4; i ++)
            {
                if (!aItem.SubItems[i].Text.Equals(aNewItem.SubItems[i].Text))
                {
                    lChanged = true;
                }
            }

            return lChanged;
        }

        /// <summary>
        /// Refresh repaints the text box at once rather than waiting for the next paint message.
        /// </summary>
        private void setCurrentDir(string aDir)
        {
            mDirLabel.Text = aDir;
            mDirLabel.Refresh();
        }

        /// <summary>
        /// Any result other than no-error is shown as the enum member's name, produced by string
        /// concatenation.
        /// </summary>
        private string getErrorCode(DratavoErrorCode aErrorCode)
        {
            if (aErrorCode == DratavoErrorCode.ERR_NOERROR)
            {
                return GetComplete();
            }
            return "" + aErrorCode;
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Index 0 is the hidden toggle button, so visible buttons start at 1. Adding or reordering
        /// buttons in InitializeComponent shifts these cases.
        /// </summary>
        private void toolBarClick(object sender, ToolBarButtonClickEventArgs e)
        {
            int lButtonIndex = mNavBar.Buttons.IndexOf(e.Button);
            switch(lButtonIndex)
            {
                case 1:
                    this.changeApplianceClick();
                    break;
                case 2:
                    this.addFolderClick();
                    break;
                case 3:
                    this.addApplicationClick();
                    break;
                default:
                    break;
            }
        }

        private void changeApplianceClick()
        {
            AppMonitor.getInstance().selectServer(true);
        }

        private void addFolderClick()
        {
            FolderBackupCommand.addNewDirectory();
        }

        private void addApplicationClick()
        {
            AppBackupCommand.addAppBackup();
        }

        /// <summary>
        /// Once initialized at the 1000 ms interval, agent status refreshes every 3 ticks, about 3
        /// seconds, and the log and state every 2 ticks, about 2 seconds. Before that, agent status
        /// is polled on every tick.
        /// </summary>
        private void mTimer_Tick(object sender, System.EventArgs e)
        {
            this.mAgentRefreshCount++;
            this.mActivityLogCount ++;

            if (!mAgentStatusInitialized || mAgentRefreshCount >= 3)
            {
                mAgentRefreshCount = 0;
                if (this.IsActive)
                {
                    this.refreshAgentStatus();
                }
                else 
                {
                    this.refreshMiniStatusBar();
                }

                // The interval is changed only once, when it first differs from mTimerInterval2
                // after initialization.
                if (mAgentStatusInitialized && mTimer.Interval != mTimerInterval2)
                {
                    mTimer.Interval = mTimerInterval2;
                }
            }

            if (mActivityLogCount >= 2)
            {
                // The log is rebuilt before the state, so the next-file line written by
                // refreshState overrides nothing set by refreshActivityLog apart from that line's
                // own text.
                this.refreshActivityLog();
                this.refreshState();
                mActivityLogCount = 0;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// A view with no parent counts as hidden, and then only the mini status bar is refreshed.
        /// </summary>
        private bool IsActive
        {
            get { return this.Parent != null; }
        }

        #endregion

        #region Attributes

        private System.Windows.Forms.ImageList mToolBarImages;
		private System.Windows.Forms.Panel mToolBarContainer;
		public System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.ToolBar mNavBar;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton mAddClientToolButton;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel mDetailControlContainer;
		private System.Windows.Forms.Timer mTimer;
		private System.Windows.Forms.Panel mLogControl;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip mToolTip;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Panel mStatusDetailControl;
		private System.Windows.Forms.Label mTitleLabel;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.TextBox mStatusLabel;
		private System.Windows.Forms.TextBox mNextFileTitleLabel;
		private System.Windows.Forms.TextBox mDirLabel;
		private System.Windows.Forms.TextBox mDirTitleLabel;
		private System.Windows.Forms.TextBox mFileLabel;
		private System.Windows.Forms.Panel panel8;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.ToolBarButton mAddFolderToolButton;
		private System.Windows.Forms.ToolBarButton mAddApplicationButton;
		private System.Windows.Forms.Panel panel29;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Panel panel30;
		private System.Windows.Forms.Panel panel31;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ListView mActivityLogListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.TextBox mCurrentDir;
		private System.Windows.Forms.TextBox mSelectedLabel;
		private System.Windows.Forms.Panel mSelectedFilePanel;
		private System.Windows.Forms.Label mApplianceLabel;
		private System.Windows.Forms.Label mFileCountLabel;
		private System.Windows.Forms.Label mDiskUsedLabel;
		private System.Windows.Forms.Label mDiskAvailableLabel;
		private System.Windows.Forms.Label mFileUploadQueueLabel;
		private System.Windows.Forms.Label mAgentStateLabel;
		private System.Windows.Forms.Label mPolicyNameLabel;
		private System.Windows.Forms.Label mOffsiteBackupLabel;
		private System.Windows.Forms.Label mManagementLabel;
		private System.Windows.Forms.Label mQuotaLabel;
		private System.Windows.Forms.Label mFiltersLabel;
		private System.Windows.Forms.Splitter mSplitter;
		private System.Windows.Forms.Label mVersionLabel;
		private System.Windows.Forms.Panel panel26;
		private System.Windows.Forms.Panel panel28;
		private System.Windows.Forms.Label mFiltersCapLabel;
		private System.Windows.Forms.Label mQuotaCapLabel;
		private System.Windows.Forms.Label mManagementCapLabel;
		private System.Windows.Forms.Label mOffsiteBackupCapLabel;
		private System.Windows.Forms.Label mPolicyNameCapLabel;
		private System.Windows.Forms.Label mAgentStateCapLabel;
		private System.Windows.Forms.Label mUploadQueueCapLabel;
		private System.Windows.Forms.Label mDiskAvailCapLabel;
		private System.Windows.Forms.Label mDiskUsedCapLabel;
		private System.Windows.Forms.Label mFileCountCapLabel;
		private System.Windows.Forms.Label mApplCapLabel;
		private System.Windows.Forms.Label mCopyRightLabel;
		private System.Windows.Forms.Label mPolicySettingsLabel;
		private System.Windows.Forms.Label mAgentStatusLabel;
		private System.Windows.Forms.Label mAgentInfoLabel;
        /// <summary>
        /// Assigned through setMini and used on every status refresh.
        /// </summary>
        private dratavo.app.ui.MiniStatusControl mMiniStatusControl;

        /// <summary>
        /// Empty until the first initialize, which lets initialize tell a first call from a server
        /// change.
        /// </summary>
        private string mServerName = string.Empty;
        /// <summary>
        /// Tick counters reset by mTimer_Tick after 3 and 2 ticks respectively.
        /// </summary>
        private int mAgentRefreshCount;
        private int mActivityLogCount;

        /// <summary>
        /// Timer intervals in milliseconds: the fast one while agent status is uninitialized, the
        /// slow one afterwards.
        /// </summary>
        private int mTimerInterval1 = 500;
        private int mTimerInterval2 = 1000;
        /// <summary>
        /// Mirrors AgentStatusManager.Initialized as of the last refresh. initialize resets it to
        /// false when the server changes.
        /// </summary>
        private bool mAgentStatusInitialized = false;

        #endregion

    }
    #endregion

}
