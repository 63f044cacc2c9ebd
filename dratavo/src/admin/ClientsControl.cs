using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Resources;

using dratavo.app.ui;
using dratavo.arch.lang;
using dratavo.arch.explorer;
using dratavo.admin;

namespace dratavo.admin
{
	/// <summary>
	/// Summary description for ClientsControl.
	/// </summary>
	public class ClientsControl:ViewControl 
	{
		private System.Windows.Forms.ImageList mToolBarImages;
		public System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.Panel mToolBarContainer;
		private System.Windows.Forms.ToolBarButton mAddClientToolButton;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListView mExplorerListView;
		private System.Windows.Forms.ColumnHeader backupname;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBar mNavBar;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel mDetailControlContainer;
		private System.Windows.Forms.Panel mDetailControl;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		public ClientsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The handler is attached here rather than in the designer code.
			this.mNavBar.ButtonClick+=new ToolBarButtonClickEventHandler(toolBarClick);

			InitLang();
		}


		private void toolBarClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Index 0 is the separator, so the Add New Agent button is at index 1; any other index
			// does nothing.
			int	index=mNavBar.Buttons.IndexOf(e.Button);

			// Decide on action for according to the button
			switch (index) 
			{
				case 1:
					addNewClientClick();
					break;

				default :
					break;
			}				 

		}

		#region COMMAND
		public void addNewClientClick()
		{
			ClientCommand.addClient();
		}
		#endregion COMMAND

		#region Dispose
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
		#endregion Dispose

		private void InitLang()
		{
			try
			{
				// Lookup failures are logged and the designer texts stay in place.
				CDPLang	lLang=CDPLang.GetCDPLang();

				this.mAddClientToolButton.Text=lLang.GetString("T1210", "Add New Agent");
				// A missing key falls back to the English header text.
				this.backupname.Text=lLang.GetString("T1211", "PritaVio CDP Agents");
			}
			catch (Exception exception)
			{
				AppMonitor.getInstance().logException(exception);
			}
		}

		#region WINDOW DESIGNER DECLARATION
		#region InitializeComponent
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ClientsControl));
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.mToolBarImages = new System.Windows.Forms.ImageList(this.components);
			this.mToolBarContainer = new System.Windows.Forms.Panel();
			this.mNavBar = new System.Windows.Forms.ToolBar();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.mAddClientToolButton = new System.Windows.Forms.ToolBarButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mExplorerListView = new System.Windows.Forms.ListView();
			this.backupname = new System.Windows.Forms.ColumnHeader();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.mDetailControlContainer = new System.Windows.Forms.Panel();
			this.mDetailControl = new System.Windows.Forms.Panel();
			this.mToolBarContainer.SuspendLayout();
			this.panel1.SuspendLayout();
			this.mDetailControlContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList2
			// 
			this.imageList2.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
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
			this.mToolBarContainer.Location = new System.Drawing.Point(0, 0);
			this.mToolBarContainer.Name = "mToolBarContainer";
			this.mToolBarContainer.Size = new System.Drawing.Size(672, 28);
			this.mToolBarContainer.TabIndex = 88;
			// 
			// mNavBar
			// 
			this.mNavBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.toolBarButton1,
																					   this.mAddClientToolButton});
			// Top, not Fill: Mono lays out an auto-sized ToolBar docked Fill in a taller panel over and
			// over without end (hanging DoEvents); the bar keeps its own height at the top either way.
			this.mNavBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.mNavBar.DropDownArrows = true;
			this.mNavBar.ImageList = this.mToolBarImages;
			this.mNavBar.Location = new System.Drawing.Point(0, 0);
			this.mNavBar.Name = "mNavBar";
			this.mNavBar.ShowToolTips = true;
			this.mNavBar.Size = new System.Drawing.Size(672, 28);
			this.mNavBar.TabIndex = 0;
			this.mNavBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// mAddClientToolButton
			// 
			this.mAddClientToolButton.ImageIndex = 0;
			this.mAddClientToolButton.Text = "Add New Agent";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Gray;
			this.panel1.Controls.Add(this.mExplorerListView);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.DockPadding.All = 2;
			this.panel1.Location = new System.Drawing.Point(0, 28);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(216, 396);
			this.panel1.TabIndex = 89;
			// 
			// mExplorerListView
			// 
			this.mExplorerListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mExplorerListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.backupname});
			this.mExplorerListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mExplorerListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mExplorerListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mExplorerListView.Location = new System.Drawing.Point(2, 2);
			this.mExplorerListView.MultiSelect = false;
			this.mExplorerListView.Name = "mExplorerListView";
			this.mExplorerListView.Size = new System.Drawing.Size(212, 392);
			this.mExplorerListView.SmallImageList = this.imageList2;
			this.mExplorerListView.TabIndex = 63;
			this.mExplorerListView.View = System.Windows.Forms.View.Details;
			// 
			// backupname
			// 
			this.backupname.Text = "PritaVio CDP Agents";
			this.backupname.Width = 208;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(216, 28);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 396);
			this.splitter1.TabIndex = 92;
			this.splitter1.TabStop = false;
			// 
			// mDetailControlContainer
			// 
			this.mDetailControlContainer.BackColor = System.Drawing.Color.Gray;
			this.mDetailControlContainer.Controls.Add(this.mDetailControl);
			this.mDetailControlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDetailControlContainer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDetailControlContainer.Location = new System.Drawing.Point(220, 28);
			this.mDetailControlContainer.Name = "mDetailControlContainer";
			this.mDetailControlContainer.Size = new System.Drawing.Size(452, 396);
			this.mDetailControlContainer.TabIndex = 93;
			// 
			// mDetailControl
			// 
			this.mDetailControl.BackColor = System.Drawing.SystemColors.Control;
			this.mDetailControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mDetailControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDetailControl.Location = new System.Drawing.Point(0, 0);
			this.mDetailControl.Name = "mDetailControl";
			this.mDetailControl.Size = new System.Drawing.Size(452, 396);
			this.mDetailControl.TabIndex = 1;
			// 
			// ClientsControl
			// 
			this.Controls.Add(this.mDetailControlContainer);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.mToolBarContainer);
			this.Name = "ClientsControl";
			this.Size = new System.Drawing.Size(672, 424);
			this.mToolBarContainer.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.mDetailControlContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion InitializeComponent
		#endregion WINDOW DESIGNER DECLARATION
	}
}
