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
    /// Registration page: the licence key, the appliance description, the administrator's
    /// contact and password go to the appliance in one UpdateServerInfo call. The appliance
    /// checks the key; a refusal is shown on the page. The same page, with the key kept, serves
    /// as the administrator settings (initSettings).
    /// </summary>
    public class AdminRegistration : UserControl
    {
        private Panel panel4;
        private Panel panel5;
        private Panel panel8;
        private PictureBox pictureBox5;
        private Panel panel10;
        private GroupBox groupBox1;
        private Label mTitleLabel;
        private Label mCopyrightLabel;
        private Label mStepLabel;
        private Label mLicenseKeyCapLabel;
        private TextBox mLicenseKeyTextBox;
        private Label mDescriptionCapLabel;
        private TextBox mDescriptionTextBox;
        private Label mFirstNameCapLabel;
        private TextBox mFirstNameTextBox;
        private Label mLastNameCapLabel;
        private TextBox mLastNameTextBox;
        private Label mEmailCapLabel;
        private TextBox mEmailTextBox;
        private Label mPasswordCapLabel;
        private TextBox mPasswordTextBox;
        private Label mConfirmPasswordCapLabel;
        private TextBox mConfirmPasswordTextBox;
        private Label mMessageLabel;
        private Button mRegisterButton;

        /// <summary>
        /// The appliance's current settings; fields the page does not show (status, flags,
        /// quotas) are sent back unchanged.
        /// </summary>
        private ServerInfo mServerInfo;
        private bool mSettings = false;
        private string mError;

        public AdminRegistration()
        {
            this.InitializeComponent();
            this.mCopyrightLabel.Text = CDPLang.GetCDPLang().Copyright;

            DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
            mServerInfo = conn.GetServerInfo();
            if (mServerInfo == null)
            {
                mServerInfo = new ServerInfo();
            }
            this.mLicenseKeyTextBox.Text = mServerInfo.LicenseKey;
            this.mDescriptionTextBox.Text = mServerInfo.Description;
            this.mFirstNameTextBox.Text = mServerInfo.FirstName;
            this.mLastNameTextBox.Text = mServerInfo.LastName;
            this.mEmailTextBox.Text = mServerInfo.EmailId;
        }

        /// <summary>
        /// Turns the page into the administrator settings of a registered appliance: the licence
        /// key cannot be changed, and a blank password keeps the current one.
        /// </summary>
        public void initSettings()
        {
            mSettings = true;
            this.mTitleLabel.Text = "Administrative Settings";
            this.mStepLabel.Text = "Leave the password blank to keep the current one.";
            this.mLicenseKeyTextBox.ReadOnly = true;
            this.mRegisterButton.Text = "Save";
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
            this.mLicenseKeyCapLabel = new System.Windows.Forms.Label();
            this.mLicenseKeyTextBox = new System.Windows.Forms.TextBox();
            this.mDescriptionCapLabel = new System.Windows.Forms.Label();
            this.mDescriptionTextBox = new System.Windows.Forms.TextBox();
            this.mFirstNameCapLabel = new System.Windows.Forms.Label();
            this.mFirstNameTextBox = new System.Windows.Forms.TextBox();
            this.mLastNameCapLabel = new System.Windows.Forms.Label();
            this.mLastNameTextBox = new System.Windows.Forms.TextBox();
            this.mEmailCapLabel = new System.Windows.Forms.Label();
            this.mEmailTextBox = new System.Windows.Forms.TextBox();
            this.mPasswordCapLabel = new System.Windows.Forms.Label();
            this.mPasswordTextBox = new System.Windows.Forms.TextBox();
            this.mConfirmPasswordCapLabel = new System.Windows.Forms.Label();
            this.mConfirmPasswordTextBox = new System.Windows.Forms.TextBox();
            this.mMessageLabel = new System.Windows.Forms.Label();
            this.mRegisterButton = new System.Windows.Forms.Button();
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
            this.groupBox1.Controls.Add(this.mLicenseKeyCapLabel);
            this.groupBox1.Controls.Add(this.mLicenseKeyTextBox);
            this.groupBox1.Controls.Add(this.mDescriptionCapLabel);
            this.groupBox1.Controls.Add(this.mDescriptionTextBox);
            this.groupBox1.Controls.Add(this.mFirstNameCapLabel);
            this.groupBox1.Controls.Add(this.mFirstNameTextBox);
            this.groupBox1.Controls.Add(this.mLastNameCapLabel);
            this.groupBox1.Controls.Add(this.mLastNameTextBox);
            this.groupBox1.Controls.Add(this.mEmailCapLabel);
            this.groupBox1.Controls.Add(this.mEmailTextBox);
            this.groupBox1.Controls.Add(this.mPasswordCapLabel);
            this.groupBox1.Controls.Add(this.mPasswordTextBox);
            this.groupBox1.Controls.Add(this.mConfirmPasswordCapLabel);
            this.groupBox1.Controls.Add(this.mConfirmPasswordTextBox);
            this.groupBox1.Controls.Add(this.mMessageLabel);
            this.groupBox1.Controls.Add(this.mRegisterButton);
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
            this.mStepLabel.Text = "Step 2 of 2: License key and administrator";
            // 
            // mLicenseKeyCapLabel
            // 
            this.mLicenseKeyCapLabel.Location = new System.Drawing.Point(160, 64);
            this.mLicenseKeyCapLabel.Name = "mLicenseKeyCapLabel";
            this.mLicenseKeyCapLabel.Size = new System.Drawing.Size(192, 24);
            this.mLicenseKeyCapLabel.TabIndex = 1;
            this.mLicenseKeyCapLabel.Text = "License Key:";
            this.mLicenseKeyCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mLicenseKeyTextBox
            // 
            this.mLicenseKeyTextBox.Location = new System.Drawing.Point(360, 66);
            this.mLicenseKeyTextBox.Name = "mLicenseKeyTextBox";
            this.mLicenseKeyTextBox.Size = new System.Drawing.Size(288, 20);
            this.mLicenseKeyTextBox.TabIndex = 2;
            this.mLicenseKeyTextBox.Text = "";
            // 
            // mDescriptionCapLabel
            // 
            this.mDescriptionCapLabel.Location = new System.Drawing.Point(160, 96);
            this.mDescriptionCapLabel.Name = "mDescriptionCapLabel";
            this.mDescriptionCapLabel.Size = new System.Drawing.Size(192, 24);
            this.mDescriptionCapLabel.TabIndex = 3;
            this.mDescriptionCapLabel.Text = "Appliance Description:";
            this.mDescriptionCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mDescriptionTextBox
            // 
            this.mDescriptionTextBox.Location = new System.Drawing.Point(360, 98);
            this.mDescriptionTextBox.Name = "mDescriptionTextBox";
            this.mDescriptionTextBox.Size = new System.Drawing.Size(288, 20);
            this.mDescriptionTextBox.TabIndex = 4;
            this.mDescriptionTextBox.Text = "";
            // 
            // mFirstNameCapLabel
            // 
            this.mFirstNameCapLabel.Location = new System.Drawing.Point(160, 128);
            this.mFirstNameCapLabel.Name = "mFirstNameCapLabel";
            this.mFirstNameCapLabel.Size = new System.Drawing.Size(192, 24);
            this.mFirstNameCapLabel.TabIndex = 5;
            this.mFirstNameCapLabel.Text = "Administrator First Name:";
            this.mFirstNameCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mFirstNameTextBox
            // 
            this.mFirstNameTextBox.Location = new System.Drawing.Point(360, 130);
            this.mFirstNameTextBox.Name = "mFirstNameTextBox";
            this.mFirstNameTextBox.Size = new System.Drawing.Size(288, 20);
            this.mFirstNameTextBox.TabIndex = 6;
            this.mFirstNameTextBox.Text = "";
            // 
            // mLastNameCapLabel
            // 
            this.mLastNameCapLabel.Location = new System.Drawing.Point(160, 160);
            this.mLastNameCapLabel.Name = "mLastNameCapLabel";
            this.mLastNameCapLabel.Size = new System.Drawing.Size(192, 24);
            this.mLastNameCapLabel.TabIndex = 7;
            this.mLastNameCapLabel.Text = "Administrator Last Name:";
            this.mLastNameCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mLastNameTextBox
            // 
            this.mLastNameTextBox.Location = new System.Drawing.Point(360, 162);
            this.mLastNameTextBox.Name = "mLastNameTextBox";
            this.mLastNameTextBox.Size = new System.Drawing.Size(288, 20);
            this.mLastNameTextBox.TabIndex = 8;
            this.mLastNameTextBox.Text = "";
            // 
            // mEmailCapLabel
            // 
            this.mEmailCapLabel.Location = new System.Drawing.Point(160, 192);
            this.mEmailCapLabel.Name = "mEmailCapLabel";
            this.mEmailCapLabel.Size = new System.Drawing.Size(192, 24);
            this.mEmailCapLabel.TabIndex = 9;
            this.mEmailCapLabel.Text = "Administrator Email:";
            this.mEmailCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mEmailTextBox
            // 
            this.mEmailTextBox.Location = new System.Drawing.Point(360, 194);
            this.mEmailTextBox.Name = "mEmailTextBox";
            this.mEmailTextBox.Size = new System.Drawing.Size(288, 20);
            this.mEmailTextBox.TabIndex = 10;
            this.mEmailTextBox.Text = "";
            // 
            // mPasswordCapLabel
            // 
            this.mPasswordCapLabel.Location = new System.Drawing.Point(160, 224);
            this.mPasswordCapLabel.Name = "mPasswordCapLabel";
            this.mPasswordCapLabel.Size = new System.Drawing.Size(192, 24);
            this.mPasswordCapLabel.TabIndex = 11;
            this.mPasswordCapLabel.Text = "Administrator Password:";
            this.mPasswordCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mPasswordTextBox
            // 
            this.mPasswordTextBox.Location = new System.Drawing.Point(360, 226);
            this.mPasswordTextBox.Name = "mPasswordTextBox";
            this.mPasswordTextBox.PasswordChar = '*';
            this.mPasswordTextBox.Size = new System.Drawing.Size(288, 20);
            this.mPasswordTextBox.TabIndex = 12;
            this.mPasswordTextBox.Text = "";
            // 
            // mConfirmPasswordCapLabel
            // 
            this.mConfirmPasswordCapLabel.Location = new System.Drawing.Point(160, 256);
            this.mConfirmPasswordCapLabel.Name = "mConfirmPasswordCapLabel";
            this.mConfirmPasswordCapLabel.Size = new System.Drawing.Size(192, 24);
            this.mConfirmPasswordCapLabel.TabIndex = 13;
            this.mConfirmPasswordCapLabel.Text = "Confirm Password:";
            this.mConfirmPasswordCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mConfirmPasswordTextBox
            // 
            this.mConfirmPasswordTextBox.Location = new System.Drawing.Point(360, 258);
            this.mConfirmPasswordTextBox.Name = "mConfirmPasswordTextBox";
            this.mConfirmPasswordTextBox.PasswordChar = '*';
            this.mConfirmPasswordTextBox.Size = new System.Drawing.Size(288, 20);
            this.mConfirmPasswordTextBox.TabIndex = 14;
            this.mConfirmPasswordTextBox.Text = "";
            // 
            // mMessageLabel
            // 
            this.mMessageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mMessageLabel.ForeColor = System.Drawing.Color.Red;
            this.mMessageLabel.Location = new System.Drawing.Point(160, 296);
            this.mMessageLabel.Name = "mMessageLabel";
            this.mMessageLabel.Size = new System.Drawing.Size(536, 48);
            this.mMessageLabel.TabIndex = 15;
            // 
            // mRegisterButton
            // 
            this.mRegisterButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mRegisterButton.Location = new System.Drawing.Point(568, 352);
            this.mRegisterButton.Name = "mRegisterButton";
            this.mRegisterButton.Size = new System.Drawing.Size(128, 32);
            this.mRegisterButton.TabIndex = 16;
            this.mRegisterButton.Text = "Register";
            this.mRegisterButton.Click += new System.EventHandler(this.mRegisterButton_Click);
            // 
            // AdminRegistration
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.mCopyrightLabel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.mTitleLabel);
            this.Controls.Add(this.panel10);
            this.Controls.Add(this.panel8);
            this.Controls.Add(this.panel4);
            this.Name = "AdminRegistration";
            this.Size = new System.Drawing.Size(792, 592);
            this.panel4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Checks the entries, then sends them. On success a new appliance is registered on this
        /// machine and the success page follows; the settings dialog just closes.
        /// </summary>
        private void mRegisterButton_Click(object sender, EventArgs e)
        {
            this.mMessageLabel.Text = "";
            string lPassword = this.mPasswordTextBox.Text.Trim();
            if (this.mLicenseKeyTextBox.Text.Trim().Length == 0)
            {
                showMessage("Please enter the license key.", this.mLicenseKeyTextBox);
                return;
            }
            if (this.mDescriptionTextBox.Text.Trim().Length == 0)
            {
                showMessage("Please enter the appliance description.", this.mDescriptionTextBox);
                return;
            }
            if (lPassword.Length == 0 && !mSettings)
            {
                showMessage(CDPLang.GetCDPLang().GetString("T1122", "Please enter a valid password."), this.mPasswordTextBox);
                return;
            }
            if (lPassword != this.mConfirmPasswordTextBox.Text.Trim())
            {
                showMessage("The passwords do not match.", this.mConfirmPasswordTextBox);
                return;
            }

            mServerInfo.LicenseKey = this.mLicenseKeyTextBox.Text.Trim();
            mServerInfo.Description = this.mDescriptionTextBox.Text.Trim();
            mServerInfo.FirstName = this.mFirstNameTextBox.Text.Trim();
            mServerInfo.LastName = this.mLastNameTextBox.Text.Trim();
            mServerInfo.EmailId = this.mEmailTextBox.Text.Trim();
            if (lPassword.Length > 0)
            {
                mServerInfo.Password = lPassword;
            }

            // A refused call reaches this page only as a general code; the appliance's own
            // text comes through the connection's error event.
            DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
            mError = null;
            DratavoClientConnection.ErrorHandler lHandler = new DratavoClientConnection.ErrorHandler(errorEvent);
            conn.OnError += lHandler;
            DratavoErrorCode lResult = conn.UpdateServerInfo(mServerInfo);
            conn.OnError -= lHandler;

            if (lResult != DratavoErrorCode.ERR_NOERROR)
            {
                showMessage(mError != null ? mError : UIManager.GetErrorMessage(lResult, ""), this.mLicenseKeyTextBox);
                return;
            }

            if (mSettings)
            {
                if (lPassword.Length > 0)
                {
                    DratavoConnectionManager.ResetAuthentication(DratavoConnectionManager.Server, "admin", lPassword);
                }
                AppMonitor.getInstance().notifyViews(AppMonitor.ACCOUNTSETTING_CHANGED, null);
                this.FindForm().Close();
            }
            else
            {
                conn.RegisterDratavoServer();
                AppMonitor.getInstance().getForm().setApplianceRegSuccessControl();
            }
        }

        private void errorEvent(string aMessage)
        {
            mError = aMessage;
        }

        private void showMessage(string aMessage, Control aControl)
        {
            this.mMessageLabel.Text = aMessage;
            aControl.Focus();
        }
    }
}
