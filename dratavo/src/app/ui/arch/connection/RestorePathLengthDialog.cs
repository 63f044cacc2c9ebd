/*
 * Modal prompt for a file whose restore path is too long, showing that path and offering Skip
 * File, Skip All or Cancel. Each button stores its choice in mResult and closes the form, and the
 * caller reads the choice through Result after the dialog returns. Captions come from CDPLang;
 * failures are logged and the designer texts are kept.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using dratavo.arch.lang;

namespace dratavo.app.ui.arch.connection
{
	/// <summary>
	/// Summary description for RestorePathLengthDialog.
	/// </summary>
	public class RestorePathLengthDialog : System.Windows.Forms.Form
	{
		#region Members
		private System.Windows.Forms.Label mMessageLabel;
		private System.Windows.Forms.Button mSkipFileButton;
		private System.Windows.Forms.Button mSkipAllButton;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Label mPathLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Holds SkipFile, the enum's zero value, until a button handler assigns it, so any close
		/// that bypasses the buttons reports SkipFile.
		/// </summary>
		private RestorePathLengthResult mResult;
		#endregion
		
		#region Constructors and Destructors
		public RestorePathLengthDialog(string path)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The path goes in its own label, below the fixed message.
			mPathLabel.Text = path;
			InitLang();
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
		#endregion

		private void InitLang()
		{
			// Exceptions are logged so the dialog still opens, with designer captions for any text
			// not yet replaced.
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();

				mMessageLabel.Text = lang.GetString("T1645", "The restore path of this file would exceed the maximum path length allowed by the system. This file cannot be restored.");
				mSkipFileButton.Text = lang.GetString("T1646", "&Skip File");
				mSkipAllButton.Text = lang.GetString("T1647", "Skip &All");
				mCancelButton.Text = lang.GetString("T1648", "&Cancel");
				this.Text = lang.GetString("T", "Restore Path Length");

			}
			catch (Exception ex)
			{
				AppMonitor.getInstance().logException(ex);
			}
		}

		#region Windows Form Designer Generated Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mMessageLabel = new System.Windows.Forms.Label();
			this.mSkipFileButton = new System.Windows.Forms.Button();
			this.mSkipAllButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mPathLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mMessageLabel
			// 
			this.mMessageLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mMessageLabel.Location = new System.Drawing.Point(9, 8);
			this.mMessageLabel.Name = "mMessageLabel";
			this.mMessageLabel.Size = new System.Drawing.Size(304, 32);
			this.mMessageLabel.TabIndex = 0;
			this.mMessageLabel.Text = "The restore path of this file would exceed the maximum path length allowed by the" +
				" system. This file cannot be restored.";
			// 
			// mSkipFileButton
			// 
			this.mSkipFileButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mSkipFileButton.Location = new System.Drawing.Point(8, 120);
			this.mSkipFileButton.Name = "mSkipFileButton";
			this.mSkipFileButton.Size = new System.Drawing.Size(96, 23);
			this.mSkipFileButton.TabIndex = 1;
			this.mSkipFileButton.Text = "&Skip File";
			this.mSkipFileButton.Click += new System.EventHandler(this.mSkipFileButton_Click);
			// 
			// mSkipAllButton
			// 
			this.mSkipAllButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mSkipAllButton.Location = new System.Drawing.Point(112, 120);
			this.mSkipAllButton.Name = "mSkipAllButton";
			this.mSkipAllButton.Size = new System.Drawing.Size(96, 23);
			this.mSkipAllButton.TabIndex = 2;
			this.mSkipAllButton.Text = "Skip &All";
			this.mSkipAllButton.Click += new System.EventHandler(this.mSkipAllButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(216, 120);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(96, 23);
			this.mCancelButton.TabIndex = 3;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mPathLabel
			// 
			this.mPathLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mPathLabel.Location = new System.Drawing.Point(9, 48);
			this.mPathLabel.Name = "mPathLabel";
			this.mPathLabel.Size = new System.Drawing.Size(304, 64);
			this.mPathLabel.TabIndex = 4;
			// 
			// RestorePathLengthDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(322, 152);
			this.ControlBox = false;
			this.Controls.Add(this.mPathLabel);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mSkipAllButton);
			this.Controls.Add(this.mSkipFileButton);
			this.Controls.Add(this.mMessageLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "RestorePathLengthDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Restore Path Length";
			this.ResumeLayout(false);

		}
		#endregion

		#region Public
		public RestorePathLengthResult Result
		{
			get
			{
				return mResult;
			}
		}
		#endregion

		#region Events
		private void mSkipFileButton_Click(object sender, System.EventArgs e)
		{
			mResult = RestorePathLengthResult.SkipFile;
			this.Close();
		}

		private void mSkipAllButton_Click(object sender, System.EventArgs e)
		{
			mResult = RestorePathLengthResult.SkipAll;
			this.Close();
		}

		/// <summary>
		/// Also reached by Escape, because the form's CancelButton is this button.
		/// </summary>
		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			mResult = RestorePathLengthResult.Cancel;
			this.Close();
		}
		#endregion

		#region Enumerations
		/// <summary>
		/// Values are 0, 1 and 2 in declaration order.
		/// </summary>
		public enum RestorePathLengthResult : int
		{
			SkipFile,
			SkipAll,
			Cancel
		}
		#endregion
	}
}
