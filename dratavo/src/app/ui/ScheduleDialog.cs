/*
 * Dialog that lets the user pick full, differential and log backup intervals, in minutes, for an
 * application, one of its instances, or a backup object. The constructor builds a Hashtable that
 * maps each localized caption to its minute value. init then fills the three combo boxes, hides
 * the panels for backup types the application does not offer, and selects the entries that match
 * the stored schedule. The same table builds the "Default (...)" caption and turns the chosen
 * captions back into minutes when Save is clicked. init must run before Save, because Save writes
 * through mScheduleInterval, which only setInterval assigns; a stored 0 means the level uses the
 * default.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;
namespace dratavo.app.ui
{
	public class ScheduleDialog : System.Windows.Forms.Form
	{
		#region constants
		/// <summary>
		/// Interval values are minutes: 43200 is 30 days, 20160 is 14 days, 10080 is 7 days and
		/// 1440 is one day. DEFAULT (0) is stored when the user keeps the default, and
		/// PrepComboBoxes treats a 0 as not set.
		/// </summary>
		private const uint MONTHLY = 43200;
		private const uint BIWEEKLY = 20160;
		private const uint WEEKLY = 10080;
		private const uint DAILY = 1440;
		private const uint TWELVEHOURS = 720;
		private const uint SIXHOURS = 360;
		private const uint FOURHOURS = 240;
		private const uint THREEHOURS = 180;
		private const uint TWOHOURS = 120;
		private const uint ONEHOUR = 60;
		private const uint THIRTYMINUTES = 30;
		private const uint TENMINUTES = 10;
		private const uint FIVEMINUTES = 5;
		private const uint TWOMINUTES = 2;
		private const uint ONEMINUTE = 1;
		private const uint DEFAULT = 0;
		#endregion constants

		#region Windows Form Designer generated code
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button mSaveButton;
		private System.Windows.Forms.Label mTitleLabel;
		private System.Windows.Forms.Label mItemLabel;
		private System.Windows.Forms.Panel mLogPanel;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel panel9;
		/// <summary>
		/// Holds mDifferentialCombo and label3; setAvailableBackupType hides it when the
		/// application offers no differential backup.
		/// </summary>
		private System.Windows.Forms.Panel mIncrementalPanel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panel8;
		private System.Windows.Forms.Panel mFullBackupPanel;
		private System.Windows.Forms.ComboBox mFullBackupCombo;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel panel7;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ComboBox mLogCombo;
		private System.Windows.Forms.ComboBox mDifferentialCombo;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	
		/// <summary>
		/// Maps each localized caption to its boxed uint minute value; PrepLookup fills it once,
		/// and lookupIntervalCaption and lookupTime read it.
		/// </summary>
		private Hashtable mLookup = null;
		private ApplicationBackupItem mAppItem = null;
		private BackupInstance mConfiguredInstance = null;
		private BackupObject mBackupObject = null;
		/// <summary>
		/// Schedule that Save writes into; it stays null until setInterval assigns it.
		/// </summary>
		private ScheduleInterval mScheduleInterval = null;

		#endregion
		public ScheduleDialog()
		{
			// Required designer support
			InitializeComponent();

			// Built in the constructor so the table exists before init calls
			// lookupIntervalCaption.
			PrepLookup();

			// Must follow InitializeComponent, because it writes into the controls created there.
			InitLang();
		}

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

		private void InitLang()
		{
			try
			{
				dratavo.arch.lang.CDPLang lang = dratavo.arch.lang.CDPLang.GetCDPLang();
				mSaveButton.Text = lang.GetString("T1532","&Save");
				mCancelButton.Text = lang.GetString("T1156","&Cancel");
				label4.Text = lang.GetString("T1533", "Log Backup");
				label3.Text = lang.GetString("T1534", "Differential Backup");
				label2.Text = lang.GetString("T1535", "Full Backup");
				this.Text = lang.GetString("T1536", "Schedule Interval");
			}
			catch (Exception e)
			{
				// If localization fails, the exception is logged, the designer's English texts
				// stay in place and the dialog still opens.
				AppMonitor.getInstance().logException(e);
			}
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.mSaveButton = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mTitleLabel = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.mItemLabel = new System.Windows.Forms.Label();
			this.mLogPanel = new System.Windows.Forms.Panel();
			this.mLogCombo = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.panel9 = new System.Windows.Forms.Panel();
			this.mIncrementalPanel = new System.Windows.Forms.Panel();
			this.mDifferentialCombo = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.panel8 = new System.Windows.Forms.Panel();
			this.mFullBackupPanel = new System.Windows.Forms.Panel();
			this.mFullBackupCombo = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.panel7 = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.panel1.SuspendLayout();
			this.mLogPanel.SuspendLayout();
			this.mIncrementalPanel.SuspendLayout();
			this.mFullBackupPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Controls.Add(this.mSaveButton);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Controls.Add(this.mCancelButton);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.DockPadding.All = 5;
			this.panel1.Location = new System.Drawing.Point(5, 211);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(224, 32);
			this.panel1.TabIndex = 0;
			// 
			// panel3
			// 
			this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel3.Location = new System.Drawing.Point(5, 5);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(8, 22);
			this.panel3.TabIndex = 5;
			// 
			// mSaveButton
			// 
			this.mSaveButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.mSaveButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mSaveButton.Location = new System.Drawing.Point(99, 5);
			this.mSaveButton.Name = "mSaveButton";
			this.mSaveButton.Size = new System.Drawing.Size(56, 22);
			this.mSaveButton.TabIndex = 3;
			this.mSaveButton.Text = "&Save";
			this.mSaveButton.Click += new System.EventHandler(this.mSaveButton_Click);
			// 
			// panel2
			// 
			this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel2.Location = new System.Drawing.Point(155, 5);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(8, 22);
			this.panel2.TabIndex = 2;
			// 
			// mCancelButton
			// 
			this.mCancelButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelButton.Location = new System.Drawing.Point(163, 5);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(56, 22);
			this.mCancelButton.TabIndex = 1;
			this.mCancelButton.Text = "&Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mTitleLabel
			// 
			this.mTitleLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.mTitleLabel.Location = new System.Drawing.Point(5, 5);
			this.mTitleLabel.Name = "mTitleLabel";
			this.mTitleLabel.Size = new System.Drawing.Size(224, 19);
			this.mTitleLabel.TabIndex = 42;
			this.mTitleLabel.Text = "  InstanceLabel";
			this.mTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox3
			// 
			this.groupBox3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupBox3.Location = new System.Drawing.Point(5, 203);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(224, 8);
			this.groupBox3.TabIndex = 44;
			this.groupBox3.TabStop = false;
			// 
			// mItemLabel
			// 
			this.mItemLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mItemLabel.Location = new System.Drawing.Point(5, 24);
			this.mItemLabel.Name = "mItemLabel";
			this.mItemLabel.Size = new System.Drawing.Size(224, 19);
			this.mItemLabel.TabIndex = 45;
			this.mItemLabel.Text = "  label1";
			this.mItemLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mLogPanel
			// 
			this.mLogPanel.Controls.Add(this.mLogCombo);
			this.mLogPanel.Controls.Add(this.label4);
			this.mLogPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mLogPanel.Location = new System.Drawing.Point(5, 163);
			this.mLogPanel.Name = "mLogPanel";
			this.mLogPanel.Size = new System.Drawing.Size(224, 43);
			this.mLogPanel.TabIndex = 60;
			// 
			// mLogCombo
			// 
			this.mLogCombo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mLogCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mLogCombo.Location = new System.Drawing.Point(0, 16);
			this.mLogCombo.MaxDropDownItems = 4;
			this.mLogCombo.Name = "mLogCombo";
			this.mLogCombo.Size = new System.Drawing.Size(224, 21);
			this.mLogCombo.TabIndex = 4;
			// 
			// label4
			// 
			this.label4.Dock = System.Windows.Forms.DockStyle.Top;
			this.label4.Location = new System.Drawing.Point(0, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(224, 16);
			this.label4.TabIndex = 3;
			this.label4.Text = "Log Backup";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel9
			// 
			this.panel9.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel9.Location = new System.Drawing.Point(5, 159);
			this.panel9.Name = "panel9";
			this.panel9.Size = new System.Drawing.Size(224, 4);
			this.panel9.TabIndex = 59;
			// 
			// mIncrementalPanel
			// 
			this.mIncrementalPanel.Controls.Add(this.mDifferentialCombo);
			this.mIncrementalPanel.Controls.Add(this.label3);
			this.mIncrementalPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mIncrementalPanel.Location = new System.Drawing.Point(5, 111);
			this.mIncrementalPanel.Name = "mIncrementalPanel";
			this.mIncrementalPanel.Size = new System.Drawing.Size(224, 48);
			this.mIncrementalPanel.TabIndex = 58;
			// 
			// mDifferentialCombo
			// 
			this.mDifferentialCombo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mDifferentialCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mDifferentialCombo.Location = new System.Drawing.Point(0, 16);
			this.mDifferentialCombo.MaxDropDownItems = 4;
			this.mDifferentialCombo.Name = "mDifferentialCombo";
			this.mDifferentialCombo.Size = new System.Drawing.Size(224, 21);
			this.mDifferentialCombo.TabIndex = 4;
			// 
			// label3
			// 
			this.label3.Dock = System.Windows.Forms.DockStyle.Top;
			this.label3.Location = new System.Drawing.Point(0, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(224, 16);
			this.label3.TabIndex = 3;
			this.label3.Text = "Differential Backup";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel8
			// 
			this.panel8.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel8.Location = new System.Drawing.Point(5, 107);
			this.panel8.Name = "panel8";
			this.panel8.Size = new System.Drawing.Size(224, 4);
			this.panel8.TabIndex = 57;
			// 
			// mFullBackupPanel
			// 
			this.mFullBackupPanel.Controls.Add(this.mFullBackupCombo);
			this.mFullBackupPanel.Controls.Add(this.label2);
			this.mFullBackupPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mFullBackupPanel.Location = new System.Drawing.Point(5, 59);
			this.mFullBackupPanel.Name = "mFullBackupPanel";
			this.mFullBackupPanel.Size = new System.Drawing.Size(224, 48);
			this.mFullBackupPanel.TabIndex = 56;
			// 
			// mFullBackupCombo
			// 
			this.mFullBackupCombo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mFullBackupCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mFullBackupCombo.Location = new System.Drawing.Point(0, 16);
			this.mFullBackupCombo.MaxDropDownItems = 4;
			this.mFullBackupCombo.Name = "mFullBackupCombo";
			this.mFullBackupCombo.Size = new System.Drawing.Size(224, 21);
			this.mFullBackupCombo.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.Dock = System.Windows.Forms.DockStyle.Top;
			this.label2.Location = new System.Drawing.Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(224, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Full Backup";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel7
			// 
			this.panel7.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel7.Location = new System.Drawing.Point(5, 51);
			this.panel7.Name = "panel7";
			this.panel7.Size = new System.Drawing.Size(224, 8);
			this.panel7.TabIndex = 55;
			// 
			// groupBox2
			// 
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox2.Location = new System.Drawing.Point(5, 43);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(224, 8);
			this.groupBox2.TabIndex = 54;
			this.groupBox2.TabStop = false;
			// 
			// ScheduleDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(234, 248);
			this.Controls.Add(this.mLogPanel);
			this.Controls.Add(this.panel9);
			this.Controls.Add(this.mIncrementalPanel);
			this.Controls.Add(this.panel8);
			this.Controls.Add(this.mFullBackupPanel);
			this.Controls.Add(this.panel7);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.mItemLabel);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.mTitleLabel);
			this.Controls.Add(this.panel1);
			this.DockPadding.All = 5;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ScheduleDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Schedule Interval";
			this.Load += new System.EventHandler(this.ScheduleDialog_Load);
			this.panel1.ResumeLayout(false);
			this.mLogPanel.ResumeLayout(false);
			this.mIncrementalPanel.ResumeLayout(false);
			this.mFullBackupPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Private
		private void PrepLookup()
		{
			dratavo.arch.lang.CDPLang lang = dratavo.arch.lang.CDPLang.GetCDPLang();
			// item,  value
			mLookup = new Hashtable();
			// Hashtable.Add throws ArgumentException on a duplicate key, so two captions that
			// translate to the same text would stop construction. Only captions added here can be
			// converted back by lookupTime.
			mLookup.Add(lang.GetString("T1537","Default"), DEFAULT);
			mLookup.Add(lang.GetString("T1538","Monthly"), MONTHLY);
			mLookup.Add(lang.GetString("T1539","Biweekly"), BIWEEKLY);
			mLookup.Add(lang.GetString("T1540","Weekly"), WEEKLY);
			mLookup.Add(lang.GetString("T1541","Daily"), DAILY);
			mLookup.Add(lang.GetString("T1542","12 Hours"), TWELVEHOURS);
			mLookup.Add(lang.GetString("T1543","6 Hours"), SIXHOURS);
			mLookup.Add(lang.GetString("T1544","4 Hours"), FOURHOURS);
			mLookup.Add(lang.GetString("T1545","3 Hours"), THREEHOURS);
			mLookup.Add(lang.GetString("T1546","2 Hours"), TWOHOURS);
			mLookup.Add(lang.GetString("T1547","1 Hour"), ONEHOUR);
			mLookup.Add(lang.GetString("T1548","30 Minutes"), THIRTYMINUTES);
			mLookup.Add(lang.GetString("T1549","10 Minutes"), TENMINUTES);
			mLookup.Add(lang.GetString("T1550","5 Minutes"), FIVEMINUTES);
			mLookup.Add(lang.GetString("T1551","2 Minutes"), TWOMINUTES);
			mLookup.Add(lang.GetString("T1552","1 Minute"), ONEMINUTE);
		}

		/// <summary>
		/// Works out the effective default for each interval for the Default entry, then fills the
		/// combos with the common captions. The defaults start from the application's server
		/// values. A nonzero interval in the server backup's schedule overrides them, and when a
		/// backup object is set, a nonzero interval in the instance schedule overrides them again.
		/// </summary>
		private void PrepComboBoxes()
		{
			Dratavo.CDPClientCore.Application.IBackupServerApplication serverApp = (Dratavo.CDPClientCore.Application.IBackupServerApplication)mAppItem.BackupApplication;
			dratavo.arch.lang.CDPLang lang = dratavo.arch.lang.CDPLang.GetCDPLang();

			uint appLogInterval = serverApp.DefaultLogInterval;
			uint appDiffInterval = serverApp.DefaultDifferentialInterval;
			uint appFullInterval = serverApp.DefaultFullInterval;

			// if one of the personal schedule intervals is being configured...
			if (mBackupObject != null || mConfiguredInstance != null)
			{
				// getScheduleInterval is used here to turn a null schedule into an all-zero one;
				// its combo selection is skipped because the combos are still empty at this point.
				ScheduleInterval tmpInterval;
				// if an instance was selected and not an object, get the schedule info from the app item (the parent)
				if (mBackupObject == null)
				{
					// do not rely on the app backup UI to set the schedule for the app
					// sometimes they don't get set, rely on the server data.
					tmpInterval = getScheduleInterval(((ServerBackup)mAppItem.ApplicationData).Schedule);
					// Only nonzero values override, since 0 means that level itself falls back to
					// the default.
					if (tmpInterval.LogBackupInterval != 0)
					{
						appLogInterval = tmpInterval.LogBackupInterval;
					}
					if (tmpInterval.DifferentialBackupInterval != 0)
					{
						appDiffInterval = tmpInterval.DifferentialBackupInterval;
					}
					if (tmpInterval.FullBackupInterval != 0)
					{
						appFullInterval = tmpInterval.FullBackupInterval;
					}
				}
				else
				{
					// do not rely on the app backup UI to set the schedule for the app
					// sometimes they don't get set, rely on the server data.
					tmpInterval = getScheduleInterval(((ServerBackup)mAppItem.ApplicationData).Schedule);
					if (tmpInterval.LogBackupInterval != 0)
					{
						appLogInterval = tmpInterval.LogBackupInterval;
					}
					if (tmpInterval.DifferentialBackupInterval != 0)
					{
						appDiffInterval = tmpInterval.DifferentialBackupInterval;
					}
					if (tmpInterval.FullBackupInterval != 0)
					{
						appFullInterval = tmpInterval.FullBackupInterval;
					}

					// Instance values win over application values. For example, an application
					// full interval of 10080 and an instance full interval of 1440 give "Default
					// (Daily)".
					tmpInterval = getScheduleInterval(mConfiguredInstance.Schedule);
					if (tmpInterval.LogBackupInterval != 0)
					{
						appLogInterval = tmpInterval.LogBackupInterval;
					}
					if (tmpInterval.DifferentialBackupInterval != 0)
					{
						appDiffInterval = tmpInterval.DifferentialBackupInterval;
					}
					if (tmpInterval.FullBackupInterval != 0)
					{
						appFullInterval = tmpInterval.FullBackupInterval;
					}

				}
			}

			// prepend a "default" option to each list that shows the default settings	
			mLogCombo.Items.Add(lang.GetString("T1537","Default") + " (" + lookupIntervalCaption(appLogInterval) + ")");
			// Entry 0 of every combo is the Default caption followed by the effective interval, so
			// 1440 becomes "Default (Daily)". A value missing from mLookup gives "Default ()".
			mDifferentialCombo.Items.Add(lang.GetString("T1537","Default") + " (" + lookupIntervalCaption(appDiffInterval) + ")");
			mFullBackupCombo.Items.Add(lang.GetString("T1537","Default") + " (" + lookupIntervalCaption(appFullInterval) + ")");

			// add the common lists
			mLogCombo.Items.AddRange(new object[] {
														lang.GetString("T1541","Daily"),
														lang.GetString("T1542","12 Hours"),
														lang.GetString("T1543","6 Hours"),
														lang.GetString("T1544","4 Hours"),
														lang.GetString("T1545","3 Hours"),
														lang.GetString("T1546","2 Hours"),
														lang.GetString("T1547","1 Hour"),
														lang.GetString("T1548","30 Minutes")});
			// This order fixes the indexes used by getScheduleInterval: for differential and log,
			// Daily is 1, 12 Hours is 2, and so on through 30 Minutes at 8.
			mDifferentialCombo.Items.AddRange(new object[] {
																lang.GetString("T1541","Daily"),
																lang.GetString("T1542","12 Hours"),
																lang.GetString("T1543","6 Hours"),
																lang.GetString("T1544","4 Hours"),
																lang.GetString("T1545","3 Hours"),
																lang.GetString("T1546","2 Hours"),
																lang.GetString("T1547","1 Hour"),
																lang.GetString("T1548","30 Minutes")});
			// Full combo indexes: Monthly 1, Biweekly 2, Weekly 3, Daily 4.
			mFullBackupCombo.Items.AddRange(new object[] {
															lang.GetString("T1538","Monthly"),
															lang.GetString("T1539","Biweekly"),
															lang.GetString("T1540","Weekly"),
															lang.GetString("T1541","Daily")});
		}


		/// <summary>
		/// Scans mLookup linearly for the first caption whose value equals interval and returns an
		/// empty string when none matches. Each minute value appears once in the table, so at most
		/// one caption can match.
		/// </summary>
		private string lookupIntervalCaption(uint interval)
		{
			string retVal = string.Empty;
			foreach (DictionaryEntry pair in mLookup)
			{
				if ((uint)pair.Value == interval)
				{
					retVal = pair.Key.ToString();
					break;
				}
			}
			return retVal;
		}


		/// <summary>
		/// Converts a combo caption back to minutes. Text from " (" onward is dropped, so "Default
		/// (Weekly)" becomes "Default" and yields 0, not 10080, which keeps the setting tied to the
		/// default.
		/// </summary>
		public uint lookupTime(string aSchedule)
		{
			string schedule;
			// strip the default tag
			if (aSchedule.IndexOf(" (") >= 0)
			{
				schedule = aSchedule.Substring(0, aSchedule.IndexOf(" ("));
			}
			else
			{
				schedule = aSchedule;
			}
			return (uint)mLookup[schedule];
		}

		/// <summary>
		/// Order matters: the combos must hold their common entries and then the tester entries
		/// before setInterval selects by index. setAvailableBackupType supplies the type flags that
		/// setInterval stores on the object or instance.
		/// </summary>
		public void init(Dratavo.CDPClientCore.ApplicationBackupItem aAppBackupItem, 
						BackupInstance aBackupInstance,
						BackupObject aBackupObject)
		{
			mAppItem = aAppBackupItem;
			mConfiguredInstance = aBackupInstance;
			mBackupObject = aBackupObject;

			PrepComboBoxes();
			// must be after PrepComboBoxes
			AddTesterIntervals();

			// These flags become the BackupType of the object or instance in setInterval.
			Dratavo.CDPClientCore.Application.DataBackupType availableTypes = setAvailableBackupType();
			setInterval(availableTypes);
		}

		//Add additional interval options for testers.
		private void AddTesterIntervals()
		{
			dratavo.arch.lang.CDPLang lang = dratavo.arch.lang.CDPLang.GetCDPLang();
			// In tester mode, shorter intervals are added after the common entries. This gives
			// full indexes 5 to 13 and differential and log indexes 9 and 10, which match the
			// switches in getScheduleInterval.
			if(AppMonitor.IsTesterMode())
			{
				mFullBackupCombo.Items.AddRange(new object[] {
																lang.GetString("T1542","12 Hours"),																           
																lang.GetString("T1543","6 Hours"), 
																lang.GetString("T1544","4 Hours"), 
																lang.GetString("T1545","3 Hours"), 
																lang.GetString("T1546","2 Hours"), 
																lang.GetString("T1547","1 Hour"), 
																lang.GetString("T1548","30 Minutes"),
																lang.GetString("T1549","10 Minutes"), 
																lang.GetString("T1550","5 Minutes"),
																});

				mDifferentialCombo.Items.AddRange(new object[] {															                 
																lang.GetString("T1549","10 Minutes"), 
																lang.GetString("T1550","5 Minutes")
																});

				mLogCombo.Items.AddRange(new object[] {															                
																lang.GetString("T1549","10 Minutes"), 
																lang.GetString("T1550","5 Minutes")
																});
			}
		}

		/// <summary>
		/// Chooses the target by priority: backup object, then instance, then the application's
		/// server backup. The target's schedule goes through getScheduleInterval, which also
		/// selects the combo entries, and the result becomes mScheduleInterval for Save. The object
		/// and instance branches also assign the available backup types; the application branch
		/// does not.
		/// </summary>
		private void setInterval(DataBackupType aBackupType)
		{
			try
			{
				this.Text = dratavo.arch.lang.CDPLang.GetCDPLang().GetString("T1536", "Schedule Interval");
				mScheduleInterval = null;
				// if an object was sent in, set the schedule for that, else the agent
				if (mBackupObject != null)
				{
					mTitleLabel.Text = AppBackupCommand.getAgentSettings(mAppItem).mObjectName;
					mItemLabel.Text = mBackupObject.ObName.Id;

					// This runs during init, so a null schedule is replaced and BackupType is set
					// even if the user later cancels.
					mBackupObject.Schedule = getScheduleInterval(mBackupObject.Schedule);
					mBackupObject.BackupType = aBackupType;
					mScheduleInterval = mBackupObject.Schedule;
				}
				else if (mConfiguredInstance != null)
				{
					mTitleLabel.Text = AppBackupCommand.getAgentSettings(mAppItem).mInstanceName;
					mItemLabel.Text = mConfiguredInstance.ObName.Id;

					mConfiguredInstance.Schedule = getScheduleInterval(mConfiguredInstance.Schedule);
					mConfiguredInstance.BackupType = aBackupType;
					mScheduleInterval = mConfiguredInstance.Schedule;
				}
				else
				{
					mTitleLabel.Text = mAppItem.Id;
					mItemLabel.Text = mAppItem.Id;

					ServerBackup tempApp = (ServerBackup)mAppItem.ApplicationData;
					tempApp.Schedule = getScheduleInterval(tempApp.Schedule);
					mScheduleInterval = tempApp.Schedule;
				}
			}
			catch
			{
				// On any failure, logs which references were null and rethrows with a bare throw,
				// so the original exception and stack trace reach init's caller.
				string tmp ="mAppItem:{0}, mBackupObject:{1}, mConfiguredInstance:{2}, mAppItem.ApplicationData:{3}";
				string message = string.Format(tmp, ((mAppItem==null) ? "Null" : "NoNull"),
													((mBackupObject==null) ? "Null" : "NoNull"),
													((mConfiguredInstance==null) ? "Null" : "NoNull"),
													((mAppItem==null || mAppItem.ApplicationData==null) ? "Null" : "NoNull"));
				dratavo.app.connection.DratavoClientConnection.LogError(new Exception(message));
				throw;
			}
		}

		/// <summary>
		/// A null schedule becomes a new one with every interval set to DEFAULT (0). As a side
		/// effect, this selects the matching entry in all three combos.
		/// </summary>
		private ScheduleInterval getScheduleInterval(ScheduleInterval aScheduleInterval)
		{
			if (aScheduleInterval == null)
			{
				aScheduleInterval = new ScheduleInterval();
				aScheduleInterval.FullBackupInterval = DEFAULT;
				aScheduleInterval.DifferentialBackupInterval = DEFAULT;
				aScheduleInterval.LogBackupInterval = DEFAULT;
			}

			// A value with no matching case, such as an unlisted minute count, leaves index 0 and
			// selects Default.
			int index = 0;
			switch (aScheduleInterval.FullBackupInterval)
			{
				case DEFAULT:
					index = 0;// Default
					break;		
				case MONTHLY:
					index = 1;// Monthly
					break;	
				case BIWEEKLY:
					index = 2;// "Biweekly";
					break;
				case WEEKLY:
					index = 3;// Weekly
					break;
				case DAILY:
					index = 4;// Daily
					break;
				case TWELVEHOURS:
					index = 5;// 12 Hours
					break;
				case SIXHOURS:
					index = 6;// 6 Hours
					break;
				case FOURHOURS:
					index = 7;// 4 Hours
					break;
				case THREEHOURS:
					index = 8;// 3 Hours
					break;
				case TWOHOURS:
					index = 9;// 2 Hours
					break;
				case ONEHOUR:
					index = 10;// 1 Hour
					break;
				case THIRTYMINUTES:
					index = 11;// 30 Minutes
					break;
				case TENMINUTES:
					index = 12;// 10 Minutes
					break;
				case FIVEMINUTES:
					index = 13;// 5 Minutes
					break;
				case TWOMINUTES:
					index = 14;// 2 Minutes
					break;
				case ONEMINUTE:
					index = 15;// 1 Minute
					break;
			}

			// handle if the tester intervals are set but the person 
			// is not a tester anymore
			if (mFullBackupCombo.Items.Count > 0)
			{
				// For example, a stored 720 gives index 5, which exists only after tester entries
				// are added; otherwise the five-item list selects 0. The Count check also skips
				// selection while the combos are still empty during PrepComboBoxes.
				mFullBackupCombo.SelectedIndex = index < mFullBackupCombo.Items.Count ? index : 0 ;
			}


			index = 0;
			switch (aScheduleInterval.DifferentialBackupInterval)
			{
				case DEFAULT:
					index = 0;// Default
					break;		
				case DAILY:
					index = 1;// Daily
					break;
				case TWELVEHOURS:
					index = 2;// 12 Hours
					break;
				case SIXHOURS:
					index = 3;// 6 Hours
					break;
				case FOURHOURS:
					index = 4;// 4 Hours
					break;
				case THREEHOURS:
					index = 5;// 3 Hours
					break;
				case TWOHOURS:
					index = 6;// 2 Hours
					break;
				case ONEHOUR:
					index = 7;// 1 Hour
					break;
				case THIRTYMINUTES:
					index = 8;// 30 Minutes
					break;
				case TENMINUTES:
					index = 9;// 10 Minutes
					break;
				case FIVEMINUTES:
					index = 10;// 5 Minutes
					break;
				case TWOMINUTES:
					index = 11;// 2 Minutes
					break;
				case ONEMINUTE:
					index = 12;// 1 Minute
					break;
			}

			// handle if the tester intervals are set but the person 
			// is not a tester anymore
			if ( mDifferentialCombo.Items.Count > 0)
			{
				// Indexes 11 and 12 (2 and 1 minute) lie past the end of the differential list in
				// every mode, since it holds at most 11 entries, so those values show Default.
				mDifferentialCombo.SelectedIndex = index < mDifferentialCombo.Items.Count ? index : 0 ;
			}


			index = 0;
			switch (aScheduleInterval.LogBackupInterval)
			{
				case DEFAULT:
					index = 0;// Default
					break;		
				case DAILY:
					index = 1;// Daily
					break;
				case TWELVEHOURS:
					index = 2;// 12 Hours
					break;
				case SIXHOURS:
					index = 3;// 6 Hours
					break;
				case FOURHOURS:
					index = 4;// 4 Hours
					break;
				case THREEHOURS:
					index = 5;// 3 Hours
					break;
				case TWOHOURS:
					index = 6;// 2 Hours
					break;
				case ONEHOUR:
					index = 7;// 1 Hour
					break;
				case THIRTYMINUTES:
					index = 8;// 30 Minutes
					break;
				case TENMINUTES:
					index = 9;// 10 Minutes
					break;
				case FIVEMINUTES:
					index = 10;// 5 Minutes
					break;
				case TWOMINUTES:
					index = 11;// 2 Minutes
					break;
				case ONEMINUTE:
					index = 12;// 1 Minute
					break;
			}
			// The log list has the same limit, so a stored 2 or 1 minute selects Default here too.
			if (mLogCombo.Items.Count > 0)
			{
				mLogCombo.SelectedIndex = index < mLogCombo.Items.Count ? index : 0 ;
			}

			// Returns the schedule that was passed in, or the new all-default one when it was
			// null.
			return aScheduleInterval;
		}
		
		/// <summary>
		/// Hides all three panels, then shows each panel whose type appears in the application's
		/// backup-type list and ORs that type into the result. It returns None when the list names
		/// none of them; other types in the list are ignored.
		/// </summary>
		Dratavo.CDPClientCore.Application.DataBackupType setAvailableBackupType()
		{
			Dratavo.CDPClientCore.Application.DataBackupType retVal = Dratavo.CDPClientCore.Application.DataBackupType.None;

			mFullBackupPanel.Visible  = false;
			mIncrementalPanel.Visible = false;
			mLogPanel.Visible         = false;

			Dratavo.CDPClientCore.Application.IBackupServerApplication serverApp = (Dratavo.CDPClientCore.Application.IBackupServerApplication)(mAppItem.BackupApplication);

			Dratavo.CDPClientCore.Application.BackupTypeName[] backupList = Dratavo.CDPClientCore.Application.Utility.getbackupTypeNames(serverApp);
			for (int i = 0; i < backupList.Length; i++)
			{
				if (backupList[i].BackupType == Dratavo.CDPClientCore.Application.DataBackupType.Full)
				{
					retVal |= Dratavo.CDPClientCore.Application.DataBackupType.Full;
					mFullBackupPanel.Visible  = true;
				} 
				else if (backupList[i].BackupType == Dratavo.CDPClientCore.Application.DataBackupType.Differential)
				{
					retVal |= Dratavo.CDPClientCore.Application.DataBackupType.Differential;
					mIncrementalPanel.Visible = true;
				} 
				else if (backupList[i].BackupType == Dratavo.CDPClientCore.Application.DataBackupType.Log)
				{
					retVal |= Dratavo.CDPClientCore.Application.DataBackupType.Log;
					mLogPanel.Visible         = true;
				}
			}
			return retVal;
		}
		#endregion Private

		#region Event Handlers
		/// <summary>
		/// Collapses each panel whose Visible reads false and shrinks the form by 48 pixels for
		/// each one; with only Full shown, the form loses 96 pixels.
		/// </summary>
		private void ScheduleDialog_Load(object sender, System.EventArgs e)
		{
			if (!mFullBackupPanel.Visible)
			{
				mFullBackupPanel.Height = 0;
				Height -= 48;
			}
			if (!mIncrementalPanel.Visible)
			{
				mIncrementalPanel.Height = 0;
				Height -= 48;
			}
			if (!mLogPanel.Visible)
			{
				mLogPanel.Height = 0;
				Height -= 48;
			}
		}

		/// <summary>
		/// Turns each selected caption back into minutes and writes the values into
		/// mScheduleInterval, storing 0 for a Default selection. It then closes the dialog with the
		/// result OK.
		/// </summary>
		private void mSaveButton_Click(object sender, System.EventArgs e)
		{
			mScheduleInterval.FullBackupInterval
				= lookupTime((string)mFullBackupCombo.SelectedItem);
			mScheduleInterval.DifferentialBackupInterval
				= lookupTime((string)mDifferentialCombo.SelectedItem);
			mScheduleInterval.LogBackupInterval
				= lookupTime((string)mLogCombo.SelectedItem);
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Leaves mScheduleInterval's intervals unchanged, though init has already replaced a null
		/// schedule on the target and, for an object or instance, set its BackupType.
		/// </summary>
		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
		#endregion Event Handlers
	}
}
