using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Management;

using dratavo.arch.lang;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.app.ui;

namespace dratavo.admin
{
	public class HelpAboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox mLogoPictureBox;
		private System.Windows.Forms.Button mOKButton;
		private System.Windows.Forms.Label mCopyrightLabel;
		private System.Windows.Forms.Label mCompNameLabel;
		private System.Windows.Forms.Label mAppNameLabel;
		private System.Windows.Forms.Label mLocalVersionLabel;
		private System.Windows.Forms.Label mLocalVersionLabelLabel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HelpAboutForm()
		{
			InitializeComponent();
			// This must run after InitializeComponent because it writes to the controls created
			// there. Any exception is logged, and the texts not yet set keep their designer
			// defaults.
			InitLang();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitLang()
		{
			try
			{
				CDPLang language = CDPLang.GetCDPLang();
				this.mOKButton.Text = language.GetString("T1146","&OK");
				this.mLocalVersionLabelLabel.Text = language.GetString("T1147","Version")+":";
				this.Text = language.GetString("T1148","About");
			}
			catch(System.Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HelpAboutForm));
			mLogoPictureBox = new System.Windows.Forms.PictureBox();
			mOKButton = new System.Windows.Forms.Button();
			mCompNameLabel = new System.Windows.Forms.Label();
			mCopyrightLabel = new System.Windows.Forms.Label();
			mAppNameLabel = new System.Windows.Forms.Label();
			mLocalVersionLabel = new System.Windows.Forms.Label();
			mLocalVersionLabelLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mLogoPictureBox
			// 
			this.mLogoPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("mLogoPictureBox.Image")));
			this.mLogoPictureBox.Location = new System.Drawing.Point(16, 16);
			this.mLogoPictureBox.Name = "mLogoPictureBox";
			this.mLogoPictureBox.Size = new System.Drawing.Size(32, 32);
			this.mLogoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.mLogoPictureBox.TabIndex = 0;
			this.mLogoPictureBox.TabStop = false;
			// 
			// mOKButton
			// 
			this.mOKButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mOKButton.Location = new System.Drawing.Point(109, 128);
			this.mOKButton.Name = "mOKButton";
			this.mOKButton.TabIndex = 1;
			this.mOKButton.Text = "&OK";
			// 
			// mCompNameLabel
			// 
			this.mCompNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mCompNameLabel.Location = new System.Drawing.Point(72, 16);
			this.mCompNameLabel.Name = "mCompNameLabel";
			this.mCompNameLabel.Size = new System.Drawing.Size(200, 23);
			this.mCompNameLabel.TabIndex = 2;
			// 
			// mCopyrightLabel
			// 
			this.mCopyrightLabel.Location = new System.Drawing.Point(16, 96);
			this.mCopyrightLabel.Name = "mCopyrightLabel";
			this.mCopyrightLabel.Size = new System.Drawing.Size(256, 23);
			this.mCopyrightLabel.TabIndex = 7;
			// 
			// mAppNameLabel
			// 
			this.mAppNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mAppNameLabel.Location = new System.Drawing.Point(72, 40);
			this.mAppNameLabel.Name = "mAppNameLabel";
			this.mAppNameLabel.Size = new System.Drawing.Size(200, 23);
			this.mAppNameLabel.TabIndex = 8;
			// 
			// mLocalVersionLabel
			// 
			this.mLocalVersionLabel.Location = new System.Drawing.Point(128, 72);
			this.mLocalVersionLabel.Name = "mLocalVersionLabel";
			this.mLocalVersionLabel.Size = new System.Drawing.Size(88, 23);
			this.mLocalVersionLabel.TabIndex = 3;
			// 
			// mLocalVersionLabelLabel
			// 
			this.mLocalVersionLabelLabel.Location = new System.Drawing.Point(16, 72);
			this.mLocalVersionLabelLabel.Name = "mLocalVersionLabelLabel";
			this.mLocalVersionLabelLabel.Size = new System.Drawing.Size(104, 23);
			this.mLocalVersionLabelLabel.TabIndex = 4;
			this.mLocalVersionLabelLabel.Text = "Version:";
			// 
			// HelpAboutForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 160);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.mAppNameLabel,
																		  this.mCopyrightLabel,
																		  this.mLocalVersionLabelLabel,
																		  this.mLocalVersionLabel,
																		  this.mCompNameLabel,
																		  this.mOKButton,
																		  this.mLogoPictureBox});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HelpAboutForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.Load += new System.EventHandler(this.HelpAboutForm_Load);
			this.ResumeLayout(false);
		
        }

		#endregion

		/// <summary>
		/// The values are read here at load time, not in the constructor, so they reflect the
		/// application's state when the dialog opens.
		/// </summary>
		private void HelpAboutForm_Load(object sender, System.EventArgs e)
		{
			mCompNameLabel.Text = Application.CompanyName;
			mAppNameLabel.Text = AppMonitor.getInstance().getForm().getApplicationName();
			mLocalVersionLabel.Text = DratavoClientConnection.GetClientVersion();

			mCopyrightLabel.Text = CDPLang.GetCDPLang().Copyright;
		}
	}
}
