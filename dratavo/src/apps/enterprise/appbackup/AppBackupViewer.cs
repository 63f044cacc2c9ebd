/*
 * A WinForms user control that shows application backup data as a tree on the left, with an
 * attributes list and a children list on the right. The constructor builds the controls and
 * creates an AppNodeCollection for the given client name, then enables a timer. The first tick
 * disables the timer and runs LoadData, which shows a modal LoadProgress dialog over the
 * collection and builds the tree unless the load was cancelled. Selecting a node looks up its
 * backup item by the node's tag string, and untagged nodes fall back to the collection itself.
 * TreeDataChanged events refill the tree and restore the previous selection by tag prefix.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Text;

using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using dratavo.arch.lang;
using dratavo.app.ui;

namespace dratavo.apps.enterprise.appbackup
{
	public class AppBackupViewer : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel mToolBarPanel;
		private System.Windows.Forms.Panel mNavPanel;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TreeView mTreeView;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenu mTreeViewContextMenu;
		private System.Windows.Forms.Panel mDetailPanel;
		private System.Windows.Forms.Panel mDetailBottomPanel;
		private System.Windows.Forms.ListView mChildrenListView;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel mDetailTopPanel;
		private System.Windows.Forms.Label mTitleLabel;
		private System.Windows.Forms.Panel mDetailTopInnerPanel;
		private System.Windows.Forms.ToolBar mNodeToolBar;
		private System.Windows.Forms.ListView mAttributesListView;
		private System.Windows.Forms.ToolBar mNavBar;
		private AppNodeCollection mAppNodes;
		private System.Windows.Forms.Timer timerGo;
		private System.Windows.Forms.ToolBarButton tbbRefresh;
		private System.Windows.Forms.ImageList mNavBarImageList;
		private System.Windows.Forms.ToolBarButton tbbExpandAll;
		/// <summary>
		/// Pixels kept free when sizing the Value column to fill the list. For example, a width of
		/// 551 and an Attribute column of 100 give 551 - (100 + 5) = 446.
		/// </summary>
		private static int attrListViewColMargin = 5;      

		/// <summary>
		/// An empty client name is passed on to the collection unchanged.
		/// </summary>
		public AppBackupViewer() : this(String.Empty)
		{
		}

		public AppBackupViewer(string clientName)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// The collection must exist before the timer is enabled, because the first tick's
			// LoadData reads it; TreeDataChanged keeps the tree in step with later changes.
			mAppNodes = new AppNodeCollection(clientName);
			mAppNodes.TreeDataChanged += new AppNodeCollection.TreeDataChangedEventHandler(mAppNodes_TreeDataChanged);
			mAttributesListView.SizeChanged += new EventHandler(mAttributesListView_SizeChanged);

			InitControls();

			// Start data load (delay to get timing right)
			timerGo.Enabled = true;

			// Runs after InitControls, so the translated title replaces the "Applications" text
			// set there.
			InitLang();
		}

		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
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

		private void InitLang()
		{
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();
				tbbRefresh.Text = lang.GetString("T1151", "Refresh");
				tbbExpandAll.Text = lang.GetString("T1152", "Expand All");
				mTitleLabel.Text = lang.GetString("T1153", "Title");

				// overrides the title set above
				mTitleLabel.Text = lang.GetString("T1011", "Applications");
			}
			catch (Exception ex)
			{
				// If the language lookup fails, the failure is logged and the designer's English
				// texts stay in place.
				AppMonitor.getInstance().logException(ex);
			}
		}
		
		/// <summary>
		/// The Fill-docked detail panel is added before splitter1, the navigation panel and the
		/// toolbar panel, so the later-added docked controls take their edges first and the detail
		/// panel gets the remaining space.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AppBackupViewer));
			this.mToolBarPanel = new System.Windows.Forms.Panel();
			this.mNavBar = new System.Windows.Forms.ToolBar();
			this.tbbRefresh = new System.Windows.Forms.ToolBarButton();
			this.tbbExpandAll = new System.Windows.Forms.ToolBarButton();
			this.mNavBarImageList = new System.Windows.Forms.ImageList(this.components);
			this.mNavPanel = new System.Windows.Forms.Panel();
			this.mTreeView = new System.Windows.Forms.TreeView();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.mTreeViewContextMenu = new System.Windows.Forms.ContextMenu();
			this.mDetailPanel = new System.Windows.Forms.Panel();
			this.mDetailBottomPanel = new System.Windows.Forms.Panel();
			this.mChildrenListView = new System.Windows.Forms.ListView();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.mDetailTopPanel = new System.Windows.Forms.Panel();
			this.mDetailTopInnerPanel = new System.Windows.Forms.Panel();
			this.mAttributesListView = new System.Windows.Forms.ListView();
			this.mNodeToolBar = new System.Windows.Forms.ToolBar();
			this.mTitleLabel = new System.Windows.Forms.Label();
			this.timerGo = new System.Windows.Forms.Timer(this.components);
			this.mToolBarPanel.SuspendLayout();
			this.mNavPanel.SuspendLayout();
			this.mDetailPanel.SuspendLayout();
			this.mDetailBottomPanel.SuspendLayout();
			this.mDetailTopPanel.SuspendLayout();
			this.mDetailTopInnerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mToolBarPanel
			// 
			this.mToolBarPanel.Controls.Add(this.mNavBar);
			this.mToolBarPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mToolBarPanel.Location = new System.Drawing.Point(0, 0);
			this.mToolBarPanel.Name = "mToolBarPanel";
			this.mToolBarPanel.Size = new System.Drawing.Size(790, 28);
			this.mToolBarPanel.TabIndex = 0;
			// 
			// mNavBar
			// 
			this.mNavBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.tbbRefresh,
																					   this.tbbExpandAll});
			// Top, not Fill: Mono lays out an auto-sized ToolBar docked Fill in a taller panel over and
			// over without end (hanging DoEvents); the bar keeps its own height at the top either way.
			this.mNavBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.mNavBar.DropDownArrows = true;
			this.mNavBar.ImageList = this.mNavBarImageList;
			this.mNavBar.Location = new System.Drawing.Point(0, 0);
			this.mNavBar.Name = "mNavBar";
			this.mNavBar.ShowToolTips = true;
			this.mNavBar.Size = new System.Drawing.Size(790, 28);
			this.mNavBar.TabIndex = 0;
			this.mNavBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.mNavBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.mNavBar_ButtonClick);
			// 
			// tbbRefresh
			// 
			this.tbbRefresh.ImageIndex = 0;
			this.tbbRefresh.Text = "Refresh";
			// 
			// tbbExpandAll
			// 
			this.tbbExpandAll.ImageIndex = 1;
			this.tbbExpandAll.Text = "Expand All";
			// 
			// mNavBarImageList
			// 
			this.mNavBarImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mNavBarImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.mNavBarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mNavBarImageList.ImageStream")));
			this.mNavBarImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mNavPanel
			// 
			this.mNavPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.mNavPanel.Controls.Add(this.mTreeView);
			this.mNavPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.mNavPanel.DockPadding.All = 2;
			this.mNavPanel.Location = new System.Drawing.Point(0, 28);
			this.mNavPanel.Name = "mNavPanel";
			this.mNavPanel.Size = new System.Drawing.Size(232, 443);
			this.mNavPanel.TabIndex = 1;
			// 
			// mTreeView
			// 
			this.mTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mTreeView.ImageIndex = -1;
			this.mTreeView.Location = new System.Drawing.Point(2, 2);
			this.mTreeView.Name = "mTreeView";
			this.mTreeView.SelectedImageIndex = -1;
			this.mTreeView.Size = new System.Drawing.Size(228, 439);
			this.mTreeView.TabIndex = 0;
			this.mTreeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mTreeView_MouseUp);
			this.mTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.mTreeView_AfterSelect);
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.Control;
			this.splitter1.Location = new System.Drawing.Point(232, 28);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 443);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// mDetailPanel
			// 
			this.mDetailPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.mDetailPanel.Controls.Add(this.mDetailBottomPanel);
			this.mDetailPanel.Controls.Add(this.splitter2);
			this.mDetailPanel.Controls.Add(this.mDetailTopPanel);
			this.mDetailPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDetailPanel.DockPadding.All = 2;
			this.mDetailPanel.Location = new System.Drawing.Point(235, 28);
			this.mDetailPanel.Name = "mDetailPanel";
			this.mDetailPanel.Size = new System.Drawing.Size(555, 443);
			this.mDetailPanel.TabIndex = 4;
			// 
			// mDetailBottomPanel
			// 
			this.mDetailBottomPanel.Controls.Add(this.mChildrenListView);
			this.mDetailBottomPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDetailBottomPanel.Location = new System.Drawing.Point(2, 219);
			this.mDetailBottomPanel.Name = "mDetailBottomPanel";
			this.mDetailBottomPanel.Size = new System.Drawing.Size(551, 222);
			this.mDetailBottomPanel.TabIndex = 3;
			// 
			// mChildrenListView
			// 
			this.mChildrenListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mChildrenListView.Location = new System.Drawing.Point(0, 0);
			this.mChildrenListView.Name = "mChildrenListView";
			this.mChildrenListView.Size = new System.Drawing.Size(551, 222);
			this.mChildrenListView.TabIndex = 0;
			// 
			// splitter2
			// 
			this.splitter2.BackColor = System.Drawing.SystemColors.Control;
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter2.Location = new System.Drawing.Point(2, 216);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(551, 3);
			this.splitter2.TabIndex = 2;
			this.splitter2.TabStop = false;
			// 
			// mDetailTopPanel
			// 
			this.mDetailTopPanel.Controls.Add(this.mDetailTopInnerPanel);
			this.mDetailTopPanel.Controls.Add(this.mTitleLabel);
			this.mDetailTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mDetailTopPanel.Location = new System.Drawing.Point(2, 2);
			this.mDetailTopPanel.Name = "mDetailTopPanel";
			this.mDetailTopPanel.Size = new System.Drawing.Size(551, 214);
			this.mDetailTopPanel.TabIndex = 0;
			// 
			// mDetailTopInnerPanel
			// 
			this.mDetailTopInnerPanel.Controls.Add(this.mAttributesListView);
			this.mDetailTopInnerPanel.Controls.Add(this.mNodeToolBar);
			this.mDetailTopInnerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDetailTopInnerPanel.Location = new System.Drawing.Point(0, 22);
			this.mDetailTopInnerPanel.Name = "mDetailTopInnerPanel";
			this.mDetailTopInnerPanel.Size = new System.Drawing.Size(551, 192);
			this.mDetailTopInnerPanel.TabIndex = 4;
			// 
			// mAttributesListView
			// 
			this.mAttributesListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mAttributesListView.Location = new System.Drawing.Point(0, 42);
			this.mAttributesListView.Name = "mAttributesListView";
			this.mAttributesListView.Size = new System.Drawing.Size(551, 150);
			this.mAttributesListView.TabIndex = 5;
			// 
			// mNodeToolBar
			// 
			this.mNodeToolBar.DropDownArrows = true;
			this.mNodeToolBar.Location = new System.Drawing.Point(0, 0);
			this.mNodeToolBar.Name = "mNodeToolBar";
			this.mNodeToolBar.ShowToolTips = true;
			this.mNodeToolBar.Size = new System.Drawing.Size(551, 42);
			this.mNodeToolBar.TabIndex = 0;
			this.mNodeToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.mNodeToolBar_ButtonClick);
			// 
			// mTitleLabel
			// 
			this.mTitleLabel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.mTitleLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mTitleLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mTitleLabel.ForeColor = System.Drawing.Color.White;
			this.mTitleLabel.Location = new System.Drawing.Point(0, 0);
			this.mTitleLabel.Name = "mTitleLabel";
			this.mTitleLabel.Size = new System.Drawing.Size(551, 22);
			this.mTitleLabel.TabIndex = 3;
			this.mTitleLabel.Text = "Title";
			this.mTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// timerGo
			// 
			this.timerGo.Tick += new System.EventHandler(this.timerGo_Tick);
			// 
			// AppBackupViewer
			// 
			this.Controls.Add(this.mDetailPanel);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.mNavPanel);
			this.Controls.Add(this.mToolBarPanel);
			this.Name = "AppBackupViewer";
			this.Size = new System.Drawing.Size(790, 471);
			this.ParentChanged += new System.EventHandler(this.AppBackupViewer_ParentChanged);
			this.mToolBarPanel.ResumeLayout(false);
			this.mNavPanel.ResumeLayout(false);
			this.mDetailPanel.ResumeLayout(false);
			this.mDetailBottomPanel.ResumeLayout(false);
			this.mDetailTopPanel.ResumeLayout(false);
			this.mDetailTopInnerPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Public so a host can move focus into this control.
		/// </summary>
		public void SetControlFocus()
		{
			// set focus on the tree view control
			mTreeView.Focus();
		}

		private void InitControls()
		{
			SuspendLayout();

			mTitleLabel.Text = "Applications";
			
			mNodeToolBar.ImageList = new DratavoIconsV2().ImageList16;

			// The attributes view has no header and two columns: a fixed 100-pixel Attribute
			// column, and a Value column sized to the remaining width.
			mAttributesListView.HeaderStyle = ColumnHeaderStyle.None;
			mAttributesListView.Columns.Add("Attribute", 100, HorizontalAlignment.Left);
			mAttributesListView.Columns.Add("Value", (mAttributesListView.Width - 
				(mAttributesListView.Columns[0].Width + AppBackupViewer.attrListViewColMargin)),
				HorizontalAlignment.Left);
			// Details view is needed for the columns to show at all.
			mAttributesListView.View = View.Details;

			mChildrenListView.HeaderStyle = ColumnHeaderStyle.Clickable;
			mChildrenListView.View = View.Details;
			mChildrenListView.SmallImageList = new DratavoIconsV2().ImageList16;

			// Recomputes the Value width now that both columns exist; the adjustment only acts
			// when there are exactly two.
			AdjustAttributesListViewColWidth();

			ResumeLayout();
		}

		/// <summary>
		/// Rebuilds the two fixed group nodes, server and then client, placing each collection node
		/// under the group whose interface it implements. A node implementing both interfaces
		/// appears under both groups; a node implementing neither is left out.
		/// </summary>
		private void InitTree()
		{
			mTreeView.Nodes.Clear();

			mTreeView.ImageList = new DratavoIconsV2().ImageList16;

			mTreeView.Sorted = true;

			// create "Server Apps" node
			TreeNode serverAppParentNode = new TreeNode(AppBackup.GetServerAppsTitle(), 10, 10);
			// see if there are any child nodes for this node
			foreach (AppNode appNode in mAppNodes)
			{
				if ( appNode is IServerApp )
				{
					// add to 'server apps' tree node
					serverAppParentNode.Nodes.Add(appNode.ToTreeNode());
				}
			}
			// add to tree
			mTreeView.Nodes.Add(serverAppParentNode);

			// create "Client Apps" node
			TreeNode clientAppParentNode = new TreeNode(AppBackup.GetClientAppsTitle(), 10, 10);
			// see if there are any child nodes for this node
			foreach (AppNode appNode in mAppNodes)
			{
				if ( appNode is IClientApp )
				{
					// add to 'client apps' tree node
					clientAppParentNode.Nodes.Add(appNode.ToTreeNode());
				}
			}
			// add to tree
			mTreeView.Nodes.Add(clientAppParentNode);

			mTreeView.ExpandAll();

			// The tree stays disabled here; LoadData re-enables it after FillTree.
			EnableControlsForDataLoad(false);
		}

		private void timerGo_Tick(object sender, System.EventArgs e)
		{
			// Disabled first so the load runs once per enable; the modal dialog in LoadData pumps
			// messages, so a timer left running would tick again during the load.
			timerGo.Enabled = false;

			LoadData();
		}
		
		private void LoadData()
		{
			// do this so that disk icon stays animated while loading data
			Application.DoEvents();
			// ShowDialog blocks until the progress dialog closes, whether the load completed or
			// was cancelled.
			LoadProgress progress = new LoadProgress(mAppNodes);
			progress.ShowDialog(this);
			// On cancel the tree is emptied and its enabled state is left as it was.
			if ( mAppNodes.LoadDataCancelled )
			{
				mTreeView.Nodes.Clear();
				return;
			}

			InitTree();
			mAppNodes.FillTree(mTreeView);

			EnableControlsForDataLoad(true);

			// set focus on the tree view control
			mTreeView.Focus();
		}

		private void EnableControlsForDataLoad(bool enable)
		{
			mTreeView.Enabled = enable;
		}

		private void AppBackupViewer_ParentChanged(object sender, System.EventArgs e)
		{
			// reset the dock, we many need to do this because we are hosted within a control
			if ( Parent != null )
				Dock = DockStyle.Fill;
		}

		private void mTreeView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// test for right-click
			if ( e.Button == MouseButtons.Right )
			{
				// popup context menu
				Point pt = new Point(e.X, e.Y);
				mTreeView.PointToClient(pt);
				// The Bounds check accepts only clicks on the node's own label, not on blank space
				// elsewhere in its row.
				TreeNode treeNode = mTreeView.GetNodeAt(pt);
				if ( treeNode != null && treeNode.Bounds.Contains(pt) )
				{
					// Selecting the node first lets ExpandChildren act on the node that was
					// right-clicked.
					mTreeView.SelectedNode = treeNode;

					if ( treeNode.Tag != null )
					{
						// get backup item that matches context tree node tag
						IAppBackupNode backupItem = mAppNodes.GetBackupItem(treeNode.Tag.ToString());						
						// add context menu items to tree view context menu
						backupItem.AddContextMenuItems(mTreeViewContextMenu);
					}
					else
					{
						// Group nodes have no tag, so the collection supplies their menu items.
						mAppNodes.AddContextMenuItems(mTreeViewContextMenu);
					}

					if ( treeNode.Nodes.Count > 0 )
					{
						// this node has child nodes
						if ( mTreeViewContextMenu.MenuItems.Count > 0 )
						{
							// add separator line if there are already items in context menu
							mTreeViewContextMenu.MenuItems.Add(new MenuItem("-"));
						}

						// add menu item to expand child nodes
						mTreeViewContextMenu.MenuItems.Add(CDPLang.GetCDPLang().GetString("T1464", "Expand Children"), 
							new EventHandler(ExpandChildren));
					}

					// The menu is shown only if at least one item was added.
					if ( mTreeViewContextMenu.MenuItems.Count > 0 )
					{
						// show context menu
						mTreeViewContextMenu.Show(mTreeView, pt);
					}
				}
			}
		}

		/// <summary>
		/// Relies on SelectedNode, which the right-click handler set before showing the menu.
		/// </summary>
		private void ExpandChildren(object sender, System.EventArgs e)
		{
			mTreeView.SelectedNode.ExpandAll();
		}

		/// <summary>
		/// Tagged nodes fill the panes from their backup item. Untagged group nodes are matched by
		/// text against the server and client titles, and an empty ServerApp or ClientApp is passed
		/// to tell the collection which kind to show.
		/// </summary>
		private void mTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			try
			{
				// check tag, if null then we did not select a node that has a backup item
				if ( e.Node.Tag != null )
				{
					// clear list view
					mChildrenListView.Clear();

					// get backup item that matches selected tree node tag
					IAppBackupNode backupItem = mAppNodes.GetBackupItem(e.Node.Tag.ToString());						
					// set title
					mTitleLabel.Text = backupItem.Title;
					// display backup item toolbar buttons
					backupItem.AddToolBarButtons(mNodeToolBar);
					// display backup item attributes
					backupItem.DisplayAttributes(mAttributesListView);
					// display backup item children
					backupItem.DisplayChildren(mChildrenListView);
				}
				else
				{
					// dummy placeholder clear out the current data
					ClearAttributesAndChildren();

					// use the tree node for the title
					mTitleLabel.Text = e.Node.Text;						

					// add toolbar buttons
					mAppNodes.AddToolBarButtons(mNodeToolBar);

					// use this as a placholder while we have no backup item
					if ( e.Node.Text == AppBackup.GetServerAppsTitle() )
					{
						mAppNodes.DisplayAttributes(mAttributesListView, new ServerApp(String.Empty, String.Empty));
						mAppNodes.DisplayContents(mChildrenListView, new ServerApp(String.Empty, String.Empty));
					}
					else if ( e.Node.Text == AppBackup.GetClientAppsTitle() )
					{
						mAppNodes.DisplayAttributes(mAttributesListView, new ClientApp(String.Empty, String.Empty));
						mAppNodes.DisplayContents(mChildrenListView, new ClientApp(String.Empty, String.Empty));
					}

				}
			}
			catch (Exception ex)
			{
				// show error
				AppMonitor.getInstance().logException(ex);
				// clear and ignore
				ClearAttributesAndChildren();
			}
		}

		private void mAttributesListView_SizeChanged(object sender, System.EventArgs e)
		{
			AdjustAttributesListViewColWidth();
		}

		private void AdjustAttributesListViewColWidth()
		{
			// fill last column (value)
			if ( mAttributesListView.Columns.Count == 2 )
			{
				int newWidth = (mAttributesListView.Width - 
					(mAttributesListView.Columns[0].Width + AppBackupViewer.attrListViewColMargin));
				// If the list is 105 pixels wide or narrower, the Value width is left unchanged
				// rather than set to zero or a negative value.
				if ( newWidth > 0)
				{
					mAttributesListView.Columns[1].Width = newWidth;
				}
			}
		}

		/// <summary>
		/// Saves the selected node's tag, applies the change to the collection, and refills the
		/// tree. It then reselects the deepest node whose tag is still a prefix of the saved one.
		/// </summary>
		private void mAppNodes_TreeDataChanged(object sender, TreeDataChangedEventArgs e)
		{
			// preserve current selection
			string currentTag = String.Empty;
			if ( mTreeView.SelectedNode != null && mTreeView.SelectedNode.Tag != null)
			{
				currentTag = mTreeView.SelectedNode.Tag.ToString();
			}
		
			// update data
			mAppNodes.UpdateDataForClient(e.ClientName, e.AppId, e.Adding);

			// rebuild tree
			mAppNodes.FillTree(mTreeView);

			// restore selection
			if ( currentTag != String.Empty )
			{
				string[] tagParts = currentTag.Split(new char[] {AppBackup.TagSeparator});
				// Tries the longest prefix first. A tag split into parts A, B and C tries A,B,C,
				// then A,B, then A, joining the parts with the separator; the first node found is
				// selected and expanded.
				for ( int i = tagParts.Length; i > 0; i-- )
				{
					// build partial tag
					string partialTag = String.Empty;
					for ( int j = 0; j < i; j++ )
					{
						if ( partialTag.Length > 0 )
							partialTag = partialTag + AppBackup.TagSeparator;
						partialTag = partialTag + tagParts[j];
					}
					TreeNode tn = FindTreeNodeForTag(mTreeView.Nodes, partialTag);
					if ( tn != null )
					{
						// found node that matches tag
						mTreeView.SelectedNode = tn;
						mTreeView.SelectedNode.Expand();
						break;
					}					
				}
			}
		}

		/// <summary>
		/// Depth-first, pre-order search that returns the first node whose tag text equals tag, or
		/// null if there is none.
		/// </summary>
		private TreeNode FindTreeNodeForTag(TreeNodeCollection nodes, string tag)
		{
			foreach ( TreeNode tn in nodes )
			{
				// check the item we are on
				if ( (tn.Tag != null) && (tn.Tag.ToString() == tag) )
					return tn;

				// check child nodes
				TreeNode childNode = FindTreeNodeForTag(tn.Nodes, tag);
				if ( childNode != null )
					return childNode;
			}
			return null;
		}

		private void mNodeToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			try
			{
				// get click event handler stored in button tag
				EventHandler eventHandler = (EventHandler)e.Button.Tag;
				// run event handler that was stored in button tag
				eventHandler(this, new EventArgs());
			}
			catch (Exception ex)
			{
				AppMonitor.getInstance().logException(ex);
			}
		}

		/// <summary>
		/// Items.Clear keeps the attribute columns, while ListView.Clear on the children list also
		/// removes its columns, which the next display call provides again.
		/// </summary>
		private void ClearAttributesAndChildren()
		{
			mTitleLabel.Text = String.Empty;

			// clear attributes
			mAttributesListView.Items.Clear();

			// clear children
			mChildrenListView.Clear();
		}

		private void mNavBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Dispatches by position, which matches the AddRange order: index 0 is Refresh and
			// index 1 is Expand All.
			int buttonIndex = mNavBar.Buttons.IndexOf(e.Button);
			switch ( buttonIndex )
			{
				case 0:
				RefreshData();
					break;
				case 1:
				ExpandAll();
					break;
				default:
					break;
			}
		}

		private void RefreshData()
		{
			foreach ( AppNode an in mAppNodes )
			{
				// Each node is disposed before the collection is emptied.
				an.Dispose();
			}
			mAppNodes.Clear();

			// delete all nodes in the tree
			mTreeView.Nodes.Clear();

			// clear attribute and child items
			ClearAttributesAndChildren();

			// delay and then start load again
			timerGo.Interval = 10;
			// Repeats the startup path (tick, LoadData, InitTree). The 10 ms interval stays set
			// for later refreshes, while the first load used the timer's default interval.
			timerGo.Enabled = true;
		}

		private void ExpandAll()
		{
			// Expands every node in the tree, unlike ExpandChildren, which expands only the
			// selected node's subtree.
			mTreeView.ExpandAll();
		}
	}
}
