/*
 * Second wizard step that commits client-to-policy assignments. Setting Clients fills a preview
 * list, and Continue applies each assignment through the connection while two progress bars track
 * the overall count and the current client. The work runs on the UI thread and calls
 * Application.DoEvents, so a Stop click can set mStop, which is checked between clients and inside
 * the progress callback. Back, Cancel and Finish only raise the BackClicked or Done events, and
 * the hosting wizard decides what follows.
 */
namespace dratavo.client
{
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Drawing;
    using System.Data;
    using System.Windows.Forms;
    using dratavo.arch.lang;
    using dratavo.app.connection;
    using dratavo.app.connection.manager;
    using dratavo.app.ui;

	/// <summary>
	/// Summary description for PolicyManageClientsStep2.
	/// </summary>
	public class PolicyManageClientsStep2 : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnContinue;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView lvChanges;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btnFinish;
		private System.Windows.Forms.ProgressBar pbOverall;
		private System.Windows.Forms.Label lblStatusClient;
		private System.Windows.Forms.Label lblStatusOverall;
		private System.Windows.Forms.ProgressBar pbClient;
		/// <summary>
		/// Holds DictionaryEntry items whose key is the client ID and whose value is the policy ID;
		/// FillListView and CommitChanges both cast every element that way.
		/// </summary>
		private ArrayList mClients;
		private System.Windows.Forms.Button btnStop;
		/// <summary>
		/// Set by the Stop button during a commit and reset at the start of each Continue;
		/// CommitChanges and OnProgressEvent read it to abandon the run.
		/// </summary>
		private bool mStop = false;

		public event EventHandler BackClicked;
		public event EventHandler Done;

		public ArrayList Clients
		{
			get { return mClients; }
			set 
			{ 
				mClients = value;
				FillListView();
			}
		}

