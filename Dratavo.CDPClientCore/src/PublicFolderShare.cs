/*
 * Records a folder shared with a public user, along with a notification flag. It parses lists of
 * shares from a reader or from a native buffer, and orders shares case-insensitively by owner
 * path, then path name, then public user id.
 */
using System;


namespace Dratavo.CDPClientCore
{
	[Serializable]
	public class PublicFolderShare : IComparable
	{
		public readonly string OwnerPath;
		public readonly string PathName;
		public readonly string PublicUserId;
		public readonly bool SendNotification;

		public PublicFolderShare()
		{
		}

		public PublicFolderShare(string _ownerPath, string _pathName, string _publicUserId, bool _sendNotification)
		{
			this.OwnerPath = _ownerPath;
			this.PathName = _pathName;
			this.PublicUserId = _publicUserId;
			this.SendNotification = _sendNotification;
		}

		internal static PublicFolderShare Read(IDratavoReader _reader)
		{
			// Wire order is owner path, path name, public user id, then the bool flag.
			return new PublicFolderShare(_reader.readString(), _reader.readString(), _reader.readString(), _reader.readBool());
		}

		internal static PublicFolderShare[] ReadList(IDratavoReader _reader)
		{
			PublicFolderShare[] Array = new PublicFolderShare[_reader.readUInt32()];

			for(int i = 0; i != Array.Length; i++)
			{
				Array[i] = Read(_reader);
			}

			return Array;
		}

		internal static PublicFolderShare[] ReadList(IntPtr ptr)
		{
			if(IntPtr.Zero == ptr)
			{
				return new PublicFolderShare[0];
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

		/// <summary>
		/// SendNotification takes no part in the comparison, so two shares that differ only in that
		/// flag compare equal. A non-null object of another type throws InvalidCastException.
		/// </summary>
		public int CompareTo(object _obj)
		{
			if(_obj == null)
			{
				return 1;
			}

			PublicFolderShare Obj = _obj as PublicFolderShare;

			if(_obj != null && Obj == null)
			{
				throw new InvalidCastException();
			}

			if(Obj == null)
			{
				return 1;
			}

			int Result = String.Compare(this.OwnerPath, Obj.OwnerPath, true);

			if(Result == 0)
			{
				Result = String.Compare(this.PathName, Obj.PathName, true);
			}

			if(Result == 0)
			{
				Result = String.Compare(this.PublicUserId, Obj.PublicUserId, true);
			}

			return Result;
		}
	}
}
