/*
 * Shows a progress dialog that runs a report's Build on a thread-pool thread and closes itself
 * when the build ends. Load resets the shared cancel event, queues RunReport, and starts a timer
 * whose first tick runs a bar-animation loop on the UI thread. That loop pumps messages until
 * _done is set. The Cancel button flags the report and signals the event that Build polls.
 * CloseForm is marshalled back to the UI thread with BeginInvoke.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using dratavo.arch.lang;

namespace dratavo.apps.enterprise.reporting
{
	/// <summary>
	/// Progress dialog shown while a report is being built.
	/// </summary>
	public class ReportProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.ProgressBar pbStatus;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timerGo;
		private IReport _report;
		private DoneCallback _closeForm;
		private System.Windows.Forms.Label lblMessage;
		private bool _done = false;
		/// <summary>
		/// Shared between the UI thread, which sets it, and the worker thread, which passes it to
		/// Build for polling.
		/// </summary>
		private ManualResetEvent _cancelOperation = new ManualResetEvent(false);

		public ReportProgress(IReport report)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			_report = report;
			lblStatus.Text = _report.Name;

			//gets called when the Report finishes
			_closeForm = new DoneCallback(this.CloseForm);

			//initialize languages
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
		#region InitLanguage
		private void InitLang()
		{
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();
				this.btnCancel.Text = lang.GetString("T1156", "&Cancel");
				this.lblMessage.Text = lang.GetString("T1351", "This could take a minute or two.");
				this.Text = lang.GetString("T1352", "Report Progress");
			}
			catch ( Exception ex ) 
			{
				dratavo.app.ui.AppMonitor.getInstance().logException(ex);
			}
		}
		#endregion


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.pbStatus = new System.Windows.Forms.ProgressBar();
			this.timerGo = new System.Windows.Forms.Timer(this.components);
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lblMessage);
			this.groupBox1.Controls.Add(this.btnCancel);
			this.groupBox1.Controls.Add(this.lblStatus);
			this.groupBox1.Controls.Add(this.pbStatus);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(352, 112);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(16, 80);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(216, 23);
			this.lblMessage.TabIndex = 3;
			this.lblMessage.Text = "This could take a minute or two.";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancel.Location = new System.Drawing.Point(240, 80);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(96, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(16, 48);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(320, 23);
			this.lblStatus.TabIndex = 1;
			// 
			// pbStatus
			// 
			this.pbStatus.Location = new System.Drawing.Point(16, 24);
			this.pbStatus.Name = "pbStatus";
			this.pbStatus.Size = new System.Drawing.Size(320, 12);
			this.pbStatus.TabIndex = 0;
			// 
			// timerGo
			// 
			this.timerGo.Tick += new System.EventHandler(this.timerGo_Tick);
			// 
			// ReportProgress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(370, 126);
			this.ControlBox = false;
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReportProgress";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Report Progress";
			this.Load += new System.EventHandler(this.ReportProgress_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void ReportProgress_Load(object sender, System.EventArgs e)
		{
			_cancelOperation.Reset();

			//launch thread to run report
			WaitCallback runReportDelegate = new WaitCallback(this.RunReport);
			// The report is passed as the work-item state and cast back in RunReport.
			ThreadPool.QueueUserWorkItem(runReportDelegate,_report);

			// update progress bar
			this.timerGo.Enabled = true;
		}

		#region Events
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			btnCancel.Enabled = false;
			btnCancel.Text = CDPLang.GetCDPLang().GetString("T1155","Cancelling...");
			// Cancelled is set before the event is signalled, so code that wakes on the event
			// already sees the flag.
			_report.Cancelled = true;
			_cancelOperation.Set();
		}
		#endregion

		#region Threaded methods
		private void RunReport(object param)
		{
			IReport report = (IReport)param;

			try
			{
				//if the user didn't cancel before the report started, run it
				if ( !_cancelOperation.WaitOne(0,false) )
					report.Build(_cancelOperation);
			}
			catch ( Exception ex )
			{
				// A failed build is flagged on the report and logged instead of escaping the
				// worker thread; the form still closes.
				report.ErrorOccurred = true;
				dratavo.app.ui.AppMonitor.getInstance().logException(ex);
			}

			// Called on every path, so the dialog always closes once the worker ends.
			this.CloseForm();
		}
		#endregion

		#region Thread Safe Methods
		private delegate void DoneCallback();
		private void CloseForm()
		{
			// the following 2 lines are required for thread safe exit from a WinForm
			if (this.InvokeRequired)
   			{ 
				// Queues this same method onto the UI thread, and the return keeps the worker
				// thread from touching the form.
				this.BeginInvoke(_closeForm); 
				return; 
			}

			//terminate the progress bar lopp
			_done = true;

			//close the diaglog
			this.Close();
		}

		/// <summary>
		/// Runs on the UI thread, wrapping the bar back to Minimum when it reaches Maximum.
		/// DoEvents keeps dispatching messages, including the Cancel click and the queued CloseForm
		/// that sets _done and ends the loop.
		/// </summary>
		private void MoveProgressBar()
		{
			while ( !_done )
			{
				this.pbStatus.Value += 1;
				if ( this.pbStatus.Value == this.pbStatus.Maximum )
					this.pbStatus.Value = this.pbStatus.Minimum;
				Thread.Sleep(30);
				Application.DoEvents();
			}
		}
		#endregion
		private void timerGo_Tick(object sender, System.EventArgs e)
		{
			// The timer is disabled first so the blocking loop is entered only once.
			timerGo.Enabled = false;

			MoveProgressBar();
		}
	}
}
