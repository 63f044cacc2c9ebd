using System;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using dratavo.arch.lang;
using dratavo.app.ui;

namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// Modal dialog shown while an AppNodeCollection loads its data on a worker thread. Cancel
	/// sets the event that LoadData checks; the dialog closes when the load has ended.
	/// </summary>
	public class LoadProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ProgressBar pbStatus;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Timer mTimer;
		private System.ComponentModel.IContainer components;

		private AppNodeCollection mNodes;
		private ManualResetEvent mCancel = new ManualResetEvent(false);
		private Thread mThread;

		public LoadProgress(AppNodeCollection nodes)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mNodes = nodes;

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
				btnCancel.Text = lang.GetString("T1156","&Cancel");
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
			this.pbStatus = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.mTimer = new System.Windows.Forms.Timer(this.components);
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.pbStatus);
			this.groupBox1.Controls.Add(this.btnCancel);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(328, 112);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(296, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Loading application backups...";
			// 
			// pbStatus
			// 
			this.pbStatus.Location = new System.Drawing.Point(16, 48);
			this.pbStatus.Name = "pbStatus";
			this.pbStatus.Size = new System.Drawing.Size(296, 12);
			this.pbStatus.TabIndex = 1;
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(240, 80);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// mTimer
			// 
			this.mTimer.Interval = 200;
			this.mTimer.Tick += new System.EventHandler(this.mTimer_Tick);
			// 
			// LoadProgress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 128);
			this.ControlBox = false;
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LoadProgress";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Loading";
			this.Load += new System.EventHandler(this.LoadProgress_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void LoadProgress_Load(object sender, System.EventArgs e)
		{
			mThread = new Thread(new ThreadStart(LoadData));
			mThread.IsBackground = true;
			mThread.Start();
			mTimer.Enabled = true;
		}

		/// <summary>
		/// Runs on the worker thread; an error is logged and the dialog still closes.
		/// </summary>
		private void LoadData()
		{
			try
			{
				mNodes.LoadData(mCancel);
			}
			catch(Exception ex)
			{
				AppMonitor.getInstance().logException(ex);
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.btnCancel.Text = CDPLang.GetCDPLang().GetString("T1155","Cancelling...");
			this.btnCancel.Enabled = false;
			mCancel.Set();
		}

		/// <summary>
		/// The bar only shows that the load is still running; it wraps round until the worker
		/// thread has ended. LoadData clears LoadDataCancelled when it starts, so a cancel is
		/// recorded here, after it has returned.
		/// </summary>
		private void mTimer_Tick(object sender, System.EventArgs e)
		{
			if(mThread.IsAlive)
			{
				pbStatus.Value = (pbStatus.Value + 10) % (pbStatus.Maximum + 10);
				return;
			}

			mTimer.Enabled = false;
			if(mCancel.WaitOne(0, false))
			{
				mNodes.LoadDataCancelled = true;
				this.DialogResult = DialogResult.Cancel;
			}
			this.Close();
		}
	}
}
