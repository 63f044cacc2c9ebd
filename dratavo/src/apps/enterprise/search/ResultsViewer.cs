/*
 * A WinForms user control shows search results in a details list, with a title bar for agent name,
 * count and size, a toolbar button that removes old versions for every result, and a panel
 * describing the selected row. PrepControls sets the columns and which actions are visible from
 * the kind of ISearchLogic. SetData stores that logic, runs the search through a modal
 * SearchProgress dialog, then fills the list or shows a single message row. The selection, context
 * menu, link and toolbar handlers turn a list row into a search index through the row's int Tag
 * and call back into the stored logic, which only SetData assigns.
 */
using System;
using System.Drawing;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;

using dratavo.arch.explorer;
using dratavo.arch.lang;

using dratavo.app.ui;

using dratavo.arch.ui;

namespace dratavo.apps.enterprise.search
{
	/// <summary>
	/// Summary description for ResultsViewer.
	/// </summary>
	public class ResultsViewer : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ContextMenu cmResults;
		private System.Windows.Forms.MenuItem miRestore;
		private System.Windows.Forms.MenuItem miTrimRev;
		private System.ComponentModel.IContainer components;

		#region Public Properties

		/// <summary>
		/// Wraps mImageListApp from the constructor; the setter replaces the wrapper.
		/// </summary>
		public IconList IconList
		{
			get
			{
				return( _iconList );
			}
			set
			{
				_iconList = value;
			}
		}

		/// <summary>
		/// Read by SetTitleLabel when the client name is empty, and by SetData to decide whether
		/// the title takes the search logic's client name.
		/// </summary>
		public bool AdminMode
		{
			get
			{
				return( _adminMode );
			}
			set
			{
				_adminMode = value;
			}
		}

		/// <summary>
		/// Setting this redraws the title at once, without counts or size.
		/// </summary>
		public string ClientName
		{
			get
			{
				return( _clientName );
			}
			set
			{
				_clientName = value;
				SetTitleLabel( _clientName );
			}
		}

		#endregion

		private System.Windows.Forms.ImageList mImageListApp;
		private System.Windows.Forms.Panel pnlDetailBase;
		private System.Windows.Forms.Panel pnlTop;
		private System.Windows.Forms.Panel pnlDetail;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox mTitleImage;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Panel pnlTitle;
		private System.Windows.Forms.Panel pnlResults;
		private System.Windows.Forms.TextBox lblItemDetail1;
		private System.Windows.Forms.TextBox lblItemDetail2;
		private System.Windows.Forms.Label lblItemName;
		private System.Windows.Forms.LinkLabel llTrimRev;
		private System.Windows.Forms.LinkLabel llRestore;
		private System.Windows.Forms.ImageList mImageListToolBar;
		private System.Windows.Forms.ListView lvResults;

		private IconList			_iconList;

		private ISearchLogic		_searchLogic;
		private bool				_adminMode = false;
		private string				_clientName = string.Empty;

		/// <summary>
		/// Filled by setSortOptions through ref in SetData and passed to every comparer as the
		/// secondary column; it stays -1 until then.
		/// </summary>
		private int					_subSortTextColumn = -1;

		/// <summary>
		/// Current sort column, with -1 for none; a second click on the same column flips
		/// _curSortDesc.
		/// </summary>
		protected int				_curSortColumn = -1;
		protected bool				_curSortDesc = false;
		private System.Windows.Forms.ToolBar tbResults;
		private System.Windows.Forms.ToolBarButton tbbTrimRevAll;
		private System.Windows.Forms.ToolBarButton tbbPlaceHolder;
		private System.Windows.Forms.PictureBox picTrimRev;
		private System.Windows.Forms.PictureBox picRestore;

		public ResultsViewer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// ParentChanged also fires when the control is removed, so the handler checks for a
			// parent.
			base.ParentChanged += new EventHandler(ResultsViewer_ParentChanged);

			// Needs mImageListApp, so it must follow InitializeComponent.
			_iconList = new IconList( mImageListApp, IconSize.Small );

