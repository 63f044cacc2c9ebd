/*
 * Keeps the owner nodes of one application node as a typed list. It totals their instances, backup
 * objects and sizes by walking every owner. It also fills a list view, either one row per owner
 * or, when the tree shows a single client, the contents of each owner's instances directly.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using dratavo.arch.lang;
using dratavo.app.ui;

namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// Summary description for OwnerNodeCollection.
	/// </summary>
	public class OwnerNodeCollection : System.Collections.CollectionBase, IAppBackupNodeCollection
	{
		protected AppNode _parent = null;

		public OwnerNodeCollection(AppNode parent)
		{
			_parent = parent;
		}

		public AppNode AppNode
		{
			get { return _parent; }
		}

		public int InstanceCount
		{
			get
			{
				int instanceCount = 0;
				// Sums Instances.Count over every owner; an empty collection gives zero.
				foreach(OwnerNode node in this.InnerList)
				{
					instanceCount += node.Instances.Count;
				}
				return instanceCount;
			}
		}

		public int BackupObjectCount
		{
			get
			{
				int objectCount = 0;
				// Counts objects two levels down, adding the object count of each instance of each
				// owner.
				foreach(OwnerNode node in this.InnerList)
				{
					foreach(InstanceNode instanceNode in node.Instances)
					{
						objectCount = objectCount + instanceNode.ObjectNodes.Count;
					}
				}
				return objectCount;
			}
		}

		public bool DisplayInTree
		{
			// Owners are shown as their own level only when the tree holds more than one client.
			get { return !this.AppNode.AppNodes.SingleClient; }
		}

		public OwnerNode this[int index]
		{
			get { return (OwnerNode)this.List[index]; }
			set { this.List[index] = value; }
		}

		public OwnerNode this[string name]
		{
			get 
			{
				// Returns the first owner whose name matches exactly, or null when none does.
				foreach(OwnerNode node in InnerList)
				{
					if(node.Name == name) return node;
				}
				return null;
			}
		}

		public int Add(OwnerNode ownerNode)
		{
			return List.Add(ownerNode);
		}

		public int IndexOf(OwnerNode ownerNode)
		{
			return List.IndexOf(ownerNode);
		}

		public void Insert(int index, OwnerNode ownerNode)
		{
			List.Insert(index, ownerNode);
		}

		public void Remove(OwnerNode ownerNode)
		{
			List.Remove(ownerNode);
		}

		public bool Contains(OwnerNode ownerNode)
		{
			return List.Contains(ownerNode);
		}

		#region implements IAppBackupNodeCollection

		public string AttrName
		{
			get
			{
				// Stays empty when the application node is neither a ServerApp nor a ClientApp.
				string attrName = String.Empty;
				if(this.AppNode is ServerApp)
				{
					attrName = CDPLang.GetCDPLang().GetString("T1202","Servers");
				}
				else if(this.AppNode is ClientApp)
				{
					attrName = CDPLang.GetCDPLang().GetString("T1086","Agents");
				}
				return attrName;
			}
		}

		public long Size
		{
			get
			{
				long size = 0;
				foreach(OwnerNode node in this)
				{
					// Reading each owner's Size fills that owner's lazy cache as a side effect.
					size += node.Size;
				}
				return size;
			}
		}

		public long SizeOnDisk
		{
			get
			{
				long sizeOnDisk = 0;
				foreach(OwnerNode node in this)
				{
					sizeOnDisk += node.SizeOnDisk;
				}
				return sizeOnDisk;
			}
		}

		public void DisplayContents(ListView listView)
		{
			if(this.DisplayInTree)
			{
				// Columns are added only to an empty list view, so refilling a view that already
				// has headers keeps them.
				if(listView.Columns.Count == 0)
				{	
					// The empty-named owner exists only to supply the "Server" or "Agent" header
					// text for the parent's application type.
					OwnerNode dummy = new OwnerNode(String.Empty, this.AppNode);

					listView.Columns.Add(dummy.AttrName, 150, HorizontalAlignment.Left);
				    listView.Columns.Add(CDPLang.GetCDPLang().GetString("T1051","Size"), 100, HorizontalAlignment.Right);
			    	listView.Columns.Add(CDPLang.GetCDPLang().GetString("T1382","Size on Disk"), 100, HorizontalAlignment.Right);
				}
		
				foreach(OwnerNode node in this.InnerList)
				{
					string[] content = {node.Name, node.SizeDisplay, node.SizeOnDiskDisplay};
					ListViewItem lvi = new ListViewItem(content, node.ImageIndex);
					listView.Items.Add(lvi);
				}
			}
			else
			{
				// In single-client mode the owner level is skipped and the instances of every
				// owner are listed in its place.
				foreach(OwnerNode node in this.InnerList)
				{
                    node.Instances.DisplayContents(listView);
				}
			}
		}

		#endregion
	}
}
