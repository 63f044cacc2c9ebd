/*
 * A modal dialog for editing a list of strings that is passed in and read back as one
 * semicolon-separated text. initialize splits the text into an ArrayList, and the ListView is
 * always rebuilt from that ArrayList. Add and Edit open a TextEntry dialog, and Remove asks for
 * confirmation; each then updates the ArrayList and redraws the view. Apply Changes closes with OK
 * and Cancel closes with Cancel, after which the caller reads getList. initialize must run before
 * the form is shown, because it creates the ArrayList.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using Dratavo.CDPClientCore;
using dratavo.arch.lang;

namespace dratavo.app.ui
{
	public class ListManagement : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button mAddButton;
		private System.Windows.Forms.Button mEditButton;
		private System.Windows.Forms.Button mRemoveButton;
		private System.Windows.Forms.ListView mListView;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Button mApplyChangesButton;
		private System.Windows.Forms.Label mMiniTitleLabel;
		/// <summary>
		/// Required designers variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Working copy of the items; all edits go here first and the ListView only mirrors it.
		/// </summary>
		private ArrayList mListLookup;
		private string mList;
		private string mLabel;
		/// <summary>
		/// Passed to TextEntry as the maximum length of an item.
		/// </summary>
		private int mMaxLength;

		public ListManagement()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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

		private void InitLang() {
			try {
			

				CDPLang lLang = CDPLang.GetCDPLang();

			
				this.mCancelButton.Text = lLang.GetString("T1156", "&Cancel");
				this.mAddButton.Text = lLang.GetString("T1328", "&Add");
				this.mEditButton.Text = lLang.GetString("T1090", "&Edit");
				this.mRemoveButton.Text = lLang.GetString("T1495", "&Remove");
				this.mApplyChangesButton.Text = lLang.GetString("T1494", "&Apply Changes");
			}
			catch (Exception ex) 
			{
				AppMonitor.getInstance().logException(ex);
			}
		
		}
		private void InitializeComponent()
		{
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mMiniTitleLabel = new System.Windows.Forms.Label();
			this.mListView = new System.Windows.Forms.ListView();
			this.mAddButton = new System.Windows.Forms.Button();
			this.mEditButton = new System.Windows.Forms.Button();
			this.mRemoveButton = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.mApplyChangesButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mCancelButton
			// 
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(176, 248);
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
			this.mMiniTitleLabel.Size = new System.Drawing.Size(302, 22);
			this.mMiniTitleLabel.TabIndex = 4;
			this.mMiniTitleLabel.Text = "[title]";
			// 
			// mListView
			// 
			this.mListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mListView.Location = new System.Drawing.Point(8, 32);
			this.mListView.Name = "mListView";
			this.mListView.Size = new System.Drawing.Size(216, 192);
			this.mListView.TabIndex = 5;
			this.mListView.View = System.Windows.Forms.View.List;
			this.mListView.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			// 
			// mAddButton
			// 
			this.mAddButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAddButton.Location = new System.Drawing.Point(232, 32);
			this.mAddButton.Name = "mAddButton";
			this.mAddButton.Size = new System.Drawing.Size(80, 32);
			this.mAddButton.TabIndex = 6;
			this.mAddButton.Text = "&Add";
			this.mAddButton.Click += new System.EventHandler(this.mAddButton_Click);
			// 
			// mEditButton
			// 
			this.mEditButton.Enabled = false;
			this.mEditButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mEditButton.Location = new System.Drawing.Point(232, 72);
			this.mEditButton.Name = "mEditButton";
			this.mEditButton.Size = new System.Drawing.Size(80, 32);
			this.mEditButton.TabIndex = 7;
			this.mEditButton.Text = "&Edit";
			this.mEditButton.Click += new System.EventHandler(this.mEditButton_Click);
			// 
			// mRemoveButton
			// 
			this.mRemoveButton.Enabled = false;
			this.mRemoveButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRemoveButton.Location = new System.Drawing.Point(232, 112);
			this.mRemoveButton.Name = "mRemoveButton";
			this.mRemoveButton.Size = new System.Drawing.Size(80, 32);
			this.mRemoveButton.TabIndex = 8;
			this.mRemoveButton.Text = "&Remove";
			this.mRemoveButton.Click += new System.EventHandler(this.mRemoveButton_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(8, 232);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(304, 8);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			// 
			// mApplyChangesButton
			// 
			this.mApplyChangesButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mApplyChangesButton.Location = new System.Drawing.Point(32, 248);
			this.mApplyChangesButton.Name = "mApplyChangesButton";
			this.mApplyChangesButton.Size = new System.Drawing.Size(136, 32);
			this.mApplyChangesButton.TabIndex = 10;
			this.mApplyChangesButton.Text = "&Apply Changes";
			this.mApplyChangesButton.Click += new System.EventHandler(this.mApplyChangesButton_Click);
			// 
			// ListManagement
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(322, 288);
			this.Controls.Add(this.mApplyChangesButton);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.mRemoveButton);
			this.Controls.Add(this.mEditButton);
			this.Controls.Add(this.mAddButton);
			this.Controls.Add(this.mListView);
			this.Controls.Add(this.mMiniTitleLabel);
			this.Controls.Add(this.mCancelButton);
			this.DockPadding.All = 10;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ListManagement";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "[title]";
			this.ResumeLayout(false);

		}

	
		// format is value;value;etc..
		public string getList() {

			// Joins items with ';', e.g. ["a","b","c"] gives "a;b;c"; an empty list gives "".
			string lList = "";

			for (int i = 0; i < mListLookup.Count; i++) {


				if (i == 0) {
					lList = (string)mListLookup[i];
				}
				else {
					lList += ";" + mListLookup[i];
				}
			}

			return lList;


		}

		public void initialize(string aList, string listLabel, string itemLabel, int aMaxLength) {
			mListLookup = new ArrayList();
			mLabel = itemLabel;
			mMaxLength = aMaxLength;
			mList = aList;

			this.mMiniTitleLabel.Text = listLabel;
			this.Text = listLabel;


			createlookupList(aList);
			refreshList();
		}

		private void createlookupList(string aList) {

			// Splits on ';' and keeps empty middle items and duplicates, e.g. "a;;c" gives
			// "a","","c". A trailing ';' adds no empty item, since the loop ends on an empty rest.
			if (aList != null && aList.Length > 0) {
				while(aList.Length > 0) {

					int index =aList.IndexOf(";");

					if( index == -1) {
						break;
					}
					else {
						string lItem = aList.Substring(0, index);
						
						mListLookup.Add(lItem);
						aList = aList.Substring(index+1);
					}
				}
			
				if ( aList.Length > 0) {
					mListLookup.Add(aList);
				}
			}
		}


		private void refreshList() {

			mListView.Items.Clear();

			for (int i = 0; i < mListLookup.Count; i++) {
				string lString = (string)mListLookup[i];

				ListViewItem lListItem = new ListViewItem();
				lListItem.SubItems[0].Text = lString;

				// Tag keeps the item string so Edit and Remove can find it again in mListLookup.
				lListItem.Tag = lString;
				mListView.Items.Add(lListItem);	

			}
			// Rebuilding clears the selection, so the buttons that need one are turned off.
			this.mEditButton.Enabled = false;
			this.mRemoveButton.Enabled = false;
		}
		
		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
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
			editListItem(mLabel,  "", false);
		}

		private void mEditButton_Click(object sender, System.EventArgs e)
		{
			if (mListView.FocusedItem != null) {
				ListViewItem lFocusedItem = mListView.FocusedItem;

				editListItem(mLabel, lFocusedItem.Tag.ToString(), true);

			}
		}

		private void editListItem(string aTitle, string aListItem, bool isEdit) {

			string oldItem="";
			TextEntry dialog = new TextEntry();
		
			if (isEdit) {
				oldItem = aListItem;
			}
			dialog.initialize(mMaxLength,
				aTitle,
				mLabel, 
				CDPLang.GetCDPLang().GetString("T1333", "Save"), aListItem);

			if ( dialog.ShowDialog(this) == DialogResult.OK) {
				// Adding before removing moves an edited item to the end, e.g. editing "a" to "c"
				// in ["a","b"] gives ["b","c"]. A value already in the list is not added twice, so
				// editing an item to match another one just removes the old item.
				if ( ! mListLookup.Contains(dialog.getValue())) {
					mListLookup.Add(dialog.getValue());
				}
				if (isEdit && (oldItem != null && ! oldItem.Equals(dialog.getValue()))) {
					// ArrayList.Remove drops only the first matching entry.
					mListLookup.Remove(oldItem);
				}
			}
	
			// Runs even when the dialog is cancelled, which resets the selection and buttons.
			refreshList();

		}

		private void mRemoveButton_Click(object sender, System.EventArgs e)
		{
			CDPLang lLang = CDPLang.GetCDPLang();
			bool resp = UIManager.getConfirmDialog(lLang.GetString("T1177", "Remove"), 
				lLang.GetString("T1626", "Do you wish to remove this filter?"), "");

			if (resp) {
				if (mListView.FocusedItem != null) {

					ListViewItem lFocusedItem = mListView.FocusedItem;
					string lString = (string)lFocusedItem.Tag;

					mListLookup.Remove(lString);

				}
			}
			refreshList();

		}

		private void mApplyChangesButton_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult to OK tells the caller to take the result of getList.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void mCloseButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();

		}
	}

}
