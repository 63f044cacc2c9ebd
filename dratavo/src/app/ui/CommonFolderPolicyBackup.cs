/*
 * Modal dialog that lists the common data folders returned by
 * ApplicationBackupItem.getCommonDataFolders and lets the user pick one, with an option to flag it
 * for offsite backup. The constructor builds the controls, fills the list through init, sets
 * whether Add is enabled through testSelected, and then applies translated captions. Every click,
 * key or selection event on the list runs testSelected again, which stores the focused row's
 * ApplicationBackupItem in mCommonFolderBackupItem. Add closes the form with DialogResult.OK and
 * Cancel closes it with DialogResult.Cancel; the caller then reads the choice through
 * getCommonFolder.
 */
using dratavo.arch.lang;
using System;
using Dratavo.CDPClientCore;
using System.Drawing;
using System.Resources;
using System.Data;
using System.Windows.Forms;
namespace dratavo.app.ui
{
	/// <summary>
	/// Summary description for CommonFolderPolicyBackup.
	/// </summary>
	public class CommonFolderPolicyBackup : dratavo.app.ui.ViewForm
	{
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label mDescriptionLabel;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Panel panel7;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Button mAddAppButton;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.CheckBox mOffsiteCheckBox;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList mApplicationImageList;
		public System.Windows.Forms.ListView mCommonFolderListView;
		/// <summary>
		/// Folder behind the last focused row. Only testSelected writes it and getCommonFolder
		/// returns it, so it stays null until some row has had focus.
		/// </summary>
		private Dratavo.CDPClientCore.ApplicationBackupItem mCommonFolderBackupItem;

