/*
 * A small dialog that shows and changes the application's backup temp folder. init reads the
 * stored folder through Utility and shows it, or shows a default label when the value is null or
 * empty. Set Folder saves the chosen path right away, and Set Default saves an empty string, which
 * init reads as the default. Ok only closes the dialog, because every change has already been
 * saved.
 */
using System;
using System.Drawing;
using Dratavo.CDPClientCore.Application;

namespace dratavo.app.ui {
  public class SetTempFolder : System.Windows.Forms.Form {
    private System.Windows.Forms.Button mSelectFolderButton;
    private System.Windows.Forms.Button mDefaultButton;
    private System.Windows.Forms.Button mCloseButton;
    private System.Windows.Forms.TextBox mTempFolderEdit;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Display text only; it is never stored, so the empty stored value is what marks the default.
    /// </summary>
    private static string WINDOWS_DEFAULT_LABEL = "Windows Default Temp Folder";

    public SetTempFolder() {
      InitializeComponent();
      init();
    }

    /// <summary>
    /// Public, so it can be called again to reload the text box; for example, a stored null or ""
    /// shows the label.
    /// </summary>
    public void init() {
      string tempFolder = Utility.GetApplicationBackupTempFolder();
      if (tempFolder == null || tempFolder.Length == 0) {
        mTempFolderEdit.Text = WINDOWS_DEFAULT_LABEL;
      }    
      else {
        mTempFolderEdit.Text = tempFolder;
      }
    }
    
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {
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
    private void InitializeComponent() {
      this.mTempFolderEdit = new System.Windows.Forms.TextBox();
      this.mSelectFolderButton = new System.Windows.Forms.Button();
      this.mDefaultButton = new System.Windows.Forms.Button();
      this.mCloseButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // mTempFolderEdit
      // 
      this.mTempFolderEdit.Location = new System.Drawing.Point(8, 8);
      this.mTempFolderEdit.Name = "mTempFolderEdit";
      this.mTempFolderEdit.ReadOnly = true;
      this.mTempFolderEdit.Size = new System.Drawing.Size(400, 20);
      this.mTempFolderEdit.TabIndex = 0;
      this.mTempFolderEdit.Text = "Folder";
      // 
      // mSelectFolderButton
      // 
      this.mSelectFolderButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.mSelectFolderButton.Location = new System.Drawing.Point(224, 40);
      this.mSelectFolderButton.Name = "mSelectFolderButton";
      this.mSelectFolderButton.Size = new System.Drawing.Size(104, 24);
      this.mSelectFolderButton.TabIndex = 17;
      this.mSelectFolderButton.Text = "Set Folder";
      this.mSelectFolderButton.Click += new System.EventHandler(this.mSelectFolderButton_Click);
      // 
      // mDefaultButton
      // 
      this.mDefaultButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.mDefaultButton.Location = new System.Drawing.Point(144, 40);
      this.mDefaultButton.Name = "mDefaultButton";
      this.mDefaultButton.Size = new System.Drawing.Size(72, 24);
      this.mDefaultButton.TabIndex = 18;
      this.mDefaultButton.Text = "Set Default";
      this.mDefaultButton.Click += new System.EventHandler(this.mDefaultButton_Click);
      // 
      // mCloseButton
      // 
      this.mCloseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.mCloseButton.Location = new System.Drawing.Point(336, 40);
      this.mCloseButton.Name = "mCloseButton";
      this.mCloseButton.Size = new System.Drawing.Size(72, 24);
      this.mCloseButton.TabIndex = 20;
      this.mCloseButton.Text = "Ok";
      this.mCloseButton.Click += new System.EventHandler(this.mCloseButton_Click_1);
      // 
      // SetTempFolder
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(418, 72);
      this.Controls.Add(this.mCloseButton);
      this.Controls.Add(this.mDefaultButton);
      this.Controls.Add(this.mSelectFolderButton);
      this.Controls.Add(this.mTempFolderEdit);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SetTempFolder";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "PritaVio Temp Folder";
      this.ResumeLayout(false);

    }
    #endregion
    private void mCloseButton_Click_1(object sender, System.EventArgs e) {
      this.Close();
    }

    private void mSelectFolderButton_Click(object sender, System.EventArgs e) {
      System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
      // Resets the browser to its defaults before the options below are set.
      folderBrowser.Reset();

      //----Root folder.
      folderBrowser.RootFolder = Environment.SpecialFolder.Desktop;

      //----Show the New Folder Button.
      folderBrowser.ShowNewFolderButton = true;
      folderBrowser.Description = "Select a CDP temp folder";      //Show the Folder Browser dialog box.
      System.Windows.Forms.DialogResult result = folderBrowser.ShowDialog();
      // On cancel, neither the stored folder nor the text box changes.
      if (result == System.Windows.Forms.DialogResult.OK) {
        Utility.SetApplicationBackupTempFolder(folderBrowser.SelectedPath);
        mTempFolderEdit.Text = folderBrowser.SelectedPath;
      }

    }

    private void mDefaultButton_Click(object sender, System.EventArgs e) {
      mTempFolderEdit.Text = WINDOWS_DEFAULT_LABEL;
      // Stores an empty string rather than the label, matching the empty check in init.
      Utility.SetApplicationBackupTempFolder("");
    }
  }
}
