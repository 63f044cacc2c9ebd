/*
 * Binds a policy editing view to a Policy object. The constructor finds each control in the view
 * by name and wires the manage buttons. One of setForAdd, setForEdit or setForMaster then sets the
 * titles and the policy, and getPolicy copies the control values back into that same policy. The
 * held policy is passed as-is to the folder, filter and application dialogs, so their changes and
 * the form's values end up in one object. A setup method must run before the buttons or getPolicy
 * are used, since mPolicy starts as null.
 */
using System;
using System.Windows.Forms;
using dratavo.arch.lang;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	public class UpdatePolicyController : Controller
	{
		/// <summary>
		/// Each name must match a control Name in the view; a control of a different type makes the
		/// matching cast in the constructor throw.
		/// </summary>
		public static readonly string POLICYTITLE_LABEL = "mPolicyTitleLabel";
		public static readonly string POLICYDESC_LABEL = "mPolicyDescriptionLabel";
		public static readonly string POLICYNAME_TEXTBOX = "mPolicyNameTextBox";
		public static readonly string LOCALQUOTA_NUMERIC = "mLocalQuota";
		public static readonly string OFFSITEQUOTA_NUMERIC = "mOffsiteQuota";
		public static readonly string REVISION_NUMERIC = "mRevisionLimit";
		public static readonly string REMOTEACCESS_CHECKBOX = "mRemoteAccessCheckBox";
		public static readonly string OFFSITEBACKUP_CHECKBOX = "mOffsiteBackupCheckBox";
		public static readonly string REMOTEFILESHARING_CHECKBOX = "mRemoteFileSharingCheckBox";
		public static readonly string READONLYACCESS_CHECKBOX = "mReadOnlyAccessCheckBox";
		public static readonly string FILTER_TEXTBOX = "mFiltersTextBox";
		public static readonly string BACKUPDESKTOP_CHECKBOX = "mBackupDesktopCheckBox";
		public static readonly string MYDOCUMENTS_CHECKBOX = "mMyDocumentsCheckBox";
		public static readonly string MANAGEFOLDERS_BUTTON = "mManageFoldersButton";
		public static readonly string MANAGECOMMONFOLDERS_BUTTON = "mManageCommonFoldersButton";
		public static readonly string MANAGEFILTERS_BUTTON = "mManageFiltersButton";
		public static readonly string MANAGEAPPLICATIONS_BUTTON = "mManageApplicationsButton";		

		private Label mPolicyTitleLabel;
		private Label mPolicyDescriptionLabel;
		protected TextBox mPolicyNameTextBox;
		protected NumericUpDown mLocalQuota;
		protected NumericUpDown mOffsiteQuota;
		protected NumericUpDown mRevisionLimit;
		protected CheckBox mRemoteAccessCheckBox;
		protected CheckBox mOffsiteBackupCheckBox;
		protected CheckBox mRemoteFileSharingCheckBox;
		protected TextBox mFiltersTextBox;
		protected CheckBox mBackupDesktopCheckBox;
		protected CheckBox mMyDocumentsCheckBox;
		protected Button mManageFoldersButton;
		protected CheckBox mReadOnlyAccessCheckBox;
		protected Button mManageFiltersButton;
		protected Button mManageApplicationsButton;
		protected Button mManageCommonFoldersButton;


		/// <summary>
		/// Set by every setup method and read by each button handler and by getPolicy; null until a
		/// setup method runs.
		/// </summary>
		private Policy mPolicy;
		

		/// <summary>
		/// The view is created here and given to the base class, which exposes it as mView; the
		/// lookups below need its controls to exist already.
		/// </summary>
		public UpdatePolicyController() : base(new UpdatePolicyControl())
		{
			//get references to ui elements
			mPolicyNameTextBox = (TextBox) mView.getControl(POLICYNAME_TEXTBOX);
			mLocalQuota = (NumericUpDown) mView.getControl(LOCALQUOTA_NUMERIC);
			mOffsiteQuota = (NumericUpDown) mView.getControl(OFFSITEQUOTA_NUMERIC);
			mRevisionLimit = (NumericUpDown) mView.getControl(REVISION_NUMERIC);
			mRemoteAccessCheckBox = (CheckBox) mView.getControl(REMOTEACCESS_CHECKBOX);
			mOffsiteBackupCheckBox = (CheckBox) mView.getControl(OFFSITEBACKUP_CHECKBOX);
			mRemoteFileSharingCheckBox = (CheckBox) mView.getControl(REMOTEFILESHARING_CHECKBOX);
			mReadOnlyAccessCheckBox = (CheckBox) mView.getControl(READONLYACCESS_CHECKBOX);
			mFiltersTextBox = (TextBox) mView.getControl(FILTER_TEXTBOX);
			mBackupDesktopCheckBox = (CheckBox) mView.getControl(BACKUPDESKTOP_CHECKBOX);
			mMyDocumentsCheckBox = (CheckBox) mView.getControl(MYDOCUMENTS_CHECKBOX);

			mManageApplicationsButton = (Button) mView.getControl(MANAGEAPPLICATIONS_BUTTON);
			// Each manage handler passes mPolicy itself, so changes made in those dialogs land in
			// the object getPolicy later returns.
			mManageApplicationsButton.Click += new EventHandler(manageApplicationClick);

			mManageFoldersButton = (Button) mView.getControl(MANAGEFOLDERS_BUTTON);
			mManageFoldersButton.Click += new EventHandler(manageFoldersClick);

			mManageCommonFoldersButton = (Button) mView.getControl(MANAGECOMMONFOLDERS_BUTTON);
			mManageCommonFoldersButton.Click += new EventHandler(manageCommonFoldersClick);

			mManageFiltersButton = (Button) mView.getControl(MANAGEFILTERS_BUTTON);
			mManageFiltersButton.Click += new EventHandler(manageFiltersClick);

			mPolicyTitleLabel = (Label) mView.getControl(POLICYTITLE_LABEL);
			mPolicyDescriptionLabel = (Label) mView.getControl(POLICYDESC_LABEL);

			mPolicy = null;
		}

		/// <summary>
		/// Responsible for initializing any heavy object calls or references on startup rather making view wait
		/// </summary>
		public override void start()
		{
			base.start ();
		}

		/// <summary>
		/// Setup view for adding a new policy.
		/// </summary>
		public void setForAdd()
		{
			// Starts from a new Policy without calling loadPolicy, so the checkboxes, quotas and
			// filter keep whatever they already show, and getPolicy writes those values into the
			// new policy.
			CDPLang cdp = CDPLang.GetCDPLang();
			mPolicy = new Policy();
			mPolicyNameTextBox.Text = "";
			mPolicyNameTextBox.Enabled = true;
			mPolicyTitleLabel.Text = cdp.GetString("T1327","Add Policy");
			mPolicyDescriptionLabel.Text = cdp.GetString("T1340","Create a policy to restrict users backups and preset key backups");
		}

		/// <summary>
		/// Set UI for adding a policy, loading the policy passed in
		/// </summary>
		/// <param name="aPolicy"></param>
		public void setForAdd(Policy aPolicy)
		{
			// loadPolicy sets the text box again from the same policy, so it ends up showing
			// aPolicy.Name either way.
			mPolicyNameTextBox.Text = aPolicy.Name;
			initializeAdd();
			// The passed policy supplies the name and the settings shown, and becomes mPolicy.
			loadPolicy(aPolicy);
		}

		/// <summary>
		/// Set UI for editing the selected policy
		/// </summary>
		/// <param name="aPolicy"></param>
		public void setForEdit(Policy aPolicy)
		{
			CDPLang cdp = CDPLang.GetCDPLang();
			// Disabled so the user cannot rename an existing policy; buildPolicy still copies the
			// text back into Name.
			mPolicyNameTextBox.Enabled = false;
			mPolicyNameTextBox.Text = aPolicy.Name;
			mPolicyTitleLabel.Text = cdp.GetString("T1207", "Edit Policy");
			mPolicyDescriptionLabel.Text = cdp.GetString("T1341", "WARNING! Any policy settings you change will change the way clients backup data that use this policy");
			loadPolicy(aPolicy);
		}


		/// <summary>
		/// Set UI for editing the master policy
		/// </summary>
		/// <param name="aPolicy"></param>
		public void setForMaster(Policy aPolicy)
		{
			CDPLang cdp = CDPLang.GetCDPLang();

			// Disabled so the default policy cannot be renamed from this view.
			mPolicyNameTextBox.Enabled = false;
			mPolicyNameTextBox.Text = cdp.GetString("T1342", "DEFAULT POLICY");
			mPolicyTitleLabel.Text = cdp.GetString("T1138", "Default Policy");
			mPolicyDescriptionLabel.Text = cdp.GetString("T1343", "This policy is used by ANY clients that haven't been assigned a custom policy.");
			loadPolicy(aPolicy);
		}

		public Policy getPolicy()
		{
			// Refreshes mPolicy from the controls on every call, so repeated calls return the same
			// object holding the current UI values.
			buildPolicy();
			return mPolicy;
		}

		private void manageFoldersClick(object sender, EventArgs e)
		{
			PolicyCommand.manageFolders( mPolicy );
		}

		private void manageCommonFoldersClick(object sender, EventArgs e)
		{
			PolicyCommand.manageCommonFolders( mPolicy );
		}

		private void manageFiltersClick(object sender, EventArgs e)
		{
			// manageFilters may change BackupExclusionFilter on the shared policy; the text box is
			// refreshed so that buildPolicy does not later overwrite the new filter with the old
			// text.
			PolicyCommand.manageFilters( mPolicy );

			//update filters textbox
			if (mPolicy.BackupExclusionFilter != null)
			{
				// Skipped when the filter is null, which leaves the previous text in place.
				mFiltersTextBox.Text = mPolicy.BackupExclusionFilter;
			}
			
		}

		private void manageApplicationClick(object sender, EventArgs e)
		{
			PolicyCommand.manageApplications( mPolicy );
		}

		/// <summary>
		/// Sets control states to zero state
		/// </summary>
		private void initializeAdd()
		{
			CDPLang cdp = CDPLang.GetCDPLang();
			mPolicyNameTextBox.Focus();
			mPolicyNameTextBox.Enabled = true;
			mPolicyTitleLabel.Text = cdp.GetString("T1327","Add Policy");
			mPolicyDescriptionLabel.Text = cdp.GetString("T1344","Create a policy to restrict users backups and preset key backups");
			
		}

		/// <summary>
		/// Updates mPolicy in place. Fields with no control here, such as Applications, Roots and
		/// Priority, keep their loaded values or the values set by the manage dialogs.
		/// </summary>
		private void buildPolicy()
		{
			mPolicy.Name = "";
			mPolicy.Name = mPolicyNameTextBox.Text;
			
			mPolicy.RemoteAccessEnabled = mRemoteAccessCheckBox.Checked;
			mPolicy.RemoteShareEnabled = mRemoteFileSharingCheckBox.Checked;
			mPolicy.OffsiteStorageEnabled = mOffsiteBackupCheckBox.Checked;

			// Convert.ToUInt64 rounds the decimal to the nearest whole number and throws
			// OverflowException if the result is negative, so the quota controls must not allow
			// values below zero.
			mPolicy.LocalQuota = Convert.ToUInt64(mLocalQuota.Value);
			mPolicy.OffsiteQuota = Convert.ToUInt64(mOffsiteQuota.Value);
			// Convert.ToInt32 rounds half to even, e.g. 2.5 becomes 2 and 3.5 becomes 4.
			mPolicy.RevisionLimit = Convert.ToInt32(mRevisionLimit.Value);

			mPolicy.BackupExclusionFilter = mFiltersTextBox.Text;
			// The read-only access box is tied to LocalManagementEnabled, which is how loadPolicy
			// fills it too.
			mPolicy.LocalManagementEnabled = mReadOnlyAccessCheckBox.Checked;
		}

		/// <summary>
		/// Sets the policy member and shows its settings in the UI
		/// </summary>
		private void loadPolicy(Policy aPolicy)
		{
			// Keeps the caller's object instead of a copy, so edits made through this controller
			// and its dialogs change the caller's policy directly.
			mPolicy = aPolicy;

			//policy apps
			mPolicy.Applications = aPolicy.Applications;
	
			//policy filters
			mPolicy.BackupExclusionFilter = aPolicy.BackupExclusionFilter;
			
			//policy name
			mPolicy.Name = aPolicy.Name;
			
			//Local Quota
			mPolicy.LocalQuota = aPolicy.LocalQuota;
			
			//policy name
			mPolicy.Name = aPolicy.Name;
			
			//policy offsite quota
			mPolicy.OffsiteQuota = aPolicy.OffsiteQuota;
			
			//offsite storage enabled
			mPolicy.OffsiteStorageEnabled = aPolicy.OffsiteStorageEnabled;
			
			//priority
			mPolicy.Priority = aPolicy.Priority;
			
			//remote access enabled
			mPolicy.RemoteAccessEnabled = aPolicy.RemoteAccessEnabled;
			
			//remote share enabled
			mPolicy.RemoteShareEnabled = aPolicy.RemoteShareEnabled;
			
			//revision limit
			mPolicy.RevisionLimit = aPolicy.RevisionLimit;
			
			//policy roots
			mPolicy.Roots = aPolicy.Roots;

			//policy name
			mPolicyNameTextBox.Text = mPolicy.Name;
			
			mRemoteAccessCheckBox.Checked = mPolicy.RemoteAccessEnabled;
			mRemoteFileSharingCheckBox.Checked = mPolicy.RemoteShareEnabled;
			mOffsiteBackupCheckBox.Checked = mPolicy.OffsiteStorageEnabled;
			mReadOnlyAccessCheckBox.Checked = mPolicy.LocalManagementEnabled;
			// Setting Value outside the control's Minimum and Maximum throws
			// ArgumentOutOfRangeException, so stored quotas and limits must fit the ranges set in
			// the view.
			mLocalQuota.Value = (Decimal) mPolicy.LocalQuota;
			mOffsiteQuota.Value = (Decimal) mPolicy.OffsiteQuota;
			mRevisionLimit.Value = (Decimal) mPolicy.RevisionLimit;
			
			// A null filter shows as empty text, which buildPolicy then writes back as an empty
			// string.
			mFiltersTextBox.Text = mPolicy.BackupExclusionFilter;
		}
	}
}
