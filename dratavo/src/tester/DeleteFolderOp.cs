/*
 * Forwards every task event to the wrapped handler. When a folder task ends with an Info message,
 * it then passes that message text to TesterFunc.DeleteFolder, together with the same connection,
 * handler and context.
 */
using System;

using Dratavo.CDPClientCore;

namespace dratavo.tester
{
	public sealed class DeleteFolderOp : IOnTaskEventop
	{
		public DratavoConnection Connection;
		public OnTaskEvent EventHandler;

		public DeleteFolderOp ( DratavoConnection _connection, OnTaskEvent _eventHandler )
		{
			Connection = _connection;
			EventHandler = _eventHandler;
		}

		public void OnTaskEvent(object _context, TaskId _taskId, TaskOp _taskOp, string _subTask, EventPhase _eventPhase, MessageClass _messageClass, string _message)
		{
			if (EventHandler != null)
				EventHandler ( _context, _taskId, _taskOp, _subTask, _eventPhase, _messageClass, _message );

			// Only the end of a folder task with an Info class starts the deletion; every other
			// event is just forwarded.
			if (_taskId == TaskId.Folder && 
				_eventPhase == EventPhase.OnEnd &&
				_messageClass == MessageClass.Info)
			{
				TesterFunc.DeleteFolder ( _message, Connection, EventHandler, _context );
			}
		}
	}
}
