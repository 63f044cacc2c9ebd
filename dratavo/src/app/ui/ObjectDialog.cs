using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;

namespace dratavo.app.ui
{
	/// <summary>
	/// Dialog that lists the objects of a configured server instance (databases, storage
	/// groups...) that are not yet protected and appends the chosen ones to the instance. Call
	/// initalize before showing it.
	/// </summary>
	public class ObjectDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Button mAddButton;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label mObjectLabel;
		private System.Windows.Forms.ListView mObjectListView;
		private System.ComponentModel.Container components = null;

		private ApplicationBackupItem mApplicationBackupItem;
		private BackupInstance mBackupInstance;


		public ObjectDialog()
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
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.panel4 = new System.Windows.Forms.Panel();
			this.panel5 = new System.Windows.Forms.Panel();
			this.mAddButton = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.panel6 = new System.Windows.Forms.Panel();
			this.mObjectListView = new System.Windows.Forms.ListView();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mObjectLabel = new System.Windows.Forms.Label();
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
			this.panel5.Controls.Add(this.mAddButton);
			this.panel5.Controls.Add(this.panel3);
			this.panel5.Controls.Add(this.mCancelButton);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel5.DockPadding.All = 5;
			this.panel5.Location = new System.Drawing.Point(10, 218);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(326, 38);
			this.panel5.TabIndex = 41;
			// 
			// mAddButton
			// 
			this.mAddButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.mAddButton.Enabled = false;
			this.mAddButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAddButton.Location = new System.Drawing.Point(121, 5);
			this.mAddButton.Name = "mAddButton";
			this.mAddButton.Size = new System.Drawing.Size(96, 28);
			this.mAddButton.TabIndex = 6;
			this.mAddButton.Text = "Add";
			this.mAddButton.Click += new System.EventHandler(this.mAddButton_Click);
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
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// panel6
			// 
			this.panel6.BackColor = System.Drawing.SystemColors.Control;
			this.panel6.Controls.Add(this.mObjectListView);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel6.DockPadding.All = 5;
			this.panel6.Location = new System.Drawing.Point(10, 42);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(326, 176);
			this.panel6.TabIndex = 37;
			// 
			// mObjectListView
			// 
			this.mObjectListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mObjectListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								 this.columnHeader1});
			this.mObjectListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mObjectListView.FullRowSelect = true;
			this.mObjectListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mObjectListView.HideSelection = false;
			this.mObjectListView.Location = new System.Drawing.Point(5, 5);
			this.mObjectListView.Name = "mObjectListView";
			this.mObjectListView.Size = new System.Drawing.Size(316, 166);
			this.mObjectListView.TabIndex = 0;
			this.mObjectListView.View = System.Windows.Forms.View.Details;
			this.mObjectListView.SelectedIndexChanged += new System.EventHandler(this.mObjectListView_SelectedIndexChanged);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.mObjectLabel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.DockPadding.All = 5;
			this.panel1.Location = new System.Drawing.Point(10, 10);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(326, 32);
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
			this.mObjectLabel.Size = new System.Drawing.Size(316, 22);
			this.mObjectLabel.TabIndex = 27;
			this.mObjectLabel.Text = "Add Item";
			this.mObjectLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ObjectDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(346, 264);
			this.Controls.Add(this.panel4);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ObjectDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add";
			this.panel4.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.panel6.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void mAddButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Appends the selected objects to the instance given to initalize, which is part of the
		/// item's configuration, and returns the item. New objects get no backup type and a
		/// default schedule until the schedule dialog sets them.
		/// </summary>
		public ApplicationBackupItem getApplication()
		{
			ArrayList allObjectList = new ArrayList();
			if(mBackupInstance.Objects != null)
			{
				allObjectList.AddRange(mBackupInstance.Objects);
			}

			foreach(ListViewItem item in mObjectListView.SelectedItems)
			{
				allObjectList.Add(new BackupObject((ObjectName)item.Tag, DataBackupType.None, new ScheduleInterval()));
			}

			mBackupInstance.Objects = (BackupObject[])allObjectList.ToArray(typeof(BackupObject));

			return (mApplicationBackupItem);
		}

		/// <summary>
		/// Must run before getApplication. The object name is used as a singular noun, e.g.
		/// "Add Database" and "Available Databases".
		/// </summary>
		public void initalize(ApplicationBackupItem aAppBackupItem, BackupInstance aBackupInstance)
		{
			mApplicationBackupItem = aAppBackupItem;
			mBackupInstance = aBackupInstance;

			AgentSetting theAgentSettings = AppBackupCommand.getAgentSettings(aAppBackupItem);
			this.Text = "Add " + theAgentSettings.mObjectName;
			mObjectLabel.Text = "Available " + theAgentSettings.mObjectName + "s";
			setupObjects();
		}


		/// <summary>
		/// Lists the objects the instance offers with its stored credentials, leaving out those
		/// already configured (same ObName.Id).
		/// </summary>
		private void setupObjects()
		{
			IBackupServerApplication backupApp = (IBackupServerApplication)mApplicationBackupItem.BackupApplication;

			ObjectName[] availableObjects = backupApp.GetBackupObjectNames(mBackupInstance.ObName, mBackupInstance.Authentication, null, false);
			for(int idx = 0; idx < availableObjects.Length; idx++)
			{
				if(!isConfigured(availableObjects[idx].Id))
				{
					ListViewItem item = new ListViewItem(availableObjects[idx].Name);
					item.Tag = availableObjects[idx];
					mObjectListView.Items.Add(item);
				}
			}
		}

		private bool isConfigured(string aObjectID)
		{
			if(mBackupInstance.Objects != null)
			{
				for(int idx = 0; idx < mBackupInstance.Objects.Length; idx++)
				{
					if(mBackupInstance.Objects[idx].ObName.Id.Equals(aObjectID))
					{
						return true;
					}
				}
			}
			return false;
		}

		private void mObjectListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			mAddButton.Enabled = mObjectListView.SelectedItems.Count > 0;
		}
	}
}
