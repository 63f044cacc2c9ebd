namespace dratavo.apps.enterprise.search
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using dratavo.arch.lang;
	using dratavo.app.ui;

	/// <summary>
	/// Modal dialog that calls the handler once for each target, shows the message it gives back
	/// and advances the bar. It closes after the last target, on cancel, or when the handler
	/// returns true to stop (TrimRevEvent returns false so that every file is trimmed).
	/// </summary>
	public class ProgressDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.ProgressBar pbStatus;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timerGo;

		private ArrayList _targets;
		private ProgressDialogEventHandler _handler;
		private bool _cancel = false;

		public ProgressDialog(ArrayList targets, ProgressDialogEventHandler handler)
		{
			InitializeComponent();

			_targets = targets;
			_handler = handler;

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
			// ProgressDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(370, 126);
			this.ControlBox = false;
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Progress";
			this.Load += new System.EventHandler(this.ProgressDialog_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The timer defers the steps until after Load, so the form can show first.
		/// </summary>
		private void ProgressDialog_Load(object sender, System.EventArgs e)
		{
			timerGo.Enabled = true;
		} 

		#endregion

		private void timerGo_Tick(object sender, System.EventArgs e)
		{
			// Turned off at once because RunSteps must not be started again.
			timerGo.Enabled = false;
			RunSteps();
		} 

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.btnCancel.Enabled = false;
			this.btnCancel.Text = CDPLang.GetCDPLang().GetString("T1155", "Cancelling...");
			_cancel = true;
		} 

		/// <summary>
		/// Runs on the UI thread and stays responsive through DoEvents; a cancel is seen between
		/// two steps, so the step in progress always completes.
		/// </summary>
		private void RunSteps()
		{
			this.pbStatus.Value = 0;
			this.pbStatus.Maximum = _targets.Count;

			foreach (object target in _targets)
			{
				Application.DoEvents();
				if (_cancel)
				{
					this.DialogResult = DialogResult.Cancel;
					break;
				}

				string nextMessage;
				bool stop = _handler(target, out nextMessage);
				this.lblStatus.Text = nextMessage;
				this.pbStatus.Value += 1;

				if (stop)
				{
					break;
				}
			}

			Close();
		}
	}
}
