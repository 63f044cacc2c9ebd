/*
 * Numbers a server's network state, with Ok as zero and each failure a distinct positive code from
 * 1 to 13.
 */
namespace Dratavo.CDPClientCore
{
	#region NetworkServerStatus
	/// <summary>
	/// Enumeration specifies the network status of a server
	/// </summary>
	public enum NetworkServerStatus :int
	{
		/// <summary>
		/// Zero is the enum's default value, so an unset status reads as Ok.
		/// </summary>
		Ok						= 0,
		NetworkDown				= 1,
		HostUnreachable			= 2,
		HostDown				= 3,
		ServiceDown				= 4,
		ServiceBusy				= 5,
		ProgramError			= 6,
		NoServerAvailable		= 7,
		ServiceAuthorizationError	= 8,
		ServiceAuthenticationError  = 9,
		ServerNotRegistered		= 10,
		ClientOutOfDate			= 11,
		ServerOutOfDate			= 12,
		InvalidLicense			= 13,
	}		
	#endregion
}
