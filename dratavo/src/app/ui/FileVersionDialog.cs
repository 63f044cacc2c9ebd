/*
 * Shows a modal dialog that lists the stored backup revisions of one file and lets the user pick
 * one to restore. The caller constructs it, calls setFilePath to fetch the revisions and fill the
 * list, shows it, and after an OK result reads getRevisionID. Every click, key or selection change
 * in the list runs testSelected. testSelected copies the focused row's revision ID into
 * mRevisionID and enables Restore only while a row has focus. Restore and Cancel only set
 * DialogResult and close.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace dratavo.app.ui
{
	public class FileVersionDialog : ViewForm
	{
		private System.Windows.Forms.Label mDescriptionLabel;
		private System.Windows.Forms.Label label3;
		public System.Windows.Forms.ListView mVersionListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ImageList mImageList;
		public System.Windows.Forms.Label mFileLabel;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Button mRestoreButton;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Revision ID of the row most recently focused; it stays 0 until one is, and is not
		/// cleared when focus later leaves the list.
		/// </summary>
		private ulong mRevisionID = 0;

		public FileVersionDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The list is still empty here, so this disables Restore until setFilePath fills the
			// list and a row gets focus.
			testSelected();

			InitLang ();
	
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

		private void InitLang (){
		
			// Each GetString call returns the localized text for the key or the given fallback; if
			// anything throws, the exception is logged and the designer's English texts remain.
			try {
				dratavo.arch.lang.CDPLang lang = dratavo.arch.lang.CDPLang.GetCDPLang();
				mRestoreButton.Text = lang.GetString( "T1500", "&Restore" );
				mCancelButton.Text = lang.GetString( "T1156", "&Cancel" );
				columnHeader1.Text = lang.GetString("T1147","Version");
				columnHeader2.Text = lang.GetString("T1064","Date");
				label3.Text = lang.GetString("T1187","File") + ":";
				mDescriptionLabel.Text = lang.GetString("T1499","Select Version To Restore");
				this.Text = lang.GetString("T1066","Restore File Version");
			} catch ( Exception e ){
				AppMonitor.getInstance().logException( e );
			}
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ResourceManager resources = new ResourceManager(typeof(FileVersionDialog));
			this.mRestoreButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mVersionListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.mImageList = new System.Windows.Forms.ImageList(this.components);
			this.mFileLabel = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.mDescriptionLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mRestoreButton
			// 
			this.mRestoreButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
			this.mRestoreButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRestoreButton.Location = new System.Drawing.Point(56, 264);
			this.mRestoreButton.Name = "mRestoreButton";
			this.mRestoreButton.Size = new System.Drawing.Size(120, 28);
			this.mRestoreButton.TabIndex = 6;
			this.mRestoreButton.Text = "&Restore";
			this.mRestoreButton.Click += new System.EventHandler(this.mRestoreVersion_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(184, 264);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(120, 28);
			this.mCancelButton.TabIndex = 3;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mVersionListView
			// 
			this.mVersionListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mVersionListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mVersionListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								this.columnHeader1,
																								this.columnHeader2});
			this.mVersionListView.FullRowSelect = true;
			this.mVersionListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mVersionListView.Location = new System.Drawing.Point(8, 72);
			this.mVersionListView.MultiSelect = false;
			this.mVersionListView.Name = "mVersionListView";
			this.mVersionListView.Size = new System.Drawing.Size(296, 184);
			this.mVersionListView.SmallImageList = this.mImageList;
			this.mVersionListView.TabIndex = 0;
			this.mVersionListView.View = System.Windows.Forms.View.Details;
			this.mVersionListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mVersionListView_KeyDown);
			this.mVersionListView.Click += new System.EventHandler(this.mVersionListView_Click);
			this.mVersionListView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.mVersionListView_KeyUp);
			this.mVersionListView.SelectedIndexChanged += new System.EventHandler(this.mVersionListView_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Version";
			this.columnHeader1.Width = 75;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Date";
			this.columnHeader2.Width = 201;
			// 
			// mImageList
			// 
			this.mImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
			this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mFileLabel
			// 
			this.mFileLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mFileLabel.BackColor = System.Drawing.Color.Transparent;
			this.mFileLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mFileLabel.ForeColor = System.Drawing.Color.Black;
			this.mFileLabel.Location = new System.Drawing.Point(104, 40);
			this.mFileLabel.Name = "mFileLabel";
			this.mFileLabel.Size = new System.Drawing.Size(200, 22);
			this.mFileLabel.TabIndex = 30;
			this.mFileLabel.Text = "BigFinancialModel.xls";
			this.mFileLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.ForeColor = System.Drawing.Color.Black;
			this.label3.Location = new System.Drawing.Point(8, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 22);
			this.label3.TabIndex = 29;
			this.label3.Text = "File:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mDescriptionLabel
			// 
			this.mDescriptionLabel.BackColor = System.Drawing.Color.Transparent;
			this.mDescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDescriptionLabel.ForeColor = System.Drawing.Color.Black;
			this.mDescriptionLabel.Location = new System.Drawing.Point(8, 8);
			this.mDescriptionLabel.Name = "mDescriptionLabel";
			this.mDescriptionLabel.Size = new System.Drawing.Size(296, 22);
			this.mDescriptionLabel.TabIndex = 27;
			this.mDescriptionLabel.Text = "Select Version To Restore";
			this.mDescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// FileVersionDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(314, 304);
			this.Controls.Add(this.mRestoreButton);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mVersionListView);
			this.Controls.Add(this.mFileLabel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.mDescriptionLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FileVersionDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Restore File Version";
			this.ResumeLayout(false);

		}
		#endregion
		
		public void setFilePath(string aClientName, string aFilePath)
		{
			// Each call appends the two size columns and widens the form by 200 pixels; the items
			// are cleared below but the columns are not.
			setupColumns ();
			this.mVersionListView.Items.Clear();
			// Revisions are read from the end of the array, so the last one is listed first and
			// numbered highest: with three revisions, revs[2] becomes row "3" and revs[0] row "1".
			dratavo.app.connection.manager.BackupRevision[] revs =  dratavo.arch.explorer.FolderBackupCommand.getRevisions( aClientName, aFilePath );
			for ( int i=0; i<revs.Length; i++ )
			{
				dratavo.app.connection.manager.BackupRevision rev = revs [ revs.Length - (i+1) ];
					
				FileVersionItem  item = new FileVersionItem ();
				item.init ( rev, ( revs.Length-i ) );
				this.mVersionListView.Items.Add ( item );
			}
			this.mFileLabel.Text = Dratavo.CDPClientCore.DratavoConnection.GetFileName ( aFilePath );	
		}

		public void setupColumns ()
		{
			ColumnHeader sizeHeader = new ColumnHeader ();
			sizeHeader.Width = 100;
			sizeHeader.Text = dratavo.arch.lang.CDPLang.GetCDPLang().GetString( "T1359", "File Size" );
			this.mVersionListView.Columns.Add (sizeHeader);
			this.Width += 100;

			ColumnHeader sizeOnDiskHeader = new ColumnHeader ();
			sizeOnDiskHeader.Width = 100;
			sizeOnDiskHeader.Text = dratavo.arch.lang.CDPLang.GetCDPLang().GetString( "T1382", "Size on Disk" );
			this.mVersionListView.Columns.Add (sizeOnDiskHeader);
			this.Width += 100;

			this.FormBorderStyle = FormBorderStyle.Sizable;
		}
	
		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close ();
		}

		private void mRestoreVersion_Click(object sender, System.EventArgs e)
		{
			// The caller reads getRevisionID after this OK result; the button is enabled only
			// while testSelected finds a focused row.
			DialogResult = DialogResult.OK;
			Close ();
		}

		public ulong getRevisionID()
		{
			return mRevisionID;
		}

		private void testSelected()
		{
			// FocusedItem, not the selection, decides the state, and the cast expects every row to
			// be a FileVersionItem, as setFilePath adds them.
			if (mVersionListView.FocusedItem != null)
			{
				FileVersionItem lItem = (FileVersionItem) mVersionListView.FocusedItem;
				mRevisionID = lItem.getRevisionID();
    			mRestoreButton.Enabled = true;
			}
			else
			{
   			mRestoreButton.Enabled = false;
   		}
		}

		private void mVersionListView_Click(object sender, System.EventArgs e)
		{
			testSelected();
		}

		private void mVersionListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			testSelected();
		}

		private void mVersionListView_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			testSelected();
		}

		private void mVersionListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			testSelected();
		}

	}




}
