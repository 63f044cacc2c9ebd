/*
 * A tree node for one application instance under an OwnerNode, holding that instance's
 * ObjectNodes. It produces its own TreeNode, title, attribute rows and list-view children. Its
 * sizes are computed lazily from the object nodes. For server apps it offers context actions that
 * run AppBackupCommand operations, impersonating the owner client first where they do, and then
 * raise a tree refresh on success. Two nodes are equal when their names match, and Dispose tears
 * down the child object nodes and drops every reference the node holds.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace dratavo.apps.enterprise.appbackup
{
	public class InstanceNode : AppBackupNodeBase, ITreeNode, System.IDisposable
	{
		protected ObjectNodeCollection _objectNodes;
		protected OwnerNode _parent = null;
		/// <summary>
		/// Stays null until assigned; IsConfigured reports whether it has been set, and RemoveNode
		/// chooses its removal call by it.
		/// </summary>
		protected Dratavo.CDPClientCore.Application.BackupInstance _backupInstance = null;
		/// <summary>
		/// Only shown in Attributes when the app is MSOutlookExpress.
		/// </summary>
		protected string _path = string.Empty;

		public InstanceNode(string name, OwnerNode parent)
		{
			// The inherited _name drives Equals, GetHashCode, ToString and the tree tag.
			_name = name;
			_objectNodes = new ObjectNodeCollection(this);
			_parent = parent;
		}

		public ObjectNodeCollection ObjectNodes
		{
			get
			{
				return _objectNodes;
			}
			set
			{
				_objectNodes = value;
			}
		}

		public AppNode AppNode
		{
			get
			{
				// Delegates to the owner, so this throws once Dispose has set _parent to null.
				return _parent.AppNode;
			}
		}

		public OwnerNode OwnerNode
		{
			get
			{
				return _parent;
			}
		}

		public Dratavo.CDPClientCore.Application.BackupInstance BackupInstance
		{
			get
			{
				return _backupInstance;
			}
			set
			{
				_backupInstance = value;
			}
		}

		public string Path
		{
			get
			{
				return _path;
			}
			set
			{
				_path = value;
			}
		}

		public bool IsConfigured
		{
			get 
			{
				return this._backupInstance != null;
			}
		}

		/// <summary>
		/// Equality is by name alone, so same-named instances under different owners compare equal.
		/// A non-InstanceNode argument makes the cast throw.
		/// </summary>
		public override bool Equals(object obj) 
		{
			InstanceNode instanceNode = (InstanceNode)obj;
			return instanceNode._name == this._name;
		} //Equals

		public override string ToString() 
		{
			return _name;
		} //ToString

		/// <summary>
		/// Hashes the name, in step with Equals.
		/// </summary>
		public override int GetHashCode() 
		{
			return _name.GetHashCode();
		} //GetHashCode

		public int ImageIndex 
		{
			get 
			{
				return (int)AppBackupImageIndex.InstanceNode;
			}
		} //ImageIndex

		public int SelectedImageIndex 
		{
			get 
			{
				return (int)AppBackupImageIndex.InstanceNode;
			}
		} //SelectedImageIndex;							

		public System.Windows.Forms.TreeNode ToTreeNode() 
		{
			System.Windows.Forms.TreeNode treeNode = new System.Windows.Forms.TreeNode(this.Name, this.ImageIndex, this.SelectedImageIndex);
			// The tag joins app id, owner name and instance name, in that order, with
			// AppBackup.TagSeparator.
			treeNode.Tag = this.AppNode.Id + AppBackup.TagSeparator + this.OwnerNode.Name + AppBackup.TagSeparator + this.Name;
			return treeNode;
		} //ToTreeNode

		public override System.Int64 Size 
		{
			get 
			{
				// A negative _size means "not yet computed". The first read sums the object nodes
				// and caches the result through the setter, and the cached value is kept until
				// Size is set negative again.
				if (_size < 0)
				{
					Size = _objectNodes.Size;
				}
				return _size;
			}

			set 
			{
				_size = value;
			}
		}

		public override System.Int64 SizeOnDisk 
		{
			get 
			{
				// Same lazy caching as Size, kept separately.
				if (_sizeOnDisk < 0)
				{
					SizeOnDisk = _objectNodes.SizeOnDisk;
				}
				return _sizeOnDisk;
			}

			set 
			{
				_sizeOnDisk = value;
			}
		}

		public override string Title 
		{
			get 
			{
				// The owner name is appended in brackets only when the app has more than one
				// client, so instances of different owners can be told apart.
				string title = this.AppNode.Description;
				if (!this.AppNode.AppNodes.SingleClient)
				{
					title += " [" + this.OwnerNode.Name + "]";
				}
				return title;
			}
		} //Title

		public override System.Collections.ArrayList Attributes 
		{
			get 
			{
				ArrayList attributes = new ArrayList();

				//-----------------------------------
				// Application
				//-----------------------------------
				attributes.Add(new DictionaryEntry(this.AppNode.AttrName, this.AppNode.Description));

				//-----------------------------------
				// Owner
				//-----------------------------------
				attributes.Add(new DictionaryEntry(this.OwnerNode.AttrName, this.OwnerNode.Name));

				//-----------------------------------
				// Instance
				//-----------------------------------
				attributes.Add(new DictionaryEntry(this.AttrName, this.Name));

				//-----------------------------------
				// Number of message stores enabled
				//-----------------------------------
				attributes.Add(new DictionaryEntry(this.ObjectNodes.AttrName, this.ObjectNodes.Count.ToString("n0")));

				if (this.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlookExpress)
				{
					attributes.Add(new DictionaryEntry(dratavo.arch.lang.CDPLang.GetCDPLang().GetString("T1172", "Path"), this.Path));
				}

				// When object nodes are not shown as tree children, a throwaway ObjectNode is
				// built only to read the label of its BackupNodes collection. The row then shows
				// the backup count over all object nodes.
				if (!this.ObjectNodes.DisplayInTree)
				{
					ObjectNode objectNode = new ObjectNode(string.Empty, this);
					attributes.Add(new DictionaryEntry(objectNode.BackupNodes.AttrName, this.ObjectNodes.BackupNodeCount.ToString("n0")));
				}

				//-----------------------------------
				// Size
				//-----------------------------------
				attributes.Add(new DictionaryEntry(dratavo.arch.lang.CDPLang.GetCDPLang().GetString("T1051", "Size"), this.SizeDisplay));

				//-----------------------------------
				// Size on Disk
				//-----------------------------------
				attributes.Add(new DictionaryEntry(dratavo.arch.lang.CDPLang.GetCDPLang().GetString("T1382", "Size on Disk"), this.SizeOnDiskDisplay));

				return attributes;
			}
		} //Attributes 

		public override string AttrName 
		{
			get 
			{
				dratavo.arch.lang.CDPLang langLib = dratavo.arch.lang.CDPLang.GetCDPLang();
				string attrNameS = string.Empty;
				// MSADS and MSExchange share the "Machine" label, and the two Outlook ids share
				// "Folder". Any other app id yields an empty string.
				if (this.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSADS)
				{
					attrNameS = langLib.GetString("T1173", "Machine");
				}
				else
					if (this.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSExchange)
				{
					attrNameS = langLib.GetString("T1173", "Machine");
				}
				else
					if (this.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSSQL)
				{
					attrNameS = langLib.GetString("T1174", "Instance");
				}
				else
					if (this.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlook)
				{
					attrNameS = langLib.GetString("T1175", "Folder");
				}
				else
					if (this.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlookExpress)
				{
					attrNameS = langLib.GetString("T1175", "Folder");
				}
				return attrNameS;
			}
		} //AttrName

		public override void DisplayChildren(System.Windows.Forms.ListView listView)
		{
			ObjectNodes.DisplayContents(listView);

		}

		public override System.Collections.ArrayList GetActions() 
		{
			System.Collections.ArrayList nodeActions = new System.Collections.ArrayList();
			dratavo.arch.lang.CDPLang langLib = dratavo.arch.lang.CDPLang.GetCDPLang();
			// Only server apps get actions, so client apps receive an empty list. The interval and
			// remove actions depend on the owner's AppNode being Editable; the add and
			// authentication actions depend on EditableLocally.
			if (this.AppNode is IServerApp)
			{

				if (this.OwnerNode.AppNode.Editable)
				{
					nodeActions.Add(new dratavo.apps.enterprise.appbackup.AppBackupNodeAction(langLib.GetString("T1176", "Backup Interval"), langLib.GetString("T1176", "Backup Interval"), new System.EventHandler(this.SetServerBackupInterval), AppBackupImageIndex.Configure));

					// The caption fills the instance label from the owner's agent settings into
					// the localized "Remove {0}" pattern.
					string removeAppInstanceTitle = string.Format(langLib.GetString("T1638", "Remove {0}"), dratavo.app.ui.AppBackupCommand.getAgentSettings(this.OwnerNode.AppBackupItem).mInstanceName);
					nodeActions.Add(new dratavo.apps.enterprise.appbackup.AppBackupNodeAction(removeAppInstanceTitle, removeAppInstanceTitle, new System.EventHandler(this.RemoveNode), AppBackupImageIndex.Remove));

				} //Editable

				if (this.OwnerNode.EditableLocally)
				{

					// Same pattern, using the object label from the agent settings.
					string addAppChildTitle = string.Format(langLib.GetString("T1651", "Add {0}"), dratavo.app.ui.AppBackupCommand.getAgentSettings(this.OwnerNode.AppBackupItem).mObjectName);
					nodeActions.Add(new dratavo.apps.enterprise.appbackup.AppBackupNodeAction(addAppChildTitle, addAppChildTitle, new System.EventHandler(this.AddServerChildNode), AppBackupImageIndex.Add));

					nodeActions.Add(new dratavo.apps.enterprise.appbackup.AppBackupNodeAction(langLib.GetString("T1179", "Configure Authentication"), langLib.GetString("T1180", "Authentication"), new System.EventHandler(this.ConfigServerAuth), AppBackupImageIndex.Authentication));

				} //EditableLocally

			}
			return nodeActions;
		} //GetActions 

		public void AddServerChildNode(object sender, System.EventArgs e)
		{
			dratavo.app.ui.AppBackupCommand.getAgentSettings(this.OwnerNode.AppBackupItem);
			// The settings are saved as the node's own agent.
			dratavo.app.connection.manager.DratavoConnectionManager.GetConnection().ImpersonateClient(this.OwnerNode.Name);
			// On success the tree for this owner and app is refreshed with true; RemoveNode passes
			// false.
			if (dratavo.app.ui.AppBackupCommand.addObjects(this.OwnerNode.AppBackupItem, _backupInstance))
			{
				this.AppNode.AppNodes.RaiseTreeDataChanged(this.OwnerNode.Name, this.AppNode.Id, true);
			}
		}

		public void ConfigServerAuth(object sender, System.EventArgs e)
		{
			// Impersonation comes first, so the authentication dialog acts for the owner client.
			dratavo.app.connection.manager.DratavoConnectionManager.GetConnection().ImpersonateClient(this.OwnerNode.Name);
			dratavo.app.ui.AppBackupCommand.configAuth(this.OwnerNode.AppBackupItem, _backupInstance);
		}

		public void RemoveNode(object sender, System.EventArgs e)
		{
			bool removed = false;

			// A configured instance is removed by its BackupInstance; an unconfigured one by its
			// name.
			if (_backupInstance != null)
			{
				removed = dratavo.app.ui.AppBackupCommand.removeInstance(this.OwnerNode.Name, this.OwnerNode.AppBackupItem, _backupInstance);
			}
			else
			{
				removed = dratavo.app.ui.AppBackupCommand.removeInstance(this.OwnerNode.Name, this.OwnerNode.AppBackupItem, this.Name);
			}
			if (removed)
			{
				this.AppNode.AppNodes.RaiseTreeDataChanged(this.OwnerNode.Name, this.AppNode.Id, false);
			}
		}

		public void SetServerBackupInterval(object sender, System.EventArgs e)
		{
			dratavo.app.connection.manager.DratavoConnectionManager.GetConnection().ImpersonateClient(this.OwnerNode.Name);
			// Null is passed for the third argument.
			dratavo.app.ui.AppBackupCommand.configSchedule(this.OwnerNode.AppBackupItem, _backupInstance, null);
		}

		#region IDisposable Members

		/// <summary>
		/// Disposes every child ObjectNode and then nulls the references. Afterwards AppNode, Size
		/// and the actions all throw, and a second Dispose reaches the null _objectNodes.
		/// </summary>
		public void Dispose()
		{
			foreach (ObjectNode objectNode in this._objectNodes)
			{
				objectNode.Dispose();
			}
			this._objectNodes.Clear();
			this._objectNodes = null;
			this._parent = null;
			this._backupInstance = null;
		}

		#endregion

	}
}
