/*
 * A WinForms user control that lets the user move agents between two sorted, multi-select lists,
 * one for agents in a policy and one for agents outside it. It loads membership from the
 * connection returned by DratavoConnectionManager. Each move is recorded as a pending addition or
 * removal. Next is enabled only while those pending moves differ from the policy's membership as
 * the server reports it. The Next and Cancel buttons only raise the NextClicked and Done events,
 * and the host reads the result through Clients.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Dratavo.CDPClientCore;

namespace dratavo.client
{
	public class PolicyManageClientsStep1 : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ListBox lbInPolicy;
		private System.Windows.Forms.ListBox lbNotInPolicy;
		private System.Windows.Forms.Button btnLeftSelected;
		private System.Windows.Forms.Button btnRightAll;
		private System.Windows.Forms.Button btnRightSelected;
		private System.Windows.Forms.Button btnLeftAll;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnCancel;

		private Policy mPolicy;
		/// <summary>
		/// Names of agents moved into the policy during this session; RecordClientChange keeps a
		/// name out of this list and mClientsToRem at the same time.
		/// </summary>
		private ArrayList mClientsToAdd;
		private ArrayList mClientsToRem;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PolicyManageClientsStep1(Policy policy)
		{
			InitializeComponent();

			mPolicy = policy;
			mClientsToAdd = new ArrayList();
			mClientsToRem = new ArrayList();

			// InitControls loads the lists, so it must run after mPolicy is set, because
			// LoadClients reads its name.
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
			try
			{
				dratavo.arch.lang.CDPLang lang = dratavo.arch.lang.CDPLang.GetCDPLang();

				groupBox1.Text = lang.GetString("T1284","Assign Users to Policy");
				label2.Text = lang.GetString("T1285","Agents in Policy") + ":";
				label1.Text = lang.GetString("T1286","Agents Not in Policy") + ":";
				
				btnNext.Text = lang.GetString("T1287","&Next") + " >";
				btnCancel.Text = lang.GetString("T1156","&Cancel");
			}
			catch(Exception exc)
			{
				dratavo.app.ui.AppMonitor.getInstance().logException(exc);
			}
		}
	

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.btnLeftSelected = new System.Windows.Forms.Button();
			this.btnRightAll = new System.Windows.Forms.Button();
			this.btnRightSelected = new System.Windows.Forms.Button();
			this.btnLeftAll = new System.Windows.Forms.Button();
			this.lbNotInPolicy = new System.Windows.Forms.ListBox();
			this.lbInPolicy = new System.Windows.Forms.ListBox();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.btnLeftSelected);
			this.groupBox1.Controls.Add(this.btnRightAll);
			this.groupBox1.Controls.Add(this.btnRightSelected);
			this.groupBox1.Controls.Add(this.btnLeftAll);
			this.groupBox1.Controls.Add(this.lbNotInPolicy);
			this.groupBox1.Controls.Add(this.lbInPolicy);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size( 496, 368);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Assign Users to Policy";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(280, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(200, 16);
			this.label2.TabIndex = 12;
			this.label2.Text = "Agents in Policy:";
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(200, 16);
			this.label1.TabIndex = 11;
			this.label1.Text = "Agents Not in Policy:";
			// 
			// btnLeftSelected
			// 
			this.btnLeftSelected.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnLeftSelected.Location = new System.Drawing.Point(232, 128);
			this.btnLeftSelected.Name = "btnLeftSelected";
			this.btnLeftSelected.Size = new System.Drawing.Size(32, 23);
			this.btnLeftSelected.TabIndex = 10;
			this.btnLeftSelected.Text = "<";
			this.btnLeftSelected.Click += new System.EventHandler(this.btnLeftSelected_Click);
			// 
			// btnRightAll
			// 
			this.btnRightAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRightAll.Location = new System.Drawing.Point(232, 64);
			this.btnRightAll.Name = "btnRightAll";
			this.btnRightAll.Size = new System.Drawing.Size(32, 23);
			this.btnRightAll.TabIndex = 9;
			this.btnRightAll.Text = ">>";
			this.btnRightAll.Click += new System.EventHandler(this.btnRightAll_Click);
			// 
			// btnRightSelected
			// 
			this.btnRightSelected.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRightSelected.Location = new System.Drawing.Point(232, 96);
			this.btnRightSelected.Name = "btnRightSelected";
			this.btnRightSelected.Size = new System.Drawing.Size(32, 23);
			this.btnRightSelected.TabIndex = 7;
			this.btnRightSelected.Text = ">";
			this.btnRightSelected.Click += new System.EventHandler(this.btnRightSelected_Click);
			// 
			// btnLeftAll
			// 
			this.btnLeftAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnLeftAll.Location = new System.Drawing.Point(232, 160);
			this.btnLeftAll.Name = "btnLeftAll";
			this.btnLeftAll.Size = new System.Drawing.Size(32, 23);
			this.btnLeftAll.TabIndex = 8;
			this.btnLeftAll.Text = "<<";
			this.btnLeftAll.Click += new System.EventHandler(this.btnLeftAll_Click);
			// 
			// lbNotInPolicy
			// 
			this.lbNotInPolicy.Location = new System.Drawing.Point(16, 48);
			this.lbNotInPolicy.Name = "lbNotInPolicy";
			this.lbNotInPolicy.Size = new System.Drawing.Size(200, 303);
			this.lbNotInPolicy.TabIndex = 3;
			this.lbNotInPolicy.SelectedIndexChanged += new System.EventHandler(this.lbNotInPolicy_SelectedIndexChanged);
			// 
			// lbInPolicy
			// 
			this.lbInPolicy.Location = new System.Drawing.Point(280, 48);
			this.lbInPolicy.Name = "lbInPolicy";
			this.lbInPolicy.Size = new System.Drawing.Size(200, 303);
			this.lbInPolicy.TabIndex = 2;
			this.lbInPolicy.SelectedIndexChanged += new System.EventHandler(this.lbInPolicy_SelectedIndexChanged);
			// 
			// btnNext
			// 
			this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnNext.Location = new System.Drawing.Point(384, 392);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(112, 23);
			this.btnNext.TabIndex = 1;
			this.btnNext.Text = "&Next >";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(256, 392);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(112, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// PolicyManageClientsStep1
			// 
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.groupBox1);
			this.Name = "PolicyManageClientsStep1";
			this.Size = new System.Drawing.Size(512, 432);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void InitControls()
		{
			lbInPolicy.SelectionMode = SelectionMode.MultiExtended;
			lbInPolicy.Sorted = true;
			lbNotInPolicy.SelectionMode = SelectionMode.MultiExtended;
			lbNotInPolicy.Sorted = true;
			// Nothing has moved yet; only MoveSelected and MoveAll enable Next again.
			btnNext.Enabled = false;

			LoadClients();
			UpdateMoveButtonState();
		}

		public void SetInitialFocus()
		{
			lbInPolicy.Focus();
		}

		private void LoadClients()
		{
			lbInPolicy.BeginUpdate();
			lbNotInPolicy.BeginUpdate();

			lbInPolicy.Items.Clear();
			lbNotInPolicy.Items.Clear();

			dratavo.app.connection.DratavoClientConnection iConn = dratavo.app.connection.manager.DratavoConnectionManager.GetConnection();

			string[] clientNamesInPolicy = iConn.GetClientsForPolicy(mPolicy.Name);

			foreach (string client in clientNamesInPolicy)
			{
				lbInPolicy.Items.Add(client);

			}


			DratavoClient[] clientsInfo = iConn.GetClientInfo();
			foreach (DratavoClient client in clientsInfo)
			{
				// A client already in the right-hand list goes only there, so each name appears in
				// one list.
				if (!lbInPolicy.Items.Contains(client.Name))
				{
					lbNotInPolicy.Items.Add(client.Name);
				}
			}

			lbInPolicy.EndUpdate();
			lbNotInPolicy.EndUpdate();
		}

		private void UpdateMoveButtonState()
		{
			btnRightAll.Enabled = lbNotInPolicy.Items.Count > 0;
			btnLeftAll.Enabled = lbInPolicy.Items.Count > 0;

			// These depend on the current selection, so both selection handlers and every move
			// handler call this method again.
			btnRightSelected.Enabled = lbNotInPolicy.SelectedIndices.Count > 0;
			btnLeftSelected.Enabled = lbInPolicy.SelectedIndices.Count > 0;
		}

		private void lbInPolicy_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateMoveButtonState();
		}

		private void lbNotInPolicy_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateMoveButtonState();
		}

		private void btnRightSelected_Click(object sender, System.EventArgs e)
		{
			MoveSelected(lbNotInPolicy, lbInPolicy);			
			UpdateMoveButtonState();
		}

		private void btnLeftSelected_Click(object sender, System.EventArgs e)
		{
			MoveSelected(lbInPolicy, lbNotInPolicy);			
			UpdateMoveButtonState();
		}

		private void btnRightAll_Click(object sender, System.EventArgs e)
		{
			MoveAll(lbNotInPolicy, lbInPolicy);			
			UpdateMoveButtonState();
		}

		private void btnLeftAll_Click(object sender, System.EventArgs e)
		{
			MoveAll(lbInPolicy, lbNotInPolicy);
			UpdateMoveButtonState();
		}

		private void MoveSelected(System.Windows.Forms.ListBox lbFrom, System.Windows.Forms.ListBox lbTo)
		{
			ArrayList movedClients = new ArrayList();

			// The selected names are copied first, because removing items while walking
			// SelectedIndices would shift the remaining indices.
			foreach (int index in lbFrom.SelectedIndices)
			{
				movedClients.Add(lbFrom.Items[index].ToString());
			}

			foreach (string client in movedClients)
			{
				lbTo.Items.Add(client);
				lbFrom.Items.Remove(client);

				// A move out of lbNotInPolicy is an addition to the policy; any other move is a
				// removal.
				RecordClientChange(lbFrom == lbNotInPolicy, client);
			}

			// This queries the server again after every move, rather than trusting the local
			// lists.
			btnNext.Enabled = this.GetClientsToChange().Count > 0;
		}

		private void MoveAll(System.Windows.Forms.ListBox lbFrom, System.Windows.Forms.ListBox lbTo)
		{
			// The source list is cleared only after the loop, so the collection being enumerated
			// is never changed during it.
			foreach (string client in lbFrom.Items)
			{
				lbTo.Items.Add(client);

				RecordClientChange(lbFrom == lbNotInPolicy, client);
			}

			lbFrom.Items.Clear();

			btnNext.Enabled = this.GetClientsToChange().Count > 0;
		}

		private void RecordClientChange(bool addingToPolicy, string client)
		{
			// Moving an agent back cancels its earlier opposite move. For example, A moved right
			// gives add=[A]; moving A left then gives rem=[A], add=[].
			if (addingToPolicy)
			{
				mClientsToAdd.Add(client);

				if (mClientsToRem.Contains(client))
					mClientsToRem.Remove(client);
			}
			else
			{
				mClientsToRem.Add(client);								

				if (mClientsToAdd.Contains(client))
					mClientsToAdd.Remove(client);
			}

		}


		#region Events

		public event EventHandler NextClicked;

		public event EventHandler Done;

		/// <summary>
		/// Cancel raises Done without applying any recorded change.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			if (this.Done != null)
				this.Done(this, new EventArgs());
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			if (this.NextClicked != null)
				this.NextClicked(this, new EventArgs());		
		}

		/// <summary>
		/// Each item is a DictionaryEntry with the agent name as Key and the name of the policy it
		/// should end up in as Value.
		/// </summary>
		public ArrayList Clients
		{
			get
			{
				return this.GetClientsToChange();
			}
		}

		#endregion


		/// <summary>
		/// Compares pending moves with the server's current membership, so moves that cancel out
		/// produce nothing. For example, agent A, already in the policy, moved left and then right
		/// ends with add=[A]; because A is in clientsInPolicy, no entry is made.
		/// </summary>
		private ArrayList GetClientsToChange()
		{
			dratavo.app.connection.DratavoClientConnection iConn = dratavo.app.connection.manager.DratavoConnectionManager.GetConnection();

			Policy defaultPolicy = iConn.GetDefaultPolicy();
			string[] clientsInPolicy = iConn.GetClientsForPolicy(mPolicy.Name);

			ArrayList changedClients = new ArrayList();

			foreach (string client in mClientsToAdd)
			{
				// Only names not yet in the policy count as additions, and each is paired with
				// this policy's name.
				if (Array.IndexOf(clientsInPolicy, client) < 0)
					changedClients.Add(new DictionaryEntry(client, mPolicy.Name));
			}

			foreach (string client in mClientsToRem)
			{
				// A removal counts only if the server still lists the agent in this policy. The
				// agent is then paired with the default policy's name, not left without one.
				if (Array.IndexOf(clientsInPolicy, client) >= 0)
					changedClients.Add(new DictionaryEntry(client, defaultPolicy.Name));
			}

			return changedClients;
		}



	}
}