		/// <summary>
		/// The order matters: the controls must exist before init fills the list, and testSelected
		/// must run after that so the Add button matches the initial focus.
		/// </summary>
		public CommonFolderPolicyBackup()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			init();
			testSelected();
			// Runs last so the translated captions replace the English defaults set by the
			// designer.
			InitLang();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container, which owns the image list, is disposed only on an explicit
			// Dispose, not from the finalizer path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitLang()
		{
			try
			{
				// Each GetString call pairs a text key with the same English caption the designer
				// sets.
				CDPLang lang = CDPLang.GetCDPLang();
				this.mAddAppButton.Text = lang.GetString("T1328", "&Add");
				this.mCancelButton.Text = lang.GetString("T1156", "&Cancel");
				this.mOffsiteCheckBox.Text = lang.GetString("T1329", "Set For Offsite Backup");
				this.columnHeader1.Text = lang.GetString("T1010", "Folders");
				this.mDescriptionLabel.Text = lang.GetString("T1330", "Select Common Folder Backup");
				this.Text = lang.GetString("T1331", "Add Common Folder Backup");
			}
			catch(Exception e)
			{
				// After a failure, captions already assigned stay and the rest keep their designer
				// defaults; the form still opens.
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CommonFolderPolicyBackup));
			this.panel4 = new System.Windows.Forms.Panel();
			this.panel5 = new System.Windows.Forms.Panel();
			this.mAddAppButton = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.panel7 = new System.Windows.Forms.Panel();
			this.mOffsiteCheckBox = new System.Windows.Forms.CheckBox();
			this.panel6 = new System.Windows.Forms.Panel();
			this.mCommonFolderListView = new System.Windows.Forms.ListView();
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
			this.panel5.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel5.DockPadding.All = 5;
			this.panel5.Location = new System.Drawing.Point(10, 256);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(510, 38);
			this.panel5.TabIndex = 41;
			// 
			// mAddAppButton
			// 
			this.mAddAppButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.mAddAppButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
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
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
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
			this.mOffsiteCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mOffsiteCheckBox.Location = new System.Drawing.Point(16, 8);
			this.mOffsiteCheckBox.Name = "mOffsiteCheckBox";
			this.mOffsiteCheckBox.Size = new System.Drawing.Size(488, 16);
			this.mOffsiteCheckBox.TabIndex = 5;
			this.mOffsiteCheckBox.Text = "Set For Offsite Backup";
			// 
			// panel6
			// 
			this.panel6.BackColor = System.Drawing.SystemColors.Control;
			this.panel6.Controls.Add(this.mCommonFolderListView);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel6.DockPadding.All = 5;
			this.panel6.Location = new System.Drawing.Point(10, 42);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(510, 176);
			this.panel6.TabIndex = 37;
			// 
			// mCommonFolderListView
			// 
			this.mCommonFolderListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mCommonFolderListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																									this.columnHeader1});
			this.mCommonFolderListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mCommonFolderListView.FullRowSelect = true;
			this.mCommonFolderListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mCommonFolderListView.HideSelection = false;
			this.mCommonFolderListView.Location = new System.Drawing.Point(5, 5);
			this.mCommonFolderListView.MultiSelect = false;
			this.mCommonFolderListView.Name = "mCommonFolderListView";
			this.mCommonFolderListView.Size = new System.Drawing.Size(500, 166);
			this.mCommonFolderListView.SmallImageList = this.mApplicationImageList;
			this.mCommonFolderListView.TabIndex = 0;
			this.mCommonFolderListView.View = System.Windows.Forms.View.Details;
			this.mCommonFolderListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mVersionListView_KeyDown);
			this.mCommonFolderListView.Click += new System.EventHandler(this.mVersionListView_Click);
			this.mCommonFolderListView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.mVersionListView_KeyUp);
			this.mCommonFolderListView.SelectedIndexChanged += new System.EventHandler(this.mVersionListView_SelectedIndexChanged);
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
			// CommonFolderPolicyBackup
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(530, 304);
			this.Controls.Add(this.panel4);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CommonFolderPolicyBackup";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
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
		/// Rebuilds the list from scratch with one CommonFolderPolicyItem per common data folder,
		/// in the order returned. Clearing first keeps repeated calls from duplicating rows.
		/// </summary>
		public void init()
		{			
			mCommonFolderListView.Items.Clear();
			Dratavo.CDPClientCore.ApplicationBackupItem[] commonFolderBackupItems = Dratavo.CDPClientCore.ApplicationBackupItem.getCommonDataFolders();
			for(int i =0 ; i < commonFolderBackupItems.Length; i++)
			{
				CommonFolderPolicyItem item = new CommonFolderPolicyItem();
				// The row takes its text from the folder's Description and keeps the folder itself
				// for testSelected.
				item.init(commonFolderBackupItems[i]);
				mCommonFolderListView.Items.Add(item);
			}
		}
		
		public Dratavo.CDPClientCore.ApplicationBackupItem getCommonFolder()
		{
			// The offsite flag is copied when the caller asks, so it reflects the checkbox at that
			// moment, not when the row was chosen.
			mCommonFolderBackupItem.IsOffsite = this.mOffsiteCheckBox.Checked;			
			return mCommonFolderBackupItem;
		}

		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult before Close lets a ShowDialog caller tell Cancel apart from
			// Add.
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// This handler is wired to the Add button's Click event.
		/// </summary>
		private void mRestoreVersion_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Uses FocusedItem rather than the selected items. When no row has focus, Add is disabled
		/// but the previously stored folder is kept.
		/// </summary>
		private void testSelected()
		{
			if(this.mCommonFolderListView.FocusedItem !=null)
			{
				// The cast holds because init adds only CommonFolderPolicyItem rows.
				CommonFolderPolicyItem item = (CommonFolderPolicyItem)this.mCommonFolderListView.FocusedItem;
				mCommonFolderBackupItem = item.getCommonFolder();
				this.mAddAppButton.Enabled = true;
			}
			else
			{
				this.mAddAppButton.Enabled = false;
			}
		}

		/// <summary>
		/// Click, selection change, key up and key down all route here, so the Add button and the
		/// stored folder follow every way focus can move.
		/// </summary>
		private void mVersionListView_Click(object sender, System.EventArgs e)
		{
			this.testSelected();
		}

		private void mVersionListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.testSelected();
		}

		private void mVersionListView_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.testSelected();
		}

		private void mVersionListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.testSelected();
		}
	}
}
