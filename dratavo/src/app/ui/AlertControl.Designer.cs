using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using dratavo.arch.lang;
using dratavo.app.connection;
using dratavo.app.connection.manager;

namespace dratavo.app.ui
{
	public class AlertControl : System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.ImageList imageList2;

		private Panel mToolBarContainer;
		private ToolBar mNavBar;
		private System.Windows.Forms.ImageList mToolBarImages;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ColumnHeader backupname;
		private System.Windows.Forms.ListView mNotifyListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;

		// Required designer variable.
		private System.ComponentModel.IContainer components;

		public AlertControl()
		{
			InitializeComponent();

			//Initialize Language 
			InitLang();
		}

		/// <summary>
		/// Initializes the alert screen 
		/// </summary>
		public void initialize()
		{
			//Clear the list first
			mNotifyListView.Items.Clear();

			try
			{
				using (DratavoCursor mouse = new DratavoCursor(Cursors.WaitCursor))
				{
					DratavoClientConnection theClientConnection = DratavoConnectionManager.GetConnection();

					Dratavo.CDPClientCore.EMailSettings mConfig = theClientConnection.GetMailConfiguration();
					String email = mConfig.ToEmail;

					CDPLang language = CDPLang.GetCDPLang();

					addItem(language.GetString("T1448","Agent Quota Reached"), language.GetString("T1449","An agent has attempted to exceed the alloted quota."),email);
					addItem(language.GetString("T1450","Appliance Near Capacity"),language.GetString("T1451","The appliance capacity has reached 80% full."),email);
					addItem(language.GetString("T1452","Appliance Full"),language.GetString("T1453","The appliance is full and will not accept further backups."),email);
					addItem(language.GetString("T1454","Offsite Near Capacity"),language.GetString("T1455","The offsite service is 80% full."),email);
					addItem(language.GetString("T1456","Offsite Full"),language.GetString("T1457","The offsite service is full."),email);
	
					DratavoConnectionManager.CloseConnection(theClientConnection); 
				}
			}
			catch (Dratavo.CDPClientCore.DratavoException e)
			{
				AppMonitor.getInstance().logException(e);
			}
		}

		public void setControlFocus()
		{
			this.mNotifyListView.Focus();
		}


		public void addItem(String aName, String aDescription, String aNotify)
		{

			//Add the item

			ListViewItem tmp = new ListViewItem();

			//Set the icon

			tmp.ImageIndex = 13;

			tmp.SubItems[0].Text = aName;
			tmp.SubItems.Add (aDescription);
			tmp.SubItems.Add(aNotify);
			tmp.ForeColor = System.Drawing.Color.Gray;

			mNotifyListView.Items.Add (tmp);
		}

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
				CDPLang language = CDPLang.GetCDPLang();
				backupname.Text = language.GetString("T1143","Name");
				columnHeader1.Text = language.GetString("T1144","Description");
				columnHeader2.Text = language.GetString("T1145","Notify");
			}
			catch(System.Exception e)
			{
				AppMonitor.getInstance().logException(e);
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AlertControl));
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.mToolBarContainer = new System.Windows.Forms.Panel();
            this.mNavBar = new System.Windows.Forms.ToolBar();
            this.mToolBarImages = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.mNotifyListView = new System.Windows.Forms.ListView();
            this.backupname = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.mToolBarContainer.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList2
            // 
            this.imageList2.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // mToolBarContainer
            // 
            this.mToolBarContainer.Controls.Add(this.mNavBar);
            this.mToolBarContainer.Dock = System.Windows.Forms.DockStyle.Top;
            this.mToolBarContainer.Location = new System.Drawing.Point(0, 0);
            this.mToolBarContainer.Name = "mToolBarContainer";
            this.mToolBarContainer.Size = new System.Drawing.Size(792, 28);
            this.mToolBarContainer.TabIndex = 94;
            // 
            // mNavBar
            // 
            // Top, not Fill: Mono lays out an auto-sized ToolBar docked Fill in a taller panel over and
            // over without end (hanging DoEvents); the bar keeps its own height at the top either way.
            this.mNavBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.mNavBar.DropDownArrows = true;
            this.mNavBar.ImageList = this.mToolBarImages;
            this.mNavBar.Location = new System.Drawing.Point(0, 0);
            this.mNavBar.Name = "mNavBar";
            this.mNavBar.ShowToolTips = true;
            this.mNavBar.Size = new System.Drawing.Size(792, 28);
            this.mNavBar.TabIndex = 0;
            this.mNavBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
            // 
            // mToolBarImages
            // 
            this.mToolBarImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.mToolBarImages.ImageSize = new System.Drawing.Size(16, 16);
            this.mToolBarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mToolBarImages.ImageStream")));
            this.mToolBarImages.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Gray;
            this.panel1.Controls.Add(this.mNotifyListView);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.DockPadding.All = 2;
            this.panel1.Location = new System.Drawing.Point(0, 28);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(792, 396);
            this.panel1.TabIndex = 96;
            // 
            // mNotifyListView
            // 
            this.mNotifyListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mNotifyListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.backupname,
            this.columnHeader1,
            this.columnHeader2});
            this.mNotifyListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mNotifyListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mNotifyListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.mNotifyListView.Location = new System.Drawing.Point(2, 2);
            this.mNotifyListView.MultiSelect = false;
            this.mNotifyListView.Name = "mNotifyListView";
            this.mNotifyListView.Size = new System.Drawing.Size(788, 392);
            this.mNotifyListView.SmallImageList = this.imageList2;
            this.mNotifyListView.TabIndex = 63;
            this.mNotifyListView.View = System.Windows.Forms.View.Details;
            // 
            // backupname
            // 
            this.backupname.Text = "Name";
            this.backupname.Width = 181;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Description";
            this.columnHeader1.Width = 376;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Notify";
            this.columnHeader2.Width = 216;
            // 
            // AlertControl
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.mToolBarContainer);
            this.Name = "AlertControl";
            this.Size = new System.Drawing.Size(792, 424);
            this.mToolBarContainer.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

	}
}
