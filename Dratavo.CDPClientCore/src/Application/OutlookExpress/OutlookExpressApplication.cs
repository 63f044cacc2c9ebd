/*
 * Builds backup item lists for a mail client's per-user data: the address book file and every
 * store file of every mail profile, each split into a directory and a file name. Profiles come
 * from OutlookExpressUserProfle, which fetches them from the native library, and serialization is
 * handed to that class's list reader and writer. The flat form joins the items of all local users.
 * The grouped form works per user only, putting the address book in one group and all store files
 * in another. Restore does nothing and returns false.
 */
using System;
using System.Collections;

namespace Dratavo.CDPClientCore.Application.OutlookExpress
{
	public sealed class OutlookExpressApplication : IUserProfileBackupApplication
	{
		public OutlookExpressApplication()
		{
		}
		/// <summary>
		/// An empty AddressBook means there is no address book, and a null one throws on Length.
		/// The address book item comes first, then store files in profile order and file order; a
		/// profile with no store files adds nothing.
		/// </summary>
		public static BackupItem[] GetBackupEntries(OutlookExpressUserProfle _profile)
		{
			ArrayList backupEntries = new ArrayList();
			OutlookExpressProfle[] profiles = _profile.Profiles;
			if (_profile.AddressBook.Length > 0)
				backupEntries.Add(new BackupItem("", System.IO.Path.GetDirectoryName(_profile.AddressBook), System.IO.Path.GetFileName(_profile.AddressBook), 0, BackupType.Folder, false, true, 0, ApplicationBackupItem.MSOutlookExpress));
			for (int i = 0; i < profiles.Length; i++)
				for (int j = 0; j < profiles[i].StoreFiles.Length; j++)
					backupEntries.Add(new BackupItem("", System.IO.Path.GetDirectoryName(profiles[i].StoreFiles[j]), System.IO.Path.GetFileName(profiles[i].StoreFiles[j]), 1, BackupType.Folder, false, true, 0, ApplicationBackupItem.MSOutlookExpress));
			return (BackupItem[])backupEntries.ToArray(typeof(BackupItem));
		}
		public static BackupItemGroup[] GetGroupBackupEntries(OutlookExpressUserProfle _profile)
		{
			// Slots are counted up front. With an address book and at least one profile there are
			// 2 slots; with no address book the single "Mail & News" group sits at index 0; with
			// neither the result is empty.
			BackupItemGroup[] backupGroupEntries = new BackupItemGroup[((_profile.AddressBook.Length > 0)?1:0) + ((_profile.Profiles.Length > 0)?1:0)];
			ArrayList backupEntries = new ArrayList();
			OutlookExpressProfle[] profiles = _profile.Profiles;
			if (_profile.AddressBook.Length > 0)
			{
				backupGroupEntries[0] = new BackupItemGroup();
				backupGroupEntries[0].Description = "Address book";
				backupGroupEntries[0].BackupEntries = new BackupItem[] { new BackupItem("", System.IO.Path.GetDirectoryName(_profile.AddressBook), System.IO.Path.GetFileName(_profile.AddressBook), 0, BackupType.Folder, false, true, 0, ApplicationBackupItem.MSOutlookExpress) };
			}
			// A group is still created when profiles exist but none has store files; its entry
			// array is then empty.
			if (profiles.Length > 0)
			{
				for (int i = 0; i < profiles.Length; i++)
					for (int j = 0; j < profiles[i].StoreFiles.Length; j++)
						backupEntries.Add(new BackupItem("", System.IO.Path.GetDirectoryName(profiles[i].StoreFiles[j]), System.IO.Path.GetFileName(profiles[i].StoreFiles[j]), 1, BackupType.Folder, false, true, 0, ApplicationBackupItem.MSOutlookExpress));
				// The mail group goes after the address book group when that group exists and
				// takes slot 0 otherwise.
				int idx = ((_profile.AddressBook.Length > 0)?1:0);
				backupGroupEntries[idx] = new BackupItemGroup();
				backupGroupEntries[idx].Description = "Mail & News";
				backupGroupEntries[idx].BackupEntries = (BackupItem[])backupEntries.ToArray(typeof(BackupItem));
			}
			return backupGroupEntries;
		}
	#region IBackupApplication Members
		public bool IsFileSystemDataBackup
		{
			get
			{
				return false;
			}
		}
		public bool IsExist()
		{
			return true;
		}
		/// <summary>
		/// _data must be an OutlookExpressUserProfle array. A null array passes the cast and is
		/// written as a zero count.
		/// </summary>
		public void Serialize(IDratavoWriter _writer, object _data)
		{
			OutlookExpressUserProfle.WriteList(_writer, (OutlookExpressUserProfle[])_data);
		}
		public object Deserialize(IDratavoReader _reader)
		{
			return OutlookExpressUserProfle.ReadList(_reader);
		}
		/// <summary>
		/// Uses every local user profile the native library reports; a library error comes back as
		/// a thrown DratavoException.
		/// </summary>
		public BackupItem[] GetBackupEntries()
		{
			OutlookExpressUserProfle[] profiles = OutlookExpressUserProfle.GetOutlookExpressUserProfles();
			ArrayList backupEntries = new ArrayList();
			for (int i = 0; i < profiles.Length; i++)
				backupEntries.AddRange(GetBackupEntries(profiles[i]));
			return (BackupItem[])backupEntries.ToArray(typeof(BackupItem));
		}
		public BackupItemGroup[] GetGroupBackupEntries()
		{
			throw new InvalidOperationException();
		}
	#endregion
	#region IUserProfileBackupApplication Members
		/// <summary>
		/// Any IUserProfile that is not an OutlookExpressUserProfle makes the cast throw
		/// InvalidCastException.
		/// </summary>
		public BackupItem[] GetBackupEntries(IUserProfile _profile)
		{
			return OutlookExpressApplication.GetBackupEntries((OutlookExpressUserProfle)_profile);
		}
		public BackupItemGroup[] GetGroupBackupEntries(IUserProfile _profile)
		{
			return GetGroupBackupEntries((OutlookExpressUserProfle)_profile);
		}
		public bool IsGroupRootsExist()
		{
			return true;
		}
		public bool Restore(DratavoConnection _connection)
		{
			return false;
		}
		public IUserProfile[] GetLocalUserProfiles()
		{
			return OutlookExpressUserProfle.GetOutlookExpressUserProfles();
		}
		public IUserProfile GetCurrentUserProfile()
		{
			return OutlookExpressUserProfle.GetCurrentUserOutlookExpressUserProfle();
		}
	#endregion
	}
}
