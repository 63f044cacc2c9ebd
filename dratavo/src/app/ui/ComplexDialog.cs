using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using dratavo.arch.lang;

namespace dratavo.app.ui
{
	/// <summary>
	/// A basic dialog box to hold controllers.
	/// </summary>
	public class ComplexDialog : ViewForm
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel mMainPanel;
		private System.Windows.Forms.Button mAcceptButton;
		private System.Windows.Forms.Button mCancelButton;

		/// <summary>
		/// The components used by this dialog.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Creates this dialog.
		/// </summary>
		public ComplexDialog()
		{
			InitializeComponent();
			// Has to follow InitializeComponent, because InitLang sets text on the buttons created
			// there.
			InitLang();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}

		

		/// <summary>
		/// Initializes the language to be used by this dialog.
		/// </summary>
		private void InitLang()
		{
			// On failure the error is logged and the designer's default texts stay.
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();

				mAcceptButton.Text = lang.GetString("T1146", "&OK");
				mCancelButton.Text = lang.GetString("T1156", "&Cancel");

				// Replaces the designer's title with Application.CompanyName.
				this.Text = Application.CompanyName;
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
		}

		/// <summary>
		/// Initializes all the controls contained by this dialog.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.mAcceptButton = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mMainPanel = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.mAcceptButton);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Controls.Add(this.mCancelButton);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.DockPadding.Bottom = 4;
			this.panel1.DockPadding.Left = 4;
			this.panel1.DockPadding.Right = 4;
			this.panel1.DockPadding.Top = 4;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(258, 32);
			this.panel1.TabIndex = 0;
			// 
			// mAcceptButton
			// 
			this.mAcceptButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.mAcceptButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAcceptButton.Location = new System.Drawing.Point(6, 4);
			this.mAcceptButton.Name = "mAcceptButton";
			this.mAcceptButton.Size = new System.Drawing.Size(120, 24);
			this.mAcceptButton.TabIndex = 99;
			this.mAcceptButton.Text = "&OK";
			// 
			// panel2
			// 
			this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel2.Location = new System.Drawing.Point(126, 4);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(8, 24);
			this.panel2.TabIndex = 2;
			// 
			// mCancelButton
			// 
			this.mCancelButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(134, 4);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(120, 24);
			this.mCancelButton.TabIndex = 98;
			this.mCancelButton.Text = "&Cancel";
			// 
			// mMainPanel
			// 
			this.mMainPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mMainPanel.DockPadding.Bottom = 3;
			this.mMainPanel.Location = new System.Drawing.Point(0, 0);
			this.mMainPanel.Name = "mMainPanel";
			this.mMainPanel.Size = new System.Drawing.Size(258, 0);
			this.mMainPanel.TabIndex = 1;
			// 
			// ComplexDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(258, 32);
			this.Controls.Add(this.mMainPanel);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ComplexDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "PritaVio";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ComplexDialog_Closing);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Forces this dialog to remove itself from all the labels
		/// of its components.  Used in preparation for clearing the form.
		/// </summary>
		public void cleanupLabels()
		{			
			// Walks the control tree and clears the registry entry of every Label, keyed by its
			// window handle. Reading Handle creates the handle if it does not exist yet. Children
			// of a Label are not visited.
			for(int index = 0; index < this.Controls.Count; index++)
			{
				Control ctrl = this.Controls[index];

				if(ctrl is Label)
				{
					LabelWrapRegistry.cleanUpRegistry(ctrl.Handle.ToInt32());
				}
				else
				{
					cleanupLabels(ctrl);
				}
			}			
		}

		/// <summary>
		/// Cleans up a specific control's label.  Used in advance of clearing out
		/// the collection of controls within this control.
		/// </summary>
		/// <param name="aControl">The control to be cleaned up.</param>
		private void cleanupLabels(Control aControl)
		{
			for(int index = 0; index < aControl.Controls.Count; index++)
			{
				Control temp = aControl.Controls[index];

				if(temp is Label)
				{
					LabelWrapRegistry.cleanUpRegistry(temp.Handle.ToInt32());	
				}
				else
				{
					cleanupLabels(temp);
				}
			}
		}
		
		private void mMainPanel_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// Cleans up the labels prior to closing.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void ComplexDialog_Closing(object sender, CancelEventArgs e)
		{
			// Runs on Closing, before disposal, while the label handles are still valid.
			cleanupLabels();
		}
	} // End Class
}
