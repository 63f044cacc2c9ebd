namespace dratavo.admin.ui
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using dratavo.app.connection.manager;
    using dratavo.arch.lang;

    /// <summary>
    /// Last registration page. Continue drops the connection that was opened before
    /// registration, which brings back the login screen for the new administrator password.
    /// </summary>
    public class AdminRegistrationSuccess : UserControl
    {
        private Panel panel4;
        private Panel panel5;
        private Panel panel8;
        private PictureBox pictureBox5;
        private Panel panel10;
        private GroupBox groupBox1;
        private Label mTitleLabel;
        private Label mCopyrightLabel;
        private Label mSuccessLabel;
        private Button mContinueButton;

        public AdminRegistrationSuccess()
        {
            this.InitializeComponent();
            this.mCopyrightLabel.Text = CDPLang.GetCDPLang().Copyright;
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
            this.mSuccessLabel = new System.Windows.Forms.Label();
            this.mContinueButton = new System.Windows.Forms.Button();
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
            this.groupBox1.Controls.Add(this.mSuccessLabel);
            this.groupBox1.Controls.Add(this.mContinueButton);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(40, 104);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(712, 440);
            this.groupBox1.TabIndex = 61;
            this.groupBox1.TabStop = false;
            // 
            // mSuccessLabel
            // 
            this.mSuccessLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mSuccessLabel.Location = new System.Drawing.Point(60, 64);
            this.mSuccessLabel.Name = "mSuccessLabel";
            this.mSuccessLabel.Size = new System.Drawing.Size(592, 80);
            this.mSuccessLabel.TabIndex = 0;
            this.mSuccessLabel.Text = "The appliance has been registered. Click Continue and log in with the new administrator password.";
            // 
            // mContinueButton
            // 
            this.mContinueButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mContinueButton.Location = new System.Drawing.Point(568, 352);
            this.mContinueButton.Name = "mContinueButton";
            this.mContinueButton.Size = new System.Drawing.Size(128, 32);
            this.mContinueButton.TabIndex = 1;
            this.mContinueButton.Text = "Continue";
            this.mContinueButton.Click += new System.EventHandler(this.mContinueButton_Click);
            // 
            // AdminRegistrationSuccess
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.mCopyrightLabel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.mTitleLabel);
            this.Controls.Add(this.panel10);
            this.Controls.Add(this.panel8);
            this.Controls.Add(this.panel4);
            this.Name = "AdminRegistrationSuccess";
            this.Size = new System.Drawing.Size(792, 592);
            this.panel4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Resetting to the same appliance with no password closes the connection; the manager
        /// then reports DISCONNECTED and waits for the login.
        /// </summary>
        private void mContinueButton_Click(object sender, EventArgs e)
        {
            DratavoConnectionManager.ResetServer(DratavoConnectionManager.Server, DratavoConnectionManager.ServerPort,
                "admin", "", DratavoConnectionManager.ServerId);
        }
    }
}
