/*
 * Provides the offsite dialog's view: a caption label above a checkbox, both docked to the top
 * inside 20-pixel padding. FolderOffsiteController finds them by the names "mOffsiteLabel" and
 * "mCheckBox" and supplies the label text. InitLang replaces the checkbox's default wording with
 * the localized string T1497.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace dratavo.app.ui
{
	public class FolderOffsiteControl : ViewControl
	{
		//######################################################################
		private System.Windows.Forms.CheckBox mCheckBox;
		private System.Windows.Forms.Label mOffsiteLabel;		

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		//######################################################################
		public FolderOffsiteControl()
		{		
			InitializeComponent();
			// This call must follow InitializeComponent, since mCheckBox is null until the
			// designer code creates it.
			InitLang();
		}

		//######################################################################
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		//######################################################################
		private void InitLang()
		{
			try
			{
				dratavo.arch.lang.CDPLang mLang = dratavo.arch.lang.CDPLang.GetCDPLang();

				this.mCheckBox.Text = mLang.GetString("T1497", "Check for offsite backup.");
			}
			catch ( System.Exception e )
			{
				// On any failure the error is logged, and the checkbox keeps the English text set
				// by the designer code.
				AppMonitor.getInstance().logException(e);
			}
		}
		

		//######################################################################
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mOffsiteLabel = new System.Windows.Forms.Label();
			this.mCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// mOffsiteLabel
			// 
			this.mOffsiteLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mOffsiteLabel.Location = new System.Drawing.Point(20, 20);
			this.mOffsiteLabel.Name = "mOffsiteLabel";
			this.mOffsiteLabel.Size = new System.Drawing.Size(392, 23);
			this.mOffsiteLabel.TabIndex = 4;
			// 
			// mCheckBox
			// 
			this.mCheckBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.mCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCheckBox.Location = new System.Drawing.Point(20, 43);
			this.mCheckBox.Name = "mCheckBox";
			this.mCheckBox.Size = new System.Drawing.Size(392, 22);
			this.mCheckBox.TabIndex = 3;
			this.mCheckBox.Text = "Check for offsite backup.";
			// 
			// FolderOffsiteControl
			// 
			this.Controls.Add(this.mCheckBox);
			this.Controls.Add(this.mOffsiteLabel);
			this.DockPadding.All = 20;
			this.Name = "FolderOffsiteControl";
			this.Size = new System.Drawing.Size(432, 112);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
