/*
 * Shows a title, an optional title icon, two note text boxes and up to eight commands. Each
 * command appears both as an icon-and-link pair on the control and as an item in a context menu.
 * newInit sets the text and clears the previous commands, then addCommand fills the link slots in
 * order, starting with link1 and picture1. Handlers are kept in mEventHandlers by slot so that
 * resetCommands can later detach them from the links.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using dratavo.arch.explorer;


namespace dratavo.client.common
{
	/// <summary>
	/// Summary description for DetailControl.
	/// </summary>
	public class DetailControl : ExplorerViewer
			{
		private System.Windows.Forms.PictureBox picture4;
		private System.Windows.Forms.PictureBox picture3;
		/// <summary>
		/// The new modifier hides an inherited member of the same name, so code in this class reads
		/// and writes this field.
		/// </summary>
		private new System.Windows.Forms.PictureBox mTitleImage ;
		private System.Windows.Forms.Label mTitleLabel;
		private System.Windows.Forms.PictureBox picture6;
		private System.Windows.Forms.LinkLabel link6;
		private System.Windows.Forms.PictureBox picture5;
		private System.Windows.Forms.LinkLabel link5;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox mNoteLabel;
		private System.Windows.Forms.PictureBox picture1;
		private System.Windows.Forms.PictureBox picture2;
		private System.Windows.Forms.LinkLabel link4;
		private System.Windows.Forms.LinkLabel link1;
		private System.Windows.Forms.LinkLabel link2;
		private System.Windows.Forms.LinkLabel link3;
		private System.Windows.Forms.PictureBox picture8;
		private System.Windows.Forms.LinkLabel link8;
		private System.Windows.Forms.PictureBox picture7;
		private System.Windows.Forms.LinkLabel link7;
		public ContextMenu mContextMenu;
		/// <summary>
		/// Number of filled command slots, from 0 to 8; it is also the number of handlers stored in
		/// mEventHandlers.
		/// </summary>
		private int mCommandCount = 0;
		private System.Collections.ArrayList mEventHandlers = new ArrayList();
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox mAdditionalLabel;

		public DetailControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		override public ContextMenu getContextMenu()
		{
			return mContextMenu;
		}
		
		override public void newInit(PictureBox aTitleImage, string aTitleLabel, string aNoteLabel, string aAdditionalLabel)
		{
			mTitleLabel.Text = aTitleLabel;
			mAdditionalLabel.Text = aAdditionalLabel;
			mNoteLabel.Text = aNoteLabel;
			if (aTitleImage != null)
				mTitleImage.Image = aTitleImage.Image;
			// resetCommands must run before the handler list and count are cleared, because it
			// uses them to detach each link's Click handler.
			resetCommands();
			mEventHandlers.Clear();
			mCommandCount = 0;
		}

		public void resetCommands()
		{
			//First clear out any context menu items
			mContextMenu.MenuItems.Clear();
			//Initialize the link-label display
			for (int i = 0; i < 8; i++)
			{
				// Slots are found by name, so the designer names link1..link8 and
				// picture1..picture8 must stay as they are.
				LinkLabel link = getLink("link" + Convert.ToString(i + 1));
				link.Text = "";
				link.Visible = false;		

				PictureBox picture = (PictureBox)getControl("picture" + Convert.ToString(i + 1));
				picture.Visible = false;		
			}

			// Only the links that received a handler in addCommand are detached; the menu items
			// were already removed above.
			for (int i = 0; i < mCommandCount; i++)
			{
				LinkLabel link = getLink("link" + Convert.ToString(i + 1));
				link.Click -= (System.EventHandler)mEventHandlers[i];
			}
		}

		override public void addCommand(PictureBox aImage, string aLabel, System.EventHandler aEventHandler, bool isEnabled)
		{
			// A ninth or later command is ignored; its handler is neither stored nor attached.
			if (mCommandCount < 8)
			{
				mEventHandlers.Add(aEventHandler);
				PictureBox picture = (PictureBox)getControl("picture" + Convert.ToString(mCommandCount + 1));
				// Without an image, the picture keeps the hidden state that resetCommands gave it.
				if (aImage != null)
				{
					picture.Image = aImage.Image;
					picture.Visible = true;
				}
				else
				{
					picture.Image = null;
				}
					
				MenuItem commandItem = new MenuItem();
				commandItem.Text = aLabel;
				commandItem.Visible = true;
				commandItem.Enabled = isEnabled;
				commandItem.Click += aEventHandler;
				mContextMenu.MenuItems.Add(commandItem);

				LinkLabel link = getLink("link" + Convert.ToString(mCommandCount + 1));
				link.Text = aLabel;
				link.Visible = true;
				link.Enabled = isEnabled;
				link.Click += aEventHandler;
				mCommandCount++;
			}
		}

		#region InitializeComponent
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DetailControl));
			this.mContextMenu = new System.Windows.Forms.ContextMenu();
			this.picture4 = new System.Windows.Forms.PictureBox();
			this.link4 = new System.Windows.Forms.LinkLabel();
			this.picture3 = new System.Windows.Forms.PictureBox();
			this.picture1 = new System.Windows.Forms.PictureBox();
			this.link1 = new System.Windows.Forms.LinkLabel();
			this.picture2 = new System.Windows.Forms.PictureBox();
			this.link2 = new System.Windows.Forms.LinkLabel();
			this.link3 = new System.Windows.Forms.LinkLabel();
			this.mTitleImage = new System.Windows.Forms.PictureBox();
			this.mTitleLabel = new System.Windows.Forms.Label();
			this.mNoteLabel = new System.Windows.Forms.TextBox();
			this.picture6 = new System.Windows.Forms.PictureBox();
			this.link6 = new System.Windows.Forms.LinkLabel();
			this.picture5 = new System.Windows.Forms.PictureBox();
			this.link5 = new System.Windows.Forms.LinkLabel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.picture8 = new System.Windows.Forms.PictureBox();
			this.link8 = new System.Windows.Forms.LinkLabel();
			this.picture7 = new System.Windows.Forms.PictureBox();
			this.link7 = new System.Windows.Forms.LinkLabel();
			this.mAdditionalLabel = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// picture4
			// 
			this.picture4.Image = ((System.Drawing.Image)(resources.GetObject("picture4.Image")));
			this.picture4.Location = new System.Drawing.Point(176, 96);
			this.picture4.Name = "picture4";
			this.picture4.Size = new System.Drawing.Size(16, 16);
			this.picture4.TabIndex = 132;
			this.picture4.TabStop = false;
			// 
			// link4
			// 
			this.link4.Location = new System.Drawing.Point(192, 96);
			this.link4.Name = "link4";
			this.link4.Size = new System.Drawing.Size(151, 16);
			this.link4.TabIndex = 131;
			this.link4.TabStop = true;
			this.link4.Text = "Remove Old File Versions";
			// 
			// picture3
			// 
			this.picture3.Image = ((System.Drawing.Image)(resources.GetObject("picture3.Image")));
			this.picture3.Location = new System.Drawing.Point(176, 76);
			this.picture3.Name = "picture3";
			this.picture3.Size = new System.Drawing.Size(16, 16);
			this.picture3.TabIndex = 127;
			this.picture3.TabStop = false;
			// 
			// picture1
			// 
			this.picture1.Image = ((System.Drawing.Image)(resources.GetObject("picture1.Image")));
			this.picture1.Location = new System.Drawing.Point(8, 76);
			this.picture1.Name = "picture1";
			this.picture1.Size = new System.Drawing.Size(16, 16);
			this.picture1.TabIndex = 130;
			this.picture1.TabStop = false;
			// 
			// link1
			// 
			this.link1.Location = new System.Drawing.Point(24, 76);
			this.link1.Name = "link1";
			this.link1.Size = new System.Drawing.Size(151, 16);
			this.link1.TabIndex = 129;
			this.link1.TabStop = true;
			this.link1.Text = "Add New Folder";
			// 
			// picture2
			// 
			this.picture2.Image = ((System.Drawing.Image)(resources.GetObject("picture2.Image")));
			this.picture2.Location = new System.Drawing.Point(8, 96);
			this.picture2.Name = "picture2";
			this.picture2.Size = new System.Drawing.Size(16, 16);
			this.picture2.TabIndex = 128;
			this.picture2.TabStop = false;
			// 
			// link2
			// 
			this.link2.Location = new System.Drawing.Point(24, 96);
			this.link2.Name = "link2";
			this.link2.Size = new System.Drawing.Size(151, 16);
			this.link2.TabIndex = 126;
			this.link2.TabStop = true;
			this.link2.Text = "Remove Old File Versions";
			// 
			// link3
			// 
			this.link3.Location = new System.Drawing.Point(192, 76);
			this.link3.Name = "link3";
			this.link3.Size = new System.Drawing.Size(151, 16);
			this.link3.TabIndex = 125;
			this.link3.TabStop = true;
			this.link3.Text = "Remove Deleted Items";
			// 
			// mTitleImage
			// 
			this.mTitleImage.Image = ((System.Drawing.Image)(resources.GetObject("mTitleImage.Image")));
			this.mTitleImage.Location = new System.Drawing.Point(11, 4);
			this.mTitleImage.Name = "mTitleImage";
			this.mTitleImage.Size = new System.Drawing.Size(20, 20);
			this.mTitleImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.mTitleImage.TabIndex = 124;
			this.mTitleImage.TabStop = false;
			// 
			// mTitleLabel
			// 
			this.mTitleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mTitleLabel.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mTitleLabel.Location = new System.Drawing.Point(32, 4);
			this.mTitleLabel.Name = "mTitleLabel";
			this.mTitleLabel.Size = new System.Drawing.Size(704, 20);
			this.mTitleLabel.TabIndex = 123;
			this.mTitleLabel.Text = "Folder Backup";
			// 
			// mNoteLabel
			// 
			this.mNoteLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mNoteLabel.BackColor = System.Drawing.Color.White;
			this.mNoteLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mNoteLabel.Enabled = false;
			this.mNoteLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mNoteLabel.ForeColor = System.Drawing.Color.Gray;
			this.mNoteLabel.Location = new System.Drawing.Point(8, 48);
			this.mNoteLabel.Multiline = true;
			this.mNoteLabel.Name = "mNoteLabel";
			this.mNoteLabel.Size = new System.Drawing.Size(728, 16);
			this.mNoteLabel.TabIndex = 122;
			this.mNoteLabel.Text = "Size: 999,999,999K  Date: 12/31/2005, 4:13 PM";
			// 
			// picture6
			// 
			this.picture6.Image = ((System.Drawing.Image)(resources.GetObject("picture6.Image")));
			this.picture6.Location = new System.Drawing.Point(344, 96);
			this.picture6.Name = "picture6";
			this.picture6.Size = new System.Drawing.Size(16, 16);
			this.picture6.TabIndex = 136;
			this.picture6.TabStop = false;
			// 
			// link6
			// 
			this.link6.Location = new System.Drawing.Point(360, 96);
			this.link6.Name = "link6";
			this.link6.Size = new System.Drawing.Size(151, 16);
			this.link6.TabIndex = 135;
			this.link6.TabStop = true;
			this.link6.Text = "Remove Old File Versions";
			// 
			// picture5
			// 
			this.picture5.Image = ((System.Drawing.Image)(resources.GetObject("picture5.Image")));
			this.picture5.Location = new System.Drawing.Point(344, 76);
			this.picture5.Name = "picture5";
			this.picture5.Size = new System.Drawing.Size(16, 16);
			this.picture5.TabIndex = 134;
			this.picture5.TabStop = false;
			// 
			// link5
			// 
			this.link5.Location = new System.Drawing.Point(360, 76);
			this.link5.Name = "link5";
			this.link5.Size = new System.Drawing.Size(151, 16);
			this.link5.TabIndex = 133;
			this.link5.TabStop = true;
			this.link5.Text = "Remove Deleted Items";
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BackColor = System.Drawing.Color.Gray;
			this.panel1.ForeColor = System.Drawing.Color.White;
			this.panel1.Location = new System.Drawing.Point(8, 68);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(728, 1);
			this.panel1.TabIndex = 137;
			// 
			// picture8
			// 
			this.picture8.Image = ((System.Drawing.Image)(resources.GetObject("picture8.Image")));
			this.picture8.Location = new System.Drawing.Point(512, 96);
			this.picture8.Name = "picture8";
			this.picture8.Size = new System.Drawing.Size(16, 16);
			this.picture8.TabIndex = 141;
			this.picture8.TabStop = false;
			// 
			// link8
			// 
			this.link8.Location = new System.Drawing.Point(528, 96);
			this.link8.Name = "link8";
			this.link8.Size = new System.Drawing.Size(151, 16);
			this.link8.TabIndex = 140;
			this.link8.TabStop = true;
			this.link8.Text = "Remove Old File Versions";
			// 
			// picture7
			// 
			this.picture7.Image = ((System.Drawing.Image)(resources.GetObject("picture7.Image")));
			this.picture7.Location = new System.Drawing.Point(512, 76);
			this.picture7.Name = "picture7";
			this.picture7.Size = new System.Drawing.Size(16, 16);
			this.picture7.TabIndex = 139;
			this.picture7.TabStop = false;
			// 
			// link7
			// 
			this.link7.Location = new System.Drawing.Point(528, 76);
			this.link7.Name = "link7";
			this.link7.Size = new System.Drawing.Size(151, 16);
			this.link7.TabIndex = 142;
			this.link7.TabStop = true;
			this.link7.Text = "Remove Old File Versions";
			// 
			// mAdditionalLabel
			// 
			this.mAdditionalLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mAdditionalLabel.BackColor = System.Drawing.Color.White;
			this.mAdditionalLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mAdditionalLabel.Enabled = false;
			this.mAdditionalLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mAdditionalLabel.ForeColor = System.Drawing.Color.Gray;
			this.mAdditionalLabel.Location = new System.Drawing.Point(8, 28);
			this.mAdditionalLabel.Multiline = true;
			this.mAdditionalLabel.Name = "mAdditionalLabel";
			this.mAdditionalLabel.Size = new System.Drawing.Size(728, 16);
			this.mAdditionalLabel.TabIndex = 143;
			this.mAdditionalLabel.Text = "Size: 999,999,999K  Date: 12/31/2005, 4:13 PM";
			// 
			// DetailControl
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.picture4);
			this.Controls.Add(this.picture3);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.mTitleImage);
			this.Controls.Add(this.mAdditionalLabel);
			this.Controls.Add(this.picture5);
			this.Controls.Add(this.picture6);
			this.Controls.Add(this.link7);
			this.Controls.Add(this.picture8);
			this.Controls.Add(this.link8);
			this.Controls.Add(this.picture7);
			this.Controls.Add(this.mNoteLabel);
			this.Controls.Add(this.link6);
			this.Controls.Add(this.link5);
			this.Controls.Add(this.link4);
			this.Controls.Add(this.picture1);
			this.Controls.Add(this.link1);
			this.Controls.Add(this.picture2);
			this.Controls.Add(this.link2);
			this.Controls.Add(this.link3);
			this.Controls.Add(this.mTitleLabel);
			this.Name = "DetailControl";
			this.Size = new System.Drawing.Size(744, 120);
			this.Load += new System.EventHandler(this.DetailControl_Load);
			this.ResumeLayout(false);

		}
		#endregion

		public LinkLabel getLink(String aName)
		{
			// The search begins at child index 1. A child whose name matches but is not a
			// LinkLabel is skipped without looking inside it, and every other child is searched
			// recursively.
			for (int i = 1; i < this.Controls.Count; i++)
			{
				Control c = this.Controls[i];
				if (c.Name.Equals(aName))
				{
					if (c is LinkLabel)
						return (LinkLabel)c; 
				}
				else
				{
					c = getLink(aName, c);
					if (c != null)
					{
						if (c is LinkLabel)
							return (LinkLabel)c; 
					}
				}
			} // end of for 
			return null;
		}

		/// <summary>
		/// Depth-first search of aControl's children that returns the first LinkLabel named aName,
		/// or null if none is found.
		/// </summary>
		private LinkLabel getLink(String aName, Control aControl)
		{
			for (int i = 0; i < aControl.Controls.Count; i++)
			{
				Control c = aControl.Controls[i];
				if (c.Name.Equals(aName))
				{
					if (c is LinkLabel)
						return (LinkLabel)c; 
				}
				else
				{
					c = getLink(aName, c);
					if (c != null)
					{
						if (c is LinkLabel)
							return (LinkLabel)c; 
					}
				}
			} // end of for 
			return null;
		}

		private void DetailControl_Load(object sender, System.EventArgs e)
		{
		
		}
	}
}
