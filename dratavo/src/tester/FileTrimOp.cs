/*
 * Joins the folder and file name with the platform directory separator, then asks
 * TesterFunc.TrimFileRevisions to trim that file's revisions through the connection.
 */
using Dratavo.CDPClientCore;

namespace dratavo.tester
{
	public sealed class FileTrimOp : ICDPFileOperation
	{
		public void Execute( DratavoConnection _connection, string _folderPath, string _fileName, OnTaskEvent _event, object _context )
		{
			string fullName = _folderPath + System.IO.Path.DirectorySeparatorChar + _fileName;
			TesterFunc.TrimFileRevisions ( fullName, _connection, _event, _context );
		}
	}
}
