using System.Net.Sockets;
using Dratavo.CDPClientCore.Application;

namespace Dratavo.CDPClientCore
{
	#region TCPConnectivityStatus
	/// <summary>
	/// Enumeration defines the status on TCP connectivity
	/// </summary>
	public enum TCPConnectivityStatus : int
	{
		/// <summary>
		/// Negative so it stays separate from the specific failures, which count up from 1.
		/// </summary>
		UnknownError			= -1,
		/// <summary>
		/// Zero is success; positive values name the step that failed.
		/// </summary>
		Success					= 0,
		FailedToResolveName		= 1,
		TCPConnectionFailure	= 2,
	}
	#endregion
}
