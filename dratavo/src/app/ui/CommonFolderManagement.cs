/*
 * Shows the file-system backup items in a list and lets the user add, remove and edit them.
 * initialize filters the input into mApplicationLookup, and refreshList rebuilds the rows from
 * that list, showing any pending edits in place of the stored values. Add and Remove change the
 * list at once. Edit only records a description and offsite pair in mPendingEdits. Apply Changes
 * writes those pairs onto the items and closes with OK, while Cancel closes without touching any
 * item's fields.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using Dratavo.CDPClientCore;
using dratavo.arch.lang;

namespace dratavo.app.ui
{
	/// <summary>
	/// Dialog over the file-system backup items. Call initialize before showing it, and read
	/// getApplications after it closes with OK.
	/// </summary>
	public class CommonFolderManagement : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Button mApplyChangesButton;
		private System.Windows.Forms.Label mMiniTitleLabel;
		private System.Windows.Forms.Button mRemoveButton;
		private System.Windows.Forms.Button mAddButton;
		private System.Windows.Forms.ListView mListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Button mEditButton;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Working list of the kept items in row order, and the same objects are stored in each
		/// row's Tag.
		/// </summary>
		private ArrayList mApplicationLookup;
		/// <summary>
		/// Maps an item to an object[] holding its edited description at index 0 and its offsite
		/// flag at index 1.
		/// </summary>
		private Hashtable mPendingEdits;

		public CommonFolderManagement()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent because it writes to the controls created there.
			InitLang();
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
		private void InitLang() {
			try {
				CDPLang lLang = CDPLang.GetCDPLang();

				this.mCancelButton.Text = lLang.GetString("T1156", "&Cancel");
				this.mMiniTitleLabel.Text = lLang.GetString("T1624", "Common Folder Management");
				this.mApplyChangesButton.Text = lLang.GetString("T1494", "&Apply Changes");
				this.mRemoveButton.Text = lLang.GetString("T1495", "&Remove");
				this.mAddButton.Text = lLang.GetString("T1328", "&Add");
				this.columnHeader1.Text = lLang.GetString("T1048", "Name");
				this.columnHeader2.Text = lLang.GetString("T1200", "Offsite");
				this.mEditButton.Text = lLang.GetString("T1090", "&Edit");
				this.Text = lLang.GetString("T1624", "Common Folder Management");

			}
			catch (Exception ex) 
			{
				// A lookup failure is only logged, and the designer's default texts stay in place.
				AppMonitor.getInstance().logException(ex);
			}

		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CommonFolderManagement));
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mMiniTitleLabel = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.mApplyChangesButton = new System.Windows.Forms.Button();
			this.mRemoveButton = new System.Windows.Forms.Button();
			this.mAddButton = new System.Windows.Forms.Button();
			this.mListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.mEditButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mCancelButton
			// 
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(448, 248);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(136, 32);
			this.mCancelButton.TabIndex = 3;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCloseButton_Click);
			// 
			// mMiniTitleLabel
			// 
			this.mMiniTitleLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mMiniTitleLabel.Location = new System.Drawing.Point(10, 10);
			this.mMiniTitleLabel.Name = "mMiniTitleLabel";
			this.mMiniTitleLabel.Size = new System.Drawing.Size(574, 22);
			this.mMiniTitleLabel.TabIndex = 4;
			this.mMiniTitleLabel.Text = "Common Folder Management";
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(8, 232);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(576, 8);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			// 
			// mApplyChangesButton
			// 
			this.mApplyChangesButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mApplyChangesButton.Location = new System.Drawing.Point(304, 248);
			this.mApplyChangesButton.Name = "mApplyChangesButton";
			this.mApplyChangesButton.Size = new System.Drawing.Size(136, 32);
			this.mApplyChangesButton.TabIndex = 10;
			this.mApplyChangesButton.Text = "&Apply Changes";
			this.mApplyChangesButton.Click += new System.EventHandler(this.mApplyChangesButton_Click);
			// 
			// mRemoveButton
			// 
			this.mRemoveButton.Enabled = false;
			this.mRemoveButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRemoveButton.Location = new System.Drawing.Point(504, 112);
			this.mRemoveButton.Name = "mRemoveButton";
			this.mRemoveButton.Size = new System.Drawing.Size(80, 32);
			this.mRemoveButton.TabIndex = 8;
			this.mRemoveButton.Text = "&Remove";
			this.mRemoveButton.Click += new System.EventHandler(this.mRemoveButton_Click);
			// 
			// mAddButton
			// 
			this.mAddButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAddButton.Location = new System.Drawing.Point(504, 32);
			this.mAddButton.Name = "mAddButton";
			this.mAddButton.Size = new System.Drawing.Size(80, 32);
			this.mAddButton.TabIndex = 6;
			this.mAddButton.Text = "&Add";
			this.mAddButton.Click += new System.EventHandler(this.mAddButton_Click);
			// 
			// mListView
			// 
			this.mListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2});
			this.mListView.FullRowSelect = true;
			this.mListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mListView.Location = new System.Drawing.Point(8, 32);
			this.mListView.Name = "mListView";
			this.mListView.Size = new System.Drawing.Size(488, 192);
			this.mListView.SmallImageList = this.imageList1;
			this.mListView.TabIndex = 5;
			this.mListView.View = System.Windows.Forms.View.Details;
			this.mListView.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 410;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Offsite";
			this.columnHeader2.Width = 74;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mEditButton
			// 
			this.mEditButton.Enabled = false;
			this.mEditButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mEditButton.Location = new System.Drawing.Point(504, 72);
			this.mEditButton.Name = "mEditButton";
			this.mEditButton.Size = new System.Drawing.Size(80, 32);
			this.mEditButton.TabIndex = 11;
			this.mEditButton.Text = "&Edit";
			this.mEditButton.Click += new System.EventHandler(this.mEditButton_Click);
			// 
			// CommonFolderManagement
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(594, 288);
			this.Controls.Add(this.mEditButton);
			this.Controls.Add(this.mApplyChangesButton);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.mRemoveButton);
			this.Controls.Add(this.mAddButton);
			this.Controls.Add(this.mListView);
			this.Controls.Add(this.mMiniTitleLabel);
			this.Controls.Add(this.mCancelButton);
			this.DockPadding.All = 10;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CommonFolderManagement";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Common Folder Management";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Copies the working list into a new array in row order, so added folders are included and
		/// removed ones are not. For example, three input items with one non-file-system item, plus
		/// one Add, give three entries.
		/// </summary>
		public ApplicationBackupItem[] getApplications() {

			ApplicationBackupItem[] lFolders = new ApplicationBackupItem[mApplicationLookup.Count];

			for (int i = 0; i < mApplicationLookup.Count; i++) {
				lFolders[i] = (ApplicationBackupItem)mApplicationLookup[i];
			}
			return lFolders;


		}

		/// <summary>
		/// Must run before any button or getApplications is used, since mApplicationLookup stays
		/// null until here. Each call starts a fresh list.
		/// </summary>
		public void initialize(ApplicationBackupItem[] aRootFolderList) {
			mApplicationLookup = new ArrayList();
			mPendingEdits = new Hashtable();

			// The list is filled before refreshList, which reads it to build the rows.
			createlookupList(aRootFolderList);
			refreshList();
		}

		private void createlookupList(ApplicationBackupItem[] aFolderList) {

			// A null input leaves the list empty and the dialog shows no rows.
			if (aFolderList != null) {
				for (int i = 0; i < aFolderList.Length; i++) {
					ApplicationBackupItem item = aFolderList[i];
					// Items that are not file-system data backups are dropped here, so
					// getApplications returns only the kept subset, not the whole input array.
					if (item.BackupApplication.IsFileSystemDataBackup) {
						mApplicationLookup.Add(aFolderList[i]);
					}
				}
			}


		}


		private void refreshList() {

			// Rows are rebuilt from scratch, so the selection is lost. That is why Edit and Remove
			// are switched off again below.
			mListView.Items.Clear();

			for (int i = 0; i < mApplicationLookup.Count; i++) {
				ApplicationBackupItem lAppITem = (ApplicationBackupItem)mApplicationLookup[i];

				ListViewItem lListItem = new ListViewItem();
				lListItem.SubItems[0].Text = pendingDescription(lAppITem);
				// Every row uses the first image of imageList1.
				lListItem.ImageIndex = 0;
				// The Offsite column shows the localized text for IsOffsite, or for its pending edit.
				lListItem.SubItems.Add(CDPLang.GetCDPLang().BoolToString(pendingIsOffsite(lAppITem)));
				// The tag lets Edit and Remove map a row back to its list entry.
				lListItem.Tag = lAppITem;
				mListView.Items.Add(lListItem);	
			}

			this.mEditButton.Enabled = false;
			this.mRemoveButton.Enabled = false;
		}
		
		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// With no focused item the buttons keep whatever state they had.
			if (mListView.FocusedItem != null) {
				if (mListView.SelectedItems.Count > 0) {
					this.mEditButton.Enabled = true;
					this.mRemoveButton.Enabled = true;
				}
				else {
					this.mEditButton.Enabled = false;
					this.mRemoveButton.Enabled = false;
				}
			}
			
		}


		private void mAddButton_Click(object sender, System.EventArgs e)
		{
			ApplicationBackupItem lApp = AppBackupCommand.getCommonFolder();

			// On a null result nothing is added, but the rows are still rebuilt.
			if ( lApp != null) {
				// Duplicates are matched by exact, case-sensitive Description. A folder whose
				// description is already listed is ignored without notice.
				ApplicationBackupItem lExistingApp = getApplicationBackupItem(lApp.Description);

				// The match uses the stored Description and not a pending one. If "Docs" is
				// pending as "Papers", a new "Docs" is rejected and a new "Papers" is accepted.
				bool addNewApp = true;

				if (lExistingApp != null) {
					addNewApp = false;	
				}

				if (addNewApp) {
 					mApplicationLookup.Add(lApp);
				}
				
			}
			// The rows are rebuilt in every case, which clears the selection and disables Edit and
			// Remove.
			refreshList();
		}

		private void mRemoveButton_Click(object sender, System.EventArgs e)
		{
			CDPLang lLang = CDPLang.GetCDPLang();
			bool resp = UIManager.getConfirmDialog(lLang.GetString("T1075", "Common Folder"), 
				lLang.GetString("T1600", "Do you wish to remove this folder?"), "");

			if (resp) {
				// Acts on the focused row, which can differ from the selected one. Remove drops
				// the first entry equal to the tagged item.
				if (mListView.FocusedItem != null) {
					ListViewItem lFocusedItem = mListView.FocusedItem;
					ApplicationBackupItem lBackupItem = (ApplicationBackupItem)lFocusedItem.Tag;

					mApplicationLookup.Remove(lBackupItem);
					// The pending edit is dropped too, so Apply Changes cannot write to an item
					// that is no longer listed.
					mPendingEdits.Remove(lBackupItem);
				}

			}

			// The rows are rebuilt even when the answer is no, so the selection is cleared either
			// way.
			refreshList();
		}

		private void mApplyChangesButton_Click(object sender, System.EventArgs e)
		{
			// Each key is a distinct item, so the order in which the Hashtable yields entries does
			// not change the result.
			foreach (DictionaryEntry lEdit in mPendingEdits) {
				ApplicationBackupItem lItem = (ApplicationBackupItem)lEdit.Key;
				object[] lValues = (object[])lEdit.Value;
				lItem.Description = (string)lValues[0];
				lItem.IsOffsite = (bool)lValues[1];
			}
			// The table is emptied after the values are written, so no edit is applied twice.
			mPendingEdits.Clear();
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void mCloseButton_Click(object sender, System.EventArgs e)
		{
			// Pending edits go away with the form, so every item keeps its Description and
			// IsOffsite unchanged.
			this.DialogResult = DialogResult.Cancel;
			this.Close();

		}
		/// <summary>
		/// A linear scan that returns the first item whose Description equals the argument, or null
		/// when none does.
		/// </summary>
		private ApplicationBackupItem getApplicationBackupItem(string anApplication) {

				for (int i = 0; i < mApplicationLookup.Count; i++) {
					ApplicationBackupItem lAppItem = (ApplicationBackupItem)mApplicationLookup[i];

					if (lAppItem.Description.Equals(anApplication)) {
						return lAppItem ;
					}
				}

				return null;
		}

		/// <summary>
		/// The pending description is returned if one exists, otherwise the item's own Description.
		/// </summary>
		private string pendingDescription(ApplicationBackupItem anItem) {
			object[] lValues = (object[])mPendingEdits[anItem];
			return lValues != null ? (string)lValues[0] : anItem.Description;
		}

		/// <summary>
		/// Index 1 of the same pending array supplies the flag, otherwise the item's own IsOffsite
		/// is used.
		/// </summary>
		private bool pendingIsOffsite(ApplicationBackupItem anItem) {
			object[] lValues = (object[])mPendingEdits[anItem];
			return lValues != null ? (bool)lValues[1] : anItem.IsOffsite;
		}


		private void mEditButton_Click(object sender, System.EventArgs e)
		{
			if (mListView.FocusedItem != null) {
				ListViewItem lFocusedItem = mListView.FocusedItem;
				ApplicationBackupItem lFolder = (ApplicationBackupItem)lFocusedItem.Tag;
				TextOffsiteEntry dialog = new TextOffsiteEntry();

				if (lFolder  != null) {

					CDPLang lLang = CDPLang.GetCDPLang();
					// The dialog is prefilled with the pending values, so a second edit starts
					// from the first one and replaces its entry. One string key serves as both the
					// title and the label.
					dialog.initialize(lLang.GetString("T1162", "Application"),
						lLang.GetString("T1162", "Application"),
						pendingDescription(lFolder), pendingIsOffsite(lFolder));

					dialog.disableEdit();

					if ( dialog.ShowDialog(this) == DialogResult.OK) {
						// The edit is held here and written to the item only when the dialog
						// closes with Apply Changes.
						mPendingEdits[lFolder] = new object[] { dialog.getValue(), dialog.getIsOffsite() };
					}
				}
			}
			// The rows are rebuilt to show the new pending values, and Edit and Remove are
			// disabled again.
			refreshList();
		}


	}

}
