using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using dratavo.arch;

namespace dratavo.app.ui
{
  /// <summary>
  /// Modal view of every agent's folders and applications with their size and offsite setting.
  /// OffsiteManagement fills it with initialize before it is shown.
  /// </summary>
  public class OffsiteManageForm : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Panel panel4;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label mDescriptionLabel;
    private System.Windows.Forms.Panel panel5;
    private System.Windows.Forms.Panel panel6;
    private System.Windows.Forms.ListView mItemListView;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.ColumnHeader columnHeader3;
    private System.Windows.Forms.ColumnHeader columnHeader4;
    private System.Windows.Forms.ColumnHeader columnHeader5;
    private System.Windows.Forms.Button mCloseButton;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public OffsiteManageForm()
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
    protected override void Dispose(bool disposing)
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitLang()
    {
      try
      {
        dratavo.arch.lang.CDPLang cdpLang = dratavo.arch.lang.CDPLang.GetCDPLang();
        columnHeader1.Text = cdpLang.GetString("T1141", "Agent");
        columnHeader2.Text = cdpLang.GetString("T1048", "Name");
        columnHeader3.Text = cdpLang.GetString("T1051", "Size");
        columnHeader4.Text = cdpLang.GetString("T1200", "Offsite");
        columnHeader5.Text = cdpLang.GetString("T1272", "Policy");
        mCloseButton.Text = cdpLang.GetString("T1301", "&Close");
      }
      catch (Exception ex)
      {
        AppMonitor.getInstance().logException(ex);
      }
    }

