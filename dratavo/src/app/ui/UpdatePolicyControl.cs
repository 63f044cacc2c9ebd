using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using dratavo.arch.lang;

namespace dratavo.app.ui
{
	/// <summary>
	/// Body of the policy add/edit dialog. The Name values must match the names
	/// UpdatePolicyController looks up; it fills the controls from the policy and reads them back.
	/// Quotas are shown in GB, as the connection hands policies to the UI.
	/// </summary>
	public class UpdatePolicyControl : dratavo.app.ui.ViewControl
	{
		private System.Windows.Forms.Label mPolicyTitleLabel;
		private System.Windows.Forms.Label mPolicyDescriptionLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox mPolicyNameTextBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown mLocalQuota;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown mOffsiteQuota;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown mRevisionLimit;
		private System.Windows.Forms.CheckBox mRemoteAccessCheckBox;
		private System.Windows.Forms.CheckBox mRemoteFileSharingCheckBox;
		private System.Windows.Forms.CheckBox mOffsiteBackupCheckBox;
		private System.Windows.Forms.CheckBox mReadOnlyAccessCheckBox;
		private System.Windows.Forms.CheckBox mBackupDesktopCheckBox;
		private System.Windows.Forms.CheckBox mMyDocumentsCheckBox;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox mFiltersTextBox;
		private System.Windows.Forms.Button mManageFoldersButton;
		private System.Windows.Forms.Button mManageCommonFoldersButton;
		private System.Windows.Forms.Button mManageFiltersButton;
		private System.Windows.Forms.Button mManageApplicationsButton;
		private System.ComponentModel.Container components = null;

