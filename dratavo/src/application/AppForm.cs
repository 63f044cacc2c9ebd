/*
 * AppForm is an abstract window that shows one screen at a time inside a docked main panel. Screen
 * changes and notifications can be requested from any thread: the public set...Control and
 * notifyViews methods pass a byte code through Invoke, so setControlDelegate and
 * setUINotifyDelegate always run on the form's UI thread. setControlDelegate maps each code to a
 * control and chooses a fixed dialog or a resizable frame. start must follow construction, because
 * it creates the window before the first Invoke. Subclasses supply the run panel, the network
 * control, the application name and the progress hooks.
 */
namespace dratavo.application {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public abstract class AppForm : Form {
		/// <summary>
		/// Screen codes that setControlDelegate compares by value, so each must stay distinct.
		/// </summary>
		protected static readonly byte NETWORK_CONTROL                         = 1;
		protected static readonly byte RUN_CONTROL                             = 2;
		protected static readonly byte APPLIANCE_REG                           = 4;
		protected static readonly byte APPLIANCE_REG_SUCCESS                   = 5;
		protected static readonly byte APPLIANCE_REG_NETWORK                   = 6;

		private System.Windows.Forms.Panel mMainPanel;
		/// <summary>
		/// Assigned only when the NETWORK_CONTROL screen is shown, so a NETWORKMESSAGE needs that
		/// screen to have been shown first.
		/// </summary>
		private dratavo.app.ui.INetworkConnectionControl mNetworkControl;

		/// <summary>
		/// Created in the constructor and used as the Invoke targets, which keeps screen and notify
		/// handling on the UI thread.
		/// </summary>
		public         SetControlDelegate mSetControlDelegate;
		public         SetUINotifyDelegate mUINotifyDelegate;
		#region Form variables

		protected dratavo.app.ui.INetworkConnectionControl mNetworkConnectionControl;

		#endregion


		public abstract void run();

		/// <summary>
		/// Sizes are in bytes and cast to IntPtr. The max is set before the min. A Win32Exception
		/// is swallowed, so a failure leaves the working set as the system had it.
		/// </summary>
		public static void SetWorkingSet(int lnMaxSize, int lnMinSize) {
			try {
				//Get the current app process
				System.Diagnostics.Process lCurrent = System.Diagnostics.Process.GetCurrentProcess();

				//set the min and max
				lCurrent.MaxWorkingSet = (IntPtr)(lnMaxSize);
				lCurrent.MinWorkingSet = (IntPtr)(lnMinSize);
			} catch (System.ComponentModel.Win32Exception) {
				//there could be win32 exceptions on XP
			}
		}

		public abstract string getApplicationName();

		public abstract System.Windows.Forms.Panel getRunPanel();

		public abstract dratavo.app.ui.INetworkConnectionControl getNetworkControl();

		public abstract void startProgress();

		public abstract void endProgress();


		public AppForm() { 
			// Required for Windows Form Designer support.
			InitializeComponent();

			mSetControlDelegate = new SetControlDelegate(setControlDelegate);
			mUINotifyDelegate   = new SetUINotifyDelegate(setUINotifyDelegate);
		}

		public void start() {
			// Registers this form with the monitor before anything is shown.
			dratavo.app.ui.AppMonitor.start(this);
			setDialogStyle();
			// Show and DoEvents create and paint the window handle, which Invoke in
			// setNetworkControl needs.
			Show();
			System.Windows.Forms.Application.DoEvents();			
			
			//Set working set
			SetWorkingSet(750000, 300000);

			//set the network control (set up to start things)
			setNetworkControl();
		}

		public void setControlDelegate(byte aControl) {

			// A code that matches no branch changes nothing.
			if (aControl.Equals(NETWORK_CONTROL)) {
				// The control is asked from the subclass on each request and kept for later
				// network messages.
				mNetworkControl = getNetworkControl(); 
				this.setControl(mNetworkControl.getControl());
						
				// Lets the new control lay out before it takes focus.
				System.Windows.Forms.Application.DoEvents();
				mNetworkControl.getControl().Focus();

				this.setDialogStyle();

			} else if (aControl.Equals(RUN_CONTROL)) {
				System.Windows.Forms.Panel loPanel = this.getRunPanel();
				this.setControl(loPanel);
				loPanel.Focus();
				// Only the run screen gets a resizable, maximizable frame. Every other screen is a
				// fixed dialog.
				this.setNormalStyle();

			} else if (aControl.Equals(APPLIANCE_REG_NETWORK)) {
				// Registration screens are built new on each request, so nothing entered on an
				// earlier visit is kept.
				dratavo.admin.ui.AdminRegistrationNetwork lRegN = new dratavo.admin.ui.AdminRegistrationNetwork();
				this.setControl(lRegN);
				lRegN.Focus();
				this.setDialogStyle();

			} else if (aControl.Equals(APPLIANCE_REG)) {
				dratavo.admin.ui.AdminRegistration lReg = new dratavo.admin.ui.AdminRegistration();
				this.setControl(lReg);
				lReg.Focus();
				this.setDialogStyle();

			} else if (aControl.Equals(APPLIANCE_REG_SUCCESS)) {
				dratavo.admin.ui.AdminRegistrationSuccess lRegS = new dratavo.admin.ui.AdminRegistrationSuccess();
				this.setControl(lRegS);
				lRegS.Focus();
				this.setDialogStyle();
			}
		}

