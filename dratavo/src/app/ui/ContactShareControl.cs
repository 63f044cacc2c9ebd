/*
 * Lays out a contact-share view: a padded panel holding a caption label over a detail-mode list
 * with Name and Email columns, a 16x16 icon list and a two-item context menu. No handlers are
 * attached here. ContactShareController finds the list by the string "mAddressListView", which
 * matches its Name, and wires the menu items by their position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using dratavo.app.connection;


namespace dratavo.app.ui
{
	public class ContactShareControl : ViewControl
	{
		//======================================================================
		private System.Windows.Forms.ContextMenu mFolderShareContextMenu;
		/// <summary>
		/// This item is at index 0 in the context menu. ContactShareController reads MenuItems[0]
		/// and [1], so reordering these items swaps the add and remove handlers.
		/// </summary>
		private System.Windows.Forms.MenuItem mAddShareMenuItem;
		private System.Windows.Forms.MenuItem mRemoveShareMenuitem;
		private System.Windows.Forms.ImageList mIconList;
		private System.Windows.Forms.Label mMachineDescLabel;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// With Ascending sorting, rows appear ordered by their first-column text, whatever order
		/// they are added in.
		/// </summary>
		private System.Windows.Forms.ListView mAddressListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;		
		
		//======================================================================
		private System.ComponentModel.IContainer components;

		//======================================================================
		public ContactShareControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		//======================================================================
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

		//======================================================================
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ContactShareControl));
			this.mFolderShareContextMenu = new System.Windows.Forms.ContextMenu();
			this.mAddShareMenuItem = new System.Windows.Forms.MenuItem();
			this.mRemoveShareMenuitem = new System.Windows.Forms.MenuItem();
			this.mIconList = new System.Windows.Forms.ImageList(this.components);
			this.mMachineDescLabel = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mAddressListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mFolderShareContextMenu
			// 
			this.mFolderShareContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									 this.mAddShareMenuItem,
																									 this.mRemoveShareMenuitem});
			// 
			// mAddShareMenuItem
			// 
			this.mAddShareMenuItem.Index = 0;
			this.mAddShareMenuItem.Text = "Add Contact";
			// 
			// mRemoveShareMenuitem
			// 
			this.mRemoveShareMenuitem.Index = 1;
			this.mRemoveShareMenuitem.Text = "Remove Contact";
			// 
			// mIconList
			// 
			this.mIconList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mIconList.ImageSize = new System.Drawing.Size(16, 16);
			this.mIconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mIconList.ImageStream")));
			this.mIconList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mMachineDescLabel
			// 
			this.mMachineDescLabel.BackColor = System.Drawing.SystemColors.Control;
			this.mMachineDescLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mMachineDescLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mMachineDescLabel.ForeColor = System.Drawing.Color.Black;
			this.mMachineDescLabel.Location = new System.Drawing.Point(6, 6);
			this.mMachineDescLabel.Name = "mMachineDescLabel";
			this.mMachineDescLabel.Size = new System.Drawing.Size(388, 24);
			this.mMachineDescLabel.TabIndex = 34;
			this.mMachineDescLabel.Text = "Current Contact Shares";
			this.mMachineDescLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.mAddressListView);
			this.panel1.Controls.Add(this.mMachineDescLabel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.DockPadding.All = 6;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(400, 264);
			this.panel1.TabIndex = 40;
			// 
			// mAddressListView
			// 
			this.mAddressListView.BackColor = System.Drawing.Color.White;
			this.mAddressListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mAddressListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								this.columnHeader1,
																								this.columnHeader2});
			this.mAddressListView.ContextMenu = this.mFolderShareContextMenu;
			this.mAddressListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mAddressListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mAddressListView.ForeColor = System.Drawing.Color.Black;
			this.mAddressListView.FullRowSelect = true;
			this.mAddressListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mAddressListView.HideSelection = false;
			this.mAddressListView.LabelWrap = false;
			this.mAddressListView.Location = new System.Drawing.Point(6, 30);
			this.mAddressListView.MultiSelect = false;
			this.mAddressListView.Name = "mAddressListView";
			this.mAddressListView.Size = new System.Drawing.Size(388, 228);
			this.mAddressListView.SmallImageList = this.mIconList;
			this.mAddressListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.mAddressListView.TabIndex = 35;
			this.mAddressListView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 150;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Email";
			this.columnHeader2.Width = 213;
			// 
			// ContactShareControl
			// 
			this.Controls.Add(this.panel1);
			this.Name = "ContactShareControl";
			this.Size = new System.Drawing.Size(400, 264);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		//======================================================================
		private void panel4_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			
		}

	}
}