		public UpdatePolicyControl()
		{
			// This call is required by the Windows.Forms Designer.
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
				label1.Text = lang.GetString("T1037", "Policy Name") + ":";
				label2.Text = lang.GetString("T1113", "Local Quota") + " (" + lang.GB + "):";
				label4.Text = lang.GetString("T1087", "Revisions") + ":";
				label5.Text = lang.GetString("T1033", "Filters") + ":";
				mOffsiteBackupCheckBox.Text = lang.GetString("T1036", "Offsite Backup");
				mReadOnlyAccessCheckBox.Text = lang.GetString("T1112", "Local Management");
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// The hidden Desktop and My Documents boxes are looked up by the controller but not
		/// read; common folders are chosen with the Common Folders button. The designer values
		/// are those of a new policy.
		/// </summary>
		private void InitializeComponent()
		{
			this.mPolicyTitleLabel = new System.Windows.Forms.Label();
			this.mPolicyDescriptionLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.mPolicyNameTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.mLocalQuota = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.mOffsiteQuota = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.mRevisionLimit = new System.Windows.Forms.NumericUpDown();
			this.mRemoteAccessCheckBox = new System.Windows.Forms.CheckBox();
			this.mRemoteFileSharingCheckBox = new System.Windows.Forms.CheckBox();
			this.mOffsiteBackupCheckBox = new System.Windows.Forms.CheckBox();
			this.mReadOnlyAccessCheckBox = new System.Windows.Forms.CheckBox();
			this.mBackupDesktopCheckBox = new System.Windows.Forms.CheckBox();
			this.mMyDocumentsCheckBox = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.mFiltersTextBox = new System.Windows.Forms.TextBox();
			this.mManageFoldersButton = new System.Windows.Forms.Button();
			this.mManageCommonFoldersButton = new System.Windows.Forms.Button();
			this.mManageFiltersButton = new System.Windows.Forms.Button();
			this.mManageApplicationsButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.mLocalQuota)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mOffsiteQuota)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mRevisionLimit)).BeginInit();
			this.SuspendLayout();
			// 
			// mPolicyTitleLabel
			// 
			this.mPolicyTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mPolicyTitleLabel.Location = new System.Drawing.Point(8, 8);
			this.mPolicyTitleLabel.Name = "mPolicyTitleLabel";
			this.mPolicyTitleLabel.Size = new System.Drawing.Size(424, 20);
			this.mPolicyTitleLabel.TabIndex = 0;
			this.mPolicyTitleLabel.Text = "Add Policy";
			// 
			// mPolicyDescriptionLabel
			// 
			this.mPolicyDescriptionLabel.Location = new System.Drawing.Point(8, 30);
			this.mPolicyDescriptionLabel.Name = "mPolicyDescriptionLabel";
			this.mPolicyDescriptionLabel.Size = new System.Drawing.Size(424, 32);
			this.mPolicyDescriptionLabel.TabIndex = 1;
			this.mPolicyDescriptionLabel.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Policy Name:";
			// 
			// mPolicyNameTextBox
			// 
			this.mPolicyNameTextBox.Location = new System.Drawing.Point(120, 70);
			this.mPolicyNameTextBox.Name = "mPolicyNameTextBox";
			this.mPolicyNameTextBox.Size = new System.Drawing.Size(304, 20);
			this.mPolicyNameTextBox.TabIndex = 3;
			this.mPolicyNameTextBox.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 100);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(112, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "Local Quota (GB):";
			// 
			// mLocalQuota
			// 
			this.mLocalQuota.Location = new System.Drawing.Point(120, 98);
			this.mLocalQuota.Maximum = new System.Decimal(new int[] {
			1000000,
			0,
			0,
			0});
			this.mLocalQuota.Name = "mLocalQuota";
			this.mLocalQuota.Size = new System.Drawing.Size(80, 20);
			this.mLocalQuota.TabIndex = 5;
			this.mLocalQuota.Value = new System.Decimal(new int[] {
			10,
			0,
			0,
			0});
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 126);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(112, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = "Offsite Quota (GB):";
			// 
			// mOffsiteQuota
			// 
			this.mOffsiteQuota.Location = new System.Drawing.Point(120, 124);
			this.mOffsiteQuota.Maximum = new System.Decimal(new int[] {
			1000000,
			0,
			0,
			0});
			this.mOffsiteQuota.Name = "mOffsiteQuota";
			this.mOffsiteQuota.Size = new System.Drawing.Size(80, 20);
			this.mOffsiteQuota.TabIndex = 7;
			this.mOffsiteQuota.Value = new System.Decimal(new int[] {
			10,
			0,
			0,
			0});
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 152);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(112, 16);
			this.label4.TabIndex = 8;
			this.label4.Text = "Revisions:";
			// 
			// mRevisionLimit
			// 
			this.mRevisionLimit.Location = new System.Drawing.Point(120, 150);
			this.mRevisionLimit.Maximum = new System.Decimal(new int[] {
			100000,
			0,
			0,
			0});
			this.mRevisionLimit.Name = "mRevisionLimit";
			this.mRevisionLimit.Size = new System.Drawing.Size(80, 20);
			this.mRevisionLimit.TabIndex = 9;
			this.mRevisionLimit.Value = new System.Decimal(new int[] {
			100,
			0,
			0,
			0});
			// 
			// mRemoteAccessCheckBox
			// 
			this.mRemoteAccessCheckBox.Checked = true;
			this.mRemoteAccessCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRemoteAccessCheckBox.Location = new System.Drawing.Point(232, 96);
			this.mRemoteAccessCheckBox.Name = "mRemoteAccessCheckBox";
			this.mRemoteAccessCheckBox.Size = new System.Drawing.Size(192, 20);
			this.mRemoteAccessCheckBox.TabIndex = 10;
			this.mRemoteAccessCheckBox.Text = "Remote Access";
			// 
			// mRemoteFileSharingCheckBox
			// 
			this.mRemoteFileSharingCheckBox.Checked = true;
			this.mRemoteFileSharingCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRemoteFileSharingCheckBox.Location = new System.Drawing.Point(232, 118);
			this.mRemoteFileSharingCheckBox.Name = "mRemoteFileSharingCheckBox";
			this.mRemoteFileSharingCheckBox.Size = new System.Drawing.Size(192, 20);
			this.mRemoteFileSharingCheckBox.TabIndex = 11;
			this.mRemoteFileSharingCheckBox.Text = "Remote File Sharing";
			// 
			// mOffsiteBackupCheckBox
			// 
			this.mOffsiteBackupCheckBox.Checked = true;
			this.mOffsiteBackupCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mOffsiteBackupCheckBox.Location = new System.Drawing.Point(232, 140);
			this.mOffsiteBackupCheckBox.Name = "mOffsiteBackupCheckBox";
			this.mOffsiteBackupCheckBox.Size = new System.Drawing.Size(192, 20);
			this.mOffsiteBackupCheckBox.TabIndex = 12;
			this.mOffsiteBackupCheckBox.Text = "Offsite Backup";
			// 
			// mReadOnlyAccessCheckBox
			// 
			this.mReadOnlyAccessCheckBox.Checked = true;
			this.mReadOnlyAccessCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mReadOnlyAccessCheckBox.Location = new System.Drawing.Point(232, 162);
			this.mReadOnlyAccessCheckBox.Name = "mReadOnlyAccessCheckBox";
			this.mReadOnlyAccessCheckBox.Size = new System.Drawing.Size(192, 20);
			this.mReadOnlyAccessCheckBox.TabIndex = 13;
			this.mReadOnlyAccessCheckBox.Text = "Local Management";
			// 
			// mBackupDesktopCheckBox
			// 
			this.mBackupDesktopCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mBackupDesktopCheckBox.Location = new System.Drawing.Point(8, 180);
			this.mBackupDesktopCheckBox.Name = "mBackupDesktopCheckBox";
			this.mBackupDesktopCheckBox.Size = new System.Drawing.Size(112, 20);
			this.mBackupDesktopCheckBox.TabIndex = 14;
			this.mBackupDesktopCheckBox.Text = "Backup Desktop";
			this.mBackupDesktopCheckBox.Visible = false;
			// 
			// mMyDocumentsCheckBox
			// 
			this.mMyDocumentsCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mMyDocumentsCheckBox.Location = new System.Drawing.Point(120, 180);
			this.mMyDocumentsCheckBox.Name = "mMyDocumentsCheckBox";
			this.mMyDocumentsCheckBox.Size = new System.Drawing.Size(112, 20);
			this.mMyDocumentsCheckBox.TabIndex = 15;
			this.mMyDocumentsCheckBox.Text = "Backup My Documents";
			this.mMyDocumentsCheckBox.Visible = false;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 210);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(112, 16);
			this.label5.TabIndex = 16;
			this.label5.Text = "Filters:";
			// 
			// mFiltersTextBox
			// 
			this.mFiltersTextBox.Location = new System.Drawing.Point(120, 208);
			this.mFiltersTextBox.Name = "mFiltersTextBox";
			this.mFiltersTextBox.Size = new System.Drawing.Size(304, 20);
			this.mFiltersTextBox.TabIndex = 17;
			this.mFiltersTextBox.Text = "";
			// 
			// mManageFoldersButton
			// 
			this.mManageFoldersButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mManageFoldersButton.Location = new System.Drawing.Point(8, 240);
			this.mManageFoldersButton.Name = "mManageFoldersButton";
			this.mManageFoldersButton.Size = new System.Drawing.Size(88, 23);
			this.mManageFoldersButton.TabIndex = 18;
			this.mManageFoldersButton.Text = "&Folders...";
			// 
			// mManageCommonFoldersButton
			// 
			this.mManageCommonFoldersButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mManageCommonFoldersButton.Location = new System.Drawing.Point(100, 240);
			this.mManageCommonFoldersButton.Name = "mManageCommonFoldersButton";
			this.mManageCommonFoldersButton.Size = new System.Drawing.Size(124, 23);
			this.mManageCommonFoldersButton.TabIndex = 19;
			this.mManageCommonFoldersButton.Text = "&Common Folders...";
			// 
			// mManageFiltersButton
			// 
			this.mManageFiltersButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mManageFiltersButton.Location = new System.Drawing.Point(228, 240);
			this.mManageFiltersButton.Name = "mManageFiltersButton";
			this.mManageFiltersButton.Size = new System.Drawing.Size(88, 23);
			this.mManageFiltersButton.TabIndex = 20;
			this.mManageFiltersButton.Text = "F&ilters...";
			// 
			// mManageApplicationsButton
			// 
			this.mManageApplicationsButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mManageApplicationsButton.Location = new System.Drawing.Point(320, 240);
			this.mManageApplicationsButton.Name = "mManageApplicationsButton";
			this.mManageApplicationsButton.Size = new System.Drawing.Size(112, 23);
			this.mManageApplicationsButton.TabIndex = 21;
			this.mManageApplicationsButton.Text = "&Applications...";
			// 
			// UpdatePolicyControl
			// 
			this.Controls.Add(this.mPolicyTitleLabel);
			this.Controls.Add(this.mPolicyDescriptionLabel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mPolicyNameTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.mLocalQuota);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.mOffsiteQuota);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.mRevisionLimit);
			this.Controls.Add(this.mRemoteAccessCheckBox);
			this.Controls.Add(this.mRemoteFileSharingCheckBox);
			this.Controls.Add(this.mOffsiteBackupCheckBox);
			this.Controls.Add(this.mReadOnlyAccessCheckBox);
			this.Controls.Add(this.mBackupDesktopCheckBox);
			this.Controls.Add(this.mMyDocumentsCheckBox);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.mFiltersTextBox);
			this.Controls.Add(this.mManageFoldersButton);
			this.Controls.Add(this.mManageCommonFoldersButton);
			this.Controls.Add(this.mManageFiltersButton);
			this.Controls.Add(this.mManageApplicationsButton);
			this.Name = "UpdatePolicyControl";
			this.Size = new System.Drawing.Size(440, 276);
			((System.ComponentModel.ISupportInitialize)(this.mLocalQuota)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mOffsiteQuota)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mRevisionLimit)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
