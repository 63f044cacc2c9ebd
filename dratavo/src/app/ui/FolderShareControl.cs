using System;
using System.Drawing;
using System.Windows.Forms;


namespace dratavo.app.ui
{
	/// <summary>
	/// The designer Names are how FolderShareController finds controls; the menu must keep Add
	/// Folder Share at index 0 and Remove Folder Share at index 1.
	/// </summary>
	public class FolderShareControl : ViewControl
	{
		//======================================================================
		private System.Windows.Forms.ContextMenu mFolderShareContextMenu;
		private System.Windows.Forms.MenuItem mAddShareMenuItem;
		private System.Windows.Forms.MenuItem mRemoveShareMenuItem;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.PictureBox mPathPictureBox;
		private System.Windows.Forms.Label mCurrentFolderLabel;
		private System.Windows.Forms.LinkLabel mRemoveShareLabel;
		private System.Windows.Forms.ListView mFolderListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;

		//======================================================================
		public FolderShareControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		//======================================================================
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mFolderShareContextMenu = new System.Windows.Forms.ContextMenu();
			this.mAddShareMenuItem = new System.Windows.Forms.MenuItem();
			this.mRemoveShareMenuItem = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.mPathPictureBox = new System.Windows.Forms.PictureBox();
			this.mCurrentFolderLabel = new System.Windows.Forms.Label();
			this.mRemoveShareLabel = new System.Windows.Forms.LinkLabel();
			this.mFolderListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// mFolderShareContextMenu
			// 
			this.mFolderShareContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									 this.mAddShareMenuItem,
																									 this.mRemoveShareMenuItem});
			// 
			// mAddShareMenuItem
			// 
			this.mAddShareMenuItem.Index = 0;
			this.mAddShareMenuItem.Text = "Add Folder Share";
			// 
			// mRemoveShareMenuItem
			// 
			this.mRemoveShareMenuItem.Index = 1;
			this.mRemoveShareMenuItem.Text = "Remove Folder Share";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.mFolderListView);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.DockPadding.All = 6;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(400, 264);
			this.panel1.TabIndex = 40;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.mRemoveShareLabel);
			this.panel2.Controls.Add(this.mCurrentFolderLabel);
			this.panel2.Controls.Add(this.mPathPictureBox);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(6, 6);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(388, 24);
			this.panel2.TabIndex = 36;
			// 
			// mPathPictureBox
			// 
			this.mPathPictureBox.Location = new System.Drawing.Point(0, 4);
			this.mPathPictureBox.Name = "mPathPictureBox";
			this.mPathPictureBox.Size = new System.Drawing.Size(16, 16);
			this.mPathPictureBox.TabIndex = 0;
			this.mPathPictureBox.TabStop = false;
			// 
			// mCurrentFolderLabel
			// 
			this.mCurrentFolderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mCurrentFolderLabel.Location = new System.Drawing.Point(20, 0);
			this.mCurrentFolderLabel.Name = "mCurrentFolderLabel";
			this.mCurrentFolderLabel.Size = new System.Drawing.Size(248, 24);
			this.mCurrentFolderLabel.TabIndex = 1;
			this.mCurrentFolderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mRemoveShareLabel
			// 
			this.mRemoveShareLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mRemoveShareLabel.Location = new System.Drawing.Point(272, 0);
			this.mRemoveShareLabel.Name = "mRemoveShareLabel";
			this.mRemoveShareLabel.Size = new System.Drawing.Size(116, 24);
			this.mRemoveShareLabel.TabIndex = 2;
			this.mRemoveShareLabel.TabStop = true;
			this.mRemoveShareLabel.Text = "Remove Folder Share";
			this.mRemoveShareLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mFolderListView
			// 
			this.mFolderListView.BackColor = System.Drawing.Color.White;
			this.mFolderListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mFolderListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.columnHeader1});
			this.mFolderListView.ContextMenu = this.mFolderShareContextMenu;
			this.mFolderListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mFolderListView.FullRowSelect = true;
			this.mFolderListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mFolderListView.HideSelection = false;
			this.mFolderListView.Location = new System.Drawing.Point(6, 30);
			this.mFolderListView.MultiSelect = false;
			this.mFolderListView.Name = "mFolderListView";
			this.mFolderListView.Size = new System.Drawing.Size(388, 228);
			this.mFolderListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.mFolderListView.TabIndex = 35;
			this.mFolderListView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Shared Folder";
			this.columnHeader1.Width = 363;
			// 
			// FolderShareControl
			// 
			this.Controls.Add(this.panel1);
			this.Name = "FolderShareControl";
			this.Size = new System.Drawing.Size(400, 264);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
