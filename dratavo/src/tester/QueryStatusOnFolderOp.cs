/*
 * Forwards each task event to the wrapped handler. When a folder task ends with an Info message,
 * it runs a fixed sequence of status queries through TesterFunc: folder count, offsite folders,
 * user and backup-server disk space, then client policy. Each query shares the same connection,
 * handler and context.
 */
using System;

using Dratavo.CDPClientCore;

namespace dratavo.tester
{
	public sealed class QueryStatusOnFolderOp : IOnTaskEventop
	{
		public DratavoConnection Connection;
		public OnTaskEvent EventHandler;

		public QueryStatusOnFolderOp ( DratavoConnection _connection, OnTaskEvent _eventHandler )
		{
			Connection = _connection;
			EventHandler = _eventHandler;
		}

		public void OnTaskEvent(object _context, TaskId _taskId, TaskOp _taskOp, string _subTask, EventPhase _eventPhase, MessageClass _messageClass, string _message)
		{
			if (EventHandler != null)
				EventHandler ( _context, _taskId, _taskOp, _subTask, _eventPhase, _messageClass, _message );

			if (_taskId == TaskId.Folder && 
				_eventPhase == EventPhase.OnEnd &&
				_messageClass == MessageClass.Info)
			{
				TesterFunc.GetFolderCount ( Connection, EventHandler, _context );
				TesterFunc.GetOffsiteFolders ( Connection, EventHandler, _context );
				TesterFunc.GetUserDiskspace ( Connection, EventHandler, _context );
				TesterFunc.GetBackupServerDiskspace ( Connection, EventHandler, _context );
				TesterFunc.GetClientPolicy(Connection, EventHandler, _context);
				// Policies and server info are queried only when the connection has a non-empty
				// user name.
				if ( Connection.UserName.Length > 0 )
				{
					TesterFunc.GetPolicies(Connection, EventHandler, _context);
					TesterFunc.GetServerInfo(Connection, EventHandler, _context);
				}
			}
		}
	}
}
