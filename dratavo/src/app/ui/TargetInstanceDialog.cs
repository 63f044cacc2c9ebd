/*
 * A fixed dialog that lists the server instances reported by a backup application and lets the
 * user pick one. initalize must be called before showing it: it sets the titles from the agent
 * settings and fills the list. Clicking a row enables Add and records that instance. Add closes
 * with OK and Cancel closes with Cancel, after which the caller reads the choice from getInstance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dratavo.CDPClientCore;
using dratavo.app.ui;
using Dratavo.CDPClientCore.Application;

namespace dratavo.app.ui
{
 public class TargetInstanceDialog : System.Windows.Forms.Form
 {
  private System.ComponentModel.IContainer components;
  private System.Windows.Forms.ColumnHeader columnHeader1;
  private System.Windows.Forms.ImageList mApplicationImageList;
  private System.Windows.Forms.Panel panel4;
  private System.Windows.Forms.Panel panel5;
  private System.Windows.Forms.Button mAddAppButton;
  private System.Windows.Forms.Panel panel3;
  private System.Windows.Forms.Button mCancelButton;
  private System.Windows.Forms.Panel panel6;
  private System.Windows.Forms.Panel panel1;
  private System.Windows.Forms.Label mInstanceLabel;
  public System.Windows.Forms.ListView mInstanceListView;
  private ApplicationBackupItem mApplicationBackupItem;
  /// <summary>
  /// Stays null until a list row has been clicked.
  /// </summary>
  private ServerInstance mSelectedInstance;

  public TargetInstanceDialog()
  {
   InitializeComponent();
  }

  protected override void Dispose(bool disposing)
  {
   if (disposing)
   {
    if (components != null)
    {
     components.Dispose();
    }
   }
   base.Dispose(disposing);
  }

  /// <summary>
  /// Builds the layout; Add starts disabled so OK cannot be returned before a selection.
  /// </summary>
  private void InitializeComponent()
  {
   this.components = new System.ComponentModel.Container();
   System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TargetInstanceDialog));
   this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
   this.mApplicationImageList = new System.Windows.Forms.ImageList(this.components);
   this.panel4 = new System.Windows.Forms.Panel();
   this.panel5 = new System.Windows.Forms.Panel();
   this.mAddAppButton = new System.Windows.Forms.Button();
   this.panel3 = new System.Windows.Forms.Panel();
   this.mCancelButton = new System.Windows.Forms.Button();
   this.panel6 = new System.Windows.Forms.Panel();
   this.mInstanceListView = new System.Windows.Forms.ListView();
   this.panel1 = new System.Windows.Forms.Panel();
   this.mInstanceLabel = new System.Windows.Forms.Label();
   this.panel4.SuspendLayout();
   this.panel5.SuspendLayout();
   this.panel6.SuspendLayout();
   this.panel1.SuspendLayout();
   this.SuspendLayout();
   //
   // columnHeader1
   //
   this.columnHeader1.Text = "Name";
   this.columnHeader1.Width = 310;
   //
   // mApplicationImageList
   //
   this.mApplicationImageList.ImageSize = new System.Drawing.Size(16, 16);
   this.mApplicationImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mApplicationImageList.ImageStream")));
   this.mApplicationImageList.TransparentColor = System.Drawing.Color.Transparent;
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
   this.panel4.Size = new System.Drawing.Size(346, 264);
   this.panel4.TabIndex = 10;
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
   this.panel5.Size = new System.Drawing.Size(326, 38);
   this.panel5.TabIndex = 41;
   //
   // mAddAppButton
   //
   this.mAddAppButton.Dock = System.Windows.Forms.DockStyle.Right;
   this.mAddAppButton.Enabled = false;
   this.mAddAppButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.mAddAppButton.Location = new System.Drawing.Point(121, 5);
   this.mAddAppButton.Name = "mAddAppButton";
   this.mAddAppButton.Size = new System.Drawing.Size(96, 28);
   this.mAddAppButton.TabIndex = 6;
   this.mAddAppButton.Text = "Add";
   this.mAddAppButton.Click += new System.EventHandler(this.mAddAppButton_Click);
   //
   // panel3
   //
   this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
   this.panel3.Location = new System.Drawing.Point(217, 5);
   this.panel3.Name = "panel3";
   this.panel3.Size = new System.Drawing.Size(16, 28);
   this.panel3.TabIndex = 5;
   //
   // mCancelButton
   //
   this.mCancelButton.Dock = System.Windows.Forms.DockStyle.Right;
   this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.mCancelButton.Location = new System.Drawing.Point(233, 5);
   this.mCancelButton.Name = "mCancelButton";
   this.mCancelButton.Size = new System.Drawing.Size(88, 28);
   this.mCancelButton.TabIndex = 3;
   this.mCancelButton.Text = "Cancel";
   this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click_1);
   //
   // panel6
   //
   this.panel6.BackColor = System.Drawing.SystemColors.Control;
   this.panel6.Controls.Add(this.mInstanceListView);
   this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
   this.panel6.DockPadding.All = 5;
   this.panel6.Location = new System.Drawing.Point(10, 42);
   this.panel6.Name = "panel6";
   this.panel6.Size = new System.Drawing.Size(326, 176);
   this.panel6.TabIndex = 37;
   //
   // mInstanceListView
   //
   this.mInstanceListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
   this.mInstanceListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.columnHeader1});
   this.mInstanceListView.Dock = System.Windows.Forms.DockStyle.Fill;
   this.mInstanceListView.FullRowSelect = true;
   this.mInstanceListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
   this.mInstanceListView.HideSelection = false;
   this.mInstanceListView.Location = new System.Drawing.Point(5, 5);
   this.mInstanceListView.MultiSelect = false;
   this.mInstanceListView.Name = "mInstanceListView";
   this.mInstanceListView.Size = new System.Drawing.Size(316, 166);
   this.mInstanceListView.SmallImageList = this.mApplicationImageList;
   this.mInstanceListView.TabIndex = 0;
   this.mInstanceListView.View = System.Windows.Forms.View.Details;
   this.mInstanceListView.Click += new System.EventHandler(this.mInstanceListView_Click_1);
   //
   // panel1
   //
   this.panel1.BackColor = System.Drawing.SystemColors.Control;
   this.panel1.Controls.Add(this.mInstanceLabel);
   this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
   this.panel1.DockPadding.All = 5;
   this.panel1.Location = new System.Drawing.Point(10, 10);
   this.panel1.Name = "panel1";
   this.panel1.Size = new System.Drawing.Size(326, 32);
   this.panel1.TabIndex = 26;
   //
   // mInstanceLabel
   //
   this.mInstanceLabel.BackColor = System.Drawing.Color.Transparent;
   this.mInstanceLabel.Dock = System.Windows.Forms.DockStyle.Fill;
   this.mInstanceLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
   this.mInstanceLabel.ForeColor = System.Drawing.Color.Black;
   this.mInstanceLabel.Location = new System.Drawing.Point(5, 5);
   this.mInstanceLabel.Name = "mInstanceLabel";
   this.mInstanceLabel.Size = new System.Drawing.Size(316, 22);
   this.mInstanceLabel.TabIndex = 27;
   this.mInstanceLabel.Text = "Add Item";
   this.mInstanceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
   //
   // TargetInstanceDialog
   //
   this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
   this.ClientSize = new System.Drawing.Size(346, 264);
   this.Controls.Add(this.panel4);
   this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
   this.MaximizeBox = false;
   this.MinimizeBox = false;
   this.Name = "TargetInstanceDialog";
   this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
   this.Text = "Select";
   this.panel4.ResumeLayout(false);
   this.panel5.ResumeLayout(false);
   this.panel6.ResumeLayout(false);
   this.panel1.ResumeLayout(false);
   this.ResumeLayout(false);

  }

  private void mCancelButton_Click_1(object sender, System.EventArgs e)
  {
   this.DialogResult = DialogResult.Cancel;
   this.Close();
  }

  private void mAddAppButton_Click(object sender, System.EventArgs e)
  {
   this.DialogResult = DialogResult.OK;
   this.Close();
  }

  public ServerInstance getInstance()
  {
   return mSelectedInstance;
  }

  public void initalize(ApplicationBackupItem aAppBackupItem, AgentSetting theAgentSettings)
  {
   mApplicationBackupItem = aAppBackupItem;
   // With an instance name of "Instance" this gives "Select Instance" and "Available Instances".
   this.Text = "Select " + theAgentSettings.mInstanceName;
   this.mInstanceLabel.Text = "Available " + theAgentSettings.mInstanceName + "s";
   setupInstances(aAppBackupItem);
  }

  private void setupInstances(ApplicationBackupItem aAppItem)
  {
   IBackupServerApplication backupSvrApp = (IBackupServerApplication)aAppItem.BackupApplication;
   ServerBackup srvBackup = new ServerBackup();
   if (aAppItem.ApplicationData != null)
   {
    srvBackup = (ServerBackup)aAppItem.ApplicationData;
   }

   // Each instance is wrapped in an InstanceItem so the click handler can read it back.
   foreach (ServerInstance savedInstanceInfo in backupSvrApp.GetInstances(null, false))
   {
    InstanceItem iItem = new InstanceItem();
    iItem.init(savedInstanceInfo);
    mInstanceListView.Items.Add(iItem);
   }
  }

  private void mInstanceListView_Click_1(object sender, System.EventArgs e)
  {
   // Clicks that leave no selected item change neither the button nor the recorded instance.
   if (mInstanceListView.FocusedItem != null && mInstanceListView.SelectedItems.Count > 0)
   {
    mAddAppButton.Enabled = true;

    InstanceItem subItem = (InstanceItem)mInstanceListView.SelectedItems[0];
    mSelectedInstance = subItem.getAvailableInstance();
   }
  }
 }

}
