/*
 * Restores a file to a target path built by swapping the source root prefix of its full path for
 * the destination root.
 */
using Dratavo.CDPClientCore;

namespace dratavo.tester
{
	public sealed class FileRestoreOp : ICDPFileOperation
	{
		public string SrcRootPath;
		public string DestRootPath;

		public FileRestoreOp ( string _srcRootPath, string _destRootPath )
		{
			SrcRootPath = _srcRootPath == null ? "" : _srcRootPath;
			DestRootPath = _destRootPath == null ? "" : _destRootPath;
		}

		public void Execute ( DratavoConnection _connection, string _folderPath, string _fileName, OnTaskEvent _event, object _context )
		{
			string srcFile = _folderPath + System.IO.Path.DirectorySeparatorChar + _fileName;
			// Only the prefix length is cut; the text is not checked. For example, source root
			// C:\src, destination root D:\out and file C:\src\a\b.txt give D:\out\a\b.txt.
			string destFile = DestRootPath + srcFile.Substring ( SrcRootPath.Length );
			TesterFunc.RestoreFile ( srcFile, destFile, _connection, _event, _context );
		}
	}
}
