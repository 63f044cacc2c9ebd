/*
 * Restores a file from the server into a scratch path, then compares it with the local copy
 * through TesterFunc. The scratch file is removed both before the restore and after the
 * comparison.
 */
using System.IO;

using Dratavo.CDPClientCore;

namespace dratavo.tester
{
	public sealed class FileArchiveVerificationOp : ICDPFileOperation
	{
		public string TempFile;

		public FileArchiveVerificationOp ( string _tempFile )
		{
			// A null path becomes empty, which makes Execute return without doing anything.
			TempFile = _tempFile == null ? "" : _tempFile;
		}

		public void Execute( DratavoConnection _connection, string _folderPath, string _fileName, OnTaskEvent _event, object _context )
		{
			// Skips the whole check when no scratch path was given or the scratch path's directory
			// does not exist.
			if (TempFile.Length == 0 || !Directory.Exists (Path.GetDirectoryName (TempFile)))
				return;

			string localFile = _folderPath + Path.DirectorySeparatorChar + _fileName;
			if (File.Exists (TempFile))
				File.Delete(TempFile);
			TesterFunc.RestoreFile ( localFile, TempFile, _connection, _event, _context );
			TesterFunc.CompareFiles ( localFile, TempFile, _event, _context );
			if (File.Exists (TempFile))
				File.Delete(TempFile);
		}
	}
}
