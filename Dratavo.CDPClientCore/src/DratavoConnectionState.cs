using System;

namespace Dratavo.CDPClientCore
{
	#region Serializable form (without IntPtr) that might be needed for .NET Remoting
	/// <summary>
	/// various states of an associated DratavoConnection
	/// </summary>
	[Serializable()]
	public enum DratavoConnectionState
	{
		/// <summary>
		/// Connection is normal
		/// </summary>
		Open = 1,
		/// <summary>
		/// This connection is executing a long running command
		/// </summary>
		Executing = 2,
		/// <summary>
		/// Connection is broken (client needs to be recreated)
		/// </summary>
		Broken = 3,
		/// <summary>
		/// Connection is not yet opened
		/// </summary>
		Closed = 4,
	}
	#endregion
}
