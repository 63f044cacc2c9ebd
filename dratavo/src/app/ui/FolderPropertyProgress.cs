/*
 * Shows a folder's name and full path, plus running totals of subfolders, files and bytes. The
 * constructor builds the controls and then localizes their captions. The caller sets the path with
 * initialize and passes OnProgress as a callback. Each callback rewrites the two value labels and
 * pumps the message queue, so the window repaints while the caller's thread is busy.
 */
using System;
using System.Drawing;
using System.Security.Permissions;
using System.ComponentModel;
using System.Management;
using System.Windows.Forms;
using System.IO;

using dratavo.arch;
using dratavo.arch.lang;

namespace dratavo.app.ui
{
	/// <summary>
	/// Shows the progress of gathering a folder's size and item counts.
	/// </summary>
	public class FolderPropertyProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label mSize;
		private System.Windows.Forms.Label mCounts;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox mFolderPathText;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button mCloseButton;
		private System.Windows.Forms.Label mFolderTitleLabel;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Default Constructor
		/// </summary>
        public FolderPropertyProgress()
		{
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// InitLang must follow InitializeComponent because it writes to controls created
			// there; if it throws, the error is logged and the designer captions stay.
			InitLang();
		}

		public void initialize( String aFolder )
		{
			mFolderPathText.Text = aFolder;
			// Overwrites the localized title set by InitLang, so call this after construction for
			// the folder name to show.
			mFolderTitleLabel.Text = DirUtils.getLastDir( aFolder );
		}

		/// <summary>
		/// Returns false on every call; what the caller does with that value is up to the caller.
		/// </summary>
		public bool OnProgress( UInt64 _folderCount, UInt64 _fileCount, UInt64 _size )
		{
			CDPLang lLang = CDPLang.GetCDPLang();
			// With format "#,###,##0", 1234567 becomes "1,234,567", and 0 still prints "0" because
			// the last placeholder is a zero.
			this.mCounts.Text = _folderCount.ToString("#,###,##0") + " " + lLang.GetString( "T1515", "folders" ) +
				", " + _fileCount.ToString( "#,###,##0" ) + " " + lLang.GetString( "T1516", "files" );
			
			// Shows the size twice: as getFileSizeInKBString formats it, and as the exact byte
			// count with group separators.
			this.mSize.Text = DirUtils.getFileSizeInKBString( _size ) + " (" + _size.ToString( "#,###,###,###,##0" ) + " " + lLang.GetString( "T1063", "bytes" ) + ")"; 

			// Lets the form repaint and handle clicks, such as Close, while the caller's thread is
			// inside the long-running call that raises this callback.
			Application.DoEvents();
			return false;
		}


		protected override void Dispose( bool disposing )
		{
            if ( disposing && components != null )
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
        
        private void InitLang()
		{
			try
			{
                CDPLang lLang = CDPLang.GetCDPLang();

				mFolderTitleLabel.Text	= lLang.GetString("T1481", "Folder Title" );
				label2.Text				= lLang.GetString("T1051", "Size") + ":"; 
				label3.Text				= lLang.GetString("T1482", "Contains") + ":"; 
				label4.Text				= lLang.GetString("T1483", "Full Path") + ":"; 

				mCloseButton.Text = lLang.GetString("T1301", "&Close" ); 
                this.Text = lLang.GetString("T1484", "Folder Properties" );
			}
			catch (Exception x)
			{
				AppMonitor.getInstance().logException(x);
			}
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FolderPropertyProgress));
            this.mSize = new System.Windows.Forms.Label();
            this.mCounts = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.mFolderTitleLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.mFolderPathText = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.mCloseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mSize
            // 
            this.mSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mSize.Location = new System.Drawing.Point( 144, 64 );
            this.mSize.Name = "mSize";
            this.mSize.Size = new System.Drawing.Size( 304, 24 );
            this.mSize.TabIndex = 1;
            this.mSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mCounts
            // 
            this.mCounts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mCounts.Location = new System.Drawing.Point( 144, 96 );
            this.mCounts.Name = "mCounts";
            this.mCounts.Size = new System.Drawing.Size( 304, 24 );
            this.mCounts.TabIndex = 2;
            this.mCounts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point( 16, 8 );
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size( 32, 32 );
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 4;
            this.pictureBox2.TabStop = false;
            // 
            // mFolderTitleLabel
            // 
            this.mFolderTitleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mFolderTitleLabel.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.mFolderTitleLabel.Location = new System.Drawing.Point( 56, 16 );
            this.mFolderTitleLabel.Name = "mFolderTitleLabel";
            this.mFolderTitleLabel.Size = new System.Drawing.Size( 392, 22 );
            this.mFolderTitleLabel.TabIndex = 5;
            this.mFolderTitleLabel.Text = "Folder Title";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point( 8, 48 );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size( 440, 8 );
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point( 16, 64 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 120, 24 );
            this.label2.TabIndex = 7;
            this.label2.Text = "Size:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point( 16, 96 );
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size( 120, 24 );
            this.label3.TabIndex = 8;
            this.label3.Text = "Contains:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // mFolderPathText
            // 
            this.mFolderPathText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mFolderPathText.BackColor = System.Drawing.SystemColors.Control;
            this.mFolderPathText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mFolderPathText.Location = new System.Drawing.Point( 144, 136 );
            this.mFolderPathText.Multiline = true;
            this.mFolderPathText.Name = "mFolderPathText";
            this.mFolderPathText.Size = new System.Drawing.Size( 304, 96 );
            this.mFolderPathText.TabIndex = 9;
            this.mFolderPathText.Text = "C:\\depot\\main\\shared\\com\\base";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point( 16, 136 );
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size( 120, 24 );
            this.label4.TabIndex = 10;
            this.label4.Text = "Full Path:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Location = new System.Drawing.Point( 8, 240 );
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size( 440, 8 );
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            // 
            // mCloseButton
            // 
            this.mCloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCloseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mCloseButton.Location = new System.Drawing.Point( 368, 256 );
            this.mCloseButton.Name = "mCloseButton";
            this.mCloseButton.Size = new System.Drawing.Size( 80, 24 );
            this.mCloseButton.TabIndex = 12;
            this.mCloseButton.Text = "&Close";
            this.mCloseButton.Click += new System.EventHandler( this.mCloseButton_Click );
            // 
            // FolderPropertyProgress
            // 
            this.AcceptButton = this.mCloseButton;
            this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
            this.CancelButton = this.mCloseButton;
            this.ClientSize = new System.Drawing.Size( 458, 286 );
            this.Controls.Add( this.mCloseButton );
            this.Controls.Add( this.groupBox2 );
            this.Controls.Add( this.label4 );
            this.Controls.Add( this.mFolderPathText );
            this.Controls.Add( this.mFolderTitleLabel );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.groupBox1 );
            this.Controls.Add( this.pictureBox2 );
            this.Controls.Add( this.mCounts );
            this.Controls.Add( this.mSize );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FolderPropertyProgress";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Folder Properties";
            this.ResumeLayout( false );

        }
		#endregion

		/// <summary>
		/// This button is also the form's AcceptButton and CancelButton, so Enter and Esc reach
		/// this handler as well.
		/// </summary>
		private void mCloseButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

	}
}
