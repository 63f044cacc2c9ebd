/*
 * Builds the explorer tree for server application backups in three levels: an application row
 * opens a ServerAppBackupView listing its configured instances, an instance row opens a
 * ServerInstanceView listing its backup objects, and an object row opens a leaf ServerObjectView.
 * Each list row keeps the ApplicationBackupItem and the instance or object it stands for, and
 * passes them to the view it builds. Whether a level can be browsed follows the application's
 * SupportsMultipleInstances and SupportsMultipleObjectsPerInstance flags. Each view's detail panel
 * picks commands by those flags, the authentication type, the admin-client check and editability,
 * and each command hands its stored items to AppBackupCommand.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;
using dratavo.arch.ui;
using dratavo.arch.lang;
using dratavo.arch.explorer;
using dratavo.client.common;
using System.Collections;
using dratavo.app.connection.manager;
using dratavo.app.ui;

namespace dratavo.arch.explorer
{
    #region ServerAppBackupListViewItem
    public class ServerAppBackupListViewItem : ExplorerListViewItem
    {
        private ApplicationBackupItem mAppBackupItem;
        /// <summary>
        /// Set by init; false until then, so an uninitialised row cannot be opened.
        /// </summary>
        private bool mBrowseState;
        public ServerAppBackupListViewItem()
            : base()
        {
        }
        //
        public ApplicationBackupItem getApplication()
        {
            return mAppBackupItem;
        }
        //
        public void init(ApplicationBackupItem aBackupItem)
        {
            // Clearing first lets a reused row be re-initialised without keeping columns from an
            // earlier item.
            SubItems.Clear();
            mAppBackupItem = aBackupItem;
            ImageIndex = AppBackupView.IMAGE_INDEX;
            SubItems[0].Text = aBackupItem.Description;
            // A null BackupApplication leaves the row not browsable; a non-null value of any other
            // type makes the cast throw.
            IBackupServerApplication bdApp = (IBackupServerApplication)aBackupItem.BackupApplication;
            if (bdApp != null)
            {
                // Either flag is enough: an application with multiple instances but one object per
                // instance is still browsable, and opening it lists its instances.
                if (bdApp.SupportsMultipleInstances || bdApp.SupportsMultipleObjectsPerInstance)
                {
                    mBrowseState = true;
                    return;
                }
            }
            mBrowseState = false;
        }
        //
        override public bool isBrowsable()
        {
            return mBrowseState;
        }
        //
        override public ExplorerView getExplorerView(ExplorerView aParent)
        {
            // Each call builds a new view; its constructor makes it the parent's only child,
            // replacing any earlier one.
            ServerAppBackupView aView = new ServerAppBackupView(aParent);
            aView.init(mAppBackupItem);
            return aView;
        }
    }
    #endregion
    #region ServerAppBackupView
    /// <summary>
    /// Application-level view whose children are one row per configured instance.
    /// </summary>
    public class ServerAppBackupView : BaseExplorerView
    {
        public static int IMAGE_INDEX = 5;
        /// <summary>
        /// Info text reused by the instance and object views' detail panels.
        /// </summary>
        public static string INFO = "Double click to view/restore data.";
		private ApplicationBackupItem mAppBackupItem;
		/// <summary>
		/// Filled by getDetailControl and read by addInstanceClick, so the panel must be built
		/// before that command runs.
		/// </summary>
		private AgentSetting mAgentSettings;
        //
        public ServerAppBackupView(ExplorerView aParent) : base(aParent)
        {
        }
        //
        override public Image getIcon(IconList aIconList)
        {
            return aIconList.m_ImageList.Images[IMAGE_INDEX];
        }
        //
        public void init(ApplicationBackupItem aAppBackupItem)
        {
            mAppBackupItem = aAppBackupItem;
        }
        //
        public ApplicationBackupItem getAppItem()
        {
            return mAppBackupItem;
        }
        //
        public override string getPath()
        {
            // Appends the description to the parent's path, e.g. parent path Server plus
            // description Mail gives Server\Mail; a parent view is required.
            return getParent().getPath() + ExplorerView.getPathDivider() + mAppBackupItem.Description;
        }
        //
        public override string getDetailPath()
        {
            // Shows the parent's detail text rather than its own.
            return getParent().getDetailPath();
        }
        //
        public override string getInfo()
        {
            return INFO;
        }
        //
        override public bool isBrowsable()
        {
            return true;
        }
        //
        override public bool update(byte aMessage, Object aHint)
        {
            // Only APPLICATIONS_CHANGED triggers a refresh of this view.
            switch (aMessage)
            {
                case AppMonitor.APPLICATIONS_CHANGED: return true;
                default: return false;
            }
        }
        //
        override public ColumnHeader[] getListColumns()
        {
            // Two columns, Name at width 300 and Description at 150, matching the two texts each
            // instance row sets.
            ColumnHeader[] headers = null;
            int counter = 0;
            headers = new ColumnHeader[2];
            ColumnHeader header1 = new ColumnHeader();
            header1.Text = "Name";
            header1.TextAlign = HorizontalAlignment.Left;
            header1.Width = 300;
            headers[counter] = header1; counter++;
            ColumnHeader header2 = new ColumnHeader();
            header2.Text = "Description";
            header2.TextAlign = HorizontalAlignment.Left;
            header2.Width = 150;
            headers[counter] = header2; counter++;
            return headers;
        }
        //
        override public ExplorerListViewItem[] getChildren(IconList aIconList)
        {
            ArrayList childList = new ArrayList();
            try
            {
                // When ApplicationData is null a freshly constructed ServerBackup is enumerated
                // instead; otherwise the data must be a ServerBackup holding BackupInstance
                // entries.
                ServerBackup serverBackup = new ServerBackup();
                if (mAppBackupItem.ApplicationData != null)
                {
                    serverBackup = (ServerBackup)mAppBackupItem.ApplicationData;
                }
                IEnumerator enumerator = serverBackup.Instances.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    BackupInstance configuredInstance = (BackupInstance)enumerator.Current;
                    ServerInstanceListViewItem newItem = new ServerInstanceListViewItem();
                    newItem.init(this.mAppBackupItem, configuredInstance);
                    childList.Add(newItem);
                }
                // An application with no instances gives an empty array; only a failure gives
                // null.
                return (ExplorerListViewItem[])childList.ToArray(typeof(ExplorerListViewItem));
            }
            catch (Exception e)
            {
                // Any failure, including a bad cast, is logged and yields null instead of a
                // partial list.
                AppMonitor.getInstance().logException(e);
            }
            return null;
        }
        //
        override public Control getDetailControl()
        {
            mViewer.newInit(DratavoIcons.Items.ApplicationBackupTitle, mAppBackupItem.Description, ServerAppBackupView.INFO, "");
           
			// Stored for addInstanceClick; the Add label below fetches the settings again for its
			// instance name.
			mAgentSettings = AppBackupCommand.getAgentSettings(mAppBackupItem);

			IBackupServerApplication iBackupApp = (IBackupServerApplication)mAppBackupItem.BackupApplication;
			// Applications with multiple instances or objects get at most an Add command here; the
			// others get authentication and restore commands directly at this level.
			if(iBackupApp != null && (iBackupApp.SupportsMultipleInstances || iBackupApp.SupportsMultipleObjectsPerInstance))
			{
				// Adding an instance needs multiple-instance support, a non-admin client, local
				// management enabled and an editable item.
				if(iBackupApp.SupportsMultipleInstances && !AppMonitor.getInstance().isAdminClient() && AppMonitor.getInstance().isLocalManagementEnabled() && mAppBackupItem.IsEditable)
				{
					String text = "Add "+AppBackupCommand.getAgentSettings(mAppBackupItem).mInstanceName; 
					mViewer.addCommand(DratavoIcons.Items.BackupOffsite, text, new EventHandler(addInstanceClick), true);
				}
			}
			else
			{
				// Authentication setup is offered unless the application uses trusted
				// authentication or needs none.
				if(!(iBackupApp.SupportedAuthenticationType == AuthenticationType.Trusted || 
					iBackupApp.SupportedAuthenticationType == AuthenticationType.AuthenticationNotRequired)) //needs authentication
				{
					mViewer.addCommand(DratavoIcons.Items.BackupOffsite, "Config Authentication", new EventHandler(configAuthClick), true);
				}
				if(!AppMonitor.getInstance().isAdminClient())
				{
					mViewer.addCommand(DratavoIcons.Items.BackupOffsite, "Restore Data", new EventHandler(restoreClick), true);
				}
			}
			// Interval and removal commands are added on every path.
			mViewer.addCommand(DratavoIcons.Items.BackupOffsite, "Backup Interval", new EventHandler(backupIntervalClick), true);
			mViewer.addCommand(DratavoIcons.Items.BackupOffsite, "Remove Server Application", new EventHandler(removeAppClick), true);
            return mViewer;
        }

        private void addInstanceClick(Object sender, EventArgs e)
        {
			// Uses the settings saved by the last getDetailControl call; they are null until the
			// panel has been built.
			AppBackupCommand.addServerInstanceBackup(mAppBackupItem, mAgentSettings);
        }
		private void configAuthClick(Object sender, EventArgs e)
		{
			AppBackupCommand.configAuth(mAppBackupItem, null);
		}
        private void backupIntervalClick(Object sender, EventArgs e)
        {
				AppBackupCommand.configSchedule(mAppBackupItem, null, null);
        }
        private void restoreClick(Object sender, EventArgs e)
        {
            AppBackupCommand.restoreBackupObject(null, mAppBackupItem);
        }
        private void removeAppClick(Object sender, EventArgs e)
        {
            // Removal names the local client from the current connection.
            AppBackupCommand.removeAppBackup(mAppBackupItem, DratavoConnectionManager.GetConnection().GetLocalClientName());
        }
        private void backupOffsiteClick(Object sender, EventArgs e)
        {
            AppBackupCommand.offsiteBackupSetting(mAppBackupItem);
        }
    }
    #endregion

    #region ServerInstanceListViewItem
    /// <summary>
    /// Instance row: shows the instance id and description and opens a ServerInstanceView.
    /// </summary>
    public class ServerInstanceListViewItem : ExplorerListViewItem
    {
        private ApplicationBackupItem mAppBackupItem;
        private BackupInstance mConfiguredInstance;
        private bool mBrowseState;
        public ServerInstanceListViewItem()
            : base()
        {
        }

        public void init(ApplicationBackupItem aAppBackupItem, BackupInstance aConfiguredInstance)
        {
            mAppBackupItem = aAppBackupItem;
            mConfiguredInstance = aConfiguredInstance;

            ForeColor = Color.Black;
            ImageIndex = ServerInstanceView.IMAGE_INDEX;
            SubItems.Clear();
            // Column one is the instance id and column two its description, matching the parent
            // view's two headers.
            SubItems[0].Text = mConfiguredInstance.ObName.Id;
            SubItems.Add(mConfiguredInstance.ObName.Description);
            IBackupServerApplication bdApp = (IBackupServerApplication)mAppBackupItem.BackupApplication;
            // Browsable only when the application allows multiple objects per instance; a null
            // application leaves it not browsable.
            if (bdApp != null && bdApp.SupportsMultipleObjectsPerInstance)
            {
                mBrowseState = true;
                return;
            }
            mBrowseState = false;
        }
        //
        override public bool isBrowsable()
        {
            return mBrowseState;
        }
        //
        override public ExplorerView getExplorerView(ExplorerView aParent)
        {
            ServerInstanceView aView = new ServerInstanceView(aParent);
            aView.init(mAppBackupItem, mConfiguredInstance);
            return aView;
        }
    }
    #endregion
    #region ServerInstanceView
    /// <summary>
    /// Instance-level view whose children are one row per backup object of the instance.
    /// </summary>
    public class ServerInstanceView : ExplorerView
    {
        public static int IMAGE_INDEX = 20;
        private ApplicationBackupItem mAppBackupItem;
        private BackupInstance mConfiguredInstance;
        public ServerInstanceView(ExplorerView aParent) : base(aParent)
        {
        }
        public void init(ApplicationBackupItem aAppItem, BackupInstance aBackupInstance)
        {
            mAppBackupItem = aAppItem;
            mConfiguredInstance = aBackupInstance;
        }
        public override string getPath()
        {
            // Appends the instance id to the parent's path, e.g. Server\Mail plus id INST1 gives
            // Server\Mail\INST1.
            return getParent().getPath() + ExplorerView.getPathDivider() + mConfiguredInstance.ObName.Id;
        }
        public override string getDetailPath()
        {
            return mConfiguredInstance.ObName.Id;
        }
        //
        public BackupInstance getConfiguredInstance()
        {
            return mConfiguredInstance;
        }
        //
        public ApplicationBackupItem getAppBackup()
        {
            return mAppBackupItem;
        }
        override public ColumnHeader[] getListColumns()
        {
            ColumnHeader[] headers = null;
            int counter = 0;
            // One Name column, matching the single text set on each object row.
            headers = new ColumnHeader[1];
            ColumnHeader header1 = new ColumnHeader();
            header1.Text = "Name";
            header1.TextAlign = HorizontalAlignment.Left;
            header1.Width = 300;
            headers[counter] = header1; counter++;

            return headers;
        }
        //
        override public ExplorerListViewItem[] getChildren(IconList aIconList)
        {
            ArrayList childList = new ArrayList();
            try
            {
                // Objects are listed in array order.
                for (int i = 0; i < mConfiguredInstance.Objects.Length; i++)
                {
                    BackupObject configuredObject = mConfiguredInstance.Objects[i];
                    ServerObjectListViewItem newChild = new ServerObjectListViewItem();
                    // Each object row also gets the item and instance so its view can reach both.
                    newChild.init(this.mAppBackupItem, mConfiguredInstance, configuredObject);
                    childList.Add(newChild);
                }
                return (ExplorerListViewItem[])childList.ToArray(typeof(ExplorerListViewItem));
            }
            catch (Exception e)
            {
                // An exception, such as a null Objects array, is logged and null is returned
                // instead of a partial list.
                AppMonitor.getInstance().logException(e);
            }
            return null;
        }
        //
        public override bool update(byte aMessage, Object aHint)
        {
            // APPLICATIONS_CHANGED and SERVER_INSTANCE_REMOVED both call for a refresh;
            // SERVER_INSTANCE_REMOVED also means the instance is gone, see exists.
            switch (aMessage)
            {
                case AppMonitor.APPLICATIONS_CHANGED: return true;
                case AppMonitor.SERVER_INSTANCE_REMOVED: return true;
                default: return false;
            }
        }
        //
        public override bool exists(byte aMessage, Object aHint)
        {
            if (AppMonitor.SERVER_INSTANCE_REMOVED == aMessage)
                return false;
            // Every other message leaves the view in place.
            return true;
        }
        //
        override public Control getDetailControl()
        {
            mViewer.newInit(DratavoIcons.Items.ApplicationBackupTitle, this.mAppBackupItem.Description, ServerAppBackupView.INFO, "");
			// Settings are fetched here only for the command labels; this view keeps no copy.
			AgentSetting mAgentSettings = AppBackupCommand.getAgentSettings(mAppBackupItem);
				// Remove is always offered, labelled with the instance name from the agent
				// settings.
				mViewer.addCommand(DratavoIcons.Items.BackupOffsite, "Remove "+mAgentSettings.mInstanceName, new EventHandler(removeInstanceClick), true);
				IBackupServerApplication iBackupApp = (IBackupServerApplication)mAppBackupItem.BackupApplication;
				// Authentication setup is offered unless authentication is trusted or not
				// required.
				if(iBackupApp.SupportedAuthenticationType != AuthenticationType.Trusted && iBackupApp.SupportedAuthenticationType != AuthenticationType.AuthenticationNotRequired)
				{
					mViewer.addCommand(DratavoIcons.Items.BackupOffsite, "Configure Authentication", new EventHandler(configAuthClick), true);
				}
				// Adding objects needs multiple objects per instance and a non-admin client.
				if(iBackupApp != null && iBackupApp.SupportsMultipleObjectsPerInstance)
				{
					if(!AppMonitor.getInstance().isAdminClient())
					{
						mViewer.addCommand(DratavoIcons.Items.BackupOffsite, "Add "+mAgentSettings.mObjectName, new EventHandler(addItemsClick), true);
					}
				}
            return mViewer;
        }
        private void addItemsClick(Object sender, EventArgs e)
        {
			// Adds objects to the instance this view was initialised with.
			AppBackupCommand.addObjects(mAppBackupItem, mConfiguredInstance);
        }
		private void configAuthClick(Object sender, EventArgs e)
		{
			AppBackupCommand.configAuth(mAppBackupItem, mConfiguredInstance);
		}
		private void backupIntervalClick(Object sender, EventArgs e)
        {
			AppBackupCommand.configSchedule(mAppBackupItem, mConfiguredInstance, null);
        }
		private void removeInstanceClick(Object sender, EventArgs e)
		{
			AppBackupCommand.removeInstance(DratavoConnectionManager.GetConnection().GetLocalClientName(), mAppBackupItem, mConfiguredInstance);
		}
    }
    #endregion
    #region ServerObjectListViewItem
    /// <summary>
    /// Leaf row for one backup object, showing its id; it is never browsable but still opens a
    /// ServerObjectView for details.
    /// </summary>
    public class ServerObjectListViewItem : ExplorerListViewItem
    {
        private ApplicationBackupItem mAppBackupItem;
        private BackupObject mBackupObject;
        private BackupInstance mConfiguredInstance;
        public ServerObjectListViewItem()
            : base()
        {
        }
        public void init(ApplicationBackupItem aAppBackupItem, BackupInstance aConfiguredInstance, BackupObject aBackupObject)
        {
            mAppBackupItem = aAppBackupItem;
            mConfiguredInstance = aConfiguredInstance;
            mBackupObject = aBackupObject;

            ForeColor = Color.Black;
            ImageIndex = ServerObjectView.IMAGE_INDEX;
            SubItems.Clear();
            SubItems[0].Text = mBackupObject.ObName.Id;
        }
        //
        override public bool isBrowsable()
        {
            return false;
        }
        //
        override public ExplorerView getExplorerView(ExplorerView aParent)
        {
            ServerObjectView aView = new ServerObjectView(aParent);
            aView.init(mAppBackupItem, mConfiguredInstance, mBackupObject);
            return aView;
        }
    }
    #endregion
    #region ServerObjectView
    /// <summary>
    /// Leaf view for one backup object; it lists no children and offers interval, restore and
    /// remove commands.
    /// </summary>
    public class ServerObjectView : ExplorerView
    {
        public static int IMAGE_INDEX = 21;
        private ApplicationBackupItem mAppBackupItem;
        private BackupInstance mConfiguredInstance;
        private BackupObject mBackupObject;
        public ServerObjectView(ExplorerView aParent) : base(aParent)
        {
        }
        public void init(ApplicationBackupItem aAppItem, BackupInstance aBackupInstance, BackupObject aBackupObject)
        {
            mAppBackupItem = aAppItem;
            mConfiguredInstance = aBackupInstance;
            mBackupObject = aBackupObject;
        }
        //
        public override string getDetailPath()
        {
            // Detail text is the object id in upper case.
            return mBackupObject.ObName.Id.ToUpper();
        }
        //
        public BackupInstance getConfiguredInstance()
        {
            return mConfiguredInstance;
        }
        //
        public ApplicationBackupItem getAppBackup()
        {
            return mAppBackupItem;
        }
        //
        public BackupObject getBackupObject()
        {
            return mBackupObject;
        }
		//
        override public Control getDetailControl()
        {
            mViewer.newInit(DratavoIcons.Items.ApplicationBackupTitle, this.mAppBackupItem.Description, ServerAppBackupView.INFO, "");
            // The agent settings supply the object name used in the restore and remove labels.
            AgentSetting mAgentSettings = AppBackupCommand.getAgentSettings(mAppBackupItem);
            mViewer.addCommand(DratavoIcons.Items.BackupOffsite, "Configure Backup Interval", new EventHandler(configureBackupClick), true);
			// Restore is offered only outside the admin client; interval and remove are always
			// offered.
			if(!AppMonitor.getInstance().isAdminClient())
			{
				mViewer.addCommand(DratavoIcons.Items.BackupOffsite, "Restore "+mAgentSettings.mObjectName, new EventHandler(restoreObjectClick), true);
			}
			mViewer.addCommand(DratavoIcons.Items.BackupOffsite, "Remove "+mAgentSettings.mObjectName, new EventHandler(removeObjectClick), true);
            return mViewer;
        }
        //
        private void removeObjectClick(Object sender, EventArgs e)
        {
            // Removal identifies the object by the local client name plus the item, instance and
            // object.
            AppBackupCommand.removeObject(DratavoConnectionManager.GetConnection().GetLocalClientName(), mAppBackupItem, this.mConfiguredInstance, mBackupObject);
        }
        private void configureBackupClick(Object sender, EventArgs e)
        {
            // Scheduling is scoped to this object by passing the item, instance and object
            // together.
            AppBackupCommand.configSchedule(this.mAppBackupItem, this.mConfiguredInstance, this.mBackupObject);
        }
        private void restoreObjectClick(Object sender, EventArgs e)
        {
            // Restores by name: the instance and object ObName values identify what to bring back.
            AppBackupCommand.restoreBackupObject(null, this.mAppBackupItem, this.mConfiguredInstance.ObName, this.mBackupObject.ObName);
        }
    }
    #endregion
}
