/*
 * Runs one long server-side operation inside a progress dialog: folder or application removal,
 * client deletion, policy deletion, edit or update, or purging deleted files. A set method stores
 * the arguments and picks the operation, start() sends it over a fresh connection, and the
 * connection reports progress through onDeleteEvent, which updates the view's labels and bar.
 * mCompleteState is shared between start, stop and the callback, and the callback's return value
 * is derived from it.
 */
using System;
using System.Windows.Forms;
using dratavo.arch;
using dratavo.app;
using dratavo.app.connection.manager;
using dratavo.app.connection;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	public class RemoveFolderController : Controller
	{
		/// <summary>
		/// These strings equal the Name values given in RemoveFolderControl, so getControl can find
		/// the matching controls.
		/// </summary>
		public static readonly String ITEM_LABEL = "mItemLabel";
		public static readonly String ITEM_REMAINING = "mItemsRemainingLabel";
		public static readonly string ITEM_REMAINING_TITLE = "mItemsTitleLabel";
		public static readonly String PROGRESS = "mProgressBar";

		/// <summary>
		/// Operation codes held in mRemoveType; each set method below overwrites it, so only the
		/// most recent call decides what start() does.
		/// </summary>
		private const byte REMOVE_FOLDER = 0;
		private const byte REMOVE_APPLICATION = 1;
		private const byte REMOVE_CLIENT = 2;
		private const byte REMOVE_CLIENTS_FROM_POLICY = 3;
		private const byte EDIT_POLICY = 4;
		private const byte UPDATE_POLICY = 5;
		private const byte REMOVE_DELETED_ITEMS = 6;
		private const byte REMOVE_ALL_DELETED_ITEMS = 7;

		private Label mItemLabel;
		private Label mItemsRemainingLabel;
		private Label mItemsTitleLabel;
		private ProgressBar mProgressBar;

		private ApplicationBackupItem mAppItem;
		private string mClientName;
		private string mPolicyName;
		private string mPath;
		private Policy mPolicy;
		private bool mPolicyDeleteFlag;
		private byte mRemoveType;
		private bool mCompleteState;

		/// <summary>
		/// The casts assume the view contains controls with these names and types; a mismatch fails
		/// here instead of later in the callback.
		/// </summary>
		public RemoveFolderController(): base(new RemoveFolderControl())
		{
			mItemLabel = (Label) mView.getControl(ITEM_LABEL);
			mItemsTitleLabel = (Label) mView.getControl(ITEM_REMAINING_TITLE);
			mItemsRemainingLabel = (Label) mView.getControl(ITEM_REMAINING);
			mProgressBar = (ProgressBar) mView.getControl(PROGRESS);
		}
		
		public void setFolderInfo(string aPath)
		{
			mPath = aPath;
			mRemoveType = REMOVE_FOLDER;
		}
		
		public bool getCompleteState()
		{
			return mCompleteState;
		}

		public void setApplicationInfo(ApplicationBackupItem aAppBackupItem, string aClientName)
		{
			mAppItem = aAppBackupItem;
			mClientName = aClientName;
			mRemoveType = REMOVE_APPLICATION;
		}

		public void setClientInfo(string aClientName)
		{
			mClientName = aClientName;
			mRemoveType = REMOVE_CLIENT;
		}

		public void setPolicyInfo(string aPolicyName, bool aPolicyDeleteFlag)
		{
			mPolicyName = aPolicyName;
			mPolicyDeleteFlag = aPolicyDeleteFlag;
			mRemoveType = REMOVE_CLIENTS_FROM_POLICY;
		}
		
		public void setEditPolicy(Policy aPolicy)
		{
			mPolicy = aPolicy;
			mRemoveType = EDIT_POLICY;
		}
		
		public void setRemoveDeletedItems(string aPath)
		{
			mPath = aPath;
			mRemoveType = REMOVE_DELETED_ITEMS;
		}
		
		public void setRemoveAllDeletedFiles()
		{
			mRemoveType = REMOVE_ALL_DELETED_ITEMS;
		}

		public void setUpdatePolicy(string aClientName, string aPolicyName) 
		{
			mPolicyName = aPolicyName;
			mClientName = aClientName;
			mRemoveType = UPDATE_POLICY;
		}

		/// <summary>
		/// Every branch hands the connection call's result to DisplayErrorMessage, and only the
		/// folder and deleted-items branches also pass the path.
		/// </summary>
		public override void start()
		{
			base.start();

			try
			{
				DratavoClientConnection connection = DratavoConnectionManager.GetConnection();
				BackupRootDeleteEventHandler	eventHandler = new BackupRootDeleteEventHandler(onDeleteEvent);
				switch(mRemoveType)
				{
					case REMOVE_FOLDER:
						UIManager.DisplayErrorMessage(null, connection.RemoveFolderBackup(mPath, eventHandler), mPath);
						break;
					case REMOVE_APPLICATION:
						// Impersonation is switched to the named client before the application or
						// client call is issued on this connection.
						connection.ImpersonateClient(mClientName);
						UIManager.DisplayErrorMessage(null, connection.RemoveClientApplication(mAppItem, eventHandler));
						break;
					case REMOVE_CLIENT:
						connection.ImpersonateClient(mClientName);
						UIManager.DisplayErrorMessage(null, connection.DeleteClient(mClientName, eventHandler) );
						break;
					case REMOVE_CLIENTS_FROM_POLICY:
						UIManager.DisplayErrorMessage(null, connection.DeletePolicy(mPolicyName, mPolicyDeleteFlag, eventHandler));
						break;
					case EDIT_POLICY:
						UIManager.DisplayErrorMessage(null, connection.AddPolicy(mPolicy, true, eventHandler));
						break;
					case UPDATE_POLICY:
						UIManager.DisplayErrorMessage(null, connection.UpdateClientPolicy(mClientName, mPolicyName, true, eventHandler));
						break;
					case REMOVE_DELETED_ITEMS:
						UIManager.DisplayErrorMessage(null, connection.RemoveDeletedFiles(mPath, eventHandler), mPath);
						break;
					case REMOVE_ALL_DELETED_ITEMS:
						UIManager.DisplayErrorMessage(null, connection.RemoveAllDeletedFiles(eventHandler));
						break;
				}
				// A DratavoException skips the close, leaving the connection open; the error is only
				// logged.
				DratavoConnectionManager.CloseConnection(connection);
				mCompleteState = true;
			}
			catch(DratavoException lException)
			{
				AppMonitor.getInstance().logException(lException);
			}
			// Runs whether or not the exception was caught, so the state reads complete after any
			// return from the switch.
			mCompleteState = true;
		}
		
		public override void stop()
		{
			mCompleteState = true;
		}

		/// <summary>
		/// An Error event reuses aTotalCount as the error code and shows its message in the item
		/// label; a None event closes the dialog.
		/// </summary>
		private bool onDeleteEvent(CDPResource aCDPResource, string aPath, int aCurrentCount, int aTotalCount)
		{
			if (aCDPResource == CDPResource.Error)
			{
				mItemLabel.Text = UIManager.GetErrorMessage((DratavoErrorCode) aTotalCount, aPath);
				return false;
			}
			else if (aCDPResource ==  CDPResource.None)
			{
				closeDialog();
				return false;
			}
			else
			{
				// Once stop() or start() has set the flag, progress events skip all UI updates and
				// return true right away.
				if (mCompleteState)
				{
					return true;
				}

				buildTrimRestorePath(mItemLabel, aPath);
				int progressPercentage = 0;

				if (aTotalCount != 0)
				{
					// Integer arithmetic gives whole percentages, because the extra multiply and
					// divide by 100 cancel: 3 of 8 items gives 300/8 = 37, then 3700/100 = 37.
					progressPercentage = ((aCurrentCount * 100 / aTotalCount) * 100)/100;
					mItemsRemainingLabel.Text = Convert.ToString(aTotalCount - aCurrentCount);				
				}
				else
				{
					// With no total known, the bar cycles from 0 to 99 one step per event, and the
					// count labels are hidden since they would mean nothing.
					progressPercentage = (mProgressBar.Value + 1) % 100;
					mItemsRemainingLabel.Visible = false;
					mItemsTitleLabel.Visible = false;
				}

				if (progressPercentage > 100)
				{
					progressPercentage = 100;
				}

				mProgressBar.Value = Convert.ToInt32(progressPercentage);
				// Processes pending window messages so the new text and bar value can repaint;
				// mCompleteState is read again afterwards, so a change made while those messages
				// ran is returned.
				Application.DoEvents();
			}
			return mCompleteState;
		}

		/// <summary>
		/// Shows the full path when it fits; otherwise it shortens the path to its root plus "..\"
		/// and the last folder. For example, with a drive part of C: and a last folder named docs,
		/// the text becomes C:\..\docs.
		/// </summary>
		private void buildTrimRestorePath(Label aDirPathLabel, string aDirPath)
		{
			aDirPathLabel.Text = aDirPath;
			if (aDirPathLabel.PreferredWidth > aDirPathLabel.Width)
			{
				string finalPath = "";
				if (DirUtils.isNetworkPath(aDirPath))
				{
					finalPath = DirUtils.getNetworkPath(aDirPath);
				}
				else
				{
					finalPath = DirUtils.getDrivePath(aDirPath) + @"\";
				}
				finalPath = finalPath + @"..\" + DirUtils.getLastDir(aDirPath);
				aDirPathLabel.Text = finalPath;

				// If the shortened text still differs from the label width, UITools.setLabelText
				// makes a further adjustment.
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
