/*
 * Joins the folder and file name with the platform directory separator and calls
 * TesterFunc.GetFileRevisionHistory on that path; the returned history is ignored here.
 */
using Dratavo.CDPClientCore;

namespace dratavo.tester
{
	public sealed class FileGetRevisionHistoryOp : ICDPFileOperation
	{
		public void Execute( DratavoConnection _connection, string _folderPath, string _fileName, OnTaskEvent _event, object _context )
		{
			string fullName = _folderPath + System.IO.Path.DirectorySeparatorChar + _fileName;
			TesterFunc.GetFileRevisionHistory ( fullName, _connection, _event, _context);
		}
	}
}
