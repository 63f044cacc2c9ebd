/*
 * One user's mail client settings: user name, SID, default profile, address book path and nested
 * mail profiles. Records are serialized as four strings followed by the nested profile list, which
 * carries its own count. The static getters call the native library with an error out-pointer: a
 * non-zero error pointer becomes a thrown DratavoException, and otherwise the result pointer is
 * decoded and then freed. The IUserProfile methods return the stored name and SID unchanged.
 */
using System;


namespace Dratavo.CDPClientCore.Application.OutlookExpress
{
	[Serializable]
	public sealed class OutlookExpressUserProfle : IUserProfile
	{
		public string UserName;
		public string UserSid;
		public string DefaultProfile;
		public string AddressBook;
		public OutlookExpressProfle[] Profiles;
		public OutlookExpressUserProfle()
		{
		}
		public OutlookExpressUserProfle(string _userName, string _userSid, string _defaultProfile, string _addressBook, OutlookExpressProfle[] _profiles)
		{
			this.UserName = _userName;
			this.UserSid = _userSid;
			this.DefaultProfile = _defaultProfile;
			this.AddressBook = _addressBook;
			this.Profiles = _profiles;
		}
	#region Reader/Writer
		/// <summary>
		/// The order is UserName, UserSid, DefaultProfile, AddressBook and then the nested list,
		/// matching Write. Changing one side without the other shifts every later field.
		/// </summary>
		internal static OutlookExpressUserProfle Read(IDratavoReader _reader)
		{
			return new OutlookExpressUserProfle(
				_reader.readString(),
				_reader.readString(),
				_reader.readString(),
				_reader.readString(),
				OutlookExpressProfle.ReadList(_reader)
				);
		}
		internal static OutlookExpressUserProfle[] ReadList(IDratavoReader _reader)
		{
			OutlookExpressUserProfle[] inst = new OutlookExpressUserProfle[_reader.readUInt32()];
			for (int i = 0; i < inst.Length; i++)
				inst[i] = OutlookExpressUserProfle.Read(_reader);
			return inst;
		}
		internal void Write(IDratavoWriter _writer)
		{
			_writer.writeString(UserName);
			_writer.writeString(UserSid);
			_writer.writeString(DefaultProfile);
			_writer.writeString(AddressBook);
			OutlookExpressProfle.WriteList(_writer, Profiles);
		}
		/// <summary>
		/// A null list is written as count 0, so it reads back as an empty array.
		/// </summary>
		internal static void WriteList(IDratavoWriter _writer, OutlookExpressUserProfle[] _list)
		{
			if (_list == null)
			{
				_writer.writeInt32(0);
			}
			else
			{
				_writer.writeInt32(_list.Length);
				for (int i = 0; i < _list.Length; i++)
					_list[i].Write(_writer);
			}
		}
		internal static OutlookExpressUserProfle[] ReadList(IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
				return new OutlookExpressUserProfle[0];
			try
			{
				return ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				LibraryWrap.FreeMemory(ptr);
			}
		}
	#endregion
	#region IUserProfile Members
		public string GetUserName()
		{
			return UserName;
		}
		public string GetUserSid()
		{
			return UserSid;
		}
	#endregion
		/// <summary>
		/// The error pointer is checked before the result is touched. The method returns the first
		/// decoded profile, or null when the library gives a zero pointer or an empty list.
		/// </summary>
		public static OutlookExpressUserProfle GetCurrentUserOutlookExpressUserProfle()
		{
			IntPtr ptr1;
			IntPtr ptr2 = IntPtr.Zero;
			ptr1 = LibraryWrap.GetCurrentUserMSOutlookExpressUserProfle_(ref ptr2);
			if (ptr2 != IntPtr.Zero)
				throw DratavoException.Read(ptr2);
			OutlookExpressUserProfle[] profiles = OutlookExpressUserProfle.ReadList(ptr1);
			if (profiles != null && profiles.Length > 0)
				return profiles[0];
			return null;
		}
		/// <summary>
		/// Returns an empty array when the library gives a zero result pointer.
		/// </summary>
		public static OutlookExpressUserProfle[] GetOutlookExpressUserProfles()
		{
			IntPtr ptr1;
			IntPtr ptr2 = IntPtr.Zero;
			ptr1 = LibraryWrap.GetMSOutlookExpressUserProfles_(ref ptr2);
			if (ptr2 != IntPtr.Zero)
				throw DratavoException.Read(ptr2);
			return OutlookExpressUserProfle.ReadList(ptr1);
		}
	}
}
