/*
 * Exposes each local user's desktop folder as a file-system backup source. GetLocalUserProfiles
 * and GetCurrentUserProfile fetch profiles through DesktopUserProfle, and GetBackupEntries turns
 * each profile into at most one folder entry, then joins the entries from all profiles into one
 * array. Serialize and Deserialize pass profile arrays to DesktopUserProfle's count-prefixed list
 * format. Grouped entries are not supported and throw InvalidOperationException, and Restore
 * returns false.
 */
using System;
using System.Collections;
using System.IO;

namespace Dratavo.CDPClientCore.Application.Desktop {
	/// <summary>
	/// Class backups Desktop files
	/// </summary>
	public sealed class DesktopApplication : IUserProfileBackupApplication, IBackupApplication {
		public DesktopApplication() {
		}

		public bool IsFileSystemDataBackup {
			get { return true; }
		}
		public bool IsExist() {
			return true;
		}

		public void Serialize(IDratavoWriter _writer, object _data) {
			DesktopUserProfle.WriteList(_writer, (DesktopUserProfle[]) _data);
		}
		public object Deserialize(IDratavoReader _reader) {
			return DesktopUserProfle.ReadList(_reader);
		}

		/// <summary>
		/// Flattens the per-profile results; a profile with an empty desktop path adds nothing, so
		/// two profiles where one path is empty give a one-element array.
		/// </summary>
		public BackupItem[] GetBackupEntries() {
			DesktopUserProfle[] userProfile = DesktopUserProfle.GetDesktopUserProfles();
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
		/// The cast throws InvalidCastException if the profile belongs to another application's
		/// profile type.
		/// </summary>
		public BackupItem[] GetBackupEntries(IUserProfile _profile) {
			return GetBackupEntries((DesktopUserProfle) _profile);
		}
		public BackupItemGroup[] GetGroupBackupEntries(IUserProfile _profile) {
			throw new InvalidOperationException();
		}

		public static BackupItem[] GetBackupEntries(DesktopUserProfle _profile) {
			if (_profile == null || _profile.DesktopPath.Length == 0) {
				return new BackupItem[0];
			}
			BackupItem[] result = new BackupItem[1];
			result[0] = new BackupItem("", _profile.DesktopPath, "", 0, BackupType.Folder, false, true, 0, "");
			return result;
		}
		
		public bool IsGroupRootsExist() {
			return false;
		}

		public bool Restore(DratavoConnection _connection) {
			return false;
		}

		public IUserProfile[] GetLocalUserProfiles() {
			return DesktopUserProfle.GetDesktopUserProfles();
		}

		public IUserProfile GetCurrentUserProfile() {
			return DesktopUserProfle.GetCurrentUserDesktopUserProfle();
		}
	}
}
