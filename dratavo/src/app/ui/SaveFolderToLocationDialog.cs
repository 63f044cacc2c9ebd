/*
 * Shows a backed-up remote folder and lets the user pick a local folder to restore it into. On
 * Load it fills the source labels and starts a timer whose first tick queries the folder's size
 * and counts over the connection, with OnProgress refreshing the labels as figures arrive. Browse
 * checks the chosen folder (existing target, read-only drive, free space) and then
 * CheckRestoreSpaceAndLength, which enables Restore only when the restore fits. In
 * restore-all-versions mode, ticking the checkbox walks the remote tree, gathering each file's
 * revisions into mFileList and totalling their sizes and longest path for the same check. Callers
 * read DestinationPath, RestoreAllVersions and RestoreAllVerFileList once the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dratavo.CDPClientCore.Application;

namespace dratavo.app.ui
{
	public class SaveFolderToLocationDialog : Form
	{
		
		/// <summary>
		/// Extra characters added to the projected destination path length in all-versions mode, on
		/// top of the longest source path found by TraverseChildren.
		/// </summary>
		private const int RESTORE_ALL_VER_PATH_ADD_LEN = 18;
		private Label label1;
		private PictureBox mFolderPictureBox;
		private Label label2;
		private Label mFolderLabel;
		private Label mFullPathLabel;
		private Label label9;
		private Button mRestoreButton;
		private Label mContainsLabel;
		private Button mCancelButton;
		private Button mBrowseButton;
		private Label mRestoreToLabel;
		private Label label4;
		private Label mAgentLabel;
		private Label label6;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.CheckBox mRestoreAllVersionsCheckBox;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Timer mTimer;
		private System.Windows.Forms.Label mSizeLabel;
		private System.Windows.Forms.Label mSizeLabelLabel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label mFreeSpaceLabel;
		private System.Windows.Forms.Label mRestoreAllVerSizeLabel;
		private System.Windows.Forms.Label mRestoreAllVerContainsLabel;
		private System.Windows.Forms.Label mRestoreAllVerSizeLabelLabel;
		private System.Windows.Forms.Label mRestoreAllVerContainsLabelLabel;
		private System.Windows.Forms.GroupBox mRestoretoGroupBox;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Set by the constructor; mToPath stays empty until a Browse finishes with a usable
		/// free-space figure.
		/// </summary>
		private string						mClientName = String.Empty;
		private string						mFromPath = String.Empty;
		private string						mToPath = String.Empty;
		/// <summary>
		/// Cached by GetFolderProperties and left at 0 if that query throws.
		/// </summary>
		private long						mRestoreSize = 0;
		private long						mFreeSpace = 0;
		/// <summary>
		/// Longest source path plus file name seen during the last all-versions walk.
		/// </summary>
		private int							mMaxFromPathLen = 0;
		private long						mRestoreAllVerSize = 0;

		/// <summary>
		/// One FileAllVer per file, not per revision. GetAllVersions clears it before each walk, so
		/// re-checking the box rebuilds it instead of appending duplicates.
		/// </summary>
		private System.Collections.ArrayList	mFileList;

		public SaveFolderToLocationDialog(string clientName, string path)
		{
			
			InitializeComponent();

			mClientName = clientName;
			mFromPath = path;
			mFileList = new System.Collections.ArrayList();

			// The designer hides the all-versions controls. Only in that mode are they shown, with
			// the form and the Restore To group grown to make room for them.
			if (AppMonitor.IsRestoreAllVerMode() == true)
			{
				mRestoreAllVerSizeLabelLabel.Visible = true;
				mRestoreAllVerContainsLabelLabel.Visible = true;
				mRestoreAllVersionsCheckBox.Visible = true;
				mRestoreAllVerContainsLabel.Visible = true;
				mRestoreAllVerSizeLabel.Visible = true;
				this.Size = new Size(this.Size.Width, 496);
				mRestoretoGroupBox.Size = new Size(mRestoretoGroupBox.Size.Width, 232);
			}
			// Runs after InitializeComponent because it overwrites the designer's texts.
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

			// Each lookup carries an English fallback. If an exception is thrown, it is logged and
			// the remaining labels keep their designer text.
			try
			{
				dratavo.arch.lang.CDPLang lang = dratavo.arch.lang.CDPLang.GetCDPLang();

				this.label1.Text = lang.GetString("T1074", "Folder") + ":";
				this.label2.Text = lang.GetString("T1483", "Full Path") + ":";
				this.mRestoreAllVerContainsLabelLabel.Text = lang.GetString("T1503", "Restore Contains") + ":";
				this.mRestoreAllVerSizeLabelLabel.Text = lang.GetString("T1504", "Restore Size") + ":";
				this.label9.Text = lang.GetString("T1505", "Contains") + ":";
				this.mRestoreButton.Text = lang.GetString("T1500", "&Restore");
				this.mCancelButton.Text = lang.GetString("T1156", "&Cancel");
				this.mBrowseButton.Text = lang.GetString("T1506", "&Browse");
				this.label4.Text = lang.GetString("T1507", "Restore To") + ":";
				this.label6.Text = lang.GetString("T1141", "Agent") + ":";
				this.mSizeLabelLabel.Text = lang.GetString("T1051", "Size") + ":";
				this.groupBox1.Text = lang.GetString("T1508", "Restore From");
				this.mRestoretoGroupBox.Text = lang.GetString("T1507", "Restore To");
				this.label3.Text = lang.GetString("T1509", "Free Space") + ":";
				this.mRestoreAllVersionsCheckBox.Text = lang.GetString("T1510", "Restore All Versions");
				this.Text = lang.GetString("T1511", "Save Folder to Location");

			}
			catch (Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}

		}
		#region Windows Form Designer generated code
		/// <summary>
		/// mRestoreButton starts disabled and carries DialogResult.OK. Restore can therefore close
		/// the dialog with OK only after CheckRestoreSpaceAndLength enables it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SaveFolderToLocationDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.mFolderPictureBox = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.mFolderLabel = new System.Windows.Forms.Label();
			this.mFullPathLabel = new System.Windows.Forms.Label();
			this.mRestoreAllVerSizeLabel = new System.Windows.Forms.Label();
			this.mRestoreAllVerSizeLabelLabel = new System.Windows.Forms.Label();
			this.mRestoreAllVerContainsLabel = new System.Windows.Forms.Label();
			this.mRestoreAllVerContainsLabelLabel = new System.Windows.Forms.Label();
			this.mContainsLabel = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.mRestoreButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mBrowseButton = new System.Windows.Forms.Button();
			this.mRestoreToLabel = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.mAgentLabel = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.mSizeLabel = new System.Windows.Forms.Label();
			this.mSizeLabelLabel = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.mRestoretoGroupBox = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.mFreeSpaceLabel = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mRestoreAllVersionsCheckBox = new System.Windows.Forms.CheckBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.mTimer = new System.Windows.Forms.Timer(this.components);
			this.label5 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.mRestoretoGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(64, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Folder:";
			// 
			// mFolderPictureBox
			// 
			this.mFolderPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("mFolderPictureBox.Image")));
			this.mFolderPictureBox.Location = new System.Drawing.Point(16, 24);
			this.mFolderPictureBox.Name = "mFolderPictureBox";
			this.mFolderPictureBox.Size = new System.Drawing.Size(32, 32);
			this.mFolderPictureBox.TabIndex = 1;
			this.mFolderPictureBox.TabStop = false;
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(64, 120);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(112, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Full Path:";
			// 
			// mFolderLabel
			// 
			this.mFolderLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mFolderLabel.Location = new System.Drawing.Point(184, 48);
			this.mFolderLabel.Name = "mFolderLabel";
			this.mFolderLabel.Size = new System.Drawing.Size(376, 23);
			this.mFolderLabel.TabIndex = 3;
			// 
			// mFullPathLabel
			// 
			this.mFullPathLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mFullPathLabel.Location = new System.Drawing.Point(184, 120);
			this.mFullPathLabel.Name = "mFullPathLabel";
			this.mFullPathLabel.Size = new System.Drawing.Size(376, 48);
			this.mFullPathLabel.TabIndex = 4;
			// 
			// mRestoreAllVerSizeLabel
			// 
			this.mRestoreAllVerSizeLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRestoreAllVerSizeLabel.Location = new System.Drawing.Point(184, 176);
			this.mRestoreAllVerSizeLabel.Name = "mRestoreAllVerSizeLabel";
			this.mRestoreAllVerSizeLabel.Size = new System.Drawing.Size(280, 23);
			this.mRestoreAllVerSizeLabel.TabIndex = 11;
			this.mRestoreAllVerSizeLabel.Visible = false;
			// 
			// mRestoreAllVerSizeLabelLabel
			// 
			this.mRestoreAllVerSizeLabelLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRestoreAllVerSizeLabelLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mRestoreAllVerSizeLabelLabel.Location = new System.Drawing.Point(64, 176);
			this.mRestoreAllVerSizeLabelLabel.Name = "mRestoreAllVerSizeLabelLabel";
			this.mRestoreAllVerSizeLabelLabel.Size = new System.Drawing.Size(112, 23);
			this.mRestoreAllVerSizeLabelLabel.TabIndex = 10;
			this.mRestoreAllVerSizeLabelLabel.Text = "Restore Size:";
			this.mRestoreAllVerSizeLabelLabel.Visible = false;
			// 
			// mRestoreAllVerContainsLabel
			// 
			this.mRestoreAllVerContainsLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRestoreAllVerContainsLabel.Location = new System.Drawing.Point(184, 200);
			this.mRestoreAllVerContainsLabel.Name = "mRestoreAllVerContainsLabel";
			this.mRestoreAllVerContainsLabel.Size = new System.Drawing.Size(280, 23);
			this.mRestoreAllVerContainsLabel.TabIndex = 13;
			this.mRestoreAllVerContainsLabel.Visible = false;
			// 
			// mRestoreAllVerContainsLabelLabel
			// 
			this.mRestoreAllVerContainsLabelLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRestoreAllVerContainsLabelLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mRestoreAllVerContainsLabelLabel.Location = new System.Drawing.Point(64, 200);
			this.mRestoreAllVerContainsLabelLabel.Name = "mRestoreAllVerContainsLabelLabel";
			this.mRestoreAllVerContainsLabelLabel.Size = new System.Drawing.Size(112, 23);
			this.mRestoreAllVerContainsLabelLabel.TabIndex = 12;
			this.mRestoreAllVerContainsLabelLabel.Text = "Restore Contains:";
			this.mRestoreAllVerContainsLabelLabel.Visible = false;
			// 
			// mContainsLabel
			// 
			this.mContainsLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mContainsLabel.Location = new System.Drawing.Point(184, 96);
			this.mContainsLabel.Name = "mContainsLabel";
			this.mContainsLabel.Size = new System.Drawing.Size(376, 23);
			this.mContainsLabel.TabIndex = 15;
			// 
			// label9
			// 
			this.label9.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label9.Location = new System.Drawing.Point(64, 96);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(112, 23);
			this.label9.TabIndex = 14;
			this.label9.Text = "Contains:";
			// 
			// mRestoreButton
			// 
			this.mRestoreButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.mRestoreButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mRestoreButton.Enabled = false;
			this.mRestoreButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRestoreButton.Location = new System.Drawing.Point(376, 328);
			this.mRestoreButton.Name = "mRestoreButton";
			this.mRestoreButton.Size = new System.Drawing.Size(96, 23);
			this.mRestoreButton.TabIndex = 16;
			this.mRestoreButton.Text = "&Restore";
			// 
			// mCancelButton
			// 
			this.mCancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(480, 328);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(96, 23);
			this.mCancelButton.TabIndex = 17;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mBrowseButton
			// 
			this.mBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mBrowseButton.Location = new System.Drawing.Point(464, 24);
			this.mBrowseButton.Name = "mBrowseButton";
			this.mBrowseButton.Size = new System.Drawing.Size(88, 23);
			this.mBrowseButton.TabIndex = 9;
			this.mBrowseButton.Text = "&Browse";
			this.mBrowseButton.Click += new System.EventHandler(this.mBrowseButton_Click);
			// 
			// mRestoreToLabel
			// 
			this.mRestoreToLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRestoreToLabel.Location = new System.Drawing.Point(184, 24);
			this.mRestoreToLabel.Name = "mRestoreToLabel";
			this.mRestoreToLabel.Size = new System.Drawing.Size(272, 72);
			this.mRestoreToLabel.TabIndex = 8;
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label4.Location = new System.Drawing.Point(64, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(112, 23);
			this.label4.TabIndex = 7;
			this.label4.Text = "Restore To:";
			// 
			// mAgentLabel
			// 
			this.mAgentLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAgentLabel.Location = new System.Drawing.Point(184, 24);
			this.mAgentLabel.Name = "mAgentLabel";
			this.mAgentLabel.Size = new System.Drawing.Size(376, 23);
			this.mAgentLabel.TabIndex = 19;
			// 
			// label6
			// 
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label6.Location = new System.Drawing.Point(64, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(112, 23);
			this.label6.TabIndex = 18;
			this.label6.Text = "Agent:";
			// 
			// mSizeLabel
			// 
			this.mSizeLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mSizeLabel.Location = new System.Drawing.Point(184, 72);
			this.mSizeLabel.Name = "mSizeLabel";
			this.mSizeLabel.Size = new System.Drawing.Size(376, 23);
			this.mSizeLabel.TabIndex = 21;
			// 
			// mSizeLabelLabel
			// 
			this.mSizeLabelLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mSizeLabelLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mSizeLabelLabel.Location = new System.Drawing.Point(64, 72);
			this.mSizeLabelLabel.Name = "mSizeLabelLabel";
			this.mSizeLabelLabel.Size = new System.Drawing.Size(112, 23);
			this.mSizeLabelLabel.TabIndex = 20;
			this.mSizeLabelLabel.Text = "Size:";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.mFullPathLabel);
			this.groupBox1.Controls.Add(this.mFolderLabel);
			this.groupBox1.Controls.Add(this.mSizeLabelLabel);
			this.groupBox1.Controls.Add(this.mSizeLabel);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.mAgentLabel);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.mFolderPictureBox);
			this.groupBox1.Controls.Add(this.mContainsLabel);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(568, 176);
			this.groupBox1.TabIndex = 22;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Restore From";
			// 
			// mRestoretoGroupBox
			// 
			this.mRestoretoGroupBox.Anchor = (AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) | AnchorStyles.Right));
			this.mRestoretoGroupBox.Controls.Add(this.label3);
			this.mRestoretoGroupBox.Controls.Add(this.mFreeSpaceLabel);
			this.mRestoretoGroupBox.Controls.Add(this.panel1);
			this.mRestoretoGroupBox.Controls.Add(this.mRestoreAllVersionsCheckBox);
			this.mRestoretoGroupBox.Controls.Add(this.pictureBox1);
			this.mRestoretoGroupBox.Controls.Add(this.mRestoreToLabel);
			this.mRestoretoGroupBox.Controls.Add(this.label4);
			this.mRestoretoGroupBox.Controls.Add(this.mRestoreAllVerSizeLabel);
			this.mRestoretoGroupBox.Controls.Add(this.mRestoreAllVerSizeLabelLabel);
			this.mRestoretoGroupBox.Controls.Add(this.mRestoreAllVerContainsLabel);
			this.mRestoretoGroupBox.Controls.Add(this.mRestoreAllVerContainsLabelLabel);
			this.mRestoretoGroupBox.Controls.Add(this.mBrowseButton);
			this.mRestoretoGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRestoretoGroupBox.Location = new System.Drawing.Point(8, 192);
			this.mRestoretoGroupBox.Name = "mRestoretoGroupBox";
			this.mRestoretoGroupBox.Size = new System.Drawing.Size(568, 128);
			this.mRestoretoGroupBox.TabIndex = 23;
			this.mRestoretoGroupBox.TabStop = false;
			this.mRestoretoGroupBox.Text = "Restore To";
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(64, 96);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(112, 23);
			this.label3.TabIndex = 17;
			this.label3.Text = "Free Space:";
			// 
			// mFreeSpaceLabel
			// 
			this.mFreeSpaceLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mFreeSpaceLabel.Location = new System.Drawing.Point(184, 96);
			this.mFreeSpaceLabel.Name = "mFreeSpaceLabel";
			this.mFreeSpaceLabel.Size = new System.Drawing.Size(376, 23);
			this.mFreeSpaceLabel.TabIndex = 18;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.panel1.Location = new System.Drawing.Point(64, 128);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(456, 1);
			this.panel1.TabIndex = 16;
			this.panel1.Visible = false;
			// 
			// mRestoreAllVersionsCheckBox
			// 
			this.mRestoreAllVersionsCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRestoreAllVersionsCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mRestoreAllVersionsCheckBox.Location = new System.Drawing.Point(64, 144);
			this.mRestoreAllVersionsCheckBox.Name = "mRestoreAllVersionsCheckBox";
			this.mRestoreAllVersionsCheckBox.Size = new System.Drawing.Size(400, 24);
			this.mRestoreAllVersionsCheckBox.TabIndex = 15;
			this.mRestoreAllVersionsCheckBox.Text = "Restore All Versions";
			this.mRestoreAllVersionsCheckBox.Visible = false;
			this.mRestoreAllVersionsCheckBox.CheckedChanged += new System.EventHandler(this.mRestoreAllVersionsCheckBox_CheckedChanged);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 14;
			this.pictureBox1.TabStop = false;
			// 
			// mTimer
			// 
			this.mTimer.Tick += new System.EventHandler(this.mTimer_Tick);
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(64, 48);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(112, 23);
			this.label5.TabIndex = 0;
			this.label5.Text = "Folder:";
			// 
			// label7
			// 
			this.label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label7.Location = new System.Drawing.Point(64, 72);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(112, 23);
			this.label7.TabIndex = 20;
			this.label7.Text = "Size:";
			// 
			// label8
			// 
			this.label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label8.Location = new System.Drawing.Point(64, 96);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(112, 23);
			this.label8.TabIndex = 14;
			this.label8.Text = "Contains:";
			// 
			// SaveFolderToLocationDialog
			// 
			this.AcceptButton = this.mRestoreButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(586, 360);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mRestoreButton);
			this.Controls.Add(this.mRestoretoGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveFolderToLocationDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Save Folder to Location";
			this.Load += new System.EventHandler(this.SaveFolderToLocationDialog_Load);
			this.groupBox1.ResumeLayout(false);
			this.mRestoretoGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// The parent folder picked in Browse, not the full target with the source folder's name
		/// appended.
		/// </summary>
		public string DestinationPath
		{
			get 
			{
				return mToPath;
			}

		}

		/// <summary>
		/// Read live from the checkbox, so it reflects its state when the caller asks.
		/// </summary>
		public bool RestoreAllVersions
		{
			get 
			{
				return (mRestoreAllVersionsCheckBox.Checked);
			}

		}
		
		public System.Collections.ArrayList RestoreAllVerFileList
		{
			get 
			{
				return mFileList;
			}

		}

		/// <summary>
		/// The timer moves the remote query out of Load, so it runs from the message loop once the
		/// form is up.
		/// </summary>
		private void SaveFolderToLocationDialog_Load(object sender, System.EventArgs e)
		{
			this.mAgentLabel.Text = mClientName;
			this.mFolderLabel.Text = dratavo.arch.DirUtils.getLastDir(mFromPath);
			this.mFullPathLabel.Text = mFromPath;
			
			mTimer.Start();
		}

		private void mTimer_Tick(object sender, System.EventArgs e)
		{
		
			// Stopped before the query so the tick handler runs only once.
			mTimer.Stop();

			this.GetFolderProperties();

		}

		public void GetFolderProperties()
		{
			ulong lsize = 0;

			try
			{
				dratavo.app.connection.DratavoClientConnection con = dratavo.app.connection.manager.DratavoConnectionManager.GetConnection();
  				
				// Lets pending paint messages run before the blocking connection call.
				System.Windows.Forms.Application.DoEvents();

				// The folder and file counts come back through out parameters that are discarded
				// here; the labels get them from OnProgress instead. Only the final byte total is
				// kept.
				con.GetFolderProperties( con.GetClientName(), this.mFromPath, out _, out _, out lsize, new Dratavo.CDPClientCore.GetFolderPropertiesProgress(this.OnProgress) );
				
				
				//Cache the restore size
				this.mRestoreSize = (long)lsize;
			}
			catch( Exception e )
			{
				AppMonitor.getInstance().logException( e );
			}
      
		}

		/// <summary>
		/// The "n0" format groups digits; for example, 1234567 renders as "1,234,567" under an
		/// en-US culture.
		/// </summary>
		public bool OnProgress( ulong folderCount, ulong fileCount, ulong size )
		{
			//Update the number of items contained in the remote folder
            dratavo.arch.lang.CDPLang lang = dratavo.arch.lang.CDPLang.GetCDPLang();
            mContainsLabel.Text = folderCount.ToString("n0") + " " + lang.GetString("T1515", "folders") + ", " + fileCount.ToString("n0") + " " + lang.GetString("T1516", "files");

			//Update the size of files contained by the remote folder
            mSizeLabel.Text = dratavo.arch.DirUtils.getFileSizeInKBString(size) +
                " (" + size.ToString("n0") + " " + lang.GetString("T1063", "bytes") + ")";
			
			//Flush changes to the display
			System.Windows.Forms.Application.DoEvents();

			// Always returns false; what that value means is decided by the connection's
			// GetFolderProperties.
			return false;
		}

		private void mBrowseButton_Click(object sender, System.EventArgs e)
		{

			FolderBrowserDialog openDialog = new FolderBrowserDialog();
			
			openDialog.RootFolder = Environment.SpecialFolder.Desktop;
			openDialog.ShowNewFolderButton = true;
			
			// Reopens the browser at the previously accepted folder, if there is one.
			if (mToPath != String.Empty)
			{
				openDialog.SelectedPath = mToPath;
			}
			
			if (openDialog.ShowDialog() == DialogResult.OK)
			{
				string path = openDialog.SelectedPath;
				// The target is the chosen folder plus the name getLastDir yields from the source
				// path.
				string fullPath = path + System.IO.Path.DirectorySeparatorChar + dratavo.arch.DirUtils.getLastDir(mFromPath);
				long freeSpace = 0;
                dratavo.arch.lang.CDPLang lang = dratavo.arch.lang.CDPLang.GetCDPLang();

				if (System.IO.Directory.Exists(fullPath))
				{
					// The prompt defaults to No. Any answer but Yes returns and keeps the earlier
					// selection untouched.
					if (MessageBox.Show(this, lang.GetString("T1074", "Folder") + " '" + fullPath + "' already exists. Restore to this folder anyway?", Application.CompanyName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
					{
						return;
					}
				}


				// The read-only check tests the chosen parent folder, not fullPath. Failing it
				// also leaves the earlier selection in place.
				if (dratavo.arch.DirUtils.IsReadonlyDrive(path) == true)
				{
                    MessageBox.Show(this, lang.GetString("T1513", "Selected drive is read-only."), Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				mRestoreToLabel.Text = fullPath;
                mFreeSpaceLabel.Text = lang.GetString("T1512", "Calculating...");
				// Repaints so "Calculating..." is visible while the free-space lookup blocks.
				System.Windows.Forms.Application.DoEvents();

				// A negative result means the free space could not be found. The fields are
				// cleared and Restore is disabled, so an unchecked drive never counts as a
				// valid target.
				freeSpace = this.GetDriveFreeSpace(path);

				if (freeSpace < 0)
				{
					MessageBox.Show( this, lang.GetString("T1514", "Unable to determine free space for drive containing path") + ": '" + path + "'" );
					mToPath = String.Empty;
					mRestoreToLabel.Text = String.Empty;
					mFreeSpaceLabel.Text = String.Empty;
					mFreeSpace = 0;
					mRestoreButton.Enabled = false;
					return;
				}

				// Only reached when free space was found, so mToPath and mFreeSpace are always
				// updated together.
				mToPath = path;
				mFreeSpace = freeSpace;

				this.mFreeSpaceLabel.Text = dratavo.apps.enterprise.reporting.FileSizeFunc.FileSizeToBestFit(freeSpace);

				this.CheckRestoreSpaceAndLength();
				
			}
		}

		/// <summary>
		/// Example in all-versions mode: mToPath "D:\R" (4 chars), mFromPath "\Docs\A" (7 chars),
		/// mMaxFromPathLen 40 gives 4 - 7 + 40 + 18 = 55. That is under 259, so the length fits.
		/// </summary>
		private void CheckRestoreSpaceAndLength()
		{
			bool restoreSpace = false;
			bool restoreLengthFits = false;

			if (this.mRestoreAllVersionsCheckBox.Checked == true)
			{
				//check restore size
				restoreSpace = (mRestoreAllVerSize < mFreeSpace);
				
				//calc new full path with longest path and longest file name
				int newPathLength = mToPath.Length - mFromPath.Length + mMaxFromPathLen + RESTORE_ALL_VER_PATH_ADD_LEN;
				// The comparison is strict, so a projected length of exactly 259 is rejected. The
				// message below calls this the system limit.
				restoreLengthFits = (newPathLength < 259);
			}
			else
			{
				// In single-version mode only size is checked. Equal size and free space disables
				// Restore, since the comparison is strict.
				restoreSpace = (mRestoreSize < mFreeSpace);
				restoreLengthFits = true;
			}

			if ((restoreSpace == true) && (restoreLengthFits == true))
			{
				this.mRestoreButton.Enabled = true;
			}
			else
			{
				this.mRestoreButton.Enabled = false;

				// The space warning takes priority. The return ensures only one message box
				// appears, even when both checks fail.
				if (restoreSpace == false)
				{
					MessageBox.Show(this, "Selected drive does not have sufficient free space for restore.", Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

                if (restoreLengthFits == false)
                {
                    MessageBox.Show(this, "Selected restore folder would result in one or more\nrestore file path lengths that exceed the system limit.\n\nPlease select a shorter restore path.", Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
			}

		}

		/// <summary>
		/// Returns -1 when no lookup succeeds. Drive-letter paths use the WMI Win32_LogicalDisk
		/// FreeSpace value; other paths, or any WMI failure, fall back to
		/// Utility.GetFreeSpaceAvailableForProcessUser. A failure there is swallowed.
		/// </summary>
		private long GetDriveFreeSpace(string path)
		{
			long lretval = -1;

            try
            {
				//get drive
				if ((path.Length >= 2) && (path.Substring(1, 1) == ":"))
				{
					string drive = path.Substring(0, 1);

					using (System.Management.ManagementObject disk = new System.Management.ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\""))
					{
						disk.Get();

						lretval = Int64.Parse(disk["FreeSpace"].ToString());
					}
				}
				else
					lretval = (long)Utility.GetFreeSpaceAvailableForProcessUser(path);

            }
            catch
            {
				//if Management support does not exist on existing platform, try 
                //disk API DLL
                try
                {
                    lretval = (long)Utility.GetFreeSpaceAvailableForProcessUser(path);
                }
                catch
                {

                }
            }

			return lretval;
		}

		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			this.Close();		
		}

		/// <summary>
		/// Both branches end in the space and length check, so Restore's enabled state follows the
		/// mode the user just chose.
		/// </summary>
		private void mRestoreAllVersionsCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.mRestoreAllVersionsCheckBox.Checked == true)
			{
				using (new DratavoCursor(Cursors.WaitCursor))
				{
					GetAllVersions();
				}
			}
			else
			{
				this.mRestoreAllVerSizeLabel.Text = String.Empty;
				this.mRestoreAllVerContainsLabel.Text = String.Empty;
			}

			CheckRestoreSpaceAndLength();

		}

		private void GetAllVersions()
		{
			ulong allVerSize = 0;
			int fileCount = 0;
			// Starts at -1 because TraverseChildren counts the root on entry. A root with two
			// subfolders reports 2 folders, not 3.
			int folderCount = -1;
			int maxPathLen = 0;

     		dratavo.app.connection.DratavoClientConnection con = dratavo.app.connection.manager.DratavoConnectionManager.GetConnection();

			// Impersonation happens before mFileList is cleared and the walk starts, which issues
			// per-client requests.
			con.ImpersonateClient(mClientName);

			mFileList.Clear();
			
			//traverse dir structure to get total size of all versions
			this.TraverseChildren(con, mFromPath, ref allVerSize, ref fileCount, ref folderCount, ref maxPathLen);

			// The fields are written only after the whole walk returns.
			mMaxFromPathLen = maxPathLen;
			mRestoreAllVerSize = (long)allVerSize;
		}

		private void TraverseChildren(dratavo.app.connection.DratavoClientConnection connection, string path, ref ulong size, ref int fileCount, ref int folderCount, ref int maxFromPathLen)
		{
			Dratavo.CDPClientCore.BackupFolderInfo localFolderInfo;

			folderCount++;
			// Each visited folder costs one GetFolder call, and each of its files costs one more
			// call for the revision history.
			localFolderInfo = connection.GetFolder(mClientName, path);

			//get total size of all versions
			Dratavo.CDPClientCore.BackupFileInfo[] files = localFolderInfo.Files;
			foreach (Dratavo.CDPClientCore.BackupFileInfo file in files)
			{
				string fromPathFromHere;
				FileAllVer fileAllVer;
				Dratavo.CDPClientCore.FileRevisionInfo[] versions = connection.m_Connection.GetFileRevisionHistory(path, file.Name, file.Id);
				// Keeps the source folder's own name plus everything below it. With mFromPath
				// "\Docs\Reports", the last separator is at index 5, so path "\Docs\Reports\Q1"
				// yields "\Reports\Q1".
				fromPathFromHere = path.Substring(mFromPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
				fileAllVer = new FileAllVer(file.Name, path, fromPathFromHere, file.Id, versions);
				mFileList.Add(fileAllVer);
				
				// The +1 counts the separator between folder and file name. For example, a
				// 20-character path and "a.txt" give 26.
				if ((path.Length + 1 + file.Name.Length) > maxFromPathLen)
				{
					maxFromPathLen = path.Length + 1 + file.Name.Length;
				}

				// Every revision counts as one file and adds its own size, so three revisions of a
				// 1,000-byte file add 3 files and 3,000 bytes. The labels refresh after each one.
				foreach (Dratavo.CDPClientCore.FileRevisionInfo versionInfo in versions)
				{
					fileCount++;
					size += versionInfo.FilePropertyInfo.fileSize;
					UpdateAllVerCounts(size, fileCount, folderCount);
				}
			}
			
			//recurse into each child folder
			Dratavo.CDPClientCore.BackupFolderInfo[] folders = localFolderInfo.Folders;
			foreach (Dratavo.CDPClientCore.BackupFolderInfo folder in folders)
			{
				// Depth-first recursion: all four counters are passed by ref, so the totals
				// accumulate across the whole tree.
				TraverseChildren(connection, path + System.IO.Path.DirectorySeparatorChar + folder.Name, ref size, ref fileCount, ref folderCount, ref maxFromPathLen);
			}

		}

		/// <summary>
		/// Same text layout as OnProgress, but it writes to the all-versions labels and does not
		/// call DoEvents.
		/// </summary>
		private void UpdateAllVerCounts(ulong size, int fileCount, int folderCount)
		{
            dratavo.arch.lang.CDPLang lang = dratavo.arch.lang.CDPLang.GetCDPLang();
            //Update the number of items contained in the remote folder
            mRestoreAllVerContainsLabel.Text = folderCount.ToString("n0") + " " + lang.GetString("T1515", "folders") + ", " + fileCount.ToString("n0") + " " + lang.GetString("T1516", "files");

            //Update the size of files contained by the remote folder
            mRestoreAllVerSizeLabel.Text = dratavo.arch.DirUtils.getFileSizeInKBString(size) + " (" + size.ToString("n0") + " " + lang.GetString("T1063", "bytes") + ")";
		}
	}
}
