/*
 * Backs up each user's personal folder as a single recursive folder-tree item. This is a
 * file-system data backup. Profiles come from PersonalUserProfle, which reads them from the native
 * library. Grouped queries throw because group roots are reported as absent, and restore returns
 * false without acting.
 */
using System;
using System.Collections;


namespace Dratavo.CDPClientCore.Application.Personal
{
	public sealed class PersonalApplication : IUserProfileBackupApplication
	{
		public PersonalApplication()
		{
		}
		/// <summary>
		/// A null profile or an empty PersonalPath gives no items, so users without a personal
		/// folder drop out of the flat list. A null PersonalPath throws on Length.
		/// </summary>
		public static BackupItem[] GetBackupEntries(PersonalUserProfle _profile)
		{
			if (_profile == null || _profile.PersonalPath.Length == 0)
				return new BackupItem[0];
			return new BackupItem[1] { new BackupItem("", _profile.PersonalPath, "", 0, BackupType.FolderTree, false, true, 0, "") };
		}
	#region IBackupApplication Members
		public bool IsFileSystemDataBackup
		{
			get
			{
				return true;
			}
		}
		public bool IsExist()
		{
			return true;
		}
		/// <summary>
		/// _data must be a PersonalUserProfle array; null is written as a zero count.
		/// </summary>
		public void Serialize(IDratavoWriter _writer, object _data)
		{
			PersonalUserProfle.WriteList(_writer, (PersonalUserProfle[])_data);
		}
		public object Deserialize(IDratavoReader _reader)
		{
			return PersonalUserProfle.ReadList(_reader);
		}
		/// <summary>
		/// Joins the items of every local user, so the result can be shorter than the profile list.
		/// </summary>
		public BackupItem[] GetBackupEntries()
		{
			PersonalUserProfle[] profiles = PersonalUserProfle.GetPersonalUserProfles();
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
		/// Profiles of any other IUserProfile type make the cast throw InvalidCastException.
		/// </summary>
		public BackupItem[] GetBackupEntries(IUserProfile _profile)
		{
			return PersonalApplication.GetBackupEntries((PersonalUserProfle)_profile);
		}
		/// <summary>
		/// Always throws, in line with IsGroupRootsExist returning false.
		/// </summary>
		public BackupItemGroup[] GetGroupBackupEntries(IUserProfile _profile)
		{
			throw new InvalidOperationException();
		}
		public bool IsGroupRootsExist()
		{
			return false;
		}
		public bool Restore(DratavoConnection _connection)
		{
			return false;
		}
		public IUserProfile[] GetLocalUserProfiles()
		{
			return PersonalUserProfle.GetPersonalUserProfles();
		}
		public IUserProfile GetCurrentUserProfile()
		{
			return PersonalUserProfle.GetCurrentUserPersonalUserProfle();
		}
	#endregion
	}
}
