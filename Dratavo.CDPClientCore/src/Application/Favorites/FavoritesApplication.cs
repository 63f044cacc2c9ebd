/*
 * Exposes each local user's Favorites folder as a file-system backup source. Profiles come from
 * FavoritesUserProfle, and GetBackupEntries maps every profile to at most one folder entry and
 * joins the results into one array. Serialize and Deserialize use FavoritesUserProfle's
 * count-prefixed list format. Grouped entries throw InvalidOperationException, and Restore returns
 * false.
 */
using System;
using System.Collections;
using System.IO;

namespace Dratavo.CDPClientCore.Application.Favorites {
	/// <summary>
	/// Class backups Favorites files
	/// </summary>
	public sealed class FavoritesApplication : IUserProfileBackupApplication, IBackupApplication {
		public FavoritesApplication() {
		}

		public bool IsFileSystemDataBackup {
			get { return true; }
		}
		public bool IsExist() {
			return true;
		}

		public void Serialize(IDratavoWriter _writer, object _data) {
			FavoritesUserProfle.WriteList(_writer, (FavoritesUserProfle[]) _data);
		}
		public object Deserialize(IDratavoReader _reader) {
			return FavoritesUserProfle.ReadList(_reader);
		}

		public BackupItem[] GetBackupEntries() {
			FavoritesUserProfle[] userProfile = FavoritesUserProfle.GetFavoritesUserProfles();
			ArrayList dratavoList = new ArrayList();
			for (int index = 0; index < userProfile.Length; ++index) {
				dratavoList.AddRange(GetBackupEntries(userProfile[index]));
			}
			return (BackupItem[]) dratavoList.ToArray(typeof(BackupItem));
		}

		public BackupItemGroup[] GetGroupBackupEntries() {
			throw new InvalidOperationException();
		}

		/// <summary>
		/// The cast throws InvalidCastException when given a profile of another application's type,
		/// such as a desktop profile.
		/// </summary>
		public BackupItem[] GetBackupEntries(IUserProfile _profile) {
			return GetBackupEntries((FavoritesUserProfle) _profile);
		}
		public BackupItemGroup[] GetGroupBackupEntries(IUserProfile _profile) {
			throw new InvalidOperationException();
		}

		/// <summary>
		/// A null profile or an empty FavoritesPath yields an empty array; otherwise the result is
		/// one BackupType.Folder entry rooted at that path.
		/// </summary>
		public static BackupItem[] GetBackupEntries(FavoritesUserProfle _profile) {
			if (_profile == null || _profile.FavoritesPath.Length == 0) {
				return new BackupItem[0];
			}
			BackupItem[] result = new BackupItem[1];
			result[0] = new BackupItem("", _profile.FavoritesPath, "", 0, BackupType.Folder, false, true, 0, "");
			return result;
		}

		public bool IsGroupRootsExist() {
			return false;
		}

		public bool Restore(DratavoConnection _connection) {
			return false;
		}

		public IUserProfile[] GetLocalUserProfiles() {
			return FavoritesUserProfle.GetFavoritesUserProfles();
		}

		public IUserProfile GetCurrentUserProfile() {
			return FavoritesUserProfle.GetCurrentUserFavoritesUserProfle();
		}
	}
}
