using System;

namespace Dratavo.CDPClientCore
{
	/// <summary>
	/// Holds information about an event log entry.
	/// </summary>
	[Serializable]
	public sealed class DratavoEventLog
	{
		public readonly UInt64 LogId;
		public readonly DateTime Date;
		public readonly string ServerIp;
		public readonly LogObject LogObject;
		public readonly LogOp Op;
		public readonly string Path;

		/// <summary>
		/// This constructor only exists for serialization to work. Please don't use it.
		/// </summary>
		public DratavoEventLog()
		{
		}

		/// <summary>
		/// Values are stored as given, with no null replacement. The fields are readonly, so an
		/// entry cannot change after construction.
		/// </summary>
		public DratavoEventLog(UInt64 _logId, DateTime _date, string _serverIp, LogObject _logObject, LogOp _op, string _path)
		{
			this.LogId = _logId;
			this.Date = _date;
			this.ServerIp = _serverIp;
			this.LogObject = _logObject;
			this.Op = _op;
			this.Path = _path;
		}
	}
}