		public void setDialogStyle() {
			this.FormBorderStyle= System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
		}

		public void setNormalStyle() {
			FormBorderStyle= System.Windows.Forms.FormBorderStyle.Sizable;
			MaximizeBox = true;
			MinimizeBox = true;
		}

		public void setUINotifyDelegate(byte aMessage, object aHint) {
			switch(aMessage) 
			{
				// NETWORKMESSAGE is handled here rather than forwarded. Its hint must be a string, and
				// a null hint leaves the screen untouched.
				case dratavo.app.ui.AppMonitor.NETWORKMESSAGE:
                    if (aHint != null)
					{
						mNetworkControl.setMessage((string)aHint);
						mNetworkControl.getControl().Focus();
					}
					break;
				default:
					// Every message other than NETWORKMESSAGE goes to the monitor singleton, along
					// with its hint.
					dratavo.app.ui.AppMonitor loMonitor = dratavo.app.ui.AppMonitor.getInstance();
					loMonitor.sendNotify(aMessage, aHint);
					break;
			}
		}

		public void notifyViews(byte aMessage, object aHint) {
			// Invoke blocks the caller until the UI thread has handled the message.
			this.Invoke(this.mUINotifyDelegate, new object[] { aMessage, aHint });
		}

		public void setNetworkControl() {
			this.Invoke(this.mSetControlDelegate, new object[] { NETWORK_CONTROL });
		}

		public void setRunControl() {
			this.Invoke(this.mSetControlDelegate, new object[] { RUN_CONTROL });
		}

		private void setControl(System.Windows.Forms.Control aControl) {
			// When the control is not found, the panel's content is replaced by it, filling the
			// panel. The form takes focus at the end either way.
			if (!this.Controls.Contains(aControl)) {
				this.mMainPanel.Controls.Clear();
				this.mMainPanel.Controls.Add(aControl);
				aControl.Dock = DockStyle.Fill;
				aControl.Focus();
				Refresh();
			}
			Focus();
		}

		public void setApplianceRegNetworkControl() {
			this.Invoke(this.mSetControlDelegate, new object[] { APPLIANCE_REG_NETWORK });
		}

		public void setApplianceRegControl() {
			this.Invoke(this.mSetControlDelegate, new object[] { APPLIANCE_REG });
		}

		public void setApplianceRegSuccessControl() {
			this.Invoke(this.mSetControlDelegate, new object[] { APPLIANCE_REG_SUCCESS });
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AppForm));
            this.mMainPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // mMainPanel
            // 
            this.mMainPanel.BackColor = System.Drawing.SystemColors.Control;
            this.mMainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mMainPanel.Location = new System.Drawing.Point(0, 0);
            this.mMainPanel.Name = "mMainPanel";
            this.mMainPanel.Size = new System.Drawing.Size(790, 564);
            this.mMainPanel.TabIndex = 5;
            // 
            // AppForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(255)));
            this.ClientSize = new System.Drawing.Size(790, 564);
            this.Controls.Add(this.mMainPanel);
            this.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AppForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PritaVio";
            this.Resize += new System.EventHandler(this.AppForm_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.AppForm_Closing);
            this.ResumeLayout(false);

        }
		#endregion


		private void AppForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Under Mono, Application.Exit raises Closing again: the monitor shuts down once.
			this.Closing -= new System.ComponentModel.CancelEventHandler(this.AppForm_Closing);
			dratavo.app.ui.AppMonitor loAppMonitor = dratavo.app.ui.AppMonitor.getInstance();
			// Shuts the monitor down before the form closes. The Closing event is not cancelled.
			loAppMonitor.shutdown();
		}

		private void AppForm_Resize(object sender, System.EventArgs e) {
			resizeLabels();
		}

		/// <summary>
		/// Walks the control tree depth first. Labels are trimmed and not searched further, and
		/// every other control is searched through its children.
		/// </summary>
		public void resizeLabels() {
			for (int i = 0; i < Controls.Count; i++) {
				System.Windows.Forms.Control c = Controls[i];
				if (c is System.Windows.Forms.Label) {
					dratavo.app.ui.UITools.trimLabelText((System.Windows.Forms.Label)c);
				} else {
					resizeLabels(c);
				}
			}
		}

		/// <summary>
		/// The recursive step for the public resizeLabels, taking the current parent control.
		/// </summary>
		private void resizeLabels(System.Windows.Forms.Control aControl) {
			for (int i = 0; i < aControl.Controls.Count; i++) {
				System.Windows.Forms.Control c = aControl.Controls[i];
				if (c is System.Windows.Forms.Label) {
					dratavo.app.ui.UITools.trimLabelText((System.Windows.Forms.Label)c);
				} else {
					resizeLabels(c);
				}
			}
		}
	}
}
