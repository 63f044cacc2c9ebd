/*
 * Shows a fixed-size modal picker that lists applications and reports which one the user chose. A
 * caller fills the list with initialize, runs ShowDialog, and reads getApplication when the result
 * is OK. Every list event goes to testSelected. testSelected copies the focused row's application
 * into mAppBackupItem and enables Add only while a row has focus. Add closes the dialog with OK
 * and Cancel closes it with Cancel.
 */
namespace dratavo.app.ui
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using dratavo.arch.explorer;

	using Dratavo.CDPClientCore;

	/// <summary>
	/// Dialog for selecting an application to back up offsite.
	/// </summary>
	public class AppOffsiteBackupDialog : dratavo.app.ui.ViewForm
	{
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label mDescriptionLabel;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button mAddAppButton;
		public System.Windows.Forms.ListView mAppListView;
		private System.Windows.Forms.ImageList mApplicationImageList;
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Holds the last application taken from a focused row. It is null until a row gains focus,
		/// and it keeps its value even after focus later clears.
		/// </summary>
		private ApplicationBackupItem mAppBackupItem;

		public AppOffsiteBackupDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			mAppBackupItem = null;
			// The list is still empty here, so this leaves Add disabled until a row is focused.
			testSelected();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AppOffsiteBackupDialog));
			this.panel4 = new System.Windows.Forms.Panel();
			this.panel5 = new System.Windows.Forms.Panel();
			this.mAddAppButton = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.panel6 = new System.Windows.Forms.Panel();
			this.mAppListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.mApplicationImageList = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.mDescriptionLabel = new System.Windows.Forms.Label();
			this.panel4.SuspendLayout();
			this.panel5.SuspendLayout();
			this.panel6.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.SystemColors.Control;
			this.panel4.Controls.Add(this.panel5);
			this.panel4.Controls.Add(this.panel6);
			this.panel4.Controls.Add(this.panel1);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.DockPadding.All = 10;
			this.panel4.Location = new System.Drawing.Point(0, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(314, 288);
			this.panel4.TabIndex = 9;
			// 
			// panel5
			// 
			this.panel5.BackColor = System.Drawing.SystemColors.Control;
			this.panel5.Controls.Add(this.mAddAppButton);
			this.panel5.Controls.Add(this.panel3);
			this.panel5.Controls.Add(this.mCancelButton);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel5.DockPadding.All = 5;
			this.panel5.Location = new System.Drawing.Point(10, 218);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(294, 38);
			this.panel5.TabIndex = 38;
			// 
			// mAddAppButton
			// 
			this.mAddAppButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.mAddAppButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAddAppButton.Location = new System.Drawing.Point(89, 5);
			this.mAddAppButton.Name = "mAddAppButton";
			this.mAddAppButton.Size = new System.Drawing.Size(96, 28);
			this.mAddAppButton.TabIndex = 6;
			this.mAddAppButton.Text = "Add";
			this.mAddAppButton.Click += new System.EventHandler(this.mRestoreVersion_Click);
			// 
			// panel3
			// 
			this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel3.Location = new System.Drawing.Point(185, 5);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(16, 28);
			this.panel3.TabIndex = 5;
			// 
			// mCancelButton
			// 
			this.mCancelButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(201, 5);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(88, 28);
			this.mCancelButton.TabIndex = 3;
			this.mCancelButton.Text = "Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// panel6
			// 
			this.panel6.BackColor = System.Drawing.SystemColors.Control;
			this.panel6.Controls.Add(this.mAppListView);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel6.DockPadding.All = 5;
			this.panel6.Location = new System.Drawing.Point(10, 42);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(294, 176);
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
			this.mAppListView.Location = new System.Drawing.Point(5, 5);
			this.mAppListView.MultiSelect = false;
			this.mAppListView.Name = "mAppListView";
			this.mAppListView.Size = new System.Drawing.Size(284, 166);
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
			this.columnHeader1.Width = 270;
			// 
			// mApplicationImageList
			// 
			this.mApplicationImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.mApplicationImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mApplicationImageList.ImageStream")));
			this.mApplicationImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.mDescriptionLabel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.DockPadding.All = 5;
			this.panel1.Location = new System.Drawing.Point(10, 10);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(294, 32);
			this.panel1.TabIndex = 26;
			// 
			// mDescriptionLabel
			// 
			this.mDescriptionLabel.BackColor = System.Drawing.Color.Transparent;
			this.mDescriptionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDescriptionLabel.ForeColor = System.Drawing.Color.Black;
			this.mDescriptionLabel.Location = new System.Drawing.Point(5, 5);
			this.mDescriptionLabel.Name = "mDescriptionLabel";
			this.mDescriptionLabel.Size = new System.Drawing.Size(284, 22);
			this.mDescriptionLabel.TabIndex = 27;
			this.mDescriptionLabel.Text = "Select Application To Backup Offsite";
			this.mDescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// AppOffsiteBackupDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(314, 288);
			this.Controls.Add(this.panel4);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AppOffsiteBackupDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Add Offsite Backup";
			this.panel4.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.panel6.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public void initialize(ApplicationBackupItem[] aAppItemList)
		{	
			// Clearing first lets initialize be called again without duplicating rows. Each
			// ApplicationBackupItem is wrapped so that testSelected can cast rows back and read
			// it.
			mAppListView.Items.Clear();
			for(int i = 0; i < aAppItemList.Length; i++) {
				ApplicationBackupItem item = aAppItemList[i];
				AppBackupListViewItem appItem = new AppBackupListViewItem();
				appItem.init(item);
				mAppListView.Items.Add(appItem);
			}
		}

		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Wired to the Add button. The OK result is what tells the caller to read getApplication.
		/// </summary>
		private void mRestoreVersion_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}
		
		public ApplicationBackupItem getApplication() {
			return mAppBackupItem;
		}


		private void testSelected() {
			if(mAppListView.FocusedItem != null) {
				// The cast holds because initialize adds only AppBackupListViewItem rows.
				AppBackupListViewItem wItem = (AppBackupListViewItem)mAppListView.FocusedItem;
				mAppBackupItem = wItem.getApplication();
				mAddAppButton.Enabled = true;
			} else {
				mAddAppButton.Enabled = false;
			}
		}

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
	}
}
