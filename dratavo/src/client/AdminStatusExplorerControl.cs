using System;
using System.Drawing;
using System.Windows.Forms;

using dratavo.arch;
using dratavo.arch.explorer;
using dratavo.app.ui;

namespace dratavo.client
{
	/// <summary>
	/// The admin console's status page, the admin twin of StatusExplorerControl. The figures come
	/// from the status managers, which poll the appliance on their own threads (AppMonitor starts
	/// the system and agent managers on connecting); the command links are AdminStatusView's.
	/// </summary>
	public class AdminStatusExplorerControl : dratavo.app.ui.ViewControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel mDetailControlContainer;
		private System.Windows.Forms.Splitter mSplitter;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label mSystemStatusLabel;
		private System.Windows.Forms.Panel mSystemPanel;
		private System.Windows.Forms.Label mAgentStatusLabel;
		private System.Windows.Forms.ListView mAgentListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.Timer mTimer;
		private System.Windows.Forms.Label mApplianceCapLabel;
		private System.Windows.Forms.Label mApplianceLabel;
		private System.Windows.Forms.Label mAdminEmailCapLabel;
		private System.Windows.Forms.Label mAdminEmailLabel;
		private System.Windows.Forms.Label mLicenseKeyCapLabel;
		private System.Windows.Forms.Label mLicenseKeyLabel;
		private System.Windows.Forms.Label mVersionCapLabel;
		private System.Windows.Forms.Label mVersionLabel;
		private System.Windows.Forms.Label mPortalPortCapLabel;
		private System.Windows.Forms.Label mPortalPortLabel;
		private System.Windows.Forms.Label mInstalledAgentsCapLabel;
		private System.Windows.Forms.Label mInstalledAgentsLabel;
		private System.Windows.Forms.Label mLocalUsageCapLabel;
		private System.Windows.Forms.Label mLocalUsageLabel;
		private System.Windows.Forms.Label mLocalAvailableCapLabel;
		private System.Windows.Forms.Label mLocalAvailableLabel;
		private System.Windows.Forms.Label mOffsiteUsageCapLabel;
		private System.Windows.Forms.Label mOffsiteUsageLabel;
		private System.Windows.Forms.Label mOffsiteAvailableCapLabel;
		private System.Windows.Forms.Label mOffsiteAvailableLabel;
		private System.Windows.Forms.Label mDefaultQuotaCapLabel;
		private System.Windows.Forms.Label mDefaultQuotaLabel;
		private System.Windows.Forms.Label mDefaultFiltersCapLabel;
		private System.Windows.Forms.Label mDefaultFiltersLabel;

		/// <summary>
		/// The agent rows last shown, so the list is rebuilt only when the poll brought changes.
		/// </summary>
		private string mAgentRows = null;

