/*
 * Shows a list of reports on the left and displays the chosen one as HTML in an embedded browser
 * on the right. Double-click or Enter matches the selected list entry by name against the reports
 * from ReportFunc.GetReportList. The viewer then shows a building message, builds the report,
 * renders it into a string and writes it over one fixed temp file, which the browser navigates to.
 * The Save and Browser toolbar buttons both work from that temp file. They are enabled only after
 * a non-message report has rendered without error or cancellation.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Windows.Forms;

using dratavo.arch.lang;

namespace dratavo.apps.enterprise.reporting
{
	public class ReportViewer : System.Windows.Forms.UserControl
	{
		#region Designer fields

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.ImageList	mImageList;
		private System.Windows.Forms.SaveFileDialog		mSaveFileDialog;
		private System.Windows.Forms.Panel mMainToolBarPanel;
		private System.Windows.Forms.Panel mBaseLeftPanel;
		private System.Windows.Forms.ListView lvReports;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel mBaseRightPanel;
		private System.Windows.Forms.Panel mInnerRightPanel;
		private System.Windows.Forms.ToolBar tbReport;
		private System.Windows.Forms.ToolBarButton tbbSave;
		private System.Windows.Forms.ToolBarButton tbbWebBrowser;
		private System.Windows.Forms.Panel mInnerInnerRightPanel;
		private AxSHDocVw.AxWebBrowser wbReport;
		private System.Windows.Forms.ToolBar mNavBar;

		#endregion

		#region Private members
		/// <summary>
		/// Reports from ReportFunc.GetReportList, in the same order as the list items; SelectReport
		/// searches it by name.
		/// </summary>
		private ArrayList _reports;
		/// <summary>
		/// Code of the last report rendered without error or cancellation, used as the default file
		/// name in the Save dialog. After the constructor's welcome render it holds the welcome
		/// report's code.
		/// </summary>
		private string _currReportCode = String.Empty;
		/// <summary>
		/// File name inside the user's temp folder that every render overwrites. Save copies this
		/// file and Browser opens it.
		/// </summary>
		private string tempReportName = "swcdp.htm";
		#endregion

		#region Constructor

		/// <summary>
		/// InitializeComponent must run first, since InitControls and InitLang use the controls it
		/// creates. InitLang runs last and replaces the designer texts of the toolbar buttons with
		/// localized strings.
		/// </summary>
		public ReportViewer()
		{
			InitializeComponent();
			InitControls();
			InitLang();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitLang()
		{
			// A failed lookup is logged and swallowed so construction still completes; any button
			// texts not yet replaced keep their designer values.
			try
			{
				CDPLang lang = CDPLang.GetCDPLang();

				this.tbbSave.Text = lang.GetString("T1333", "Save");
				this.tbbSave.ToolTipText = lang.GetString("T1345", "Save to HTML file");

				this.tbbWebBrowser.Text = lang.GetString("T1346", "Browser");
				this.tbbWebBrowser.ToolTipText = lang.GetString("T1347", "View in web browser");
			}
			catch (Exception ex)
			{
				dratavo.app.ui.AppMonitor.getInstance().logException(ex);
			}
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ResourceManager resources = new System.Resources.ResourceManager(typeof(ReportViewer));
			this.mImageList = new System.Windows.Forms.ImageList(this.components);
			this.mSaveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.mMainToolBarPanel = new System.Windows.Forms.Panel();
			this.mNavBar = new System.Windows.Forms.ToolBar();
			this.mBaseLeftPanel = new System.Windows.Forms.Panel();
			this.lvReports = new System.Windows.Forms.ListView();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.mBaseRightPanel = new System.Windows.Forms.Panel();
			this.mInnerRightPanel = new System.Windows.Forms.Panel();
			this.mInnerInnerRightPanel = new System.Windows.Forms.Panel();
			this.wbReport = new AxSHDocVw.AxWebBrowser();
			this.tbReport = new System.Windows.Forms.ToolBar();
			this.tbbSave = new System.Windows.Forms.ToolBarButton();
			this.tbbWebBrowser = new System.Windows.Forms.ToolBarButton();
			this.mMainToolBarPanel.SuspendLayout();
			this.mBaseLeftPanel.SuspendLayout();
			this.mBaseRightPanel.SuspendLayout();
			this.mInnerRightPanel.SuspendLayout();
			this.mInnerInnerRightPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.wbReport)).BeginInit();
			this.SuspendLayout();
			// 
			// mImageList
			// 
			this.mImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
			this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mMainToolBarPanel
			// 
			this.mMainToolBarPanel.Controls.Add(this.mNavBar);
			this.mMainToolBarPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mMainToolBarPanel.Location = new System.Drawing.Point(0, 0);
			this.mMainToolBarPanel.Name = "mMainToolBarPanel";
			this.mMainToolBarPanel.Size = new System.Drawing.Size(584, 28);
			this.mMainToolBarPanel.TabIndex = 11;
			// 
			// mNavBar
			// 
			this.mNavBar.DropDownArrows = true;
			this.mNavBar.Location = new System.Drawing.Point(0, 0);
			this.mNavBar.Name = "mNavBar";
			this.mNavBar.ShowToolTips = true;
			this.mNavBar.Size = new System.Drawing.Size(584, 28);
			this.mNavBar.TabIndex = 0;
			this.mNavBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			// 
			// mBaseLeftPanel
			// 
			this.mBaseLeftPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.mBaseLeftPanel.Controls.Add(this.lvReports);
			this.mBaseLeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.mBaseLeftPanel.DockPadding.All = 2;
			this.mBaseLeftPanel.Location = new System.Drawing.Point(0, 28);
			this.mBaseLeftPanel.Name = "mBaseLeftPanel";
			this.mBaseLeftPanel.Size = new System.Drawing.Size(216, 316);
			this.mBaseLeftPanel.TabIndex = 18;
			// 
			// lvReports
			// 
			this.lvReports.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvReports.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvReports.Location = new System.Drawing.Point(2, 2);
			this.lvReports.Name = "lvReports";
			this.lvReports.Size = new System.Drawing.Size(212, 312);
			this.lvReports.SmallImageList = this.mImageList;
			this.lvReports.TabIndex = 0;
			this.lvReports.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lvReports_KeyPress);
			this.lvReports.DoubleClick += new System.EventHandler(this.lvReports_DoubleClick);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(216, 28);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 316);
			this.splitter1.TabIndex = 19;
			this.splitter1.TabStop = false;
			// 
			// mBaseRightPanel
			// 
			this.mBaseRightPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.mBaseRightPanel.Controls.Add(this.mInnerRightPanel);
			this.mBaseRightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mBaseRightPanel.DockPadding.All = 2;
			this.mBaseRightPanel.Location = new System.Drawing.Point(219, 28);
			this.mBaseRightPanel.Name = "mBaseRightPanel";
			this.mBaseRightPanel.Size = new System.Drawing.Size(365, 316);
			this.mBaseRightPanel.TabIndex = 20;
			// 
			// mInnerRightPanel
			// 
			this.mInnerRightPanel.BackColor = System.Drawing.SystemColors.Control;
			this.mInnerRightPanel.Controls.Add(this.mInnerInnerRightPanel);
			this.mInnerRightPanel.Controls.Add(this.tbReport);
			this.mInnerRightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mInnerRightPanel.Location = new System.Drawing.Point(2, 2);
			this.mInnerRightPanel.Name = "mInnerRightPanel";
			this.mInnerRightPanel.Size = new System.Drawing.Size(361, 312);
			this.mInnerRightPanel.TabIndex = 18;
			// 
			// mInnerInnerRightPanel
			// 
			this.mInnerInnerRightPanel.Controls.Add(this.wbReport);
			this.mInnerInnerRightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mInnerInnerRightPanel.Location = new System.Drawing.Point(0, 42);
			this.mInnerInnerRightPanel.Name = "mInnerInnerRightPanel";
			this.mInnerInnerRightPanel.Size = new System.Drawing.Size(361, 270);
			this.mInnerInnerRightPanel.TabIndex = 23;
			// 
			// wbReport
			// 
			this.wbReport.ContainingControl = this;
			this.wbReport.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wbReport.Enabled = true;
			this.wbReport.Location = new System.Drawing.Point(0, 0);
			this.wbReport.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("wbReport.OcxState")));
			this.wbReport.Size = new System.Drawing.Size(361, 270);
			this.wbReport.TabIndex = 21;
			// 
			// tbReport
			// 
			this.tbReport.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbReport.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.tbbSave,
																						this.tbbWebBrowser});
			this.tbReport.DropDownArrows = true;
			this.tbReport.ImageList = this.mImageList;
			this.tbReport.Location = new System.Drawing.Point(0, 0);
			this.tbReport.Name = "tbReport";
			this.tbReport.ShowToolTips = true;
			this.tbReport.Size = new System.Drawing.Size(361, 42);
			this.tbReport.TabIndex = 22;
			this.tbReport.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbReport_ButtonClick);
			// 
			// tbbSave
			// 
			this.tbbSave.ImageIndex = 0;
			this.tbbSave.Text = "Save";
			this.tbbSave.ToolTipText = "Save to HTML file";
			// 
			// tbbWebBrowser
			// 
			this.tbbWebBrowser.ImageIndex = 1;
			this.tbbWebBrowser.Text = "Browser";
			this.tbbWebBrowser.ToolTipText = "View in web browser";
			// 
			// ReportViewer
			// 
			this.Controls.Add(this.mBaseRightPanel);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.mBaseLeftPanel);
			this.Controls.Add(this.mMainToolBarPanel);
			this.Name = "ReportViewer";
			this.Size = new System.Drawing.Size(584, 344);
			this.mMainToolBarPanel.ResumeLayout(false);
			this.mBaseLeftPanel.ResumeLayout(false);
			this.mBaseRightPanel.ResumeLayout(false);
			this.mInnerRightPanel.ResumeLayout(false);
			this.mInnerInnerRightPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.wbReport)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Public methods
		/// <summary>
		/// Focuses the list so Enter can pick a report right away.
		/// </summary>
		public void SetControlFocus()
		{
			lvReports.Focus();
		}

		#endregion

		#region Private methods
		private void InitControls()
		{
			// Whenever the control gets a parent, it docks to fill that container.
			this.ParentChanged += new EventHandler( ReportViewer_ParentChanged );

			LoadReports();
			// The buttons start disabled because no real report has been rendered yet.
			PrepReportToolBarButtons(false);
			// The welcome message goes through the same render path as real reports, so it also
			// writes the temp file.
			RunReport( new UserMessageReportWelcome() );

			lvReports.Focus();
		}

		private void LoadReports()
		{
			lvReports.BorderStyle		= BorderStyle.FixedSingle;
			lvReports.FullRowSelect		= true;
			lvReports.MultiSelect		= false;
      lvReports.View				= View.Details;
			lvReports.SmallImageList	= mImageList;

			// The single column's width is the list's width at this moment; it does not follow
			// later resizing.
			lvReports.Columns.Add(CDPLang.GetCDPLang().GetString("T1348", "Reports"), lvReports.Width, HorizontalAlignment.Left);

			_reports = ReportFunc.GetReportList();
			lvReports.BeginUpdate();
			foreach(ReportBase report in _reports)
			{
				// Image index 2 marks report entries; indices 0 and 1 are the Save and Browser
				// button images.
				lvReports.Items.Add( report.Name, 2 );
			}
			lvReports.EndUpdate();
		}

		private void PrepReportToolBarButtons( bool enable )
		{
			for( int i=0; i<tbReport.Buttons.Count; i++ )
				tbReport.Buttons[i].Enabled = enable;
		}


		private void lvReports_DoubleClick(object sender, System.EventArgs e)
		{
			SelectReport();
		}

		/// <summary>
		/// Uses only the first selected item. With duplicate names, the first matching report in
		/// _reports wins; with no selection or no match, nothing happens.
		/// </summary>
		private void SelectReport()
		{
			if( lvReports.SelectedItems.Count > 0 )
			{
				ReportBase reportFound = null; 
				foreach(ReportBase report in _reports)
				{
					if( report.Name == lvReports.SelectedItems[0].Text )
					{
						reportFound = report;
						break;
					}
				}				

				if( reportFound != null )
				{
					// A building message is rendered first, so the browser shows it while the real
					// report is built.
					this.RunReport( new UserMessageReportBuilding() );
					this.RunReport( reportFound );
				}
			}
		}
 
		/// <summary>
		/// Reports that are not HtmlReportBase are ignored. Message reports are built directly with
		/// an unsignaled ManualResetEvent; other reports go to a modal ReportProgress dialog.
		/// Afterwards ErrorOccurred or Cancelled brings back the welcome message (an error also
		/// shows a message box); only otherwise is the output rendered and shown.
		/// </summary>
		private void RunReport( ReportBase report )
		{
			if( report is HtmlReportBase )
			{
				try
				{
					HtmlReportBase htmlReport = (HtmlReportBase)report;

					if( report is UserMessageReportBase )
					{
						htmlReport.Build(new System.Threading.ManualResetEvent(false));
					}
					else
					{
						ReportProgress progress = new ReportProgress(report);
						progress.ShowDialog(this);
					}
                
					if( report.ErrorOccurred )
					{
						this.RunReport( new UserMessageReportWelcome() );
						MessageBox.Show( this
                    , CDPLang.GetCDPLang().GetString("T1349", "An error occurred while generating the report.")
                    , Application.CompanyName
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Error );                     
					}
					else if( report.Cancelled )
					{
						this.RunReport( new UserMessageReportWelcome() );
					}
					else
					{		
						//Output to a string
						StringBuilder writercontent = new StringBuilder();
						// The HTML is rendered into memory first, so the file is written only
						// after rendering has finished.
						StringWriter stringwriter = new System.IO.StringWriter(writercontent);
						HtmlTextWriter output = new System.Web.UI.HtmlTextWriter(stringwriter);

						htmlReport.RenderReport(output);

						//Save the output to a file
						string filepath = this.GetTempReportFilePath();
						// FileMode.Create truncates the previous report's file.
						FileStream filestream = new FileStream(filepath, FileMode.Create);
						StreamWriter streamwriter = new StreamWriter(filestream);
						streamwriter.Write(writercontent.ToString());
						streamwriter.Flush();
						streamwriter.Close();

						//Navigate to the output document
						wbReport.Navigate(filepath);
						wbReport.Focus();

						// Message reports leave the buttons disabled, so Save and Browser work
						// only on real report output.
						_currReportCode = report.Code;
						this.PrepReportToolBarButtons( !(report is UserMessageReportBase) );
					} 

					//process any outstanding events in the event queue.
					System.Windows.Forms.Application.DoEvents();
				}
				catch (Exception ex)
				{
					// The exception is logged, and the browser and buttons keep their previous
					// state.
					dratavo.app.ui.AppMonitor.getInstance().logException(ex);
				}
			}
		}

		private string GetTempReportFilePath() 
		{
			// GetTempPath ends with a directory separator, so plain concatenation gives a full
			// path.
			return System.IO.Path.GetTempPath() + tempReportName;
		}

		private void ReportViewer_ParentChanged(object sender, System.EventArgs e)
		{
			if( Parent != null )
			{
				this.Dock = DockStyle.Fill;
			}
		}

		private void tbReport_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// The switch is keyed on button position from the AddRange order, so reordering the
			// buttons requires updating these cases.
			int index = this.tbReport.Buttons.IndexOf(e.Button);
			switch (index)
			{
					// SAVE button
				case 0:
					this.SaveReport();
					break;
					// WEB BROWSER button
				case 1:
					this.OpenReportInBrowser();
					break;
			}
		}
    
		/// <summary>
		/// The temp file is copied to the chosen path, overwriting any existing file. Failures are
		/// logged and their message is shown to the user.
		/// </summary>
		private void SaveReport()
		{
			try
			{
				this.mSaveFileDialog.AddExtension		= true;
				this.mSaveFileDialog.CheckPathExists	= true;
				this.mSaveFileDialog.InitialDirectory	= Environment.GetFolderPath( Environment.SpecialFolder.Desktop );
				this.mSaveFileDialog.FileName			= _currReportCode;
				this.mSaveFileDialog.Filter				= CDPLang.GetCDPLang().GetString("T1350", "HTML File") 
													+ " (*.htm;*.html)|*.htm;*.html|All files (*.*)|*.*";
				this.mSaveFileDialog.FilterIndex		= 0; 

				if( this.mSaveFileDialog.ShowDialog( this ) == DialogResult.OK )
				{
					System.IO.File.Copy(this.GetTempReportFilePath(), this.mSaveFileDialog.FileName, true);
				}
			}
			catch( Exception ex )
			{
				dratavo.app.ui.AppMonitor.getInstance().logException(ex);

				MessageBox.Show( this
                       , ex.Message
                       , Application.CompanyName
                       , MessageBoxButtons.OK
                       , MessageBoxIcon.Error );
			}
		}

    private void OpenReportInBrowser()
    {
      try
      {
        // Passes the temp file path to Help.ShowHelp to open it outside this control.
        Help.ShowHelp( this, this.GetTempReportFilePath() ); 
      }
      catch ( Exception ex )
      {
        dratavo.app.ui.AppMonitor.getInstance().logException(ex);

        MessageBox.Show( this
          , ex.Message
          , Application.CompanyName
          , MessageBoxButtons.OK
          , MessageBoxIcon.Error );
      }
    }

		private void lvReports_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Setting Handled before selecting stops the list from processing the key any further.
			if( e.KeyChar == '\r' )
			{
				// It's the enter key!
				e.Handled = true;
				this.SelectReport();
			}
		}
		#endregion
	}
}