			// InitControls runs ClearResults while _adminMode is false and _clientName is empty,
			// so the title becomes "Agent [] ". InitLang then overwrites it with "Client [All
			// Agents]".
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
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitLang()
		{
			// If a lookup throws, the exception is logged and the remaining controls keep their
			// designer texts.
			try
			{
				CDPLang	lang = CDPLang.GetCDPLang();

				miRestore.Text = lang.GetString( "T1189", "Restore" );
				miTrimRev.Text = lang.GetString( "T1068", "Remove Old Versions" );
				this.llTrimRev.Text = lang.GetString( "T1068", "Remove Old Versions" );
				this.llRestore.Text = lang.GetString( "T1189", "Restore" );
				this.lblItemName.Text = lang.GetString( "T1425", "Item Name" );
				this.tbbTrimRevAll.Text = lang.GetString( "T1068", "Remove Old Versions" );
				this.tbbTrimRevAll.ToolTipText = lang.GetString( "T1426",
					"Remove old versions for all search results" );
				this.lblTitle.Text = lang.GetString( "T1427", "Client [All Agents]" );
			}
			catch( Exception e )
			{
				AppMonitor.getInstance().logException( e );
			}
		}

		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ResultsViewer));
			this.cmResults = new System.Windows.Forms.ContextMenu();
			this.miRestore = new System.Windows.Forms.MenuItem();
			this.miTrimRev = new System.Windows.Forms.MenuItem();
			this.pnlDetailBase = new System.Windows.Forms.Panel();
			this.pnlDetail = new System.Windows.Forms.Panel();
			this.picRestore = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mTitleImage = new System.Windows.Forms.PictureBox();
			this.lblItemDetail1 = new System.Windows.Forms.TextBox();
			this.lblItemDetail2 = new System.Windows.Forms.TextBox();
			this.picTrimRev = new System.Windows.Forms.PictureBox();
			this.llTrimRev = new System.Windows.Forms.LinkLabel();
			this.llRestore = new System.Windows.Forms.LinkLabel();
			this.lblItemName = new System.Windows.Forms.Label();
			this.mImageListApp = new System.Windows.Forms.ImageList(this.components);
			this.pnlTop = new System.Windows.Forms.Panel();
			this.tbResults = new System.Windows.Forms.ToolBar();
			this.tbbTrimRevAll = new System.Windows.Forms.ToolBarButton();
			this.tbbPlaceHolder = new System.Windows.Forms.ToolBarButton();
			this.mImageListToolBar = new System.Windows.Forms.ImageList(this.components);
			this.pnlTitle = new System.Windows.Forms.Panel();
			this.lblTitle = new System.Windows.Forms.Label();
			this.pnlResults = new System.Windows.Forms.Panel();
			this.lvResults = new System.Windows.Forms.ListView();
			this.pnlDetailBase.SuspendLayout();
			this.pnlDetail.SuspendLayout();
			this.pnlTop.SuspendLayout();
			this.pnlTitle.SuspendLayout();
			this.pnlResults.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmResults
			// 
			this.cmResults.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.miRestore,
																					  this.miTrimRev});
			this.cmResults.Popup += new System.EventHandler(this.cmResults_Popup);
			// 
			// miRestore
			// 
			this.miRestore.Index = 0;
			this.miRestore.Text = "Restore";
			this.miRestore.Click += new System.EventHandler(this.miRestore_Click);
			// 
			// miTrimRev
			// 
			this.miTrimRev.Index = 1;
			this.miTrimRev.Text = "Remove Old Versions";
			this.miTrimRev.Click += new System.EventHandler(this.miTrimRev_Click);
			// 
			// pnlDetailBase
			// 
			this.pnlDetailBase.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.pnlDetailBase.Controls.Add(this.pnlDetail);
			this.pnlDetailBase.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlDetailBase.Location = new System.Drawing.Point(0, 360);
			this.pnlDetailBase.Name = "pnlDetailBase";
			this.pnlDetailBase.Size = new System.Drawing.Size(400, 104);
			this.pnlDetailBase.TabIndex = 12;
			// 
			// pnlDetail
			// 
			this.pnlDetail.BackColor = System.Drawing.Color.White;
			this.pnlDetail.Controls.Add(this.picRestore);
			this.pnlDetail.Controls.Add(this.panel1);
			this.pnlDetail.Controls.Add(this.mTitleImage);
			this.pnlDetail.Controls.Add(this.lblItemDetail1);
			this.pnlDetail.Controls.Add(this.lblItemDetail2);
			this.pnlDetail.Controls.Add(this.picTrimRev);
			this.pnlDetail.Controls.Add(this.llTrimRev);
			this.pnlDetail.Controls.Add(this.llRestore);
			this.pnlDetail.Controls.Add(this.lblItemName);
			this.pnlDetail.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlDetail.Location = new System.Drawing.Point(0, 0);
			this.pnlDetail.Name = "pnlDetail";
			this.pnlDetail.Size = new System.Drawing.Size(400, 104);
			this.pnlDetail.TabIndex = 0;
			// 
			// picRestore
			// 
			this.picRestore.Image = ((System.Drawing.Image)(resources.GetObject("picRestore.Image")));
			this.picRestore.Location = new System.Drawing.Point(8, 72);
			this.picRestore.Name = "picRestore";
			this.picRestore.Size = new System.Drawing.Size(16, 16);
			this.picRestore.TabIndex = 149;
			this.picRestore.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Gray;
			this.panel1.ForeColor = System.Drawing.Color.White;
			this.panel1.Location = new System.Drawing.Point(8, 64);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(376, 1);
			this.panel1.TabIndex = 159;
			// 
			// mTitleImage
			// 
			this.mTitleImage.Image = ((System.Drawing.Image)(resources.GetObject("mTitleImage.Image")));
			this.mTitleImage.Location = new System.Drawing.Point(8, 8);
			this.mTitleImage.Name = "mTitleImage";
			this.mTitleImage.Size = new System.Drawing.Size(16, 16);
			this.mTitleImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.mTitleImage.TabIndex = 146;
			this.mTitleImage.TabStop = false;
			// 
			// lblItemDetail1
			// 
			this.lblItemDetail1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblItemDetail1.BackColor = System.Drawing.Color.White;
			this.lblItemDetail1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblItemDetail1.Enabled = false;
			this.lblItemDetail1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblItemDetail1.ForeColor = System.Drawing.Color.Gray;
			this.lblItemDetail1.Location = new System.Drawing.Point(8, 32);
			this.lblItemDetail1.Multiline = true;
			this.lblItemDetail1.Name = "lblItemDetail1";
			this.lblItemDetail1.Size = new System.Drawing.Size(388, 16);
			this.lblItemDetail1.TabIndex = 164;
			this.lblItemDetail1.Text = "Size: 999,999,999K  Date: 12/31/2005, 4:13 PM";
			// 
			// lblItemDetail2
			// 
			this.lblItemDetail2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblItemDetail2.BackColor = System.Drawing.Color.White;
			this.lblItemDetail2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblItemDetail2.Enabled = false;
			this.lblItemDetail2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblItemDetail2.ForeColor = System.Drawing.Color.Gray;
			this.lblItemDetail2.Location = new System.Drawing.Point(8, 48);
			this.lblItemDetail2.Multiline = true;
			this.lblItemDetail2.Name = "lblItemDetail2";
			this.lblItemDetail2.Size = new System.Drawing.Size(388, 16);
			this.lblItemDetail2.TabIndex = 144;
			this.lblItemDetail2.Text = "Size: 999,999,999K  Date: 12/31/2005, 4:13 PM";
			// 
			// picTrimRev
			// 
			this.picTrimRev.Image = ((System.Drawing.Image)(resources.GetObject("picTrimRev.Image")));
			this.picTrimRev.Location = new System.Drawing.Point(152, 72);
			this.picTrimRev.Name = "picTrimRev";
			this.picTrimRev.Size = new System.Drawing.Size(16, 16);
			this.picTrimRev.TabIndex = 152;
			this.picTrimRev.TabStop = false;
			// 
			// llTrimRev
			// 
			this.llTrimRev.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.llTrimRev.Location = new System.Drawing.Point(168, 72);
			this.llTrimRev.Name = "llTrimRev";
			this.llTrimRev.Size = new System.Drawing.Size(216, 16);
			this.llTrimRev.TabIndex = 151;
			this.llTrimRev.TabStop = true;
			this.llTrimRev.Text = "Remove Old Versions";
			this.llTrimRev.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llTrimRev_LinkClicked);
			// 
			// llRestore
			// 
			this.llRestore.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.llRestore.Location = new System.Drawing.Point(24, 72);
			this.llRestore.Name = "llRestore";
			this.llRestore.Size = new System.Drawing.Size(120, 16);
			this.llRestore.TabIndex = 147;
			this.llRestore.TabStop = true;
			this.llRestore.Text = "Restore";
			this.llRestore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llRestore_LinkClicked);
			// 
			// lblItemName
			// 
			this.lblItemName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblItemName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblItemName.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblItemName.Location = new System.Drawing.Point(32, 8);
			this.lblItemName.Name = "lblItemName";
			this.lblItemName.Size = new System.Drawing.Size(364, 16);
			this.lblItemName.TabIndex = 145;
			this.lblItemName.Text = "Item Name";
			this.lblItemName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mImageListApp
			// 
			this.mImageListApp.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mImageListApp.ImageSize = new System.Drawing.Size(16, 16);
			this.mImageListApp.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageListApp.ImageStream")));
			this.mImageListApp.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// pnlTop
			// 
			this.pnlTop.BackColor = System.Drawing.SystemColors.Control;
			this.pnlTop.Controls.Add(this.tbResults);
			this.pnlTop.Controls.Add(this.pnlTitle);
			this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTop.Location = new System.Drawing.Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new System.Drawing.Size(400, 64);
			this.pnlTop.TabIndex = 17;
			// 
			// tbResults
			// 
			this.tbResults.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						 this.tbbTrimRevAll,
																						 this.tbbPlaceHolder});
			this.tbResults.DropDownArrows = true;
			this.tbResults.ImageList = this.mImageListToolBar;
			this.tbResults.Location = new System.Drawing.Point(0, 22);
			this.tbResults.Name = "tbResults";
			this.tbResults.ShowToolTips = true;
			this.tbResults.Size = new System.Drawing.Size(400, 42);
			this.tbResults.TabIndex = 17;
			this.tbResults.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbResults_ButtonClick);
			// 
			// tbbTrimRevAll
			// 
			this.tbbTrimRevAll.ImageIndex = 0;
			this.tbbTrimRevAll.Text = "Remove Old Versions";
			this.tbbTrimRevAll.ToolTipText = "Remove old versions for all search results";
			// 
			// tbbPlaceHolder
			// 
			this.tbbPlaceHolder.Enabled = false;
			this.tbbPlaceHolder.Text = ".";
			// 
			// mImageListToolBar
			// 
			this.mImageListToolBar.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mImageListToolBar.ImageSize = new System.Drawing.Size(16, 16);
			this.mImageListToolBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageListToolBar.ImageStream")));
			this.mImageListToolBar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// pnlTitle
			// 
			this.pnlTitle.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.pnlTitle.Controls.Add(this.lblTitle);
			this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTitle.Location = new System.Drawing.Point(0, 0);
			this.pnlTitle.Name = "pnlTitle";
			this.pnlTitle.Size = new System.Drawing.Size(400, 22);
			this.pnlTitle.TabIndex = 16;
			// 
			// lblTitle
			// 
			this.lblTitle.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTitle.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Location = new System.Drawing.Point(0, 0);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(400, 22);
			this.lblTitle.TabIndex = 15;
			this.lblTitle.Text = "Client [All Agents]";
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pnlResults
			// 
			this.pnlResults.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.pnlResults.Controls.Add(this.lvResults);
			this.pnlResults.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlResults.DockPadding.Bottom = 2;
			this.pnlResults.DockPadding.Top = 2;
			this.pnlResults.Location = new System.Drawing.Point(0, 64);
			this.pnlResults.Name = "pnlResults";
			this.pnlResults.Size = new System.Drawing.Size(400, 296);
			this.pnlResults.TabIndex = 22;
			// 
			// lvResults
			// 
			this.lvResults.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lvResults.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvResults.Location = new System.Drawing.Point(0, 2);
			this.lvResults.Name = "lvResults";
			this.lvResults.Size = new System.Drawing.Size(400, 292);
			this.lvResults.TabIndex = 2;
			this.lvResults.View = System.Windows.Forms.View.Details;
			this.lvResults.SelectedIndexChanged += new System.EventHandler(this.lvResults_SelectedIndexChanged);
			// 
			// ResultsViewer
			// 
			this.Controls.Add(this.pnlResults);
			this.Controls.Add(this.pnlTop);
			this.Controls.Add(this.pnlDetailBase);
			this.Name = "ResultsViewer";
			this.Size = new System.Drawing.Size(400, 464);
			this.pnlDetailBase.ResumeLayout(false);
			this.pnlDetail.ResumeLayout(false);
			this.pnlTop.ResumeLayout(false);
			this.pnlTitle.ResumeLayout(false);
			this.pnlResults.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void ResultsViewer_ParentChanged(object sender, EventArgs e)
		{
			if( base.Parent != null )
			{
				this.Dock = DockStyle.Fill;
			}
		}

		/// <summary>
		/// ColumnClick is raised only while HeaderStyle is Clickable; this method and ClearResults
		/// set it to Nonclickable, so sorting waits on a later call that changes the style.
		/// </summary>
		private void InitControls()
		{
			// Delivery List Options
			ClearResults( false );
			this.tbbTrimRevAll.Enabled = false;

			lvResults.BorderStyle = BorderStyle.FixedSingle;
			lvResults.FullRowSelect = false;
			lvResults.MultiSelect = false;
			lvResults.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			lvResults.View = View.Details;
			lvResults.ColumnClick += new ColumnClickEventHandler( lvResults_ColumnClick );
		}

		/// <summary>
		/// With clearColumns false, the columns set by PrepControls survive; SetData relies on this
		/// after an empty search. Rows, title counts, the context menu and the detail panel are
		/// always reset.
		/// </summary>
		public void ClearResults( bool clearColumns )
		{
			SetTitleLabel( string.Empty );
			this.tbbTrimRevAll.Enabled = false;
			lvResults.Items.Clear();
			if( clearColumns )
				lvResults.Columns.Clear();
			lvResults.Refresh();
			ClearBottomPanel();
			lvResults.ContextMenu = null;

			lvResults.HeaderStyle = ColumnHeaderStyle.Nonclickable;
		}

		/// <summary>
		/// Shows placeholder texts and disables both links until a row is selected.
		/// </summary>
		private void ClearBottomPanel()
		{
			lblItemName.Text = CDPLang.GetCDPLang().GetString("T1013", "Search");
			lblItemDetail1.Text = string.Empty;
			lblItemDetail2.Text = CDPLang.GetCDPLang().GetString("T1061", "Manage And Restore A File");

			llRestore.Enabled = false;
			llTrimRev.Enabled = false;
		}

		/// <summary>
		/// SearchLogicFile gets Restore, per-item Remove Old Versions and the remove-all toolbar
		/// button; any other logic gets only Restore.
		/// </summary>
		public void PrepControls( ISearchLogic searchLogic )
		{
			searchLogic.SetListViewColumns( lvResults );

			if( searchLogic is SearchLogicFile )
			{
				tbbTrimRevAll.Visible = true;
				llRestore.Visible = true;
				picRestore.Visible = true;
				llTrimRev.Visible = true;
				picTrimRev.Visible = true;
			}
			else
			{
				//Backup History
				tbbTrimRevAll.Visible = false;
				llRestore.Visible = true;
				picRestore.Visible = true;
				llTrimRev.Visible = false;
				picTrimRev.Visible = false;
			}
		}

		/// <summary>
		/// Replaces every row with one text row that has no int Tag. DoEvents lets it paint before
		/// the caller continues with long work.
		/// </summary>
		public void SetUserMessage(
			string					message )
		{
			// Set delivery list to a single user message
			if( lvResults.Items.Count > 0 )
				lvResults.Items.Clear();
			lvResults.Items.Add( message );
			Application.DoEvents();
		}

		public void SetSearchingMessage()
		{
			SetUserMessage( CDPLang.GetCDPLang().GetString( "T1487", "Searching..." ) );
		}

		private void SetTitleLabel( string clientName )
		{
			SetTitleLabel( clientName, string.Empty, string.Empty );
		}
		/// <summary>
		/// For example, "PC1", "12 items" and "3 MB" give "Agent [PC1] 12 items 3 MB". An empty
		/// name becomes the localized "All Agents" in admin mode, otherwise _clientName.
		/// </summary>
		private void SetTitleLabel( string clientName, string countLabel,
			string sizeLabel )
		{
			if( clientName == string.Empty )
			{
				if( _adminMode )
				{
					clientName = CDPLang.GetCDPLang().GetString( "T1428", "All Agents" );
				}
				else
				{
					clientName = _clientName;
				}
			}
			this.lblTitle.Text = 
				CDPLang.GetCDPLang().GetString( "T1141", "Agent" ) +
				@" [" + clientName + @"] " + countLabel + @" " + sizeLabel;
		}

		/// <summary>
		/// Must be called before the event handlers run, since they dereference _searchLogic
		/// without a null check outside a try.
		/// </summary>
		public void SetData( ISearchLogic searchLogic )
		{
			_searchLogic = searchLogic;
			CDPLang	lang = CDPLang.GetCDPLang();

			// Called before the search, so _subSortTextColumn is set before any column click.
			searchLogic.setSortOptions( lvResults, ref _subSortTextColumn );
			try
			{
				// Both branches assign the same image list.
				if( searchLogic is SearchLogicFile )
				{
					lvResults.SmallImageList = mImageListApp;
				}
				else
				{
					lvResults.SmallImageList = mImageListApp;
				}

				if( _adminMode )
				{
					SetTitleLabel( searchLogic.ClientName );
				}

				// The search location appears in the detail panel only when its short form is
				// non-empty.
				if( searchLogic.GetSearchLocationShort() != string.Empty )
				{
					lblItemName.Text = searchLogic.GetSearchLocationShort();
					lblItemDetail1.Text = searchLogic.GetSearchLocationLong();
				}


				// Read before the dialog runs, and used later for the title.
				string originalClientName = searchLogic.ClientName;

				SearchProgress	progress = new SearchProgress( searchLogic );
				// Blocks until the dialog closes; the outcome is then read from Successful,
				// ErrorOccurred and Cancelled.
				progress.ShowDialog( this );

				if( searchLogic.Successful )
				{
					SetTitleLabel( originalClientName, searchLogic.CountDisplay,
						searchLogic.TotalSizeDisplay );
					// This row is painted while FillListView runs.
					SetUserMessage( lang.GetString( "T1429", "Preparing search results..." ) );
					searchLogic.FillListView( lvResults );
					// On an empty result, ClearResults(false) also drops the count and size from
					// the title.
					if( searchLogic.Results.Count == 0 )
					{
						ClearResults(false);
						SetUserMessage( lang.GetString( "T1430", "Search returned no results." ) );
					}
					else
					{
						// The context menu and the remove-all button are enabled only when there
						// are results.
						lvResults.ContextMenu = cmResults;
						this.tbbTrimRevAll.Enabled = true;
						if( searchLogic.MaxResultsReached )
						{
							// "n0" adds group separators without decimals, so 10000 shows as
							// "10,000" under an English culture.
							MessageBox.Show( this,
								lang.GetString( "T1431", 
								"Search results were truncated to the following number of records" )
								+ ": " + searchLogic.MaxResults.ToString( "n0" ) +
								@".", Application.CompanyName,
								MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
						}
					}
				}
				else
				{
					// A failed search that is neither an error nor cancelled leaves the list as it
					// was.
					if( searchLogic.ErrorOccurred )
					{
						SetUserMessage( lang.GetString( "T1432",
							"Search returned no results." ) );
						MessageBox.Show( this, lang.GetString( "T1433",
							"An error occurred while searching." ),
							Application.CompanyName, MessageBoxButtons.OK,
							MessageBoxIcon.Error );
					}
					if( searchLogic.Cancelled )
					{
						SetUserMessage( lang.GetString( "T1434", "Search cancelled." ) );
					}
				}
			}
			catch( Exception e )
			{
				AppMonitor.getInstance().logException( e );
				SetUserMessage( lang.GetString( "T1430", "Search returned no results." ) );
				MessageBox.Show( this, lang.GetString( "T1433",
					"An error occurred while searching." ),
					Application.CompanyName, MessageBoxButtons.OK,
					MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Focus is moved only when there is at least one row.
		/// </summary>
		public void SetFocus()
		{
			if( this.lvResults.Items.Count > 0 )
				this.lvResults.Focus();
		}

		#region Event Handlers

		/// <summary>
		/// When the list is empty or nothing is selected, the detail panel goes back to its
		/// placeholders.
		/// </summary>
		private void lvResults_SelectedIndexChanged(
			object sender, EventArgs e )
		{
			try
			{
				if( _searchLogic.Results.Count > 0 &&
					lvResults.SelectedIndices.Count > 0 )
				{
					// A row whose Tag is an int maps to that search index, so sorted row 0 tagged
					// 5 shows result 5; otherwise the row position itself is used.
					int searchIndex = lvResults.SelectedIndices[ 0 ];
					if( (0 <= searchIndex) &&
						(searchIndex < lvResults.Items.Count) &&
						(lvResults.Items[searchIndex].Tag is int) )
					{
						searchIndex = (int)lvResults.Items[searchIndex].Tag;
					}

					string	itemName, itemDesc;
					bool		canRestore = false, canTrimRev = false;
					_searchLogic.GetItemDetails( searchIndex, out itemName,
						out itemDesc, out canRestore, out canTrimRev );

					lblItemName.Text = itemName;
					lblItemDetail1.Text = itemDesc;

					// Link states follow what the logic reports for this single item.
					llRestore.Enabled = canRestore;
					llTrimRev.Enabled = canTrimRev;
				}
				else
					ClearBottomPanel();

			}
			catch( Exception ex )
			{
				AppMonitor.getInstance().logException( ex );
			}
		}

		/// <summary>
		/// The menu is rebuilt on each opening and stays empty when no row is selected.
		/// </summary>
		private void cmResults_Popup(object sender, EventArgs e)
		{
			cmResults.MenuItems.Clear();

			if( lvResults.SelectedIndices.Count > 0 )
			{
				int searchIndex = lvResults.SelectedIndices[ 0 ];
				if( (0 <= searchIndex) &&
					(searchIndex < lvResults.Items.Count) &&
					(lvResults.Items[searchIndex].Tag is int) )
				{
					searchIndex = (int)lvResults.Items[searchIndex].Tag;
				}
				if( _searchLogic.GetCanRestore( searchIndex ) )
					cmResults.MenuItems.Add( miRestore );
				if( _searchLogic.GetCanTrimRev( searchIndex ) )
					cmResults.MenuItems.Add( miTrimRev );
			}
		}

		/// <summary>
		/// Reached only from the context menu, which lists this item only when a row is selected.
		/// </summary>
		private void miRestore_Click(object sender, EventArgs e)
		{
			int searchIndex = lvResults.SelectedIndices[ 0 ];
			if( (0 <= searchIndex) &&
				(searchIndex < lvResults.Items.Count) &&
				(lvResults.Items[searchIndex].Tag is int) )
			{
				searchIndex = (int)lvResults.Items[searchIndex].Tag;
			}
			_searchLogic.RestoreFile( this, searchIndex );
		}

		/// <summary>
		/// Same row-to-index mapping as miRestore_Click, then one trim for that item.
		/// </summary>
		private void miTrimRev_Click(object sender, EventArgs e)
		{
			int searchIndex = lvResults.SelectedIndices[ 0 ];
			if( (0 <= searchIndex) &&
				(searchIndex < lvResults.Items.Count) &&
				(lvResults.Items[searchIndex].Tag is int) )
			{
				searchIndex = (int)lvResults.Items[searchIndex].Tag;
			}
			_searchLogic.TrimRevisions( this, searchIndex );
		}

		/// <summary>
		/// The link is enabled only after a selection for which canRestore was true.
		/// </summary>
		private void llRestore_LinkClicked(object sender,
			System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			int searchIndex = lvResults.SelectedIndices[ 0 ];
			if( (0 <= searchIndex) &&
				(searchIndex < lvResults.Items.Count) &&
				(lvResults.Items[searchIndex].Tag is int) )
			{
				searchIndex = (int)lvResults.Items[searchIndex].Tag;
			}
			_searchLogic.RestoreFile( this, searchIndex );
		}

		/// <summary>
		/// Enabled only when the selected item reported canTrimRev.
		/// </summary>
		private void llTrimRev_LinkClicked(object sender,
			System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			int searchIndex = lvResults.SelectedIndices[ 0 ];
			if( (0 <= searchIndex) &&
				(searchIndex < lvResults.Items.Count) &&
				(lvResults.Items[searchIndex].Tag is int) )
			{
				searchIndex = (int)lvResults.Items[searchIndex].Tag;
			}
			_searchLogic.TrimRevisions( this, searchIndex );
		}

		#endregion

		/// <summary>
		/// Index 0 is tbbTrimRevAll; the placeholder at index 1 is disabled and has no case.
		/// </summary>
		private void tbResults_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			int index = tbResults.Buttons.IndexOf( e.Button );
			switch( index )
			{
				case 0:
					// Trim All Revisions
					TrimRevisionsAll();
					break;
			}
		}

		/// <summary>
		/// Skips the work when SetData has not run or the search found nothing.
		/// </summary>
		private void TrimRevisionsAll()
		{
			if( _searchLogic == null )
				return;
			if( _searchLogic.Results.Count == 0 )
				return;

			ArrayList	searchIndices = new ArrayList();
			// Walks every row, not just the selection, and keeps only the indices the logic allows
			// to be trimmed, passing them in a single call.
			for( int i = 0; i < lvResults.Items.Count; ++i )
			{
				int searchIndex = i;
				if( this.lvResults.Items[ searchIndex ].Tag is int )
					searchIndex = (int)this.lvResults.Items[ searchIndex ].Tag;

				if( _searchLogic.GetCanTrimRev( searchIndex ) )
				{
					searchIndices.Add( searchIndex );
				}
			}

			_searchLogic.TrimRevisions( this, searchIndices );
		}

		/// <summary>
		/// For example, clicking column 2 sorts ascending, clicking it again sorts descending, and
		/// clicking column 3 then sorts ascending.
		/// </summary>
		private void lvResults_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			if( _curSortColumn == e.Column )
				_curSortDesc = !_curSortDesc;
			else
				_curSortDesc = false;

			_curSortColumn = e.Column;

			// A sort type with no case keeps the previous ListViewItemSorter, and Sort below
			// reapplies it.
			ListViewSortType sortType = _searchLogic.getSortType( e.Column );
			switch( sortType )
			{
				case ListViewSortType.Text:
				{
					this.lvResults.ListViewItemSorter =
						new ListViewItemComparerText( e.Column, _subSortTextColumn,
						_curSortDesc );
					break;
				}
				case ListViewSortType.SizeOneUnit:
				{
					this.lvResults.ListViewItemSorter =
						new ListViewItemComparerSizeKb( e.Column, _subSortTextColumn,
						_curSortDesc );
					break;
				}
				case ListViewSortType.Date:
				{
					this.lvResults.ListViewItemSorter =
						new ListViewItemComparerDate( e.Column, _subSortTextColumn,
						_curSortDesc );
					break;
				}
				case ListViewSortType.Bool:
				{
					this.lvResults.ListViewItemSorter =
						new ListViewItemComparerBool( e.Column, _subSortTextColumn,
						_curSortDesc );
					break;
				}
			}

			this.lvResults.Sort();
		}
	}
}
