using System;
using System.Windows.Forms;
using System.Collections;

using dratavo.arch.lang;
using dratavo.arch;
using dratavo.app.connection;
using dratavo.app.connection.manager;

using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;

namespace dratavo.app.ui
{
    /// <summary>
    /// Summary description for RestoreDirController.
    /// </summary>
    public class RestoreDirController : Controller
    {
        public static readonly string SOURCEFOLDER_LABEL = "mSourceFolderLabel";

        public static readonly string DESTFOLDER_LABEL = "mDestFolderLabel";

        public static readonly string CURRENTDIR_LABEL = "mCurrentDirLabel";

        public static readonly string CURRENTFILE_LABEL = "mCurrentFileLabel";

        public static readonly string STATUS_LABEL = "mStatusLabel";

        public static readonly string DIR_PROGRESS = "mDirProgressBar";

        public static readonly string FILE_PROGRESS = "mFileProgressBar";

        /// <summary>
        /// Source folder control
        /// </summary>
        private Label mSourceFolderLabel;

        /// <summary>
        /// Destination folder control
        /// </summary>
        private Label mDestFolderLabel;

        /// <summary>
        /// Current folder control being scanned
        /// </summary>
        private Label mCurrentDirLabel;

        /// <summary>
        /// Current file control being scanned
        /// </summary>
        private Label mCurrentFileLabel;

        /// <summary>
        /// Restore status control
        /// </summary>
        private Label mStatusLabel;

        /// <summary>
        /// Directory progress bar
        /// </summary>
        private ProgressBar mDirProgressBar;

        /// <summary>
        /// File progress bar
        /// </summary>
        private ProgressBar mFileProgressBar;

        private BackupObjectRestoreSetInfo mInfo;

        private RestoreType mRestoreType;

        private string mSourceDirPath;

        private string mDestDirPath;

        private string mSourceMachine;

        private ArrayList mFileList;

        /// <summary>
        /// Complete state
        /// </summary>
        private bool mCompleteState;

        /// <summary>
        /// Error Code
        /// </summary>
        private string mErrorCode;

        /// <summary>
        /// Constructor for the restore directory controller
        /// </summary>
        public RestoreDirController() : base(new RestoreDirControl())
        {
            // The names looked up here must match the Name of the controls in RestoreDirControl.
            // Otherwise the lookup or the cast fails.
            mSourceFolderLabel = (Label)mView.getControl(SOURCEFOLDER_LABEL);
            mDestFolderLabel = (Label)mView.getControl(DESTFOLDER_LABEL);
            mCurrentDirLabel = (Label)mView.getControl(CURRENTDIR_LABEL);
            mCurrentFileLabel = (Label)mView.getControl(CURRENTFILE_LABEL);
            mStatusLabel = (Label)mView.getControl(STATUS_LABEL);
            mDirProgressBar = (ProgressBar)mView.getControl(DIR_PROGRESS);
            mFileProgressBar = (ProgressBar)mView.getControl(FILE_PROGRESS);
            // The paths and error start empty rather than null, because callers test error length.
            mDestDirPath = "";
            mSourceDirPath = "";
            mErrorCode = "";
        }

