/*
 * A fixed-size modal dialog that manages a policy's agents in two steps, hosted one at a time in a
 * panel. The first step is built from the policy, and Next copies its Clients into the second step
 * before showing it, while Back returns to the same first-step instance. Either step raising Done
 * closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using dratavo.arch.explorer;
using dratavo.arch.lang;
using dratavo.app.ui;
using Dratavo.CDPClientCore;
using dratavo.client;

namespace dratavo.client
{
	/// <summary>
	/// Summary description for PolicyManageClients.
	/// </summary>
	public class PolicyManageClients : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Panel pnlMain;
		private Dratavo.CDPClientCore.Policy mPolicy;
		/// <summary>
		/// Both step controls are created once and swapped in and out of pnlMain, so the same
		/// instances are reused on every Back and Next.
		/// </summary>
		private PolicyManageClientsStep1 mStep1Control;
		private PolicyManageClientsStep2 mStep2Control;
		private System.ComponentModel.Container components = null;

		public PolicyManageClients(Dratavo.CDPClientCore.Policy aPolicy)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			mPolicy = aPolicy;
			// Must follow the mPolicy assignment, since InitControls reads the policy's name and
			// passes the policy to the first step.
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
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code

        /// <summary>
        /// Sets the group caption and window title from CDPLang, logging any lookup failure instead
        /// of letting it escape the constructor.
        /// </summary>
        private void InitLang()
        {
            try
            {
                CDPLang l = CDPLang.GetCDPLang();
                groupBox1.Text = l.GetString("T1272", "Policy");
                Text = l.GetString("T1282", "Manage Agents");
            }
            catch (Exception e)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PolicyManageClients));
			this.lblTitle = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pnlMain = new System.Windows.Forms.Panel();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.Location = new System.Drawing.Point(24, 24);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(424, 16);
			this.lblTitle.TabIndex = 3;
			this.lblTitle.Text = "Policy Name";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lblTitle);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(496, 56);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Policy";
			// 
			// pnlMain
			// 
			this.pnlMain.Location = new System.Drawing.Point(0, 64);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new System.Drawing.Size(512, 432);
			this.pnlMain.TabIndex = 5;
			// 
			// PolicyManageClients
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(514, 496);
			this.Controls.Add(this.pnlMain);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PolicyManageClients";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Manage Agents";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        private void InitControls()
        {
            lblTitle.Text = mPolicy.Name;
            mStep1Control = new PolicyManageClientsStep1(mPolicy);
            mStep2Control = new PolicyManageClientsStep2();

            // cross over next
            mStep1Control.NextClicked += new EventHandler(mStep1Control_NextClicked);
            // both close form when done
            mStep1Control.Done += new EventHandler(ChildControl_Done);
            mStep2Control.Done += new EventHandler(ChildControl_Done);

            // Only step 1's Next and step 2's Back are wired, so the dialog moves between exactly
            // these two pages.
            mStep2Control.BackClicked += new EventHandler(mStep2Control_BackClicked);

            // The dialog opens on step 1.
            LoadStep1();
        }


		private void LoadStep1()
		{
			// Clearing removes the other step from the panel without disposing it, so it can be
			// shown again later.
			pnlMain.Controls.Clear();	
			pnlMain.Controls.Add(mStep1Control);
			mStep1Control.SetInitialFocus();			
		}

		private void LoadStep2()
		{
            pnlMain.Controls.Clear();				
            pnlMain.Controls.Add(mStep2Control);
			// Clients are copied from step 1 on every Next, so changes made in step 1 after going
			// Back reach step 2 the next time.
			mStep2Control.Clients = mStep1Control.Clients;
		    mStep2Control.SetInitialFocus();
        }

		private void ChildControl_Done(object sender, EventArgs e)
		{
			// Closing a form shown with ShowDialog hides it without disposing it; the caller in
			// PolicyControl disposes it after ShowDialog returns.
			Close();
		}

		#region mStep2Control event handlers
		private void mStep2Control_BackClicked(object sender, EventArgs e)
		{
			LoadStep1();
		}
		#endregion

		#region mStep1Control event handlers
		private void mStep1Control_NextClicked(object sender, EventArgs e)
		{
			LoadStep2();
		}
		#endregion
    }

}
