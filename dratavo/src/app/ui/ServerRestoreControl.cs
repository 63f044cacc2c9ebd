/*
 * A progress view for an item extraction task, built only from designer layout code with no logic
 * of its own. The bar, the current-item label and the items-remaining label are public fields, so
 * the code that owns the control sets their values directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;

namespace dratavo.app.ui
{
	/// <summary>
	/// Panels docked Top stack in reverse order of adding, so panel1 ends up above the spacer
	/// panel7, and panel7 above the progress panel6.
	/// </summary>
	public class ServerRestoreControl : ViewControl
	{
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel6;
		public System.Windows.Forms.ProgressBar mProgressBar;
		private System.Windows.Forms.Panel panel7;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label mDescriptionLabel;
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.Label mItemLabel;
		public System.Windows.Forms.Label mItemsRemainingLabel;
		private System.Windows.Forms.Label mItemsTitleLabel;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ServerRestoreControl()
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel4 = new System.Windows.Forms.Panel();
			this.panel6 = new System.Windows.Forms.Panel();
			this.mItemsTitleLabel = new System.Windows.Forms.Label();
			this.mItemsRemainingLabel = new System.Windows.Forms.Label();
			this.mProgressBar = new System.Windows.Forms.ProgressBar();
			this.panel7 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mItemLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.mDescriptionLabel = new System.Windows.Forms.Label();
			this.panel4.SuspendLayout();
			this.panel6.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.SystemColors.Control;
			this.panel4.Controls.Add(this.panel6);
			this.panel4.Controls.Add(this.panel7);
			this.panel4.Controls.Add(this.panel1);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.DockPadding.All = 10;
			this.panel4.Location = new System.Drawing.Point(0, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(440, 176);
			this.panel4.TabIndex = 11;
			// 
			// panel6
			// 
			this.panel6.BackColor = System.Drawing.SystemColors.Control;
			this.panel6.Controls.Add(this.mItemsTitleLabel);
			this.panel6.Controls.Add(this.mItemsRemainingLabel);
			this.panel6.Controls.Add(this.mProgressBar);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel6.DockPadding.All = 5;
			this.panel6.Location = new System.Drawing.Point(10, 96);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(420, 64);
			this.panel6.TabIndex = 34;
			// 
			// mItemsTitleLabel
			// 
			this.mItemsTitleLabel.BackColor = System.Drawing.SystemColors.Control;
			this.mItemsTitleLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.mItemsTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mItemsTitleLabel.ForeColor = System.Drawing.Color.Black;
			this.mItemsTitleLabel.Location = new System.Drawing.Point(5, 27);
			this.mItemsTitleLabel.Name = "mItemsTitleLabel";
			this.mItemsTitleLabel.Size = new System.Drawing.Size(410, 16);
			this.mItemsTitleLabel.TabIndex = 31;
			this.mItemsTitleLabel.Text = "Items Remaining:";
			this.mItemsTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mItemsRemainingLabel
			// 
			this.mItemsRemainingLabel.BackColor = System.Drawing.SystemColors.Control;
			this.mItemsRemainingLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.mItemsRemainingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mItemsRemainingLabel.ForeColor = System.Drawing.Color.Black;
			this.mItemsRemainingLabel.Location = new System.Drawing.Point(5, 43);
			this.mItemsRemainingLabel.Name = "mItemsRemainingLabel";
			this.mItemsRemainingLabel.Size = new System.Drawing.Size(410, 16);
			this.mItemsRemainingLabel.TabIndex = 29;
			this.mItemsRemainingLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// mProgressBar
			// 
			this.mProgressBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.mProgressBar.Location = new System.Drawing.Point(5, 5);
			this.mProgressBar.Name = "mProgressBar";
			this.mProgressBar.Size = new System.Drawing.Size(410, 16);
			this.mProgressBar.TabIndex = 0;
			// 
			// panel7
			// 
			this.panel7.BackColor = System.Drawing.SystemColors.Control;
			this.panel7.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel7.DockPadding.All = 5;
			this.panel7.Location = new System.Drawing.Point(10, 80);
			this.panel7.Name = "panel7";
			this.panel7.Size = new System.Drawing.Size(420, 16);
			this.panel7.TabIndex = 33;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.mItemLabel);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.DockPadding.All = 5;
			this.panel1.Location = new System.Drawing.Point(10, 10);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(420, 70);
			this.panel1.TabIndex = 26;
			// 
			// mItemLabel
			// 
			this.mItemLabel.BackColor = System.Drawing.SystemColors.Control;
			this.mItemLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mItemLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mItemLabel.ForeColor = System.Drawing.Color.Black;
			this.mItemLabel.Location = new System.Drawing.Point(5, 21);
			this.mItemLabel.Name = "mItemLabel";
			this.mItemLabel.Size = new System.Drawing.Size(410, 44);
			this.mItemLabel.TabIndex = 30;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.SystemColors.Control;
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.Black;
			this.label1.Location = new System.Drawing.Point(5, 5);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(410, 16);
			this.label1.TabIndex = 29;
			this.label1.Text = "Item Extraction Task";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mDescriptionLabel
			// 
			this.mDescriptionLabel.Location = new System.Drawing.Point(0, 0);
			this.mDescriptionLabel.Name = "mDescriptionLabel";
			this.mDescriptionLabel.TabIndex = 0;
			// 
			// ServerRestoreControl
			// 
			this.Controls.Add(this.panel4);
			this.Name = "ServerRestoreControl";
			this.Size = new System.Drawing.Size(440, 176);
			this.panel4.ResumeLayout(false);
			this.panel6.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}





}
