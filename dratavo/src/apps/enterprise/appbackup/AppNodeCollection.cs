/*
 * Builds and shows a tree of application backups, grouped as application, client (owner), instance
 * and object, and merges data from three sources per client: the applications configured for that
 * client, the folders under the server backup root, and the client's root backup directories.
 * LoadData rebuilds everything, while UpdateDataForClient refreshes a single client. Both seed
 * five fixed application nodes first, merge each source into them by keyed lookups so repeated
 * data is not duplicated, load backup data into the object nodes, and then drop applications left
 * with no owner. The result is drawn into a TreeView or ListView. The collection raises
 * TreeDataChanged when the user adds an application.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Threading;

using dratavo.arch.lang;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.app.ui;

namespace dratavo.apps.enterprise.appbackup
{
	public class AppNodeCollection : CollectionBase, IAppBackupNodeCollection
	{
		#region Globals

		/// <summary>
		/// An empty name means all clients: SingleClient is then false and LoadData walks every
		/// client the server reports.
		/// </summary>
		protected string _clientName = string.Empty;
		/// <summary>
		/// LoadData resets this to false when it starts.
		/// </summary>
		protected bool _loadDataCancelled = false;

		#endregion Globals

		#region Constructors

		public AppNodeCollection() {	}

		public AppNodeCollection(string clientName)
		{
			_clientName = clientName;
		}

		#endregion Constructors

		#region Properties

		public string ClientName
		{
			get { return _clientName;}
			set { _clientName = value;}
		}

		public bool LoadDataCancelled
		{
			get { return _loadDataCancelled;}
			set { _loadDataCancelled = value;}
		}

		public bool SingleClient
		{
			get { return _clientName != string.Empty; }
		}

		public bool LocalClient
		{
			// True only for a single-client view whose shared connection is not impersonating
			// another client. This gates the Add Application menu item and toolbar button.
			get { return SingleClient && DratavoConnectionManager.GetConnection().IsImpersonated() == false; }
		}

		#endregion Properties

		#region Accessors

		public AppNode this[int index]
		{
			get { return ((AppNode)(this.List[index]));	}
			set { this.List[index] = value;	}
		}

		/// <summary>
		/// Linear search by Id that returns the first match, or null when none matches.
		/// AddApplications relies on the null to avoid adding a second node with the same id.
		/// </summary>
		public AppNode this[string id]
		{
			get 
			{
				foreach (AppNode appNode in this.List)
				{
					if (appNode.Id == id)
					{
						return appNode;
					}
				}
				return null;
			}
		}


		public int Add(AppNode appNode)
		{
			// Sets the back-reference before the node enters the list, so the node can reach this
			// collection.
			appNode.AppNodes = this;
			return List.Add(appNode);
		}

		public int IndexOf(AppNode appNode)
		{
			return List.IndexOf(appNode);
		}

		public void Insert(int index, AppNode appNode)
		{
			List.Insert(index, appNode);
		}

		public void Remove(AppNode appNode)
		{
			List.Remove(appNode);
		}

		public bool Contains(AppNode appNode)
		{
			return List.Contains(appNode);
		}

		#endregion Accessors

		#region Delegates/Events

		public delegate void TreeDataChangedEventHandler(object sender, TreeDataChangedEventArgs e);
		/// <summary>
		/// Raised only through RaiseTreeDataChanged, carrying the client name, the application id
		/// and whether the change is an addition.
		/// </summary>
		public event TreeDataChangedEventHandler TreeDataChanged;

		#endregion Delegates/Events

		#region Functionality

		/// <summary>
		/// Full rebuild. Any exception is logged and swallowed, the connection is closed in the
		/// finally block, and empty applications are pruned afterwards. Cancellation is polled,
		/// never awaited, so a cancelled load leaves a partial tree that is still pruned.
		/// </summary>
		public void LoadData(ManualResetEvent cancelOperation)
		{
			LoadDataCancelled = false;
			// Clearing and re-seeding means every load starts from the same five application
			// nodes.
			List.Clear();
			AddApplications();


			DratavoClientConnection connection = null;
			try
			{
				connection = DratavoConnectionManager.OpenConnection();

				if (SingleClient)
				{
					LoadDataForClient(connection, _clientName, cancelOperation);
				}
				else
				{
					Dratavo.CDPClientCore.DratavoClient[] clients = connection.GetClientInfo();
					foreach (Dratavo.CDPClientCore.DratavoClient client in clients)
					{
						LoadDataForClient(connection, client.Name, cancelOperation);

						// WaitOne(0, false) checks the event without blocking. Once it is set, the
						// remaining clients are skipped, but LoadBackupData still runs and checks
						// the event again.
						if (cancelOperation.WaitOne(0, false))
							break;
					}
				}

				// Runs after every client has been merged, so the object nodes it fills already
				// exist.
				LoadBackupData(connection, cancelOperation);
			}
			catch (Exception e)
			{
				AppMonitor.getInstance().logException (e);
			}
			finally
			{
				DratavoConnectionManager.CloseConnection(connection);
			}

			// Also runs after a logged exception, so seeded applications that never got an owner
			// are dropped.
			RemoveEmptyApps();
		}

		/// <summary>
		/// Incremental refresh for one client. Adding re-seeds any fixed application that pruning
		/// removed earlier. Removing detaches the client from the matching application, or from
		/// every application when appId is empty. The client's data is then merged again.
		/// </summary>
		public void UpdateDataForClient(string clientName, string appId, bool adding)
		{
			if (adding)
			{
				AddApplications();
			}
			else
			{
				foreach (AppNode appNode in this)
				{
					if (appNode.Id == appId || appId == string.Empty)
					{
						appNode.RemoveOwner(clientName);
					}
				}
			}
			
			DratavoClientConnection connection = DratavoConnectionManager.GetConnection ();

			// Each call gets a new ManualResetEvent that is never set, so these reloads cannot be
			// cancelled. Only the configured applications are filtered by appId; the server and
			// client sources reload all of this client's applications.
			GetConfigAppsForClient(connection, clientName, appId, new ManualResetEvent(false));
			GetServerAppsForClient(connection, clientName, new ManualResetEvent (false));
			GetClientAppsForClient(connection, clientName, new ManualResetEvent (false));
			LoadBackupDataForAppOwner(connection, appId, clientName, new ManualResetEvent (false));

			DratavoConnectionManager.CloseConnection (connection);
			RemoveEmptyApps();
		}

		/// <summary>
		/// Adds three ServerApp and two ClientApp nodes, each only if no node with that id exists.
		/// The names are localized, with an English fallback.
		/// </summary>
		private void AddApplications()
		{
			CDPLang cdpLang = CDPLang.GetCDPLang();

			if (this[Dratavo.CDPClientCore.ApplicationBackupItem.MSSQL] == null)
			{
				Add(new ServerApp(cdpLang.GetString("T1163", "Microsoft SQL Server"), Dratavo.CDPClientCore.ApplicationBackupItem.MSSQL));
			}
			if (this[Dratavo.CDPClientCore.ApplicationBackupItem.MSExchange] == null)
			{
				Add(new ServerApp(cdpLang.GetString("T1164", "Microsoft Exchange"), Dratavo.CDPClientCore.ApplicationBackupItem.MSExchange));
			}
			if (this[Dratavo.CDPClientCore.ApplicationBackupItem.MSADS] == null)
			{
				Add(new ServerApp(cdpLang.GetString("T1165", "Microsoft Active Directory"), Dratavo.CDPClientCore.ApplicationBackupItem.MSADS));
			}
			if (this[Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlook] == null)
			{
				Add(new ClientApp(cdpLang.GetString("T1166", "Microsoft Outlook"), Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlook));
			}
			if (this[Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlookExpress] == null)
			{
				Add(new ClientApp(cdpLang.GetString("T1167", "Microsoft Outlook Express"), Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlookExpress));
			}
		}

		/// <summary>
		/// Merge order is configured applications, then server folders, then client directories.
		/// Each step impersonates the client itself.
		/// </summary>
		private void LoadDataForClient(DratavoClientConnection connection, string clientName, ManualResetEvent cancelOperation)
		{
			GetConfigAppsForClient(connection, clientName, cancelOperation);
			GetServerAppsForClient(connection, clientName, cancelOperation);
			GetClientAppsForClient(connection, clientName, cancelOperation);
		}

		// For some reason we are finding empty apps
		private void RemoveEmptyApps()
		{
			// Restarts the scan from index 0 after each removal, because RemoveAt shifts the later
			// nodes down. The loop ends when the last index is reached with owners present, or
			// when the list empties. Example: owner counts [2,0,1]: index 1 is removed, leaving
			// [2,1]; the rescan reaches index 1 = Count-1 and stops.
			bool appsEmpty = (Count == 0);
			while (!appsEmpty)
			{
				for (int i = 0; i < Count; i++)
				{
					AppNode appNode = this[i];

					if (appNode.Owners.Count == 0)
					{
						// The node is disposed before removal, while index i still refers to it.
						this[i].Dispose();
						RemoveAt(i);

						appsEmpty = (Count == 0);
						break;
					}
					else if (i == Count-1)
					{
						appsEmpty = true;
					}
				}
			}
		}

		private void GetConfigAppsForClient(DratavoClientConnection connection, string clientName, ManualResetEvent cancelOperation)
		{
			// An empty appId acts as a wildcard that accepts every configured application.
			GetConfigAppsForClient(connection, clientName, string.Empty, cancelOperation);
		}

		private void GetConfigAppsForClient(DratavoClientConnection connection, string clientName, string appId, ManualResetEvent cancelOperation)
		{
			// Impersonation makes GetClientApplications return this client's configured
			// applications.
			connection.ImpersonateClient(clientName);

			Dratavo.CDPClientCore.ApplicationBackupItem[] appBackupItems = connection.GetClientApplications();

			foreach (Dratavo.CDPClientCore.ApplicationBackupItem appBackupItem in appBackupItems)
			{
				if (appBackupItem.Id == appId || appId == string.Empty)
				{
					GetConfigAppsForAppClient(appBackupItem, clientName, cancelOperation);
				}
			}
		}

		/// <summary>
		/// Items whose id has no seeded node are ignored. The owner is created on first sight and
		/// takes its item and flags then; an owner that already exists keeps the values it had.
		/// Instances and objects from ServerBackup data are keyed by ObName.Id, so a repeated merge
		/// finds the existing nodes instead of adding copies.
		/// </summary>
		private void GetConfigAppsForAppClient(Dratavo.CDPClientCore.ApplicationBackupItem appBackupItem, string clientName, ManualResetEvent cancelOperation)
		{
			AppNode appNode = null;
			OwnerNode ownerNode = null;

			appNode = this[appBackupItem.Id];
			if (appNode != null)
			{
				if (appNode.Description == string.Empty)
				{
					// The description is filled only while it is empty, so the first source that
					// supplies one wins.
					appNode.Description = appBackupItem.Description;
				}
	
				ownerNode = appNode.Owners[clientName];
				if (ownerNode == null)
				{
					ownerNode = new OwnerNode(clientName, appNode);
					ownerNode.AppBackupItem = appBackupItem;
					ownerNode.IsClientBased = appBackupItem.IsClientBased;
					ownerNode.IsPolicyBased = appBackupItem.IsPolicyBased;
					appNode.Owners.Add(ownerNode);
				}

				// This is the structure we get back from the server
				if (appBackupItem.ApplicationData != null && appBackupItem.ApplicationData is Dratavo.CDPClientCore.Application.ServerBackup)
				{
					Dratavo.CDPClientCore.Application.ServerBackup serverBackup = (Dratavo.CDPClientCore.Application.ServerBackup)appBackupItem.ApplicationData;

					foreach (Dratavo.CDPClientCore.Application.BackupInstance backupInstance in serverBackup.Instances)
					{
						InstanceNode instanceNode = ownerNode.Instances[backupInstance.ObName.Id];
						if (instanceNode == null)
						{
							instanceNode = new InstanceNode(backupInstance.ObName.Id, ownerNode);
							instanceNode.Path = backupInstance.ObName.Name;
							instanceNode.BackupInstance = backupInstance;
							ownerNode.Instances.Add(instanceNode);
						}

						foreach (Dratavo.CDPClientCore.Application.BackupObject backupObject in backupInstance.Objects)
						{
							ObjectNode objectNode = instanceNode.ObjectNodes[backupObject.ObName.Id];
							if (objectNode == null)
							{
								objectNode = new ObjectNode(backupObject.ObName.Id, instanceNode);
								objectNode.BackupObject = backupObject;
								instanceNode.ObjectNodes.Add(objectNode);
							}
						}
								
						// Checked after each instance. Returning here leaves the instances and
						// objects merged so far in place.
						if (cancelOperation.WaitOne(0, false))
							return;
					}
				}
			}

			return;
		}


		/// <summary>
		/// Each subfolder of the server backup root is treated as an application id, and folders
		/// that match no app node are skipped. For example, the instances of an application live
		/// under the root plus its id, and each instance folder holds one folder per object.
		/// </summary>
		private void GetServerAppsForClient(DratavoClientConnection connection, string clientName, ManualResetEvent cancelOperation)
		{
			connection.ImpersonateClient(clientName);

			Dratavo.CDPClientCore.BackupFolderInfo backupFolderInfo = connection.GetFolder(clientName, Dratavo.CDPClientCore.ApplicationBackupItem.ServerBackupPathRoot);
			// Each folder name is mapped to an application item. Unknown names can map to null,
			// which the loop below skips.
			Dratavo.CDPClientCore.ApplicationBackupItem[] appBackupItems = new Dratavo.CDPClientCore.ApplicationBackupItem[backupFolderInfo.Folders.Length];
			for (int i = 0; i < appBackupItems.Length; i++)
			{
				appBackupItems[i] = Dratavo.CDPClientCore.ApplicationBackupItem.getApplicationBackupItem(backupFolderInfo.Folders[i].Name);
			}

			foreach (Dratavo.CDPClientCore.ApplicationBackupItem appBackupItem in appBackupItems)
			{
				AppNode appNode = appBackupItem == null ? null : this[appBackupItem.Id];
				if (appNode == null)
					continue;
				if (appNode.Description == string.Empty)
				{
					appNode.Description = appBackupItem.Description;
				}

				OwnerNode ownerNode = appNode.Owners[clientName];
				if (ownerNode == null)
				{
					ownerNode = new OwnerNode(clientName, appNode);
					ownerNode.AppBackupItem = appBackupItem;
					appNode.Owners.Add(ownerNode);
				}

				// The root and the id are joined directly, with no separator inserted between
				// them.
				string appPath = Dratavo.CDPClientCore.ApplicationBackupItem.ServerBackupPathRoot + appBackupItem.Id;
				Dratavo.CDPClientCore.BackupFolderInfo appFolderInfo = connection.GetFolder(clientName, appPath);
				Dratavo.CDPClientCore.BackupFolderInfo[] instanceFolderInfos = appFolderInfo.Folders;

				foreach (Dratavo.CDPClientCore.BackupFolderInfo instanceFolderInfo in instanceFolderInfos)
				{
					InstanceNode instanceNode = ownerNode.Instances[instanceFolderInfo.Name];
					if (instanceNode == null)
					{
						instanceNode = new InstanceNode(instanceFolderInfo.Name, ownerNode);
						ownerNode.Instances.Add(instanceNode);
					}

					// If this is exchange, we want to skip this step
					if (appBackupItem.Id != Dratavo.CDPClientCore.ApplicationBackupItem.MSExchange)
					{
						// This step is skipped for Exchange, so Exchange gets instance nodes but
						// no object nodes from the server folders.
						string instancePath = appPath + System.IO.Path.DirectorySeparatorChar + instanceFolderInfo.Name;
						Dratavo.CDPClientCore.BackupFolderInfo objectFolderInfo = connection.GetFolder(clientName, instancePath);

						foreach (Dratavo.CDPClientCore.BackupFolderInfo objectInfo in objectFolderInfo.Folders)
						{
							ObjectNode objectNode = instanceNode.ObjectNodes[objectInfo.Name];
							if (objectNode == null)
							{
								objectNode = new ObjectNode(objectInfo.Name, instanceNode);
								instanceNode.ObjectNodes.Add(objectNode);
							}

							// The cancel check is spread across levels: this break stops the
							// objects, the next stops the instances, and the one after returns out
							// of the applications.
							if (cancelOperation.WaitOne(0, false))
								break;
						}
						if (cancelOperation.WaitOne(0, false))
							break;
					}
				}

				if (cancelOperation.WaitOne(0, false))
					return;
			}
	
			return;
		}

		/// <summary>
		/// Lists the client's root backup directories. Entries are skipped when their AppId is
		/// unknown, when the application is a server application (the empty branch), or when it is
		/// a file-system data backup. Only the remaining entries reach AddClientBackup.
		/// </summary>
		private void GetClientAppsForClient(DratavoClientConnection connection, string clientName, ManualResetEvent cancelOperation)
		{
			connection.ImpersonateClient(clientName);

			BackupDir[] backupDirs = connection.GetRootDirectories(true, false, false);

			foreach (BackupDir backupDir in backupDirs)
			{
				Dratavo.CDPClientCore.ApplicationBackupItem appBackupItem = Dratavo.CDPClientCore.ApplicationBackupItem.getApplicationBackupItem(backupDir.AppId);

				if (appBackupItem != null)
				{
					if (appBackupItem.BackupApplication is Dratavo.CDPClientCore.Application.IBackupServerApplication)
					{
					}
					else 
					{
						if (appBackupItem.BackupApplication.IsFileSystemDataBackup == false)
						{
							AddClientBackup(appBackupItem, clientName, backupDir);

							if (cancelOperation.WaitOne(0, false))
								return;
						}
					}
				}
			}

			return;
		}


		/// <summary>
		/// The instance is keyed by the directory path. A BackupFile becomes an object keyed by its
		/// file name and marked file-based. Any other directory becomes an object marked
		/// folder-based that keeps its BackupDir. That object's key is the path, or a converted
		/// name for Outlook Express, so for other applications the instance and object share the
		/// same path key.
		/// </summary>
		private void AddClientBackup(Dratavo.CDPClientCore.ApplicationBackupItem appBackupItem, string clientName, BackupDir backupDir)
		{
			AppNode appNode = null;
			OwnerNode ownerNode = null;
			InstanceNode instanceNode = null;
			ObjectNode objectNode = null;

			appNode = this[appBackupItem.Id];
			if (appNode.Description == string.Empty)
			{
				appNode.Description = appBackupItem.Description;
			}
			
			ownerNode = appNode.Owners[clientName];
			if (ownerNode == null)
			{
				ownerNode = new OwnerNode(clientName, appNode);
				ownerNode.AppBackupItem = appBackupItem;
				appNode.Owners.Add(ownerNode);
			}

			instanceNode = ownerNode.Instances[backupDir.Path];
			if (instanceNode == null)
			{
				instanceNode = new InstanceNode(backupDir.Path, ownerNode);
				instanceNode.Path = backupDir.Path;
				ownerNode.Instances.Add(instanceNode);
			}

			// is this a file
			if (backupDir is BackupFile)
			{
				BackupFile backupFile = (BackupFile)backupDir;

				objectNode = instanceNode.ObjectNodes[backupFile.Name];
				if (objectNode == null)
				{
					objectNode = new ObjectNode(backupFile.Name, instanceNode);
					instanceNode.ObjectNodes.Add(objectNode);
				}

				objectNode.IsFileBased = true;
			}
			else
			{
				string objectDisplayName = string.Empty;

				if (appBackupItem.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlookExpress)
				{
					// For Outlook Express, the path is turned into a display name that becomes the
					// object's key, so paths that convert to the same name share one node.
					objectDisplayName = ObjectNode.MSOutlookExpressPathToName(backupDir.Path);
				}
				else
					objectDisplayName = backupDir.Path;

				objectNode = instanceNode.ObjectNodes[objectDisplayName];
				if (objectNode == null)
				{
					objectNode = new ObjectNode(objectDisplayName, instanceNode);
					instanceNode.ObjectNodes.Add(objectNode);
				}

				objectNode.IsFolderBased = true;
				objectNode.BackupDir = backupDir;
			}
		}

		private void LoadBackupData(DratavoClientConnection connection, ManualResetEvent cancelOperation)
		{
			// Empty app id and client name match every application and every owner.
			LoadBackupDataForAppOwner(connection, string.Empty, string.Empty, cancelOperation);
		}

		/// <summary>
		/// Calls LoadBackupData on each object under the matching applications and owners, where an
		/// empty string matches everything. When cancellation is seen, the break cascades out of
		/// all four loops.
		/// </summary>
		private void LoadBackupDataForAppOwner(DratavoClientConnection connection, string appId, string clientName, ManualResetEvent cancelOperation)
		{
			foreach (AppNode appNode in this)
			{
				if (appId == string.Empty || appNode.Id == appId)
				{
					foreach(OwnerNode ownerNode in appNode.Owners)
					{
						if (clientName == string.Empty || ownerNode.Name == clientName)
						{
							foreach (InstanceNode instanceNode in ownerNode.Instances)
							{
								foreach (ObjectNode objectNode in instanceNode.ObjectNodes)
								{
									objectNode.LoadBackupData(connection, cancelOperation);

									if (cancelOperation.WaitOne(0, false))
										break;
								}
								if (cancelOperation.WaitOne(0, false))
									break;
							}
						}

						if (cancelOperation.WaitOne(0, false))
							break;
					}
				}
				if (cancelOperation.WaitOne(0, false))
					break;
			}
		}

		/// <summary>
		/// The tag is split on AppBackup.TagSeparator, and the number of parts picks the depth: 1
		/// gives an application, 2 an owner, 3 an instance and 4 an object. Example: application
		/// id, separator, client name gives that application's Owners entry for the client. Any
		/// other count returns null.
		/// </summary>
		public IAppBackupNode GetBackupItem(string tag)
		{
			string[] tags = tag.Split(AppBackup.TagSeparator);
			IAppBackupNode appBackupNode = null;

			switch (tags.Length)
			{
				case 1:
					appBackupNode = this[tags[0]];
					break;
				case 2:
					appBackupNode = this[tags[0]].Owners[tags[1]];
					break;
				case 3:
					appBackupNode = this[tags[0]].Owners[tags[1]].Instances[tags[2]];
					break;
				case 4:
					appBackupNode = this[tags[0]].Owners[tags[1]].Instances[tags[2]].ObjectNodes[tags[3]];
					break;
			}

			return appBackupNode;
		}

		public string AttrName
		{
			get { return CDPLang.GetCDPLang().GetString("T1011", "Applications"); }
		}

		public long Size
		{
			get
			{
				// Sums the application sizes, so an empty collection reports 0.
				long size = 0;
				foreach (AppNode appNode in this)
				{
					size += appNode.Size;
				}
				return size;
			}
		}

		public long SizeOnDisk
		{
			get 
			{
				long size = 0;
				foreach (AppNode appNode in this)
				{
					size += appNode.SizeOnDisk;
				}
				return size;
			}
		}

		/// <summary>
		/// Shows a single Category row when the category node is a server or a client application.
		/// For any other node the list is only cleared.
		/// </summary>
		public void DisplayAttributes (ListView listView, AppNode appNodeCategory)
		{
			ArrayList list = new ArrayList ();
			if (appNodeCategory is IServerApp)
			{
				list.Add (new DictionaryEntry (CDPLang.GetCDPLang().GetString("T1168", "Category"), AppBackup.GetServerAppsTitle()));
			}
			else if (appNodeCategory is IClientApp)
			{
				list.Add (new DictionaryEntry (CDPLang.GetCDPLang().GetString("T1168", "Category"), AppBackup.GetClientAppsTitle()));
			}

			listView.Items.Clear ();
			foreach (DictionaryEntry attribute in list)
			{
				ListViewItem item = new ListViewItem (new string[]{attribute.Key.ToString(), attribute.Value.ToString()});
				listView.Items.Add (item);
			}
		}

		public void DisplayContents (ListView listView)
		{
			// ListView.Clear removes both the items and the columns.
			listView.Clear ();
		}

		public void DisplayContents (ListView listView, AppNode appNodeCategory)
		{
			// Columns are created only when the view has none, so repeated calls do not duplicate
			// them.
			if (listView.Columns.Count == 0)
			{
				listView.Columns.Add(CDPLang.GetCDPLang().GetString("T1162", "Application"), 150, HorizontalAlignment.Left);
				listView.Columns.Add(CDPLang.GetCDPLang().GetString("T1051", "Size"), 100, HorizontalAlignment.Right);
				listView.Columns.Add(CDPLang.GetCDPLang().GetString("T1382", "Size on Disk"), 100, HorizontalAlignment.Right);
			}

			foreach (AppNode node in List)
			{
				// && binds tighter than ||, so a row is added only when the node and the category
				// are both server applications or both client applications.
				if (appNodeCategory is IServerApp && node is IServerApp || appNodeCategory is IClientApp && node is IClientApp)
				{
					ListViewItem item = new ListViewItem(new string[]{node.Name, node.SizeDisplay, node.SizeOnDiskDisplay}, node.ImageIndex);
					listView.Items.Add (item);
				}
			}
		}

		/// <summary>
		/// Expects root node 0 to hold client applications and root node 1 to hold server
		/// applications, and clears their children before rebuilding. When a level's DisplayInTree
		/// is false, its children attach to the nearest shown ancestor. Example: with owners hidden
		/// and instances shown, the instance nodes go directly under the application node.
		/// BeginUpdate/EndUpdate suppress redrawing while nodes are added.
		/// </summary>
		public void FillTree (TreeView treeView)
		{
			treeView.BeginUpdate ();

			foreach (TreeNode node in treeView.Nodes)
			{
				node.Nodes.Clear ();
			}

			foreach (AppNode appNode in this)
			{
				TreeNode appTreeNode = appNode.ToTreeNode();

				if (appNode is IServerApp)
				{
					treeView.Nodes[1].Nodes.Add (appTreeNode);
				}
				else
				{
					treeView.Nodes[0].Nodes.Add (appTreeNode);
				}

				foreach (OwnerNode ownerNode in appNode.Owners)
				{
					// The flag belongs to the Owners collection, so it is the same for every owner
					// of this application.
					if (appNode.Owners.DisplayInTree)
					{
						TreeNode ownerTreeNode = ownerNode.ToTreeNode ();
						appTreeNode.Nodes.Add (ownerTreeNode);

						foreach (InstanceNode instanceNode in ownerNode.Instances)
						{
							if (ownerNode.Instances.DisplayInTree)
							{
								TreeNode instanceTreeNode = instanceNode.ToTreeNode();
								ownerTreeNode.Nodes.Add (instanceTreeNode);
								if (instanceNode.ObjectNodes.DisplayInTree)
								{
									foreach (ObjectNode objectNode in instanceNode.ObjectNodes)
									{
										TreeNode objectTreeNode = objectNode.ToTreeNode();
										instanceTreeNode.Nodes.Add (objectTreeNode);
									}
								}
							}
							else
							{
								if (instanceNode.ObjectNodes.DisplayInTree)
								{
									foreach (ObjectNode objectNode in instanceNode.ObjectNodes)
									{
										TreeNode objectTreeNode = objectNode.ToTreeNode();
										ownerTreeNode.Nodes.Add (objectTreeNode);
									}
								}
							}
						}
					}
					else
					{
						foreach (InstanceNode instanceNode in ownerNode.Instances)
						{
							if (ownerNode.Instances.DisplayInTree)
							{
								TreeNode instanceTreeNode = instanceNode.ToTreeNode();
								appTreeNode.Nodes.Add (instanceTreeNode);
								
								if (instanceNode.ObjectNodes.DisplayInTree)
								{
									foreach (ObjectNode objectNode in instanceNode.ObjectNodes)
									{
										TreeNode objectTreeNode = objectNode.ToTreeNode();
										instanceTreeNode.Nodes.Add (objectTreeNode);
									}
								}
							}
							else
							{
								if (instanceNode.ObjectNodes.DisplayInTree)
								{
									foreach (ObjectNode objectNode in instanceNode.ObjectNodes)
									{
										TreeNode objectTreeNode = objectNode.ToTreeNode();
										appTreeNode.Nodes.Add (objectTreeNode);
									}
								}
							}
						}

					}
				}
			}

			treeView.EndUpdate ();
		}

		private int IndexOfNode (TreeNodeCollection nodes, string value)
		{
			// Compares each node's Tag text with the value and returns that node's index, or -1
			// when none matches.
			foreach (TreeNode node in nodes)
			{
				if (node.Tag.ToString() == value)
				{
					return nodes.IndexOf (node);
				}
			}
			return -1;
		}

		public void AddContextMenuItems(ContextMenu menu)
		{
			// The menu is cleared first, so a view that is not local ends up with an empty menu.
			menu.MenuItems.Clear();

			if (LocalClient)
			{
				menu.MenuItems.Add(CDPLang.GetCDPLang().GetString("T1032", "Add Application"), new System.EventHandler(AddApplication));
			}
		}

		public void AddToolBarButtons(ToolBar toolBar)
		{
			toolBar.Buttons.Clear();

			if (LocalClient)
			{
				ToolBarButton toolBarButton = new ToolBarButton(CDPLang.GetCDPLang().GetString("T1032", "Add Application"));
				// ToolBarButton has no click event of its own, so the handler is kept in Tag.
				toolBarButton.Tag = new System.EventHandler(AddApplication);
				toolBarButton.ToolTipText = string.Empty;
				toolBarButton.ImageIndex = (int)AppBackupImageIndex.Add;
				toolBar.Buttons.Add(toolBarButton);
			}
		}

		public void AddApplication(System.Object sender, System.EventArgs e)
		{
			AppBackupCommand.addAppBackup();
			// Reports an addition for this view's client, with an empty application id.
			RaiseTreeDataChanged(ClientName, string.Empty, true);
		}

		public void RaiseTreeDataChanged(string clientName, string appId, bool adding)
		{
			// The null check skips raising the event when nothing has subscribed.
			if (TreeDataChanged != null)
			{
				TreeDataChanged(this, new TreeDataChangedEventArgs(clientName, appId, adding));
			}
		}
		#endregion Functionality
	}
}
