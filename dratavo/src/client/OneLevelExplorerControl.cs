/*
 * A view control with a single-column list filling the upper area and a bordered detail panel
 * docked at the bottom, both framed by gray padding panels. It only builds this layout and loads
 * an image list from the resources, adding no behavior of its own.
 */
namespace dratavo.client
{
	/// <summary>
	/// Summary description for OneLevelExplorerControl.
	/// </summary>
	public class OneLevelExplorerControl : dratavo.app.ui.ViewControl
	{
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.Panel mDetailControlContainer;
		private System.Windows.Forms.Panel mDetailControl;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListView mExplorerListView;
		private System.Windows.Forms.ImageList mToolBarImages;
		private System.Windows.Forms.ColumnHeader backupname;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public OneLevelExplorerControl()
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
			// The components container, which owns the image list, is released only when disposing
			// explicitly.
			if( disposing )
			{
				if(components != null)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OneLevelExplorerControl));
			this.panel6 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mExplorerListView = new System.Windows.Forms.ListView();
			this.backupname = new System.Windows.Forms.ColumnHeader();
			this.mDetailControlContainer = new System.Windows.Forms.Panel();
			this.mDetailControl = new System.Windows.Forms.Panel();
			this.mToolBarImages = new System.Windows.Forms.ImageList(this.components);
			this.panel6.SuspendLayout();
			this.panel1.SuspendLayout();
			this.mDetailControlContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel6
			// 
			this.panel6.Controls.Add(this.panel1);
			this.panel6.Controls.Add(this.mDetailControlContainer);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel6.Location = new System.Drawing.Point(0, 0);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(616, 472);
			this.panel6.TabIndex = 55;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Gray;
			this.panel1.Controls.Add(this.mExplorerListView);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.DockPadding.Left = 2;
			this.panel1.DockPadding.Right = 2;
			this.panel1.DockPadding.Top = 2;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(616, 352);
			this.panel1.TabIndex = 78;
			// 
			// mExplorerListView
			// 
			this.mExplorerListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mExplorerListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								 this.backupname});
			this.mExplorerListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mExplorerListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mExplorerListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mExplorerListView.Location = new System.Drawing.Point(2, 2);
			this.mExplorerListView.MultiSelect = false;
			this.mExplorerListView.Name = "mExplorerListView";
			this.mExplorerListView.Size = new System.Drawing.Size(612, 350);
			this.mExplorerListView.TabIndex = 63;
			this.mExplorerListView.View = System.Windows.Forms.View.Details;
			// 
			// backupname
			// 
			this.backupname.Text = "Name";
			this.backupname.Width = 582;
			// 
			// mDetailControlContainer
			// 
			this.mDetailControlContainer.BackColor = System.Drawing.Color.Gray;
			this.mDetailControlContainer.Controls.Add(this.mDetailControl);
			this.mDetailControlContainer.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.mDetailControlContainer.DockPadding.Bottom = 2;
			this.mDetailControlContainer.DockPadding.Left = 2;
			this.mDetailControlContainer.DockPadding.Right = 2;
			this.mDetailControlContainer.DockPadding.Top = 2;
			this.mDetailControlContainer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDetailControlContainer.Location = new System.Drawing.Point(0, 352);
			this.mDetailControlContainer.Name = "mDetailControlContainer";
			this.mDetailControlContainer.Size = new System.Drawing.Size(616, 120);
			this.mDetailControlContainer.TabIndex = 44;
			// 
			// mDetailControl
			// 
			this.mDetailControl.BackColor = System.Drawing.SystemColors.Control;
			this.mDetailControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mDetailControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDetailControl.Location = new System.Drawing.Point(2, 2);
			this.mDetailControl.Name = "mDetailControl";
			this.mDetailControl.Size = new System.Drawing.Size(612, 116);
			this.mDetailControl.TabIndex = 0;
			// 
			// mToolBarImages
			// 
			this.mToolBarImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mToolBarImages.ImageSize = new System.Drawing.Size(16, 16);
			this.mToolBarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mToolBarImages.ImageStream")));
			this.mToolBarImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// OneLevelExplorerControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.panel6);
			this.Name = "OneLevelExplorerControl";
			this.Size = new System.Drawing.Size(616, 472);
			this.panel6.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.mDetailControlContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