        /// <summary>
        /// Start up the restore request
        /// </summary>
        public override void start()
        {
            base.start();

            try
            {
                DratavoClientConnection dratavoConnection = DratavoConnectionManager.GetConnection();

                if (mRestoreType == RestoreType.Directory)
                {
                    DirRestoreContext dirRestoreContext = dratavoConnection.GetDirRestoreContext(mSourceMachine, mSourceDirPath, mDestDirPath);
                    // The connection is closed as soon as the context is obtained, before the
                    // restore runs.
                    DratavoConnectionManager.CloseConnection(dratavoConnection);

                    // A null context means nothing is restored and the dialog state is left
                    // unchanged.
                    if (dirRestoreContext != null)
                    {
                        // The cancel flag and the previous error are reset before each run, so a
                        // new restore does not inherit the last outcome.
                        mCompleteState = false;
                        mErrorCode = "";

                        dirRestoreContext.onProgress += new DirectoryRestoreEventHandler(onProgressEvent);

                        // This blocks until the restore ends; every progress update arrives
                        // through onProgressEvent while it runs.
                        dirRestoreContext.restore();
                    }
                }
                else if (mRestoreType == RestoreType.BackupObject)
                {
                    ServerBackupObjectRestoreContext backupObjRestoreContext = dratavoConnection.GetServerBackupRestore(mInfo, mDestDirPath);
                    DratavoConnectionManager.CloseConnection(dratavoConnection);

                    if (backupObjRestoreContext != null)
                    {
                        mCompleteState = false;
                        mErrorCode = "";

                        backupObjRestoreContext.onProgress += new DirectoryRestoreEventHandler(onProgressEvent);

                        backupObjRestoreContext.restore();
                    }
                }
                else if (mRestoreType == RestoreType.DirectoryAllVer)
                {
                    // Unlike the other two restore types, this one passes the open connection into
                    // the context and closes it only after restore() returns.
                    FileRevisionRestoreContext fileRevRestoreContext = dratavoConnection.GetFileRevisionRestoreContext(dratavoConnection, mSourceMachine, mFileList, mDestDirPath);

                    if (fileRevRestoreContext != null)
                    {
                        mCompleteState = false;
                        mErrorCode = "";

                        fileRevRestoreContext.onProgress += new DirectoryRestoreEventHandler(onProgressEvent);

                        fileRevRestoreContext.restore();
                    }

                    DratavoConnectionManager.CloseConnection(dratavoConnection);
                }
            }
            catch (DratavoException e)
            {
                // Only DratavoException is caught and logged. Its message is kept as the error
                // text, so the caller sees this failure.
                AppMonitor.getInstance().logException(e);
                mErrorCode = e.Message;
            }
        }

        /// <summary>
        /// Stop processing 
        /// </summary>
        public override void stop()
        {
            // This only raises a flag. The restore ends on the next progress event, which returns
            // true and closes the dialog.
            mCompleteState = true;
        }

        /// <summary>
        /// Reset the complete state
        /// </summary>
        public void shutdown()
        {
            // This clears the flag so the controller can be started again.
            mCompleteState = false;
        }

        /// <summary>
        /// Set up the source 
        /// </summary>
        /// <param name="aSourceDir">Source folder path</param>
        public void setInfo(string aMachineName, string aSourceDir, string aDestDir)
        {
            // The chosen setter decides which branch start() takes. The last setter called wins.
            mSourceDirPath = aSourceDir;
            mDestDirPath = aDestDir;
            mSourceMachine = aMachineName;
            mRestoreType = RestoreType.Directory;
        }

        /// <summary>
        /// This selects a server backup-set restore. The source machine and source path are not
        /// used for this type.
        /// </summary>
        public void setBackupObjInfo(BackupObjectRestoreSetInfo aRestoreInfo, string aDestPath)
        {
            mDestDirPath = aDestPath;
            mInfo = aRestoreInfo;
            mRestoreType = RestoreType.BackupObject;
        }

        /// <summary>
        /// This selects a restore of every stored version of the listed files into aDestDir.
        /// </summary>
        public void setFolderAllVerInfo(string aMachineName, string aSourceDir, string aDestDir, ArrayList aFileList)
        {
            mSourceDirPath = aSourceDir;
            mDestDirPath = aDestDir;
            mSourceMachine = aMachineName;
            mFileList = aFileList;
            mRestoreType = RestoreType.DirectoryAllVer;
        }

        /// <summary>
        /// Get the error message
        /// </summary>
        /// <returns>Returns the error message</returns>
        public string getErrorMessage()
        {
            return mErrorCode;
        }

