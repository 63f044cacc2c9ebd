/*
 * Holds a backup exclusion filter and a list of application backup items, and rebuilds policies
 * from a reader stream or from a native buffer that is freed after parsing.
 */
using System;

namespace Dratavo.CDPClientCore
{
	[Serializable]
	public class ClientBackupPolicy
	{
		public string BackupExclusionFilter;
		public AppBackupItem[] AppBackupItems;

		public ClientBackupPolicy()
		{
			this.BackupExclusionFilter = "";
			this.AppBackupItems = new AppBackupItem[0];
		}

		/// <summary>
		/// Null arguments become an empty string and an empty array, so the fields are never null
		/// after this constructor.
		/// </summary>
		public ClientBackupPolicy(string _backupExclusionFilter, AppBackupItem[] _appBackupItems)
		{
			this.BackupExclusionFilter = (_backupExclusionFilter == null ? "" : _backupExclusionFilter);
			this.AppBackupItems = (_appBackupItems == null ? new AppBackupItem[0] : _appBackupItems);
		}

		internal static ClientBackupPolicy Read(IDratavoReader _reader)
		{
			// Wire order is the filter string, then the item list.
			return new ClientBackupPolicy(_reader.readString(), AppBackupItem.ReadList(_reader));
		}

		internal static ClientBackupPolicy[] ReadList(IDratavoReader _reader)
		{
			// A UInt32 count precedes the policies.
			ClientBackupPolicy[] PolicyList = new ClientBackupPolicy[_reader.readUInt32()];

			for(int i = 0; i != PolicyList.Length; i++)
			{
				PolicyList[i] = Read(_reader);
			}

			return PolicyList;
		}

		internal static ClientBackupPolicy Read(IntPtr ptr)
		{
			if(IntPtr.Zero == ptr)
			{
				return null;
			}
			try
			{
				return Read(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				// Runs whether or not parsing throws, so the native buffer is always released.
				LibraryWrap.FreeMemory(ptr);
			}
		}

		internal static ClientBackupPolicy[] ReadList(IntPtr ptr)
		{
			if(IntPtr.Zero == ptr)
			{
				return new ClientBackupPolicy[0];
			}
			try
			{
				return ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				LibraryWrap.FreeMemory(ptr);
			}
		}
	}
}
