using System;

namespace Dratavo.CDPClientCore
{
	#region Serializable form (without IntPtr) that might be needed for .NET Remoting
	/// <summary>
	/// Represents a drive within the system
	/// </summary>
	[Serializable()]
	public sealed class StorageFreeSpace
	{
		#region Public members
		public ulong Capacity;
		public ulong Used;
		public byte Scope;
		public string Name;
		#endregion

		#region Constructors

		/// <summary>
		/// Leaves Name null and every number 0.
		/// </summary>
		public StorageFreeSpace()
		{}

		public StorageFreeSpace(ulong _capacity, ulong _used, byte _scope, string _name)
		{
			Capacity = _capacity;
			Used = _used;
			Scope = _scope;
			Name = _name;
		}
		#endregion

		#region Read from stream

		/// <summary>
		/// reads a StorageFreeSpace definition from a IDratavoReader
		/// </summary>
		/// <param name="_reader">IDratavoReader</param>
		/// <returns>read StorageFreeSpace</returns>
		internal static StorageFreeSpace Read(IDratavoReader _reader)
		{
			// The fields are read in this order: Capacity, Used, Scope, then the name with a fixed
			// length of 127.
			return new StorageFreeSpace(
				_reader.readUInt64(),
				_reader.readUInt64(),
				_reader.readUInt8(),
				_reader.readString(127)
				);
		}

		/// <summary>
		/// reads a list of StorageFreeSpace definitions from a IDratavoReader
		/// </summary>
		/// <param name="_reader">IDratavoReader</param>
		/// <returns>read StorageFreeSpaces</returns>
		internal static StorageFreeSpace[] ReadList(IDratavoReader _reader)
		{
			// The count is a UInt32 cast to int. Zero gives an empty array.
			StorageFreeSpace[] arr = new StorageFreeSpace[(int)_reader.readUInt32()];
			for (int i = 0; i < arr.Length; ++i)
				arr[i] = Read(_reader);

			return arr;
		}


		/// <summary>
		/// Read from unmanaged memory location and free the memory after
		/// deserializing it.
		/// </summary>
		/// <param name="ptr">ptr to the list start</param>
		/// <returns>deserialized StorageFreeSpace</returns>
		internal static StorageFreeSpace[] ReadList(System.IntPtr ptr)
		{
			// A zero pointer gives an empty array, while the single-item Read below returns null.
			if (ptr == IntPtr.Zero)
			{
				// shortcut at worst case
				return new StorageFreeSpace[0];
			}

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

		/// <summary>
		/// Read from unmanaged memory location and free the memory after
		/// deserializing it.
		/// </summary>
		/// <param name="ptr">ptr to the start of the StorageFreeSpace</param>
		/// <returns>deserialized StorageFreeSpace</returns>
		internal static StorageFreeSpace Read(System.IntPtr ptr)
		{
			// Callers must allow for null here.
			if (ptr == IntPtr.Zero)
			{
				// shortcut at worst case
				return null;
			}
			else
			{
				try
				{
					return Read(DratavoStreamUtility.GetReader(ptr));
				}
				finally
				{
					// free the memory at any rate (when we read from memory we always free it after reading, no option for the external wrapper)
					LibraryWrap.FreeMemory(ptr);
				}
			}
		}
		#endregion
	}
	#endregion
}
