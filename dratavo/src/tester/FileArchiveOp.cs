/*
 * Joins the folder and file name with the platform directory separator, then hands the full path,
 * connection, event sink and context to TesterFunc.ArchiveFile.
 */
using Dratavo.CDPClientCore;

namespace dratavo.tester
{
	public sealed class FileArchiveOp : ICDPFileOperation
	{
		public void Execute ( DratavoConnection _connection, string _folderPath, string _fileName, OnTaskEvent _event, object _context )
		{
			string fullName = _folderPath + System.IO.Path.DirectorySeparatorChar + _fileName;
			TesterFunc.ArchiveFile ( fullName, _connection, _event, _context );
		}
	}
}
