/*
 * Shows, edits and saves the mail server settings used for CDP alerts, and can send a test email.
 * The constructor builds the controls, localizes their text, locks them, then reads the current
 * configuration through the connection from DratavoConnectionManager. The buttons switch between
 * two states: a read-only view with Edit and Send Test enabled, and editing with only Save
 * enabled. Save checks the fields with ValidateSettings before writing, then returns to the
 * read-only view; Close asks for confirmation only while Save is enabled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Text.RegularExpressions;
using Dratavo.CDPClientCore;
using dratavo.app.connection.manager;
using dratavo.arch.lang;

namespace dratavo.app.ui
{
	/// <summary>
	/// Mail server settings dialog for CDP alerts
	/// </summary>
	public class MailServerSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button mSaveButton;
		private System.Windows.Forms.TextBox mFromEmailTextBox;
		private System.Windows.Forms.TextBox mToEmailTextBox;
		private System.Windows.Forms.TextBox mFromDomainTextBox;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox mMailServerTextBox;
		private System.Windows.Forms.TextBox mPasswordTextBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox mUserNameTextBox;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button mSendTestEmailButton;
		private System.Windows.Forms.Button mEditButton;
		private System.Windows.Forms.Label mStatusLabel;
		private System.Windows.Forms.Button mCloseButton;
		private System.Windows.Forms.TextBox mPassword2TextBox;
		private System.Windows.Forms.Label label7;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The order matters: InitLang and InitControls use controls created by
		/// InitializeComponent, and InitControls disables the buttons before LoadSettings, so a
		/// failed load leaves Edit and Send Test disabled.
		/// </summary>
		public MailServerSettings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			InitLang();
			InitControls();
			LoadSettings();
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

		/// <summary>
		/// The second argument of each GetString call repeats the designer's English text. If an
		/// exception stops the sequence partway, it is logged, and controls not yet reached keep
		/// their designer text.
		/// </summary>
		private void InitLang()
		{
			try
			{
				CDPLang lpi = CDPLang.GetCDPLang();
				groupBox1.Text = lpi.GetString( "T1653", "Mail Server for CDP Alerts" );
				label2.Text = lpi.GetString( "T1654", "Password (if required)" );
				label6.Text = lpi.GetString( "T1655", "User name (if required)" );
				label5.Text = lpi.GetString( "T1691", "From email domain" );
				label4.Text = lpi.GetString( "T1656", "From email address" );
				label3.Text = lpi.GetString( "T1657", "To email address" );
				label1.Text = lpi.GetString( "T1658", "Mail server (name or IP address)" );
				mSaveButton.Text = lpi.GetString( "T1532", "&Save" );
				mCloseButton.Text = lpi.GetString( "T1301", "&Close" );
				mSendTestEmailButton.Text = lpi.GetString( "T1659", "Send &Test Email" );
				mEditButton.Text = lpi.GetString( "T1090", "&Edit" );
				label7.Text = lpi.GetString( "T1692", "Verify password" );
				this.Text = lpi.GetString( "T1660", "Mail Server Settings" );
			}
			catch( Exception ex )
			{
				AppMonitor.getInstance().logException( ex );
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( MailServerSettings ) );
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.mStatusLabel = new System.Windows.Forms.Label();
			this.mPasswordTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.mUserNameTextBox = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.mFromDomainTextBox = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.mFromEmailTextBox = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.mToEmailTextBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.mMailServerTextBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.mSaveButton = new System.Windows.Forms.Button();
			this.mCloseButton = new System.Windows.Forms.Button();
			this.mSendTestEmailButton = new System.Windows.Forms.Button();
			this.mEditButton = new System.Windows.Forms.Button();
			this.mPassword2TextBox = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.mPassword2TextBox);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.mStatusLabel);
			this.groupBox1.Controls.Add(this.mPasswordTextBox);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.mUserNameTextBox);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.mFromDomainTextBox);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.mFromEmailTextBox);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.mToEmailTextBox);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.mMailServerTextBox);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(16, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(480, 288);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Mail Server for CDP Alerts";
			// 
			// mStatusLabel
			// 
			this.mStatusLabel.Location = new System.Drawing.Point(16, 256);
			this.mStatusLabel.Name = "mStatusLabel";
			this.mStatusLabel.Size = new System.Drawing.Size(440, 23);
			this.mStatusLabel.TabIndex = 14;
			// 
			// mPasswordTextBox
			// 
			this.mPasswordTextBox.Location = new System.Drawing.Point(224, 184);
			this.mPasswordTextBox.Name = "mPasswordTextBox";
			this.mPasswordTextBox.PasswordChar = '*';
			this.mPasswordTextBox.Size = new System.Drawing.Size(232, 20);
			this.mPasswordTextBox.TabIndex = 13;
			this.mPasswordTextBox.Text = "";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(16, 184);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(200, 23);
			this.label2.TabIndex = 12;
			this.label2.Text = "Password (if required)";
			// 
			// mUserNameTextBox
			// 
			this.mUserNameTextBox.Location = new System.Drawing.Point(224, 152);
			this.mUserNameTextBox.Name = "mUserNameTextBox";
			this.mUserNameTextBox.Size = new System.Drawing.Size(232, 20);
			this.mUserNameTextBox.TabIndex = 11;
			this.mUserNameTextBox.Text = "";
			// 
			// label6
			// 
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Location = new System.Drawing.Point(16, 152);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(200, 23);
			this.label6.TabIndex = 10;
			this.label6.Text = "User name (if required)";
			// 
			// mFromDomainTextBox
			// 
			this.mFromDomainTextBox.Location = new System.Drawing.Point(224, 120);
			this.mFromDomainTextBox.Name = "mFromDomainTextBox";
			this.mFromDomainTextBox.Size = new System.Drawing.Size(232, 20);
			this.mFromDomainTextBox.TabIndex = 9;
			this.mFromDomainTextBox.Text = "";
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(16, 120);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(200, 23);
			this.label5.TabIndex = 8;
			this.label5.Text = "From email domain";
			// 
			// mFromEmailTextBox
			// 
			this.mFromEmailTextBox.Location = new System.Drawing.Point(224, 88);
			this.mFromEmailTextBox.Name = "mFromEmailTextBox";
			this.mFromEmailTextBox.Size = new System.Drawing.Size(232, 20);
			this.mFromEmailTextBox.TabIndex = 7;
			this.mFromEmailTextBox.Text = "";
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(16, 88);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(200, 23);
			this.label4.TabIndex = 6;
			this.label4.Text = "From email address";
			// 
			// mToEmailTextBox
			// 
			this.mToEmailTextBox.Location = new System.Drawing.Point(224, 56);
			this.mToEmailTextBox.Name = "mToEmailTextBox";
			this.mToEmailTextBox.Size = new System.Drawing.Size(232, 20);
			this.mToEmailTextBox.TabIndex = 5;
			this.mToEmailTextBox.Text = "";
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(16, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(200, 23);
			this.label3.TabIndex = 4;
			this.label3.Text = "To email address";
			// 
			// mMailServerTextBox
			// 
			this.mMailServerTextBox.Location = new System.Drawing.Point(224, 24);
			this.mMailServerTextBox.Name = "mMailServerTextBox";
			this.mMailServerTextBox.Size = new System.Drawing.Size(232, 20);
			this.mMailServerTextBox.TabIndex = 1;
			this.mMailServerTextBox.Text = "";
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(200, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Mail server (name or IP address)";
			// 
			// mSaveButton
			// 
			this.mSaveButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mSaveButton.Location = new System.Drawing.Point(264, 312);
			this.mSaveButton.Name = "mSaveButton";
			this.mSaveButton.Size = new System.Drawing.Size(112, 23);
			this.mSaveButton.TabIndex = 1;
			this.mSaveButton.Text = "&Save";
			this.mSaveButton.Click += new System.EventHandler(this.mSaveButton_Click);
			// 
			// mCloseButton
			// 
			this.mCloseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCloseButton.Location = new System.Drawing.Point(384, 312);
			this.mCloseButton.Name = "mCloseButton";
			this.mCloseButton.Size = new System.Drawing.Size(112, 23);
			this.mCloseButton.TabIndex = 2;
			this.mCloseButton.Text = "&Close";
			this.mCloseButton.Click += new System.EventHandler(this.mCloselButton_Click);
			// 
			// mSendTestEmailButton
			// 
			this.mSendTestEmailButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mSendTestEmailButton.Location = new System.Drawing.Point(24, 312);
			this.mSendTestEmailButton.Name = "mSendTestEmailButton";
			this.mSendTestEmailButton.Size = new System.Drawing.Size(112, 23);
			this.mSendTestEmailButton.TabIndex = 3;
			this.mSendTestEmailButton.Text = "Send &Test Email";
			this.mSendTestEmailButton.Click += new System.EventHandler(this.mSendTestEmailButton_Click);
			// 
			// mEditButton
			// 
			this.mEditButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mEditButton.Location = new System.Drawing.Point(144, 312);
			this.mEditButton.Name = "mEditButton";
			this.mEditButton.Size = new System.Drawing.Size(112, 23);
			this.mEditButton.TabIndex = 4;
			this.mEditButton.Text = "&Edit";
			this.mEditButton.Click += new System.EventHandler(this.mEditButton_Click);
			// 
			// mPassword2TextBox
			// 
			this.mPassword2TextBox.Location = new System.Drawing.Point(224, 216);
			this.mPassword2TextBox.Name = "mPassword2TextBox";
			this.mPassword2TextBox.PasswordChar = '*';
			this.mPassword2TextBox.Size = new System.Drawing.Size(232, 20);
			this.mPassword2TextBox.TabIndex = 16;
			this.mPassword2TextBox.Text = "";
			// 
			// label7
			// 
			this.label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label7.Location = new System.Drawing.Point(16, 216);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(200, 23);
			this.label7.TabIndex = 15;
			this.label7.Text = "Verify password";
			// 
			// MailServerSettings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(512, 344);
			this.Controls.Add(this.mEditButton);
			this.Controls.Add(this.mSendTestEmailButton);
			this.Controls.Add(this.mCloseButton);
			this.Controls.Add(this.mSaveButton);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject( "$this.Icon" )));
			this.Name = "MailServerSettings";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Mail Server Settings";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Starts locked with all three action buttons off. Only a successful LoadSettings turns
		/// Edit and Send Test back on.
		/// </summary>
		private void InitControls()
		{
			SetEditable( false );

			mSendTestEmailButton.Enabled	= false;
			mEditButton.Enabled				= false;
			mSaveButton.Enabled				= false;
		}

		/// <summary>
		/// Fills the fields from the stored configuration. The stored password goes into both
		/// password boxes, so the match check passes until the user changes one of them.
		/// </summary>
		private void LoadSettings()
		{
			try
			{
				using ( new DratavoCursor( Cursors.WaitCursor ) )
				{
					var connection = DratavoConnectionManager.GetConnection();
					var mailConfiguration = connection.GetMailConfiguration();

					mMailServerTextBox.Text		= mailConfiguration.MailServer;
					mToEmailTextBox.Text		= mailConfiguration.ToEmail;
					mFromEmailTextBox.Text		= mailConfiguration.FromEmail;
					mFromDomainTextBox.Text		= mailConfiguration.FromDomain;
					mUserNameTextBox.Text		= mailConfiguration.UserName;
					mPasswordTextBox.Text		= mailConfiguration.Password;
					mPassword2TextBox.Text		= mailConfiguration.Password;

					mSendTestEmailButton.Enabled	= true;
					mEditButton.Enabled				= true;
				}
			}
			catch( Exception ex )
			{
				AppMonitor.getInstance().logException( ex );
				MessageBox.Show( this, CDPLang.GetCDPLang().GetString("T1661","Unable to load mail settings."), Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// When ValidateSettings fails, its message is already in the status label, nothing is
		/// sent, and the fields stay editable.
		/// </summary>
		private void mSaveButton_Click(object sender, System.EventArgs e)
		{
			if ( ValidateSettings() )
			{
				try
				{
					using ( new DratavoCursor( Cursors.WaitCursor ) )
					{
						mStatusLabel.Text = String.Empty;

						var connection = DratavoConnectionManager.GetConnection();

						// Values are trimmed before saving. Only the first password box is sent;
						// the verify box exists only for the match check. The argument order of
						// SetMailConfiguration (to, from, domain, server, user, password) differs
						// from the field order on screen.
						String mailServer = mMailServerTextBox.Text.Trim();
						String toEmail = mToEmailTextBox.Text.Trim();
						String fromEmail = mFromEmailTextBox.Text.Trim();
						String fromDomain = mFromDomainTextBox.Text.Trim();
						String userName = mUserNameTextBox.Text.Trim();
						String password = mPasswordTextBox.Text.Trim();

						connection.SetMailConfiguration( toEmail, fromEmail, fromDomain, mailServer, userName, password );

						MessageBox.Show( this, CDPLang.GetCDPLang().GetString("T1662","Mail settings saved."), Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Information );

						// After a successful save, the dialog goes back to the read-only state. If
						// the save throws, this is skipped and editing continues with Save still
						// enabled.
						SetEditable( false );

						mSendTestEmailButton.Enabled	= true;
						mEditButton.Enabled				= true;
						mSaveButton.Enabled				= false;
					}
				}
				catch( Exception ex )
				{
					AppMonitor.getInstance().logException( ex );
					MessageBox.Show( this, CDPLang.GetCDPLang().GetString("T1663","Unable to save mail settings."), Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
			}
		}

		/// <summary>
		/// TestMailConfiguration takes no field values, so the test never reads the text boxes.
		/// Because this button is disabled while editing, the test always runs against the settings
		/// last loaded or saved.
		/// </summary>
		private void mSendTestEmailButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				using ( new DratavoCursor( Cursors.WaitCursor ) )
				{
					var connection = DratavoConnectionManager.GetConnection();

					connection.TestMailConfiguration();

					MessageBox.Show( this, CDPLang.GetCDPLang().GetString("T1664","Test email sent."), Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Information );
				}
			}
			catch( Exception ex )
			{
				AppMonitor.getInstance().logException( ex );
				MessageBox.Show( this, CDPLang.GetCDPLang().GetString("T1665","Unable to send test email."), Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Checks run in a fixed order and stop at the first failure, leaving that message in red.
		/// For example, an empty server with a bad To address reports only the server. The label
		/// turns black only when every check passes.
		/// </summary>
		private bool ValidateSettings()
		{
			CDPLang lpi = CDPLang.GetCDPLang();

			mStatusLabel.ForeColor = Color.Red;

			if ( mMailServerTextBox.Text.Trim() == String.Empty )
			{
				mStatusLabel.Text = lpi.GetString( "T1667", "Mail server is required." );
				return false;
			}
			if ( mToEmailTextBox.Text.Trim() == String.Empty )
			{
				mStatusLabel.Text = lpi.GetString( "T1668", "To email is required." );
				return false;
			}
			if ( !Regex.IsMatch( mToEmailTextBox.Text, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$" ) )
			{
				mStatusLabel.Text = lpi.GetString( "T1669", "To email is not a valid email address." );
				return false;
			}
			if ( mFromEmailTextBox.Text.Trim() == String.Empty )
			{
				mStatusLabel.Text = lpi.GetString( "T1670", "From email address is required." );
				return false;
			}
			if ( !Regex.IsMatch( mFromEmailTextBox.Text, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$" ) )
			{
				mStatusLabel.Text = lpi.GetString( "T1671", "From email is not a valid email address." );
				return false;
			}
			if ( mFromDomainTextBox.Text.Trim() == String.Empty )
			{
				mStatusLabel.Text = lpi.GetString( "T1672", "From email domain is required." );
				return false;
			}
			// A password without a user name is rejected, but a user name without a password is
			// accepted.
			if ( mPasswordTextBox.Text.Trim() != String.Empty && mUserNameTextBox.Text.Trim() == String.Empty )
			{
				mStatusLabel.Text = lpi.GetString( "T1673", "User name is required if password is entered." );
				return false;
			}
			// Trimmed values are compared, so two empty boxes count as a match.
			if ( mPasswordTextBox.Text.Trim() != mPassword2TextBox.Text.Trim() )
			{
				mStatusLabel.Text = lpi.GetString( "T1690", "Passwords do not match." );
				return false;
			}
			mStatusLabel.ForeColor = Color.Black;
			return true;
		}

		/// <summary>
		/// Disabling Send Test while editing keeps a test from running before the edited values are
		/// saved.
		/// </summary>
		private void mEditButton_Click(object sender, System.EventArgs e)
		{
			SetEditable( true );

			mSendTestEmailButton.Enabled	= false;
			mEditButton.Enabled				= false;
			mSaveButton.Enabled				= true;
		}

		/// <summary>
		/// Changes only the input boxes. The buttons and the status label are set by the callers.
		/// </summary>
		private void SetEditable( Boolean editable )
		{
			mMailServerTextBox.Enabled			= editable;
			mToEmailTextBox.Enabled				= editable;
			mFromEmailTextBox.Enabled			= editable;
			mFromDomainTextBox.Enabled			= editable;
			mUserNameTextBox.Enabled			= editable;
			mPasswordTextBox.Enabled			= editable;
			mPassword2TextBox.Enabled			= editable;
		}

		/// <summary>
		/// An enabled Save button means unsaved edits may exist. The question defaults to No
		/// (Button2), and answering No keeps the dialog open.
		/// </summary>
		private void mCloselButton_Click(object sender, System.EventArgs e)
		{
			if ( ( mSaveButton.Enabled == false ) || ( MessageBox.Show( this, CDPLang.GetCDPLang().GetString("T1666","Abandon changes and close?"), Application.CompanyName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 ) == DialogResult.Yes ) )
			{
				this.Close();
			}
		}

	}

}
