/*
 * One user's personal folder location: user name, SID and path, with its binary reader and writer.
 * Each record is three strings in that order, and list forms carry a leading count. A null list is
 * written as a count of 0 and reads back as an empty array. The static getters call the native
 * library, turn a non-zero error pointer into a thrown DratavoException, and otherwise decode and
 * free the result buffer.
 */
using System;

namespace Dratavo.CDPClientCore.Application.Personal
{
	[Serializable]
	public sealed class PersonalUserProfle : IUserProfile
	{
		public string UserName;
		public string UserSid;
		public string PersonalPath;
		public PersonalUserProfle()
		{
		}
		public PersonalUserProfle(string _userName, string _userSid, string _personalPath)
		{
			this.UserName = _userName;
			this.UserSid = _userSid;
			this.PersonalPath = _personalPath;
		}
	#region Reader/Writer
		/// <summary>
		/// Reads UserName, UserSid and PersonalPath in the same order Write emits them.
		/// </summary>
		internal static PersonalUserProfle Read(IDratavoReader _reader)
		{
			return new PersonalUserProfle(
				_reader.readString(),
				_reader.readString(),
				_reader.readString()
				);
		}
		/// <summary>
		/// The uint32 count fixes the array size before any record is read.
		/// </summary>
		internal static PersonalUserProfle[] ReadList(IDratavoReader _reader)
		{
			PersonalUserProfle[] inst = new PersonalUserProfle[_reader.readUInt32()];
			for (int i = 0; i < inst.Length; i++)
				inst[i] = PersonalUserProfle.Read(_reader);
			return inst;
		}
		internal void Write(IDratavoWriter _writer)
		{
			_writer.writeString(UserName);
			_writer.writeString(UserSid);
			_writer.writeString(PersonalPath);
		}
		internal static void WriteList(IDratavoWriter _writer, PersonalUserProfle[] _list)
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
		/// <summary>
		/// Owns the pointer: zero gives an empty array, and any other value is freed in finally
		/// even when decoding throws.
		/// </summary>
		internal static PersonalUserProfle[] ReadList(IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
				return new PersonalUserProfle[0];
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
		/// Returns the first decoded profile, or null when the library returns a zero pointer or no
		/// records.
		/// </summary>
		public static PersonalUserProfle GetCurrentUserPersonalUserProfle()
		{
			IntPtr ptr1;
			IntPtr ptr2 = IntPtr.Zero;
			ptr1 = LibraryWrap.GetCurrentUserWindowsPersonalUserProfle_(ref ptr2);
			if (ptr2 != IntPtr.Zero)
				throw DratavoException.Read(ptr2);
			PersonalUserProfle[] profiles = PersonalUserProfle.ReadList(ptr1);
			if (profiles != null && profiles.Length > 0)
				return profiles[0];
			return null;
		}
		/// <summary>
		/// A zero result pointer gives an empty array, not null.
		/// </summary>
		public static PersonalUserProfle[] GetPersonalUserProfles()
		{
			IntPtr ptr1;
			IntPtr ptr2 = IntPtr.Zero;			
			ptr1 = LibraryWrap.GetWindowsPersonalUserProfles_(ref ptr2);
			if (ptr2 != IntPtr.Zero)
				throw DratavoException.Read(ptr2);
			return PersonalUserProfle.ReadList(ptr1);
		}
	}
}
