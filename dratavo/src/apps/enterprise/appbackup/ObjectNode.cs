/*
 * Models one backed-up object (a database, store, file or ID, depending on the application)
 * beneath an instance in the application backup tree, and turns its backups into child BackupNode
 * entries. LoadBackupData fills those children from the connection: server applications read the
 * folder under ApplicationBackupItem.ServerBackupPathRoot, and client applications read the file's
 * revisions or rebuild folder snapshots. GetActions offers menu actions by application kind and
 * editability, and each action handler calls AppBackupCommand, RestoreCommand or a progress
 * dialog, then raises a tree refresh where data changed. Size and SizeOnDisk are cached sums over
 * the children, and Dispose tears the children down and drops the parent link.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;

using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.app.ui;
using dratavo.arch.lang;

namespace dratavo.apps.enterprise.appbackup
{
	public class ObjectNode : AppBackupNodeBase, ITreeNode, IDisposable
	{
		protected BackupNodeCollection _backupNodes;
		protected InstanceNode _parent = null;
		protected BackupObject _backupObject = null;
		protected BackupDir _backupDir = null;
		protected bool _isFolderBased = false;
		protected bool _isFileBased = false;

		public ObjectNode(string name, InstanceNode parent) : base()
		{
			this._backupNodes = new BackupNodeCollection(this);
			// The parent must be set before Name, because the Name setter reads AppNode through
			// _parent.
			this._parent = parent;

			this.Name = name;
		}

		public override string Name
		{
			get { return this._name; }
			set 
			{
				// LAS-2271 MS Outlook Express object names are paths not names.  Convert paths to name.
				if (this.AppNode.Id.Equals(ApplicationBackupItem.MSOutlookExpress))
				{
					// Only this application's names are converted; all other names are stored as
					// given.
					this._name = MSOutlookExpressPathToName(value);
				}
				else
				{
					this._name = value;
				}
			}
		}

		/// <summary>
		/// MS Outlook Express object names are paths not names.  Convert paths to name.
		/// LAS-2271Replacement for ObjectNode.Name.set.
		/// </summary>
		public static string MSOutlookExpressPathToName(string path)
		{
			// If no "Documents and Settings" segment is followed by another segment, the whole
			// path is returned unchanged.
			string name = path;

			string[] objNameSplit = path.Split('\\');
			for (int e=0; e < objNameSplit.Length -1; e++)
			{
				if (objNameSplit[e] == "Documents and Settings")
				{
					name = objNameSplit[e+1];
					break;
				}
			}
			return name;
		}

		public string Path
		{
			get 
			{
				// Gives the same instance-relative path that RestoreClientFile and the file-based
				// branch of LoadBackupData build by hand.
				return this.InstanceNode.Name + System.IO.Path.DirectorySeparatorChar + Name;
			}
		}

		public BackupNodeCollection BackupNodes
		{
			get { return this._backupNodes; }
			set { this._backupNodes = value; }
		}

		public AppNode AppNode
		{
			get { return this._parent.AppNode; }
		}

		public OwnerNode OwnerNode
		{
			get { return this._parent.OwnerNode; }
		}

		public InstanceNode InstanceNode
		{
			get { return this._parent; }
		}

		public BackupObject BackupObject
		{
			get { return this._backupObject; }
			set { this._backupObject = value; }
		}

		public BackupDir BackupDir
		{
			get { return this._backupDir; }
			set { this._backupDir = value; }
		}

		public bool IsFolderBased
		{
			get { return _isFolderBased; }
			set { _isFolderBased = value; }
		}

		public bool IsFileBased
		{
			get { return _isFileBased; }
			set { _isFileBased = value; }
		}

		public bool IsConfigured 
		{
			// An object counts as configured only once a BackupObject has been attached.
			// RemoveNode, RestoreServerNode and SetServerBackupInterval work from that object when
			// it is present.
			get { return (this._backupObject != null); }
		}

		public override bool Equals(object obj) 
		{
			ObjectNode x = (ObjectNode) obj;
			// Equality and the hash rest on _name alone, so two nodes with the same name compare
			// equal even under different instances. ObjectNodeCollection's IndexOf, Remove and
			// Contains match by name for this reason.
			return x._name == this._name;
		}

		public override string ToString() 
		{
			return this._name;
		}

		public override int GetHashCode()
		{
			return this._name.GetHashCode();
		}

		#region ITreeNode Members

		public int ImageIndex
		{
			get
			{
				return (int) AppBackupImageIndex.ObjectNode;
			}
		}

		public int SelectedImageIndex
		{
			get
			{
				return (int) AppBackupImageIndex.ObjectNode;
			}
		}

		public TreeNode ToTreeNode()
		{
			TreeNode treeNode = new TreeNode(this.Name, this.ImageIndex, this.SelectedImageIndex);
			// The tag joins four keys with AppBackup.TagSeparator: app id, owner name, instance
			// name and object name.
			treeNode.Tag = this.AppNode.Id + AppBackup.TagSeparator + this.OwnerNode.Name + AppBackup.TagSeparator + this.InstanceNode.Name + AppBackup.TagSeparator + this.Name;
			return treeNode;
		}

		#endregion

		/// <summary>
		/// Override total up client backup sizes.
		/// </summary>
		public override long Size
		{
			get 
			{
				// A negative value means the size has not been computed yet. The first read sums
				// the child backup nodes and caches the result, so later reads return that cached
				// total until Size is set again.
				if (this._size < 0)
				{
					this._size = this._backupNodes.Size;
				}
				return this._size;
			}

			set
			{
				this._size = value;
			}
		}

		/// <summary>
		/// Override total up client backup sizes.
		/// </summary>
		public override long SizeOnDisk
		{
			get 
			{
				if (this._sizeOnDisk < 0)
				{
					// Same lazy sum-and-cache rule as Size, applied to the on-disk totals of the
					// children.
					this._sizeOnDisk = this._backupNodes.SizeOnDisk;
				}
				return this._sizeOnDisk;
			}

			set
			{
				this._sizeOnDisk = value;
			}
		}

		public override string Title
		{
			get 
			{
				string title = this.AppNode.Description;
				// The owner name is added in brackets only when the tree holds more than one
				// client.
				if (!this.AppNode.AppNodes.SingleClient)
				{
					title += " [" + this.OwnerNode.Name + "]";
				}

				return title;
			}
		}

		public override ArrayList Attributes
		{
			get
			{
				ArrayList attrs = new ArrayList();
				// The pairs appear in this order: application, owner, instance, this object,
				// backup count (formatted with "n0" digit grouping), size, and size on disk.
				attrs.Add(new DictionaryEntry(this.AppNode.AttrName, this.AppNode.Description));
				attrs.Add(new DictionaryEntry(this.OwnerNode.AttrName, this.OwnerNode.Name));
				attrs.Add(new DictionaryEntry(this.InstanceNode.AttrName, this.InstanceNode.Name));
				attrs.Add(new DictionaryEntry(this.AttrName, this.Name));
				attrs.Add(new DictionaryEntry(this.BackupNodes.AttrName, this.BackupNodes.Count.ToString("n0")));
				attrs.Add(new DictionaryEntry(CDPLang.GetCDPLang().GetString("T1051", "Size"), this.SizeDisplay));
				attrs.Add(new DictionaryEntry(CDPLang.GetCDPLang().GetString("T1382", "Size on Disk"), this.SizeOnDiskDisplay));
				return attrs;
			}
		}

		public override string AttrName
		{
			get 
			{
				string attrName = string.Empty;
				CDPLang lang = CDPLang.GetCDPLang();

				if (this.AppNode.Id == ApplicationBackupItem.MSADS)
				{
					attrName = lang.GetString("T1184", "Object");
				}
				else if (this.AppNode.Id == ApplicationBackupItem.MSExchange)
				{
					attrName = lang.GetString("T1185", "Information Store");
				}
				else if (this.AppNode.Id == ApplicationBackupItem.MSSQL)
				{
					attrName = lang.GetString("T1186", "Database");
				}
				else if (this.AppNode.Id == ApplicationBackupItem.MSOutlook)
				{
					attrName = lang.GetString("T1187", "File");
				}
				else if (this.AppNode.Id == ApplicationBackupItem.MSOutlookExpress)
				{
					attrName = lang.GetString("T1188", "ID");
				}

				// Any application id not listed above gets an empty label.
				return attrName;
			}
		}

		public override void DisplayChildren(ListView listView)
		{
			this.BackupNodes.DisplayContents(listView);
		}

		public override ArrayList GetActions()
		{
			ArrayList actions = new ArrayList();
			CDPLang lang = CDPLang.GetCDPLang();
			if (this.AppNode is IServerApp)
			{
				if (this.OwnerNode.AppNode.Editable)
				{
					// Server applications get the interval action unless the id is MSExchange.
					// Remove is offered whenever the owner's app node is editable.
					if (this.AppNode.Id != ApplicationBackupItem.MSExchange)
					{
						AppBackupNodeAction intervalAction = new AppBackupNodeAction(lang.GetString("T1176", "Backup Interval"), lang.GetString("T1176", "Backup Interval"), new EventHandler(SetServerBackupInterval), AppBackupImageIndex.Configure);
						actions.Add(intervalAction);
					}

					string removeObjectTitle = String.Format(lang.GetString("T1638", "Remove {0}"), AppBackupCommand.getAgentSettings(this.OwnerNode.AppBackupItem).mObjectName);
					AppBackupNodeAction action = new AppBackupNodeAction(removeObjectTitle, removeObjectTitle, new EventHandler(RemoveNode), AppBackupImageIndex.Remove);
					actions.Add(action);
				}

				// Restore action usually available but allow opt out.
				if (this.OwnerNode.EditableLocally || (!(((IBackupServerApplication)this.OwnerNode.AppBackupItem.BackupApplication).IsInternalRestoreOnly)))
				{
					string restoreTitle = String.Format(lang.GetString("T1652", "Restore {0}"), AppBackupCommand.getAgentSettings(this.OwnerNode.AppBackupItem).mObjectName);
					AppBackupNodeAction action = new AppBackupNodeAction(restoreTitle, restoreTitle, new EventHandler(RestoreServerNode), AppBackupImageIndex.Restore);
					actions.Add(action);
				}
			}
			else if (this.AppNode is IClientApp)
			{
				if (this.AppNode.Editable)
				{
					// File-based is tested first, so a node flagged both ways gets only the file
					// actions.
					if (IsFileBased)
					{
						AppBackupNodeAction action = new AppBackupNodeAction(lang.GetString("T1190", "Restore a Version"), lang.GetString("T1189", "Restore"), new EventHandler(RestoreClientFile), AppBackupImageIndex.Restore);
						actions.Add(action);

						action = new AppBackupNodeAction(lang.GetString("T1068", "Remove Old Versions"), lang.GetString("T1068", "Remove Old Versions"), new EventHandler(TrimRevisions), AppBackupImageIndex.Remove);
						actions.Add(action);
					}
					else if (IsFolderBased)
					{
						AppBackupNodeAction action = new AppBackupNodeAction(lang.GetString("T1190", "Restore a Version"), lang.GetString("T1189", "Restore"), new EventHandler(RestoreClientFolder), AppBackupImageIndex.Restore);
						actions.Add(action);
					}
				}
			}
			return actions;
		}

		#region Action Methods

		public void RemoveNode(object sender, EventArgs e)
		{
			bool removed = false;
			// A node with both a configured instance and a configured object is removed through
			// those objects. Otherwise it is removed by instance and object names.
			if (this.InstanceNode.BackupInstance != null && BackupObject != null)
			{
				removed = AppBackupCommand.removeObject(this.OwnerNode.Name, this.OwnerNode.AppBackupItem, this.InstanceNode.BackupInstance, this.BackupObject);
				
			}
			else
			{
				removed = AppBackupCommand.removeObject(this.OwnerNode.Name, this.OwnerNode.AppBackupItem, this.InstanceNode.Name, this.Name);
			}

			if (removed) // LAS-2015 Only refresh tree if removed.
			{
				this.AppNode.AppNodes.RaiseTreeDataChanged(this.OwnerNode.Name, this.AppNode.Id, false);
			}
		}

		public void TrimRevisions(object sender, EventArgs e)
		{
			if (UIManager.getConfirmDialog(CDPLang.GetCDPLang().GetString("T1068", "Remove Old Versions"), CDPLang.GetCDPLang().GetString("T1201", "Remove old file versions for this file?"), this.Path))
			{
				TrimRevisionProgress p = new TrimRevisionProgress(this.Path);
				// The dialog is modal, so the tree refresh below runs only after trimming
				// finishes.
				p.ShowDialog();
				
				this.AppNode.AppNodes.RaiseTreeDataChanged(this.OwnerNode.Name, this.AppNode.Id, false);
			}
		}

		public void RestoreClientFile(object sender, EventArgs e)
		{
			RestoreCommand.restoreRevision(this.OwnerNode.Name, this.InstanceNode.Name + System.IO.Path.DirectorySeparatorChar + this.Name);
		}

		public void RestoreClientFolder(object sender, EventArgs e)
		{
			try
			{
				ArrayList dateTimes = new ArrayList();
				// The version dialog is offered one date per child node, which LoadBackupData
				// built as one node per restore point.
				foreach (BackupNode node in this._backupNodes)
				{
					dateTimes.Add(node.BackupDateTime);
				}

				FolderVersionDialog versionDialog = new FolderVersionDialog(this.AppNode.Description, this.OwnerNode.Name, dateTimes);
				if (versionDialog.ShowDialog() == DialogResult.OK)
				{
					// get list of files to restore
					DateTime restoreDate = versionDialog.RestoreDt;
					DratavoClientConnection connection = DratavoConnectionManager.OpenConnection();
					// Impersonation has to come before the folder and revision reads, so that they
					// resolve against this owner's backups.
					connection.ImpersonateClient(this.OwnerNode.Name);
					FolderBasedFileCollection fileCollection = GetFolderBasedFileCollection(connection);
					DratavoConnectionManager.CloseConnection(connection);

					// Default to the original location unless only address books are restored.
					string pickRestoreDir = string.Empty;
					// The default target stays empty when every revision in the snapshot has the
					// ".wab" extension. For example, a set of only "a.wab" and "b.wab" leaves the
					// folder dialog with no preset path.
					ArrayList revisionSet = fileCollection.GetRevisionSetAsOf(restoreDate);
					foreach(FileRevision revision in revisionSet)
					{
						if (System.IO.Path.GetExtension(revision.FileName) != ".wab")
						{
							pickRestoreDir = this.InstanceNode.Path;
							break;
						}
					}
					
					// determine path to download to
					FolderBrowserDialog folderDialog = new FolderBrowserDialog();
					if (pickRestoreDir != string.Empty)
					{
						folderDialog.Description = pickRestoreDir;
						folderDialog.SelectedPath = pickRestoreDir;
					}
					folderDialog.ShowNewFolderButton = true; 
                    if (folderDialog.ShowDialog() == DialogResult.OK)
					{
						// document restore task
						ArrayList filesToRestore = new ArrayList();
						foreach(FileRevision revision in revisionSet)
						{
							RestoreFileGroupProgress.FileToRestore fileToRestore;
							fileToRestore.Name = revision.FileName;
							// The source path is always under the instance path. Only the
							// destination comes from the folder the user picked.
							fileToRestore.Path = this.InstanceNode.Path + System.IO.Path.DirectorySeparatorChar + revision.FileName;
							fileToRestore.RevisionId = revision.RevisionId;
							
							filesToRestore.Add(fileToRestore);
						}
						RestoreFileGroupProgress restoreGroupProgress =  new RestoreFileGroupProgress(this.OwnerNode.Name, filesToRestore, folderDialog.SelectedPath);
						restoreGroupProgress.ShowDialog();
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure in the dialogs, the connection or the restore is logged and
				// swallowed, so the action returns without an error to the caller.
				AppMonitor.getInstance().logException(ex);
			}
		}

		public void RestoreServerNode(object sender, EventArgs e)
		{
			// An instance or object found only on the server (none configured, as with Active
			// Directory's all-objects setting) is restored by its node name, which is its folder id,
			// as SearchLogicServerApp.RestoreFile does.
			ObjectName instanceName = this.InstanceNode.BackupInstance != null ? this.InstanceNode.BackupInstance.ObName : new ObjectName(this.InstanceNode.Name, this.InstanceNode.Name, this.InstanceNode.Name);
			ObjectName objectName = this.BackupObject != null ? this.BackupObject.ObName : new ObjectName(this.Name, this.Name, this.Name);
			AppBackupCommand.restoreBackupObject(this.OwnerNode.Name, this.OwnerNode.AppBackupItem, instanceName, objectName);
		}

		public void SetServerBackupInterval(object sender, EventArgs e)
		{
			// The settings are saved as the node's own agent.
			DratavoConnectionManager.GetConnection().ImpersonateClient(this.OwnerNode.Name);
			AppBackupCommand.configSchedule(this.OwnerNode.AppBackupItem, this.InstanceNode.BackupInstance, this.BackupObject);
		}

		#endregion

		#region IBackupNodeData Members

		public void Dispose()
		{
			// Children are disposed before the collection is cleared and dropped. After this call,
			// members that go through _parent or _backupNodes can no longer be used.
			foreach (BackupNode node in this._backupNodes)
			{
				node.Dispose();
			}

			this._backupNodes.Clear();
			this._backupNodes = null;

			this._parent = null;
			this._backupObject = null;
		}

		public void LoadBackupData(DratavoClientConnection connection, ManualResetEvent cancelOperation)
		{
			// Every query below runs as this owner, so impersonation must come first.
			connection.ImpersonateClient(this.OwnerNode.Name);
			if (this.AppNode is IServerApp)
			{
				this._backupNodes.Clear();

				// For server applications the backups sit at root + app id + separator + instance
				// name + separator + object name.
				string serverPath = ApplicationBackupItem.ServerBackupPathRoot + this.AppNode.Id + System.IO.Path.DirectorySeparatorChar + this.InstanceNode.Name + System.IO.Path.DirectorySeparatorChar + this.Name;
				BackupFolderInfo folderInfo = connection.GetFolder(this.OwnerNode.Name, serverPath);
				Hashtable htSizeOnDisk = new Hashtable();
				if (folderInfo.Files.Length > 0)
				{
					// Physical sizes are read for every file in the directory of the first file,
					// keyed by file id. If a file has several revisions, the last row read wins.
					DataTable revDataTable = connection.GetRecordSet(String.Format("select r.fileid, r.physicalsize from revision r, file f where f.directoryid = {0} and f.fileid = r.fileid", folderInfo.Files[0].FolderId), "Revision");
					if (revDataTable != null)
					{
						for (int i = 0; i < revDataTable.Rows.Count; i++)
						{
							htSizeOnDisk[revDataTable.Rows[i][0]] = revDataTable.Rows[i][1];
						}
					}
				}
				foreach (BackupFileInfo fileInfo in folderInfo.Files)
				{
					BackupNode backupNode = new BackupNode(this);
					backupNode.DataBackupType = Utility.GetObjectBackupType(fileInfo.FileAttributes);
					backupNode.Size = (long) fileInfo.FileSize;
					// The stored value is unboxed as ulong, so the column must come back as
					// UInt64. Files with no size row get 0.
					backupNode.SizeOnDisk = htSizeOnDisk.ContainsKey(fileInfo.Id) ? (long) ((ulong) htSizeOnDisk[fileInfo.Id]) : 0;
					backupNode.BackupDateTime = fileInfo.LastModifiedDateTime;
					this._backupNodes.Add(backupNode);
				}
			}
			else if (this.AppNode is IClientApp)
			{
				this._backupNodes.Clear();
				if (IsFileBased)
				{
					// Display all backup revisions.
					BackupRevision[] revisions = connection.GetRevisions(this.InstanceNode.Path + System.IO.Path.DirectorySeparatorChar + _name);
					foreach (BackupRevision revision in revisions)
					{
						BackupNode node = new BackupNode(this);
						node.Size = (long) revision.Size;
						node.SizeOnDisk = (long) revision.SizeOnBackup;
						node.BackupDateTime = revision.LastModifiedTime;
						this._backupNodes.Add(node);
					}
				}
				else if (this.IsFolderBased)
				{
					FolderBasedFileCollection fileCollection = GetFolderBasedFileCollection(connection);
					// Each restore point of the folder becomes one child node, carrying that
					// snapshot's date and sizes.
					ArrayList restoreDateTimes = fileCollection.GetRestoreDateTimeSet();
					foreach (FileRevision revision in restoreDateTimes)
					{
						BackupNode node = new BackupNode(this);
						node.BackupDateTime = revision.Modified;
						node.Size = revision.Size;
						node.SizeOnDisk = revision.SizeOnDisk;
						this._backupNodes.Add(node);
					}
				}
			}

			// The sort runs for every application kind, including one that is neither server nor
			// client, whose existing children are left in place.
			this.BackupNodes.Sort();
		}

		FolderBasedFileCollection GetFolderBasedFileCollection(DratavoClientConnection connection)
		{
			FolderBasedFileCollection collection = new FolderBasedFileCollection();

			// BackupDir must be set, because its IncludedFilePatterns decide which files of the
			// instance folder are kept.
			BackupFolderInfo backupFolderInfo = connection.GetFolder(this.OwnerNode.Name, this.InstanceNode.Path);
			foreach (BackupFileInfo fileInfo in backupFolderInfo.Files)
			{
				if (ObjectNode.NameMatchesPatterns(fileInfo.Name, this.BackupDir.IncludedFilePatterns))
				{
					BackupRevision[] revisions = connection.GetRevisions(this.InstanceNode.Path + System.IO.Path.DirectorySeparatorChar + fileInfo.Name);
					foreach (BackupRevision revision in revisions)
					{
						// Each revision keeps its ID, which RestoreClientFolder passes on as the
						// RevisionId to restore.
						FileRevision fileRevision = new FileRevision(fileInfo.Name, revision.LastModifiedTime, (long) revision.Size, (long) revision.SizeOnBackup, revision.ID);
						collection.Add(fileRevision);
					}
				}
			}
			return collection;
		}

		public static bool NameMatchesPatterns(string name, string[] patterns)
		{
			bool match = false;
			// Returns false for an empty pattern array, and stops at the first pattern that
			// matches.
			foreach (string pattern in patterns)
			{
				match = NameMatchesPattern(name, pattern);
				if (match) break;
			}

			return match;
		}

		static bool NameMatchesPattern(string name, string pattern)
		{
			// The dot is escaped first so that the dots added for * and ? stay wildcards. The
			// regex is anchored at both ends, so "*.pst" does not match "a.pst.bak". Other regex
			// metacharacters in a pattern pass through unescaped.
			pattern = pattern.Replace(".", "\\.");
			// For example, "*.pst" becomes "^.*\.pst$" and "a?.txt" becomes "^a.\.txt$". No
			// RegexOptions are passed, so matching is case-sensitive.
			pattern = pattern.Replace("*", ".*");
			pattern = pattern.Replace("?", ".");
			Regex regex = new Regex("^" + pattern + "$");
			Match match = regex.Match(name);
			return match.Success;
		}

		#endregion
	}
}
