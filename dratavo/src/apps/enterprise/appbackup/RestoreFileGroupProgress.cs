/*
 * Dialog that restores a list of files one after another into a destination folder and shows
 * progress for the current file and for the whole list. Loading the form enables a timer, and its
 * first tick disables the timer and runs the restore loop once, so the work starts after the
 * dialog is shown. All the work runs on the UI thread, and Application.DoEvents calls keep the
 * dialog repainting and let the Cancel click set the flag that the loop checks after each file.
 * The dialog closes itself when the loop ends.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using dratavo.arch.lang;
using dratavo.app.ui;
using dratavo.app.connection;
using dratavo.app.connection.manager;

namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// Summary description for RestoreFileGroupProgress.
	/// </summary>
	public class RestoreFileGroupProgress : System.Windows.Forms.Form
	{
		public struct FileToRestore
		{
			public string Name;
			public string Path;
			public ulong RevisionId;
		}

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ProgressBar pbStatusOverall;
		private System.Windows.Forms.ProgressBar pbStatusFile;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer mTimer;
		private System.ComponentModel.IContainer components;

		private string mClientName;
		/// <summary>
		/// Each element is cast to FileToRestore in the restore loop, so the list must hold only
		/// that struct.
		/// </summary>
		private ArrayList mFiles;
		private string mDestPath;
		private bool mCancel = false;

		public RestoreFileGroupProgress(string clientName, ArrayList files, string destPath)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mClientName = clientName;
			mFiles = files;
			mDestPath = destPath;
			// A trailing backslash is ensured because file names are appended directly, for
			// example "C:\Restore" becomes "C:\Restore\" so "a.txt" maps to "C:\Restore\a.txt".
			if(!mDestPath.EndsWith("\\"))
			{
				mDestPath = mDestPath + "\\";
			}

			InitLang();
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

		private void InitLang()
		{
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();
				label1.Text = lang.GetString("T1203","Restoring file") + ":";
				btnCancel.Text = lang.GetString("T1156","&Cancel");
				this.Text = lang.GetString("T1204","Restore File Group");

			}
			catch(Exception ex)
			{
				// On failure the error is logged and the designer's default texts stay in place.
				AppMonitor.getInstance().logException(ex);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pbStatusFile = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblFileName = new System.Windows.Forms.Label();
			this.pbStatusOverall = new System.Windows.Forms.ProgressBar();
			this.mTimer = new System.Windows.Forms.Timer(this.components);
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.pbStatusFile);
			this.groupBox1.Controls.Add(this.btnCancel);
			this.groupBox1.Controls.Add(this.lblFileName);
			this.groupBox1.Controls.Add(this.pbStatusOverall);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(328, 160);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Restoring file:";
			// 
			// pbStatusFile
			// 
			this.pbStatusFile.Location = new System.Drawing.Point(16, 104);
			this.pbStatusFile.Name = "pbStatusFile";
			this.pbStatusFile.Size = new System.Drawing.Size(296, 12);
			this.pbStatusFile.TabIndex = 3;
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(240, 128);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lblFileName
			// 
			this.lblFileName.Location = new System.Drawing.Point(16, 40);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(296, 32);
			this.lblFileName.TabIndex = 1;
			// 
			// pbStatusOverall
			// 
			this.pbStatusOverall.Location = new System.Drawing.Point(16, 80);
			this.pbStatusOverall.Name = "pbStatusOverall";
			this.pbStatusOverall.Size = new System.Drawing.Size(296, 12);
			this.pbStatusOverall.TabIndex = 0;
			// 
			// mTimer
			// 
			this.mTimer.Tick += new System.EventHandler(this.mTimer_Tick);
			// 
			// RestoreFileGroupProgress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 176);
			this.ControlBox = false;
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RestoreFileGroupProgress";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Restore File Group";
			this.Load += new System.EventHandler(this.RestoreFileGroupProgress_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void RestoreFileGroupProgress_Load(object sender, System.EventArgs e)
		{
			mTimer.Enabled = true;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.btnCancel.Text = CDPLang.GetCDPLang().GetString("T1155","Cancelling...");
			// Disabling the button keeps the request from being repeated, and DoEvents repaints
			// the new caption at once.
			this.btnCancel.Enabled = false;
			mCancel = true;
			Application.DoEvents();
		}

		private void mTimer_Tick(object sender, System.EventArgs e)
		{
			// The timer is turned off before restoring so the long loop cannot be started again by
			// a later tick.
			mTimer.Enabled = false;
			RestoreFiles();
		}

		private void RestoreFiles()
		{
			Application.DoEvents();

			this.pbStatusOverall.Value = 0;
			this.pbStatusOverall.Maximum = mFiles.Count;

			foreach(FileToRestore file in mFiles)
			{
				this.pbStatusFile.Value = 0;
				// The overall bar advances before each file, so with three files it shows 1 of 3
				// while the first is restoring.
				this.pbStatusOverall.Value = this.pbStatusOverall.Value + 1;
				this.lblFileName.Text = file.Name;
				Application.DoEvents();

				RestoreFile(file);

				// Cancellation is checked only after RestoreFile returns, so the current file
				// finishes before the loop stops.
				if(mCancel)
				{
					this.DialogResult = DialogResult.Cancel;
					break;
				}
			}

			// Reached both after all files and after a cancel; only the cancel path sets
			// DialogResult to Cancel.
			this.Close();
		}

		private void RestoreFile(FileToRestore file)
		{
			string destfile = mDestPath + file.Name;
			FileInfo destfileInfo = new FileInfo(destfile);
			bool overWrite = true;
			// Only an existing read-only destination file triggers the prompt; answering No skips
			// that file and the loop moves on.
			if(destfileInfo.Exists && 
			   (0 != (destfileInfo.Attributes & FileAttributes.ReadOnly)))
			{
				overWrite = (MessageBox.Show("This file exists in the destination directory and is read-only. Do you wish to overwrite?\n\n" + destfile, 
											  "Data Protection Client",
											   MessageBoxButtons.YesNo,
											    MessageBoxIcon.Question) == DialogResult.Yes);
			}
			
			if(overWrite)
			{
				try
				{
					DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
					conn.ImpersonateClient(mClientName);
					FileRestoreContext context = conn.GetFileRestoreContext(mClientName,
																			file.Path,
																			file.RevisionId,
																			mDestPath);
					// The connection is closed once the restore context is obtained, before the
					// restore itself runs on that context.
					DratavoConnectionManager.CloseConnection(conn);

					if( context != null )
					{
						context.onProgress += new FileRestoreEventHandler( OnProgressEvent );
						context.restore();
					}
				}
				catch(Exception ex)
				{
					// A failed file is logged and reported, and the loop then continues with the
					// next file.
					AppMonitor.getInstance().logException(ex);
					MessageBox.Show("The file could not be restored.\n\n" + destfile + "\n\n" + ex.Message,
									"Data Protection Client",
									MessageBoxButtons.OK,
									MessageBoxIcon.Error);
				}
			}

		}

		private bool OnProgressEvent( FileProgressInfo fileProgInfo )
		{
			string strStatus = RestoreCommand.checkCompleteStatus(fileProgInfo);
			// A non-empty status from checkCompleteStatus is shown as an error and the handler
			// returns true; normal progress returns false.
			if(strStatus.Length > 0)
			{
				MessageBox.Show(strStatus,
								"Data Protection Client",
								MessageBoxButtons.OK,
								MessageBoxIcon.Error);
				return true;
			}
			// Integer arithmetic, for example 50 sent of 200 gives 5000 / 200 = 25. A zero file
			// size counts as complete.
			ulong percent = fileProgInfo.FileSize == 0 ? 100 : fileProgInfo.TotalSent * 100 / fileProgInfo.FileSize * 100 / 100;
			// Clamped because a ProgressBar throws when Value exceeds its Maximum, which stays at
			// the default 100 here.
			if(percent > 100)
			{
				percent = 100;
			}
			pbStatusFile.Value = Convert.ToInt32(percent);
			Application.DoEvents();
			return false;
		}
	}
}
