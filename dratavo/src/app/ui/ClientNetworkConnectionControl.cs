namespace dratavo.app.ui
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using dratavo.app.connection;
    using dratavo.app.connection.manager;
    using dratavo.arch.lang;

    /// <summary>
    /// The client's connect screen. The client logs in by its machine identity, so there is no
    /// password: the connection manager connects on its own and this screen shows its progress,
    /// its messages, and lets the user change the appliance or try again.
    /// </summary>
    public class ClientNetworkConnectionControl : UserControl, INetworkConnectionControl
    {
        private Timer timer1;
        private Panel panel4;
        private Panel panel5;
        private Panel panel8;
        private PictureBox pictureBox5;
        private Panel panel10;
        private PictureBox mHelpPictureBox;
        private GroupBox groupBox1;
        private Label mCurrentServerLabel;
        private Button mRetryButton;
        private Button mServerSelectButton;
        private Label mReasonLabel;
        private Label mConnectionLabel;
        private ProgressBar mProgressBar;
        private Button mManualConnection;
        private Label mVersionLabel;
        private Label mCopyrightLabel;
        private LinkLabel mLatestClientLinkLabel;
        private Label mLatestClientLabel;
        private Label mAppNameLabel;
        private Label mApplNameCaplabel;
        private IContainer components;

        public ClientNetworkConnectionControl()
        {
            this.InitializeComponent();
            this.InitLang();
        }

        /// <summary>
        /// Returns this control itself for hosting through INetworkConnectionControl.
        /// </summary>
        public Control getControl()
        {
            return this;
        }

        /// <summary>
        /// Shown whenever the client is not connected; the manager is already connecting to the
        /// selected appliance, so the attempt is shown at once.
        /// </summary>
        public void initialize()
        {
            this.mVersionLabel.Text = DratavoClientConnection.GetClientVersion();
            setup();
        }

        /// <summary>
        /// Shows a connection failure in red and stops the animation. The manager does not try
        /// again by itself after a reported failure; Retry asks it to.
        /// </summary>
        public void setMessage(string aMessage)
        {
            setup();
            this.timer1.Stop();
            this.mProgressBar.Visible = false;
            this.mConnectionLabel.Visible = true;
            this.mConnectionLabel.ForeColor = Color.Red;
            this.mConnectionLabel.Text = CDPLang.GetCDPLang().GetString("T1008", "Connection failed.");
            this.mReasonLabel.Text = aMessage;
            this.mRetryButton.Focus();
        }

        /// <summary>
        /// Syncs the form with the selected appliance. With none selected there is nothing to
        /// connect to, so only the appliance buttons are offered.
        /// </summary>
        private void setup()
        {
            this.mProgressBar.Value = 0;
            this.mReasonLabel.Text = "";
            string desc = AppMonitor.getInstance().getServerDescription();
            bool hasServer = desc.Length > 0;
            this.mCurrentServerLabel.Text = desc;
            this.mRetryButton.Enabled = hasServer;
            this.mConnectionLabel.Visible = hasServer;
            this.mProgressBar.Visible = hasServer;
            if (hasServer)
            {
                this.mConnectionLabel.ForeColor = Color.Black;
                this.mConnectionLabel.Text = CDPLang.GetCDPLang().GetString("T1006", "Attempting Connection...");
                this.timer1.Start();
            }
            else
            {
                this.mReasonLabel.Text = CDPLang.GetCDPLang().GetString("T1117", "No appliance selected. Select server to continue.");
                this.timer1.Stop();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A lookup failure is logged and not rethrown. Any labels not yet assigned keep their
        /// designer text.
        /// </summary>
        private void InitLang()
        {
            try
            {
                CDPLang lang = CDPLang.GetCDPLang();
                this.mAppNameLabel.Text = lang.GetString("T1001", "Agent Tool");
                this.mCopyrightLabel.Text = lang.Copyright;
                this.mLatestClientLabel.Text = lang.GetString("T1118", "Click to download the latest CDP software and documentation");
                this.mApplNameCaplabel.Text = lang.GetString("T1002", "Appliance Name") + ":";
                this.mServerSelectButton.Text = lang.GetString("T1004", "Change Appliance");
                this.mManualConnection.Text = lang.GetString("T1005", "Manual Connection");
                this.mConnectionLabel.Text = lang.GetString("T1006", "Attempting connection...");
            }
            catch (Exception e)
            {
                AppMonitor.getInstance().logException(e);
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.mHelpPictureBox = new System.Windows.Forms.PictureBox();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.panel8 = new System.Windows.Forms.Panel();
            this.panel10 = new System.Windows.Forms.Panel();
            this.mAppNameLabel = new System.Windows.Forms.Label();
            this.mCopyrightLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.mLatestClientLabel = new System.Windows.Forms.Label();
            this.mLatestClientLinkLabel = new System.Windows.Forms.LinkLabel();
            this.mApplNameCaplabel = new System.Windows.Forms.Label();
            this.mCurrentServerLabel = new System.Windows.Forms.Label();
            this.mRetryButton = new System.Windows.Forms.Button();
            this.mServerSelectButton = new System.Windows.Forms.Button();
            this.mReasonLabel = new System.Windows.Forms.Label();
            this.mConnectionLabel = new System.Windows.Forms.Label();
            this.mProgressBar = new System.Windows.Forms.ProgressBar();
            this.mManualConnection = new System.Windows.Forms.Button();
            this.mVersionLabel = new System.Windows.Forms.Label();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 50;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.White;
            this.panel4.Controls.Add(this.panel5);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.DockPadding.Bottom = 10;
            this.panel4.DockPadding.Left = 20;
            this.panel4.DockPadding.Right = 10;
            this.panel4.DockPadding.Top = 10;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(792, 64);
            this.panel4.TabIndex = 17;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.mHelpPictureBox);
            this.panel5.Controls.Add(this.pictureBox5);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(20, 10);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(762, 44);
            this.panel5.TabIndex = 3;
            // 
            // mHelpPictureBox
            // 
            this.mHelpPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.mHelpPictureBox.Dock = System.Windows.Forms.DockStyle.Right;
            this.mHelpPictureBox.Location = new System.Drawing.Point(730, 0);
            this.mHelpPictureBox.Name = "mHelpPictureBox";
            this.mHelpPictureBox.Size = new System.Drawing.Size(32, 44);
            this.mHelpPictureBox.TabIndex = 5;
            this.mHelpPictureBox.TabStop = false;
            this.mHelpPictureBox.Click += new System.EventHandler(this.mHelpPictureBox_Click);
            // 
            // pictureBox5
            // 
            this.pictureBox5.Location = new System.Drawing.Point(16, 8);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(129, 30);
            this.pictureBox5.TabIndex = 4;
            this.pictureBox5.TabStop = false;
            // 
            // panel8
            // 
            this.panel8.BackColor = System.Drawing.Color.DarkGray;
            this.panel8.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel8.Location = new System.Drawing.Point(0, 64);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(792, 2);
            this.panel8.TabIndex = 23;
            // 
            // panel10
            // 
            this.panel10.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.panel10.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel10.Location = new System.Drawing.Point(0, 590);
            this.panel10.Name = "panel10";
            this.panel10.Size = new System.Drawing.Size(792, 2);
            this.panel10.TabIndex = 25;
            // 
            // mAppNameLabel
            // 
            this.mAppNameLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mAppNameLabel.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mAppNameLabel.ForeColor = System.Drawing.Color.Gray;
            this.mAppNameLabel.Location = new System.Drawing.Point(40, 72);
            this.mAppNameLabel.Name = "mAppNameLabel";
            this.mAppNameLabel.Size = new System.Drawing.Size(592, 32);
            this.mAppNameLabel.TabIndex = 53;
            this.mAppNameLabel.Text = "Agent Tool";
            this.mAppNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mCopyrightLabel
            // 
            this.mCopyrightLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCopyrightLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mCopyrightLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mCopyrightLabel.ForeColor = System.Drawing.Color.Gray;
            this.mCopyrightLabel.Location = new System.Drawing.Point(408, 568);
            this.mCopyrightLabel.Name = "mCopyrightLabel";
            this.mCopyrightLabel.Size = new System.Drawing.Size(344, 16);
            this.mCopyrightLabel.TabIndex = 60;
            this.mCopyrightLabel.Text = "copyright goes here";
            this.mCopyrightLabel.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.mLatestClientLabel);
            this.groupBox1.Controls.Add(this.mLatestClientLinkLabel);
            this.groupBox1.Controls.Add(this.mApplNameCaplabel);
            this.groupBox1.Controls.Add(this.mCurrentServerLabel);
            this.groupBox1.Controls.Add(this.mRetryButton);
            this.groupBox1.Controls.Add(this.mServerSelectButton);
            this.groupBox1.Controls.Add(this.mReasonLabel);
            this.groupBox1.Controls.Add(this.mConnectionLabel);
            this.groupBox1.Controls.Add(this.mProgressBar);
            this.groupBox1.Controls.Add(this.mManualConnection);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(40, 104);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(712, 440);
            this.groupBox1.TabIndex = 61;
            this.groupBox1.TabStop = false;
            // 
            // mLatestClientLabel
            // 
            this.mLatestClientLabel.ForeColor = System.Drawing.Color.Blue;
            this.mLatestClientLabel.Location = new System.Drawing.Point(8, 360);
            this.mLatestClientLabel.Name = "mLatestClientLabel";
            this.mLatestClientLabel.Size = new System.Drawing.Size(648, 23);
            this.mLatestClientLabel.TabIndex = 63;
            this.mLatestClientLabel.Text = "Click to download the latest CDP software and documentation:";
            this.mLatestClientLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // mLatestClientLinkLabel
            // 
            this.mLatestClientLinkLabel.Location = new System.Drawing.Point(8, 384);
            this.mLatestClientLinkLabel.Name = "mLatestClientLinkLabel";
            this.mLatestClientLinkLabel.Size = new System.Drawing.Size(648, 23);
            this.mLatestClientLinkLabel.TabIndex = 62;
            this.mLatestClientLinkLabel.TabStop = true;
            this.mLatestClientLinkLabel.Text = "http://software.vendor.example/applications/dataprotect/";
            this.mLatestClientLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mLatestClientLinkLabel_LinkClicked);
            // 
            // mApplNameCaplabel
            // 
            this.mApplNameCaplabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mApplNameCaplabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mApplNameCaplabel.Location = new System.Drawing.Point(160, 32);
            this.mApplNameCaplabel.Name = "mApplNameCaplabel";
            this.mApplNameCaplabel.Size = new System.Drawing.Size(192, 24);
            this.mApplNameCaplabel.TabIndex = 61;
            this.mApplNameCaplabel.Text = "Appliance Name:";
            this.mApplNameCaplabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mCurrentServerLabel
            // 
            this.mCurrentServerLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mCurrentServerLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mCurrentServerLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mCurrentServerLabel.Location = new System.Drawing.Point(360, 32);
            this.mCurrentServerLabel.Name = "mCurrentServerLabel";
            this.mCurrentServerLabel.Size = new System.Drawing.Size(336, 24);
            this.mCurrentServerLabel.TabIndex = 56;
            this.mCurrentServerLabel.Text = "Appliance Name";
            this.mCurrentServerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mRetryButton
            // 
            this.mRetryButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mRetryButton.Location = new System.Drawing.Point(160, 96);
            this.mRetryButton.Name = "mRetryButton";
            this.mRetryButton.Size = new System.Drawing.Size(128, 32);
            this.mRetryButton.TabIndex = 53;
            this.mRetryButton.Text = "Retry";
            this.mRetryButton.Click += new System.EventHandler(this.mRetryButton_Click);
            // 
            // mServerSelectButton
            // 
            this.mServerSelectButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mServerSelectButton.Location = new System.Drawing.Point(296, 96);
            this.mServerSelectButton.Name = "mServerSelectButton";
            this.mServerSelectButton.Size = new System.Drawing.Size(128, 32);
            this.mServerSelectButton.TabIndex = 54;
            this.mServerSelectButton.Text = "Change Appliance";
            this.mServerSelectButton.Click += new System.EventHandler(this.mServerSelectButton_Click);
            // 
            // mReasonLabel
            // 
            this.mReasonLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mReasonLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mReasonLabel.ForeColor = System.Drawing.Color.FromArgb(((byte)(64)), ((byte)(64)), ((byte)(64)));
            this.mReasonLabel.Location = new System.Drawing.Point(60, 264);
            this.mReasonLabel.Name = "mReasonLabel";
            this.mReasonLabel.Size = new System.Drawing.Size(592, 80);
            this.mReasonLabel.TabIndex = 36;
            // 
            // mConnectionLabel
            // 
            this.mConnectionLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mConnectionLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mConnectionLabel.ForeColor = System.Drawing.Color.FromArgb(((byte)(64)), ((byte)(64)), ((byte)(64)));
            this.mConnectionLabel.Location = new System.Drawing.Point(60, 200);
            this.mConnectionLabel.Name = "mConnectionLabel";
            this.mConnectionLabel.Size = new System.Drawing.Size(592, 18);
            this.mConnectionLabel.TabIndex = 34;
            this.mConnectionLabel.Text = "Attempting connection...";
            this.mConnectionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mProgressBar
            // 
            this.mProgressBar.Location = new System.Drawing.Point(60, 232);
            this.mProgressBar.Name = "mProgressBar";
            this.mProgressBar.Size = new System.Drawing.Size(592, 16);
            this.mProgressBar.Step = 1;
            this.mProgressBar.TabIndex = 35;
            // 
            // mManualConnection
            // 
            this.mManualConnection.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mManualConnection.Location = new System.Drawing.Point(432, 96);
            this.mManualConnection.Name = "mManualConnection";
            this.mManualConnection.Size = new System.Drawing.Size(120, 32);
            this.mManualConnection.TabIndex = 58;
            this.mManualConnection.Text = "Manual Connection";
            this.mManualConnection.Click += new System.EventHandler(this.mManualConnection_Click);
            // 
            // mVersionLabel
            // 
            this.mVersionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mVersionLabel.ForeColor = System.Drawing.Color.Gray;
            this.mVersionLabel.Location = new System.Drawing.Point(648, 72);
            this.mVersionLabel.Name = "mVersionLabel";
            this.mVersionLabel.Size = new System.Drawing.Size(100, 32);
            this.mVersionLabel.TabIndex = 62;
            this.mVersionLabel.Text = "V1.1.1.1";
            this.mVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ClientNetworkConnectionControl
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.mVersionLabel);
            this.Controls.Add(this.mCopyrightLabel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.mAppNameLabel);
            this.Controls.Add(this.panel10);
            this.Controls.Add(this.panel8);
            this.Controls.Add(this.panel4);
            this.Name = "ClientNetworkConnectionControl";
            this.Size = new System.Drawing.Size(792, 592);
            this.panel4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Animates the progress bar; stepping by 2 from 0 lands exactly on 100 and wraps.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.mProgressBar.Value += 2;
            if (this.mProgressBar.Value == 100)
            {
                this.mProgressBar.Value = 0;
            }
        }

        /// <summary>
        /// Choosing an appliance resets the manager to it with an empty user name, which starts a
        /// new connection attempt; cancelling keeps the current screen.
        /// </summary>
        private void mServerSelectButton_Click(object sender, EventArgs e)
        {
            if (AppMonitor.getInstance().selectServer(true))
            {
                setup();
            }
        }

        private void mManualConnection_Click(object sender, EventArgs e)
        {
            if (AppMonitor.getInstance().connectManual(true))
            {
                setup();
            }
        }

        /// <summary>
        /// After a reported failure the manager waits; this lets it connect and report again.
        /// </summary>
        private void mRetryButton_Click(object sender, EventArgs e)
        {
            setup();
            DratavoConnectionManager.TryConnect = true;
        }

        private void mHelpPictureBox_Click(object sender, EventArgs e)
        {
            AppCommand.OpenWebHelp();
        }

        private void mLatestClientLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AppCommand.OpenSoftwareDownload();
        }
    }
}
