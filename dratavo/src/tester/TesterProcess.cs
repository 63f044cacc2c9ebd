/*
 * Declares the shared types of the tester. A file operation runs against a connection and reports
 * through the OnTaskEvent callback, which gives the task, the operation, the phase and a
 * classified message. Tester processes can be cloned, carry a test number and an iteration count,
 * and belong to a parent collection. StatusUpdate bundles one reported event with its test number,
 * time and iteration progress.
 */
using dratavo.app.connection.manager;
using dratavo.arch.lang;
using Dratavo.CDPClientCore;
using System;
using System.IO;
using System.Windows.Forms;

namespace dratavo.tester
{
    public interface ICDPFileOperation
    {
        /// <summary>
        /// Receives a connection, a folder path, a file name, the callback for task events and a
        /// context object.
        /// </summary>
        void Execute(DratavoConnection _connection, String _folderPath, String _fileName, OnTaskEvent _event, Object _context);
    }

    public enum EventPhase
    {
        None,
        OnStart,
        OnEnd,
        OnProgress
    }

    public enum MessageClass
    {
        None,
        Info,
        Error,
        Exception
    }

    public enum TaskId
    {
        None,
        Owner,
        RootEntry,
        Folder,
        File,
        Revision,
        OffsiteFolder,
        Contacts,
        LocalShare,
        PublicShare,
        Policy,
        StorageSpaceQuery,
        StatusQuery,
        ServerInfo,
        Test,
        Exception,
    }

    public enum TaskOp
    {
        None,
        Get,
        Create,
        Update,
        Delete,
    }

    /// <summary>
    /// Each event carries the task and operation it belongs to, a sub-task name, the phase, the
    /// message class and the text.
    /// </summary>
    public delegate void OnTaskEvent(Object _context, TaskId _taskId, TaskOp _taskOp, String _subTask, EventPhase _eventPhase, MessageClass _messageClass, String _message);

    public interface IOnTaskEventop
    {
        void OnTaskEvent(Object _context, TaskId _taskId, TaskOp _taskOp, String _subTask, EventPhase _eventPhase, MessageClass _messageClass, String _message);
    }

    public interface ITesterProcess : ICloneable
    {
        int TestNo { get; set; }
        String Name { get; }
        String Description { get; }
        int Iterations { get; set; }

        TesterProcessCollection Parent { get; set; }

        void Main();
        void Run();

        bool IterationDone { get; }
    }

    /// <summary>
    /// Records one task event for a test together with its time and iteration progress, with fields
    /// mirroring the OnTaskEvent parameters.
    /// </summary>
    public struct StatusUpdate
    {
        public int TestNo;
        public DateTime Time;
        public Int32 Iterations;
        public Int32 CurrentIteration;

        public TaskId TaskId;
        public TaskOp TaskOp;
        public String SubTask;
        public EventPhase EventPhase;
        public MessageClass MessageClass;
        public String Message;
    }
}
