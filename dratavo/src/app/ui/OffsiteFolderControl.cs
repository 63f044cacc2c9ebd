/*
 * Lays out a view control holding a single-column folder list. The list is sorted ascending,
 * allows only one selected row at a time, and has a context menu with add and remove items. All
 * layout comes from InitializeComponent, and each Resize event calls resizeLabels.
 */
namespace dratavo.app.ui
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using dratavo.app.connection;
	using dratavo.app.connection.manager;
	using dratavo.arch.explorer;
	
	using Dratavo.CDPClientCore;
	/// <summary>
	/// Summary description for OffsiteFolderControl.
	/// </summary>
	public class OffsiteFolderControl : dratavo.app.ui.ViewControl
	{
		private System.Windows.Forms.ImageList mImageList;
		private System.Windows.Forms.ContextMenu mFolderShareContextMenu;
		private System.Windows.Forms.MenuItem mRemoveOffsiteMenuItem;
		private System.Windows.Forms.ImageList mIconList;
		private System.Windows.Forms.MenuItem mAddOffsiteMenuItem;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.LinkLabel mRemoveOffsiteLabel;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label mCurrentFolderLabel;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.PictureBox mPathPictureBox;
		private System.Windows.Forms.ListView mFolderListView;
		private System.Windows.Forms.ColumnHeader nDirNameColumnHeader;
		/// <summary>
		/// Owns both image lists, because they are created with this container, so disposing the
		/// container frees their images.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public OffsiteFolderControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit Dispose releases the container. The finalizer path, with disposing
			// false, goes straight to the base.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OffsiteFolderControl));
			this.mImageList = new System.Windows.Forms.ImageList(this.components);
			this.mFolderShareContextMenu = new System.Windows.Forms.ContextMenu();
			this.mAddOffsiteMenuItem = new System.Windows.Forms.MenuItem();
			this.mRemoveOffsiteMenuItem = new System.Windows.Forms.MenuItem();
			this.mIconList = new System.Windows.Forms.ImageList(this.components);
			this.panel2 = new System.Windows.Forms.Panel();
			this.mCurrentFolderLabel = new System.Windows.Forms.Label();
			this.panel3 = new System.Windows.Forms.Panel();
			this.mPathPictureBox = new System.Windows.Forms.PictureBox();
			this.mRemoveOffsiteLabel = new System.Windows.Forms.LinkLabel();
			this.label3 = new System.Windows.Forms.Label();
			this.mFolderListView = new System.Windows.Forms.ListView();
			this.nDirNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// mImageList
			// 
			this.mImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
			this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mFolderShareContextMenu
			// 
			this.mFolderShareContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									this.mAddOffsiteMenuItem,
																									this.mRemoveOffsiteMenuItem});
			// 
			// mAddOffsiteMenuItem
			// 
			this.mAddOffsiteMenuItem.Index = 0;
			this.mAddOffsiteMenuItem.Text = "Add Offsite Folder ";
			this.mAddOffsiteMenuItem.Click += new System.EventHandler(this.mAddOffsiteMenuItem_Click);
			// 
			// mRemoveOffsiteMenuItem
			// 
			this.mRemoveOffsiteMenuItem.Index = 1;
			this.mRemoveOffsiteMenuItem.Text = "Remove Offsite Folder";
			// 
			// mIconList
			// 
			this.mIconList.ImageSize = new System.Drawing.Size(16, 16);
			this.mIconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mIconList.ImageStream")));
			this.mIconList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.White;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.mCurrentFolderLabel);
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(40, 2);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(294, 24);
			this.panel2.TabIndex = 25;
			// 
			// mCurrentFolderLabel
			// 
			this.mCurrentFolderLabel.BackColor = System.Drawing.Color.White;
			this.mCurrentFolderLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mCurrentFolderLabel.Location = new System.Drawing.Point(24, 0);
			this.mCurrentFolderLabel.Name = "mCurrentFolderLabel";
			this.mCurrentFolderLabel.Size = new System.Drawing.Size(268, 22);
			this.mCurrentFolderLabel.TabIndex = 48;
			this.mCurrentFolderLabel.Text = "c:\\boo\\boo\\sal.txt";
			this.mCurrentFolderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.mPathPictureBox);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(24, 22);
			this.panel3.TabIndex = 7;
			// 
			// mPathPictureBox
			// 
			this.mPathPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mPathPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("mPathPictureBox.Image")));
			this.mPathPictureBox.Location = new System.Drawing.Point(0, 0);
			this.mPathPictureBox.Name = "mPathPictureBox";
			this.mPathPictureBox.Size = new System.Drawing.Size(24, 22);
			this.mPathPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.mPathPictureBox.TabIndex = 5;
			this.mPathPictureBox.TabStop = false;
			// 
			// mRemoveOffsiteLabel
			// 
			this.mRemoveOffsiteLabel.Dock = System.Windows.Forms.DockStyle.Right;
			this.mRemoveOffsiteLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mRemoveOffsiteLabel.Location = new System.Drawing.Point(334, 2);
			this.mRemoveOffsiteLabel.Name = "mRemoveOffsiteLabel";
			this.mRemoveOffsiteLabel.Size = new System.Drawing.Size(56, 24);
			this.mRemoveOffsiteLabel.TabIndex = 24;
			this.mRemoveOffsiteLabel.TabStop = true;
			this.mRemoveOffsiteLabel.Text = "Remove";
			this.mRemoveOffsiteLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Dock = System.Windows.Forms.DockStyle.Left;
			this.label3.ForeColor = System.Drawing.Color.Gray;
			this.label3.Location = new System.Drawing.Point(2, 2);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(38, 24);
			this.label3.TabIndex = 2;
			this.label3.Text = "Path:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mFolderListView
			// 
			this.mFolderListView.BackColor = System.Drawing.Color.White;
			this.mFolderListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mFolderListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.nDirNameColumnHeader});
			this.mFolderListView.ContextMenu = this.mFolderShareContextMenu;
			this.mFolderListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mFolderListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mFolderListView.ForeColor = System.Drawing.Color.Black;
			this.mFolderListView.FullRowSelect = true;
			this.mFolderListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mFolderListView.HideSelection = false;
			this.mFolderListView.LabelWrap = false;
			this.mFolderListView.Location = new System.Drawing.Point(0, 0);
			this.mFolderListView.MultiSelect = false;
			this.mFolderListView.Name = "mFolderListView";
			this.mFolderListView.Size = new System.Drawing.Size(392, 432);
			this.mFolderListView.SmallImageList = this.mIconList;
			this.mFolderListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.mFolderListView.TabIndex = 48;
			this.mFolderListView.View = System.Windows.Forms.View.Details;
			// 
			// nDirNameColumnHeader
			// 
			this.nDirNameColumnHeader.Text = "Folder";
			this.nDirNameColumnHeader.Width = 380;
			// 
			// OffsiteFolderControl
			// 
			this.Controls.Add(this.mFolderListView);
			this.Name = "OffsiteFolderControl";
			this.Size = new System.Drawing.Size(392, 432);
			this.Resize += new System.EventHandler(this.OffsiteFolderControl_Resize);
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void mAddOffsiteMenuItem_Click(object sender, System.EventArgs e)
		{
	
		}

		private void OffsiteFolderControl_Resize(object sender, System.EventArgs e)
		{
			// Wired to Resize in InitializeComponent, so this reruns on every size change of the
			// control.
			resizeLabels();
		}
	}
}
