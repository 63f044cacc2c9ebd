using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using dratavo.arch.lang;

namespace dratavo.app.ui
{
    /// <summary>
    /// Control used for showing the progress of the restore of a folder. The Name values must
    /// match the names RestoreDirController looks up: mSourceFolderLabel, mDestFolderLabel,
    /// mCurrentDirLabel, mCurrentFileLabel, mStatusLabel, mDirProgressBar and mFileProgressBar.
    /// </summary>
    public class RestoreDirControl : dratavo.app.ui.ViewControl
    {
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label mSourceFolderLabel;
        private System.Windows.Forms.Label mDestFolderLabel;
        private System.Windows.Forms.Label mCurrentDirLabel;
        private System.Windows.Forms.Label mCurrentFileLabel;
        private System.Windows.Forms.Label mStatusLabel;
        private System.Windows.Forms.ProgressBar mDirProgressBar;
        private System.Windows.Forms.ProgressBar mFileProgressBar;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Constructor for the restore control
        /// </summary>
        public RestoreDirControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            InitLang();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitLang()
        {
            try
            {
                CDPLang lang = CDPLang.GetCDPLang();
                label1.Text = lang.GetString("T1074", "Folder")+":";
                label2.Text = lang.GetString("T1579", "Destination")+":";
                label4.Text = lang.GetString("T1187", "File")+":";
            } 
            catch (Exception e)
            {
                AppMonitor.getInstance().logException(e);
            }
        }

