using Dratavo.CDPClientCore.Application;
using Microsoft.Win32.SafeHandles;

namespace Dratavo.CDPClientCore.Application
{
	#region AuthenticationType
	/// <summary>
	/// No member has the value 0, so an empty set has no name; test for "no bits" with a numeric
	/// comparison.
	/// </summary>
	[System.Flags]
	public enum AuthenticationType : uint
	{									//Server application's behavior
		//AuthenticationNotRequired	Application doesn't have authentication. (e.g local service with file system as store; public CDP share)
		//Trusted					Application doesn't needed additional authentication. (e.g local IIS; remote server managed by MOSMG)
		//WindowsImpersonation		Windows impersonate(e.g shared folder; CIFS)
		//Cookie					Cookie (OAuth::Webdrive; )
		//UserNamePassword			Explicit user name and password (SQL authentication; local user name and password; remote user name and password)
		//UserNamePublicKey			Explicit user name and public key authentication (ssh with PublicKey authentication; )
		AuthenticationNotRequired	= (1 << 0),
		/// <summary>
		/// One bit per method, so an application can advertise several, e.g. Trusted |
		/// UserNamePassword = 0x12.
		/// </summary>
		Trusted						= (1 << 1),
		WindowsImpersonation		= (1 << 2),		
		Cookie						= (1 << 3),
		UserNamePassword			= (1 << 4),
		/// <summary>
		/// Highest bit used is 0x20; new methods need a fresh bit.
		/// </summary>
		UserNamePublicKey			= (1 << 5),
	}
	#endregion
}
