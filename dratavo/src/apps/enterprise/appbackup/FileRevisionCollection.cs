/*
 * A typed list of FileRevision items. It can be searched by position or by exact modification
 * time, and the add, insert, remove and lookup members all go to the inner list.
 */
using System;
using System.Collections;

namespace dratavo.apps.enterprise.appbackup
{
	public class FileRevisionCollection : CollectionBase
	{
		public FileRevisionCollection()
		{
		}

		public FileRevision this[int index]
		{
			get
			{
				return (FileRevision)this.List[index];
			}
			set
			{
				this.List[index] = (FileRevision)value;
			}
		}

		/// <summary>
		/// Returns the first revision whose Modified is exactly equal to the argument, or null.
		/// DateTime equality compares ticks only, so a revision a second off is not found.
		/// </summary>
		public FileRevision this[DateTime modified]
		{
			get
			{
				foreach (FileRevision fileRevision in this.List)
				{
					if (fileRevision.Modified == modified)
					{
						return fileRevision;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Duplicates are accepted; nothing checks whether the revision is already present.
		/// </summary>
		public int Add(FileRevision fileRevision)
		{
			return this.List.Add(fileRevision);
		}
		
		public int IndexOf(FileRevision fileRevision) 
		{			
			return this.List.IndexOf(fileRevision);			
		}

		public void Insert(int index, FileRevision fileRevision) 
		{			
			this.List.Insert(index, fileRevision);			
		}

		public void Remove(FileRevision fileRevision) 
		{			
			this.List.Remove(fileRevision);			
		}

		public bool Contains(FileRevision fileRevision) 
		{			
			return this.List.Contains(fileRevision);			
		}
	}
}