        /// <summary>
        /// The labels start empty; the controller fills them on each progress event.
        /// </summary>
        private void InitializeComponent()
        {
            panel4 = new System.Windows.Forms.Panel();
            panel1 = new System.Windows.Forms.Panel();
            panel2 = new System.Windows.Forms.Panel();
            panel3 = new System.Windows.Forms.Panel();
            panel5 = new System.Windows.Forms.Panel();
            panel6 = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            mSourceFolderLabel = new System.Windows.Forms.Label();
            mDestFolderLabel = new System.Windows.Forms.Label();
            mCurrentDirLabel = new System.Windows.Forms.Label();
            mCurrentFileLabel = new System.Windows.Forms.Label();
            mStatusLabel = new System.Windows.Forms.Label();
            mDirProgressBar = new System.Windows.Forms.ProgressBar();
            mFileProgressBar = new System.Windows.Forms.ProgressBar();
            panel4.SuspendLayout();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            panel5.SuspendLayout();
            panel6.SuspendLayout();
            SuspendLayout();
            // 
            // panel4
            // 
            panel4.BackColor = System.Drawing.SystemColors.Control;
            panel4.Controls.Add(panel6);
            panel4.Controls.Add(panel5);
            panel4.Controls.Add(panel3);
            panel4.Controls.Add(panel2);
            panel4.Controls.Add(panel1);
            panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            panel4.DockPadding.All = 10;
            panel4.Location = new System.Drawing.Point(0, 0);
            panel4.Name = "panel4";
            panel4.Size = new System.Drawing.Size(432, 264);
            panel4.TabIndex = 10;
            // 
            // panel6
            // 
            panel6.BackColor = System.Drawing.SystemColors.Control;
            panel6.Controls.Add(mStatusLabel);
            panel6.Controls.Add(mDirProgressBar);
            panel6.Dock = System.Windows.Forms.DockStyle.Top;
            panel6.DockPadding.All = 5;
            panel6.Location = new System.Drawing.Point(10, 210);
            panel6.Name = "panel6";
            panel6.Size = new System.Drawing.Size(412, 44);
            panel6.TabIndex = 35;
            // 
            // mStatusLabel
            // 
            mStatusLabel.BackColor = System.Drawing.SystemColors.Control;
            mStatusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            mStatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            mStatusLabel.ForeColor = System.Drawing.Color.Black;
            mStatusLabel.Location = new System.Drawing.Point(5, 21);
            mStatusLabel.Name = "mStatusLabel";
            mStatusLabel.Size = new System.Drawing.Size(402, 18);
            mStatusLabel.TabIndex = 29;
            mStatusLabel.Text = "";
            mStatusLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // mDirProgressBar
            // 
            mDirProgressBar.Dock = System.Windows.Forms.DockStyle.Top;
            mDirProgressBar.Location = new System.Drawing.Point(5, 5);
            mDirProgressBar.Name = "mDirProgressBar";
            mDirProgressBar.Size = new System.Drawing.Size(402, 16);
            mDirProgressBar.TabIndex = 0;
            // 
            // panel5
            // 
            panel5.BackColor = System.Drawing.SystemColors.Control;
            panel5.Controls.Add(mFileProgressBar);
            panel5.Controls.Add(mCurrentFileLabel);
            panel5.Controls.Add(label4);
            panel5.Dock = System.Windows.Forms.DockStyle.Top;
            panel5.DockPadding.All = 5;
            panel5.Location = new System.Drawing.Point(10, 144);
            panel5.Name = "panel5";
            panel5.Size = new System.Drawing.Size(412, 66);
            panel5.TabIndex = 34;
            // 
            // mFileProgressBar
            // 
            mFileProgressBar.Dock = System.Windows.Forms.DockStyle.Top;
            mFileProgressBar.Location = new System.Drawing.Point(5, 45);
            mFileProgressBar.Name = "mFileProgressBar";
            mFileProgressBar.Size = new System.Drawing.Size(402, 16);
            mFileProgressBar.TabIndex = 1;
            // 
            // mCurrentFileLabel
            // 
            mCurrentFileLabel.BackColor = System.Drawing.SystemColors.Control;
            mCurrentFileLabel.Dock = System.Windows.Forms.DockStyle.Top;
            mCurrentFileLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            mCurrentFileLabel.ForeColor = System.Drawing.Color.Black;
            mCurrentFileLabel.Location = new System.Drawing.Point(5, 21);
            mCurrentFileLabel.Name = "mCurrentFileLabel";
            mCurrentFileLabel.Size = new System.Drawing.Size(402, 24);
            mCurrentFileLabel.TabIndex = 28;
            mCurrentFileLabel.Text = "";
            mCurrentFileLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            label4.BackColor = System.Drawing.SystemColors.Control;
            label4.Dock = System.Windows.Forms.DockStyle.Top;
            label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            label4.ForeColor = System.Drawing.Color.Black;
            label4.Location = new System.Drawing.Point(5, 5);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(402, 16);
            label4.TabIndex = 27;
            label4.Text = "File:";
            label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel3
            // 
            panel3.BackColor = System.Drawing.SystemColors.Control;
            panel3.Controls.Add(mCurrentDirLabel);
            panel3.Controls.Add(label3);
            panel3.Dock = System.Windows.Forms.DockStyle.Top;
            panel3.DockPadding.All = 5;
            panel3.Location = new System.Drawing.Point(10, 100);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(412, 44);
            panel3.TabIndex = 33;
            // 
            // mCurrentDirLabel
            // 
            mCurrentDirLabel.BackColor = System.Drawing.SystemColors.Control;
            mCurrentDirLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            mCurrentDirLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            mCurrentDirLabel.ForeColor = System.Drawing.Color.Black;
            mCurrentDirLabel.Location = new System.Drawing.Point(5, 21);
            mCurrentDirLabel.Name = "mCurrentDirLabel";
            mCurrentDirLabel.Size = new System.Drawing.Size(402, 18);
            mCurrentDirLabel.TabIndex = 28;
            mCurrentDirLabel.Text = "";
            mCurrentDirLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            label3.BackColor = System.Drawing.SystemColors.Control;
            label3.Dock = System.Windows.Forms.DockStyle.Top;
            label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            label3.ForeColor = System.Drawing.Color.Black;
            label3.Location = new System.Drawing.Point(5, 5);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(402, 16);
            label3.TabIndex = 27;
            label3.Text = "Restoring:";
            label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel2
            // 
            panel2.BackColor = System.Drawing.SystemColors.Control;
            panel2.Controls.Add(mDestFolderLabel);
            panel2.Controls.Add(label2);
            panel2.Dock = System.Windows.Forms.DockStyle.Top;
            panel2.DockPadding.All = 5;
            panel2.Location = new System.Drawing.Point(10, 56);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(412, 44);
            panel2.TabIndex = 32;
            // 
            // mDestFolderLabel
            // 
            mDestFolderLabel.BackColor = System.Drawing.SystemColors.Control;
            mDestFolderLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            mDestFolderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            mDestFolderLabel.ForeColor = System.Drawing.Color.Black;
            mDestFolderLabel.Location = new System.Drawing.Point(5, 21);
            mDestFolderLabel.Name = "mDestFolderLabel";
            mDestFolderLabel.Size = new System.Drawing.Size(402, 18);
            mDestFolderLabel.TabIndex = 28;
            mDestFolderLabel.Text = "";
            mDestFolderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            label2.BackColor = System.Drawing.SystemColors.Control;
            label2.Dock = System.Windows.Forms.DockStyle.Top;
            label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            label2.ForeColor = System.Drawing.Color.Black;
            label2.Location = new System.Drawing.Point(5, 5);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(402, 16);
            label2.TabIndex = 27;
            label2.Text = "Destination:";
            label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.SystemColors.Control;
            panel1.Controls.Add(mSourceFolderLabel);
            panel1.Controls.Add(label1);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.DockPadding.All = 5;
            panel1.Location = new System.Drawing.Point(10, 10);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(412, 46);
            panel1.TabIndex = 26;
            // 
            // mSourceFolderLabel
            // 
            mSourceFolderLabel.BackColor = System.Drawing.SystemColors.Control;
            mSourceFolderLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            mSourceFolderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            mSourceFolderLabel.ForeColor = System.Drawing.Color.Black;
            mSourceFolderLabel.Location = new System.Drawing.Point(5, 21);
            mSourceFolderLabel.Name = "mSourceFolderLabel";
            mSourceFolderLabel.Size = new System.Drawing.Size(402, 20);
            mSourceFolderLabel.TabIndex = 28;
            mSourceFolderLabel.Text = "";
            mSourceFolderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            label1.BackColor = System.Drawing.SystemColors.Control;
            label1.Dock = System.Windows.Forms.DockStyle.Top;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            label1.ForeColor = System.Drawing.Color.Black;
            label1.Location = new System.Drawing.Point(5, 5);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(402, 16);
            label1.TabIndex = 27;
            label1.Text = "Folder:";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RestoreDirControl
            // 
            Controls.Add(panel4);
            Name = "RestoreDirControl";
            Size = new System.Drawing.Size(432, 264);
            panel4.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel3.ResumeLayout(false);
            panel5.ResumeLayout(false);
            panel6.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
