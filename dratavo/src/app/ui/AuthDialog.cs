/*
 * Lets the user view and edit how a backup instance authenticates: either a trusted connection or
 * a user name and password. init binds the dialog to an application backup item and, optionally,
 * one of its instances, fills the labels and fields, and gets the AuthenticationInfo object it
 * will edit, creating a trusted default when none exists. Save validates the fields and writes
 * them straight into that same object, so the caller sees the change through the instance. Test
 * Connection builds a separate AuthenticationInfo and only reports the result. init must run
 * before the dialog is shown, since the handlers use the fields it sets.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Management;
using Dratavo.CDPClientCore;
using System.Xml.XPath;

namespace dratavo.app.ui
{
	public class AuthDialog : Form
	{
	
	private System.Windows.Forms.Panel panel1;
	private System.Windows.Forms.Button mCancelButton;
	private System.Windows.Forms.Panel panel2;
	private System.Windows.Forms.Button mApplyButton;
	private System.Windows.Forms.Panel panel3;
	private System.Windows.Forms.Button mTestConnection;
	private System.Windows.Forms.CheckBox mTrustedConnectionCheckBox;
	private System.Windows.Forms.Label mUsernameLabel;
	private System.Windows.Forms.Label mPasswordLabel;
	private System.Windows.Forms.TextBox mUserNameTextBox;
	private System.Windows.Forms.TextBox mPasswordTextBox;
	private System.Windows.Forms.GroupBox groupBox3;
	private System.Windows.Forms.Label mTitleLabel;
	private System.Windows.Forms.Label mItemLabel;
	private System.Windows.Forms.GroupBox groupBox2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Item given to init; its ApplicationData and BackupApplication supply the single-instance
		/// fallback and the connection test.
		/// </summary>
		private Dratavo.CDPClientCore.ApplicationBackupItem mAppItem;
		/// <summary>
		/// Instance given to init; null means the item's first ServerBackup instance is used
		/// instead.
		/// </summary>
		private Dratavo.CDPClientCore.Application.BackupInstance mConfiguredInstance;
		/// <summary>
		/// Same object as the chosen instance's Authentication, so Save edits that instance's
		/// settings in place.
		/// </summary>
		private Dratavo.CDPClientCore.Application.AuthenticationInfo mAuthInfo;

		#region Constructors

		public AuthDialog()
		{
			InitializeComponent();

			InitLang();
		}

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

		/// <summary>
		/// Replaces the designer's captions with localized strings, the second argument of each
		/// GetString being the fallback; any exception is logged and the designer text stays.
		/// </summary>
		private void InitLang()
		{						
			try
			{
				const string T1564_DEFAULT = "&Test Connection";
				dratavo.arch.lang.CDPLang cdpLang = dratavo.arch.lang.CDPLang.GetCDPLang();
				mTestConnection.Text = cdpLang.GetString( "T1564", T1564_DEFAULT );
				mApplyButton.Text = cdpLang.GetString( "T1532", "&Save" );
				mCancelButton.Text = cdpLang.GetString( "T1156", "&Cancel" );
				mTrustedConnectionCheckBox.Text = cdpLang.GetString( "T1565", "Use Trusted Connection" );
				mUsernameLabel.Text = cdpLang.GetString( "T1566", "User Name" );
				mPasswordLabel.Text = cdpLang.GetString( "T1567", "Password" );
				this.Text = cdpLang.GetString( "T1180", "Authentication" );								
			}
			catch ( Exception ex )
			{
				AppMonitor.getInstance().logException( ex );
			}	
		}

		#endregion Constructors

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.mTestConnection = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.mApplyButton = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mTrustedConnectionCheckBox = new System.Windows.Forms.CheckBox();
			this.mUsernameLabel = new System.Windows.Forms.Label();
			this.mPasswordLabel = new System.Windows.Forms.Label();
			this.mUserNameTextBox = new System.Windows.Forms.TextBox();
			this.mPasswordTextBox = new System.Windows.Forms.TextBox();
			this.mTitleLabel = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.mItemLabel = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.mTestConnection);
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Controls.Add(this.mApplyButton);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Controls.Add(this.mCancelButton);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.DockPadding.All = 5;
			this.panel1.Location = new System.Drawing.Point(3, 173);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(292, 32);
			this.panel1.TabIndex = 0;
			// 
			// mTestConnection
			// 
			this.mTestConnection.Dock = System.Windows.Forms.DockStyle.Left;
			this.mTestConnection.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mTestConnection.Location = new System.Drawing.Point(13, 5);
			this.mTestConnection.Name = "mTestConnection";
			this.mTestConnection.Size = new System.Drawing.Size(99, 22);
			this.mTestConnection.TabIndex = 6;
			this.mTestConnection.Text = "&Test Connection";
			this.mTestConnection.Click += new System.EventHandler(this.mTestConnection_Click);
			// 
			// panel3
			// 
			this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel3.Location = new System.Drawing.Point(5, 5);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(8, 22);
			this.panel3.TabIndex = 5;
			// 
			// mApplyButton
			// 
			this.mApplyButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.mApplyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mApplyButton.Location = new System.Drawing.Point(167, 5);
			this.mApplyButton.Name = "mApplyButton";
			this.mApplyButton.Size = new System.Drawing.Size(56, 22);
			this.mApplyButton.TabIndex = 3;
			this.mApplyButton.Text = "&Save";
			this.mApplyButton.Click += new System.EventHandler(this.mApplyButton_Click);
			// 
			// panel2
			// 
			this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel2.Location = new System.Drawing.Point(223, 5);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(8, 22);
			this.panel2.TabIndex = 2;
			// 
			// mCancelButton
			// 
			this.mCancelButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(231, 5);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(56, 22);
			this.mCancelButton.TabIndex = 1;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mTrustedConnectionCheckBox
			// 
			this.mTrustedConnectionCheckBox.Checked = true;
			this.mTrustedConnectionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mTrustedConnectionCheckBox.Location = new System.Drawing.Point(32, 56);
			this.mTrustedConnectionCheckBox.Name = "mTrustedConnectionCheckBox";
			this.mTrustedConnectionCheckBox.Size = new System.Drawing.Size(151, 16);
			this.mTrustedConnectionCheckBox.TabIndex = 34;
			this.mTrustedConnectionCheckBox.Text = "Use Trusted Connection";
			this.mTrustedConnectionCheckBox.CheckedChanged += new System.EventHandler(this.mTrustedConnectionCheckBox_CheckedChanged);
			// 
			// mUsernameLabel
			// 
			this.mUsernameLabel.Location = new System.Drawing.Point(32, 80);
			this.mUsernameLabel.Name = "mUsernameLabel";
			this.mUsernameLabel.Size = new System.Drawing.Size(144, 16);
			this.mUsernameLabel.TabIndex = 38;
			this.mUsernameLabel.Text = "User Name";
			// 
			// mPasswordLabel
			// 
			this.mPasswordLabel.Location = new System.Drawing.Point(32, 120);
			this.mPasswordLabel.Name = "mPasswordLabel";
			this.mPasswordLabel.Size = new System.Drawing.Size(128, 16);
			this.mPasswordLabel.TabIndex = 37;
			this.mPasswordLabel.Text = "Password";
			// 
			// mUserNameTextBox
			// 
			this.mUserNameTextBox.Location = new System.Drawing.Point(32, 96);
			this.mUserNameTextBox.Name = "mUserNameTextBox";
			this.mUserNameTextBox.Size = new System.Drawing.Size(168, 20);
			this.mUserNameTextBox.TabIndex = 35;
			this.mUserNameTextBox.Text = "user";
			// 
			// mPasswordTextBox
			// 
			this.mPasswordTextBox.Location = new System.Drawing.Point(32, 136);
			this.mPasswordTextBox.Name = "mPasswordTextBox";
			this.mPasswordTextBox.PasswordChar = '*';
			this.mPasswordTextBox.Size = new System.Drawing.Size(168, 20);
			this.mPasswordTextBox.TabIndex = 36;
			this.mPasswordTextBox.Text = "<password>";
			// 
			// mTitleLabel
			// 
			this.mTitleLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mTitleLabel.Location = new System.Drawing.Point(3, 3);
			this.mTitleLabel.Name = "mTitleLabel";
			this.mTitleLabel.Size = new System.Drawing.Size(292, 19);
			this.mTitleLabel.TabIndex = 42;
			this.mTitleLabel.Text = "  InstanceLabel";
			this.mTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox3
			// 
			this.groupBox3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupBox3.Location = new System.Drawing.Point(3, 165);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(292, 8);
			this.groupBox3.TabIndex = 44;
			this.groupBox3.TabStop = false;
			// 
			// mItemLabel
			// 
			this.mItemLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mItemLabel.Location = new System.Drawing.Point(3, 22);
			this.mItemLabel.Name = "mItemLabel";
			this.mItemLabel.Size = new System.Drawing.Size(292, 19);
			this.mItemLabel.TabIndex = 46;
			this.mItemLabel.Text = "  label1";
			this.mItemLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox2
			// 
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox2.Location = new System.Drawing.Point(3, 41);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(292, 8);
			this.groupBox2.TabIndex = 47;
			this.groupBox2.TabStop = false;
			// 
			// AuthDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(298, 208);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.mItemLabel);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.mTitleLabel);
			this.Controls.Add(this.mTrustedConnectionCheckBox);
			this.Controls.Add(this.mUsernameLabel);
			this.Controls.Add(this.mPasswordLabel);
			this.Controls.Add(this.mUserNameTextBox);
			this.Controls.Add(this.mPasswordTextBox);
			this.Controls.Add(this.panel1);
			this.DockPadding.All = 3;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AuthDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Authentication";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// mAppItem is assigned before setLabels because setLabels reads it through
		/// AppBackupCommand.getAgentSettings. getAuthInfo may store a new default Authentication on
		/// the instance even if the user later cancels.
		/// </summary>
		public void init(ApplicationBackupItem aAppBackupItem, Dratavo.CDPClientCore.Application.BackupInstance aBackupInstance)
		{
			mAppItem = aAppBackupItem;
			mConfiguredInstance = aBackupInstance;

			setLabels(aAppBackupItem, aBackupInstance);

			mAuthInfo = getAuthInfo(aAppBackupItem, aBackupInstance);

			mUserNameTextBox.Text = mAuthInfo.UserName;
			mPasswordTextBox.Text = mAuthInfo.Password;

			if (mAuthInfo.Type == Dratavo.CDPClientCore.Application.AuthenticationType.Trusted)
			{
				mTrustedConnectionCheckBox.Checked = true;
			}
			else
			{
				mTrustedConnectionCheckBox.Checked = false;
			}
			// Called explicitly because CheckedChanged fires only when the value changes: the
			// designer already checks the box, so a Trusted instance raises no event and the text
			// boxes would stay enabled.
			setTrusted();
		}

		/// <summary>
		/// With an instance, the title shows the agent's instance name and the second label the
		/// instance's ObName.Id. Without one, the item's Description goes into the caption and
		/// title, and mItemLabel keeps its designer text.
		/// </summary>
		private void setLabels(ApplicationBackupItem aAppBackupItem, Dratavo.CDPClientCore.Application.BackupInstance aBackupInstance)
		{
			dratavo.arch.lang.CDPLang cdpLang = dratavo.arch.lang.CDPLang.GetCDPLang();
			if (aBackupInstance != null)
			{
				this.Text = cdpLang.GetString( "T1180", "Authentication" );
				mTitleLabel.Text = "  " + AppBackupCommand.getAgentSettings(mAppItem).mInstanceName;

				mItemLabel.Text = "  " + aBackupInstance.ObName.Id;
			}
			else
			{
				this.Text = cdpLang.GetString( "T1180", "Authentication" ) + " " + aAppBackupItem.Description;
				mTitleLabel.Text = "   " + aAppBackupItem.Description;
			}
		}

		/// <summary>
		/// Returns the Authentication of the given instance, or of Instances[0] in the item's
		/// ServerBackup data when none is given. A missing Authentication is first replaced by a
		/// Trusted entry with an empty user name and password, so the result is not null.
		/// </summary>
		private Dratavo.CDPClientCore.Application.AuthenticationInfo getAuthInfo(ApplicationBackupItem aAppBackupItem, Dratavo.CDPClientCore.Application.BackupInstance aBackupInstance)
		{

			if (aBackupInstance != null)
			{
				if (aBackupInstance.Authentication == null)
				{
					aBackupInstance.Authentication = new Dratavo.CDPClientCore.Application.AuthenticationInfo();
					aBackupInstance.Authentication.Type = Dratavo.CDPClientCore.Application.AuthenticationType.Trusted;
					aBackupInstance.Authentication.UserName = "";
					aBackupInstance.Authentication.Password = "";
				}
			}
			else
			{
				Dratavo.CDPClientCore.Application.ServerBackup appData = (Dratavo.CDPClientCore.Application.ServerBackup)aAppBackupItem.ApplicationData;
				if (appData.Instances[0].Authentication == null)
				{
					appData.Instances[0].Authentication = new Dratavo.CDPClientCore.Application.AuthenticationInfo();
					appData.Instances[0].Authentication.Type = Dratavo.CDPClientCore.Application.AuthenticationType.Trusted;
					appData.Instances[0].Authentication.UserName = "";
					appData.Instances[0].Authentication.Password = "";
				}
				aBackupInstance = appData.Instances[0];
			}

			return aBackupInstance.Authentication;
		}

		/// <summary>
		/// The credential boxes and their labels are enabled only while the trusted connection is
		/// off.
		/// </summary>
		private void setTrusted()
		{
			if (mTrustedConnectionCheckBox.Checked)
			{
				mUserNameTextBox.Enabled = false;
				mPasswordTextBox.Enabled = false;
				mUsernameLabel.Enabled = false;
				mPasswordLabel.Enabled = false;
			}
			else
			{
				mUserNameTextBox.Enabled = true;
				mPasswordTextBox.Enabled = true;
				mUsernameLabel.Enabled = true;
				mPasswordLabel.Enabled = true;
			}
		}

		/// <summary>
		/// Tests the current form values without changing mAuthInfo. Unlike Save, it does not trim
		/// the user name and password. It falls back to Instances[0] in the same way as
		/// getAuthInfo.
		/// </summary>
		private void mTestConnection_Click(object sender, System.EventArgs e)
		{
			Dratavo.CDPClientCore.Application.IBackupServerApplication app =
				(Dratavo.CDPClientCore.Application.IBackupServerApplication)mAppItem.BackupApplication;

			Dratavo.CDPClientCore.Application.AuthenticationInfo authInfo
				= new Dratavo.CDPClientCore.Application.AuthenticationInfo(
				Dratavo.CDPClientCore.Application.AuthenticationType.Trusted, "", "",
				(byte[])null);
			Dratavo.CDPClientCore.Application.BackupInstance backupInstance = this.mConfiguredInstance;

			if (!mTrustedConnectionCheckBox.Checked)
			{
				authInfo = new Dratavo.CDPClientCore.Application.AuthenticationInfo(
					Dratavo.CDPClientCore.Application.AuthenticationType.UserNamePassword,
					mUserNameTextBox.Text, mPasswordTextBox.Text,
					(byte[])null);
			}

			// single instance agent
			if (backupInstance == null)
			{
				Dratavo.CDPClientCore.Application.ServerBackup appData = (Dratavo.CDPClientCore.Application.ServerBackup)this.mAppItem.ApplicationData;
				backupInstance = appData.Instances[0];
			}

			dratavo.arch.lang.CDPLang cdpLang = dratavo.arch.lang.CDPLang.GetCDPLang();
			if ( app.TryAuthentication( backupInstance.ObName, authInfo ) )
			{
				const string T1568_DEFAULT = "Connection succeeded.";
				MessageBox.Show( cdpLang.GetString( "T1568", T1568_DEFAULT ) );
			}
			else
			{
				const string T1569_DEFAULT = "Connection failed.";
				MessageBox.Show( cdpLang.GetString( "T1569", T1569_DEFAULT ) );
			}
		}

		private void mApplyButton_Click(object sender, System.EventArgs e)
		{
			// Only a user-name/password login needs a name, and Trim makes a name of only spaces
			// count as empty.
			if (!mTrustedConnectionCheckBox.Checked && mUserNameTextBox.Text.Trim() == string.Empty)
			{
				dratavo.arch.lang.CDPLang cdpLang = dratavo.arch.lang.CDPLang.GetCDPLang();
				string msg = cdpLang.GetString( "T1570", "If 'Use Trusted Connection' is not selected, User Name is required." );
				// The dialog stays open with DialogResult unset and mAuthInfo unchanged, so the
				// user can correct the name or cancel.
				MessageBox.Show(this, msg,  System.Windows.Forms.Application.CompanyName,  MessageBoxButtons.OK, MessageBoxIcon.Warning );
			}
			else
			{
				// Trimmed credentials are stored even for a trusted connection, where the disabled
				// boxes keep the text that init loaded.
				mAuthInfo.UserName = mUserNameTextBox.Text.Trim();
				mAuthInfo.Password = mPasswordTextBox.Text.Trim();

				if (mTrustedConnectionCheckBox.Checked)
				{
					mAuthInfo.Type = Dratavo.CDPClientCore.Application.AuthenticationType.Trusted;
				}
				else
				{
					mAuthInfo.Type = Dratavo.CDPClientCore.Application.AuthenticationType.UserNamePassword;
				}

				// Setting DialogResult lets a ShowDialog caller tell Save apart from Cancel.
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void mTrustedConnectionCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			setTrusted();
		}

		#endregion
	}
}
