using System;
using System.Runtime.InteropServices;

namespace Dratavo.CDPClientCore
{
	#region Serializable form (without IntPtr)
	/// <summary>
	/// SQLite style closed date, thus allows to record time in structs passed to
	/// dlls. Yet with convertion routines to the well known system datatype .NET has.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=8)]
	internal struct Timestamp
	{
		/// <summary>
		/// The layout is sequential so it matches the native struct. The field order and sizes must
		/// not change: 2+1+1+1+1+2 = 8 bytes.
		/// </summary>
		public ushort Year;
		public byte Month;
		public byte Day;
		public byte Hour;
		public byte Minute;
		public ushort SecondsAndFractions;

		public byte Second
		{
			get
			{
				// The low 6 bits hold the seconds and the next 10 bits the milliseconds. For
				// example, 30 s 500 ms packs to 500<<6 | 30 = 32030.
				return (byte)(SecondsAndFractions & 0x3F);
			}
			set
			{
				// The value is ORed in without masking, so it must be 0 to 63 or it spills into
				// the millisecond bits.
				SecondsAndFractions = (ushort)((SecondsAndFractions & ~(ushort)0x3F) | value);
			}
		}
		public ushort MilliSecond
		{
			get
			{
				return (ushort)((SecondsAndFractions >> 6) & 0x3FF);
			}
			set
			{
				// The cast to ushort drops any bits shifted past 16, so milliseconds must be 0 to
				// 1023.
				SecondsAndFractions = (ushort)((value  << 6) | (SecondsAndFractions & 0x3F));
			}
		}

		public Timestamp(int _year, int _month, int _day, int _hour, int _minute, int _second, int _millisecond)
		{
			Year = (ushort)_year;
			Month = (byte)_month;
			Day = (byte)_day;
			Hour = (byte)_hour;
			Minute = (byte)_minute;
			SecondsAndFractions = 0; // make sure the bits not assigned below are 0
			Second = (byte)_second;
			MilliSecond = (ushort)_millisecond;
		}

        /// <summary>
        /// This uses the same packing as the constructor. The year is cast to ushort and the other
        /// parts to byte.
        /// </summary>
        public static Timestamp GetTimestamp(DateTime time)
        {
            Timestamp _new;

            _new.Year = (ushort)time.Year;
            _new.Month = (byte)time.Month;
            _new.Day = (byte)time.Day;
            _new.Hour = (byte)time.Hour;
            _new.Minute = (byte)time.Minute;
            _new.SecondsAndFractions = 0; // make sure the bits not assigned below are 0
            _new.Second = (byte)time.Second;
            _new.MilliSecond = (ushort)time.Millisecond;

            return _new;
        }

		/// <summary>
		/// The input is milliseconds on the file-time scale, so it is multiplied by 10000 to get
		/// 100 ns ticks; for example, 1 gives 10000. Zero or an out-of-range value gives
		/// DateTime.MinValue.
		/// </summary>
		public static DateTime convertToDateTime(UInt64 _datetime)
		{
			//_datetime is the File Time in miliseconds as opposed to the CDP files system time.
			if (_datetime == 0)
				return DateTime.MinValue;
			try
			{
				return DateTime.FromFileTimeUtc((Int64)_datetime * 10000);
			}
			catch
			{ return DateTime.MinValue; }

		}

		public static UInt64 getUInt64(DateTime _datetime)
		{
			// Integer division drops any ticks below a millisecond. ToFileTimeUtc throws for dates
			// before 1601.
			return (UInt64)(_datetime.ToFileTimeUtc() / 10000);
		}
		
		#region Conversion operators
		/// <summary>
		/// Fields that form no valid date, such as month 0 or second 60, give DateTime.MinValue
		/// instead of throwing.
		/// </summary>
		public static explicit operator DateTime(Timestamp t)
		{
			try
			{
				return new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, t.MilliSecond);
			}
			catch
			{
				return DateTime.MinValue;
			}
		}

		public static explicit operator Timestamp(DateTime t)
		{
			return new Timestamp(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, t.Millisecond);
		}
		#endregion
	}
	/// <summary>
	/// The layout is sequential with Pack 8 so it matches the native struct. The field order and
	/// types fix the offsets.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct FeatureSet
	{
		public ushort id;
		public uint version;
		public short op;
	}

	/// <summary>
	/// user profile for CDP accounts
	/// </summary>
	[Serializable()]
	public class UserProfile : IComparable
	{
		/// <summary>
		/// These fields are readonly and set only by the constructor. The default constructor
		/// leaves the strings null and the flags false.
		/// </summary>
		public readonly string Email;
		public readonly string Password;
		public readonly string Key;
		public readonly string Name;
		public readonly bool SendInvitation;    // used on to cdb interface, no meaning for anyone else
		public readonly bool SendPasswordReset; // used on to cdb interface, no meaning for anyone else

		public UserProfile()
		{
		}

		public UserProfile(string _email, string _password, string _key, string _name, bool _sendInvitation, bool _sendPasswordReset)
		{
			Email               = _email;
			Password            = _password;
			Key                 = _key;
			Name                = _name;
			SendInvitation      = _sendInvitation;
			SendPasswordReset   = _sendPasswordReset;
		}

		#region Write and read over stream
		/// <summary>
		/// Reads a UserProfile from a stream
		/// </summary>
		/// <param name="_reader">stream to read from</param>
		/// <returns>the read UserProfile</returns>
		internal static UserProfile Read(IDratavoReader _reader)
		{
			// The read order is email, password, key, name, then the two flags.
			return new UserProfile(
				_reader.readString(),
				_reader.readString(),
				_reader.readString(),
				_reader.readString(),
				_reader.readBool(),
				_reader.readBool()
				);
		}

		/// <summary>
		/// Read a UserProfile list from a stream
		/// </summary>
		/// <param name="_reader">stream to read from</param>
		/// <returns>the read UserProfiles</returns>
		internal static UserProfile[] ReadList(IDratavoReader _reader)
		{
			UserProfile[] arr = new UserProfile[(int)_reader.readUInt32()];
			for (int i = 0; i < arr.Length; ++i)
				arr[i] = Read(_reader);

			return arr;
		}
		#endregion

		#region Special read methods for unmanaged memory

		/// <summary>
		/// Read from unmanaged memory location and free the memory after
		/// deserializing it.
		/// </summary>
		/// <param name="ptr">ptr to the start of the UserProfile list</param>
		/// <returns>deserialized UserProfiles</returns>
		internal static UserProfile[] ReadList(System.IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
			{
				// shortcut at worst case
				return new UserProfile[0];
			}
			else
			{
				try
				{
					return ReadList(DratavoStreamUtility.GetReader(ptr));
				}
				finally
				{
					// free the memory at any rate (when we read from memory we always free it after reading, no option for the external wrapper)
					LibraryWrap.FreeMemory(ptr);
				}
			}
		}
		#endregion

		#region IComparable Members

		/// <summary>
		/// Profiles are ordered by Email without regard to case. A plain string is matched against
		/// Email.
		/// </summary>
		public int CompareTo(object obj)
		{
			if(obj==null)
				return 1;

			if (obj is string)
				return  String.Compare(this.Email, (string)obj, true);

			return String.Compare(this.Email, ((UserProfile)obj).Email, true);
		}

		#endregion
	}
	#endregion
}
