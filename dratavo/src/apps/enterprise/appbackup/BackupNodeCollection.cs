/*
 * Holds the BackupNode items that belong to one ObjectNode. It offers lookup by position or by
 * name, an in-place sort, and size totals summed over its items. It can also render itself into a
 * ListView whose columns depend on whether the parent's AppNode is a server app or a client app.
 * The parent is fixed at construction and is read again on every DisplayContents call.
 */
using System;
using System.Windows.Forms;

namespace dratavo.apps.enterprise.appbackup
{
	public class BackupNodeCollection : System.Collections.CollectionBase, IAppBackupNodeCollection
	{
		/// <summary>
		/// Owning object node. DisplayContents reads its AppNode, so it must be non-null before the
		/// list is drawn.
		/// </summary>
		protected ObjectNode _parent = null;

		public BackupNodeCollection(ObjectNode parent)
		{
			_parent = parent;
		}

		public ObjectNode ObjectNode
		{
			get
			{
				return _parent;
			}
		}

		/// <summary>
		/// Sorts in place using the default comparer, so each BackupNode must be comparable to the
		/// others; otherwise ArrayList.Sort throws before the collection is cleared.
		/// </summary>
		public void Sort()
		{
			// The items are copied out first, because Clear below empties the underlying list the
			// copy was taken from.
			System.Collections.ArrayList list = new System.Collections.ArrayList(this.List);
			list.Sort();
			this.Clear();
			foreach (BackupNode backupNode in list)
			{
				this.Add(backupNode);
			}
		}

		public BackupNode this[int index]
		{
			get
			{
				return (BackupNode)this.List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}

		/// <summary>
		/// Linear search that returns the first node whose Name matches exactly, or null when none
		/// does.
		/// </summary>
		public BackupNode this[string name]
		{
			get
			{
				foreach (BackupNode backupNode in this.List)
				{
					if (backupNode.Name == name)
					{
						return backupNode;
					}
				}
				return null;
			}
		}

		public int Add(BackupNode backupNode)
		{
			return this.List.Add(backupNode);
		}
		
		public int IndexOf(BackupNode backupNode) 
		{
			return this.List.IndexOf(backupNode);
		}

		public void Insert(int index, BackupNode backupNode) 
		{
			this.List.Insert(index, backupNode);
		}

		public void Remove(BackupNode backupNode) 
		{
			this.List.Remove(backupNode);
		}

		public bool Contains(BackupNode backupNode) 
		{
			return this.List.Contains(backupNode);
		}

		public string AttrName
		{
			get
			{
				return dratavo.arch.lang.CDPLang.GetCDPLang().GetString("T1169", "Backups");
			}
		}

		/// <summary>
		/// Total size of all files in backups
		/// </summary>
		public System.Int64 Size
		{
			// Sums each node's Size. An empty collection gives 0.
			get
			{
				Int64 size = 0;
				foreach (BackupNode backupNode in this)
				{
					size += backupNode.Size;
				}
				return size;
			}
		}

		public System.Int64 SizeOnDisk
		{
			get
			{
				Int64 size = 0;
				foreach (BackupNode backupNode in this)
				{
					size += backupNode.SizeOnDisk;
				}
				return size;
			}
		}

		/// <summary>
		/// Only the columns are cleared here. Rows are appended to whatever items the ListView
		/// already holds.
		/// </summary>
		public void DisplayContents(System.Windows.Forms.ListView listView)
		{
			listView.Columns.Clear();
			dratavo.arch.lang.CDPLang langLib = dratavo.arch.lang.CDPLang.GetCDPLang();
			// Server apps get four columns, with the backup type first; client apps get three. An
			// AppNode that is neither gets no columns and no rows after the clear.
			if (_parent.AppNode is IServerApp)
			{
				listView.Columns.Add(langLib.GetString("T1170", "Backup Type"), 100, HorizontalAlignment.Left);
				listView.Columns.Add(langLib.GetString("T1171", "Backup Date"), 150, HorizontalAlignment.Left);
				listView.Columns.Add(langLib.GetString("T1051", "Size"), 100, HorizontalAlignment.Right);
				listView.Columns.Add(langLib.GetString("T1382", "Size on Disk"), 100, HorizontalAlignment.Right);
				foreach (BackupNode backupNode in this)
				{
					string[] strRows = new string[4];
					// Enum.GetName gives the declared member name of the backup type, or null if
					// the value matches no member.
					strRows[0] = System.Enum.GetName(typeof(Dratavo.CDPClientCore.Application.DataBackupType), backupNode.DataBackupType);
					strRows[1] = backupNode.BackupDateTimeDisplay;
					strRows[2] = backupNode.SizeDisplay;
					strRows[3] = backupNode.SizeOnDiskDisplay;
					// Each row's icon comes from the node's ImageIndex in the ListView's image
					// list.
					System.Windows.Forms.ListViewItem lvi = new System.Windows.Forms.ListViewItem(strRows, backupNode.ImageIndex);
					listView.Items.Add(lvi);
				}
			}
			else if (_parent.AppNode is IClientApp)
			{
				listView.Columns.Add(langLib.GetString("T1171", "Backup Date"), 150, HorizontalAlignment.Left);
				listView.Columns.Add(langLib.GetString("T1051", "Size"), 100, HorizontalAlignment.Right);
				listView.Columns.Add(langLib.GetString("T1382", "Size on Disk"), 100, HorizontalAlignment.Right);
				foreach (BackupNode backupNode in this)
				{
					string[] strRows = new string[3];
					strRows[0] = backupNode.BackupDateTimeDisplay;
					strRows[1] = backupNode.SizeDisplay;
					strRows[2] = backupNode.SizeOnDiskDisplay;
					System.Windows.Forms.ListViewItem lvi = new System.Windows.Forms.ListViewItem(strRows, backupNode.ImageIndex);
					listView.Items.Add(lvi);
				}
			}

		}

	}
}
