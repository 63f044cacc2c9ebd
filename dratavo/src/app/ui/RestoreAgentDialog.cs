/*
 * Confirmation dialog for restoring every backed-up file of the local agent. The constructor
 * builds the controls, puts localized text on them, then looks up the local client name over a
 * connection and enables Restore only if that lookup succeeds. Restore disables itself, hands off
 * to RestoreCommand.restoreAll and closes the form, while Cancel just closes it. Exceptions are
 * logged through AppMonitor, not shown to the user.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.arch.lang;
using dratavo.app.ui;
using dratavo.arch;


namespace dratavo.app.ui
{
	public class RestoreAgentDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label mAgentLabel;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.PictureBox mFolderPictureBox;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Button mRestoreButton;
		private System.Windows.Forms.Label mWarningLabel;

	
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public RestoreAgentDialog ()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must follow InitializeComponent: both methods read the control fields, which are
			// null until InitializeComponent creates them.
			InitLang();
			InitControls();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Overwrites the text set in InitializeComponent with localized strings, each looked up by
		/// key with an English default. If a lookup throws, the controls not yet reached keep their
		/// earlier text and the exception is logged.
		/// </summary>
		private void InitLang()
		{
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();
				this.mWarningLabel.Text = lang.GetString("T1717",
					"WARNING: This will restore all files that have been backed up for this agent. Existing versions of files will be overwritten without warning.");
				this.groupBox1.Text = lang.GetString("T1189", "Restore");
				this.label6.Text = lang.GetString("T1141", "Agent") + ":";
				this.mCancelButton.Text = lang.GetString("T1156", "&Cancel");
				this.mRestoreButton.Text = lang.GetString("T1500","&Restore");
				this.Text = lang.GetString("T1718","Restore Agent");
			}
			catch (Exception u)
			{
				AppMonitor.getInstance().logException(u);
			}
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RestoreAgentDialog));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.mWarningLabel = new System.Windows.Forms.Label();
			this.mAgentLabel = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.mFolderPictureBox = new System.Windows.Forms.PictureBox();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mRestoreButton = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.groupBox1.Controls.Add(this.mWarningLabel);
			this.groupBox1.Controls.Add(this.mAgentLabel);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.mFolderPictureBox);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(9, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(519, 136);
			this.groupBox1.TabIndex = 23;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Restore";
			// 
			// mWarningLabel
			// 
			this.mWarningLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mWarningLabel.Location = new System.Drawing.Point(64, 48);
			this.mWarningLabel.Name = "mWarningLabel";
			this.mWarningLabel.Size = new System.Drawing.Size(440, 80);
			this.mWarningLabel.TabIndex = 23;
			// 
			// mAgentLabel
			// 
			this.mAgentLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAgentLabel.Location = new System.Drawing.Point(184, 16);
			this.mAgentLabel.Name = "mAgentLabel";
			this.mAgentLabel.Size = new System.Drawing.Size(320, 23);
			this.mAgentLabel.TabIndex = 19;
			// 
			// label6
			// 
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label6.Location = new System.Drawing.Point(64, 16);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(112, 23);
			this.label6.TabIndex = 18;
			this.label6.Text = "Agent:";
			// 
			// mFolderPictureBox
			// 
			this.mFolderPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("mFolderPictureBox.Image")));
			this.mFolderPictureBox.Location = new System.Drawing.Point(16, 24);
			this.mFolderPictureBox.Name = "mFolderPictureBox";
			this.mFolderPictureBox.Size = new System.Drawing.Size(32, 32);
			this.mFolderPictureBox.TabIndex = 1;
			this.mFolderPictureBox.TabStop = false;
			// 
			// mCancelButton
			// 
			this.mCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(432, 152);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(96, 23);
			this.mCancelButton.TabIndex = 25;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mRestoreButton
			// 
			this.mRestoreButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mRestoreButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mRestoreButton.Enabled = false;
			this.mRestoreButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRestoreButton.Location = new System.Drawing.Point(328, 152);
			this.mRestoreButton.Name = "mRestoreButton";
			this.mRestoreButton.Size = new System.Drawing.Size(96, 23);
			this.mRestoreButton.TabIndex = 24;
			this.mRestoreButton.Text = "&Restore";
			this.mRestoreButton.Click += new System.EventHandler(this.mRestoreButton_Click);
			// 
			// RestoreAgentDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(538, 184);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mRestoreButton);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RestoreAgentDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Restore Agent";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// mRestoreButton starts disabled in InitializeComponent and is enabled only when every
		/// step here succeeds, so a failed connection or name lookup leaves the dialog able only to
		/// cancel.
		/// </summary>
		private void InitControls()
		{
			try
			{
				DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
				mAgentLabel.Text = conn.GetLocalClientName();
				DratavoConnectionManager.CloseConnection(conn);
				mRestoreButton.Enabled = true;
			}
			catch (Exception u)
			{
				AppMonitor.getInstance().logException(u);
			}
		}

		private void mRestoreButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Disabled before the restore starts so a repeated click cannot launch a second
				// one. If restoreAll throws, the form stays open with the button disabled.
				mRestoreButton.Enabled = false;
				RestoreCommand.restoreAll();
				this.Close();		
			}
			catch (Exception u)
			{
				AppMonitor.getInstance().logException(u);
			}
		}

		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

	}
}
