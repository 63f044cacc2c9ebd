/*
 * A modal picker that lists a server application's instances not yet configured in an
 * ApplicationBackupItem and adds the chosen ones to its ServerBackup. Callers must call initalize
 * before showing the dialog, because it stores the item and fills the list. Selection changes keep
 * a snapshot of the picked rows in mSelectedInstances. After the dialog closes with OK,
 * getApplication turns the picks from getInstances into new BackupInstance entries and puts them
 * in front of the ones already configured.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;

namespace dratavo.app.ui
{
	public class ServerInstanceDialog : System.Windows.Forms.Form
	{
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
		private System.ComponentModel.IContainer components;

		private ApplicationBackupItem mApplicationBackupItem;
		/// <summary>
		/// Stays null until the first selection change. After the user clears a selection it holds
		/// an empty array, not null.
		/// </summary>
		private InstanceItem[] mSelectedInstances = null;


		public ServerInstanceDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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


		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ServerInstanceDialog));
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
			this.mInstanceListView.Name = "mInstanceListView";
			this.mInstanceListView.Size = new System.Drawing.Size(316, 166);
			this.mInstanceListView.SmallImageList = this.mApplicationImageList;
			this.mInstanceListView.TabIndex = 0;
			this.mInstanceListView.View = System.Windows.Forms.View.Details;
			this.mInstanceListView.SelectedIndexChanged += new System.EventHandler(this.mInstanceListView_SelectedIndexChanged);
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
			// ServerInstanceDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(346, 264);
			this.Controls.Add(this.panel4);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ServerInstanceDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add";
			this.panel4.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.panel6.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void mCancelButton_Click_1(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void mAddAppButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}


		/// <summary>
		/// Needs initalize to have run. If the item has no ServerBackup yet, one is created and
		/// stored back on it. The same item object passed to initalize is changed and then
		/// returned.
		/// </summary>
		public ApplicationBackupItem getApplication()
		{

			ArrayList allInstanceList = new ArrayList();

			ServerBackup backup = null;
			if(mApplicationBackupItem.ApplicationData != null )
			{
				backup = (ServerBackup)mApplicationBackupItem.ApplicationData;
			}
			else
			{
				backup = new ServerBackup();
			}
			mApplicationBackupItem.ApplicationData = backup;


			// new instances selected
			ServerInstance[] theSelectedInstances = getInstances();
			for(int theIdx = 0; theIdx < theSelectedInstances.Length; theIdx++  )
			{
				// Each new entry starts with no authentication, backup type None, the default
				// schedule and IsAllObjects false.
				BackupInstance backupInstance = new BackupInstance();

				backupInstance.ObName = theSelectedInstances[theIdx].ObName;
				backupInstance.Authentication = new AuthenticationInfo(AuthenticationType.AuthenticationNotRequired,"","",null);
				backupInstance.BackupType = DataBackupType.None;
				backupInstance.Schedule = getDefaultScheduleInterval();
				backupInstance.IsAllObjects = false;
				allInstanceList.Add(backupInstance);
			}

			// instances already configured..
			if(backup.Instances != null)
			{
				// Configured entries are added after the new ones. For example, 2 picks and 3
				// existing entries give 5 entries, with the picks at indices 0 and 1.
				BackupInstance[] theConfigInstances = backup.Instances;
				for(int theIdx = 0; theIdx < theConfigInstances.Length; theIdx++  )
				{
					allInstanceList.Add(theConfigInstances[theIdx]);
				}
			}

			// Replaces the whole array, so the result holds the new entries followed by the
			// existing ones.
			backup.Instances = (BackupInstance[])allInstanceList.ToArray(typeof(BackupInstance));

			return (mApplicationBackupItem);

		}

		/// <summary>
		/// Returns a new ScheduleInterval with its constructor defaults, so no two entries share
		/// the same instance.
		/// </summary>
		private ScheduleInterval getDefaultScheduleInterval()
		{
			ScheduleInterval scheduleInterval = new ScheduleInterval();

			return scheduleInterval;
		}


		// return the selected instances
		public ServerInstance[] getInstances()
		{

			// Stays empty if a multi-instance application has no picks, or if the list has no
			// rows.
			ServerInstance[] instances = new ServerInstance[0];

			if(mSelectedInstances != null )
			{
				// new instances selected
				instances = new ServerInstance[mSelectedInstances.Length];
				for(int theIdx = 0; theIdx < mSelectedInstances.Length; theIdx++  )
				{
					instances[theIdx] = mSelectedInstances[theIdx].getAvailableInstance();
				}
			}
			else
			{
				// no selection - single instance applications take the first listed instance
				IBackupServerApplication serverApp = (IBackupServerApplication)mApplicationBackupItem.BackupApplication;

				// Runs only while mSelectedInstances is null, meaning the selection never changed.
				// Once the user clears a selection the array is empty and no instance is chosen
				// for them.
				if(serverApp.SupportsMultipleInstances == false && mInstanceListView.Items.Count > 0 )
				{
					instances = new ServerInstance[1];
					InstanceItem instanceItem = (InstanceItem)mInstanceListView.Items[0];
					instances[0] = instanceItem.getAvailableInstance();
				}

			}

			return instances;
		}

		/// <summary>
		/// setupInstances adds rows without clearing the list, so each call appends another set of
		/// rows. If mInstanceName is "Database", the title becomes "Add Database" and the label
		/// "Available Databases".
		/// </summary>
		public void initalize(ApplicationBackupItem aAppBackupItem, AgentSetting theAgentSettings )
		{
			mApplicationBackupItem = aAppBackupItem;
			this.Text = "Add " + theAgentSettings.mInstanceName;
			mInstanceLabel.Text = "Available " + theAgentSettings.mInstanceName + "s";
			setupInstances(aAppBackupItem);

		}


		private void setupInstances(ApplicationBackupItem aAppItem)
		{
			IBackupServerApplication backupApp = (IBackupServerApplication)aAppItem.BackupApplication;

			ServerBackup serverBackup = new ServerBackup();
			if(aAppItem.ApplicationData != null )
			{
				serverBackup = (ServerBackup)aAppItem.ApplicationData;
			}

			BackupInstance[] configuredInstances = serverBackup.Instances;

			// show all available...
			ServerInstance[] availableInstances = backupApp.GetInstances(null, false);
			for(int idx = 0; idx < availableInstances.Length; idx++)
			{
				// already configured?
				BackupInstance configuredInstance = getConfiguredInstance(availableInstances[idx].ObName.Id,configuredInstances);
				// Instances whose ObName.Id matches a configured entry are hidden, so the same
				// instance cannot be added a second time.
				if(configuredInstance == null)
				{
					// not configured - show in list
					InstanceItem instanceItem = new InstanceItem();
					instanceItem.init(availableInstances[idx]);
					mInstanceListView.Items.Add(instanceItem);
				}
			}

		}


		/// <summary>
		/// Does a linear search with an exact, case-sensitive string Equals on ObName.Id and
		/// returns the first match, or null if none matches.
		/// </summary>
		private BackupInstance getConfiguredInstance(string aObjectID, BackupInstance[] theConfiguredInstances)
		{
			for(int idx = 0; idx < theConfiguredInstances.Length; idx++)
			{
				if(theConfiguredInstances[idx].ObName.Id.Equals(aObjectID))
				{
					return theConfiguredInstances[idx];
				}
			}

			return null;
		}

		private void mInstanceListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Keeps Add disabled while nothing is selected, so OK can only come after at least one
			// row is picked.
			mAddAppButton.Enabled = mInstanceListView.SelectedItems.Count > 0;

			InstanceItem[] theInstanceItems = new InstanceItem[mInstanceListView.SelectedItems.Count];
			for(int idx = 0; idx < mInstanceListView.SelectedItems.Count; idx++)
			{
				theInstanceItems[idx] = (InstanceItem)mInstanceListView.SelectedItems[idx];
			}

			mSelectedInstances = theInstanceItems;
		}



	}



	/// <summary>
	/// mInstanceName supplies the noun that initalize puts into the dialog title and the list
	/// label.
	/// </summary>
	public class AgentSetting
	{
		public string mInstanceName;
		public string mObjectName;
	}

}
