/*
 * Modal prompt for one line of text: the caller calls initialize to set the length limit, captions
 * and starting value, shows the form, and reads getValue once the result is OK. Accept is enabled
 * only while the box holds text, and Cancel returns DialogResult.Cancel. Only the Cancel caption
 * is localized here; the title, instruction and accept caption come from initialize.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using dratavo.arch.lang;

namespace dratavo.app.ui
{
	/// <summary>
	/// Dialog for entering a single line of text.
	/// </summary>
	public class TextEntry : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label mTitleLabel;
		private System.Windows.Forms.TextBox mEditBox;
		private System.Windows.Forms.Button mAcceptButton;
		private System.Windows.Forms.Button mCancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		//--------------------------------------------------
		public TextEntry()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent because it replaces the text of a control created
			// there.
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

				this.mCancelButton.Text = lang.GetString("T1156", "&Cancel");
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
			this.SuspendLayout();
			// 
			// mTitleLabel
			// 
			this.mTitleLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mTitleLabel.Location = new System.Drawing.Point(10, 10);
			this.mTitleLabel.Name = "mTitleLabel";
			this.mTitleLabel.Size = new System.Drawing.Size(252, 22);
			this.mTitleLabel.TabIndex = 0;
			this.mTitleLabel.Text = "[instruction]";
			// 
			// mEditBox
			// 
			this.mEditBox.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.mEditBox.Location = new System.Drawing.Point(10, 32);
			this.mEditBox.MaxLength = 4;
			this.mEditBox.Name = "mEditBox";
			this.mEditBox.Size = new System.Drawing.Size(252, 20);
			this.mEditBox.TabIndex = 1;
			this.mEditBox.Text = "";
			this.mEditBox.TextChanged += new System.EventHandler(this.mEditBox_TextChanged);
			// 
			// mAcceptButton
			// 
			this.mAcceptButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAcceptButton.Location = new System.Drawing.Point(40, 64);
			this.mAcceptButton.Name = "mAcceptButton";
			this.mAcceptButton.Size = new System.Drawing.Size(104, 24);
			this.mAcceptButton.TabIndex = 2;
			this.mAcceptButton.Text = "[save]";
			this.mAcceptButton.Click += new System.EventHandler(this.mAcceptButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(152, 64);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(104, 24);
			this.mCancelButton.TabIndex = 3;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// TextEntry
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(272, 94);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mAcceptButton);
			this.Controls.Add(this.mEditBox);
			this.Controls.Add(this.mTitleLabel);
			this.DockPadding.All = 10;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TextEntry";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "[title]";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Initializes the dialog box.
		/// </summary>
		/// <param name="aMaxLength">The maximum allowable length for the entry.</param>
		/// <param name="aTitleLabel">The title of the dialog.</param>
		/// <param name="aDescriptionLabel">The descriptive instruction.</param>
		/// <param name="anAcceptLabel">The title of the "Accept" button.</param>
		/// <param name="aValue">Initial value for the entry.</param>
		//--------------------------------------------------
		public void initialize(int aMaxLength, string aTitleLabel, string aDescriptionLabel, string anAcceptLabel, string aValue)
		{
			// This overrides the designer's limit of 4 characters; in WinForms, MaxLength limits
			// typing but not text assigned through Text.
			this.mEditBox.MaxLength = aMaxLength;
			this.mTitleLabel.Text = aDescriptionLabel;
			this.Text = aTitleLabel;
			this.mAcceptButton.Text = anAcceptLabel;
			this.mEditBox.Text = aValue;

			// If the starting value is empty the box text does not change, so TextChanged cannot
			// be relied on to disable Accept.
			if (this.mEditBox.Text.Length == 0)
			{
				this.mAcceptButton.Enabled = false;
			}
		}

		/// <summary>
		/// Retrieves the main text from the entry box.
		/// </summary>
		/// <returns>The entered text.</returns>
		//--------------------------------------------------
		public string	getValue()
		{						
			// The text is returned untrimmed, exactly as entered.
			return mEditBox.Text;
		}


		//--------------------------------------------------
		private void mAcceptButton_Click(object sender, System.EventArgs e)
		{
			// OK signals to the caller that getValue holds an accepted value.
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
			// Re-evaluated on every edit, so clearing the box disables Accept again.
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