        /// <summary>
        /// This is called once per progress update from the running restore context. Either
        /// argument may be null, and the status checks are skipped for a null argument.
        /// </summary>
        private bool onProgressEvent(FileProgressInfo aFileProgInfo, DirectoryProgressInfo aDirProgInfo)
        {
            string errorStatus = "";
            if (aDirProgInfo != null)
            {
                // The directory status is checked before the file status. Only when it reports no
                // error is the file status consulted, so the directory error wins when both report
                // one.
                errorStatus = RestoreCommand.checkDirCompleteStatus(aDirProgInfo);
            }

            if (errorStatus.Length == 0 && aFileProgInfo != null)
            {
                errorStatus = RestoreCommand.checkCompleteStatus(aFileProgInfo);
            }

            // Any one of three conditions ends the restore and closes the dialog: the directory
            // reports complete, stop() has set the cancel flag, or either status check returned
            // text. The error text is stored first so getErrorMessage() can read it after the
            // dialog closes; an event without error text keeps a message already recorded.
            if ((aDirProgInfo != null && aDirProgInfo.IsComplete) || mCompleteState || errorStatus.Length > 0)
            {
                if (errorStatus.Length > 0) mErrorCode = errorStatus;
                // Stop the restore 
                closeDialog();
                // Returning true tells the restore context to stop sending progress.
                return true;
            }

            // Set the current restore source path
            buildTrimRestorePath(mSourceFolderLabel, aDirProgInfo.Directory);

            // Set the current restore destination path
            buildTrimRestorePath(mDestFolderLabel, aDirProgInfo.DestDirectory);

            // Build the current file/directory string
            buildTrimRestorePath(mCurrentDirLabel, aDirProgInfo.CurrentRestoreDirectory);

            mStatusLabel.Text = buildStatusLabel(aDirProgInfo);
            UITools.setLabelText(mStatusLabel);

            ulong uPercentComplete = 0;
            // Set the directory progress bar
            if (aDirProgInfo.TotalData > 0)
            {
                // This is integer percent math on unsigned values. For example, 250 of 1000 sent
                // gives 25000 / 1000 = 25, and the trailing * 100 / 100 leaves it at 25. The
                // division is only reached when TotalData is above zero, so it never divides by
                // zero.
                uPercentComplete = (aDirProgInfo.TotalDataSent*100) / aDirProgInfo.TotalData * 100 / 100;
            }
            // Make sure its less then 100
            if (uPercentComplete > 100)
            {
                uPercentComplete = 100;
            }

            // Set the progress bar
            mDirProgressBar.Value = (int)uPercentComplete;

            // Update the file progress
            updateFileProgInfo(aFileProgInfo);

            // Progress arrives while restore() is still running in start(). Pumping messages here
            // lets the labels repaint and lets a cancel click reach stop() between events.
            Application.DoEvents();

            // This returns false unless stop() has been called, so the restore keeps going until
            // cancelled or finished.
            return mCompleteState;
        }

        /// <summary>
        /// Set the label to the path, trimmed when it does not fit
        /// </summary>
        /// <param name="aDirPathLabel">The label to set</param>
        /// <param name="aDirPath">The directory path</param>
        private void buildTrimRestorePath(Label aDirPathLabel, string aDirPath)
        {    
            aDirPathLabel.Text = aDirPath;
            // The path is set first so PreferredWidth can be measured. When it overflows the
            // label, it is shortened to the root plus "..\" plus the last folder, for example
            // C:\..\Docs.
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

                trimmedPath += "..\\" + DirUtils.getLastDir(aDirPath);
                aDirPathLabel.Text = trimmedPath;

                // If the shortened form still does not match the label width, UITools adjusts the
                // text further.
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
        /// Update the file progress control
        /// </summary>
        /// <param name="aFileProgInfo">The file progress information</param>
        private void updateFileProgInfo(FileProgressInfo aFileProgInfo)
        {
            if (aFileProgInfo != null)
            {
                mCurrentFileLabel.Text = DratavoConnection.GetFileName(aFileProgInfo.FilePath);
                UITools.setLabelText(mCurrentFileLabel);

                // A zero-byte file is shown as 100 percent, which avoids dividing by zero.
                ulong uPercent = (aFileProgInfo.FileSize==0)?100:((aFileProgInfo.TotalSent * 100) / aFileProgInfo.FileSize);
                if (uPercent > 100)
                {
                    uPercent = 100;
                }
                // The value is capped at 100 above, so the conversion to int cannot overflow.
                mFileProgressBar.Value = Convert.ToInt32(uPercent);
            }
        }

        /// <summary>
        /// This builds text such as "(120 / 2048) restored", using the sizes from DirUtils and the
        /// localized word.
        /// </summary>
        private string buildStatusLabel(DirectoryProgressInfo aDirProgInfo)
        {
            string statusStr = "(";
            statusStr += DirUtils.getFileSizeInKBString(aDirProgInfo.TotalDataSent);
            statusStr += " / ";
            statusStr += DirUtils.getFileSizeInKBString(aDirProgInfo.TotalData);
            statusStr += ") "+CDPLang.GetCDPLang().GetString("T1585", "restored");
            return statusStr;
        }

        /// <summary>
        /// Which case do we run
        /// </summary>
        enum RestoreType 
        {
            /// <summary>
            /// This selects the branch in start(). It is set by setInfo, setBackupObjInfo or
            /// setFolderAllVerInfo.
            /// </summary>
            Directory, BackupObject, DirectoryAllVer
        }
    }
}
