/*
 * Sets a local file's last-write time, in UTC, to the value given to the constructor. No server
 * call is made.
 */
using System;
using System.IO;

using Dratavo.CDPClientCore;

namespace dratavo.tester
{
	public sealed class FileTouchOp : ICDPFileOperation
	{
		public DateTime LastModifiedTimeUtc;

		public FileTouchOp ( DateTime _time )
		{
			LastModifiedTimeUtc = _time;
		}

		public void Execute( DratavoConnection _connection, string _folderPath, string _fileName, OnTaskEvent _event, object _context )
		{
			string filePath = _folderPath + Path.DirectorySeparatorChar + _fileName;

			FileInfo info = new FileInfo ( filePath );
			// A missing file is skipped without error.
			if (info.Exists)
			{
				info.LastWriteTimeUtc = LastModifiedTimeUtc;
			}
		}
	}
}
