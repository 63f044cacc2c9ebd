using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace dratavo.tester
{
	/// <summary>
	/// Asks how many times a test is to run. Iterations is 0 unless OK is pressed, and
	/// Int32.MaxValue when the test is to run until it is stopped (shown as "Infinite").
	/// </summary>
	public class IterationDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label mTestNameLabel;
		private System.Windows.Forms.NumericUpDown mIterationsUpDown;
		private System.Windows.Forms.CheckBox mInfiniteCheckBox;
		private System.Windows.Forms.Button mOKButton;
		private System.Windows.Forms.Button mCancelButton;
		private int mIterations = 0;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public IterationDialog(string testName)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			mTestNameLabel.Text = testName;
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.mTestNameLabel = new System.Windows.Forms.Label();
			this.mIterationsUpDown = new System.Windows.Forms.NumericUpDown();
			this.mInfiniteCheckBox = new System.Windows.Forms.CheckBox();
			this.mOKButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.mIterationsUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// mTestNameLabel
			// 
			this.mTestNameLabel.Location = new System.Drawing.Point(16, 16);
			this.mTestNameLabel.Name = "mTestNameLabel";
			this.mTestNameLabel.Size = new System.Drawing.Size(264, 16);
			this.mTestNameLabel.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 44);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Iterations:";
			// 
			// mIterationsUpDown
			// 
			this.mIterationsUpDown.Location = new System.Drawing.Point(96, 40);
			this.mIterationsUpDown.Maximum = new System.Decimal(new int[] {
			100000,
			0,
			0,
			0});
			this.mIterationsUpDown.Minimum = new System.Decimal(new int[] {
			1,
			0,
			0,
			0});
			this.mIterationsUpDown.Name = "mIterationsUpDown";
			this.mIterationsUpDown.Size = new System.Drawing.Size(80, 20);
			this.mIterationsUpDown.TabIndex = 2;
			this.mIterationsUpDown.Value = new System.Decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// mInfiniteCheckBox
			// 
			this.mInfiniteCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mInfiniteCheckBox.Location = new System.Drawing.Point(96, 68);
			this.mInfiniteCheckBox.Name = "mInfiniteCheckBox";
			this.mInfiniteCheckBox.Size = new System.Drawing.Size(184, 20);
			this.mInfiniteCheckBox.TabIndex = 3;
			this.mInfiniteCheckBox.Text = "&Run until stopped";
			this.mInfiniteCheckBox.CheckedChanged += new System.EventHandler(this.mInfiniteCheckBox_CheckedChanged);
			// 
			// mOKButton
			// 
			this.mOKButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mOKButton.Location = new System.Drawing.Point(128, 104);
			this.mOKButton.Name = "mOKButton";
			this.mOKButton.TabIndex = 4;
			this.mOKButton.Text = "&OK";
			this.mOKButton.Click += new System.EventHandler(this.mOKButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(208, 104);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.TabIndex = 5;
			this.mCancelButton.Text = "&Cancel";
			// 
			// IterationDialog
			// 
			this.AcceptButton = this.mOKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(296, 138);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mTestNameLabel);
			this.Controls.Add(this.mIterationsUpDown);
			this.Controls.Add(this.mInfiniteCheckBox);
			this.Controls.Add(this.mOKButton);
			this.Controls.Add(this.mCancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IterationDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Iterations";
			((System.ComponentModel.ISupportInitialize)(this.mIterationsUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public int Iterations
		{
			get
			{
				return mIterations;
			}
		}

		private void mInfiniteCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			mIterationsUpDown.Enabled = !mInfiniteCheckBox.Checked;
		}

		private void mOKButton_Click(object sender, System.EventArgs e)
		{
			if (mInfiniteCheckBox.Checked)
				mIterations = System.Int32.MaxValue;
			else
				mIterations = (int)mIterationsUpDown.Value;
			DialogResult = DialogResult.OK;
		}
	}
}
