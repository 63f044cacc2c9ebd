using System;
using System.Windows.Forms;
using System.IO;

using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.arch;
using dratavo.arch.lang;

using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
    /// <summary>
    /// Summary description for RestoreFileController.
    /// </summary>
    public class RestoreFileController : Controller
    {
        public static readonly string FILE_LABEL = "mFileLabel";

        public static readonly string DEST_LABEL = "mDestinationLabel";

        public static readonly string STATUS_LABEL = "mStatusLabel";

        public static readonly string PROGRESS = "mProgressBar";

        /// <summary>
        /// File label control
        /// </summary>
        private Label mFileLabel;

        /// <summary>
        /// Destination label control
        /// </summary>
        private Label mDestinationLabel;

        /// <summary>
        /// Status label control
        /// </summary>
        private Label mStatusLabel;

        /// <summary>
        /// Progress bar control
        /// </summary>
        private ProgressBar mProgressBar;

        /// <summary>
        /// Source file being processed
        /// </summary>
        private string mSourceFile;

        /// <summary>
        /// Destination file being processed
        /// </summary>
        private string mDestPath;

        /// <summary>
        /// Machine name of file
        /// </summary>
        private string mMachineName;

        /// <summary>
        /// Restore error code
        /// </summary>
        private string mErrorCode;

        /// <summary>
        /// File revision ID
        /// </summary>
        private ulong mRevisionID;

        /// <summary>
        /// Cancel state
        /// </summary>
        private bool mCompleteState;

        /// <summary>
        /// Constructor for the restore file declaration
        /// </summary>
        public RestoreFileController() : base(new RestoreFileControl())
        {
            // These names must match the Name values set in RestoreFileControl, or the lookups and
            // casts fail.
            mFileLabel = (Label)mView.getControl(FILE_LABEL);
            mDestinationLabel = (Label)mView.getControl(DEST_LABEL);
            mStatusLabel = (Label)mView.getControl(STATUS_LABEL);
            mProgressBar = (ProgressBar)mView.getControl(PROGRESS);
            mSourceFile = "";
            mDestPath = "";
            mErrorCode = "";
        }

        /// <summary>
        /// Set the information for showing the restore file progress
        /// </summary>
        /// <param name="aMachineName">Machine name</param>
        /// <param name="aSourceFile">Source file</param>
        /// <param name="aDestPath">Destination path</param>
        /// <param name="aRevisionID">File revision ID</param>
        public void setInfo(string aMachineName, string aSourceFile, string aDestPath, ulong aRevisionID)
        {
            // setInfo also clears the previous error so each restore reports only its own result.
            mSourceFile = aSourceFile;
            mDestPath = aDestPath;
            mMachineName = aMachineName;
            mRevisionID = aRevisionID;
            mErrorCode = "";
        }

        /// <summary>
        /// Start the progress display process
        /// </summary>
        public override void start()
        {
            base.start();

            try
            {
                DratavoClientConnection dratavoConnection = DratavoConnectionManager.GetConnection();
                
                FileRestoreContext fileRestoreContext = dratavoConnection.GetFileRestoreContext(mMachineName, mSourceFile, mRevisionID, mDestPath);
                // The connection is closed once the context is obtained and before the restore
                // runs.
                DratavoConnectionManager.CloseConnection(dratavoConnection);

                if (fileRestoreContext != null) 
                {
                    fileRestoreContext.onProgress += new FileRestoreEventHandler(this.onProgressEvent);

                    // The flag is cleared just before restore() so an earlier cancel does not end
                    // this run immediately.
                    mCompleteState = false;
                    fileRestoreContext.restore();
                }
            }
            catch (DratavoException e)
            {
                // Only DratavoException is logged. mErrorCode records its message.
                AppMonitor.getInstance().logException(e);
                mErrorCode = e.Message;
            }
        }

        /// <summary>
        /// Stop assumes that the user is cancelling the request.
        /// </summary>
        public override void stop()
        {
            // This only raises a flag, which the next progress event acts on.
            mCompleteState = true;
        }

        /// <summary>
        /// Reset the cancel state
        /// </summary>
        public void shutdown()
        {
            mCompleteState = false;
        }

        /// <summary>
        /// On progress event
        /// </summary>
        /// <param name="aFileProgInfo">File progress info</param>
        /// <returns>Returns true to end, false to continue</returns>
        private bool onProgressEvent(FileProgressInfo aFileProgInfo)
        {
            string errorMsg = RestoreCommand.checkCompleteStatus(aFileProgInfo);

            // A complete file records the error from checkCompleteStatus, closes the dialog and
            // returns false.
            if (aFileProgInfo.IsComplete)
            { 
                mErrorCode = errorMsg;
                closeDialog(); 
                return false; 
            }

            // Stop the restore 
            if (mCompleteState || errorMsg.Length > 0) 
            {
                mErrorCode = errorMsg;
                closeDialog(); 
                return true; 
            }

            // Display the current path
            mFileLabel.Text = DratavoConnection.GetFileName(aFileProgInfo.FilePath);
            UITools.setLabelText(mFileLabel);

            buildTrimRestorePath(mDestinationLabel, aFileProgInfo.FileDest);

            // A zero-byte file counts as 100 percent. For example, 300 of 1200 bytes gives 30000 /
            // 1200 = 25, and the * 100 / 100 step leaves it at 25.
            ulong uPercentComplete = (aFileProgInfo.FileSize == 0) ? 100 : (aFileProgInfo.TotalSent * 100) / aFileProgInfo.FileSize;
            uPercentComplete = uPercentComplete * 100 / 100;
            // The value is capped so the progress bar's default maximum of 100 is never exceeded.
            if (uPercentComplete > 100)
            {
                uPercentComplete = 100;
            }

            // Set the percent complete
            mProgressBar.Value = Convert.ToInt32(uPercentComplete);
            mStatusLabel.Text = "Copying..";
            // Pumping messages lets the UI repaint and lets a cancel reach stop() while restore()
            // is running.
            Application.DoEvents();
            // This stays false until stop() sets the flag, so the restore continues.
            return mCompleteState;
        }

        private void buildTrimRestorePath(Label aDirPathLabel, string aDirPath)
        {
            aDirPathLabel.Text = aDirPath;
            // The path is set first so PreferredWidth can be measured. When it is too wide, the
            // text becomes the root plus "..\" plus the last folder.
            if (aDirPathLabel.PreferredWidth > aDirPathLabel.Width)
            {
                string trimmedPath = "";
                if (DirUtils.isNetworkPath(aDirPath))
                {
                    trimmedPath = DirUtils.getNetworkPath(aDirPath);
                }
                else
                {
                    trimmedPath = DirUtils.getDrivePath(aDirPath)+"\\";
                }

                trimmedPath += @"..\" + DirUtils.getLastDir(aDirPath);
                aDirPathLabel.Text = trimmedPath;

                // If the shortened text still does not match the label width, UITools adjusts it
                // further.
                if (aDirPathLabel.PreferredWidth != aDirPathLabel.Width)
                {
                    UITools.setLabelText(aDirPathLabel);
                }
            }
            else
            {
                aDirPathLabel.Text = aDirPath;
            }
        }

        /// <summary>
        /// Returns the error message
        /// </summary>
        /// <returns>Error message</returns>
        public string getErrorMessage()
        {
            return mErrorCode;
        }

        private string buildStatusLabel(DirectoryProgressInfo aDirProgInfo)
        {
            string statusStr = "(";
            statusStr += DirUtils.getFileSizeInKBString(aDirProgInfo.TotalDataSent);
            statusStr += " of ";
            statusStr += DirUtils.getFileSizeInKBString(aDirProgInfo.TotalData);
            statusStr += ") "+CDPLang.GetCDPLang().GetString("T1585", "restored");
            return statusStr;
        }
    }
}
