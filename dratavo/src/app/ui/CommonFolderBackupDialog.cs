/*
 * A modal dialog that lets the user pick one folder from a list and choose whether to set it for
 * offsite backup. The caller fills the list with init, shows the dialog, and on an OK result reads
 * getCommonFolder and getOffsiteSetting. Every click, key press and selection change in the list
 * runs testSelected. testSelected stores the focused item's folder and enables Add only while an
 * item has focus. Add closes the dialog with OK and Cancel closes it with Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using dratavo.app.connection.manager;
using dratavo.arch.lang;
using Dratavo.CDPClientCore.Application;

namespace dratavo.app.ui {
  public class CommonFolderBackupDialog : ViewForm {
    private Panel panel4;
    private Panel panel1;
    private Label mDescriptionLabel;
    private Panel panel6;
    private ColumnHeader columnHeader1;
    public System.Windows.Forms.ListView mAppListView;
    private Panel panel7;
    private Panel panel5;
    private Button mAddAppButton;
    private Panel panel3;
    private Button mCancelButton;
    private System.Windows.Forms.CheckBox mOffsiteCheckBox;
    private IContainer components;
    private ImageList mApplicationImageList;
    // return value
    private string mCommonFolder;

    public CommonFolderBackupDialog() {
      InitializeComponent();

      // Runs at construction while the list is still empty, so Add starts disabled.
      testSelected();
      InitLang();

    }
    
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Replaces the designer's texts with localized strings, where each second argument is the
    /// fallback; if an exception is thrown it is logged, and the remaining texts keep their
    /// designer values.
    /// </summary>
    private void InitLang() {
      try {
        CDPLang lCDPLang = CDPLang.GetCDPLang();
        mAddAppButton.Text = lCDPLang.GetString("T1328", "&Add");
        mCancelButton.Text = lCDPLang.GetString("T1156", "&Cancel");
        mOffsiteCheckBox.Text = lCDPLang.GetString("T1329", "Set For Offsite Backup");
        columnHeader1.Text = lCDPLang.GetString("T1010", "Folders");
        mDescriptionLabel.Text = lCDPLang.GetString("T1330", "Select Common Folder Backup");
        this.Text = lCDPLang.GetString("T1331", "Add Common Folder Backup");

      } catch(System.Exception e) {
        AppMonitor.getInstance().logException(e);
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CommonFolderBackupDialog));
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.mAddAppButton = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.panel7 = new System.Windows.Forms.Panel();
            this.mOffsiteCheckBox = new System.Windows.Forms.CheckBox();
            this.panel6 = new System.Windows.Forms.Panel();
            this.mAppListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.mApplicationImageList = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.mDescriptionLabel = new System.Windows.Forms.Label();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.SystemColors.Control;
            this.panel4.Controls.Add(this.panel5);
            this.panel4.Controls.Add(this.panel7);
            this.panel4.Controls.Add(this.panel6);
            this.panel4.Controls.Add(this.panel1);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.DockPadding.All = 10;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(530, 304);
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
            this.panel5.Location = new System.Drawing.Point(10, 256);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(510, 38);
            this.panel5.TabIndex = 41;
            // 
            // mAddAppButton
            // 
            this.mAddAppButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.mAddAppButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mAddAppButton.Location = new System.Drawing.Point(305, 5);
            this.mAddAppButton.Name = "mAddAppButton";
            this.mAddAppButton.Size = new System.Drawing.Size(96, 28);
            this.mAddAppButton.TabIndex = 6;
            this.mAddAppButton.Text = "&Add";
            this.mAddAppButton.Click += new System.EventHandler(this.mRestoreVersion_Click);
            // 
            // panel3
            // 
            this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel3.Location = new System.Drawing.Point(401, 5);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(16, 28);
            this.panel3.TabIndex = 5;
            // 
            // mCancelButton
            // 
            this.mCancelButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mCancelButton.Location = new System.Drawing.Point(417, 5);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new System.Drawing.Size(88, 28);
            this.mCancelButton.TabIndex = 3;
            this.mCancelButton.Text = "&Cancel";
            this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
            // 
            // panel7
            // 
            this.panel7.BackColor = System.Drawing.SystemColors.Control;
            this.panel7.Controls.Add(this.mOffsiteCheckBox);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel7.DockPadding.All = 5;
            this.panel7.Location = new System.Drawing.Point(10, 218);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(510, 38);
            this.panel7.TabIndex = 40;
            // 
            // mOffsiteCheckBox
            // 
            this.mOffsiteCheckBox.Location = new System.Drawing.Point(16, 8);
            this.mOffsiteCheckBox.Name = "mOffsiteCheckBox";
            this.mOffsiteCheckBox.Size = new System.Drawing.Size(488, 16);
            this.mOffsiteCheckBox.TabIndex = 5;
            this.mOffsiteCheckBox.Text = "Set For Offsite Backup";
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.SystemColors.Control;
            this.panel6.Controls.Add(this.mAppListView);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel6.DockPadding.All = 5;
            this.panel6.Location = new System.Drawing.Point(10, 42);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(510, 176);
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
            this.mAppListView.Size = new System.Drawing.Size(500, 166);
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
            this.columnHeader1.Text = "Folders";
            this.columnHeader1.Width = 486;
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
            this.panel1.Size = new System.Drawing.Size(510, 32);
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
            this.mDescriptionLabel.Size = new System.Drawing.Size(500, 22);
            this.mDescriptionLabel.TabIndex = 27;
            this.mDescriptionLabel.Text = "Select Common Folder Backup";
            this.mDescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // CommonFolderBackupDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(530, 304);
            this.Controls.Add(this.panel4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommonFolderBackupDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add Common Folder Backup";
            this.panel4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

    }
        #endregion

    /// <summary>
    /// Replaces the list contents with one item per path, in array order; mCommonFolder and the Add
    /// button's state are not reset here.
    /// </summary>
    public void init(string[] aDirList) {
      mAppListView.Items.Clear();
      
      for (int i = 0; i < aDirList.Length; i++) { 
        CommonFolderListViewItem lListItem = new CommonFolderListViewItem();
        lListItem.init(aDirList[i]);
        mAppListView.Items.Add(lListItem);
      }

    }

    public string getCommonFolder() {
      return mCommonFolder;
    }

    private void mCancelButton_Click(object sender, System.EventArgs e) {
      this.DialogResult = DialogResult.Cancel;
      this.Close();      
    }

    private void mRestoreVersion_Click(object sender, System.EventArgs e) {
      // The caller reads the stored folder after this OK result; Add is enabled only after
      // testSelected has stored one.
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    public bool getOffsiteSetting() {
      return mOffsiteCheckBox.Checked;
    }

    // -------------
    // List View Events
    // -------------
    private void testSelected() {
      // Uses the focused item rather than SelectedItems, so the last focused folder counts even if
      // its row is shown unselected.
      if (mAppListView.FocusedItem != null) {
        CommonFolderListViewItem 
          lListItem = (CommonFolderListViewItem)mAppListView.FocusedItem;
        mCommonFolder = lListItem.getCommonFolder();

        mAddAppButton.Enabled = true;
      } else {
        mAddAppButton.Enabled = false;
      }

    }

    private void mVersionListView_Click(object sender, System.EventArgs e) {
      testSelected();
    }

    private void mVersionListView_SelectedIndexChanged(object sender, System.EventArgs e) {
      testSelected();
    }
    private void mVersionListView_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
      testSelected();
    }

    private void mVersionListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
      testSelected();
    }

  }

  public class CommonFolderListViewItem : ListViewItem {
    private string mCommonFolder;

    public CommonFolderListViewItem() {
    }

    public string getCommonFolder() {
      return mCommonFolder;
    }

    public void init(string aCommonFolder) {
      this.SubItems.Clear();
      mCommonFolder = aCommonFolder;
      // Image 0 of the dialog's small image list is used for every folder row.
      this.ImageIndex = 0;
      this.SubItems[0].Text = aCommonFolder;
    }
  }


}
