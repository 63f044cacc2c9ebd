/*
 * Shows an editable list of root folders with an Offsite column and lets the user add, edit or
 * remove entries before confirming or cancelling. initialize copies the caller's BackupItem array
 * into mRootFolderLookup, and refreshList rebuilds the ListView from that list. The Add and Edit
 * buttons both go through editListItem, which gets a path and an offsite flag from a
 * TextOffsiteEntry dialog, validates the path and updates the list. When the dialog closes with
 * OK, the caller reads the result through getFolders; all edits apply only to the copies.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Dratavo.CDPClientCore;
using dratavo.arch;
using dratavo.arch.lang;

namespace dratavo.app.ui
{
	/// <summary>
	/// Dialog for managing the root folders to back up.
	/// </summary>
	//*******************************************************************************/
	public class RootFolderManagement : System.Windows.Forms.Form
	{		
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Button mApplyChangesButton;
		private System.Windows.Forms.Label mMiniTitleLabel;
		private System.Windows.Forms.Button mRemoveButton;
		private System.Windows.Forms.Button mEditButton;
		private System.Windows.Forms.Button mAddButton;
		private System.Windows.Forms.ListView mListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Working list of BackupItem copies and the single source for the ListView rows; it stays
		/// null until initialize runs.
		/// </summary>
		private ArrayList mRootFolderLookup;

		//*******************************************************************************/
		public RootFolderManagement()
		{
			InitializeComponent();
			// The captions can only be replaced once InitializeComponent has created the controls;
			// if lookup fails, the exception is logged and the designer texts remain.
			InitLang();
		}


		//*******************************************************************************/
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}


		//*******************************************************************************/
		private void InitLang()
		{
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();

				mCancelButton.Text = lang.GetString("T1156", "&Cancel");
				mMiniTitleLabel.Text = lang.GetString("T1607", "Folder Management");
				mApplyChangesButton.Text = lang.GetString("T1494", "&Apply Changes");
				mRemoveButton.Text = lang.GetString("T1495", "&Remove");
				mEditButton.Text = lang.GetString("T1090", "&Edit");
				mAddButton.Text = lang.GetString("T1328", "&Add");
				this.columnHeader1.Text = lang.GetString("T1048", "Name");
				this.columnHeader2.Text = lang.GetString("T1200", "Offsite");            
				this.Text = lang.GetString("T1608", "Root Folder Management"); 			 
			}
			catch(Exception excp)
			{
				AppMonitor.getInstance().logException(excp);
			}
		}


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		//*******************************************************************************/
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RootFolderManagement));
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mMiniTitleLabel = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.mApplyChangesButton = new System.Windows.Forms.Button();
			this.mRemoveButton = new System.Windows.Forms.Button();
			this.mEditButton = new System.Windows.Forms.Button();
			this.mAddButton = new System.Windows.Forms.Button();
			this.mListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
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
			this.mMiniTitleLabel.Text = "Folder Management";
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
			// mEditButton
			// 
			this.mEditButton.Enabled = false;
			this.mEditButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mEditButton.Location = new System.Drawing.Point(504, 72);
			this.mEditButton.Name = "mEditButton";
			this.mEditButton.Size = new System.Drawing.Size(80, 32);
			this.mEditButton.TabIndex = 7;
			this.mEditButton.Text = "&Edit";
			this.mEditButton.Click += new System.EventHandler(this.mEditButton_Click);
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
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 410;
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
			// RootFolderManagement
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(594, 288);
			this.Controls.Add(this.mApplyChangesButton);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.mRemoveButton);
			this.Controls.Add(this.mEditButton);
			this.Controls.Add(this.mAddButton);
			this.Controls.Add(this.mListView);
			this.Controls.Add(this.mMiniTitleLabel);
			this.Controls.Add(this.mCancelButton);
			this.DockPadding.All = 10;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RootFolderManagement";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Root Folder Management";
			this.ResumeLayout(false);

		}

		//*******************************************************************************/
		public BackupItem[] getFolders()
		{
			// Returns the working items in list order, so a renamed entry appears last; this must
			// be called after initialize, because the list is created there.
			BackupItem[]	folders = new BackupItem[mRootFolderLookup.Count];

			for(int i = 0; i < mRootFolderLookup.Count; i++)
			{
				folders[i] = (BackupItem)mRootFolderLookup[i];
			}

			return folders;
		}

		//*******************************************************************************/
		public void		initialize(BackupItem[] aRootFolderList)
		{
			// Each call starts a new list, so calling initialize again drops any earlier edits.
			mRootFolderLookup = new ArrayList();

			createlookupList(aRootFolderList);
			refreshList();
		}

		//*******************************************************************************/
		private void createlookupList(BackupItem[] aFolderList)
		{
			// A null input leaves the dialog with an empty list.
			if (aFolderList != null)
			{
				for(int i = 0; i < aFolderList.Length; i++)
				{
					// Copies are edited, so Cancel leaves the caller's items as they were.
					BackupItem		item = aFolderList[i];
					BackupItem		copy = new BackupItem(item.OwnerPath, item.FolderPathName, item.FileNamePattern, item.DataType, item.BackupType, item.IsExclusion, item.IsActive, item.PolicyId, item.Application);
					// IsEditable and IsOffsite are assigned after construction so the copy matches
					// the source on those fields as well.
					copy.IsEditable = item.IsEditable;
					copy.IsOffsite = item.IsOffsite;
					mRootFolderLookup.Add(copy);
				}
			}
		}

		//*******************************************************************************/
		private void refreshList()
		{
			// The list is rebuilt from scratch, which clears the selection; this is why Edit and
			// Remove are disabled at the end.
			mListView.Items.Clear();

			for(int i = 0; i < mRootFolderLookup.Count; i++)
			{
				BackupItem				backupItem = (BackupItem)mRootFolderLookup[i];
				ListViewItem	lvItem = new ListViewItem();

				lvItem.SubItems[0].Text = backupItem.FolderPathName;
				// Every row uses the first image in imageList1.
				lvItem.ImageIndex = 0;
				lvItem.SubItems.Add(CDPLang.GetCDPLang().BoolToString(backupItem.IsOffsite));
				// Tag links each row back to its BackupItem so Edit and Remove can find the object
				// to change.
				lvItem.Tag = backupItem;

				mListView.Items.Add(lvItem);
			}

			mEditButton.Enabled = false;
			mRemoveButton.Enabled = false;
		}


		//*******************************************************************************/
		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Buttons change only while an item has focus; when FocusedItem is null they keep
			// their previous state.
			if (mListView.FocusedItem != null)
			{
				if (mListView.SelectedItems.Count > 0)
				{
					mEditButton.Enabled = true;
					mRemoveButton.Enabled = true;
				}
				else
				{
					mEditButton.Enabled = false;
					mRemoveButton.Enabled = false;
				}
			}
		}

		//*******************************************************************************/
		private void mAddButton_Click(object sender, System.EventArgs e)
		{
			editListItem(CDPLang.GetCDPLang().GetString("T1595", "Add Root Folder"), null, false);
		}

		//*******************************************************************************/
		private void		mEditButton_Click(object sender, System.EventArgs e)
		{
			// Edit works on the focused row rather than on SelectedItems.
			if (mListView.FocusedItem != null)
			{
				ListViewItem	item = mListView.FocusedItem;

				editListItem(CDPLang.GetCDPLang().GetString("T1596", "Edit Root Folder"), (BackupItem)item.Tag, true);
			}
		}


		//*******************************************************************************/
		private void		editListItem(string aTitle, BackupItem aBackupItem, bool isEdit)
		{
			// Add passes a null item with isEdit false, and Edit passes the row's item with isEdit
			// true; oldBackupItem is set only in the edit case.
			BackupItem		oldBackupItem = null;
			TextOffsiteEntry			textEntry = new TextOffsiteEntry();

			if (isEdit == true)
			{
				oldBackupItem = aBackupItem;				
			}

			string			folderPathName	= "";
			bool			isOffsite = false;

			if (aBackupItem != null)
			{
				folderPathName	= aBackupItem.FolderPathName;
				isOffsite = aBackupItem.IsOffsite;
			}

			CDPLang ourLang = CDPLang.GetCDPLang();

			textEntry.initialize(aTitle, ourLang.GetString("T1597", "Root Folder"), folderPathName, isOffsite);

			// If the entry dialog is cancelled, the list is left unchanged and no refresh happens.
			if (textEntry.ShowDialog() == DialogResult.OK)
			{
				string			newFolderPathName = textEntry.getValue().Trim();

				// Only one trailing backslash is removed: "C:\Data\" becomes "C:\Data", but
				// "C:\Data\\" becomes "C:\Data\".
				if (newFolderPathName.EndsWith("\\") == true)
				{
					newFolderPathName = newFolderPathName.Substring(0, newFolderPathName.Length - 1);
				}

				if (DirUtils.isLegalPath(newFolderPathName) == false)
				{
					string	errMesg = ourLang.GetString("T1592", "Please enter a valid folder path.");

					MessageBox.Show(errMesg, Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);											
					// The dialog opens again through recursion with the original title and item,
					// so the text that was typed is replaced by the starting value; cancelling the
					// reopened dialog ends the whole chain.
					this.editListItem(aTitle, aBackupItem, isEdit);																
					return;
				}

				// This check runs on the trimmed path.
				if (DirUtils.isRootDrive(newFolderPathName) == true)
				{
					string	errMesg = ourLang.GetString("T1593", "Root drive letters cannot be backed up. Please enter a valid path.");

					MessageBox.Show(errMesg, Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);											
					this.editListItem(aTitle, aBackupItem, isEdit);																
					return;
				}

				// The duplicate search runs only when the path has changed; it ignores case, so
				// "c:\data" matches an existing "C:\Data".
				if (folderPathName != newFolderPathName)
				{
					bool	hasPathAlready = false;

					for(int i = 0; i < mRootFolderLookup.Count; i++)
					{
						BackupItem		curBackupItem = (BackupItem)mRootFolderLookup[i];

						if (String.Compare(curBackupItem.FolderPathName, newFolderPathName, true) == 0)
						{
							hasPathAlready = true;
						}
					}

					if (hasPathAlready)
					{
						string	errMesg = ourLang.GetString("T1598", "Path duplicates an existing entry.");

						MessageBox.Show(errMesg, Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

						// Unlike the validation errors, a duplicate does not reopen the dialog;
						// the list stays as it was.
						return;
					}
				}

				// The lookup here is case-sensitive; when an edit keeps the same path, it finds
				// the item being edited and updates that item in place.
				BackupItem		newBackupItem = getBackupItem(newFolderPathName);

				if (newBackupItem == null)
				{
					// A new item gets only a BackupType, a path and the two flags set below, and
					// it is added at the end of the list.
					newBackupItem = new BackupItem();
					newBackupItem.BackupType = BackupType.FolderTree;
					newBackupItem.FolderPathName = newFolderPathName;
					mRootFolderLookup.Add(newBackupItem);
				}

				newBackupItem.IsOffsite = textEntry.getIsOffsite();
				newBackupItem.IsActive = true;

				if (isEdit == true)
				{
					if (oldBackupItem != null)
					{
						// When an edit changes the path, the old object is removed and the new one
						// stays at the end, so the renamed entry moves to the bottom of the list.
						if (oldBackupItem.FolderPathName.Equals(newBackupItem.FolderPathName) == false)
						{
							mRootFolderLookup.Remove(oldBackupItem);
						}
					}
				}

				refreshList();				
			}									
		}

		//*******************************************************************************/
		private void mRemoveButton_Click(object sender, System.EventArgs e)
		{
			CDPLang ourLang = CDPLang.GetCDPLang();

			// The user must confirm before anything is removed.
			bool answer = UIManager.getConfirmDialog(ourLang.GetString("T1599", "Remove Root Folder"), ourLang.GetString("T1600", "Do you wish to remove this folder?"), "");

			if (answer)
			{
				if (mListView.FocusedItem != null)
				{
					ListViewItem		item = mListView.FocusedItem;

					BackupItem			backupItem = (BackupItem)item.Tag;

					// The focused row's item is removed by reference.
					mRootFolderLookup.Remove(backupItem);
				}
			}		

			// The list refreshes whether or not the user confirmed, and this also disables Edit
			// and Remove.
			this.refreshList();
		}

		//*******************************************************************************/
		private void mApplyChangesButton_Click(object sender, System.EventArgs e)
		{
			// OK tells the caller to collect the edited list through getFolders.
			DialogResult = DialogResult.OK;
			Close();
		}

		//*******************************************************************************/
		private void mCloseButton_Click(object sender, System.EventArgs e)
		{
			// Cancel discards the edits; the caller's own items were never changed because only
			// copies were edited.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		//*******************************************************************************/
		private BackupItem		getBackupItem(string aRootFolder)
		{
			// Returns the first item whose path matches exactly, case included, or null when none
			// matches.
			for(int i = 0; i < mRootFolderLookup.Count; i++)
			{
				BackupItem		backupItem = (BackupItem)mRootFolderLookup[i];

				if (backupItem.FolderPathName.Equals(aRootFolder) == true)
				{
					return backupItem;
				}
			}

			return null;
		}
	}
}