		public PolicyManageClientsStep2()
		{
			InitializeComponent();
			// InitLang runs after InitControls, so the status labels end up showing the translated
			// placeholder text instead of the empty text InitControls set.
			InitControls();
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
			// A failure here is only logged, and any controls not yet reached keep their designer
			// text.
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();
				this.btnCancel.Text = lang.GetString("T1156", "&Cancel");
				this.btnContinue.Text = lang.GetString("T1289", "C&ontinue");
				this.groupBox1.Text = lang.GetString("T1290", "Commit Chnages");
				this.lblStatusClient.Text = lang.GetString("T1291", "Status message");
				this.lblStatusOverall.Text = lang.GetString("T1291", "Status message");
				this.label1.Text = lang.GetString("T1292", "The following agent policy changes will be made. This may take a minute.");
				this.btnStop.Text = lang.GetString("T1293", "&Stop");
				this.btnBack.Text = "< " + lang.GetString("T1294", "&Back");
				this.btnFinish.Text = lang.GetString("T1295", "&Finish");
			}
			catch(Exception ex)
			{
				AppMonitor.getInstance().logException(ex);
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PolicyManageClientsStep2));
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnContinue = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblStatusClient = new System.Windows.Forms.Label();
			this.lblStatusOverall = new System.Windows.Forms.Label();
			this.pbClient = new System.Windows.Forms.ProgressBar();
			this.pbOverall = new System.Windows.Forms.ProgressBar();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lvChanges = new System.Windows.Forms.ListView();
			this.label1 = new System.Windows.Forms.Label();
			this.btnStop = new System.Windows.Forms.Button();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnFinish = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(152, 392);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(112, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnContinue
			// 
			this.btnContinue.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnContinue.Location = new System.Drawing.Point(392, 392);
			this.btnContinue.Name = "btnContinue";
			this.btnContinue.Size = new System.Drawing.Size(112, 23);
			this.btnContinue.TabIndex = 4;
			this.btnContinue.Text = "C&ontinue";
			this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lblStatusClient);
			this.groupBox1.Controls.Add(this.lblStatusOverall);
			this.groupBox1.Controls.Add(this.pbClient);
			this.groupBox1.Controls.Add(this.pbOverall);
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.lvChanges);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.btnStop);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(496, 368);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Commit Chnages";
			// 
			// lblStatusClient
			// 
			this.lblStatusClient.Location = new System.Drawing.Point(80, 280);
			this.lblStatusClient.Name = "lblStatusClient";
			this.lblStatusClient.Size = new System.Drawing.Size(328, 16);
			this.lblStatusClient.TabIndex = 6;
			this.lblStatusClient.Text = "Status message";
			// 
			// lblStatusOverall
			// 
			this.lblStatusOverall.Location = new System.Drawing.Point(80, 224);
			this.lblStatusOverall.Name = "lblStatusOverall";
			this.lblStatusOverall.Size = new System.Drawing.Size(328, 16);
			this.lblStatusOverall.TabIndex = 5;
			this.lblStatusOverall.Text = "Status message";
			// 
			// pbClient
			// 
			this.pbClient.Location = new System.Drawing.Point(80, 304);
			this.pbClient.Name = "pbClient";
			this.pbClient.Size = new System.Drawing.Size(328, 12);
			this.pbClient.TabIndex = 4;
			// 
			// pbOverall
			// 
			this.pbOverall.Location = new System.Drawing.Point(80, 248);
			this.pbOverall.Name = "pbOverall";
			this.pbOverall.Size = new System.Drawing.Size(328, 12);
			this.pbOverall.TabIndex = 3;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(24, 32);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// lvChanges
			// 
			this.lvChanges.Location = new System.Drawing.Point(80, 88);
			this.lvChanges.Name = "lvChanges";
			this.lvChanges.Size = new System.Drawing.Size(328, 120);
			this.lvChanges.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(80, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(328, 40);
			this.label1.TabIndex = 0;
			this.label1.Text = "The following agent policy changes will be made. This may take a minute.";
			// 
			// btnStop
			// 
			this.btnStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnStop.Location = new System.Drawing.Point(304, 328);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(104, 23);
			this.btnStop.TabIndex = 8;
			this.btnStop.Text = "&Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// btnBack
			// 
			this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBack.Location = new System.Drawing.Point(272, 392);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(112, 23);
			this.btnBack.TabIndex = 6;
			this.btnBack.Text = "< &Back";
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnFinish
			// 
			this.btnFinish.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnFinish.Location = new System.Drawing.Point(32, 392);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new System.Drawing.Size(112, 23);
			this.btnFinish.TabIndex = 7;
			this.btnFinish.Text = "&Finish";
			this.btnFinish.Visible = false;
			this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
			// 
			// PolicyManageClientsStep2
			// 
			this.Controls.Add(this.btnFinish);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnContinue);
			this.Controls.Add(this.groupBox1);
			this.Name = "PolicyManageClientsStep2";
			this.Size = new System.Drawing.Size(512, 432);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/* ---------------------- METHODS -------------------------------- */

		// UI events -------------------------------------------------------

		private void InitControls()
		{
			// List View
			this.lvChanges.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.lvChanges.SmallImageList = DratavoIcons.Items.mImageList;
			this.lvChanges.View = View.Details;
			this.lvChanges.Columns.Add(CDPLang.GetCDPLang().GetString("T1141", "Agent"),
				150, HorizontalAlignment.Left);
			this.lvChanges.Columns.Add(CDPLang.GetCDPLang().GetString("T1296", "Will be assigned to Policy"),
				150, HorizontalAlignment.Left);

			// init ui
			this.lblStatusOverall.Text = String.Empty;
			this.lblStatusClient.Text = String.Empty;
			this.btnFinish.Visible = false;
			// Stop stays disabled until Continue starts a commit, and Finish stays hidden until a
			// commit completes without being stopped.
			this.btnStop.Enabled = false;
			mStop = false;
		}

		private void FillListView()
		{
			this.lvChanges.BeginUpdate();
			this.lvChanges.Items.Clear();
			foreach(DictionaryEntry entry in mClients)
			{
				string[] aList = new string[2];
				aList[0] = entry.Key.ToString();
				aList[1] = entry.Value.ToString();
				ListViewItem aListItem = new ListViewItem(aList, 9);
				this.lvChanges.Items.Add(aListItem);
			}
			this.lvChanges.EndUpdate();
		}

		public void SetInitialFocus()
		{
			btnContinue.Focus();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			if (Done != null)
				Done(this, new System.EventArgs());
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			if (BackClicked != null)
				BackClicked(this, new System.EventArgs());
		}

		private void btnContinue_Click(object sender, System.EventArgs e)
		{
			// The whole commit runs synchronously inside this handler. A stopped run restores
			// Back, Cancel and Continue so the user can retry or leave; a completed run moves
			// Finish into Continue's place and leaves Back and Cancel disabled.
			using (new DratavoCursor(Cursors.WaitCursor))
			{
				btnStop.Enabled = true;
				btnBack.Enabled = false;
				btnCancel.Enabled = false;
				btnContinue.Enabled = false;
				mStop = false;
				CommitChanges();
				btnStop.Enabled = false;
				if(mStop)
				{
					btnBack.Enabled = true;
					btnCancel.Enabled = true;
					btnContinue.Enabled = true;
				}
				else
				{
					btnContinue.Visible = false;
					btnFinish.Location = btnContinue.Location;
					btnFinish.Visible = true;
				}
			}
		}

		private void btnFinish_Click(object sender, System.EventArgs e)
		{
			if (Done != null)
				Done(this, new System.EventArgs());
		}

		// Methods ---------------------------------------------------------

		private void CommitChanges()
		{
			BackupRootDeleteEventHandler aProgressCB = new BackupRootDeleteEventHandler(OnProgressEvent);
			DratavoClientConnection aConnection = DratavoConnectionManager.GetConnection();
			aConnection.GetDefaultPolicy();
			// Overall progress counts clients: with three entries the maximum is 3, and the bar
			// advances by one after each client finishes.
			this.pbOverall.Maximum = mClients.Count;
			this.pbOverall.Value = 0;
			foreach(DictionaryEntry entry in mClients)
			{
				string aClientID = entry.Key.ToString();
				string aPolicyID = entry.Value.ToString();
				this.pbClient.Value = 0;
				this.lblStatusOverall.Text =
					CDPLang.GetCDPLang().GetString("T1141", "Agent") + ": " + aClientID;
				// DoEvents lets a pending Stop click run before the next update starts; a stop
				// leaves both bars and the overall label as they were.
				System.Windows.Forms.Application.DoEvents();
				if(mStop)
					return;
				aConnection.UpdateClientPolicy(aClientID, aPolicyID, true, aProgressCB);
				if(mStop)
					return;
				this.pbClient.Value = 100;
				this.pbOverall.Value += 1;
			}
			this.lblStatusOverall.Text =
				CDPLang.GetCDPLang().GetString("T1288", "Update completed");
			this.lblStatusClient.Text = String.Empty;
		}

		/// <summary>
		/// File events clear the client label, and Error events show the message for the error code
		/// carried in totalCount; both return before the stop check. Returning true asks the caller
		/// to stop, and all other events show the path and a percentage.
		/// </summary>
		bool OnProgressEvent(CDPResource cdpResource, string path, int currentCount, int totalCount)
		{
			switch(cdpResource)
			{
				case CDPResource.File:
					this.lblStatusClient.Text = String.Empty;
					return false;
				case CDPResource.Error:
					this.lblStatusClient.Text = UIManager.GetErrorMessage((Dratavo.CDPClientCore.DratavoErrorCode) totalCount, path);
					return false;
			}
			if(mStop)
				return true;
			
			this.lblStatusClient.Text = path;
			int percent = 0;
			// Rounded share of the total: 3 of 8 is 37.5, which Math.Round's default round-to-even
			// makes 38. With no total, the bar creeps forward one step per event and wraps from 99
			// to 0.
			if (totalCount != 0)
				percent = (int) System.Math.Round(((double) currentCount / (double) totalCount) * 100.0, 0);
			else
				percent = (pbClient.Value + 1) % 100;
			if(percent > 100)
				percent = 100;
			this.pbClient.Value = percent;
			System.Windows.Forms.Application.DoEvents();
			return false;
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			mStop = true;
		}
    }
}