		public AdminStatusExplorerControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			mAgentListView.SmallImageList = DratavoIcons.Items.mImageList;
		}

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

		#region Public

		public void setControlFocus()
		{
			this.mAgentListView.Focus();
		}

		/// <summary>
		/// The command pane is the detail control every explorer view shares, so it is fetched
		/// again on each visit, after another page may have taken it.
		/// </summary>
		public void initialize()
		{
			Control lDetail = new AdminStatusView(null).getDetailControl();
			if (!mDetailControlContainer.Controls.Contains(lDetail))
			{
				mDetailControlContainer.Controls.Clear();
				lDetail.Dock = DockStyle.Fill;
				mDetailControlContainer.Controls.Add(lDetail);
			}
			refreshStatus();
			mTimer.Enabled = true;
		}

		public void refreshStatus()
		{
			SystemStatusData lSystem = SystemStatusManager.GetSystemStatusManager().GetSystemStatusData();
			mApplianceLabel.Text = lSystem.Appliance;
			mAdminEmailLabel.Text = lSystem.AdminEmail;
			mLicenseKeyLabel.Text = lSystem.LicenseKey;
			mVersionLabel.Text = lSystem.Version;
			mPortalPortLabel.Text = Convert.ToString(lSystem.PortalConnectionPort);
			mInstalledAgentsLabel.Text = Convert.ToString(lSystem.InstalledAgentCount);
			mLocalUsageLabel.Text = lSystem.LocalUsage;
			mLocalAvailableLabel.Text = lSystem.LocalAvailable;
			mDefaultQuotaLabel.Text = lSystem.DefaultPolicyQuota;
			mDefaultFiltersLabel.Text = lSystem.DefaultPolicyFilters;

			OffsiteStatusData lOffsite = OffsiteStatusManager.GetOffsiteStatusManager().GetOffsiteStatusData();
			mOffsiteUsageLabel.Text = lOffsite.OffsiteUsage;
			mOffsiteAvailableLabel.Text = lOffsite.OffsiteAvailable;

			ClientStatusData lClients = ClientStatusManager.GetClientStatusManager().GetClientStatusData();
			string lRows = "";
			foreach (ListViewItem lItem in lClients.Clients)
			{
				foreach (ListViewItem.ListViewSubItem lSubItem in lItem.SubItems)
				{
					lRows += lSubItem.Text + "\t";
				}
				lRows += "\n";
			}
			if (lRows != mAgentRows)
			{
				mAgentRows = lRows;
				mAgentListView.BeginUpdate();
				mAgentListView.Items.Clear();
				// Each row is made anew from the item's texts: Mono draws no sub-item of a cloned item.
				foreach (ListViewItem lItem in lClients.Clients)
				{
					string[] lTexts = new string[lItem.SubItems.Count];
					for (int i = 0; i < lTexts.Length; i++)
					{
						lTexts[i] = lItem.SubItems[i].Text;
					}
					mAgentListView.Items.Add(new ListViewItem(lTexts, lItem.ImageIndex));
				}
				mAgentListView.EndUpdate();
			}
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mDetailControlContainer = new System.Windows.Forms.Panel();
			this.mSplitter = new System.Windows.Forms.Splitter();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mSystemStatusLabel = new System.Windows.Forms.Label();
			this.mSystemPanel = new System.Windows.Forms.Panel();
			this.mApplianceCapLabel = new System.Windows.Forms.Label();
			this.mApplianceLabel = new System.Windows.Forms.Label();
			this.mAdminEmailCapLabel = new System.Windows.Forms.Label();
			this.mAdminEmailLabel = new System.Windows.Forms.Label();
			this.mLicenseKeyCapLabel = new System.Windows.Forms.Label();
			this.mLicenseKeyLabel = new System.Windows.Forms.Label();
			this.mVersionCapLabel = new System.Windows.Forms.Label();
			this.mVersionLabel = new System.Windows.Forms.Label();
			this.mPortalPortCapLabel = new System.Windows.Forms.Label();
			this.mPortalPortLabel = new System.Windows.Forms.Label();
			this.mInstalledAgentsCapLabel = new System.Windows.Forms.Label();
			this.mInstalledAgentsLabel = new System.Windows.Forms.Label();
			this.mLocalUsageCapLabel = new System.Windows.Forms.Label();
			this.mLocalUsageLabel = new System.Windows.Forms.Label();
			this.mLocalAvailableCapLabel = new System.Windows.Forms.Label();
			this.mLocalAvailableLabel = new System.Windows.Forms.Label();
			this.mOffsiteUsageCapLabel = new System.Windows.Forms.Label();
			this.mOffsiteUsageLabel = new System.Windows.Forms.Label();
			this.mOffsiteAvailableCapLabel = new System.Windows.Forms.Label();
			this.mOffsiteAvailableLabel = new System.Windows.Forms.Label();
			this.mDefaultQuotaCapLabel = new System.Windows.Forms.Label();
			this.mDefaultQuotaLabel = new System.Windows.Forms.Label();
			this.mDefaultFiltersCapLabel = new System.Windows.Forms.Label();
			this.mDefaultFiltersLabel = new System.Windows.Forms.Label();
			this.mAgentStatusLabel = new System.Windows.Forms.Label();
			this.mAgentListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.mTimer = new System.Windows.Forms.Timer(this.components);
			this.panel1.SuspendLayout();
			this.mSystemPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mDetailControlContainer
			// 
			this.mDetailControlContainer.BackColor = System.Drawing.Color.White;
			this.mDetailControlContainer.Dock = System.Windows.Forms.DockStyle.Left;
			this.mDetailControlContainer.Location = new System.Drawing.Point(0, 0);
			this.mDetailControlContainer.Name = "mDetailControlContainer";
			this.mDetailControlContainer.Size = new System.Drawing.Size(200, 480);
			this.mDetailControlContainer.TabIndex = 0;
			// 
			// mSplitter
			// 
			this.mSplitter.Location = new System.Drawing.Point(200, 0);
			this.mSplitter.Name = "mSplitter";
			this.mSplitter.Size = new System.Drawing.Size(3, 480);
			this.mSplitter.TabIndex = 1;
			this.mSplitter.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.mAgentListView);
			this.panel1.Controls.Add(this.mAgentStatusLabel);
			this.panel1.Controls.Add(this.mSystemPanel);
			this.panel1.Controls.Add(this.mSystemStatusLabel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.DockPadding.All = 6;
			this.panel1.Location = new System.Drawing.Point(203, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(597, 480);
			this.panel1.TabIndex = 2;
			// 
			// mSystemStatusLabel
			// 
			this.mSystemStatusLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mSystemStatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mSystemStatusLabel.ForeColor = System.Drawing.Color.Gray;
			this.mSystemStatusLabel.Location = new System.Drawing.Point(6, 6);
			this.mSystemStatusLabel.Name = "mSystemStatusLabel";
			this.mSystemStatusLabel.Size = new System.Drawing.Size(585, 24);
			this.mSystemStatusLabel.TabIndex = 0;
			this.mSystemStatusLabel.Text = "System";
			this.mSystemStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mSystemPanel
			// 
			this.mSystemPanel.Controls.Add(this.mApplianceCapLabel);
			this.mSystemPanel.Controls.Add(this.mApplianceLabel);
			this.mSystemPanel.Controls.Add(this.mAdminEmailCapLabel);
			this.mSystemPanel.Controls.Add(this.mAdminEmailLabel);
			this.mSystemPanel.Controls.Add(this.mLicenseKeyCapLabel);
			this.mSystemPanel.Controls.Add(this.mLicenseKeyLabel);
			this.mSystemPanel.Controls.Add(this.mVersionCapLabel);
			this.mSystemPanel.Controls.Add(this.mVersionLabel);
			this.mSystemPanel.Controls.Add(this.mPortalPortCapLabel);
			this.mSystemPanel.Controls.Add(this.mPortalPortLabel);
			this.mSystemPanel.Controls.Add(this.mInstalledAgentsCapLabel);
			this.mSystemPanel.Controls.Add(this.mInstalledAgentsLabel);
			this.mSystemPanel.Controls.Add(this.mLocalUsageCapLabel);
			this.mSystemPanel.Controls.Add(this.mLocalUsageLabel);
			this.mSystemPanel.Controls.Add(this.mLocalAvailableCapLabel);
			this.mSystemPanel.Controls.Add(this.mLocalAvailableLabel);
			this.mSystemPanel.Controls.Add(this.mOffsiteUsageCapLabel);
			this.mSystemPanel.Controls.Add(this.mOffsiteUsageLabel);
			this.mSystemPanel.Controls.Add(this.mOffsiteAvailableCapLabel);
			this.mSystemPanel.Controls.Add(this.mOffsiteAvailableLabel);
			this.mSystemPanel.Controls.Add(this.mDefaultQuotaCapLabel);
			this.mSystemPanel.Controls.Add(this.mDefaultQuotaLabel);
			this.mSystemPanel.Controls.Add(this.mDefaultFiltersCapLabel);
			this.mSystemPanel.Controls.Add(this.mDefaultFiltersLabel);
			this.mSystemPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mSystemPanel.Location = new System.Drawing.Point(6, 30);
			this.mSystemPanel.Name = "mSystemPanel";
			this.mSystemPanel.Size = new System.Drawing.Size(585, 180);
			this.mSystemPanel.TabIndex = 1;
			// 
			// mApplianceCapLabel
			// 
			this.mApplianceCapLabel.Location = new System.Drawing.Point(8, 32);
			this.mApplianceCapLabel.Name = "mApplianceCapLabel";
			this.mApplianceCapLabel.Size = new System.Drawing.Size(152, 20);
			this.mApplianceCapLabel.TabIndex = 2;
			this.mApplianceCapLabel.Text = "Appliance:";
			this.mApplianceCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mApplianceLabel
			// 
			this.mApplianceLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mApplianceLabel.Location = new System.Drawing.Point(160, 32);
			this.mApplianceLabel.Name = "mApplianceLabel";
			this.mApplianceLabel.Size = new System.Drawing.Size(136, 20);
			this.mApplianceLabel.TabIndex = 3;
			this.mApplianceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mAdminEmailCapLabel
			// 
			this.mAdminEmailCapLabel.Location = new System.Drawing.Point(8, 56);
			this.mAdminEmailCapLabel.Name = "mAdminEmailCapLabel";
			this.mAdminEmailCapLabel.Size = new System.Drawing.Size(152, 20);
			this.mAdminEmailCapLabel.TabIndex = 4;
			this.mAdminEmailCapLabel.Text = "Administrator Email:";
			this.mAdminEmailCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mAdminEmailLabel
			// 
			this.mAdminEmailLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mAdminEmailLabel.Location = new System.Drawing.Point(160, 56);
			this.mAdminEmailLabel.Name = "mAdminEmailLabel";
			this.mAdminEmailLabel.Size = new System.Drawing.Size(136, 20);
			this.mAdminEmailLabel.TabIndex = 5;
			this.mAdminEmailLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mLicenseKeyCapLabel
			// 
			this.mLicenseKeyCapLabel.Location = new System.Drawing.Point(8, 80);
			this.mLicenseKeyCapLabel.Name = "mLicenseKeyCapLabel";
			this.mLicenseKeyCapLabel.Size = new System.Drawing.Size(152, 20);
			this.mLicenseKeyCapLabel.TabIndex = 6;
			this.mLicenseKeyCapLabel.Text = "Serial Number:";
			this.mLicenseKeyCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mLicenseKeyLabel
			// 
			this.mLicenseKeyLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mLicenseKeyLabel.Location = new System.Drawing.Point(160, 80);
			this.mLicenseKeyLabel.Name = "mLicenseKeyLabel";
			this.mLicenseKeyLabel.Size = new System.Drawing.Size(136, 20);
			this.mLicenseKeyLabel.TabIndex = 7;
			this.mLicenseKeyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mVersionCapLabel
			// 
			this.mVersionCapLabel.Location = new System.Drawing.Point(8, 104);
			this.mVersionCapLabel.Name = "mVersionCapLabel";
			this.mVersionCapLabel.Size = new System.Drawing.Size(152, 20);
			this.mVersionCapLabel.TabIndex = 8;
			this.mVersionCapLabel.Text = "Current Version:";
			this.mVersionCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mVersionLabel
			// 
			this.mVersionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mVersionLabel.Location = new System.Drawing.Point(160, 104);
			this.mVersionLabel.Name = "mVersionLabel";
			this.mVersionLabel.Size = new System.Drawing.Size(136, 20);
			this.mVersionLabel.TabIndex = 9;
			this.mVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mPortalPortCapLabel
			// 
			this.mPortalPortCapLabel.Location = new System.Drawing.Point(8, 128);
			this.mPortalPortCapLabel.Name = "mPortalPortCapLabel";
			this.mPortalPortCapLabel.Size = new System.Drawing.Size(152, 20);
			this.mPortalPortCapLabel.TabIndex = 10;
			this.mPortalPortCapLabel.Text = "Portal Connection Port:";
			this.mPortalPortCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mPortalPortLabel
			// 
			this.mPortalPortLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mPortalPortLabel.Location = new System.Drawing.Point(160, 128);
			this.mPortalPortLabel.Name = "mPortalPortLabel";
			this.mPortalPortLabel.Size = new System.Drawing.Size(136, 20);
			this.mPortalPortLabel.TabIndex = 11;
			this.mPortalPortLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mInstalledAgentsCapLabel
			// 
			this.mInstalledAgentsCapLabel.Location = new System.Drawing.Point(8, 152);
			this.mInstalledAgentsCapLabel.Name = "mInstalledAgentsCapLabel";
			this.mInstalledAgentsCapLabel.Size = new System.Drawing.Size(152, 20);
			this.mInstalledAgentsCapLabel.TabIndex = 12;
			this.mInstalledAgentsCapLabel.Text = "Installed Agents:";
			this.mInstalledAgentsCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mInstalledAgentsLabel
			// 
			this.mInstalledAgentsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mInstalledAgentsLabel.Location = new System.Drawing.Point(160, 152);
			this.mInstalledAgentsLabel.Name = "mInstalledAgentsLabel";
			this.mInstalledAgentsLabel.Size = new System.Drawing.Size(136, 20);
			this.mInstalledAgentsLabel.TabIndex = 13;
			this.mInstalledAgentsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mLocalUsageCapLabel
			// 
			this.mLocalUsageCapLabel.Location = new System.Drawing.Point(304, 32);
			this.mLocalUsageCapLabel.Name = "mLocalUsageCapLabel";
			this.mLocalUsageCapLabel.Size = new System.Drawing.Size(152, 20);
			this.mLocalUsageCapLabel.TabIndex = 14;
			this.mLocalUsageCapLabel.Text = "Local Disk Space Used:";
			this.mLocalUsageCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mLocalUsageLabel
			// 
			this.mLocalUsageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mLocalUsageLabel.Location = new System.Drawing.Point(456, 32);
			this.mLocalUsageLabel.Name = "mLocalUsageLabel";
			this.mLocalUsageLabel.Size = new System.Drawing.Size(136, 20);
			this.mLocalUsageLabel.TabIndex = 15;
			this.mLocalUsageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mLocalAvailableCapLabel
			// 
			this.mLocalAvailableCapLabel.Location = new System.Drawing.Point(304, 56);
			this.mLocalAvailableCapLabel.Name = "mLocalAvailableCapLabel";
			this.mLocalAvailableCapLabel.Size = new System.Drawing.Size(152, 20);
			this.mLocalAvailableCapLabel.TabIndex = 16;
			this.mLocalAvailableCapLabel.Text = "Local Disk Space Available:";
			this.mLocalAvailableCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mLocalAvailableLabel
			// 
			this.mLocalAvailableLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mLocalAvailableLabel.Location = new System.Drawing.Point(456, 56);
			this.mLocalAvailableLabel.Name = "mLocalAvailableLabel";
			this.mLocalAvailableLabel.Size = new System.Drawing.Size(136, 20);
			this.mLocalAvailableLabel.TabIndex = 17;
			this.mLocalAvailableLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mOffsiteUsageCapLabel
			// 
			this.mOffsiteUsageCapLabel.Location = new System.Drawing.Point(304, 80);
			this.mOffsiteUsageCapLabel.Name = "mOffsiteUsageCapLabel";
			this.mOffsiteUsageCapLabel.Size = new System.Drawing.Size(152, 20);
			this.mOffsiteUsageCapLabel.TabIndex = 18;
			this.mOffsiteUsageCapLabel.Text = "Offsite Disk Space Used:";
			this.mOffsiteUsageCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mOffsiteUsageLabel
			// 
			this.mOffsiteUsageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mOffsiteUsageLabel.Location = new System.Drawing.Point(456, 80);
			this.mOffsiteUsageLabel.Name = "mOffsiteUsageLabel";
			this.mOffsiteUsageLabel.Size = new System.Drawing.Size(136, 20);
			this.mOffsiteUsageLabel.TabIndex = 19;
			this.mOffsiteUsageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mOffsiteAvailableCapLabel
			// 
			this.mOffsiteAvailableCapLabel.Location = new System.Drawing.Point(304, 104);
			this.mOffsiteAvailableCapLabel.Name = "mOffsiteAvailableCapLabel";
			this.mOffsiteAvailableCapLabel.Size = new System.Drawing.Size(152, 20);
			this.mOffsiteAvailableCapLabel.TabIndex = 20;
			this.mOffsiteAvailableCapLabel.Text = "Offsite Disk Space Available:";
			this.mOffsiteAvailableCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mOffsiteAvailableLabel
			// 
			this.mOffsiteAvailableLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mOffsiteAvailableLabel.Location = new System.Drawing.Point(456, 104);
			this.mOffsiteAvailableLabel.Name = "mOffsiteAvailableLabel";
			this.mOffsiteAvailableLabel.Size = new System.Drawing.Size(136, 20);
			this.mOffsiteAvailableLabel.TabIndex = 21;
			this.mOffsiteAvailableLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mDefaultQuotaCapLabel
			// 
			this.mDefaultQuotaCapLabel.Location = new System.Drawing.Point(304, 128);
			this.mDefaultQuotaCapLabel.Name = "mDefaultQuotaCapLabel";
			this.mDefaultQuotaCapLabel.Size = new System.Drawing.Size(152, 20);
			this.mDefaultQuotaCapLabel.TabIndex = 22;
			this.mDefaultQuotaCapLabel.Text = "Default Policy Quota:";
			this.mDefaultQuotaCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mDefaultQuotaLabel
			// 
			this.mDefaultQuotaLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDefaultQuotaLabel.Location = new System.Drawing.Point(456, 128);
			this.mDefaultQuotaLabel.Name = "mDefaultQuotaLabel";
			this.mDefaultQuotaLabel.Size = new System.Drawing.Size(136, 20);
			this.mDefaultQuotaLabel.TabIndex = 23;
			this.mDefaultQuotaLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mDefaultFiltersCapLabel
			// 
			this.mDefaultFiltersCapLabel.Location = new System.Drawing.Point(304, 152);
			this.mDefaultFiltersCapLabel.Name = "mDefaultFiltersCapLabel";
			this.mDefaultFiltersCapLabel.Size = new System.Drawing.Size(152, 20);
			this.mDefaultFiltersCapLabel.TabIndex = 24;
			this.mDefaultFiltersCapLabel.Text = "Default Policy Filters:";
			this.mDefaultFiltersCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mDefaultFiltersLabel
			// 
			this.mDefaultFiltersLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDefaultFiltersLabel.Location = new System.Drawing.Point(456, 152);
			this.mDefaultFiltersLabel.Name = "mDefaultFiltersLabel";
			this.mDefaultFiltersLabel.Size = new System.Drawing.Size(136, 20);
			this.mDefaultFiltersLabel.TabIndex = 25;
			this.mDefaultFiltersLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mAgentStatusLabel
			// 
			this.mAgentStatusLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mAgentStatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mAgentStatusLabel.ForeColor = System.Drawing.Color.Gray;
			this.mAgentStatusLabel.Location = new System.Drawing.Point(6, 210);
			this.mAgentStatusLabel.Name = "mAgentStatusLabel";
			this.mAgentStatusLabel.Size = new System.Drawing.Size(585, 24);
			this.mAgentStatusLabel.TabIndex = 2;
			this.mAgentStatusLabel.Text = "Agents";
			this.mAgentStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mAgentListView
			// 
			this.mAgentListView.BackColor = System.Drawing.Color.White;
			this.mAgentListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mAgentListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.columnHeader1,
																							 this.columnHeader2,
																							 this.columnHeader3,
																							 this.columnHeader4});
			this.mAgentListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mAgentListView.FullRowSelect = true;
			this.mAgentListView.HideSelection = false;
			this.mAgentListView.Location = new System.Drawing.Point(6, 234);
			this.mAgentListView.MultiSelect = false;
			this.mAgentListView.Name = "mAgentListView";
			this.mAgentListView.Size = new System.Drawing.Size(585, 240);
			this.mAgentListView.TabIndex = 3;
			this.mAgentListView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 200;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Space Usage";
			this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader2.Width = 120;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Space Available";
			this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader3.Width = 120;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Files";
			this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader4.Width = 100;
			// 
			// mTimer
			// 
			this.mTimer.Interval = 2000;
			this.mTimer.Tick += new System.EventHandler(this.mTimer_Tick);
			// 
			// AdminStatusExplorerControl
			// 
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.mSplitter);
			this.Controls.Add(this.mDetailControlContainer);
			this.Name = "AdminStatusExplorerControl";
			this.Size = new System.Drawing.Size(800, 480);
			this.panel1.ResumeLayout(false);
			this.mSystemPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Only the page on show is refreshed; the managers keep polling either way.
		/// </summary>
		private void mTimer_Tick(object sender, System.EventArgs e)
		{
			if (this.Parent != null)
			{
				refreshStatus();
			}
		}

		#endregion
	}
}
