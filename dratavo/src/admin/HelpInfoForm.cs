/*
 * Shows a help message in a read-only rich text box, with an OK button that closes the dialog and
 * a button that opens web help. Callers fill the box through SetMessage. It writes the header,
 * then appends the body, and restyles each part by selecting its range.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using dratavo.arch.lang;
using dratavo.app.ui;

namespace dratavo.admin
{
	public class HelpInfoForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RichTextBox mRichTextBox;
		private System.Windows.Forms.Button mOKButton;
		private System.Windows.Forms.Button mOpenFAQButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HelpInfoForm()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because it sets captions on the buttons created
			// there.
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
				// Shares key T1146 with the About dialog's OK button.
				this.mOKButton.Text = language.GetString("T1146","&OK");
				this.mOpenFAQButton.Text = language.GetString("T1149","&Further Information");
				this.Text = language.GetString("T1150","Help Information");
			}
			catch(System.Exception e)
			{
				// If a lookup fails, the designer's English captions stay in place.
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.mRichTextBox = new System.Windows.Forms.RichTextBox();
			this.mOKButton = new System.Windows.Forms.Button();
			this.mOpenFAQButton = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.mRichTextBox});
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(368, 408);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			// 
			// mRichTextBox
			// 
			this.mRichTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mRichTextBox.Location = new System.Drawing.Point(8, 16);
			this.mRichTextBox.Name = "mRichTextBox";
			this.mRichTextBox.ReadOnly = true;
			this.mRichTextBox.Size = new System.Drawing.Size(352, 384);
			this.mRichTextBox.TabIndex = 0;
			this.mRichTextBox.Text = "";
			// 
			// mOKButton
			// 
			this.mOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOKButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mOKButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mOKButton.Location = new System.Drawing.Point(296, 424);
			this.mOKButton.Name = "mOKButton";
			this.mOKButton.TabIndex = 2;
			this.mOKButton.Text = "&OK";
			// 
			// mOpenFAQButton
			// 
			this.mOpenFAQButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOpenFAQButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mOpenFAQButton.Location = new System.Drawing.Point(168, 424);
			this.mOpenFAQButton.Name = "mOpenFAQButton";
			this.mOpenFAQButton.Size = new System.Drawing.Size(112, 23);
			this.mOpenFAQButton.TabIndex = 4;
			this.mOpenFAQButton.Text = "&Further Information";
			this.mOpenFAQButton.Click += new System.EventHandler(this.mOpenFAQButton_Click);
			// 
			// HelpInfoForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(384, 454);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.mOpenFAQButton,
																		  this.groupBox1,
																		  this.mOKButton});
			this.Name = "HelpInfoForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Help Information";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Replaces any earlier message, showing the header in 14pt bold Tahoma and then the body
		/// in 10pt Tahoma after a blank line. The header must not be null, as its length is read.
		/// </summary>
		public void SetMessage (String header, String body)
		{
			ClearText();
			// The order matters: SetHeader assigns Text outright, so the body has to be appended
			// after it or it would be lost.
			SetHeader (header);
			SetBody (body);
		}

		private void ClearText ()
		{
			mRichTextBox.Clear ();
		}

		private void SetHeader (String header)
		{
			mRichTextBox.Text = header;
			// Selecting exactly the header's characters makes the bold 14pt font apply to the
			// header alone.
			mRichTextBox.Select (0, header.Length);
			mRichTextBox.SelectionFont = new Font ("Tahoma", 14, FontStyle.Bold);
		}

		private void SetBody (String body)
		{
			// The body's selection starts at the old end, so it also covers the two line breaks.
			// With header "Help" and body "abc", this gives Select(4, 5).
			int curLength = mRichTextBox.Text.Length;
			mRichTextBox.AppendText ("\n\n" + body);
			mRichTextBox.Select (curLength, mRichTextBox.Text.Length - curLength);
			mRichTextBox.SelectionFont = new Font ("Tahoma", 10);
		}

		/// <summary>
		/// Only the OK button sets a DialogResult, so this button leaves the dialog open.
		/// </summary>
		private void mOpenFAQButton_Click(object sender, System.EventArgs e)
		{
			AppCommand.OpenWebHelp();
		}
	}
}
