/*
 * Exposes static wrappers over native library calls for the shell icon overlay setting and for two
 * separate registries of server addresses, one for regular servers and one for backup servers.
 * Integer and mode values pass through unchanged. String results are read from native
 * zero-terminated strings, and ServerAddress results are parsed from native buffers.
 */
namespace Dratavo.CDPClientCore
{
	public sealed class ClientSettings
	{
		/// <summary>
		/// Returns the native result as an int instead of converting it to bool.
		/// </summary>
		public static int IsShellIconOverlayDisplayEnabled()
		{
			return LibraryWrap.IsShellIconOverlayDisplayEnabled();
		}

		public static void EnableShellIconOverlayDisplay(bool _enable)
		{
			// The native call takes 1 to enable and 0 to disable.
			LibraryWrap.EnableShellIconOverlayDisplay(_enable ? 1 : 0);
		}

		public static uint GetEffectiveUserShellIconOverlayDisplayMode()
		{
			return LibraryWrap.GetEffectiveUserShellIconOverlayDisplayMode();
		}

		public static uint GetUserShellIconOverlayDisplayMode()
		{
			return LibraryWrap.GetUserShellIconOverlayDisplayMode();
		}

		public static void UpdateUserShellIconOverlayDisplayMode(uint _displayMode)
		{
			// The mode value is passed to the native call without any checking here.
			LibraryWrap.UpdateUserShellIconOverlayDisplayMode(_displayMode);
		}

		public static string GetDefaultDratavoServerId()
		{
			// Reads a zero-terminated string from the pointer that the native call returns.
			return DratavoStreamUtility.ReadSzString(LibraryWrap.GetDefaultCDPServerIdA_());
		}

		public static ServerAddress GetRegisteredDratavoServer(string _dratavoServerId)
		{
			return ServerAddress.Read(LibraryWrap.GetRegisteredCDPServerW_(_dratavoServerId));
		}

		public static ServerAddress[] GetRegisteredDratavoServerList()
		{
			return ServerAddress.ReadList(LibraryWrap.GetRegisteredCDPServerList_());
		}

		/// <summary>
		/// Returns the native status code without interpreting it; unregister and set-default do
		/// the same.
		/// </summary>
		public static int RegisterDratavoServer(string _dratavoServerId, string _description, string _host, ushort _port)
		{
			return LibraryWrap.RegisterCDPServerW_(_dratavoServerId, _description, _host, _port);
		}

		public static int UnregisterDratavoServer(string _dratavoServerId)
		{
			return LibraryWrap.UnregisterCDPServerW_(_dratavoServerId);
		}

		public static int SetRegisteredDratavoServerAsDefault(string _dratavoServerId)
		{
			return LibraryWrap.SetRegisteredCDPServerAsDefaultW_(_dratavoServerId);
		}

		/// <summary>
		/// Backup servers are kept apart from the servers registered through RegisterDratavoServer,
		/// but both lists use the same ServerAddress format.
		/// </summary>
		public static string GetDefaultCDPBackupServerId()
		{
			return DratavoStreamUtility.ReadSzString(LibraryWrap.GetDefaultCDPBackupServerIdA_());
		}

		public static ServerAddress GetCDPBackupServer(string _dratavoServerId)
		{
			return ServerAddress.Read(LibraryWrap.GetCDPBackupServerW_(_dratavoServerId));
		}

		public static ServerAddress[] GetCDPBackupServerList()
		{
			return ServerAddress.ReadList(LibraryWrap.GetCDPBackupServerList_());
		}

		public static int RegisterCDPBackupServer(string _dratavoServerId, string _description, string _host, ushort _port)
		{
			return LibraryWrap.RegisterCDPBackupServerW_(_dratavoServerId, _description, _host, _port);
		}

		public static int UnregisterCDPBackupServer(string _dratavoServerId)
		{
			return LibraryWrap.UnregisterCDPBackupServerW_(_dratavoServerId);
		}
	}
}
