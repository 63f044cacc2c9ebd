using System;

namespace Dratavo.CDPClientCore
{
	// delegates (callback functions)
	#region delegates
	/// <summary>
	/// backup event delegate
	/// </summary>
	/// <param name="_path">backup set root relativepath of the event</param>
	/// <param name="_isDeleted">true is this is a delete event, false in case of a create/modify event</param>
	public delegate void BackupEventHandler(string _path, bool _isDeleted);
	/// <summary>
	/// backup root event delegate
	/// </summary>
	/// <param name="_path">backup set root relativepath of the event</param>
	/// <param name="_isFolder">true is this is a folder root, false is a file</param>
	/// <param name="_isDeleted">true is this is a delete event, false in case of a create/modify event</param>
	public delegate void BackupRootEventHandler(string _path, bool _isFolder, bool _isDeleted);

	public delegate void FileCb(BackupFileInfo _file);
	public delegate void FolderCb(BackupFolderInfo _folder);
	public delegate bool DeleteFilesProgress(string _filePath, uint _deletedFiles, uint _total);
	public delegate bool GetFolderPropertiesProgress(ulong _folderCount, ulong _fileCount, ulong _size);

	#endregion //delegates

	#region WinAPI Drive types
	/// <summary>
	/// Types of drives that we know of, shouold carry the same value assignments like the Win32 API
	/// </summary>
	public enum DriveType : uint
	{
		/// <summary>
		/// UNKNOWN - The type of media is unknown.
		/// </summary>
		UNKNOWN		= 0,

		/// <summary>
		/// NO_ROOT_DIR - The drive does not exist.
		/// </summary>
		NO_ROOT_DIR	= 1,

		/// <summary>
		/// REMOVABLE - The media is removable (ex: floppy diskette drive or flash drive)
		/// </summary>
		REMOVABLE	= 2,

		/// <summary>
		/// FIXED - The media is fixed (hard disk drive)
		/// </summary>
		FIXED		= 3,

		/// <summary>
		/// REMOTE - The media is a remote (network) drive.
		/// </summary>
		REMOTE		= 4,

		/// <summary>
		/// CDROM - The media is a CD-ROM drive.
		/// </summary>
		CDROM		= 5,

		/// <summary>
		/// RAMDISK - The media is a RAM disk.
		/// </summary>
		RAMDISK		= 6,

		/// <summary>
		/// UNC - The media is UNC share
		/// </summary>
		UNC_SHARE	= 255,
	}
	#endregion //WinAPI Drive types

	#region CdpAgent enumerations

	/// <summary>
	/// Status information for CdpAgent
	/// </summary>
	public enum CDPAgentState
	{
		Unknown = 0,
		Refreshing = 1,
		FailedToRefresh = 2,
		Seeding = 3,
		Normal = 4,
		Shutdown = 5,
	}

	public enum FileBackupMode
	{
		/// <summary>
		/// no backup defined (should never happen)
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// file should be backedup as is
		/// </summary>
		File = 1,
		/// <summary>
		/// file is stored delta based
		/// </summary>
		FileDelta = 2,
		/// <summary>
		/// server asks for the file as it is being copied or has just been copied
		/// </summary>
		Stream = 3,
	}

	public enum FileBackupType : byte
	{
		/// <summary>
		/// change event file for any normal file
		/// </summary>
		Regulare = 0,
		/// <summary>
		/// change event for a file that could not be opened
		/// </summary>
		LockedFile = 1,
		/// <summary>
		/// change event for a delta stored before the file itself
		/// </summary>
		Delta = 2,
	}

	[Serializable]
	internal enum EventType : byte
	{
		RootEntry = 1,
		Folder = 2,
		File = 3,
	}
	public enum BackupDataType : byte
	{
		Unknown = 0,
		Folder = 1,
		Application = 2,
	}
	/// <summary>
	/// These byte values travel as they are. Keep the numbers fixed when adding members.
	/// </summary>
	public enum BackupOwner : byte
	{
		Unknown = 0,
		Client = 1,
		ClientSystem = 2,
		ClientUser = 3,
		ClientAdmin = 4,
		CdpServer = 5,
		CdpAdmin = 6,
		CdpPolicy = 7,
	}

	/// <summary>
	/// None is 3, not 0, so default(BackupType) is no named member.
	/// </summary>
	[Serializable]
	public enum BackupType : byte
	{
		FolderTree = 1,
		Folder = 2,
		None = 3,
		AutoAddition = 4,
	}
	#endregion //-- CdpAgent enumerations
}
