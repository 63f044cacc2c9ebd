/*
 * Presents the administrator login screen: it shows the selected appliance, takes the
 * administrator password and starts a connection through DratavoConnectionManager, with a looping
 * progress bar while it waits. initialize prepares the screen and setMessage reports a failed
 * attempt, and both end in setup, which reads the server description from AppMonitor to decide
 * whether login is possible. Server selection and manual connection go through AppMonitor, and the
 * form is refreshed only when those calls return true. One timer shared by these paths drives the
 * progress bar: login starts it and a failure stops it.
 */
namespace dratavo.app.ui
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using dratavo.app;
    using dratavo.app.connection;
    using dratavo.app.connection.manager;
    using dratavo.arch.lang;
    using Dratavo.CDPClientCore;

    public class AdminNetworkConnectionControl : UserControl, INetworkConnectionControl
    {
        /// <summary>
        /// Created enabled in InitializeComponent, so it ticks from construction; initialize and
        /// mLoginButton_Click start it and setMessage stops it.
        /// </summary>
        private Timer timer1;
        private Panel panel3;
        private PictureBox pictureBox1;
        private Panel panel4;
        private Panel panel5;
        private Panel panel8;
        private PictureBox pictureBox5;
        private Panel panel10;
        private PictureBox mHelpPictureBox;
        private GroupBox groupBox1;
        /// <summary>
        /// Emptied by every call to setup, so neither a failed attempt nor an appliance change
        /// leaves the previous password in the field.
        /// </summary>
        private TextBox mAdminPasswordTextBox;
        private Label mCurrentServerLabel;
        private Button mLoginButton;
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
        private LinkLabel mLostPasswordLinkLabel;
        private Label mPasswordlabel;
        private IContainer components;

        /// <summary>
        /// InitializeComponent must run before InitLang, because InitLang writes to the controls it
        /// creates.
        /// </summary>
        public AdminNetworkConnectionControl()
        {
            this.InitializeComponent();
            this.InitLang();
        }

        public Control getControl()
        {
            return this;
        }

        /// <summary>
        /// The timer starts here but the connection label and progress bar stay hidden until a
        /// login is submitted. setup runs last, so its appliance check decides the enabled state
        /// and the reason text.
        /// </summary>
        public void initialize()
        {
            this.mVersionLabel.Text = DratavoClientConnection.GetClientVersion();

            this.mConnectionLabel.ForeColor = Color.Black;
            this.mConnectionLabel.Text = CDPLang.GetCDPLang().GetString("T1006", "Attempting Connection...");
            this.mReasonLabel.Text = "";
            this.timer1.Start();
            this.mConnectionLabel.Visible = false;
            this.mProgressBar.Visible = false;
            setup();
        }

        /// <summary>
        /// setup runs first so the form is reset for another try, and only then are the red failure
        /// text and aMessage written; in the other order setup would blank the reason label.
        /// Stopping the timer freezes the bar where it stands.
        /// </summary>
        public void setMessage(string aMessage)
        {
            setup();
            this.Focus();
            this.mConnectionLabel.ForeColor = Color.Red;
            this.mConnectionLabel.Text = CDPLang.GetCDPLang().GetString("T1008", "Connection failed.");
            this.mReasonLabel.Text = aMessage;
            this.timer1.Stop();
        }


        /// <summary>
        /// A non-empty server description becomes the shown appliance name, enables login and
        /// focuses the password box; an empty one disables login and tells the user to select an
        /// appliance.
        /// </summary>
        private void setup()
        {
            this.mProgressBar.Value = 0;
            string desc = AppMonitor.getInstance().getServerDescription();
            if (desc.Length > 0)
            {
                string pwTxt = desc;

                this.mCurrentServerLabel.Text = pwTxt;

                this.mLoginButton.Enabled = true;
                this.mAdminPasswordTextBox.Enabled = true;
                this.mAdminPasswordTextBox.Focus();
                this.mReasonLabel.Text = "";
            }
            else
            {
                this.mCurrentServerLabel.Text = "";
                this.mReasonLabel.Text = CDPLang.GetCDPLang().GetString("T1117", "No appliance selected. Select server to continue.");
                this.mLoginButton.Enabled = false;
                this.mAdminPasswordTextBox.Enabled = false;
            }
            this.mAdminPasswordTextBox.Text = "";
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
        /// Any exception is logged and swallowed, so labels not yet reached keep the text set in
        /// InitializeComponent.
        /// </summary>
        private void InitLang()
        {
            try
            {
                CDPLang lang = CDPLang.GetCDPLang();
                this.mAppNameLabel.Text = lang.GetString("T1084", "Enterprise Manager");
                this.mCopyrightLabel.Text = lang.Copyright;
                this.mLatestClientLabel.Text = lang.GetString("T1118", "Click to download the latest CDP software and documentation");
                this.mApplNameCaplabel.Text = lang.GetString("T1002", "Appliance Name") + ":";
                this.mLostPasswordLinkLabel.Text = lang.GetString("T1119", "Lost Password");
                this.mPasswordlabel.Text = lang.GetString("T1120", "Administrator Password") + ":";
                this.mCurrentServerLabel.Text = lang.GetString("T1002", "Appliance Name");
                this.mLoginButton.Text = lang.GetString("T1121", "Login");
                this.mServerSelectButton.Text = lang.GetString("T1004", "Change Appliance");
                this.mConnectionLabel.Text = lang.GetString("T1006", "Attempting connection...");
                this.mManualConnection.Text = lang.GetString("T1005", "Manual Connection");
            }
            catch (Exception e)
            {
                AppMonitor.getInstance().logException(e);
            }
        }



        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AdminNetworkConnectionControl));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panel3 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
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
            this.mLostPasswordLinkLabel = new System.Windows.Forms.LinkLabel();
            this.mAdminPasswordTextBox = new System.Windows.Forms.TextBox();
            this.mPasswordlabel = new System.Windows.Forms.Label();
            this.mCurrentServerLabel = new System.Windows.Forms.Label();
            this.mLoginButton = new System.Windows.Forms.Button();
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
            this.timer1.Enabled = true;
            this.timer1.Interval = 50;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // panel3
            // 
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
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
            this.mHelpPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("mHelpPictureBox.Image")));
            this.mHelpPictureBox.Location = new System.Drawing.Point(730, 0);
            this.mHelpPictureBox.Name = "mHelpPictureBox";
            this.mHelpPictureBox.Size = new System.Drawing.Size(32, 44);
            this.mHelpPictureBox.TabIndex = 5;
            this.mHelpPictureBox.TabStop = false;
            this.mHelpPictureBox.Click += new System.EventHandler(this.mHelpPictureBox_Click);
            // 
            // pictureBox5
            // 
            this.pictureBox5.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox5.Image")));
            this.pictureBox5.Location = new System.Drawing.Point(16, 8);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(129, 30);
            this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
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
            this.mAppNameLabel.Text = "Enterprise Manager";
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
            this.groupBox1.Controls.Add(this.mLostPasswordLinkLabel);
            this.groupBox1.Controls.Add(this.mAdminPasswordTextBox);
            this.groupBox1.Controls.Add(this.mPasswordlabel);
            this.groupBox1.Controls.Add(this.mCurrentServerLabel);
            this.groupBox1.Controls.Add(this.mLoginButton);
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
            // mLostPasswordLinkLabel
            // 
            this.mLostPasswordLinkLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mLostPasswordLinkLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mLostPasswordLinkLabel.Location = new System.Drawing.Point(160, 136);
            this.mLostPasswordLinkLabel.Name = "mLostPasswordLinkLabel";
            this.mLostPasswordLinkLabel.Size = new System.Drawing.Size(392, 16);
            this.mLostPasswordLinkLabel.TabIndex = 60;
            this.mLostPasswordLinkLabel.TabStop = true;
            this.mLostPasswordLinkLabel.Text = "Lost Password";
            this.mLostPasswordLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.mLostPasswordLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mLostPasswordLabel_LinkClicked);
            // 
            // mAdminPasswordTextBox
            // 
            this.mAdminPasswordTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mAdminPasswordTextBox.Location = new System.Drawing.Point(360, 64);
            this.mAdminPasswordTextBox.Name = "mAdminPasswordTextBox";
            this.mAdminPasswordTextBox.PasswordChar = '*';
            this.mAdminPasswordTextBox.Size = new System.Drawing.Size(192, 20);
            this.mAdminPasswordTextBox.TabIndex = 52;
            this.mAdminPasswordTextBox.Text = "";
            this.mAdminPasswordTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.mAdminPasswordTextBox_KeyUp);
            // 
            // mPasswordlabel
            // 
            this.mPasswordlabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mPasswordlabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mPasswordlabel.Location = new System.Drawing.Point(160, 64);
            this.mPasswordlabel.Name = "mPasswordlabel";
            this.mPasswordlabel.Size = new System.Drawing.Size(192, 24);
            this.mPasswordlabel.TabIndex = 55;
            this.mPasswordlabel.Text = "Administrator Password:";
            this.mPasswordlabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            // mLoginButton
            // 
            this.mLoginButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mLoginButton.Location = new System.Drawing.Point(160, 96);
            this.mLoginButton.Name = "mLoginButton";
            this.mLoginButton.Size = new System.Drawing.Size(128, 32);
            this.mLoginButton.TabIndex = 53;
            this.mLoginButton.Text = "Login";
            this.mLoginButton.Click += new System.EventHandler(this.mLoginButton_Click);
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
            // AdminNetworkConnectionControl
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.mVersionLabel);
            this.Controls.Add(this.mCopyrightLabel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.mAppNameLabel);
            this.Controls.Add(this.panel10);
            this.Controls.Add(this.panel8);
            this.Controls.Add(this.panel4);
            this.Name = "AdminNetworkConnectionControl";
            this.Size = new System.Drawing.Size(792, 592);
            this.Load += new System.EventHandler(this.AdminNetworkConnectionControl_Load);
            this.panel4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Adds 2 on each 50 ms tick and wraps to 0 at the default Maximum of 100, so one sweep
        /// takes 50 ticks, about 2.5 seconds. The equality test relies on Value staying even, which
        /// holds because setup resets it to 0 and only this handler adds to it.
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
        /// The status texts are cleared first; if selectServer returns false the rest of the form
        /// keeps its state.
        /// </summary>
        private void mServerSelectButton_Click(object sender, EventArgs e)
        {
            this.mConnectionLabel.Text = string.Empty;
            this.mReasonLabel.Text = string.Empty;

            if (AppMonitor.getInstance().selectServer(false))
            {
                setup();
            }
        }

        /// <summary>
        /// Trims the password back into the box before checking it, so whitespace-only input counts
        /// as empty and shows the validation message. With a password and a default server id, it
        /// points the connection manager at that server's address and port as user admin and shows
        /// the progress indicator; it does not wait for the outcome. Without a default server id,
        /// setup refreshes the form instead.
        /// </summary>
        private void mLoginButton_Click(object sender, EventArgs e)
        {
            this.mConnectionLabel.Text = string.Empty;
            this.mReasonLabel.Text = string.Empty;
            this.mAdminPasswordTextBox.Text = this.mAdminPasswordTextBox.Text.Trim();
            if (this.mAdminPasswordTextBox.Text.Length > 0)
            {
                string cdp = ClientSettings.GetDefaultDratavoServerId();
                if (cdp != null && cdp.Length > 0)
                {
                    ServerAddress address = ClientSettings.GetCDPBackupServer(cdp);

                    DratavoConnectionManager.ResetServer(address.Server, address.Port, "admin", this.mAdminPasswordTextBox.Text, address.Id);
                    this.timer1.Start();
                    this.mConnectionLabel.Visible = true;
                    this.mProgressBar.Visible = true;
                }
                else
                {
                    setup();
                }

            }
            else
            {
                this.mConnectionLabel.Visible = false;
                this.mProgressBar.Visible = false;
                this.mReasonLabel.Text = CDPLang.GetCDPLang().GetString("T1122", "Please enter a valid password.");
                this.mAdminPasswordTextBox.Focus();
            }
        }

        /// <summary>
        /// The status texts are cleared first; the form is refreshed only when connectManual
        /// returns true.
        /// </summary>
        private void mManualConnection_Click(object sender, EventArgs e)
        {
            this.mConnectionLabel.Text = string.Empty;
            this.mReasonLabel.Text = string.Empty;
            if (AppMonitor.getInstance().connectManual(false))
            {
                setup();
            }
        }

        /// <summary>
        /// Asks for confirmation with No as the default button, then opens a connection, requests
        /// the reset and reports success or failure in a message box. Any exception shows its own
        /// failure message and closes the connection only if OpenConnection had returned one.
        /// </summary>
        private void mLostPasswordLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (MessageBox.Show(this, CDPLang.GetCDPLang().GetString("T1123", "Reset password and send new password via email?"), Application.CompanyName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                DratavoClientConnection cdpcc = null;
                try
                {
                    cdpcc = DratavoConnectionManager.OpenConnection();
                    bool flag = cdpcc.ResetServerAdminPassword();
                    if (flag)
                    {
                        MessageBox.Show(this, CDPLang.GetCDPLang().GetString("T1124", "Your password has been reset. For security purposes, please contact customer support at 555-010-0100, #3 to receive your new password."), Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show(this, CDPLang.GetCDPLang().GetString("T1125", "Failed to reset password. Please try again."), Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    cdpcc.CloseConnection();
                }
                catch (Exception)
                {
                    MessageBox.Show(this, CDPLang.GetCDPLang().GetString("T1126", "Failed to reset password."), Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    if (cdpcc != null)
                    {
                        cdpcc.CloseConnection();
                    }
                }
            }
        }

        private void mHelpPictureBox_Click(object sender, EventArgs e)
        {
            AppCommand.OpenWebHelp();
        }

        private void AdminNetworkConnectionControl_Load(object sender, EventArgs e)
        {

        }

        private void mLatestClientLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AppCommand.OpenSoftwareDownload();
        }

        /// <summary>
        /// Pressing Enter in the password box runs the same path as clicking Login.
        /// </summary>
        private void mAdminPasswordTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                this.mLoginButton_Click(sender, e);
            }
        }
    }
}
