/*
 * A typed list of InstanceNode items under one OwnerNode. It gives counts, size totals and plural
 * labels chosen by the owner's app id. It decides whether instances appear as their own level in
 * the tree; when they do not, DisplayContents skips the instance rows and lets each instance list
 * its object nodes into the same ListView.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace dratavo.apps.enterprise.appbackup
{
	public class InstanceNodeCollection : System.Collections.CollectionBase, IAppBackupNodeCollection
	{
		protected OwnerNode _parent = null;

		public InstanceNodeCollection(OwnerNode parent)
		{
			_parent = parent;
		}

		public OwnerNode OwnerNode
		{
			get 
			{
				return _parent;
			}
		}

		/// <summary>
		/// Adds up ObjectNodes.Count over every instance.
		/// </summary>
		public int ObjectNodeCount
		{
			get 
			{
				int count = 0;
				foreach (InstanceNode instanceNode in this.List)
				{
					count += instanceNode.ObjectNodes.Count;
				}
				return count;
			}
		}

		/// <summary>
		/// Instances are hidden when the backup application is a server application without
		/// multiple-instance support, or when the app is the Outlook Express client. Every other
		/// case, including backup applications that are not server applications, shows them.
		/// </summary>
		public bool DisplayInTree
		{
			get 
			{
				bool display = true;
				if (this.OwnerNode.AppBackupItem.BackupApplication is Dratavo.CDPClientCore.Application.IBackupServerApplication)
				{
					Dratavo.CDPClientCore.Application.IBackupServerApplication backupServerApplication = (Dratavo.CDPClientCore.Application.IBackupServerApplication)this.OwnerNode.AppBackupItem.BackupApplication;
					if (!backupServerApplication.SupportsMultipleInstances)
					{
						display = false;
					}
				}

				if (_parent.AppNode is IClientApp && _parent.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlookExpress)
				{
					display = false;
				} 
				
				return display;
			}
		}

		public InstanceNode this[int index]
		{
			get
			{
				return (InstanceNode)this.List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}

		/// <summary>
		/// First exact name match, or null when none matches.
		/// </summary>
		public InstanceNode this[string name]
		{
			get
			{
				foreach (InstanceNode instanceNode in this.List)
				{
					if (instanceNode.Name == name)
					{
						return instanceNode;
					}
				}
				return null;
			}
		}

		public int Add(InstanceNode instanceNode)
		{
			return this.List.Add(instanceNode);
		}
		
		public int IndexOf(InstanceNode instanceNode) 
		{
			return this.List.IndexOf(instanceNode);
		}

		public void Insert(int index, InstanceNode instanceNode) 
		{
			this.List.Insert(index, instanceNode);
		}

		public void Remove(InstanceNode instanceNode) 
		{
			this.List.Remove(instanceNode);
		}

		public bool Contains(InstanceNode instanceNode) 
		{
			return this.List.Contains(instanceNode);
		}

		public string AttrName
		{
			get
			{
				string attrName = string.Empty;
				dratavo.arch.lang.CDPLang langLib = dratavo.arch.lang.CDPLang.GetCDPLang();
				// Plural forms of the labels InstanceNode.AttrName uses; unlisted app ids give an
				// empty string.
				if (this.OwnerNode.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSADS)
				{
					attrName = langLib.GetString("T1181", "Machines");
				}
				else
					if (this.OwnerNode.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSExchange)
				{
					attrName = langLib.GetString("T1181", "Machines");
				}
				else
					if (this.OwnerNode.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSSQL)
				{
					attrName = langLib.GetString("T1182", "Instances");
				}
				else
					if (this.OwnerNode.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlook)
				{
					attrName = langLib.GetString("T1183", "Folders");
				}
				else
				if (this.OwnerNode.AppNode.Id == Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlookExpress)
				{
					attrName = langLib.GetString("T1183", "Folders");
				}
				return attrName;
			}
		}

		/// <summary>
		/// Total size of all files in backups
		/// </summary>
		public System.Int64 Size
		{
			// Each instance's Size is computed lazily and cached on first read.
			get
			{
				Int64 size = 0;
				foreach (InstanceNode instanceNode in this)
				{
					size += instanceNode.Size;
				}
				return size;
			}
		}

		public System.Int64 SizeOnDisk
		{
			get
			{
				Int64 size = 0;
				foreach (InstanceNode instanceNode in this)
				{
					size += instanceNode.SizeOnDisk;
				}
				return size;
			}
		}

		public void DisplayContents(System.Windows.Forms.ListView listView)
		{
			if (DisplayInTree)
			{
				// Columns are added only when the list has none, so any columns already present
				// are kept.
				if (listView.Columns.Count == 0)
				{
					// A temporary InstanceNode exists only to read the per-app column label.
					InstanceNode instanceNode = new InstanceNode(string.Empty, this.OwnerNode);
					listView.Columns.Add(instanceNode.AttrName, 150, HorizontalAlignment.Left);
					listView.Columns.Add(dratavo.arch.lang.CDPLang.GetCDPLang().GetString("T1051", "Size"), 100, HorizontalAlignment.Right);
					listView.Columns.Add(dratavo.arch.lang.CDPLang.GetCDPLang().GetString("T1382", "Size on Disk"), 100, HorizontalAlignment.Right);
				}
				foreach (InstanceNode instanceNode in this)
				{
					// One row per instance: name, size and size on disk.
					string[] strRows = {instanceNode.Name, instanceNode.SizeDisplay, instanceNode.SizeOnDiskDisplay};
					System.Windows.Forms.ListViewItem lvi = new System.Windows.Forms.ListViewItem(strRows, instanceNode.ImageIndex);
					listView.Items.Add(lvi);
				}
			}
			else foreach (InstanceNode instanceNode in this)
				{
					// With instances hidden, every instance's object nodes are drawn into this
					// same ListView one after another.
					instanceNode.ObjectNodes.DisplayContents(listView);
				}
		}

	}
}
