/*
 * Shows a list of servers, one row per server with its description and its address, and records
 * which row the user picks to connect to. The caller fills the list with setServerAddresses, shows
 * the form, and reads getServerAddressIndex after the form closes. Rows are added in array order
 * and the header is not clickable, so a row index maps straight back to the array. After the
 * designer layout is built, the labels are replaced with localized strings.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
  public class ServerSelectDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Panel panel4;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label mDescriptionLabel;
    private System.Windows.Forms.ImageList mImageList;
    private System.Windows.Forms.Panel panel5;
    private System.Windows.Forms.Panel panel6;
    /// <summary>
    /// Public; reordering or editing its rows from outside breaks the mapping from row index to the
    /// array given to setServerAddresses.
    /// </summary>
    public  System.Windows.Forms.ListView mApplianceListView;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.Button mCancelButton;
    private System.Windows.Forms.Panel panel3;
    private System.Windows.Forms.Button mConnectButton;
    // Updated from the focused row, or else the selected row, when Connect is clicked.
    private int mServerAddressIndex = -1;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Panel panel7;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    public ServerSelectDialog()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // Must follow InitializeComponent because it writes to the controls created there; any
      // failure is logged and the designer's English text stays.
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
        // "T1043" = "Appliance"
        columnHeader1.Text = cdpLang.GetString("T1043", "Appliance");
        // "T1573" = "IP Address"
        columnHeader2.Text = cdpLang.GetString("T1573", "IP Address");
        // "T1574" = "&Connect"
        mConnectButton.Text = cdpLang.GetString("T1574", "&Connect");
        // "T1156" = "&Cancel"
        mCancelButton.Text = cdpLang.GetString("T1156", "&Cancel");
        // "T1575" = "Appliances Available"
        mDescriptionLabel.Text = cdpLang.GetString("T1575", "Appliances Available");
        // "T1576" = "Select PritaVio CDP Appliance"
        this.Text = cdpLang.GetString("T1576", "Select PritaVio CDP Appliance");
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
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ServerSelectDialog));
      this.panel4 = new System.Windows.Forms.Panel();
      this.panel6 = new System.Windows.Forms.Panel();
      this.mApplianceListView = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.mImageList = new System.Windows.Forms.ImageList(this.components);
      this.panel5 = new System.Windows.Forms.Panel();
      this.panel7 = new System.Windows.Forms.Panel();
      this.mConnectButton = new System.Windows.Forms.Button();
      this.panel3 = new System.Windows.Forms.Panel();
      this.panel2 = new System.Windows.Forms.Panel();
      this.mCancelButton = new System.Windows.Forms.Button();
      this.panel1 = new System.Windows.Forms.Panel();
      this.mDescriptionLabel = new System.Windows.Forms.Label();
      this.panel4.SuspendLayout();
      this.panel6.SuspendLayout();
      this.panel5.SuspendLayout();
      this.panel3.SuspendLayout();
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
      this.panel4.Size = new System.Drawing.Size(314, 304);
      this.panel4.TabIndex = 9;
      // 
      // panel6
      // 
      this.panel6.BackColor = System.Drawing.SystemColors.Control;
      this.panel6.Controls.Add(this.mApplianceListView);
      this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel6.DockPadding.All = 5;
      this.panel6.Location = new System.Drawing.Point(10, 42);
      this.panel6.Name = "panel6";
      this.panel6.Size = new System.Drawing.Size(294, 214);
      this.panel6.TabIndex = 40;
      // 
      // mApplianceListView
      // 
      this.mApplianceListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.mApplianceListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                          this.columnHeader1,
                                                                                          this.columnHeader2});
      this.mApplianceListView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.mApplianceListView.FullRowSelect = true;
      this.mApplianceListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.mApplianceListView.Location = new System.Drawing.Point(5, 5);
      this.mApplianceListView.MultiSelect = false;
      this.mApplianceListView.Name = "mApplianceListView";
      this.mApplianceListView.Size = new System.Drawing.Size(284, 204);
      this.mApplianceListView.SmallImageList = this.mImageList;
      this.mApplianceListView.TabIndex = 0;
      this.mApplianceListView.View = System.Windows.Forms.View.Details;
      this.mApplianceListView.SelectedIndexChanged += new System.EventHandler(this.mApplianceListView_SelectedIndexChanged);
      // 
      // columnHeader1
      // 
      this.columnHeader1.Text = "Appliance";
      this.columnHeader1.Width = 170;
      // 
      // columnHeader2
      // 
      this.columnHeader2.Text = "IP Address";
      this.columnHeader2.Width = 90;
      // 
      // mImageList
      // 
      this.mImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      this.mImageList.ImageSize = new System.Drawing.Size(16, 16);
      this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
      this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // panel5
      // 
      this.panel5.BackColor = System.Drawing.SystemColors.Control;
      this.panel5.Controls.Add(this.panel7);
      this.panel5.Controls.Add(this.mConnectButton);
      this.panel5.Controls.Add(this.panel3);
      this.panel5.Controls.Add(this.mCancelButton);
      this.panel5.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panel5.DockPadding.All = 5;
      this.panel5.Location = new System.Drawing.Point(10, 256);
      this.panel5.Name = "panel5";
      this.panel5.Size = new System.Drawing.Size(294, 38);
      this.panel5.TabIndex = 39;
      // 
      // panel7
      // 
      this.panel7.Dock = System.Windows.Forms.DockStyle.Right;
      this.panel7.Location = new System.Drawing.Point(89, 5);
      this.panel7.Name = "panel7";
      this.panel7.Size = new System.Drawing.Size(8, 28);
      this.panel7.TabIndex = 13;
      // 
      // mConnectButton
      // 
      this.mConnectButton.Dock = System.Windows.Forms.DockStyle.Right;
      this.mConnectButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.mConnectButton.Location = new System.Drawing.Point(97, 5);
      this.mConnectButton.Name = "mConnectButton";
      this.mConnectButton.Size = new System.Drawing.Size(96, 28);
      this.mConnectButton.TabIndex = 12;
      this.mConnectButton.Text = "&Connect";
      this.mConnectButton.Click += new System.EventHandler(this.mConnectButton_Click);
      // 
      // panel3
      // 
      this.panel3.Controls.Add(this.panel2);
      this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
      this.panel3.Location = new System.Drawing.Point(193, 5);
      this.panel3.Name = "panel3";
      this.panel3.Size = new System.Drawing.Size(8, 28);
      this.panel3.TabIndex = 11;
      // 
      // panel2
      // 
      this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
      this.panel2.Location = new System.Drawing.Point(0, 0);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(8, 28);
      this.panel2.TabIndex = 12;
      // 
      // mCancelButton
      // 
      this.mCancelButton.Dock = System.Windows.Forms.DockStyle.Right;
      this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.mCancelButton.Location = new System.Drawing.Point(201, 5);
      this.mCancelButton.Name = "mCancelButton";
      this.mCancelButton.Size = new System.Drawing.Size(88, 28);
      this.mCancelButton.TabIndex = 20;
      this.mCancelButton.Text = "&Cancel";
      this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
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
      this.mDescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.mDescriptionLabel.ForeColor = System.Drawing.Color.Black;
      this.mDescriptionLabel.Location = new System.Drawing.Point(5, 5);
      this.mDescriptionLabel.Name = "mDescriptionLabel";
      this.mDescriptionLabel.Size = new System.Drawing.Size(284, 22);
      this.mDescriptionLabel.TabIndex = 27;
      this.mDescriptionLabel.Text = "Appliances Available";
      this.mDescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // ServerSelectDialog
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(314, 304);
      this.ControlBox = false;
      this.Controls.Add(this.panel4);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ServerSelectDialog";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Select PritaVio CDP Appliance";
      this.panel4.ResumeLayout(false);
      this.panel6.ResumeLayout(false);
      this.panel5.ResumeLayout(false);
      this.panel3.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
  #endregion



    public void setServerAddresses( ServerAddress[] theServers )
    {
      // Clearing first keeps rows from an earlier call out of the new list.
      this.mApplianceListView.Items.Clear();
      for (int i = 0; i < theServers.Length; i++ )
      {
        // Column order matches the headers: description first, then address.
        this.mApplianceListView.Items.Add( new ListViewItem( new string[]{theServers[i].Description, theServers[i].Server} ) );
      }
    
      // With an empty array no row is selected, so Connect leaves the index unchanged.
      if( theServers.Length > 0 )
      {
        // select first item
        this.mApplianceListView.Items[0].Selected = true;
      }
    }

    /// <summary>
    /// Returns -1 if the dialog was cancelled or no row was focused or selected when Connect was
    /// clicked.
    /// Otherwise it is an index into the array last passed to setServerAddresses.
    /// </summary>
    public int getServerAddressIndex()
    {
      return mServerAddressIndex;
    }

    /// <summary>
    /// This uses FocusedItem first and the selected item when no row has focus. If no row has
    /// focus or is selected, the index keeps its previous value and the dialog still closes.
    /// </summary>
    private void mConnectButton_Click(object sender, System.EventArgs e)
    {
      // The focused row wins over the selection; with MultiSelect off, at most one row is
      // selected.
      if( mApplianceListView.FocusedItem != null )
      {
        mServerAddressIndex = mApplianceListView.FocusedItem.Index;
      }
      else if( mApplianceListView.SelectedItems.Count > 0 )
      {
        mServerAddressIndex = mApplianceListView.SelectedItems[0].Index;
      }
      // Closes whether or not a row was found.
      this.Close();
    }

    private void mCancelButton_Click(object sender, System.EventArgs e)
    {
      // Leaves mServerAddressIndex as it is, so it reads -1 only if Connect was not clicked in an
      // earlier showing of the same instance.
      this.Close();
    }

    private void mApplianceListView_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      
    }
  }
}
