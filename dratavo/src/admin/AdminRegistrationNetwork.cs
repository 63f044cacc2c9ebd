namespace dratavo.admin.ui
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using dratavo.app.ui;
    using dratavo.app.connection;
    using dratavo.app.connection.manager;
    using dratavo.arch.lang;
    using Dratavo.CDPClientCore;

    /// <summary>
    /// First registration page: shows the appliance's network settings and tests that the
    /// appliance reaches the internet, which registration needs. Next goes to the licence page.
    /// </summary>
    public class AdminRegistrationNetwork : UserControl
    {
        /// <summary>
        /// The host of the software page named on the login screen; the appliance must reach it.
        /// </summary>
        private static readonly string TEST_HOST = "software.vendor.example";
        private static readonly ushort TEST_PORT = 80;
        private static readonly int TEST_TIMEOUT = 5000;

        private Panel panel4;
        private Panel panel5;
        private Panel panel8;
        private PictureBox pictureBox5;
        private Panel panel10;
        private GroupBox groupBox1;
        private Label mTitleLabel;
        private Label mCopyrightLabel;
        private Label mStepLabel;
        private Label mIpCapLabel;
        private Label mIpLabel;
        private Label mSubnetMaskCapLabel;
        private Label mSubnetMaskLabel;
        private Label mGatewayCapLabel;
        private Label mGatewayLabel;
        private Label mDnsCapLabel;
        private Label mDnsLabel;
        private Button mTestButton;
        private Label mTestResultLabel;
        private Button mNextButton;

        public AdminRegistrationNetwork()
        {
            this.InitializeComponent();
            this.mCopyrightLabel.Text = CDPLang.GetCDPLang().Copyright;
            this.showNetworkSettings();
        }

        /// <summary>
        /// The appliance has no call to change these settings, so they are only shown.
        /// </summary>
        private void showNetworkSettings()
        {
            DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
            TCPIPNetworkSettings lSettings = conn.GetApplianceNetworkSettings();
            this.mIpLabel.Text = lSettings.Ip;
            this.mSubnetMaskLabel.Text = lSettings.SubnetMask;
            this.mGatewayLabel.Text = lSettings.Gateway;
            this.mDnsLabel.Text = String.Join(", ", lSettings.DNS);
        }

        private void InitializeComponent()
        {
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.panel8 = new System.Windows.Forms.Panel();
            this.panel10 = new System.Windows.Forms.Panel();
            this.mTitleLabel = new System.Windows.Forms.Label();
            this.mCopyrightLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.mStepLabel = new System.Windows.Forms.Label();
            this.mIpCapLabel = new System.Windows.Forms.Label();
            this.mIpLabel = new System.Windows.Forms.Label();
            this.mSubnetMaskCapLabel = new System.Windows.Forms.Label();
            this.mSubnetMaskLabel = new System.Windows.Forms.Label();
            this.mGatewayCapLabel = new System.Windows.Forms.Label();
            this.mGatewayLabel = new System.Windows.Forms.Label();
            this.mDnsCapLabel = new System.Windows.Forms.Label();
            this.mDnsLabel = new System.Windows.Forms.Label();
            this.mTestButton = new System.Windows.Forms.Button();
            this.mTestResultLabel = new System.Windows.Forms.Label();
            this.mNextButton = new System.Windows.Forms.Button();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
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
            this.panel5.Controls.Add(this.pictureBox5);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(20, 10);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(762, 44);
            this.panel5.TabIndex = 3;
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
            // mTitleLabel
            // 
            this.mTitleLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mTitleLabel.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mTitleLabel.ForeColor = System.Drawing.Color.Gray;
            this.mTitleLabel.Location = new System.Drawing.Point(40, 72);
            this.mTitleLabel.Name = "mTitleLabel";
            this.mTitleLabel.Size = new System.Drawing.Size(592, 32);
            this.mTitleLabel.TabIndex = 53;
            this.mTitleLabel.Text = "Appliance Registration";
            this.mTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            this.mCopyrightLabel.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.mStepLabel);
            this.groupBox1.Controls.Add(this.mIpCapLabel);
            this.groupBox1.Controls.Add(this.mIpLabel);
            this.groupBox1.Controls.Add(this.mSubnetMaskCapLabel);
            this.groupBox1.Controls.Add(this.mSubnetMaskLabel);
            this.groupBox1.Controls.Add(this.mGatewayCapLabel);
            this.groupBox1.Controls.Add(this.mGatewayLabel);
            this.groupBox1.Controls.Add(this.mDnsCapLabel);
            this.groupBox1.Controls.Add(this.mDnsLabel);
            this.groupBox1.Controls.Add(this.mTestButton);
            this.groupBox1.Controls.Add(this.mTestResultLabel);
            this.groupBox1.Controls.Add(this.mNextButton);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(40, 104);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(712, 440);
            this.groupBox1.TabIndex = 61;
            this.groupBox1.TabStop = false;
            // 
            // mStepLabel
            // 
            this.mStepLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mStepLabel.Location = new System.Drawing.Point(24, 24);
            this.mStepLabel.Name = "mStepLabel";
            this.mStepLabel.Size = new System.Drawing.Size(664, 24);
            this.mStepLabel.TabIndex = 0;
            this.mStepLabel.Text = "Step 1 of 2: Appliance network settings";
            // 
            // mIpCapLabel
            // 
            this.mIpCapLabel.Location = new System.Drawing.Point(160, 64);
            this.mIpCapLabel.Name = "mIpCapLabel";
            this.mIpCapLabel.Size = new System.Drawing.Size(192, 24);
            this.mIpCapLabel.TabIndex = 1;
            this.mIpCapLabel.Text = "IP Address:";
            // 
            // mIpLabel
            // 
            this.mIpLabel.Location = new System.Drawing.Point(360, 64);
            this.mIpLabel.Name = "mIpLabel";
            this.mIpLabel.Size = new System.Drawing.Size(336, 24);
            this.mIpLabel.TabIndex = 2;
            // 
            // mSubnetMaskCapLabel
            // 
            this.mSubnetMaskCapLabel.Location = new System.Drawing.Point(160, 96);
            this.mSubnetMaskCapLabel.Name = "mSubnetMaskCapLabel";
            this.mSubnetMaskCapLabel.Size = new System.Drawing.Size(192, 24);
            this.mSubnetMaskCapLabel.TabIndex = 3;
            this.mSubnetMaskCapLabel.Text = "Subnet Mask:";
            // 
            // mSubnetMaskLabel
            // 
            this.mSubnetMaskLabel.Location = new System.Drawing.Point(360, 96);
            this.mSubnetMaskLabel.Name = "mSubnetMaskLabel";
            this.mSubnetMaskLabel.Size = new System.Drawing.Size(336, 24);
            this.mSubnetMaskLabel.TabIndex = 4;
            // 
            // mGatewayCapLabel
            // 
            this.mGatewayCapLabel.Location = new System.Drawing.Point(160, 128);
            this.mGatewayCapLabel.Name = "mGatewayCapLabel";
            this.mGatewayCapLabel.Size = new System.Drawing.Size(192, 24);
            this.mGatewayCapLabel.TabIndex = 5;
            this.mGatewayCapLabel.Text = "Default Gateway:";
            // 
            // mGatewayLabel
            // 
            this.mGatewayLabel.Location = new System.Drawing.Point(360, 128);
            this.mGatewayLabel.Name = "mGatewayLabel";
            this.mGatewayLabel.Size = new System.Drawing.Size(336, 24);
            this.mGatewayLabel.TabIndex = 6;
            // 
            // mDnsCapLabel
            // 
            this.mDnsCapLabel.Location = new System.Drawing.Point(160, 160);
            this.mDnsCapLabel.Name = "mDnsCapLabel";
            this.mDnsCapLabel.Size = new System.Drawing.Size(192, 24);
            this.mDnsCapLabel.TabIndex = 7;
            this.mDnsCapLabel.Text = "DNS Servers:";
            // 
            // mDnsLabel
            // 
            this.mDnsLabel.Location = new System.Drawing.Point(360, 160);
            this.mDnsLabel.Name = "mDnsLabel";
            this.mDnsLabel.Size = new System.Drawing.Size(336, 24);
            this.mDnsLabel.TabIndex = 8;
            // 
            // mTestButton
            // 
            this.mTestButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mTestButton.Location = new System.Drawing.Point(160, 208);
            this.mTestButton.Name = "mTestButton";
            this.mTestButton.Size = new System.Drawing.Size(192, 32);
            this.mTestButton.TabIndex = 9;
            this.mTestButton.Text = "Test Internet Connectivity";
            this.mTestButton.Click += new System.EventHandler(this.mTestButton_Click);
            // 
            // mTestResultLabel
            // 
            this.mTestResultLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mTestResultLabel.Location = new System.Drawing.Point(160, 256);
            this.mTestResultLabel.Name = "mTestResultLabel";
            this.mTestResultLabel.Size = new System.Drawing.Size(536, 48);
            this.mTestResultLabel.TabIndex = 10;
            // 
            // mNextButton
            // 
            this.mNextButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mNextButton.Location = new System.Drawing.Point(568, 352);
            this.mNextButton.Name = "mNextButton";
            this.mNextButton.Size = new System.Drawing.Size(128, 32);
            this.mNextButton.TabIndex = 11;
            this.mNextButton.Text = "Next >";
            this.mNextButton.Click += new System.EventHandler(this.mNextButton_Click);
            // 
            // AdminRegistrationNetwork
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.mCopyrightLabel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.mTitleLabel);
            this.Controls.Add(this.panel10);
            this.Controls.Add(this.panel8);
            this.Controls.Add(this.panel4);
            this.Name = "AdminRegistrationNetwork";
            this.Size = new System.Drawing.Size(792, 592);
            this.panel4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The test runs on the appliance, which resolves the host and opens a TCP connection.
        /// </summary>
        private void mTestButton_Click(object sender, EventArgs e)
        {
            this.mTestResultLabel.ForeColor = Color.Black;
            this.mTestResultLabel.Text = "Testing...";
            this.mTestResultLabel.Refresh();

            DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
            TCPConnectivityStatus lStatus = conn.TestInternetConnectivity(TEST_HOST, TEST_PORT, TEST_TIMEOUT);
            switch (lStatus)
            {
                case TCPConnectivityStatus.Success:
                    this.mTestResultLabel.Text = "The appliance can reach the internet.";
                    return;
                case TCPConnectivityStatus.FailedToResolveName:
                    this.mTestResultLabel.Text = "The appliance could not resolve " + TEST_HOST + ". Please check its DNS settings.";
                    break;
                case TCPConnectivityStatus.TCPConnectionFailure:
                    this.mTestResultLabel.Text = "The appliance could not connect to " + TEST_HOST + ". Please check its gateway and firewall.";
                    break;
                default:
                    this.mTestResultLabel.Text = CDPLang.GetCDPLang().GetString("T1601", "Your network appears to be down. Please verify network connectivity.");
                    break;
            }
            this.mTestResultLabel.ForeColor = Color.Red;
        }

        private void mNextButton_Click(object sender, EventArgs e)
        {
            AppMonitor.getInstance().getForm().setApplianceRegControl();
        }
    }
}
