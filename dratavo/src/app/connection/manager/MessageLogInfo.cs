/*
 * Pairs a log message with its date and a LogObject; the constructor only stores the three values.
 */
using System;
using Dratavo.CDPClientCore;

namespace dratavo.app.connection.manager
{
    #region Log definitions

    #region Log Messages

    public class MessageLogInfo
    {
        public DateTime Date;
        public string Message;
        public LogObject LogObject;

        public MessageLogInfo(DateTime _date, string _message, LogObject _logObject)
        {
            Date = _date;
            Message = _message;
            LogObject = _logObject;
        }
    }
    #endregion
    #endregion	// Log definitions
}
