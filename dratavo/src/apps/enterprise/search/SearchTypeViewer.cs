/*
 * A user control offering three links (Files, Server Applications and Client Applications) for
 * picking what to search. Each click raises SearchTypeSelected with the matching SearchType and
 * then records that choice in the public SearchType field, which starts as None. Link texts and
 * tooltips come from CDPLang, and the control fills its parent once it is attached.
 */
using System;
using System.Drawing;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;

using dratavo.arch.lang;
using dratavo.app.ui;

namespace dratavo.apps.enterprise.search
{
	public class SearchTypeViewer : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.LinkLabel llFiles;
		private System.Windows.Forms.LinkLabel llServerApps;
		private System.Windows.Forms.LinkLabel llClientApps;
		private System.Windows.Forms.ImageList mImageList;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ToolTip mToolTip;
		private System.ComponentModel.IContainer components;

		public event SearchTypeSelectedEventHandler SearchTypeSelected;

		/// <summary>
		/// Updated only after SearchTypeSelected has been raised, so a handler that reads it during
		/// the event still sees the previous choice.
		/// </summary>
		public SearchType SearchType;

		public SearchTypeViewer()
		{
			InitializeComponent();

			// init
			this.ParentChanged += new EventHandler(SearchTypeViewer_ParentChanged);
			// Runs after InitializeComponent because both methods set texts and tooltips on the
			// controls it creates.
			InitControls();
			InitLang();

			// extra init
			SearchType = SearchType.None;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Initializations

		/// <summary>
		/// A failure is logged and swallowed, so the links keep their designer default texts.
		/// </summary>
		private void InitLang()
		{
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();

				this.label1.Text = lang.GetString("T1443", "What do you want to search for?");
				this.llClientApps.Text = lang.GetString("T1159", "Client Applications");
				this.llServerApps.Text = lang.GetString("T1158", "Server Applications");
				this.llFiles.Text = lang.GetString("T1194", "Files");
			}
			catch (Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
		} 

		#endregion

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SearchTypeViewer));
			this.llClientApps = new System.Windows.Forms.LinkLabel();
			this.llServerApps = new System.Windows.Forms.LinkLabel();
			this.llFiles = new System.Windows.Forms.LinkLabel();
			this.label1 = new System.Windows.Forms.Label();
			this.mImageList = new System.Windows.Forms.ImageList(this.components);
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.mToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// llClientApps
			// 
			this.llClientApps.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.llClientApps.Location = new System.Drawing.Point(32, 80);
			this.llClientApps.Name = "llClientApps";
			this.llClientApps.Size = new System.Drawing.Size(192, 23);
			this.llClientApps.TabIndex = 3;
			this.llClientApps.TabStop = true;
			this.llClientApps.Text = "Client Applications";
			this.llClientApps.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.llClientApps.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llClientApps_LinkClicked);
			// 
			// llServerApps
			// 
			this.llServerApps.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.llServerApps.Location = new System.Drawing.Point(32, 56);
			this.llServerApps.Name = "llServerApps";
			this.llServerApps.Size = new System.Drawing.Size(192, 23);
			this.llServerApps.TabIndex = 2;
			this.llServerApps.TabStop = true;
			this.llServerApps.Text = "Server Applications";
			this.llServerApps.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.llServerApps.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llServerApps_LinkClicked);
			// 
			// llFiles
			// 
			this.llFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.llFiles.Location = new System.Drawing.Point(32, 32);
			this.llFiles.Name = "llFiles";
			this.llFiles.Size = new System.Drawing.Size(192, 23);
			this.llFiles.TabIndex = 1;
			this.llFiles.TabStop = true;
			this.llFiles.Text = "Files";
			this.llFiles.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.llFiles.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llFiles_LinkClicked);
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(216, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "What do you want to search for?";
			// 
			// mImageList
			// 
			this.mImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
			this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label2
			// 
			this.label2.ImageIndex = 0;
			this.label2.ImageList = this.mImageList;
			this.label2.Location = new System.Drawing.Point(8, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(24, 23);
			this.label2.TabIndex = 4;
			// 
			// label3
			// 
			this.label3.ImageIndex = 0;
			this.label3.ImageList = this.mImageList;
			this.label3.Location = new System.Drawing.Point(8, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(24, 23);
			this.label3.TabIndex = 5;
			// 
			// label4
			// 
			this.label4.ImageIndex = 0;
			this.label4.ImageList = this.mImageList;
			this.label4.Location = new System.Drawing.Point(8, 80);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(24, 23);
			this.label4.TabIndex = 6;
			// 
			// SearchTypeViewer
			// 
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.llClientApps);
			this.Controls.Add(this.llServerApps);
			this.Controls.Add(this.llFiles);
			this.Controls.Add(this.label1);
			this.Location = new System.Drawing.Point(2, 2);
			this.Name = "SearchTypeViewer";
			this.Size = new System.Drawing.Size(248, 464);
			this.ResumeLayout(false);

		}

		public void SetControlFocus()
		{
			// Focuses the Files link, the first of the three options.
			this.llFiles.Focus();
		}

		private void InitControls()
		{
			// Unlike InitLang, this method has no try/catch, so a failure here escapes the
			// constructor. The tooltip strings use \n to break across lines.
			CDPLang lang = CDPLang.GetCDPLang();

			this.BackColor = Color.FromKnownColor(KnownColor.Control);

			this.mToolTip.SetToolTip(llFiles, lang.GetString("T1444", "Search for backups of files"));
			this.mToolTip.SetToolTip(llServerApps, lang.GetString("T1445", "Search for backups of server application such as\nMS SQL Server, MS Exchange Server, and\nMS Active Directory Server"));
			this.mToolTip.SetToolTip(llClientApps, lang.GetString("T1446", "Search for backups of client applications such as\nMS Outlook and MS Outlook Express"));
		}

		#region EventHandlers

		private void llFiles_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The event is raised only when a handler is attached, but SearchType is still
			// recorded either way.
			if (SearchTypeSelected != null)
			{
				SearchTypeSelected(this, new SearchTypeSelectedEventArgs(SearchType.File));
			}
			SearchType = SearchType.File;
		} 

		private void llServerApps_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (SearchTypeSelected != null)
			{
				SearchTypeSelected(this, new SearchTypeSelectedEventArgs(SearchType.ServerApp));
			}
			SearchType = SearchType.ServerApp;
		}

		private void llClientApps_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (SearchTypeSelected != null)
			{
				SearchTypeSelected(this, new SearchTypeSelectedEventArgs(SearchType.ClientApp));
			}
			SearchType = SearchType.ClientApp;
		}

		private void SearchTypeViewer_ParentChanged(object sender, EventArgs e)
		{
			// Any non-null parent makes the control fill it. Detaching (Parent set to null) leaves
			// Dock unchanged.
			if (this.Parent != null)
			{
				this.Dock = DockStyle.Fill;
			}
		}

		#endregion
	}
}
