using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using dratavo.arch.lang;
using dratavo.app.ui;
using dratavo.app.connection;
using dratavo.app.connection.manager;

namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// Modal dialog shown while the old versions of one application file are removed.
	/// </summary>
	public class TrimRevisionProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.Timer mTimer;
		private System.ComponentModel.IContainer components;

		private string mPath;

		public TrimRevisionProgress(string path)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mPath = path;
			lblFileName.Text = path;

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
				this.Text = lang.GetString("T1068","Remove Old Versions");
			}
			catch(Exception ex)
			{
				AppMonitor.getInstance().logException(ex);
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblFileName = new System.Windows.Forms.Label();
			this.mTimer = new System.Windows.Forms.Timer(this.components);
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.lblFileName);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(328, 88);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(296, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Removing old versions of:";
			// 
			// lblFileName
			// 
			this.lblFileName.Location = new System.Drawing.Point(16, 40);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(296, 32);
			this.lblFileName.TabIndex = 1;
			// 
			// mTimer
			// 
			this.mTimer.Tick += new System.EventHandler(this.mTimer_Tick);
			// 
			// TrimRevisionProgress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 104);
			this.ControlBox = false;
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TrimRevisionProgress";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Remove Old Versions";
			this.Load += new System.EventHandler(this.TrimRevisionProgress_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void TrimRevisionProgress_Load(object sender, System.EventArgs e)
		{
			mTimer.Enabled = true;
		}

		/// <summary>
		/// The timer fires once, after the form has loaded, so the trim runs with the dialog
		/// already shown. A failure is reported and the dialog closes either way.
		/// </summary>
		private void mTimer_Tick(object sender, System.EventArgs e)
		{
			mTimer.Enabled = false;
			Application.DoEvents();

			try
			{
				DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
				UIManager.DisplayErrorMessage(this, conn.TrimFileRevisions(mPath), mPath);
			}
			catch(Exception ex)
			{
				AppMonitor.getInstance().logException(ex);
			}

			this.Close();
		}
	}
}
