/*
 * Shows a list of application backup items in a dialog, lets the user add items, remove items and
 * mark items offsite, then hands the list back to the caller. The caller must call initialize
 * before showing the form, because the lookup list and the pending-offsite table are created there
 * and the handlers read them. initialize copies the given items into mApplicationLookup, leaving
 * out file system data backups. refreshList then rebuilds every row from that list, and Add,
 * Remove and Edit each finish by calling it. Offsite edits wait in mPendingOffsite until Apply
 * Changes copies them onto the items, while additions and removals change mApplicationLookup at
 * once.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using dratavo.arch.lang;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
    /// <summary>
    /// Summary description for ApplicationManagement.
    /// </summary>
    public class ApplicationManagement : System.Windows.Forms.Form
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
        /// Holds the ApplicationBackupItem objects being edited; list rows point back to them
        /// through Tag. An offsite flag set with Edit is held in mPendingOffsite until Apply.
        /// </summary>
        private ArrayList mApplicationLookup;
        private Hashtable mPendingOffsite;

        public ApplicationManagement()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // InitLang writes into controls that InitializeComponent creates, so it must run
            // second; the localized captions then replace the designer defaults.
            InitLang();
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

        private void InitLang()
        {
            // If a lookup throws, the exception is logged and any control not yet reached keeps
            // its designer caption.
            try
            {
                CDPLang lang = CDPLang.GetCDPLang();

                mCancelButton.Text = lang.GetString("T1156","&Cancel");
                mMiniTitleLabel.Text = lang.GetString("T1493","Application Management");
                mApplyChangesButton.Text = lang.GetString("T1494","&Apply Changes");
                mRemoveButton.Text = lang.GetString("T1495","&Remove");
                mAddButton.Text = lang.GetString("T1328","&Add");
                this.columnHeader1.Text = lang.GetString("T1048","Name");
                this.columnHeader2.Text = lang.GetString("T1200","Offsite");
                this.mEditButton.Text = lang.GetString("T1090","&Edit");
                this.Text = lang.GetString("T1493","Application Management");
            }
            catch ( System.Exception e)
            {
                AppMonitor.getInstance().logException( e );
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ApplicationManagement));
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
            this.mMiniTitleLabel.Text = "Application Management";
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
            // ApplicationManagement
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
            this.Name = "ApplicationManagement";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Application Management";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Copies mApplicationLookup into a new array in list order, so callers cannot change the
        /// dialog's list through the array; offsite edits not yet applied are not on these items.
        /// </summary>
        public ApplicationBackupItem[] getApplications()
        {
            ApplicationBackupItem[] folders = new ApplicationBackupItem[mApplicationLookup.Count];
            for ( int iter = 0 ; iter < mApplicationLookup.Count ; iter++ )
            {
                folders[iter] = (ApplicationBackupItem) mApplicationLookup[iter];
            }
            return folders;
        }

        /// <summary>
        /// Both collections are recreated, so a second call drops earlier adds, removals and
        /// pending offsite edits before loading the new items.
        /// </summary>
        public void initialize( ApplicationBackupItem[] aRootFolderList )
        {

            mApplicationLookup = new ArrayList();
            mPendingOffsite = new Hashtable();
            createlookupList( aRootFolderList );
            refreshList();
        }

        private void createlookupList( ApplicationBackupItem[] aFolderList )
        {
            // A null array leaves the dialog with an empty list.
            if ( aFolderList != null )
            {
                for ( int iter = 0 ; iter < aFolderList.Length ; iter++ )
                {
                    ApplicationBackupItem item = (ApplicationBackupItem) aFolderList[iter];
                    // NOTE: file system data backups are not managed here
                    if ( item.BackupApplication.IsFileSystemDataBackup )
                        continue;
                    // Items keep their input order, and getApplications returns them in that
                    // order.
                    mApplicationLookup.Add(item);
                }
            }
        }

        private void refreshList()
        {
            // Every row is rebuilt from mApplicationLookup rather than patched, so the view cannot
            // drift from the list.
            this.mListView.Items.Clear();
            for ( int iter = 0 ; iter < mApplicationLookup.Count ; iter++ )
            {
                ApplicationBackupItem fl = (ApplicationBackupItem) mApplicationLookup[iter];
                ListViewItem lvi = new ListViewItem();
   
                lvi.SubItems[0].Text = fl.Description;

                lvi.ImageIndex = 0;
                // The offsite column uses pendingIsOffsite, so edits that have not been applied
                // already show here.
                lvi.SubItems.Add(CDPLang.GetCDPLang().BoolToString(pendingIsOffsite(fl)));
                // Tag links the row back to its item, which Edit and Remove read from the focused
                // row.
                lvi.Tag = fl;

                mListView.Items.Add(lvi);
            }

            // Clearing the items also drops the selection, so both buttons are disabled to match.
            mEditButton.Enabled = false;
            mRemoveButton.Enabled = false;
        }

        private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // When FocusedItem is null, neither branch runs and the buttons keep their previous
            // state.
            if ( mListView.FocusedItem != null )
            {
                if ( mListView.SelectedItems.Count > 0 )
                {
                    ListViewItem item = mListView.FocusedItem;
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

        /// <summary>
        /// getAppBackup supplies the new item, and null means there is nothing to add. A new item
        /// whose Description is equal, by case-sensitive ordinal comparison, to one already listed
        /// is dropped without a message, so descriptions stay unique within the dialog.
        /// </summary>
        private void mAddButton_Click(object sender, System.EventArgs e)
        {
            ApplicationBackupItem newApp = AppBackupCommand.getAppBackup();
            if ( newApp != null )
            {
                ApplicationBackupItem temp = getApplicationBackupItem(newApp.Description);
                if ( temp == null )
                {
                    mApplicationLookup.Add(newApp);
                }
            }
            refreshList();
        }

        private void mRemoveButton_Click(object sender, System.EventArgs e)
        {
            CDPLang lang = CDPLang.GetCDPLang();
            bool remove = UIManager.getConfirmDialog( lang.GetString("T1197","Remove Application"),
                    lang.GetString("T1496","Do you wish to remove this application?"),"");
            if ( remove )
            {
                if ( mListView.FocusedItem != null )
                {
                    ListViewItem item = mListView.FocusedItem;
                    ApplicationBackupItem app = (ApplicationBackupItem) item.Tag;
                    mApplicationLookup.Remove(app);
                    // Any pending edit for the removed item goes with it, so Apply never writes a
                    // flag to an item that is no longer listed.
                    mPendingOffsite.Remove(app);
                }
            }

            refreshList();
        }

        /// <summary>
        /// Apply writes the pending offsite flags to their items and sets the dialog result; the
        /// caller takes the list through getApplications().
        /// </summary>
        private void mApplyChangesButton_Click(object sender, System.EventArgs e)
        {
            foreach ( DictionaryEntry edit in mPendingOffsite )
                ((ApplicationBackupItem) edit.Key).IsOffsite = (bool) edit.Value;
            // Clearing after the writes leaves the table holding only edits that have not been
            // applied.
            mPendingOffsite.Clear();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Cancel keeps pending offsite flags off the items, but adds and removals are already in
        /// mApplicationLookup, so the caller uses DialogResult to tell the two exits apart.
        /// </summary>
        private void mCloseButton_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        /// <summary>
        /// A linear scan returns the first item whose Description equals the argument, or null if
        /// none does.
        /// </summary>
        private ApplicationBackupItem getApplicationBackupItem( string anApplication )
        {
            for ( int iter = 0 ; iter < mApplicationLookup.Count; iter++ )
            {
                ApplicationBackupItem temp = (ApplicationBackupItem) mApplicationLookup[iter];
                if ( temp.Description.Equals(anApplication) )
                    return temp;
            }
            return null;
        }

        private bool pendingIsOffsite( ApplicationBackupItem anItem )
        {
            // A pending value overrides the stored flag. For example, an item with IsOffsite false
            // that is edited to true reads as true here until Apply writes true onto the item
            // itself.
            return mPendingOffsite.ContainsKey(anItem) ? (bool) mPendingOffsite[anItem] : anItem.IsOffsite;
        }

        /// <summary>
        /// Holds the offsite flag chosen for the focused item when the entry dialog returns OK;
        /// it reaches the item only through Apply Changes.
        /// </summary>
        private void mEditButton_Click(object sender, System.EventArgs e)
        {
            if ( mListView.FocusedItem != null )
            {
                ListViewItem item = mListView.FocusedItem;
                ApplicationBackupItem fl = (ApplicationBackupItem) item.Tag;
                // The entry dialog opens with the pending flag, not the stored one, so a second
                // edit starts from the first edit's choice.
                TextOffsiteEntry toe = new TextOffsiteEntry();
                if ( fl != null )
                {
                    CDPLang lang = CDPLang.GetCDPLang();
                    toe.initialize(
                        lang.GetString("T1162","Application"),
                        lang.GetString("T1162","Application"),
                        fl.Description,
                        pendingIsOffsite(fl));
                    toe.disableEdit();
                    DialogResult result = toe.ShowDialog(this);
                    if( result == DialogResult.OK )
                    {
                        // The table is keyed by item reference, so editing the same item again
                        // replaces its entry. A choice equal to the stored flag is still recorded,
                        // and Apply writes it back unchanged.
                        mPendingOffsite[fl] = toe.getIsOffsite();
                    }
                }
            }
            // The refresh shows the new pending flag and clears the selection.
            refreshList();
        }
    }
}
