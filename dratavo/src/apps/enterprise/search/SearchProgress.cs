/*
 * Shows a progress dialog that runs an ISearchLogic search on a thread-pool thread while a
 * progress bar cycles on the UI thread. Load queues RunSearch and starts a timer; the first tick
 * enters a loop that steps the bar until _done is set. When the worker finishes, it marshals
 * CloseForm back to the UI thread. Cancel sets the shared ManualResetEvent that the search polls.
 */
namespace dratavo.apps.enterprise.search
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Threading;

	using dratavo.arch.lang;
	using dratavo.app.ui;

	public class SearchProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.ProgressBar pbStatus;
		private System.ComponentModel.IContainer components;

		private bool _done = false;
		private ISearchLogic _searchLogic;
		/// <summary>
		/// Shared by the Cancel button (UI thread) and the search (worker thread); it is reset on
		/// Load before the search is queued.
		/// </summary>
		private ManualResetEvent _cancelOperation = new ManualResetEvent(false);
		private DoneCallback _closeForm;
		private System.Windows.Forms.Timer timerGo;

		public SearchProgress(ISearchLogic searchLogic)
		{
			InitializeComponent();

			_searchLogic = searchLogic;
			lblStatus.Text = _searchLogic.Name;
			_closeForm = new DoneCallback(CloseForm);

			InitLang();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Initializations

		private void InitLang()
		{
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();

				this.btnCancel.Text = lang.GetString("T1156", "&Cancel");
				this.Text = lang.GetString("T1442", "Search Progress");
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.pbStatus = new System.Windows.Forms.ProgressBar();
			this.timerGo = new System.Windows.Forms.Timer(this.components);
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnCancel);
			this.groupBox1.Controls.Add(this.lblStatus);
			this.groupBox1.Controls.Add(this.pbStatus);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(352, 112);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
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
			// SearchProgress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(370, 126);
			this.ControlBox = false;
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SearchProgress";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Search Progress";
			this.Load += new System.EventHandler(this.SearchProgress_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void SearchProgress_Load(object sender, System.EventArgs e)
		{
			_cancelOperation.Reset();
			WaitCallback doSearch = new WaitCallback(RunSearch);
			ThreadPool.QueueUserWorkItem(doSearch, _searchLogic);

			timerGo.Enabled = true;
		} 

		#endregion

		private void timerGo_Tick(object sender, System.EventArgs e)
		{
			// The timer switches itself off, so the animation loop is entered only once, from
			// inside this Tick handler.
			timerGo.Enabled = false;
			MoveProgressBar();
		} 

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.btnCancel.Enabled = false;
			this.btnCancel.Text = CDPLang.GetCDPLang().GetString("T1155", "Cancelling...");
			// Sets both the logic's Cancelled flag and the event the search polls.
			_searchLogic.Cancelled = true;
			_cancelOperation.Set(); 
		} 

		/// <summary>
		/// Runs on a thread-pool thread. Clear always runs first, and Search is skipped if cancel
		/// was already pressed. CloseForm is reached even after an exception, so the dialog always
		/// closes.
		/// </summary>
		private void RunSearch(object param)
		{
			ISearchLogic searchLogic = (ISearchLogic)param;

			try
			{
				searchLogic.Clear();

				if (!_cancelOperation.WaitOne(0, false))
				{
					searchLogic.Search(_cancelOperation);
				}
			}
			catch (Exception e)
			{
				searchLogic.ErrorOccurred = true;
				AppMonitor.getInstance().logException(e);
			}

			CloseForm();
		}

		private void CloseForm()
		{
			// From the worker thread this queues the call onto the UI thread; on the UI thread it
			// sets _done, which ends MoveProgressBar's loop, and then closes the form.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(_closeForm);
			}
			else
			{
				_done = true;
				Close();
			}
		}

		private void MoveProgressBar()
		{
			// DoEvents lets the queued CloseForm run and set _done. With the default 0 to 100
			// range and 30 ms sleeps, one sweep of the bar takes about 3 seconds before wrapping
			// to Minimum.
			while (!_done)
			{
				this.pbStatus.Value += 1;

				if (this.pbStatus.Value == this.pbStatus.Maximum)
				{
					this.pbStatus.Value = this.pbStatus.Minimum;
				}

				Thread.Sleep(30);
				Application.DoEvents();
			}
		}

		private delegate void DoneCallback();
	}
}
