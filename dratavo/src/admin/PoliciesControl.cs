/*
 * Hosts a toolbar above a list with a Name column and an empty detail panel, and sends the two
 * toolbar buttons to policy commands. The constructor builds the controls first and then replaces
 * their designer captions with localized strings. A button click is matched by its position in the
 * toolbar to either adding a custom policy or editing the default one.
 */
namespace dratavo.admin
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using dratavo.app.ui;
	using dratavo.arch.explorer;
	using dratavo.arch.ui;
	using dratavo.arch.lang;

	public class PoliciesControl : ViewControl
	{
		private System.Windows.Forms.ImageList mToolBarImages;
		private System.Windows.Forms.Panel mToolBarContainer;
		private System.Windows.Forms.ToolBarButton mAddClientToolButton;
		private System.Windows.Forms.ListView mExplorerListView;
		private System.Windows.Forms.ColumnHeader backupname;
		private System.Windows.Forms.ToolBar mNavBar;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel mExplorerContainer;
		private System.Windows.Forms.Panel mDetailControl;
		private System.Windows.Forms.ToolBarButton mEditPolicyToolBarButton;

		private System.ComponentModel.IContainer components;

		public PoliciesControl()
		{
			InitializeComponent();
			InitLang();
		}


		/// <summary>
		/// The case numbers follow the order the buttons are added to mNavBar in
		/// InitializeComponent, so reordering that array changes which command each button runs. A
		/// click resolving to any other index does nothing.
		/// </summary>
		private void mNavBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			int lButtonIndex = mNavBar.Buttons.IndexOf(e.Button);

			switch(lButtonIndex)
			{
				case 0:
				{
					addNewPolicy();
					break;
				}
				case 1:
				{
					editDefaultPolicy();
					break;
				}
			}
		}

		public void addNewPolicy()
		{
			PolicyCommand.addPolicy();
		}

		public void editDefaultPolicy()
		{
			PolicyCommand.editMasterPolicy();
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
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PoliciesControl));
			this.mToolBarImages = new System.Windows.Forms.ImageList(this.components);
			this.mToolBarContainer = new System.Windows.Forms.Panel();
			this.mNavBar = new System.Windows.Forms.ToolBar();
			this.mAddClientToolButton = new System.Windows.Forms.ToolBarButton();
			this.mEditPolicyToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.mExplorerContainer = new System.Windows.Forms.Panel();
			this.mExplorerListView = new System.Windows.Forms.ListView();
			this.backupname = new System.Windows.Forms.ColumnHeader();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.mDetailControl = new System.Windows.Forms.Panel();
			this.mToolBarContainer.SuspendLayout();
			this.mExplorerContainer.SuspendLayout();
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
			this.mToolBarContainer.Location = new System.Drawing.Point(0, 0);
			this.mToolBarContainer.Name = "mToolBarContainer";
			this.mToolBarContainer.Size = new System.Drawing.Size(672, 28);
			this.mToolBarContainer.TabIndex = 88;
			// 
			// mNavBar
			// 
			this.mNavBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.mAddClientToolButton,
																						this.mEditPolicyToolBarButton});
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
			this.mNavBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.mNavBar_ButtonClick);
			// 
			// mAddClientToolButton
			// 
			this.mAddClientToolButton.ImageIndex = 0;
			this.mAddClientToolButton.Text = "Add New Custom Policy";
			// 
			// mEditPolicyToolBarButton
			// 
			this.mEditPolicyToolBarButton.ImageIndex = 0;
			this.mEditPolicyToolBarButton.Text = "Edit Default Policy";
			// 
			// mExplorerContainer
			// 
			this.mExplorerContainer.BackColor = System.Drawing.Color.Gray;
			this.mExplorerContainer.Controls.Add(this.mExplorerListView);
			this.mExplorerContainer.Dock = System.Windows.Forms.DockStyle.Left;
			this.mExplorerContainer.DockPadding.All = 2;
			this.mExplorerContainer.Location = new System.Drawing.Point(0, 28);
			this.mExplorerContainer.Name = "mExplorerContainer";
			this.mExplorerContainer.Size = new System.Drawing.Size(270, 396);
			this.mExplorerContainer.TabIndex = 89;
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
			this.mExplorerListView.Size = new System.Drawing.Size(266, 392);
			this.mExplorerListView.TabIndex = 63;
			this.mExplorerListView.View = System.Windows.Forms.View.Details;
			// 
			// backupname
			// 
			this.backupname.Text = "Name";
			this.backupname.Width = 208;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(270, 28);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 396);
			this.splitter1.TabIndex = 91;
			this.splitter1.TabStop = false;
			// 
			// mDetailControl
			// 
			this.mDetailControl.BackColor = System.Drawing.SystemColors.Control;
			this.mDetailControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mDetailControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDetailControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDetailControl.Location = new System.Drawing.Point(274, 28);
			this.mDetailControl.Name = "mDetailControl";
			this.mDetailControl.Size = new System.Drawing.Size(398, 396);
			this.mDetailControl.TabIndex = 92;
			// 
			// PoliciesControl
			// 
			this.Controls.Add(this.mDetailControl);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.mExplorerContainer);
			this.Controls.Add(this.mToolBarContainer);
			this.Name = "PoliciesControl";
			this.Size = new System.Drawing.Size(672, 424);
			this.mToolBarContainer.ResumeLayout(false);
			this.mExplorerContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Must run after InitializeComponent, since it writes into the controls created there. If
		/// the lookup throws, the exception is logged and the designer captions stay.
		/// </summary>
		private void InitLang()
		{
			try
			{
				CDPLang lLang = CDPLang.GetCDPLang();

				mAddClientToolButton.Text = lLang.GetString("T1263", "Add New Custom Policy");
				mEditPolicyToolBarButton.Text = lLang.GetString("T1264", "Edit Default Policy");
				backupname.Text = lLang.GetString("T1048", "Name");
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
		}
	}
}
