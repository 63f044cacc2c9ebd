/*
 * Holds one user's name, SID and Favorites folder path, and converts lists of them between native
 * buffers and managed arrays. The static getters call a native function, turn a non-zero error
 * handle into a DratavoException, and then let ReadList(IntPtr) parse and free the returned
 * buffer. The buffer layout is a count followed by name, SID and path strings for each profile.
 * The same layout is produced by WriteList and consumed by ReadList(IDratavoReader).
 */
using System;

namespace Dratavo.CDPClientCore.Application.Favorites {
	[Serializable]
	public sealed class FavoritesUserProfle : IUserProfile {
		public string UserName;
		public string UserSid;
		public string FavoritesPath;

		public FavoritesUserProfle() {
		}
		public FavoritesUserProfle(string _userName, string _userSid, string _favoritesPath) {
			UserName = _userName;
			UserSid = _userSid;
			FavoritesPath = _favoritesPath;
		}
		internal static FavoritesUserProfle Read(IDratavoReader _reader) {
			return new FavoritesUserProfle(_reader.readString(), _reader.readString(), _reader.readString());
		}
		internal static FavoritesUserProfle[] ReadList(IDratavoReader _reader) {
			// The count is read as unsigned and cast to int; a count of 0 gives an empty array,
			// and each element then reads three strings.
			int count = (int) _reader.readUInt32();
			FavoritesUserProfle[] dratavoList = new FavoritesUserProfle[count];
			for (int index = 0; index < dratavoList.Length; ++index) {
				dratavoList[index] = Read(_reader);
			}
			return dratavoList;
		}
		internal void Write(IDratavoWriter _writer) {
			_writer.writeString(UserName);
			_writer.writeString(UserSid);
			_writer.writeString(FavoritesPath);
		}
		/// <summary>
		/// Writes the count and then each profile's three strings, and a null list becomes count 0.
		/// A null element inside the list throws NullReferenceException at its Write call.
		/// </summary>
		internal static void WriteList(IDratavoWriter _writer, FavoritesUserProfle[] _list) {
			if (_list == null) {
				_writer.writeInt32(0);
				return;
			}
			_writer.writeInt32(_list.Length);
			for (int i = 0; i < _list.Length; ++i) {
				_list[i].Write(_writer);
			}
		}

		internal static FavoritesUserProfle[] ReadList(IntPtr ptr) {
			if (ptr == IntPtr.Zero) {
				return new FavoritesUserProfle[0];
			}
			try {
				return ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally {
				LibraryWrap.FreeMemory(ptr);
			}
		}

		#region IUserProfile members

		public string GetUserName() {
			return this.UserName;
		}
		public string GetUserSid() {
			return this.UserSid;
		}

		#endregion

		#region static api functions
		/// <summary>
		/// The error handle is checked before the buffer is parsed. The first profile is returned,
		/// or null if the list is empty.
		/// </summary>
		public static FavoritesUserProfle GetCurrentUserFavoritesUserProfle() {
			IntPtr ptr;
			IntPtr hDratavoError = IntPtr.Zero;
			ptr = LibraryWrap.GetCurrentUserWindowsFavoritesUserProfle_(ref hDratavoError);
			if (hDratavoError != IntPtr.Zero) {
				throw DratavoException.Read(hDratavoError);
			}
			FavoritesUserProfle[] result = FavoritesUserProfle.ReadList(ptr);
			return (result != null && result.Length > 0) ? result[0] : null;
		}

		public static FavoritesUserProfle[] GetFavoritesUserProfles() {
			IntPtr ptr;
			IntPtr hDratavoError = IntPtr.Zero;
			ptr = LibraryWrap.GetWindowsFavoritesUserProfles_(ref hDratavoError);
			if (hDratavoError != IntPtr.Zero) {
				throw DratavoException.Read(hDratavoError);
			}
			return FavoritesUserProfle.ReadList(ptr);
		}
		#endregion
	}
}
