/*
 * Declares byte-sized codes for the operation a log entry records and the kind of object it acted
 * on, plus a callback type that receives each DratavoEventLog.
 */
using System;

namespace Dratavo.CDPClientCore
{
	#region LogOp
	[Serializable] public enum LogOp : byte 
	{ 
		/// <summary>
		/// Codes start at 1, so a zeroed byte matches no named operation.
		/// </summary>
		Create = 0x01, 
		Change = 0x02, 
		Delete = 0x03, 
		LocalDelete = 0x04, 
		Read = 0x05, 
		Rename = 0x06,
	};
	#endregion

	#region LogObject
	[Serializable] 		
	public enum LogObject : byte 
	{ 
		BackupRoot = 0x01,  
		Folder = 0x02, 
		File = 0x03,
		PublicUser = 0x04,
		LocalShare = 0x05,
		PublicShare = 0x06,
		ApplicationBackup = 0x07,
		OffsiteFolder = 0x08
	};
	#endregion

	#region LogHandler
	public delegate void LogHandler(DratavoEventLog _log);
	#endregion
}
