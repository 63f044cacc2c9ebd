/*
 * Declares callback signatures for restore progress, reporting bytes restored against a total,
 * either per archive or per file.
 */
using System;

namespace Dratavo.CDPClientCore
{
	#region RestoreBackupObjectProgress
	public delegate bool RestoreBackupObjectProgress(string _archiveName, int _archiveIndex, int _totalArchives,
		string _description, UInt64 _restored, UInt64 _totalSize);
	#endregion

	#region RestoreFileProgress
	public delegate bool RestoreFileProgress(UInt64 _fileSize, UInt64 _restoredSize);
	#endregion
}
