/*
 * Polls a file's revision history until it holds 25 or fewer revisions, then returns, blocking the
 * calling thread until that happens.
 */
using System.Threading;

using Dratavo.CDPClientCore;

namespace dratavo.tester
{
	public sealed class FileRevisionTrimCheckOp : ICDPFileOperation
	{
		public void Execute( DratavoConnection _connection, string _folderPath, string _fileName, OnTaskEvent _event, object _context )
		{
			string fullName = _folderPath + System.IO.Path.DirectorySeparatorChar + _fileName;
			while (true)
			{
				FileRevisionInfo[] revisions = TesterFunc.GetFileRevisionHistory ( fullName, _connection, _event, _context);
				if (revisions.Length <= 25)
					return;
				// Waits 3000 ms between polls; the loop has no other exit.
				Thread.Sleep (3000);
			}
		}
	}
}
