/*
 * Holds one file's name, full and relative paths, numeric id and its revision array together; the
 * constructor fills every field and callers read them directly.
 */
using System;
using System.Windows.Forms;

using dratavo.app.connection;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	public class FileAllVer
	{
		public string Name;
		public string Path;
		public string RelPath;
		public UInt64 FileId;
		public FileRevisionInfo[] Revisions;

		public FileAllVer(string name, string path, string relPath, UInt64 fileId, FileRevisionInfo[] revisions)
		{
			Name = name;
			Path = path;
			RelPath = relPath;
			FileId = fileId;
			Revisions = revisions;
		}

	}
}
