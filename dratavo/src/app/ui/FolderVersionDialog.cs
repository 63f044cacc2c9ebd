/*
 * Shows a modal dialog that lists the backup times of a folder, passed in as a list of DateTime
 * values, and returns the one the user chooses. The constructor fills the labels and the list
 * once. Restore maps the selected row index straight back into that list and stores the time in
 * mRestoreDt, which the caller reads through RestoreDt after an OK result.
 */
namespace dratavo.app.ui
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Resources;

	public class FolderVersionDialog : ViewForm
	{
		private System.Windows.Forms.Panel panel4;
		public System.Windows.Forms.ListView mVersionListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ImageList mImageList;
		private System.Windows.Forms.Button mRestoreButton;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Label mDescriptionLabel;
		public System.Windows.Forms.Label mClientLabel;
		private System.Windows.Forms.Label label2;
		public System.Windows.Forms.Label mAppLabel;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.IContainer components;

		private System.Collections.ArrayList mVersions;
		/// <summary>
		/// Stays MinValue unless Restore is pressed with a row selected, so a cancelled dialog
		/// reports MinValue.
		/// </summary>
		private System.DateTime mRestoreDt = System.DateTime.MinValue;

		// Constructor
		public FolderVersionDialog(string appName, string clientName, System.Collections.ArrayList versions)
		{
			InitializeComponent();
			mAppLabel.Text = appName;
			mClientLabel.Text = clientName;
			// The caller's list is held by reference and must be set before LoadData, which reads
			// it, and before Restore, which indexes it.
			mVersions = versions;
			InitControls();
			LoadData();
	
			InitLang ();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitLang (){
		
			try {
				dratavo.arch.lang.CDPLang lang = dratavo.arch.lang.CDPLang.GetCDPLang();
				label3.Text = lang.GetString("T1162","Application") + ":";
				label2.Text = lang.GetString("T1141","Agent") + ":";
				mDescriptionLabel.Text = lang.GetString("T1499","Select Version To Restore");
				mRestoreButton.Text = lang.GetString( "T1500", "&Restore" );
				mCancelButton.Text = lang.GetString( "T1156", "&Cancel" );
				columnHeader1.Text = lang.GetString("T1147","Version");
				columnHeader2.Text = lang.GetString("T1064","Date");
				this.Text = lang.GetString("T1501","Restore Folder Version");
			} catch ( Exception e ){
				AppMonitor.getInstance().logException( e );
			}
		}


		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ResourceManager resources = new ResourceManager(typeof(FolderVersionDialog));
			this.panel4 = new System.Windows.Forms.Panel();
			this.mAppLabel = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.mClientLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.mDescriptionLabel = new System.Windows.Forms.Label();
			this.mRestoreButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mVersionListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.mImageList = new System.Windows.Forms.ImageList(this.components);
			this.panel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.SystemColors.Control;
			this.panel4.Controls.Add(this.mAppLabel);
			this.panel4.Controls.Add(this.label3);
			this.panel4.Controls.Add(this.mClientLabel);
			this.panel4.Controls.Add(this.label2);
			this.panel4.Controls.Add(this.mDescriptionLabel);
			this.panel4.Controls.Add(this.mRestoreButton);
			this.panel4.Controls.Add(this.mCancelButton);
			this.panel4.Controls.Add(this.mVersionListView);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.DockPadding.All = 10;
			this.panel4.Location = new System.Drawing.Point(0, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(314, 336);
			this.panel4.TabIndex = 9;
			// 
			// mAppLabel
			// 
			this.mAppLabel.BackColor = System.Drawing.SystemColors.Control;
			this.mAppLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAppLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mAppLabel.ForeColor = System.Drawing.Color.Black;
			this.mAppLabel.Location = new System.Drawing.Point(120, 64);
			this.mAppLabel.Name = "mAppLabel";
			this.mAppLabel.Size = new System.Drawing.Size(176, 22);
			this.mAppLabel.TabIndex = 47;
			this.mAppLabel.Text = "AppName";
			this.mAppLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.SystemColors.Control;
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.ForeColor = System.Drawing.Color.Black;
			this.label3.Location = new System.Drawing.Point(16, 64);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(96, 22);
			this.label3.TabIndex = 46;
			this.label3.Text = "Application:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mClientLabel
			// 
			this.mClientLabel.BackColor = System.Drawing.SystemColors.Control;
			this.mClientLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mClientLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mClientLabel.ForeColor = System.Drawing.Color.Black;
			this.mClientLabel.Location = new System.Drawing.Point(120, 40);
			this.mClientLabel.Name = "mClientLabel";
			this.mClientLabel.Size = new System.Drawing.Size(176, 22);
			this.mClientLabel.TabIndex = 45;
			this.mClientLabel.Text = "AgentName";
			this.mClientLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.SystemColors.Control;
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.ForeColor = System.Drawing.Color.Black;
			this.label2.Location = new System.Drawing.Point(16, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 22);
			this.label2.TabIndex = 44;
			this.label2.Text = "Agent:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mDescriptionLabel
			// 
			this.mDescriptionLabel.BackColor = System.Drawing.SystemColors.Control;
			this.mDescriptionLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mDescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDescriptionLabel.ForeColor = System.Drawing.Color.Black;
			this.mDescriptionLabel.Location = new System.Drawing.Point(8, 8);
			this.mDescriptionLabel.Name = "mDescriptionLabel";
			this.mDescriptionLabel.Size = new System.Drawing.Size(284, 22);
			this.mDescriptionLabel.TabIndex = 43;
			this.mDescriptionLabel.Text = "Select Version To Restore";
			this.mDescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mRestoreButton
			// 
			this.mRestoreButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRestoreButton.Location = new System.Drawing.Point(72, 296);
			this.mRestoreButton.Name = "mRestoreButton";
			this.mRestoreButton.Size = new System.Drawing.Size(112, 28);
			this.mRestoreButton.TabIndex = 40;
			this.mRestoreButton.Text = "&Restore";
			this.mRestoreButton.Click += new System.EventHandler(this.mRestoreButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(192, 296);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(112, 28);
			this.mCancelButton.TabIndex = 39;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mVersionListView
			// 
			this.mVersionListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mVersionListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							   this.columnHeader1,
																							   this.columnHeader2});
			this.mVersionListView.FullRowSelect = true;
			this.mVersionListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mVersionListView.Location = new System.Drawing.Point(16, 112);
			this.mVersionListView.MultiSelect = false;
			this.mVersionListView.Name = "mVersionListView";
			this.mVersionListView.Size = new System.Drawing.Size(284, 166);
			this.mVersionListView.SmallImageList = this.mImageList;
			this.mVersionListView.TabIndex = 0;
			this.mVersionListView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Version";
			this.columnHeader1.Width = 75;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Date";
			this.columnHeader2.Width = 201;
			// 
			// mImageList
			// 
			this.mImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
			this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// FolderVersionDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(314, 336);
			this.Controls.Add(this.panel4);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FolderVersionDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Restore Folder Version";
			this.panel4.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public System.DateTime RestoreDt
		{
			get { return mRestoreDt; }
		}

		private void InitControls()
		{
		}

		private void LoadData()
		{
			// Rows keep the list's order but are numbered downward: with three entries, index 0
			// shows "3" and index 2 shows "1". Each entry must be a DateTime or the cast throws.
			for (int i=0; i < mVersions.Count; i++)
			{
				DateTime dt = (DateTime) mVersions[i];

				string[] strValues = new string[2];
				strValues[0] = (mVersions.Count-i).ToString();
				strValues[1] = dt.ToShortDateString() + " " + dt.ToShortTimeString();

				ListViewItem item = new ListViewItem(strValues);

				mVersionListView.Items.Add(item);
			}
		}

		private void mRestoreButton_Click(object sender, System.EventArgs e)
		{
			// With no selection the user gets a warning titled with the application's company
			// name, and the dialog stays open.
			if (mVersionListView.SelectedIndices.Count == 0)
			{
				MessageBox.Show(this, dratavo.arch.lang.CDPLang.GetCDPLang().GetString( "T1502", "Please select a version to restore." ),
					Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Row indexes equal list indexes because LoadData adds one row per entry in order and
			// no sort order is set on the view.
			int iIndex = mVersionListView.SelectedIndices[0];
			mRestoreDt = (System.DateTime) mVersions[iIndex];

			DialogResult = DialogResult.OK;
			Close ();
		}

		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close ();
		}
	}
}
