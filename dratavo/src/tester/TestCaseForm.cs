/*
 * Modal dialog for editing a test case's description and parameter values. After the designer
 * builds the controls, InitControls copies the class name, description and parameters in and
 * leaves editing disabled. To edit a parameter, the user selects it and presses Edit, which locks
 * OK; types or browses a value; then presses Save, which writes the value into the matching
 * Parameter and reloads the list. OK requires every parameter to have a value and a non-blank
 * description, then stores the trimmed description and closes with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms; 

namespace dratavo.tester
{
	public class TestCaseForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label mClassNameLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button mOKButton;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ListView mParameterListView;
		private System.Windows.Forms.Button mParamSaveButton;
		private System.Windows.Forms.Button mParamEditButton;
		private System.Windows.Forms.Button mParamCancelButton;
		private System.Windows.Forms.Button mFolderBrowseButton; 
		private System.Windows.Forms.Button mFileBrowseButton;
		private System.Windows.Forms.TextBox mParameterTextBox;
		private System.Windows.Forms.Label mParameterLabel;
		private System.Windows.Forms.TextBox mDescriptionTextBox;
		/// <summary>
		/// Save writes parameter values straight into this object, so they stay changed even if the
		/// dialog is then cancelled; the description is written only on OK.
		/// </summary>
		private TestCase mTestCase;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		public TestCaseForm(TestCase testCase)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// InitControls reads mTestCase, so it must be assigned first.
			mTestCase = testCase;
			InitControls();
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.mParameterLabel = new System.Windows.Forms.Label();
			this.mFileBrowseButton = new System.Windows.Forms.Button();
			this.mFolderBrowseButton = new System.Windows.Forms.Button();
			this.mParameterTextBox = new System.Windows.Forms.TextBox();
			this.mParamCancelButton = new System.Windows.Forms.Button();
			this.mParamSaveButton = new System.Windows.Forms.Button();
			this.mParamEditButton = new System.Windows.Forms.Button();
			this.mParameterListView = new System.Windows.Forms.ListView();
			this.mDescriptionTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.mClassNameLabel = new System.Windows.Forms.Label();
			this.mOKButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.groupBox2);
			this.groupBox1.Controls.Add(this.mDescriptionTextBox);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.mClassNameLabel);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(432, 336);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Test";
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.mParameterLabel);
			this.groupBox2.Controls.Add(this.mFileBrowseButton);
			this.groupBox2.Controls.Add(this.mFolderBrowseButton);
			this.groupBox2.Controls.Add(this.mParameterTextBox);
			this.groupBox2.Controls.Add(this.mParamCancelButton);
			this.groupBox2.Controls.Add(this.mParamSaveButton);
			this.groupBox2.Controls.Add(this.mParamEditButton);
			this.groupBox2.Controls.Add(this.mParameterListView);
			this.groupBox2.Location = new System.Drawing.Point(8, 88);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(408, 240);
			this.groupBox2.TabIndex = 4;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Parameters";
			// 
			// mParameterLabel
			// 
			this.mParameterLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mParameterLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mParameterLabel.Location = new System.Drawing.Point(8, 144);
			this.mParameterLabel.Name = "mParameterLabel";
			this.mParameterLabel.Size = new System.Drawing.Size(384, 23);
			this.mParameterLabel.TabIndex = 12;
			// 
			// mFileBrowseButton
			// 
			this.mFileBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mFileBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mFileBrowseButton.Location = new System.Drawing.Point(352, 176);
			this.mFileBrowseButton.Name = "mFileBrowseButton";
			this.mFileBrowseButton.Size = new System.Drawing.Size(40, 23);
			this.mFileBrowseButton.TabIndex = 11;
			this.mFileBrowseButton.Text = "F&ile";
			this.mFileBrowseButton.Click += new System.EventHandler(this.mFileBrowseButton_Click);
			// 
			// mFolderBrowseButton
			// 
			this.mFolderBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mFolderBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mFolderBrowseButton.Location = new System.Drawing.Point(304, 176);
			this.mFolderBrowseButton.Name = "mFolderBrowseButton";
			this.mFolderBrowseButton.Size = new System.Drawing.Size(40, 23);
			this.mFolderBrowseButton.TabIndex = 10;
			this.mFolderBrowseButton.Text = "Fol&der";
			this.mFolderBrowseButton.Click += new System.EventHandler(this.mFolderBrowseButton_Click);
			// 
			// mParameterTextBox
			// 
			this.mParameterTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mParameterTextBox.Location = new System.Drawing.Point(8, 176);
			this.mParameterTextBox.Name = "mParameterTextBox";
			this.mParameterTextBox.Size = new System.Drawing.Size(288, 20);
			this.mParameterTextBox.TabIndex = 9;
			this.mParameterTextBox.Text = "";
			// 
			// mParamCancelButton
			// 
			this.mParamCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mParamCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mParamCancelButton.Location = new System.Drawing.Point(320, 208);
			this.mParamCancelButton.Name = "mParamCancelButton";
			this.mParamCancelButton.TabIndex = 8;
			this.mParamCancelButton.Text = "Ca&ncel";
			this.mParamCancelButton.Click += new System.EventHandler(this.mParamCancelButton_Click);
			// 
			// mParamSaveButton
			// 
			this.mParamSaveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mParamSaveButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mParamSaveButton.Location = new System.Drawing.Point(232, 208);
			this.mParamSaveButton.Name = "mParamSaveButton";
			this.mParamSaveButton.TabIndex = 7;
			this.mParamSaveButton.Text = "S&ave";
			this.mParamSaveButton.Click += new System.EventHandler(this.mParamSaveButton_Click);
			// 
			// mParamEditButton
			// 
			this.mParamEditButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mParamEditButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mParamEditButton.Location = new System.Drawing.Point(144, 208);
			this.mParamEditButton.Name = "mParamEditButton";
			this.mParamEditButton.TabIndex = 6;
			this.mParamEditButton.Text = "&Edit";
			this.mParamEditButton.Click += new System.EventHandler(this.mParamEditButton_Click);
			// 
			// mParameterListView
			// 
			this.mParameterListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mParameterListView.Location = new System.Drawing.Point(8, 16);
			this.mParameterListView.Name = "mParameterListView";
			this.mParameterListView.Size = new System.Drawing.Size(384, 120);
			this.mParameterListView.TabIndex = 5;
			this.mParameterListView.SelectedIndexChanged += new System.EventHandler(this.mParameterListView_SelectedIndexChanged);
			// 
			// mDescriptionTextBox
			// 
			this.mDescriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mDescriptionTextBox.Location = new System.Drawing.Point(112, 56);
			this.mDescriptionTextBox.Name = "mDescriptionTextBox";
			this.mDescriptionTextBox.Size = new System.Drawing.Size(304, 20);
			this.mDescriptionTextBox.TabIndex = 3;
			this.mDescriptionTextBox.Text = "";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(16, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Description";
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Class Name";
			// 
			// mClassNameLabel
			// 
			this.mClassNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mClassNameLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mClassNameLabel.Location = new System.Drawing.Point(112, 24);
			this.mClassNameLabel.Name = "mClassNameLabel";
			this.mClassNameLabel.Size = new System.Drawing.Size(304, 23);
			this.mClassNameLabel.TabIndex = 0;
			// 
			// mOKButton
			// 
			this.mOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOKButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mOKButton.Location = new System.Drawing.Point(272, 352);
			this.mOKButton.Name = "mOKButton";
			this.mOKButton.TabIndex = 1;
			this.mOKButton.Text = "&OK";
			this.mOKButton.Click += new System.EventHandler(this.mOKButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(360, 352);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.TabIndex = 2;
			this.mCancelButton.Text = "&Cancel";
			// 
			// TestCaseForm
			// 
			this.AcceptButton = this.mOKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(448, 382);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mOKButton);
			this.Name = "TestCaseForm";
			this.Text = "Test Case";
			this.Activated += new System.EventHandler(this.TestCaseForm_Activated);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Moves the cursor to the description box each time the form becomes active.
		/// </summary>
		private void TestCaseForm_Activated(object sender, System.EventArgs e)
		{
			mDescriptionTextBox.Focus ();
		}
		private void InitControls ()
		{
			// Keeps the File and Folder browse buttons enabled exactly when the value box is.
			mParameterTextBox.EnabledChanged += new System.EventHandler(this.mParameterTextBox_EnabledChanged);
			mClassNameLabel.Text = mTestCase.ClassName;
			mDescriptionTextBox.Text = mTestCase.Description;
			InitParameterListView ();
			mParamEditButton.Enabled = false;
			mParamSaveButton.Enabled = false;
			mParamCancelButton.Enabled = false;
			// The handler above is already attached, so disabling the box here also disables both
			// browse buttons.
			mParameterTextBox.Enabled = false;
		}
		private void InitParameterListView ()
		{
			mParameterListView.View = View.Details;
			mParameterListView.FullRowSelect = true;
			mParameterListView.Columns.Add ("Name", 150, HorizontalAlignment.Left);
			mParameterListView.Columns.Add ("Value", 150, HorizontalAlignment.Left);
			LoadParametersFromTestCase ();
		}
		private void LoadParametersFromTestCase ()
		{
			if (mParameterListView.SelectedIndices.Count > 0)
				mParameterListView.SelectedIndices[0].ToString ();
			// Rebuilds the list with one row per parameter, name then value; the current selection
			// is lost.
			mParameterListView.Items.Clear ();
			foreach (Parameter param in mTestCase.Parameters)
			{
				string[] item = new string[2];
				item[0] = param.Name;
				item[1] = param.Value;
				mParameterListView.Items.Add (new ListViewItem (item, 0));
			}
		}
		private void mParamEditButton_Click(object sender, System.EventArgs e)
		{
			if (!CheckParameterListViewItemSelected ())
				return;
			ListViewItem item = mParameterListView.SelectedItems[0];
			// The parameter name is kept in this label; Save uses that text to find which
			// parameter to update.
			mParameterLabel.Text = item.SubItems[0].Text;
			mParameterTextBox.Text = item.SubItems[1].Text;
			// OK and Edit stay disabled while an edit is open, so the dialog cannot close or start
			// another edit midway.
			mOKButton.Enabled = false;
			mParamEditButton.Enabled = false;
			mParamSaveButton.Enabled = true;
			mParamCancelButton.Enabled = true;
			mParameterTextBox.Enabled = true;
			mParameterTextBox.Focus ();
		}

		private void mParamSaveButton_Click(object sender, System.EventArgs e)
		{
			string textbox = this.mParameterTextBox.Text;
			// A blank or whitespace-only value is refused and the edit stays open.
			if (textbox == null || textbox.Trim().Length == 0)
			{
				MessageBox.Show(this,"Please enter a value.",Application.CompanyName,MessageBoxButtons.OK,MessageBoxIcon.Information);
				return;
			}
			// Matches by name and updates only the first parameter with that name; any later
			// duplicates are left unchanged.
			foreach (Parameter param in mTestCase.Parameters)
			{
				if (param.Name == mParameterLabel.Text)
				{
					param.Value = mParameterTextBox.Text;
					break;
				}
			}
			mParameterLabel.Text = string.Empty;
			mParameterTextBox.Text = string.Empty;
			mParameterTextBox.Enabled = false;
			mOKButton.Enabled = true;
			mParamEditButton.Enabled = false;
			mParamSaveButton.Enabled = false;
			mParamCancelButton.Enabled = false;
			// Reloading shows the saved value in the list.
			LoadParametersFromTestCase ();
			mDescriptionTextBox.Focus ();
		}
		private void mParamCancelButton_Click(object sender, System.EventArgs e)
		{
			mParameterTextBox.Text = string.Empty;
			mParameterTextBox.Enabled = false;
			mOKButton.Enabled = true;
			// Edit is re-enabled because the previously selected row is still selected.
			mParamEditButton.Enabled = true;
			mParamSaveButton.Enabled = false;
			mParamCancelButton.Enabled = false;
		}
		private void mFolderBrowseButton_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog ();
			dialog.ShowNewFolderButton = false;
			// Only fills the value box; nothing is stored until Save is pressed.
			if (dialog.ShowDialog () == DialogResult.OK)
				mParameterTextBox.Text = dialog.SelectedPath;
		}
		private void mFileBrowseButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog ();
			if (dialog.ShowDialog () == DialogResult.OK)
				mParameterTextBox.Text = dialog.FileName;
		}

		private bool CheckParameterListViewItemSelected ()
		{
			bool rtrnValue = true;
			if (mParameterListView.SelectedIndices.Count == 0)
			{
				MessageBox.Show (this, "Please select a parameter.", 
					Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				rtrnValue = false;
			}
			return rtrnValue;
		}

		/// <summary>
		/// Edit is re-enabled only when no edit is pending, that is, when Save is disabled. This
		/// can also happen on deselection, which is why the Edit handler checks for a selection
		/// itself.
		/// </summary>
		private void mParameterListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!mParamSaveButton.Enabled)
				mParamEditButton.Enabled = true;
		}

		private void mParameterTextBox_EnabledChanged(object sender, System.EventArgs e)
		{
			mFileBrowseButton.Enabled = mParameterTextBox.Enabled;
			mFolderBrowseButton.Enabled = mParameterTextBox.Enabled;
		}

		private void mOKButton_Click(object sender, System.EventArgs e)
		{
			bool pass = true;
			foreach (Parameter param in mTestCase.Parameters)
			{
				// Compares against the empty string only, and stops at the first empty value with
				// a single message.
				if (param.Value == string.Empty)
				{
					MessageBox.Show(this,"Please provide a value for each parameter.",Application.CompanyName,MessageBoxButtons.OK,MessageBoxIcon.Error);
					pass = false;
					break;
				}
			}
			if (pass)
			{
				// The description must contain non-space text; it is stored trimmed.
				if(mDescriptionTextBox.Text.Trim() == string.Empty)
				{
					MessageBox.Show(this,"Please provide a description.",Application.CompanyName,MessageBoxButtons.OK,MessageBoxIcon.Error);
					pass = false;
				}
			}
			if (pass)
			{
				mTestCase.Description = mDescriptionTextBox.Text.Trim ();
				// Setting DialogResult closes the modal dialog; when a check fails, the form stays
				// open.
				DialogResult = DialogResult.OK;
			}
		}
	}
}
