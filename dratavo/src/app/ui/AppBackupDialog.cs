/*
 * Shows a fixed-size dialog that lists applications with backups so the user can pick one and mark
 * it for offsite backup. A caller runs init to fill the list, shows the dialog, and after an OK
 * result reads getApplication and getOffsiteSetting. Every click, key and selection event on the
 * list runs testSelected. It caches the focused row's item and enables Add only while a row has
 * focus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dratavo.CDPClientCore.Application;
using dratavo.arch.lang;
using dratavo.arch.explorer;
using dratavo.app.connection.manager;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	public class AppBackupDialog : ViewForm
	{
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label mDescriptionLabel;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		public System.Windows.Forms.ListView mAppListView;
		private System.Windows.Forms.Button mAddAppButton;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.CheckBox mOffsiteCheckBox;
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.ImageList mApplicationImageList;
		/// <summary>
		/// Item of the focused row as last seen by testSelected; Add writes the offsite flag onto
		/// it before closing.
		/// </summary>
		private ApplicationBackupItem mApplicationItem;

		public AppBackupDialog()
		{
			InitializeComponent();
			// The list has no rows yet, so this call starts the dialog with Add disabled.
			testSelected();
			// Runs after InitializeComponent so the localized strings replace the designer texts
			// on controls that already exist.
			InitLang();
		}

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

		#region Auto Gen Code

		private void InitLang()
		{
			// Each lookup passes the designer text as its default. An exception is logged and
			// leaves any texts not yet assigned as the designer set them.
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();
				mAddAppButton.Text = lang.GetString("T1328", "&Add");
				mCancelButton.Text = lang.GetString("T1156", "&Cancel");
				mOffsiteCheckBox.Text = lang.GetString("T1329", "Set For Offsite Backup");
				columnHeader1.Text= lang.GetString("T1011", "Applications");
				mDescriptionLabel.Text = lang.GetString("T1485", "Select Application To Backup");
				this.Text = lang.GetString("T1486", "Add Application Backup");
			}
			catch(Exception anException)
			{
				AppMonitor.getInstance().logException(anException);
			}
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AppBackupDialog));
			this.panel4 = new System.Windows.Forms.Panel();
			this.mAddAppButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mOffsiteCheckBox = new System.Windows.Forms.CheckBox();
			this.panel6 = new System.Windows.Forms.Panel();
			this.mAppListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.mApplicationImageList = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.mDescriptionLabel = new System.Windows.Forms.Label();
			this.panel4.SuspendLayout();
			this.panel6.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.SystemColors.Control;
			this.panel4.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.panel6,
																				 this.panel1,
																				 this.mCancelButton,
																				 this.mAddAppButton,
																				 this.mOffsiteCheckBox});
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.DockPadding.All = 10;
			this.panel4.Location = new System.Drawing.Point(0, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(426, 288);
			this.panel4.TabIndex = 9;
			// 
			// mAddAppButton
			// 
			this.mAddAppButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mAddAppButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAddAppButton.Location = new System.Drawing.Point(224, 248);
			this.mAddAppButton.Name = "mAddAppButton";
			this.mAddAppButton.Size = new System.Drawing.Size(96, 28);
			this.mAddAppButton.TabIndex = 6;
			this.mAddAppButton.Text = "&Add";
			this.mAddAppButton.Click += new System.EventHandler(this.mRestoreVersion_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(328, 248);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(88, 28);
			this.mCancelButton.TabIndex = 3;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mOffsiteCheckBox
			// 
			this.mOffsiteCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mOffsiteCheckBox.Location = new System.Drawing.Point(8, 224);
			this.mOffsiteCheckBox.Name = "mOffsiteCheckBox";
			this.mOffsiteCheckBox.Size = new System.Drawing.Size(408, 16);
			this.mOffsiteCheckBox.TabIndex = 5;
			this.mOffsiteCheckBox.Text = "Set For Offsite Backup";
			// 
			// panel6
			// 
			this.panel6.BackColor = System.Drawing.SystemColors.Control;
			this.panel6.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.mAppListView});
			this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel6.DockPadding.All = 5;
			this.panel6.Location = new System.Drawing.Point(10, 42);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(406, 176);
			this.panel6.TabIndex = 37;
			// 
			// mAppListView
			// 
			this.mAppListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mAppListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.columnHeader1});
			this.mAppListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mAppListView.FullRowSelect = true;
			this.mAppListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mAppListView.HideSelection = false;
			this.mAppListView.Location = new System.Drawing.Point(5, 5);
			this.mAppListView.MultiSelect = false;
			this.mAppListView.Name = "mAppListView";
			this.mAppListView.Size = new System.Drawing.Size(396, 166);
			this.mAppListView.SmallImageList = this.mApplicationImageList;
			this.mAppListView.TabIndex = 0;
			this.mAppListView.View = System.Windows.Forms.View.Details;
			this.mAppListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mVersionListView_KeyDown);
			this.mAppListView.Click += new System.EventHandler(this.mVersionListView_Click);
			this.mAppListView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.mVersionListView_KeyUp);
			this.mAppListView.SelectedIndexChanged += new System.EventHandler(this.mVersionListView_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Applications";
			this.columnHeader1.Width = 395;
			// 
			// mApplicationImageList
			// 
			this.mApplicationImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mApplicationImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.mApplicationImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mApplicationImageList.ImageStream")));
			this.mApplicationImageList.TransparentColor = System.Drawing.Color.Empty;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.mDescriptionLabel});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.DockPadding.All = 5;
			this.panel1.Location = new System.Drawing.Point(10, 10);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(406, 32);
			this.panel1.TabIndex = 26;
			// 
			// mDescriptionLabel
			// 
			this.mDescriptionLabel.BackColor = System.Drawing.Color.Transparent;
			this.mDescriptionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", (float)8.25, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDescriptionLabel.ForeColor = System.Drawing.Color.Black;
			this.mDescriptionLabel.Location = new System.Drawing.Point(5, 5);
			this.mDescriptionLabel.Name = "mDescriptionLabel";
			this.mDescriptionLabel.Size = new System.Drawing.Size(396, 22);
			this.mDescriptionLabel.TabIndex = 27;
			this.mDescriptionLabel.Text = "Select Application To Backup";
			this.mDescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// AppBackupDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(426, 288);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel4});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AppBackupDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Add Application Backup";
			this.panel4.ResumeLayout(false);
			this.panel6.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Clears and rebuilds the list. With filterAvailable the items come from the connection's
		/// client applications, otherwise from the locally available applications given an empty
		/// string array. filterServerApps is passed to either source.
		/// </summary>
		public void init(bool filterServerApps, bool filterAvailable)
		{
			mAppListView.Items.Clear();

			ApplicationBackupItem[] backupItems;
			if (filterAvailable)
			{
				backupItems = DratavoConnectionManager.GetConnection().GetClientApplications(filterServerApps);
			}
			else
			{
				backupItems = ApplicationBackupItem.getAvailableApplications(new string[] {}, filterServerApps);
			}
			
			for (int index=0; index<backupItems.Length; index++)
			{
				ApplicationBackupItem item = backupItems[ index ];
				// Leaves out rows whose description contains "User Profile" or whose backup
				// application reports that it does not exist.
				if ((item.Description.IndexOf("User Profile")==-1) && (item.BackupApplication.IsExist()))
				{
					AppBackupListViewItem appItem = new AppBackupListViewItem();
					appItem.init(item);

					mAppListView.Items.Add(appItem);
				}
			}
		}

		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void mRestoreVersion_Click(object sender, System.EventArgs e)
		{
			// The checkbox state is copied onto the chosen item itself, so the object from
			// getApplication already carries it.
			mApplicationItem.IsOffsite = mOffsiteCheckBox.Checked;
			DialogResult = DialogResult.OK;
			this.Close();
		}

		public ApplicationBackupItem getApplication()
		{
			return mApplicationItem;
		}

		public bool getOffsiteSetting()
		{
			return mOffsiteCheckBox.Checked;
		}

		private void testSelected()
		{
			if (mAppListView.FocusedItem != null) 
			{
				// The cast holds because init adds only AppBackupListViewItem rows.
				AppBackupListViewItem temp = (AppBackupListViewItem) mAppListView.FocusedItem;
				mApplicationItem = temp.getApplication();
				mAddAppButton.Enabled = true;
			} 
			else 
			{
				mAddAppButton.Enabled = false;
			}
		}

		#region EventHandlers
		private void mVersionListView_Click(object sender, System.EventArgs e)
		{
			testSelected();
		}

		private void mVersionListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			testSelected();
		}

		private void mVersionListView_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			testSelected();
		}

		private void mVersionListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			testSelected();
		}
		#endregion
	}
}
