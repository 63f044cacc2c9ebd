using System;

namespace Dratavo.CDPClientCore
{
	#region Serializable form (without IntPtr) that might be needed for .NET Remoting
	/// <summary>
	/// Network settings definition, telling us an IP and DNS settings
	/// </summary>
	[Serializable()]
	public sealed class TCPIPNetworkSettings
	{
		/// <summary>
		/// There is only one shared instance, so assigning into its elements would affect every
		/// user.
		/// </summary>
		public static readonly TCPIPNetworkSettings[] EmptySet = new TCPIPNetworkSettings[0];

		public TCPIPNetworkSettings()
		{
			Ip = "";
			SubnetMask = "";
			Gateway = "";
			DNS = new string[0];
		}

		/// <summary>
		/// A null DNS becomes an empty array. The other strings are stored as given and may be
		/// null.
		/// </summary>
		public TCPIPNetworkSettings(string _ip, string _subnetMask, string _gateway, string[] _dns)
		{
			Ip = _ip;
			SubnetMask = _subnetMask;
			Gateway = _gateway;
			DNS = (_dns == null) ? new string[0] : _dns;
		}

		#region Stream IO members
		/// <summary>
		/// Reads from a stream
		/// </summary>
		internal static TCPIPNetworkSettings Read(IDratavoReader reader)
		{
			// The wire order is ip, subnet mask, gateway, then the DNS string list.
			string ip           = reader.readString();
			string subnetMask   = reader.readString();
			string gateway      = reader.readString();
            string[] dns        = reader.readStringList();

			return new TCPIPNetworkSettings(ip, subnetMask, gateway, dns);
		}
		/// <summary>
		/// Reads from a stream
		/// </summary>
		internal static TCPIPNetworkSettings[] ReadList(IDratavoReader reader)
		{
			// Zero gives an empty array. Each entry is read in sequence from the same reader.
			uint num = reader.readUInt32();
			TCPIPNetworkSettings[] teds = new TCPIPNetworkSettings[num];
			for (uint i = 0; i < num; ++i)
			{
				teds[i] = TCPIPNetworkSettings.Read(reader);
			}
			return teds;
		}

		#endregion //Stream IO members
		#region Special read methods for unmanaged memory
		/// <summary>
		/// Read from unmanaged memory location and free the memory after
		/// deserializing it.
		/// </summary>
		/// <param name="ptr">ptr to the start of the TCPIPNetworkSettings</param>
		/// <returns>deserialized TCPIPNetworkSettings</returns>
		internal static TCPIPNetworkSettings Read(System.IntPtr ptr)
		{
			// A zero pointer gives null here, while ReadList returns an empty array.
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

		/// <summary>
		/// Read from unmanaged memory location and free the memory after
		/// deserializing it.
		/// </summary>
		/// <param name="ptr">ptr to the start of the list start</param>
		/// <returns>deserialized list of TCPIPNetworkSettings</returns>
		internal static TCPIPNetworkSettings[] ReadList(System.IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
			{
				// shortcut at worst case
				return new TCPIPNetworkSettings[0];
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

		#endregion

		#region Public members
		public string Ip;
		public string SubnetMask;
		public string Gateway;
		public string[] DNS;
		#endregion
	}

	#endregion
}
