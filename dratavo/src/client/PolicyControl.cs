/*
 * Shows the details of one policy in a panel: a title, a name/value list of its settings, common
 * folders and applications, and an explorer list driven by an ExplorerController. The constructor
 * builds the layout, hooks the toolbar and localizes the labels, but nothing policy-specific
 * appears until initialize is called with a policy. The toolbar buttons and the context menu items
 * share three actions: managing agents, editing the policy and removing it, the last two handed to
 * PolicyCommand. Managing agents opens a modal dialog and then rebuilds the whole view from the
 * stored policy.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using dratavo.arch.explorer;
using dratavo.arch.lang;
using dratavo.app.ui;
using Dratavo.CDPClientCore;

namespace dratavo.client
{
	/// <summary>
	/// Summary description for PolicyControl.
	/// </summary>
	public class PolicyControl : dratavo.app.ui.ViewControl
    {
        private IContainer components;
        private ImageList mImageList;
        private Panel mDetailPanel;
        private Panel mDetailControlContainer;
        private Label mTitleLabel;
        private Panel panel3;
        private ListView mPolicyInfoListView;
        private ColumnHeader backupname;
        private ColumnHeader columnHeader2;
        private Splitter splitter1;
        private Panel panel2;
        private ListView mExplorerListView;
        private ColumnHeader columnHeader1;
        /// <summary>
        /// Given this control at construction and handed a new start point on every initialize
        /// call.
        /// </summary>
        private ExplorerController mDratavoClientExplorer = null;
        public ContextMenu mContextMenu;
        private Panel mDetailControl;
        private MenuItem mManageClientsMenuItem;
        private MenuItem mEditPolicyMenuItem;
        private MenuItem mRemovePolicyMenuItem;
        private Panel panel4;
        private Panel panel1;
        private ToolBar mNavBar;
        private ToolBarButton toolBarButton1;
        private ToolBarButton toolBarButton7;
        private ToolBarButton toolBarButton11;
        /// <summary>
        /// The policy currently shown; it stays null until initialize runs, and every action
        /// handler dereferences it.
        /// </summary>
        private Policy mPolicy;

        public PolicyControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            mDratavoClientExplorer = new ExplorerController(this);
            // The toolbar raises one event for all of its buttons, so the handler tells them apart
            // by position.
            mNavBar.ButtonClick += new ToolBarButtonClickEventHandler(toolBarClick);
         
            // Runs after InitializeComponent so that every label, button and menu item it renames
            // already exists.
            InitLang();
		}

        private void toolBarClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // The indexes follow the order the buttons were added in InitializeComponent, so
            // reordering those buttons changes which action each one fires.
            int index = mNavBar.Buttons.IndexOf(e.Button);
            switch (index)
            {
                // manage agents
                case 0:
                    manageClients();
                    break;

                // edit policy
                case 1:
                    PolicyCommand.editPolicy(mPolicy);
                    break;

                // remove policy
                case 2:
                    PolicyCommand.removePolicy(mPolicy.Name);
                    break;
            }
        }

        private void manageClients()
        {
            PolicyManageClients dlg = new PolicyManageClients(mPolicy);
            // ShowDialog blocks until the dialog closes, so the refresh below runs only after the
            // agent dialog is finished.
            dlg.ShowDialog(this);
            dlg.Dispose();
            // Rebuilds the title, info list and explorer from mPolicy again rather than updating
            // single rows.
            initialize(mPolicy);
        }

        /// <summary>
        /// Can be called repeatedly, because the info list is cleared and the explorer gets a fresh
        /// start point each time.
        /// </summary>
        public void initialize(Policy aPolicy)
        {
            this.mPolicy = aPolicy;
            this.mTitleLabel.Text = CDPLang.GetCDPLang().GetString("T1272", "Policy") + " [ " + aPolicy.Name + " ]";

            loadPolicyInfo(aPolicy);

            PolicyChildView startPoint = new PolicyChildView(null);
            startPoint.init(aPolicy);

            // The start point is set before start on every call, so the explorer begins from the
            // view built for this policy.
            mDratavoClientExplorer.setStartPoint(startPoint);
            mDratavoClientExplorer.start();


        }

        private void loadPolicyInfo(Policy aPolicy)
        {
            mPolicyInfoListView.Items.Clear();
            CDPLang lang = CDPLang.GetCDPLang();
            // Only the local quota is listed, and with no space before the unit, so a quota of 5
            // shows as "5" directly followed by lang.GB.
            createItem(CDPLang.GetCDPLang().GetString("T1034", "Quota"), Convert.ToString(aPolicy.LocalQuota) + lang.GB);

            // A null filter and an empty filter both show the localized "None set." text rather
            // than a blank value.
            if (aPolicy.BackupExclusionFilter == null || aPolicy.BackupExclusionFilter.Length == 0)
            {
                createItem(lang.GetString("T1033", "Filters"),
                    lang.GetString("T1640", "None set.") );
            }
            else
            {
                createItem(lang.GetString("T1033", "Filters"), aPolicy.BackupExclusionFilter);
            }

            createItem(lang.GetString("T1277", "Offsite Setting"),
                    lang.BoolToString(aPolicy.OffsiteStorageEnabled));

            createItem(lang.GetString("T1278", "Local Management"), 
                    lang.BoolToString(aPolicy.LocalManagementEnabled));

            // sort into file folders and apps
            ArrayList folders = new ArrayList();
            ArrayList applications = new ArrayList();
            // Each application item goes to exactly one of the two lists, decided by whether its
            // backup application is file-system data.
            for (int i = 0; i < aPolicy.Applications.Length; i++)
            {
                ApplicationBackupItem p = aPolicy.Applications[i];
                if (p.BackupApplication.IsFileSystemDataBackup)
                {
                    string folder = p.Description;
                    // Drops the first 15 characters of the description; a description shorter than
                    // that makes Substring throw, and nothing here catches it.
                    folder = folder.Substring(15);
                    if (p.IsOffsite)
                    {
                        // An offsite item keeps its name and gains a colon and the localized
                        // offsite word, so "Docs" becomes "Docs:" followed by that word.
                        folder += ":" + lang.GetString("T1200","Offsite");
                    }
                    folders.Add(folder);
                }
                else
                {
                    string application = p.Description;
                    if (p.IsOffsite)
                    {
                        application += ":" + lang.GetString("T1200", "Offsite");
                    }
                    applications.Add(application);
                }
            }

            // Both rows are always added, even for an empty list, in which case addCommas supplies
            // the "None set." text.
            createItem(lang.GetString("T1279", "Common Folders"), addCommas(folders));
            createItem(lang.GetString("T1280", "Common Applications"), addCommas(applications));
        }


        /// <summary>
        /// Joins the items with commas and no spaces: "A", "B", "C" give "A,B,C", a single item
        /// gives just that item, and no items give the localized "None set." text.
        /// </summary>
        private string addCommas(ArrayList aList)
        {
            string returnvalue = "";
            for (int i=0; i<aList.Count; i++)
            {
                returnvalue += aList[i];
                // Skips the comma after the last item so the result has no trailing separator.
                if ( i+1 < aList.Count)
                {
                    returnvalue += ",";
                }
            }
            // Also true when the list holds a single empty string, which then shows "None set." as
            // well.
            if (returnvalue.Length == 0)
            {
                returnvalue = CDPLang.GetCDPLang().GetString("T1640","None set.");
            }
            return returnvalue ;
        }

        /// <summary>
        /// Rows appear in call order, so the order of createItem calls in loadPolicyInfo is the
        /// order shown to the user.
        /// </summary>
        private void createItem(string aKey, string aValue)
        {
            PolicyStatusListViewItem item = new PolicyStatusListViewItem();
            item.init(aKey, aValue);
            mPolicyInfoListView.Items.Add(item);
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

        /// <summary>
        /// Renames columns, toolbar buttons and menu items through CDPLang; if any lookup throws,
        /// the exception is logged and the labels not yet reached keep their designer text.
        /// </summary>
        private void InitLang()
        {
            try
            {
                CDPLang lang = CDPLang.GetCDPLang();

                // set the PritaVio CDP Agents
                columnHeader1.Text = lang.GetString("T1211", "PritaVio CDP Agents");

                // set the [Name]
                backupname.Text = lang.GetString("T1048", "Name");

                // set the column label
                columnHeader2.Text = lang.GetString("T1281", "Value");

                // manage client
                toolBarButton1.Text = lang.GetString("T1282", "Manage Agents");

                //policy edit
                toolBarButton7.Text = lang.GetString("T1207", "Edit Policy");

                // policy remove
                toolBarButton11.Text = lang.GetString("T1283", "Remove Policy");

                // Placeholder title with empty brackets until initialize puts the policy name
                // between them, giving for example "Policy [ Daily ]".
                mTitleLabel.Text = lang.GetString("T1272", "Policy") + " []";

                mManageClientsMenuItem.Text = lang.GetString("T1282", "Manage Agents");
                mEditPolicyMenuItem.Text = lang.GetString("T1207", "Edit Policy");
                mRemovePolicyMenuItem.Text = lang.GetString("T1283", "Remove Policy");


                
            }
            catch (Exception ex)
            {
                AppMonitor.getInstance().logException(ex);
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PolicyControl));
            this.mImageList = new System.Windows.Forms.ImageList(this.components);
            this.mDetailPanel = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.mDetailControl = new System.Windows.Forms.Panel();
            this.mExplorerListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel3 = new System.Windows.Forms.Panel();
            this.mPolicyInfoListView = new System.Windows.Forms.ListView();
            this.backupname = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.mDetailControlContainer = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.mNavBar = new System.Windows.Forms.ToolBar();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton7 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton11 = new System.Windows.Forms.ToolBarButton();
            this.panel4 = new System.Windows.Forms.Panel();
            this.mTitleLabel = new System.Windows.Forms.Label();
            this.mContextMenu = new System.Windows.Forms.ContextMenu();
            this.mManageClientsMenuItem = new System.Windows.Forms.MenuItem();
            this.mEditPolicyMenuItem = new System.Windows.Forms.MenuItem();
            this.mRemovePolicyMenuItem = new System.Windows.Forms.MenuItem();
            this.mDetailPanel.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.mDetailControlContainer.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // mImageList
            // 
            this.mImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.mImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
            this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // mDetailPanel
            // 
            this.mDetailPanel.BackColor = System.Drawing.SystemColors.Control;
            this.mDetailPanel.Controls.Add(this.panel2);
            this.mDetailPanel.Controls.Add(this.splitter1);
            this.mDetailPanel.Controls.Add(this.panel3);
            this.mDetailPanel.Controls.Add(this.mDetailControlContainer);
            this.mDetailPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mDetailPanel.Location = new System.Drawing.Point(0, 0);
            this.mDetailPanel.Name = "mDetailPanel";
            this.mDetailPanel.Size = new System.Drawing.Size(512, 400);
            this.mDetailPanel.TabIndex = 99;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Gray;
            this.panel2.Controls.Add(this.mDetailControl);
            this.panel2.Controls.Add(this.mExplorerListView);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.DockPadding.All = 2;
            this.panel2.Location = new System.Drawing.Point(0, 256);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(512, 144);
            this.panel2.TabIndex = 109;
            // 
            // mDetailControl
            // 
            this.mDetailControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.mDetailControl.Location = new System.Drawing.Point(2, 142);
            this.mDetailControl.Name = "mDetailControl";
            this.mDetailControl.Size = new System.Drawing.Size(508, 0);
            this.mDetailControl.TabIndex = 104;
            // 
            // mExplorerListView
            // 
            this.mExplorerListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mExplorerListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.mExplorerListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mExplorerListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.mExplorerListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.mExplorerListView.Location = new System.Drawing.Point(2, 2);
            this.mExplorerListView.MultiSelect = false;
            this.mExplorerListView.Name = "mExplorerListView";
            this.mExplorerListView.Size = new System.Drawing.Size(508, 140);
            this.mExplorerListView.TabIndex = 103;
            this.mExplorerListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "PritaVio CDP Agents";
            this.columnHeader1.Width = 434;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 253);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(512, 3);
            this.splitter1.TabIndex = 108;
            this.splitter1.TabStop = false;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Gray;
            this.panel3.Controls.Add(this.mPolicyInfoListView);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.DockPadding.All = 2;
            this.panel3.Location = new System.Drawing.Point(0, 64);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(512, 189);
            this.panel3.TabIndex = 107;
            // 
            // mPolicyInfoListView
            // 
            this.mPolicyInfoListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mPolicyInfoListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.backupname,
            this.columnHeader2});
            this.mPolicyInfoListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mPolicyInfoListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.mPolicyInfoListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.mPolicyInfoListView.Location = new System.Drawing.Point(2, 2);
            this.mPolicyInfoListView.MultiSelect = false;
            this.mPolicyInfoListView.Name = "mPolicyInfoListView";
            this.mPolicyInfoListView.Size = new System.Drawing.Size(508, 185);
            this.mPolicyInfoListView.TabIndex = 102;
            this.mPolicyInfoListView.View = System.Windows.Forms.View.Details;
            // 
            // backupname
            // 
            this.backupname.Text = "Name";
            this.backupname.Width = 136;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            this.columnHeader2.Width = 356;
            // 
            // mDetailControlContainer
            // 
            this.mDetailControlContainer.BackColor = System.Drawing.SystemColors.Control;
            this.mDetailControlContainer.Controls.Add(this.panel1);
            this.mDetailControlContainer.Controls.Add(this.panel4);
            this.mDetailControlContainer.Dock = System.Windows.Forms.DockStyle.Top;
            this.mDetailControlContainer.DockPadding.Left = 2;
            this.mDetailControlContainer.DockPadding.Right = 2;
            this.mDetailControlContainer.DockPadding.Top = 2;
            this.mDetailControlContainer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.mDetailControlContainer.Location = new System.Drawing.Point(0, 0);
            this.mDetailControlContainer.Name = "mDetailControlContainer";
            this.mDetailControlContainer.Size = new System.Drawing.Size(512, 64);
            this.mDetailControlContainer.TabIndex = 100;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.mNavBar);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(2, 26);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(508, 38);
            this.panel1.TabIndex = 104;
            // 
            // mNavBar
            // 
            this.mNavBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.mNavBar.AutoSize = false;
            this.mNavBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButton1,
            this.toolBarButton7,
            this.toolBarButton11});
            this.mNavBar.ButtonSize = new System.Drawing.Size(1, 1);
            this.mNavBar.CausesValidation = false;
            this.mNavBar.Divider = false;
            this.mNavBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mNavBar.DropDownArrows = true;
            this.mNavBar.ImageList = this.mImageList;
            this.mNavBar.Location = new System.Drawing.Point(0, 0);
            this.mNavBar.Name = "mNavBar";
            this.mNavBar.ShowToolTips = true;
            this.mNavBar.Size = new System.Drawing.Size(508, 38);
            this.mNavBar.TabIndex = 88;
            this.mNavBar.Wrappable = false;
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.ImageIndex = 0;
            this.toolBarButton1.Text = "Manage Agents";
            // 
            // toolBarButton7
            // 
            this.toolBarButton7.ImageIndex = 1;
            this.toolBarButton7.Text = "Edit Policy";
            // 
            // toolBarButton11
            // 
            this.toolBarButton11.ImageIndex = 2;
            this.toolBarButton11.Text = "Remove Policy";
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.Gray;
            this.panel4.Controls.Add(this.mTitleLabel);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(2, 2);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(508, 24);
            this.panel4.TabIndex = 103;
            // 
            // mTitleLabel
            // 
            this.mTitleLabel.BackColor = System.Drawing.Color.Transparent;
            this.mTitleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mTitleLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.mTitleLabel.ForeColor = System.Drawing.Color.White;
            this.mTitleLabel.Location = new System.Drawing.Point(0, 0);
            this.mTitleLabel.Name = "mTitleLabel";
            this.mTitleLabel.Size = new System.Drawing.Size(508, 24);
            this.mTitleLabel.TabIndex = 2;
            this.mTitleLabel.Text = "Policy []";
            this.mTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mContextMenu
            // 
            this.mContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mManageClientsMenuItem,
            this.mEditPolicyMenuItem,
            this.mRemovePolicyMenuItem});
            // 
            // mManageClientsMenuItem
            // 
            this.mManageClientsMenuItem.Index = 0;
            this.mManageClientsMenuItem.Text = "Manage Agents";
            this.mManageClientsMenuItem.Click += new System.EventHandler(this.mManageClientsMenuItem_Click);
            // 
            // mEditPolicyMenuItem
            // 
            this.mEditPolicyMenuItem.Index = 1;
            this.mEditPolicyMenuItem.Text = "Edit Policy";
            this.mEditPolicyMenuItem.Click += new System.EventHandler(this.mEditPolicyMenuItem_Click);
            // 
            // mRemovePolicyMenuItem
            // 
            this.mRemovePolicyMenuItem.Index = 2;
            this.mRemovePolicyMenuItem.Text = "Remove Policy";
            this.mRemovePolicyMenuItem.Click += new System.EventHandler(this.mRemovePolicyMenuItem_Click);
            // 
            // PolicyControl
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.mDetailPanel);
            this.Name = "PolicyControl";
            this.Size = new System.Drawing.Size(512, 400);
            this.mDetailPanel.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.mDetailControlContainer.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        #region Menu Items
        /// <summary>
        /// The three context menu handlers call the same code as toolbar buttons 0, 1 and 2, so a
        /// change to one path belongs in the other as well.
        /// </summary>
        private void mManageClientsMenuItem_Click(object sender, System.EventArgs e)
        {
            manageClients();
        }

        /// <summary>
        /// As with toolbar button 2, removal is requested by policy name, while editing is handed
        /// the whole policy.
        /// </summary>
        private void mRemovePolicyMenuItem_Click(object sender, System.EventArgs e)
        {
            PolicyCommand.removePolicy(mPolicy.Name);
        }

        private void mEditPolicyMenuItem_Click(object sender, System.EventArgs e)
        {
            PolicyCommand.editPolicy(mPolicy);
        }


        #endregion
    }
}
