/*
 * Shows disk usage, file count and version in a status bar docked at the bottom of the control.
 * The bar's first panel springs to fill the remaining width, and the other three panels hold
 * centered text. Callers push new values through setStatusInfo, which rewrites only the panels
 * whose text differs and repaints only when at least one changed. The components container created
 * in InitializeComponent owns the timer and is disposed along with the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using dratavo.arch.ui;

using dratavo.arch.lang;

namespace dratavo.app.ui
{
	/// <summary>
	/// This class provides a compact status bar showing disk usage,
	/// file count and version.
	/// </summary>
	public class MiniStatusControl : ViewControl
	{
		/// <summary>
		/// Panel 0 in the bar. Its Spring size absorbs whatever width the three fixed panels leave,
		/// and setStatusInfo never writes to it.
		/// </summary>
		private System.Windows.Forms.StatusBarPanel statusBarPanel5;
		private System.Windows.Forms.StatusBar mStatusBarRight;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel3;
		private System.Windows.Forms.StatusBarPanel statusBarPanel4;
		private System.ComponentModel.IContainer components;
		public System.Windows.Forms.Timer mTimer;


		/// <summary>
		/// Constructor
		/// </summary>
		public MiniStatusControl()
		{
			InitializeComponent();
		}

		#region Control Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion


		/// <summary>
		/// Panel indexes follow the AddRange order in InitializeComponent: 1 takes the disk use, 2
		/// the file count and 3 the version, so reordering panels there changes where each value
		/// lands.
		/// </summary>
		public void setStatusInfo( String aVersion,
								   String aDiskUsed,
								   String aFileCount )
		{
			String aInfo = String.Empty;
			bool aChanged = false;

			aInfo = CDPLang.GetCDPLang().GetString( "T1041", "Disk Used" ) + " " + aDiskUsed;
			// Comparing before assigning lets a repeated call with unchanged values skip both the
			// text write and the Refresh below.
			if ( !mStatusBarRight.Panels[1].Text.Equals( aInfo ) )
			{
				mStatusBarRight.Panels[1].Text = aInfo;
				aChanged = true;
			}

			aInfo = CDPLang.GetCDPLang().GetString( "T1142", "Files" ) + " " + aFileCount;
			if ( !mStatusBarRight.Panels[2].Text.Equals( aInfo ) )
			{
				mStatusBarRight.Panels[2].Text = aInfo;
				aChanged = true;
			}

			aInfo = aVersion;
			if ( !mStatusBarRight.Panels[3].Text.Equals( aInfo ) )
			{
				mStatusBarRight.Panels[3].Text = aInfo;
				aChanged = true;
			}

            if (aChanged)
            {
                mStatusBarRight.Refresh();
            }
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.mStatusBarRight = new System.Windows.Forms.StatusBar();
            this.statusBarPanel5 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel4 = new System.Windows.Forms.StatusBarPanel();
            this.mTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).BeginInit();
            this.SuspendLayout();
            // 
            // mStatusBarRight
            // 
            this.mStatusBarRight.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.mStatusBarRight.Location = new System.Drawing.Point(0, 0);
            this.mStatusBarRight.Name = "mStatusBarRight";
            this.mStatusBarRight.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanel5,
            this.statusBarPanel2,
            this.statusBarPanel3,
            this.statusBarPanel4});
            this.mStatusBarRight.ShowPanels = true;
            this.mStatusBarRight.Size = new System.Drawing.Size(768, 24);
            this.mStatusBarRight.SizingGrip = false;
            this.mStatusBarRight.TabIndex = 56;
            // 
            // statusBarPanel5
            // 
            this.statusBarPanel5.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statusBarPanel5.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
            this.statusBarPanel5.MinWidth = 5;
            this.statusBarPanel5.Width = 468;
            // 
            // statusBarPanel2
            // 
            this.statusBarPanel2.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statusBarPanel2.MinWidth = 150;
            this.statusBarPanel2.Width = 150;
            // 
            // statusBarPanel3
            // 
            this.statusBarPanel3.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statusBarPanel3.MinWidth = 80;
            this.statusBarPanel3.Width = 80;
            // 
            // statusBarPanel4
            // 
            this.statusBarPanel4.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statusBarPanel4.MinWidth = 70;
            this.statusBarPanel4.Width = 70;
            // 
            // mTimer
            // 
            this.mTimer.Interval = 1;
            // 
            // MiniStatusControl
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.mStatusBarRight);
            this.Name = "MiniStatusControl";
            this.Size = new System.Drawing.Size(768, 24);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
