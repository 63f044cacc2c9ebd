/*
 * Builds the view for restoring a single file: a file caption and name, a destination caption and
 * path, then a progress bar with a status line, stacked from top to bottom in padded panels inside
 * one panel that fills the control. The public label and bar fields are the controls a controller
 * fetches and updates during the restore. InitializeComponent must run before InitLang, which
 * replaces the designer captions with localized text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using dratavo.arch.lang;

using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
    /// <summary>
    /// Control used for showing the progress of the restore of a single file
    /// </summary>
    public class RestoreFileControl : dratavo.app.ui.ViewControl
    {
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel6;

        /// <summary>
        /// Progress bar
        /// </summary>
        public System.Windows.Forms.ProgressBar mProgressBar;

        private System.Windows.Forms.Panel panel7;

        /// <summary>
        /// Destination label
        /// </summary>
        public System.Windows.Forms.Label mDestinationLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// File label
        /// </summary>
        public System.Windows.Forms.Label mFileLabel;
        private System.Windows.Forms.Label mDescriptionLabel;
        /// <summary>
        /// Stays null unless components are added to it, which is why Dispose checks it.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Status label
        /// </summary>
        public Label mStatusLabel;

        /// <summary>
        /// Constructor for the restore control
        /// </summary>
        public RestoreFileControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Runs after InitializeComponent because it writes to labels created there.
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
                // This label shows the destination value, while label2 holds its caption.
                mDestinationLabel.Text = lang.GetString("T1578", "Original");
                label2.Text = lang.GetString("T1579", "Destination")+":";
                mDescriptionLabel.Text = lang.GetString("T1187", "File")+":";
            } 
            catch (Exception e)
            {
                // Any failure while loading strings is logged and swallowed, so the control still
                // shows the designer captions.
                AppMonitor.getInstance().logException(e);
            }
        }

        private void InitializeComponent()
        {
            panel4 = new System.Windows.Forms.Panel();
            panel6 = new System.Windows.Forms.Panel();
            mStatusLabel = new System.Windows.Forms.Label();
            mProgressBar = new System.Windows.Forms.ProgressBar();
            panel7 = new System.Windows.Forms.Panel();
            mDestinationLabel = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            mFileLabel = new System.Windows.Forms.Label();
            mDescriptionLabel = new System.Windows.Forms.Label();
            panel4.SuspendLayout();
            panel6.SuspendLayout();
            panel7.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // panel4
            // 
            panel4.BackColor = System.Drawing.SystemColors.Control;
            panel4.Controls.Add(panel6);
            panel4.Controls.Add(panel7);
            panel4.Controls.Add(panel1);
            panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            panel4.DockPadding.All = 10;
            panel4.Location = new System.Drawing.Point(0, 0);
            panel4.Name = "panel4";
            panel4.Size = new System.Drawing.Size(432, 152);
            panel4.TabIndex = 10;
            // 
            // panel6
            // 
            panel6.BackColor = System.Drawing.SystemColors.Control;
            panel6.Controls.Add(mStatusLabel);
            panel6.Controls.Add(mProgressBar);
            panel6.Dock = System.Windows.Forms.DockStyle.Top;
            panel6.DockPadding.All = 5;
            panel6.Location = new System.Drawing.Point(10, 100);
            panel6.Name = "panel6";
            panel6.Size = new System.Drawing.Size(412, 44);
            panel6.TabIndex = 34;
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
            mStatusLabel.Text = "57% complete";
            mStatusLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // mProgressBar
            // 
            mProgressBar.Dock = System.Windows.Forms.DockStyle.Top;
            mProgressBar.Location = new System.Drawing.Point(5, 5);
            mProgressBar.Name = "mProgressBar";
            mProgressBar.Size = new System.Drawing.Size(402, 16);
            mProgressBar.TabIndex = 0;
            mProgressBar.Value = 56;
            // 
            // panel7
            // 
            panel7.BackColor = System.Drawing.SystemColors.Control;
            panel7.Controls.Add(mDestinationLabel);
            panel7.Controls.Add(label2);
            panel7.Dock = System.Windows.Forms.DockStyle.Top;
            panel7.DockPadding.All = 5;
            panel7.Location = new System.Drawing.Point(10, 56);
            panel7.Name = "panel7";
            panel7.Size = new System.Drawing.Size(412, 44);
            panel7.TabIndex = 33;
            // 
            // mDestinationLabel
            // 
            mDestinationLabel.BackColor = System.Drawing.SystemColors.Control;
            mDestinationLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            mDestinationLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            mDestinationLabel.ForeColor = System.Drawing.Color.Black;
            mDestinationLabel.Location = new System.Drawing.Point(5, 21);
            mDestinationLabel.Name = "mDestinationLabel";
            mDestinationLabel.Size = new System.Drawing.Size(402, 18);
            mDestinationLabel.TabIndex = 28;
            mDestinationLabel.Text = "Original";
            mDestinationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            panel1.Controls.Add(mFileLabel);
            panel1.Controls.Add(mDescriptionLabel);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.DockPadding.All = 5;
            panel1.Location = new System.Drawing.Point(10, 10);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(412, 46);
            panel1.TabIndex = 26;
            // 
            // mFileLabel
            // 
            mFileLabel.BackColor = System.Drawing.SystemColors.Control;
            mFileLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            mFileLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            mFileLabel.ForeColor = System.Drawing.Color.Black;
            mFileLabel.Location = new System.Drawing.Point(5, 21);
            mFileLabel.Name = "mFileLabel";
            mFileLabel.Size = new System.Drawing.Size(402, 20);
            mFileLabel.TabIndex = 28;
            mFileLabel.Text = @"c:\boo\sal.txt";
            mFileLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mDescriptionLabel
            // 
            mDescriptionLabel.BackColor = System.Drawing.SystemColors.Control;
            mDescriptionLabel.Dock = System.Windows.Forms.DockStyle.Top;
            mDescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            mDescriptionLabel.ForeColor = System.Drawing.Color.Black;
            mDescriptionLabel.Location = new System.Drawing.Point(5, 5);
            mDescriptionLabel.Name = "mDescriptionLabel";
            mDescriptionLabel.Size = new System.Drawing.Size(402, 16);
            mDescriptionLabel.TabIndex = 27;
            mDescriptionLabel.Text = "File:";
            mDescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RestoreFileControl
            // 
            Controls.Add(panel4);
            Name = "RestoreFileControl";
            Size = new System.Drawing.Size(432, 152);
            panel4.ResumeLayout(false);
            panel6.ResumeLayout(false);
            panel7.ResumeLayout(false);
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
