/*
 * Runs either a full restore or an archive-only extraction while a progress view shows per-item
 * progress, then keeps an error code for the caller to read. init stores every parameter and must
 * be called before start. start passes onRestoreProgress as the progress callback, turns any
 * exception into an error code and logs it, then closes the dialog. mCompleteState is shared by
 * start, stop and the callback. The callback returns it to the restore call, so a stop() during
 * the run shows up in its result.
 */
using System;
using System.Windows.Forms;
using dratavo.app.ui;
using dratavo.arch;
using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;

namespace dratavo.app.ui
{
 public class ServerRestoreController : Controller
 {
  /// <summary>
  /// Names of controls inside the view, used by the constructor to look them up.
  /// </summary>
  public static readonly String ITEM_LABEL = "mItemLabel";
  public static readonly String ITEM_REMAINING = "mItemsRemainingLabel";
  public static readonly String ITEM_REMAINING_TITLE = "mItemsTitleLabel";
  public static readonly String PROGRESS = "mProgressBar";

  private Label mItemLabel;
  private Label mItemsRemainingLabel;
  private Label mItemsTitleLabel;
  private ProgressBar mProgressBar;
  private bool mCompleteState = false;

  private IBackupServerApplication App;
  private String InstanceID;
  private AuthenticationInfo AuthInfo;
  private String ObjectID;           
  private bool OverrideIfExist;
  private BackupObjectRestoreSetInfo RestoreSet;  
  private String BackupArchivePath;
  private String RestoreDataPath;
  private bool DeleteArchiveFiles;  
  private bool ExtractOnly;

  private DratavoErrorCode mErrorCode;

  /// <summary>
  /// The casts assume the view holds controls of these exact types under these names.
  /// </summary>
  public ServerRestoreController() : base(new ServerRestoreControl())
  {
   mItemLabel = (Label)mView.getControl(ITEM_LABEL);
   mItemsTitleLabel = (Label)mView.getControl(ITEM_REMAINING_TITLE);
   mItemsRemainingLabel = (Label)mView.getControl(ITEM_REMAINING);
   mProgressBar = (ProgressBar)mView.getControl(PROGRESS);
  }

  public bool getCompleteState()
  {
   return mCompleteState;
  }

  public void init(
   IBackupServerApplication anApp,
   String _instanceId,
   AuthenticationInfo _authenticationInfo,
   String _objectId,
   bool _overrideIfExist,
   BackupObjectRestoreSetInfo _restoreset,
   String _backupArchivePath,
   String _restoreDataPath, 
   bool _deleteArchiveFiles,
   bool _extractOnly)
  {
   this.App = anApp;
   this.InstanceID = _instanceId;
   this.AuthInfo = _authenticationInfo;
   this.ObjectID = _objectId;
   this.OverrideIfExist = _overrideIfExist;
   this.RestoreSet = _restoreset;
   this.BackupArchivePath = _backupArchivePath;
   this.RestoreDataPath = _restoreDataPath;
   this.DeleteArchiveFiles = _deleteArchiveFiles;
   this.ExtractOnly = _extractOnly;
  }

  public DratavoErrorCode getErrorCode()
  {
   return this.mErrorCode;
  }

  public override void start()
  {
   base.start();
   try
   {
       // ExtractOnly picks archive extraction, which takes no instance, credentials or object ID;
       // otherwise the full Restore runs.
       if (ExtractOnly == true)
       {
           mErrorCode = App.ExtractCDPArchive(RestoreSet, BackupArchivePath, RestoreDataPath, new Dratavo.CDPClientCore.Application.RestoreBackupObjectProgress(onRestoreProgress), DeleteArchiveFiles);
       }
       else
       {
           mErrorCode = App.Restore(InstanceID, AuthInfo, ObjectID, OverrideIfExist, RestoreSet, BackupArchivePath, RestoreDataPath, new Dratavo.CDPClientCore.Application.RestoreBackupObjectProgress(onRestoreProgress), DeleteArchiveFiles);
       }

       mCompleteState = true;
   }
   catch (System.Data.SqlClient.SqlException ex)
   {
    // Count is checked before indexing Errors[0], so an empty error list falls to the general
    // recovery code.
    if (ex.Errors.Count >= 1 && ex.Errors[0].Number == 3101)
    {
     mErrorCode = DratavoErrorCode.ERR_ACCESS_FAILED;
    }
    else
    {
     mErrorCode = DratavoErrorCode.ERR_RESTORE_RECOVERY_FAILED;
    }
    AppMonitor.getInstance().logException(ex);
   }
   catch (DratavoException le)
   {
    mErrorCode = le.ErrorCode;
    AppMonitor.getInstance().logException(le);
   }
   catch (Exception ex)
   {
    mErrorCode = DratavoErrorCode.ERR_RESTORE_RECOVERY_FAILED;
    AppMonitor.getInstance().logException(ex);
   }

   // This runs after success and after any caught exception, so the dialog closes on both paths.
   closeDialog();
   mCompleteState = true;
  }

  public override void stop()
  {
   mCompleteState = true;
  }

  private bool onRestoreProgress(ServerObjectBackupInfo _object, int _objectIndex, int _totalObjects, String _description, ulong _restored, ulong _restoreSize)
  {
   // Once complete, no controls are touched and true is returned at once.
   if (this.mCompleteState)
   {
    return true;
   }

   int pc = 0;
   mItemLabel.Text = _description;

   if (_totalObjects != 0)
   {
    // Integer division: object index 3 of 8 gives 3*100/8 = 37, and the trailing *100/100 leaves
    // 37; the remaining label shows 5.
    pc = (_objectIndex * 100 / _totalObjects) * 100 / 100;
    mItemsRemainingLabel.Text = Convert.ToString(_totalObjects - _objectIndex);
   }
   else
   {
    // With an unknown total the bar creeps forward one step per callback and wraps from 99 back to
    // 0, and the count labels are hidden.
    pc = (mProgressBar.Value + 1) % 100;
    mItemsRemainingLabel.Visible = false;
    mItemsTitleLabel.Visible = false;
   }

   // Clamps an index past the total, e.g. 9 of 8 gives 112, shown as 100.
   if (pc > 100)
   {
    pc = 100;
   }

   mProgressBar.Value = Convert.ToInt32(pc);

   // Lets the form repaint and handle pending window messages between callbacks.
   Application.DoEvents();

   return this.mCompleteState;
  }

  /// <summary>
  /// Fits a path into a label: when the full text is too wide it becomes the drive part (or network
  /// root) plus "..\" plus the last directory, and UITools.setLabelText handles it if the width
  /// still differs.
  /// </summary>
  private void buildTrimRestorePath(Label aDirPathLabel, String aDirPath)
  {
   if (aDirPathLabel.PreferredWidth > aDirPathLabel.Width)
   {
    String drivePath = "";
    if (DirUtils.isNetworkPath(aDirPath) == true)
    {
     drivePath = DirUtils.getNetworkPath(aDirPath);
    }
    else
    {
     drivePath = DirUtils.getDrivePath(aDirPath) + "\\";
    }
    drivePath = drivePath + "..\\" + DirUtils.getLastDir(aDirPath);
    aDirPathLabel.Text = drivePath;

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
 }
}
