/*
 * Joins the folder and file name with the platform directory separator, then passes the full path,
 * connection, event sink and context to TesterFunc.DeleteFile.
 */
using Dratavo.CDPClientCore;

namespace dratavo.tester
{
	public sealed class FileDeleteOp : ICDPFileOperation
	{
		public void Execute( DratavoConnection _connection, string _folderPath, string _fileName, OnTaskEvent _event, object _context )
		{
			string fileName = _folderPath + System.IO.Path.DirectorySeparatorChar + _fileName;
			TesterFunc.DeleteFile ( fileName, _connection, _event, _context);
		}
	}
}
