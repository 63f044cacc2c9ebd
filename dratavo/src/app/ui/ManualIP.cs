/*
 * Modal dialog that collects an IPv4-style address in four three-character boxes and closes with
 * OK or Cancel stored in DialogResult. A shared key handler lets only digits and backspace into
 * the boxes, and per-box handlers move focus forward on '.'. After the dialog closes, the caller
 * reads getIPAddress and getPort. Captions come from CDPLang, with the designer texts as
 * fallbacks.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using dratavo.arch.lang;

namespace dratavo.app.ui
{
	/// <summary>
	/// Summary description for ManualIP.
	/// </summary>
	public class ManualIP : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button mConnectButton;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.TextBox mIPEdit1;
		private System.Windows.Forms.TextBox mIPEdit2;
		private System.Windows.Forms.TextBox mIPEdit3;
		private System.Windows.Forms.TextBox mIPEdit4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ManualIP()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Every box first gets the digit filter, and boxes 1 to 3 then also get a '.' handler.
			// A multicast event calls each subscriber, so '.' still moves focus even though the
			// filter marks it Handled and keeps it out of the text. Box 4 has no '.' handler, so
			// there '.' is simply dropped.
			mIPEdit1.KeyPress += new KeyPressEventHandler(mIPEdit_KeyPress);
			mIPEdit2.KeyPress += new KeyPressEventHandler(mIPEdit_KeyPress);
			mIPEdit3.KeyPress += new KeyPressEventHandler(mIPEdit_KeyPress);
			mIPEdit4.KeyPress += new KeyPressEventHandler(mIPEdit_KeyPress);
			mIPEdit1.KeyPress += new KeyPressEventHandler(mIPEdit1_KeyPress);
			mIPEdit2.KeyPress += new KeyPressEventHandler(mIPEdit2_KeyPress);
			mIPEdit3.KeyPress += new KeyPressEventHandler(mIPEdit3_KeyPress);

			// Runs after InitializeComponent because it overwrites the designer captions.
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

		private void InitLang()
		{
			// A failure is only logged: captions set before it keep the translated text, and the
			// rest keep the designer text.
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();
				label1.Text = lang.GetString("T1573", "IP Address") + ":";
				mConnectButton.Text = lang.GetString("T1574", "&Connect");
				mCancelButton.Text = lang.GetString("T1156", "&Cancel");
				this.Text = lang.GetString("T1005", "Manual Connection");
			}
			catch (Exception ex)
			{
				AppMonitor.getInstance().logException(ex);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mIPEdit1 = new System.Windows.Forms.TextBox();
			this.mIPEdit2 = new System.Windows.Forms.TextBox();
			this.mIPEdit3 = new System.Windows.Forms.TextBox();
			this.mIPEdit4 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.mConnectButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mIPEdit1
			// 
			this.mIPEdit1.Location = new System.Drawing.Point(16, 32);
			this.mIPEdit1.MaxLength = 3;
			this.mIPEdit1.Name = "mIPEdit1";
			this.mIPEdit1.Size = new System.Drawing.Size(32, 20);
			this.mIPEdit1.TabIndex = 0;
			this.mIPEdit1.Text = "";
			// 
			// mIPEdit2
			// 
			this.mIPEdit2.Location = new System.Drawing.Point(56, 32);
			this.mIPEdit2.MaxLength = 3;
			this.mIPEdit2.Name = "mIPEdit2";
			this.mIPEdit2.Size = new System.Drawing.Size(32, 20);
			this.mIPEdit2.TabIndex = 1;
			this.mIPEdit2.Text = "";
			// 
			// mIPEdit3
			// 
			this.mIPEdit3.Location = new System.Drawing.Point(96, 32);
			this.mIPEdit3.MaxLength = 3;
			this.mIPEdit3.Name = "mIPEdit3";
			this.mIPEdit3.Size = new System.Drawing.Size(32, 20);
			this.mIPEdit3.TabIndex = 2;
			this.mIPEdit3.Text = "";
			// 
			// mIPEdit4
			// 
			this.mIPEdit4.Location = new System.Drawing.Point(136, 32);
			this.mIPEdit4.MaxLength = 3;
			this.mIPEdit4.Name = "mIPEdit4";
			this.mIPEdit4.Size = new System.Drawing.Size(32, 20);
			this.mIPEdit4.TabIndex = 3;
			this.mIPEdit4.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "IP Address:";
			// 
			// mConnectButton
			// 
			this.mConnectButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mConnectButton.Location = new System.Drawing.Point(32, 64);
			this.mConnectButton.Name = "mConnectButton";
			this.mConnectButton.Size = new System.Drawing.Size(64, 24);
			this.mConnectButton.TabIndex = 17;
			this.mConnectButton.Text = "&Connect";
			this.mConnectButton.Click += new System.EventHandler(this.mConnectButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(104, 64);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(64, 24);
			this.mCancelButton.TabIndex = 18;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(48, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(8, 8);
			this.label3.TabIndex = 19;
			this.label3.Text = ".";
			this.label3.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label4.Location = new System.Drawing.Point(88, 40);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(8, 8);
			this.label4.TabIndex = 20;
			this.label4.Text = ".";
			this.label4.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(128, 40);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(8, 8);
			this.label5.TabIndex = 21;
			this.label5.Text = ".";
			this.label5.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// ManualIP
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(186, 94);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mConnectButton);
			this.Controls.Add(this.mIPEdit4);
			this.Controls.Add(this.mIPEdit3);
			this.Controls.Add(this.mIPEdit2);
			this.Controls.Add(this.mIPEdit1);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ManualIP";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Manual Connection";
			this.ResumeLayout(false);

		}
		#endregion

		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void mConnectButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		public string getPort()
		{
			return "1000";
		}

		public string getIPAddress()
		{
			// Joins the box texts as typed, with dots between them; for example, 192, 168, an
			// empty box and 5 give "192.168..5".
			return mIPEdit1.Text + "." + mIPEdit2.Text + "." + mIPEdit3.Text + "." + mIPEdit4.Text;
		}
		
		private void mIPEdit_KeyPress(object sender, KeyPressEventArgs e)
		{
			// (char)8 is backspace, and letting it through keeps deletion working.
			if((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != (char)8 )
			{
				e.Handled = true;
			}
		}

		private void mIPEdit1_KeyPress(object sender, KeyPressEventArgs e)
		{
			if(e.KeyChar == '.')
			{
				mIPEdit2.Focus();
			}
		}

		private void mIPEdit2_KeyPress(object sender, KeyPressEventArgs e)
		{
			if(e.KeyChar == '.')
			{
				mIPEdit3.Focus();
			}
		}

		private void mIPEdit3_KeyPress(object sender, KeyPressEventArgs e)
		{
			if(e.KeyChar == '.')
			{
				mIPEdit4.Focus();
			}
		}
	}
}
