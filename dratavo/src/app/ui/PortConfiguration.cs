/*
 * Modal dialog that lets the user pick one port from a drop-down list and reports the outcome
 * through its dialog result. A caller fills the list with init, which also preselects the current
 * port, then shows the form; after an OK result it reads the choice with getSelectedPort. The
 * Update and Cancel buttons set the result to OK or Cancel before closing, and ShowDialog returns
 * that result.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;


namespace dratavo.app.ui
{
	public class PortConfiguration : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Button mAcceptButton;
        private System.Windows.Forms.Label mTitleLabel;
		private System.Windows.Forms.ComboBox mPortComboBox;
		/// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components = null;

		public PortConfiguration()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.mPortComboBox = new System.Windows.Forms.ComboBox();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mAcceptButton = new System.Windows.Forms.Button();
			this.mTitleLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mPortComboBox
			// 
			this.mPortComboBox.DropDownStyle=System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mPortComboBox.Location = new System.Drawing.Point(8, 32);
			this.mPortComboBox.Name = "mPortComboBox";
			this.mPortComboBox.Size = new System.Drawing.Size(256, 21);
			this.mPortComboBox.TabIndex = 8;
			// 
			// mCancelButton
			// 
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.mCancelButton.Location = new System.Drawing.Point(200, 64);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(64, 24);
			this.mCancelButton.TabIndex = 7;
			this.mCancelButton.Text = "Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mAcceptButton
			// 
			this.mAcceptButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.mAcceptButton.Location = new System.Drawing.Point(128, 64);
			this.mAcceptButton.Name = "mAcceptButton";
			this.mAcceptButton.Size = new System.Drawing.Size(64, 24);
			this.mAcceptButton.TabIndex = 6;
			this.mAcceptButton.Text = "Update";
			this.mAcceptButton.Click += new System.EventHandler(this.mAcceptButton_Click);
			// 
			// mTitleLabel
			// 
			this.mTitleLabel.Location = new System.Drawing.Point(8, 11);
			this.mTitleLabel.Name = "mTitleLabel";
			this.mTitleLabel.Size = new System.Drawing.Size(252, 22);
			this.mTitleLabel.TabIndex = 5;
			this.mTitleLabel.Text = "Outbound Port:";
			
			// 
			// PortConfiguration
			// 

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(272, 94);
			this.Controls.Add(this.mPortComboBox);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mAcceptButton);
			this.Controls.Add(this.mTitleLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PortConfiguration";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "PritaVio Portal Connection ";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Setup ui up
		/// </summary>
		/// <param name="aPortList"></param>
		/// <param name="aCurrentPort"></param>
		public void init(ArrayList aPortList, string aCurrentPort)
		{
			// Stays 0 when the current port is not in the list, so the first entry is preselected,
			// e.g. current "8080" against "80","2000" selects "80".
			int ndx = 0;

			//select the current port
			for (int cnt = 0; cnt < aPortList.Count; cnt++)
			{
				string p = (string) aPortList[cnt];
				mPortComboBox.Items.Add( p );

				// Strings are compared by value; if the list holds the current port twice, the
				// later index wins.
				if (p == aCurrentPort)
					ndx = cnt;

			}

			mPortComboBox.SelectedIndex = ndx;
		}

		public string getSelectedPort()
		{
			// The drop-down list style keeps the user from typing a value, and init sets an index,
			// so this reads one of the entries init added.
			int ndx = mPortComboBox.SelectedIndex;
			return (string) mPortComboBox.Items[ndx];
		}

		/// <summary>
		/// Updating has been accepted by customer so close this dialog and return dialog results.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void mAcceptButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Updating was cancel set results to cancel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

	}


}
