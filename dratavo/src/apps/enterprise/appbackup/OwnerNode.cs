/*
 * Models one named owner under an application node, holding its instance nodes and the backup item
 * its commands act on. Tree and list views read it through the tree-node members, and through the
 * size, title and attribute members, which total or summarize the instances. GetActions builds the
 * menu entries. Each entry is wired to one of the handler methods, which run an AppBackupCommand
 * call against AppBackupItem. Some handlers first impersonate the client whose name equals this
 * node's Name. After a successful addition or removal, a handler raises RaiseTreeDataChanged on
 * the parent collection.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using dratavo.arch.lang;

using dratavo.app.ui;
using dratavo.app.connection;
using dratavo.app.connection.manager;

using Dratavo.CDPClientCore;

namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// Summary description for OwnerNode.
	/// </summary>
	public class OwnerNode : AppBackupNodeBase, ITreeNode, IDisposable
	{
		/// <summary>
		/// Created in the constructor and owned by this node; Dispose disposes each instance and
		/// then sets this to null, so no member that reads Instances or the sizes may be called
		/// after Dispose.
		/// </summary>
		protected InstanceNodeCollection _instances = null;
		protected AppNode _parent = null;
		protected bool _isPolicyBased = false;
		protected bool _isClientBased = false;
		protected ApplicationBackupItem _appBackupItem = null;

		public OwnerNode(string name, AppNode parent) 
		{
			_name = name;
			_instances = new InstanceNodeCollection(this);
			_parent = parent;
		}

		public InstanceNodeCollection Instances
		{
			get { return _instances; }
			set { _instances = value; }
		}

		public AppNode AppNode
		{
			get { return _parent; }
		}

		public bool IsClientBased
		{
			get { return _isClientBased; }
			set { _isClientBased = value; }
		}

		public bool IsPolicyBased
		{
			get { return _isPolicyBased; }
			set { _isPolicyBased = value; }
		}

		public ApplicationBackupItem AppBackupItem
		{
			get { return _appBackupItem; }
			set { _appBackupItem = value; }
		}

		public bool EditableLocally
		{
			get
			{
				bool bResult = false;
				// True only when this owner is the machine the connection reports as local and the
				// application node is editable; any other owner name yields false even for an
				// editable application.
				if(this.Name == DratavoConnectionManager.GetConnection().GetLocalClientName())
				{
					bResult = this.AppNode.Editable;
				}
				return bResult;
			}
		}

		// Overrides method in base class
		public override bool Equals(object obj)
		{
			OwnerNode on = (OwnerNode)obj;
			return on._name == this._name;
		}

		// Overrides method in base class
		public override string ToString()
		{
			return _name;
		}

		// Overrides method in base class
		public override int GetHashCode()
		{
            return _name.GetHashCode();
		}

		#region ITreeNode Members

		public int ImageIndex
		{
			get { return (int)AppBackupImageIndex.OwnerNode; }
		}

		public int SelectedImageIndex
		{
			get { return (int)AppBackupImageIndex.OwnerNode; }
		}

		public TreeNode ToTreeNode()
		{
			TreeNode tn = new TreeNode(this.Name, this.ImageIndex, this.SelectedImageIndex);
			// The tag joins the application id and the owner name, so one tag identifies the
			// application and the owner together.
			tn.Tag = this.AppNode.Id + AppBackup.TagSeparator + this.Name;
			return tn;
		}

		#endregion

		#region implements IAppBackupNode

		public override long Size
		{
			get 
			{
				// A negative cached size means it has not been computed yet; the first read sums
				// the instances and keeps the result, and later reads return it until the setter
				// replaces it.
				if(_size < 0)
				{
					_size = _instances.Size;
				}
				return _size;
			}
			set { _size = value; }
		}

		public override long SizeOnDisk
		{
			get 
			{
				// Same lazy caching as Size, here for the on-disk total of the instances.
				if(_sizeOnDisk < 0)
				{
					_sizeOnDisk = _instances.SizeOnDisk;
				}
				return _sizeOnDisk; 
			}
			set { _sizeOnDisk = value; }
		}

		public override string Title
		{
			get 
			{
				String title = this.AppNode.Description;
				// The owner name is appended only when the tree shows several clients; for
				// example, description "Exchange" and owner "SRV1" give "Exchange [SRV1]".
				if(!this.AppNode.AppNodes.SingleClient) 
				{
					title += " [" + this.Name + "]";
				}
				return title; 
			}
		}

		public override ArrayList Attributes
		{
			get 
			{
				ArrayList attrs = new ArrayList();
                CDPLang cdpLang = CDPLang.GetCDPLang();
				
				attrs.Add(new DictionaryEntry(this.AppNode.AttrName, this.AppNode.Description));
				attrs.Add(new DictionaryEntry(this.AttrName, this.Name));
				attrs.Add(new DictionaryEntry(this.Instances.AttrName, this.Instances.Count.ToString("n0")));
				// Outlook Express applications get no object-count row. For the other
				// applications, a throwaway instance with an empty name is built only to read the
				// header text of its object collection.
				if(this.AppNode.Id != ApplicationBackupItem.MSOutlookExpress)
				{
					InstanceNode objectinstance = new InstanceNode(string.Empty, this);
					attrs.Add(new DictionaryEntry(objectinstance.ObjectNodes.AttrName, this.Instances.ObjectNodeCount.ToString("n0")));
				}
				// The client-based and policy-based rows appear only for client applications.
				if(this.AppNode is IClientApp)
				{
					attrs.Add(new DictionaryEntry(CDPLang.GetCDPLang().GetString("T1160","Is Client Based"), cdpLang.BoolToString(this.IsClientBased)));
					attrs.Add(new DictionaryEntry(CDPLang.GetCDPLang().GetString("T1161","Is Policy Based"), cdpLang.BoolToString(this.IsPolicyBased)));
				}
				attrs.Add(new DictionaryEntry(CDPLang.GetCDPLang().GetString("T1051","Size"), this.SizeDisplay));
				attrs.Add(new DictionaryEntry(CDPLang.GetCDPLang().GetString("T1382","Size on Disk"), this.SizeOnDiskDisplay));
				return attrs; 
			}
		}

		public override string AttrName
		{
			get
			{
				// The result stays empty when the application node is neither a ServerApp nor a
				// ClientApp.
				string attrName = string.Empty;
				if(this.AppNode is ServerApp)
				{
					attrName = CDPLang.GetCDPLang().GetString("T1196","Server");
				}
				else if(this.AppNode is ClientApp)
				{
					attrName = CDPLang.GetCDPLang().GetString("T1141","Agent");
				}
				return attrName;
			}
		}

		public override void DisplayChildren(ListView listView)
		{
			this.Instances.DisplayContents(listView);
		}
        
		public override ArrayList GetActions()
		{
			ArrayList actions = new ArrayList();
            CDPLang cdpLang = CDPLang.GetCDPLang();

			// Server applications get interval and remove entries when editable, and a restore or
			// add entry when editable locally. A client application gets a remove entry only when
			// it is editable and not policy based. Any editable application then gets the offsite
			// entry last.
			if(this.AppNode is IServerApp)
			{
				if(this.AppNode.Editable)
				{
					actions.Add(new AppBackupNodeAction(cdpLang.GetString("T1176","Backup Interval"), cdpLang.GetString("T1176","Backup Interval"), 
						new EventHandler(this.SetServerBackupInterval), AppBackupImageIndex.Configure));
					actions.Add(new AppBackupNodeAction(cdpLang.GetString("T1197","Remove Application"), cdpLang.GetString("T1198","Remove App"), 
						new EventHandler(this.RemoveNode), AppBackupImageIndex.Remove));
				}
				if(this.EditableLocally)
				{
					if(this.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSADS)
					{
						// Active Directory restore uses the object name from the agent settings in
						// its label, Exchange uses the object name for its add label, and every
						// other server application uses the instance name.
						string serverName = AppBackupCommand.getAgentSettings(this.AppBackupItem).mObjectName;
						string restoreLabel = string.Format(cdpLang.GetString("T1652","Restore {0}"), serverName);
						actions.Add(new AppBackupNodeAction(restoreLabel, restoreLabel,
							new EventHandler(this.RestoreServerNode), AppBackupImageIndex.Restore));
					}
					else if(this.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSExchange)
					{
						string addDatabase = string.Format(cdpLang.GetString("T1651","Add {0}"),AppBackupCommand.getAgentSettings(this.AppBackupItem).mObjectName);
						actions.Add(new AppBackupNodeAction(addDatabase, addDatabase,
							new EventHandler(this.AddServerChildNode), AppBackupImageIndex.Add));
					}
					else
					{
						AgentSetting agentSettings = AppBackupCommand.getAgentSettings(this.AppBackupItem);
						string addDBLabel = string.Format(cdpLang.GetString("T1651","Add {0}"),agentSettings.mInstanceName); 
						actions.Add(new AppBackupNodeAction(addDBLabel, addDBLabel,
							new EventHandler(this.AddServerChildNode), AppBackupImageIndex.Add));
					}
				}
			}
			else if(this.AppNode is IClientApp)
			{
				if(this.AppNode.Editable)
				{
					if(!this.IsPolicyBased)
					{
						actions.Add(new AppBackupNodeAction(cdpLang.GetString("T1197","Remove Application"), cdpLang.GetString("T1198","Remove App"), 
							new EventHandler(this.RemoveNode), AppBackupImageIndex.Remove));
					}
				}
			}
			if(this.AppNode.Editable)
			{
				actions.Add(new AppBackupNodeAction(cdpLang.GetString("T1199","Offsite Backup"), cdpLang.GetString("T1200","Offsite"), 
					new EventHandler(this.SetOffsiteBackup), AppBackupImageIndex.Offsite));
			}
			return actions;
		}
        
		public void AddServerChildNode(object sender, EventArgs e)
		{
			// The settings are saved as the node's own agent.
			DratavoConnectionManager.GetConnection().ImpersonateClient(this.Name);
			if(this.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSExchange)
			{
				AppBackupCommand.getAgentSettings(this.AppBackupItem);
				// Adding to MSExchange determines whether a database or mailbox is selected
				// for backup/recovery editing.  Only allow one addition of the either
				// type to an existing MSExchange instance.  This will take care or the
				// scenario of Add followed by Cancel - an actual add will still be available
				// to the end user for a given MSExchange instance.
				if((this.Instances.Count == 1) && 
			   	   (AppBackupCommand.addObjects(this.AppBackupItem, this.Instances[0].BackupInstance)))
				{
					this.AppNode.AppNodes.RaiseTreeDataChanged(this.Name, this.AppNode.Id, true);
				}
			}
			else
			{
				// This branch raises no tree change event after adding the instance backup.
				AgentSetting agentSettings = AppBackupCommand.getAgentSettings(this.AppBackupItem);
				AppBackupCommand.addServerInstanceBackup(this.AppBackupItem, agentSettings);
			}
		}

		public void RemoveNode(object sender, EventArgs e)
		{
			// The tree is told of a removal only when removeAppBackup reports success; on failure
			// nothing changes.
			if(AppBackupCommand.removeAppBackup(this.AppBackupItem, this.Name))
			{
				this.AppNode.AppNodes.RaiseTreeDataChanged(this.Name, this.AppNode.Id, false);
			}
		}

		public void RestoreServerNode(object sender,EventArgs e)
		{
			AppBackupCommand.restoreBackupObject(this.Name, this.AppBackupItem);
		}

		public void SetOffsiteBackup(object sender, EventArgs e)
		{
			// Both offsite and interval settings are edited under this owner's client identity.
			DratavoConnectionManager.GetConnection().ImpersonateClient(this.Name);
			AppBackupCommand.offsiteBackupSetting(this.AppBackupItem);
		}

		public void SetServerBackupInterval(object sender, EventArgs e)
		{
			DratavoConnectionManager.GetConnection().ImpersonateClient(this.Name);
			AppBackupCommand.configSchedule(this.AppBackupItem, null, null);
		}

		#endregion

        public void Dispose()
        {
            // Instances are disposed before the list is cleared, then all references are dropped
            // so the node no longer holds its parent or backup item.
            foreach(InstanceNode node in _instances)
            {
                node.Dispose();
            }
            _instances.Clear();
            _instances = null;
            _parent = null;
            _appBackupItem = null;
        }
	}

}