  #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.panel4 = new System.Windows.Forms.Panel();
      this.panel6 = new System.Windows.Forms.Panel();
      this.mItemListView = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
      this.panel5 = new System.Windows.Forms.Panel();
      this.mCloseButton = new System.Windows.Forms.Button();
      this.panel1 = new System.Windows.Forms.Panel();
      this.mDescriptionLabel = new System.Windows.Forms.Label();
      this.panel4.SuspendLayout();
      this.panel6.SuspendLayout();
      this.panel5.SuspendLayout();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel4
      // 
      this.panel4.BackColor = System.Drawing.SystemColors.Control;
      this.panel4.Controls.Add(this.panel6);
      this.panel4.Controls.Add(this.panel5);
      this.panel4.Controls.Add(this.panel1);
      this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel4.DockPadding.All = 10;
      this.panel4.Location = new System.Drawing.Point(0, 0);
      this.panel4.Name = "panel4";
      this.panel4.Size = new System.Drawing.Size(504, 344);
      this.panel4.TabIndex = 9;
      // 
      // panel6
      // 
      this.panel6.BackColor = System.Drawing.SystemColors.Control;
      this.panel6.Controls.Add(this.mItemListView);
      this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel6.DockPadding.All = 5;
      this.panel6.Location = new System.Drawing.Point(10, 42);
      this.panel6.Name = "panel6";
      this.panel6.Size = new System.Drawing.Size(484, 254);
      this.panel6.TabIndex = 40;
      // 
      // mItemListView
      // 
      this.mItemListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.mItemListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                     this.columnHeader1,
                                                                                     this.columnHeader2,
                                                                                     this.columnHeader3,
                                                                                     this.columnHeader4,
                                                                                     this.columnHeader5});
      this.mItemListView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.mItemListView.FullRowSelect = true;
      this.mItemListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.mItemListView.Location = new System.Drawing.Point(5, 5);
      this.mItemListView.MultiSelect = false;
      this.mItemListView.Name = "mItemListView";
      this.mItemListView.Size = new System.Drawing.Size(474, 244);
      this.mItemListView.TabIndex = 0;
      this.mItemListView.View = System.Windows.Forms.View.Details;
      // 
      // columnHeader1
      // 
      this.columnHeader1.Text = "Agent";
      this.columnHeader1.Width = 100;
      // 
      // columnHeader2
      // 
      this.columnHeader2.Text = "Name";
      this.columnHeader2.Width = 180;
      // 
      // columnHeader3
      // 
      this.columnHeader3.Text = "Size";
      this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.columnHeader3.Width = 70;
      // 
      // columnHeader4
      // 
      this.columnHeader4.Text = "Offsite";
      this.columnHeader4.Width = 55;
      // 
      // columnHeader5
      // 
      this.columnHeader5.Text = "Policy";
      this.columnHeader5.Width = 55;
      // 
      // panel5
      // 
      this.panel5.BackColor = System.Drawing.SystemColors.Control;
      this.panel5.Controls.Add(this.mCloseButton);
      this.panel5.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panel5.DockPadding.All = 5;
      this.panel5.Location = new System.Drawing.Point(10, 296);
      this.panel5.Name = "panel5";
      this.panel5.Size = new System.Drawing.Size(484, 38);
      this.panel5.TabIndex = 39;
      // 
      // mCloseButton
      // 
      this.mCloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.mCloseButton.Dock = System.Windows.Forms.DockStyle.Right;
      this.mCloseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.mCloseButton.Location = new System.Drawing.Point(391, 5);
      this.mCloseButton.Name = "mCloseButton";
      this.mCloseButton.Size = new System.Drawing.Size(88, 28);
      this.mCloseButton.TabIndex = 20;
      this.mCloseButton.Text = "&Close";
      // 
      // panel1
      // 
      this.panel1.BackColor = System.Drawing.SystemColors.Control;
      this.panel1.Controls.Add(this.mDescriptionLabel);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel1.DockPadding.All = 5;
      this.panel1.Location = new System.Drawing.Point(10, 10);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(484, 32);
      this.panel1.TabIndex = 26;
      // 
      // mDescriptionLabel
      // 
      this.mDescriptionLabel.BackColor = System.Drawing.Color.Transparent;
      this.mDescriptionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.mDescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.mDescriptionLabel.ForeColor = System.Drawing.Color.Black;
      this.mDescriptionLabel.Location = new System.Drawing.Point(5, 5);
      this.mDescriptionLabel.Name = "mDescriptionLabel";
      this.mDescriptionLabel.Size = new System.Drawing.Size(474, 22);
      this.mDescriptionLabel.TabIndex = 27;
      this.mDescriptionLabel.Text = "Folders and applications of each agent";
      this.mDescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // OffsiteManageForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.mCloseButton;
      this.ClientSize = new System.Drawing.Size(504, 344);
      this.Controls.Add(this.panel4);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "OffsiteManageForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Offsite";
      this.panel4.ResumeLayout(false);
      this.panel6.ResumeLayout(false);
      this.panel5.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
  #endregion

    /// <summary>
    /// One row for each folder and then each application of every agent, in the order given.
    /// </summary>
    public void initialize(ClientDetailInfo[] aClients)
    {
      mItemListView.Items.Clear();
      foreach (ClientDetailInfo lClient in aClients)
      {
        foreach (RootDirInfo lDir in lClient.mRootDirs)
        {
          addItem(lClient.mClientName, lDir);
        }
        foreach (AppInfo lApp in lClient.mApplications)
        {
          addItem(lClient.mClientName, lApp);
        }
      }
    }

    private void addItem(string aClientName, BackupItemInfo aItem)
    {
      dratavo.arch.lang.CDPLang cdpLang = dratavo.arch.lang.CDPLang.GetCDPLang();
      string lYes = cdpLang.GetString("T1417", "Yes");
      string lNo = cdpLang.GetString("T1418", "No");
      mItemListView.Items.Add(new ListViewItem(new string[]{
        aClientName,
        aItem.mName,
        DirUtils.getFileSizeInKBString(aItem.mSize),
        aItem.mOffsiteSetting ? lYes : lNo,
        aItem.mPolicyFlag ? lYes : lNo}));
    }
  }
}
