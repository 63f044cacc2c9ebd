/*
 * Holds the ObjectNode children of one InstanceNode, and gives the totals, labels and list-view
 * rendering that the tree uses for that instance. Lookups by index or name, the size sums and
 * DisplayContents all walk the same inner list. When DisplayInTree is false, the objects
 * themselves are hidden and their backup nodes are listed directly.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;

using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.app.ui;
using dratavo.arch.lang;

namespace dratavo.apps.enterprise.appbackup
{
	public class ObjectNodeCollection : CollectionBase, IAppBackupNodeCollection
	{
		protected InstanceNode _parent = null;
		
		public ObjectNodeCollection(InstanceNode parent)
		{
			this._parent = parent;
		}

		public OwnerNode OwnerNode
		{
			get { return this._parent.OwnerNode; }
		}
		
		public InstanceNode InstanceNode
		{
			get { return this._parent; }
		}

		public int BackupNodeCount
		{
			get
			{
				int count = 0;
				// Sums the child counts of every object, so the result is the number of backups
				// across the instance.
				foreach (ObjectNode objectNode in this.List)
				{
					count += objectNode.BackupNodes.Count;
				}
				return count;
			}
		}

		public bool DisplayInTree
		{
			get
			{
				bool displayInTree = true;
				// Active File and page store (single client apps) are not displayable in tree.
				if (this._parent.AppNode is IServerApp)
				{
					// Display is turned off only for a server application whose backup application
					// implements IBackupServerApplication and supports neither multiple instances
					// nor multiple objects per instance.
					if (this.OwnerNode.AppBackupItem.BackupApplication is IBackupServerApplication)
					{
						IBackupServerApplication backupApp = (IBackupServerApplication) this.OwnerNode.AppBackupItem.BackupApplication;
						if (!backupApp.SupportsMultipleInstances && !backupApp.SupportsMultipleObjectsPerInstance)
						{
							displayInTree = false;
						}
					}
				}

				return displayInTree;
			}
		}

		public ObjectNode this[int index]
		{
			get { return (ObjectNode) this.List[index]; }
			set { this.List[index] = value; }
		}

		public ObjectNode this[string name]
		{
			get
			{
				// Returns the first object whose name matches exactly (case-sensitive), or null if
				// none does.
				foreach (ObjectNode objectNode in List)
				{
					if (objectNode.Name.Equals(name))
					{
						return objectNode;
					}
				}
				return null;
			}
		}

		public int Add(ObjectNode objectNode)
		{
			return List.Add(objectNode);
		}

		public int IndexOf(ObjectNode objectNode)
		{
			return List.IndexOf(objectNode);
		}

		public void Insert(int index, ObjectNode objectNode)
		{
			List.Insert(index, objectNode);
		}
		
		public void Remove(ObjectNode objectNode)
		{
			// Remove and Contains go through ObjectNode.Equals, so they match by name, not by
			// reference.
			List.Remove(objectNode);
		}

		public bool Contains(ObjectNode objectNode)
		{
			return List.Contains(objectNode);
		}

		#region IAppBackupNodeCollection Members

		public string AttrName
		{
			get 
			{
				string attrName = string.Empty;
				CDPLang lang = CDPLang.GetCDPLang();
				
				if (this.InstanceNode.AppNode.Id == ApplicationBackupItem.MSADS)
				{
					attrName = lang.GetString("T1191", "Objects");
				}
				else if (this.InstanceNode.AppNode.Id == ApplicationBackupItem.MSExchange)
				{
					attrName = lang.GetString("T1192", "Information Stores");
				}
				else if (this.InstanceNode.AppNode.Id == ApplicationBackupItem.MSSQL)
				{
					attrName = lang.GetString("T1193", "Databases");
				}
				else if (this.InstanceNode.AppNode.Id == ApplicationBackupItem.MSOutlook)
				{
					attrName = lang.GetString("T1194", "Files");
				}
				else if (this.InstanceNode.AppNode.Id == ApplicationBackupItem.MSOutlookExpress)
				{
					attrName = lang.GetString("T1195", "IDs");
				}

				// Plural counterparts of ObjectNode.AttrName. Application ids not listed give an
				// empty string.
				return attrName;
			}
		}

		public long Size
		{
			get
			{
				long size = 0;
				foreach(ObjectNode item in this)
				{
					// Each item's Size is cached on first read, so this sum reflects the children
					// as they stood when each object was first measured.
					size += item.Size;
				}
				return size;
			}
		}

		public long SizeOnDisk
		{
			get 
			{
				long sizeOnDisk = 0;
				foreach(ObjectNode item in this)
				{
					sizeOnDisk += item.SizeOnDisk;
				}
				return sizeOnDisk;
			}
		}

		public void DisplayContents(ListView listView)
		{
			if (this.DisplayInTree)
			{
				// Columns are added only to an empty list view, so a caller that reuses a view
				// keeps its existing headers.
				if (listView.Columns.Count == 0)
				{
					// the tree diplays it's own top level attributes so we use ObjectNode's attr names
					ObjectNode node = new ObjectNode(string.Empty, this.InstanceNode);
					listView.Columns.Add(node.AttrName, 150, HorizontalAlignment.Left);
					listView.Columns.Add(CDPLang.GetCDPLang().GetString("T1051", "Size"), 100, HorizontalAlignment.Right);
					listView.Columns.Add(CDPLang.GetCDPLang().GetString("T1382", "Size on Disk"), 100, HorizontalAlignment.Right);
				}
				foreach (ObjectNode node in this)
				{
					string[] nodeList = new string[]{node.Name, node.SizeDisplay, node.SizeOnDiskDisplay} ;
					ListViewItem item = new ListViewItem(nodeList, node.ImageIndex);
					listView.Items.Add(item);
				}
			}
			else
			{
				foreach (ObjectNode node in this)
				{
					// Each hidden object lists its own backup nodes, so the rows from all objects
					// appear together in one view.
					node.DisplayChildren(listView);
				}
			}

		}

		#endregion
	}
}
