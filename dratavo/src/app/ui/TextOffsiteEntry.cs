/*
 * Modal prompt for one line of text plus an offsite checkbox; RootFolderManagement uses it to
 * enter or edit a root folder path. The caller calls initialize with the title, instruction,
 * starting value and offsite state, shows the form, and reads getValue and getIsOffsite after OK.
 * Accept is enabled only while the box has text. InitLang sets default captions in the
 * constructor, and initialize then overwrites the window title, so initialize must be called after
 * construction.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using dratavo.arch.lang;

namespace dratavo.app.ui
{
	/// <summary>
	/// Dialog for entering a single line of text with an offsite option.
	/// </summary>
	public class TextOffsiteEntry : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label mTitleLabel;
		private System.Windows.Forms.TextBox mEditBox;
		private System.Windows.Forms.Button mAcceptButton;
		private System.Windows.Forms.Button mCancelButton;
		/// <summary>
		/// Its Checked state is set by initialize and read back through getIsOffsite.
		/// </summary>
		private System.Windows.Forms.CheckBox mOffsiteCheckBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		//--------------------------------------------------
		public TextOffsiteEntry()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must run after InitializeComponent; a failed lookup is logged and the designer texts
			// stay in place.
			InitLang();
		}

		//--------------------------------------------------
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

		//--------------------------------------------------
		private void InitLang()
		{
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();

				this.mAcceptButton.Text = lang.GetString("T1532", "&Save");
				this.mCancelButton.Text = lang.GetString("T1156", "&Cancel");
				this.mOffsiteCheckBox.Text = lang.GetString("T1329", "Set For Offsite Backup");
				// This title is only a default; initialize replaces it with the caller's title.
				this.Text = lang.GetString("T1609", "Extension Filter");
			}
			catch(Exception excp)
			{
				AppMonitor.getInstance().logException(excp);
			}
		}

		#region Windows Form Designer generated code
		//--------------------------------------------------
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mTitleLabel = new System.Windows.Forms.Label();
			this.mEditBox = new System.Windows.Forms.TextBox();
			this.mAcceptButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mOffsiteCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// mTitleLabel
			// 
			this.mTitleLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mTitleLabel.Location = new System.Drawing.Point(10, 10);
			this.mTitleLabel.Name = "mTitleLabel";
			this.mTitleLabel.Size = new System.Drawing.Size(342, 22);
			this.mTitleLabel.TabIndex = 0;
			// 
			// mEditBox
			// 
			this.mEditBox.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.mEditBox.Location = new System.Drawing.Point(10, 32);
			this.mEditBox.MaxLength = 1000;
			this.mEditBox.Name = "mEditBox";
			this.mEditBox.Size = new System.Drawing.Size(342, 20);
			this.mEditBox.TabIndex = 1;
			this.mEditBox.Text = "";
			this.mEditBox.TextChanged += new System.EventHandler(this.mEditBox_TextChanged);
			// 
			// mAcceptButton
			// 
			this.mAcceptButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.mAcceptButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAcceptButton.Location = new System.Drawing.Point(104, 88);
			this.mAcceptButton.Name = "mAcceptButton";
			this.mAcceptButton.Size = new System.Drawing.Size(120, 24);
			this.mAcceptButton.TabIndex = 2;
			this.mAcceptButton.Text = "&Save";
			this.mAcceptButton.Click += new System.EventHandler(this.mAcceptButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(232, 88);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(120, 24);
			this.mCancelButton.TabIndex = 3;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mOffsiteCheckBox
			// 
			this.mOffsiteCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.mOffsiteCheckBox.Location = new System.Drawing.Point(16, 64);
			this.mOffsiteCheckBox.Name = "mOffsiteCheckBox";
			this.mOffsiteCheckBox.Size = new System.Drawing.Size(336, 16);
			this.mOffsiteCheckBox.TabIndex = 4;
			this.mOffsiteCheckBox.Text = "Set For Offsite Backup";
			// 
			// TextOffsiteEntry
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(362, 120);
			this.Controls.Add(this.mOffsiteCheckBox);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mAcceptButton);
			this.Controls.Add(this.mEditBox);
			this.Controls.Add(this.mTitleLabel);
			this.DockPadding.All = 10;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TextOffsiteEntry";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Extension Filter";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Initializes the dialog box.
		/// </summary>
		/// <param name="aTitleLabel">The title of the dialog.</param>
		/// <param name="aDescriptionLabel">The descriptive instruction.</param>
		/// <param name="aValue">Initial value for the entry.</param>
		/// <param name="isOffsite">Initial state of the offsite option.</param>
		//--------------------------------------------------
		public void initialize(string aTitleLabel, string aDescriptionLabel, string aValue, bool isOffsite)
		{		
			// The checkbox is set before the text, so the offsite state is in place whatever
			// happens to the Accept button below.
			this.mOffsiteCheckBox.Checked = isOffsite;
			this.mTitleLabel.Text = aDescriptionLabel;
			this.Text = aTitleLabel;
			this.mEditBox.Text = aValue;

			// As in TextEntry, an empty start value cannot be saved until something is typed.
			if (this.mEditBox.Text.Length == 0)
			{
				this.mAcceptButton.Enabled = false;
			}
		}

		//*******************************************************************************/
		public void disableEdit()
		{
			// Only the text box is disabled; the checkbox and both buttons stay usable, so the
			// offsite flag can still be changed.
			this.mEditBox.Enabled = false;
		}

		/// <summary>
		/// Retrieves the main text from the entry box.
		/// </summary>
		/// <returns>The entered text.</returns>
		//--------------------------------------------------
		public string	getValue()
		{						
			// Returned untrimmed; RootFolderManagement trims the value and removes one trailing
			// backslash itself.
			return mEditBox.Text;
		}

		//--------------------------------------------------
		public bool	getIsOffsite()
		{						
			// Reflects the checkbox at the time of the call, whether or not the user changed it.
			return mOffsiteCheckBox.Checked;
		}

		//--------------------------------------------------
		private void mAcceptButton_Click(object sender, System.EventArgs e)
		{
			// OK tells the caller to read getValue and getIsOffsite.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		//--------------------------------------------------
		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		//--------------------------------------------------
		private void mEditBox_TextChanged(object sender, System.EventArgs e)
		{
			// Keeps Accept in step with the box after each change, so an emptied box cannot be
			// saved.
			if (this.mEditBox.Text.Length > 0)
			{
				this.mAcceptButton.Enabled = true;
			}
			else
			{
				this.mAcceptButton.Enabled = false;
			}
		}
	}
}
