/*
 * A view control that lays out an explorer-style screen. A top address bar holds a three-button
 * toolbar and a path label and picture, a details list shows name, size, type and date columns,
 * and a bottom panel holds a status bar. The constructor builds the layout in InitializeComponent
 * and then replaces the column and tooltip texts through InitLang.
 */
namespace dratavo.client
{
	/// <summary>
	/// Summary description for GeneralExplorerControl.
	/// </summary>
	public class GeneralExplorerControl : dratavo.app.ui.ViewControl
	{
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.Panel mDetailControlContainer;
		private System.Windows.Forms.Panel mDetailControl;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListView mExplorerListView;
		private System.Windows.Forms.ImageList mToolBarImages;
		/// <summary>
		/// The four column headers and three toolbar buttons are created in InitializeComponent
		/// with English texts that InitLang overwrites with localized ones.
		/// </summary>
		private System.Windows.Forms.ColumnHeader backupname;
		private System.Windows.Forms.ColumnHeader backupFileSize;
		private System.Windows.Forms.ColumnHeader backupType;
		private System.Windows.Forms.ColumnHeader backupDate;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.ToolBar mToolBar;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButton6;
		private System.Windows.Forms.ToolBarButton toolBarButton9;
		private System.Windows.Forms.Panel mAddressPanel;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel mWhitePanel;
		private System.Windows.Forms.Label mPathLabel;
		private System.Windows.Forms.PictureBox mPathPicture;
		private System.Windows.Forms.StatusBar statusBar1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public GeneralExplorerControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// InitLang must follow InitializeComponent, since the headers and buttons it labels
			// are null until then.
			InitLang();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container, which owns the toolbar image list, is released only when
			// disposing explicitly.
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
			// Each GetString call takes a key and a default text. If anything throws, the
			// exception is logged through AppMonitor and the texts not yet set keep their designer
			// defaults, so construction still succeeds.
			try
			{
                dratavo.arch.lang.CDPLang mLang = dratavo.arch.lang.CDPLang.GetCDPLang();
				backupname.Text = mLang.GetString("T1048", "Name");
				backupFileSize.Text = mLang.GetString("T1051", "Size");
                backupType.Text = mLang.GetString("T1083", "Type");
				backupDate.Text = mLang.GetString("T1064", "Date");
				toolBarButton1.ToolTipText = mLang.GetString("T1447","Back");
				toolBarButton6.ToolTipText = mLang.GetString("T1471","Forward");
				toolBarButton9.ToolTipText = mLang.GetString("T1472","Up");
			}
			catch(System.Exception ex)
			{
				dratavo.app.ui.AppMonitor.getInstance().logException(ex);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GeneralExplorerControl));
			this.panel6 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mExplorerListView = new System.Windows.Forms.ListView();
			this.backupname = new System.Windows.Forms.ColumnHeader();
			this.backupFileSize = new System.Windows.Forms.ColumnHeader();
			this.backupType = new System.Windows.Forms.ColumnHeader();
			this.backupDate = new System.Windows.Forms.ColumnHeader();
			this.mAddressPanel = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.mWhitePanel = new System.Windows.Forms.Panel();
			this.mPathLabel = new System.Windows.Forms.Label();
			this.mPathPicture = new System.Windows.Forms.PictureBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.mToolBar = new System.Windows.Forms.ToolBar();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton6 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton9 = new System.Windows.Forms.ToolBarButton();
			this.mToolBarImages = new System.Windows.Forms.ImageList(this.components);
			this.mDetailControlContainer = new System.Windows.Forms.Panel();
			this.mDetailControl = new System.Windows.Forms.Panel();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.panel6.SuspendLayout();
			this.panel1.SuspendLayout();
			this.mAddressPanel.SuspendLayout();
			this.panel2.SuspendLayout();
			this.mWhitePanel.SuspendLayout();
			this.panel3.SuspendLayout();
			this.mDetailControlContainer.SuspendLayout();
			this.mDetailControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel6
			// 
			this.panel6.Controls.Add(this.panel1);
			this.panel6.Controls.Add(this.mAddressPanel);
			this.panel6.Controls.Add(this.mDetailControlContainer);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel6.Location = new System.Drawing.Point(0, 0);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(784, 552);
			this.panel6.TabIndex = 55;
			this.panel6.Paint += new System.Windows.Forms.PaintEventHandler(this.panel6_Paint);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Gray;
			this.panel1.Controls.Add(this.mExplorerListView);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.DockPadding.Left = 2;
			this.panel1.DockPadding.Right = 2;
			this.panel1.DockPadding.Top = 2;
			this.panel1.Location = new System.Drawing.Point(0, 28);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(784, 404);
			this.panel1.TabIndex = 78;
			// 
			// mExplorerListView
			// 
			this.mExplorerListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mExplorerListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								 this.backupname,
																								 this.backupFileSize,
																								 this.backupType,
																								 this.backupDate});
			this.mExplorerListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mExplorerListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mExplorerListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mExplorerListView.Location = new System.Drawing.Point(2, 2);
			this.mExplorerListView.MultiSelect = false;
			this.mExplorerListView.Name = "mExplorerListView";
			this.mExplorerListView.Size = new System.Drawing.Size(780, 402);
			this.mExplorerListView.TabIndex = 63;
			this.mExplorerListView.View = System.Windows.Forms.View.Details;
			// 
			// backupname
			// 
			this.backupname.Text = "Name";
			this.backupname.Width = 600;
			// 
			// backupFileSize
			// 
			this.backupFileSize.Text = "Size";
			this.backupFileSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.backupFileSize.Width = 41;
			// 
			// backupType
			// 
			this.backupType.Text = "Type";
			this.backupType.Width = 69;
			// 
			// backupDate
			// 
			this.backupDate.Text = "Date";
			this.backupDate.Width = 46;
			// 
			// mAddressPanel
			// 
			this.mAddressPanel.BackColor = System.Drawing.SystemColors.Control;
			this.mAddressPanel.Controls.Add(this.panel2);
			this.mAddressPanel.Controls.Add(this.panel3);
			this.mAddressPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mAddressPanel.DockPadding.Left = 2;
			this.mAddressPanel.DockPadding.Right = 2;
			this.mAddressPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mAddressPanel.Location = new System.Drawing.Point(0, 0);
			this.mAddressPanel.Name = "mAddressPanel";
			this.mAddressPanel.Size = new System.Drawing.Size(784, 28);
			this.mAddressPanel.TabIndex = 77;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Control;
			this.panel2.Controls.Add(this.mWhitePanel);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.DockPadding.All = 2;
			this.panel2.Location = new System.Drawing.Point(73, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(709, 28);
			this.panel2.TabIndex = 85;
			// 
			// mWhitePanel
			// 
			this.mWhitePanel.BackColor = System.Drawing.Color.White;
			this.mWhitePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mWhitePanel.Controls.Add(this.mPathLabel);
			this.mWhitePanel.Controls.Add(this.mPathPicture);
			this.mWhitePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mWhitePanel.Location = new System.Drawing.Point(2, 2);
			this.mWhitePanel.Name = "mWhitePanel";
			this.mWhitePanel.Size = new System.Drawing.Size(705, 24);
			this.mWhitePanel.TabIndex = 87;
			// 
			// mPathLabel
			// 
			this.mPathLabel.BackColor = System.Drawing.Color.White;
			this.mPathLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mPathLabel.Location = new System.Drawing.Point(24, 0);
			this.mPathLabel.Name = "mPathLabel";
			this.mPathLabel.Size = new System.Drawing.Size(679, 22);
			this.mPathLabel.TabIndex = 11;
			this.mPathLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mPathPicture
			// 
			this.mPathPicture.BackColor = System.Drawing.Color.White;
			this.mPathPicture.Dock = System.Windows.Forms.DockStyle.Left;
			this.mPathPicture.Location = new System.Drawing.Point(0, 0);
			this.mPathPicture.Name = "mPathPicture";
			this.mPathPicture.Size = new System.Drawing.Size(24, 22);
			this.mPathPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.mPathPicture.TabIndex = 9;
			this.mPathPicture.TabStop = false;
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.SystemColors.Control;
			this.panel3.Controls.Add(this.mToolBar);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel3.Location = new System.Drawing.Point(2, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(71, 28);
			this.panel3.TabIndex = 84;
			// 
			// mToolBar
			// 
			this.mToolBar.AutoSize = false;
			this.mToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.toolBarButton1,
																						this.toolBarButton6,
																						this.toolBarButton9});
			this.mToolBar.ButtonSize = new System.Drawing.Size(1, 1);
			this.mToolBar.Divider = false;
			this.mToolBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mToolBar.DropDownArrows = true;
			this.mToolBar.ImageList = this.mToolBarImages;
			this.mToolBar.Location = new System.Drawing.Point(0, 0);
			this.mToolBar.Name = "mToolBar";
			this.mToolBar.ShowToolTips = true;
			this.mToolBar.Size = new System.Drawing.Size(71, 28);
			this.mToolBar.TabIndex = 81;
			this.mToolBar.Wrappable = false;
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.ImageIndex = 0;
			this.toolBarButton1.ToolTipText = "Back";
			// 
			// toolBarButton6
			// 
			this.toolBarButton6.ImageIndex = 1;
			this.toolBarButton6.ToolTipText = "Forward";
			// 
			// toolBarButton9
			// 
			this.toolBarButton9.ImageIndex = 2;
			this.toolBarButton9.ToolTipText = "Up";
			// 
			// mToolBarImages
			// 
			this.mToolBarImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mToolBarImages.ImageSize = new System.Drawing.Size(16, 16);
			this.mToolBarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mToolBarImages.ImageStream")));
			this.mToolBarImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mDetailControlContainer
			// 
			this.mDetailControlContainer.BackColor = System.Drawing.Color.Gray;
			this.mDetailControlContainer.Controls.Add(this.mDetailControl);
			this.mDetailControlContainer.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.mDetailControlContainer.DockPadding.Bottom = 2;
			this.mDetailControlContainer.DockPadding.Left = 2;
			this.mDetailControlContainer.DockPadding.Right = 2;
			this.mDetailControlContainer.DockPadding.Top = 2;
			this.mDetailControlContainer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDetailControlContainer.Location = new System.Drawing.Point(0, 432);
			this.mDetailControlContainer.Name = "mDetailControlContainer";
			this.mDetailControlContainer.Size = new System.Drawing.Size(784, 120);
			this.mDetailControlContainer.TabIndex = 44;
			// 
			// mDetailControl
			// 
			this.mDetailControl.BackColor = System.Drawing.SystemColors.Control;
			this.mDetailControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mDetailControl.Controls.Add(this.statusBar1);
			this.mDetailControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDetailControl.Location = new System.Drawing.Point(2, 2);
			this.mDetailControl.Name = "mDetailControl";
			this.mDetailControl.Size = new System.Drawing.Size(780, 116);
			this.mDetailControl.TabIndex = 0;
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 92);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(778, 22);
			this.statusBar1.TabIndex = 0;
			this.statusBar1.Text = "statusBar1";
			// 
			// GeneralExplorerControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.panel6);
			this.Name = "GeneralExplorerControl";
			this.Size = new System.Drawing.Size(784, 552);
			this.panel6.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.mAddressPanel.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.mWhitePanel.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.mDetailControlContainer.ResumeLayout(false);
			this.mDetailControl.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		
        private void mWhitePanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }

		/// <summary>
		/// Subscribed to panel6.Paint in InitializeComponent; it draws nothing.
		/// </summary>
		private void panel6_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		
		}
	}
}
