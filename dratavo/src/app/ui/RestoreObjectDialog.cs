using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using dratavo.arch;
using dratavo.arch.lang;
using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;

namespace dratavo.app.ui
{
	/// <summary>
	/// Dialog that lists the backups of one server application object, newest first, and lets the
	/// user pick one and restore it into the application or to disk. Call init before showing it.
	/// </summary>
	public class RestoreObjectDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Button mRestoreButton;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.Panel panel7;
		private System.Windows.Forms.RadioButton mApplicationRadioButton;
		private System.Windows.Forms.RadioButton mDiskRadioButton;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label mObjectLabel;
		private System.Windows.Forms.ListView mBackupListView;
		private System.ComponentModel.Container components = null;

		private ServerObjectBackupInfo mSelectedInfo = null;


		public RestoreObjectDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			InitLang();
		}
		#region Windows Form Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
				CDPLang lang = CDPLang.GetCDPLang();
				columnHeader1.Text = lang.GetString("T1064", "Date");
				columnHeader2.Text = lang.GetString("T1083", "Type");
				columnHeader3.Text = lang.GetString("T1051", "Size");
				mRestoreButton.Text = lang.GetString("T1500", "&Restore");
				mCancelButton.Text = lang.GetString("T1156", "&Cancel");
				this.Text = lang.GetString("T1189", "Restore");
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
		}


		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.panel4 = new System.Windows.Forms.Panel();
			this.panel5 = new System.Windows.Forms.Panel();
			this.mRestoreButton = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.panel7 = new System.Windows.Forms.Panel();
			this.mApplicationRadioButton = new System.Windows.Forms.RadioButton();
			this.mDiskRadioButton = new System.Windows.Forms.RadioButton();
			this.panel6 = new System.Windows.Forms.Panel();
			this.mBackupListView = new System.Windows.Forms.ListView();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mObjectLabel = new System.Windows.Forms.Label();
			this.panel4.SuspendLayout();
			this.panel5.SuspendLayout();
			this.panel7.SuspendLayout();
			this.panel6.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Date";
			this.columnHeader1.Width = 150;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Type";
			this.columnHeader2.Width = 90;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Size";
			this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader3.Width = 80;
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
			this.panel4.Size = new System.Drawing.Size(366, 320);
			this.panel4.TabIndex = 10;
			// 
			// panel5
			// 
			this.panel5.BackColor = System.Drawing.SystemColors.Control;
			this.panel5.Controls.Add(this.mRestoreButton);
			this.panel5.Controls.Add(this.panel3);
			this.panel5.Controls.Add(this.mCancelButton);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel5.DockPadding.All = 5;
			this.panel5.Location = new System.Drawing.Point(10, 272);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(346, 38);
			this.panel5.TabIndex = 41;
			// 
			// mRestoreButton
			// 
			this.mRestoreButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.mRestoreButton.Enabled = false;
			this.mRestoreButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRestoreButton.Location = new System.Drawing.Point(141, 5);
			this.mRestoreButton.Name = "mRestoreButton";
			this.mRestoreButton.Size = new System.Drawing.Size(96, 28);
			this.mRestoreButton.TabIndex = 6;
			this.mRestoreButton.Text = "&Restore";
			this.mRestoreButton.Click += new System.EventHandler(this.mRestoreButton_Click);
			// 
			// panel3
			// 
			this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel3.Location = new System.Drawing.Point(237, 5);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(16, 28);
			this.panel3.TabIndex = 5;
			// 
			// mCancelButton
			// 
			this.mCancelButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(253, 5);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(88, 28);
			this.mCancelButton.TabIndex = 3;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// panel7
			// 
			this.panel7.BackColor = System.Drawing.SystemColors.Control;
			this.panel7.Controls.Add(this.mDiskRadioButton);
			this.panel7.Controls.Add(this.mApplicationRadioButton);
			this.panel7.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel7.DockPadding.All = 5;
			this.panel7.Location = new System.Drawing.Point(10, 218);
			this.panel7.Name = "panel7";
			this.panel7.Size = new System.Drawing.Size(346, 54);
			this.panel7.TabIndex = 40;
			// 
			// mApplicationRadioButton
			// 
			this.mApplicationRadioButton.Checked = true;
			this.mApplicationRadioButton.Dock = System.Windows.Forms.DockStyle.Top;
			this.mApplicationRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mApplicationRadioButton.Location = new System.Drawing.Point(5, 5);
			this.mApplicationRadioButton.Name = "mApplicationRadioButton";
			this.mApplicationRadioButton.Size = new System.Drawing.Size(336, 22);
			this.mApplicationRadioButton.TabIndex = 1;
			this.mApplicationRadioButton.TabStop = true;
			this.mApplicationRadioButton.Text = "Restore into the &application";
			// 
			// mDiskRadioButton
			// 
			this.mDiskRadioButton.Dock = System.Windows.Forms.DockStyle.Top;
			this.mDiskRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mDiskRadioButton.Location = new System.Drawing.Point(5, 27);
			this.mDiskRadioButton.Name = "mDiskRadioButton";
			this.mDiskRadioButton.Size = new System.Drawing.Size(336, 22);
			this.mDiskRadioButton.TabIndex = 2;
			this.mDiskRadioButton.Text = "Restore to &disk";
			// 
			// panel6
			// 
			this.panel6.BackColor = System.Drawing.SystemColors.Control;
			this.panel6.Controls.Add(this.mBackupListView);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel6.DockPadding.All = 5;
			this.panel6.Location = new System.Drawing.Point(10, 42);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(346, 176);
			this.panel6.TabIndex = 37;
			// 
			// mBackupListView
			// 
			this.mBackupListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mBackupListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.columnHeader1,
																							  this.columnHeader2,
																							  this.columnHeader3});
			this.mBackupListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mBackupListView.FullRowSelect = true;
			this.mBackupListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mBackupListView.HideSelection = false;
			this.mBackupListView.Location = new System.Drawing.Point(5, 5);
			this.mBackupListView.MultiSelect = false;
			this.mBackupListView.Name = "mBackupListView";
			this.mBackupListView.Size = new System.Drawing.Size(336, 166);
			this.mBackupListView.TabIndex = 0;
			this.mBackupListView.View = System.Windows.Forms.View.Details;
			this.mBackupListView.SelectedIndexChanged += new System.EventHandler(this.mBackupListView_SelectedIndexChanged);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.mObjectLabel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.DockPadding.All = 5;
			this.panel1.Location = new System.Drawing.Point(10, 10);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(346, 32);
			this.panel1.TabIndex = 26;
			// 
			// mObjectLabel
			// 
			this.mObjectLabel.BackColor = System.Drawing.Color.Transparent;
			this.mObjectLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mObjectLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mObjectLabel.ForeColor = System.Drawing.Color.Black;
			this.mObjectLabel.Location = new System.Drawing.Point(5, 5);
			this.mObjectLabel.Name = "mObjectLabel";
			this.mObjectLabel.Size = new System.Drawing.Size(336, 22);
			this.mObjectLabel.TabIndex = 27;
			this.mObjectLabel.Text = "Backups";
			this.mObjectLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// RestoreObjectDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(366, 320);
			this.Controls.Add(this.panel4);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RestoreObjectDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Restore";
			this.panel4.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.panel7.ResumeLayout(false);
			this.panel6.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Lists a copy of the backups, newest first, so the caller's array keeps its order. A
		/// restore into the application is run on this machine, so it is offered only when the
		/// agent is the local client; disk restore only when the application allows it.
		/// </summary>
		public void init(ServerObjectBackupInfo[] aBackups, string aObjectId, string aObjectName, bool aIsLocalClient, bool aAllowDiskRestore)
		{
			mObjectLabel.Text = aObjectName + ": " + aObjectId;

			ServerObjectBackupInfo[] backups = (ServerObjectBackupInfo[])aBackups.Clone();
			ServerObjectBackupInfo.SortByBackupSequence(backups);
			for(int idx = 0; idx < backups.Length; idx++)
			{
				ListViewItem item = new ListViewItem(new string[]{
					backups[idx].CreationDateTime.ToString(),
					backups[idx].BackupType.ToString(),
					DirUtils.getFileSizeInKBString(backups[idx].FileSize)});
				item.Tag = backups[idx];
				mBackupListView.Items.Add(item);
			}

			mApplicationRadioButton.Enabled = aIsLocalClient;
			mDiskRadioButton.Enabled = aAllowDiskRestore;
			mDiskRadioButton.Checked = !aIsLocalClient && aAllowDiskRestore;
			mApplicationRadioButton.Checked = aIsLocalClient;
		}

		/// <summary>
		/// The backup picked when Restore was pressed; null when the dialog was cancelled.
		/// </summary>
		public ServerObjectBackupInfo getInfo()
		{
			return mSelectedInfo;
		}

		public bool isDiskRestore()
		{
			return mDiskRadioButton.Checked;
		}

		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void mRestoreButton_Click(object sender, System.EventArgs e)
		{
			mSelectedInfo = (ServerObjectBackupInfo)mBackupListView.SelectedItems[0].Tag;
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Restore needs a selected backup and a way to restore it.
		/// </summary>
		private void mBackupListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			mRestoreButton.Enabled = mBackupListView.SelectedItems.Count > 0 &&
				(mApplicationRadioButton.Checked || mDiskRadioButton.Checked);
		}
	}
}
