/*
 * Defines the records that describe backup configuration and backed-up content, decoded field by
 * field from an IDratavoReader in a fixed order that must match the writer. Each IntPtr overload
 * wraps a native buffer in a reader and frees it afterwards. ApplicationBackupItem maps
 * application ids to handler objects, builds the list of offered applications and splits lists
 * into server applications, other applications and common data folders. BackupFolderInfo compares
 * a selected folder tree and its backed-up copy against the local disk to list files that are new
 * or changed. It does this with merge walks over name lists sorted without regard to case.
 */
#region Using directives

using System;
using System.Collections;
using System.IO;
using Dratavo.CDPClientCore.Application;

#endregion
namespace Dratavo.CDPClientCore
{
	/// <summary>
	/// Groups backup items under one owner and data type; the constructor copies the group's
	/// offsite flag into every contained item.
	/// </summary>
	[Serializable]
	public class AppBackupItem
	{
		public bool IsIntegrityRequired;
		public BackupOwner Owner;
		public BackupDataType BackupDataType;
		public BackupItem[] BackupItems;
		public bool IsOffsite;

		public AppBackupItem()
		{
			IsIntegrityRequired = false;
			Owner = BackupOwner.Unknown;
			BackupDataType = BackupDataType.Unknown;
			// An empty array rather than null, so callers can loop over BackupItems without a null
			// check.
			BackupItems = new BackupItem[0];
			IsOffsite = false;
		}

		/// <summary>
		/// A null item array is replaced by an empty one; a non-null array is stored as given, so
		/// the loop below changes the caller's BackupItem objects in place.
		/// </summary>
		public AppBackupItem(bool _isIntegrityRequired,
							 BackupOwner _owner,
							 BackupDataType _backupDataType,
							 BackupItem[] _backupItems,
							 bool _isOffsite)
		{
			IsIntegrityRequired = _isIntegrityRequired;
			Owner = _owner;
			BackupDataType = _backupDataType;

			if (_backupItems == null) BackupItems = new BackupItem[0];
			else BackupItems = _backupItems;

			IsOffsite = _isOffsite;

			//set IsOffsite for all BackupItems
			for (int i = 0; i < BackupItems.Length; i++)
			{
				// Items inside a group are locked against editing, and their offsite flag follows
				// the group's flag whatever value they were read with.
				BackupItems[i].IsEditable = false;
				BackupItems[i].IsOffsite = IsOffsite;
			}
		}

		/// <summary>
		/// Stream order is integrity flag, owner byte, data-type byte, item list, offsite flag; a
		/// byte that matches no enum member is still cast without error.
		/// </summary>
		internal static AppBackupItem Read(IDratavoReader _reader)
		{
			return new AppBackupItem(
				_reader.readBool(),
				(BackupOwner)_reader.readUInt8(),
				(BackupDataType)_reader.readUInt8(),
				BackupItem.ReadList(_reader),
				_reader.readBool());
		}

		internal static AppBackupItem[] ReadList(IDratavoReader _reader)
		{
			// A count of zero gives an empty array, not null.
			uint l = _reader.readUInt32();
			AppBackupItem[] result = new AppBackupItem[l];

			for (uint i = 0; i < l; i++)
			{
				result[i] = Read(_reader);
			}

			return result;
		}

		internal static AppBackupItem[] ReadList(IntPtr ptr)
		{
			// A zero pointer returns an empty array, and nothing is freed.
			if (ptr == IntPtr.Zero)
			{
				return new AppBackupItem[0];
			}

			try
			{
				return ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				// The native buffer is freed even when parsing throws, so the pointer must not be
				// used after this call.
				LibraryWrap.FreeMemory(ptr);
			}
		}
	}

	public class ApplicationBackupItem : IComparable
	{
		public static readonly char NonFileSystemPathRootCharIndicator = ':';
		public static readonly string ServerBackupPathRoot = @":\";
		public static readonly string WindowsDesktop = "WindowsDesktop";
		public static readonly string WindowsFavorites = "WindowsFavorites";
		public static readonly string WindowsPersonal = "WindowsPersonal";
		public static readonly string MSOutlook = "MSOutlook";
		public static readonly string MSOutlookExpress = "MSOutlookExpress";
		public static readonly string MSSQL = "MSSQL";
		public static readonly string MSExchange = "MSEXCHANGE";
		public static readonly string MSADS = "MSADS";
		public static readonly string MSNTSystemState = "MSNTSYSTEMSTATE";
		/// <summary>
		/// getApplications uses these instances only as non-null checks; it builds each catalog
		/// entry with a new handler from getApplication.
		/// </summary>
		public static readonly IBackupApplication AppWindowsDesktop =
			new Application.Desktop.DesktopApplication();
		public static readonly IBackupApplication AppWindowsFavorites =
			new Application.Favorites.FavoritesApplication();
		public static readonly IBackupApplication AppWindowsPersonal =
			new Application.Personal.PersonalApplication();
		public static readonly IBackupApplication AppMSOutlook =
			new Application.Outlook.OutlookApplication();
		public static readonly IBackupApplication AppMSOutlookExpress =
			new Application.OutlookExpress.OutlookExpressApplication();
		public static readonly IBackupServerApplication AppMSSQL =
			new Application.MSSQL.MSSQLApplication();
		public static readonly IBackupServerApplication AppMSExchange =
			new MSExchangeApplication();
		public static readonly IBackupServerApplication AppMSADS =
			new MSADSApplication();
		public static readonly IBackupServerApplication AppMSNTSYSTEMSTATE =
			new WindowsSystemStateApplication();

		public string Id;
		public string Version;
		public string Group;
		public string Description;
		public object ApplicationData;
		public bool IsOffsite;
		public IBackupApplication BackupApplication;
		/// <summary>
		/// Write never emits IsEditable, IsClientBased or IsPolicyBased, so Read always gives the
		/// constructor defaults for them.
		/// </summary>
		[NonSerialized]
		public bool IsEditable;
		public bool IsClientBased;
		public bool IsPolicyBased;

		/// <summary>
		/// Static field initializers run before this body, so AppMSNTSYSTEMSTATE ends up null.
		/// </summary>
		static ApplicationBackupItem()
		{
			AppMSNTSYSTEMSTATE = null;
		}

		/// <summary>
		/// Leaves BackupApplication null; ApplicationGroupRootsExist and Restore call through it
		/// without a check, so it must be set before they are used.
		/// </summary>
		public ApplicationBackupItem()
		{
			IsEditable = true;
			IsClientBased = true;
			IsPolicyBased = false;
		}

		public ApplicationBackupItem(string _id,
								string _version,
								string _group,
								string _description,
								IBackupApplication _backupApplication,
								object _applicationData,
								bool _isOffsite)
		{
			Id = _id;
			Version = _version;
			Group = _group;
			Description = _description;
			BackupApplication = _backupApplication;
			ApplicationData = _applicationData;
			IsOffsite = _isOffsite;
			IsEditable = true;
			IsClientBased = true;
			IsPolicyBased = false;
		}

		/// <summary>
		/// Reads four strings and the offsite flag, then a nested reader with the handler's own
		/// payload. The handler is chosen by id without regard to case, and the version is ignored.
		/// An id that getApplication does not know yields a null handler, and the Deserialize call
		/// then throws.
		/// </summary>
		internal static ApplicationBackupItem Read(IDratavoReader _reader)
		{
			string id = _reader.readString();
			string version = _reader.readString();
			string group = _reader.readString();
			string description = _reader.readString();
			bool isOffsite = _reader.readBool();

			IDratavoReader rdr = _reader.readReader();

			IBackupApplication backupApplication = getApplication(id, version);
			object applicationData = backupApplication.Deserialize(rdr);

			return new ApplicationBackupItem(id, version, group, description, backupApplication, applicationData, isOffsite);
		}

		/// <summary>
		/// Mirrors Read's order. The handler payload is serialized into a separate writer and
		/// emitted as one byte block, which Read takes back through readReader.
		/// </summary>
		internal void Write(IDratavoWriter _writer)
		{
			_writer.writeString(Id);
			_writer.writeString(Version);
			_writer.writeString(Group);
			_writer.writeString(Description);
			_writer.writeBool(IsOffsite);

			IDratavoWriter writer = DratavoStreamUtility.GetWriter();

			BackupApplication.Serialize(writer, ApplicationData);
			_writer.writeBytes(writer.StreamData, 0, writer.Length);
		}

		internal static ApplicationBackupItem[] ReadList(IDratavoReader _reader)
		{
			ApplicationBackupItem[] entries;
			uint l = _reader.readUInt32();

			entries = new ApplicationBackupItem[l];

			for (uint i = 0; i < l; i++)
			{
				entries[i] = Read(_reader);
			}

			return entries;
		}

		/// <summary>
		/// Null and empty lists both write a count of zero, so reading them back gives an empty
		/// array, never null.
		/// </summary>
		internal static void WriteList(IDratavoWriter _writer, ApplicationBackupItem[] _list)
		{
			if (_list == null || _list.Length == 0)
			{
				_writer.writeInt32(0);
			}
			else
			{
				_writer.writeInt32(_list.Length);
				for (int i = 0; i < _list.Length; i++)
				{
					_list[i].Write(_writer);
				}
			}
		}

		internal static ApplicationBackupItem[] ReadList(IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
			{
				return new ApplicationBackupItem[0];
			}

			try
			{
				return ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				LibraryWrap.FreeMemory(ptr);
			}
		}

		/// <summary>
		/// Accepts either a string id or another item and compares Ids without regard to case. This
		/// lets Array.BinarySearch use a string key on a sorted item array; any other type throws
		/// on the cast.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null)
				return 1;

			if (obj is string)
				return string.Compare(Id, (string)obj, true);

			return string.Compare(Id, ((ApplicationBackupItem)obj).Id, true);
		}

		/// <summary>
		/// Returns a new handler instance on every call, matching the id without regard to case;
		/// "msoutlook" gives a new OutlookApplication. An unknown id returns null. The system-state
		/// id is matched here although getApplications never lists it.
		/// </summary>
		static IBackupApplication getApplication(string _id, string _version)
		{
			if (string.Compare(_id, WindowsDesktop, true) == 0)
			{
				return new Dratavo.CDPClientCore.Application.Desktop.DesktopApplication();
			}
			else if (string.Compare(_id, WindowsFavorites, true) == 0)
			{
				return new Dratavo.CDPClientCore.Application.Favorites.FavoritesApplication();
			}
			else if (string.Compare(_id, WindowsPersonal, true) == 0)
			{
				return new Dratavo.CDPClientCore.Application.Personal.PersonalApplication();
			}
			else if (string.Compare(_id, MSOutlook, true) == 0)
			{
				return new Dratavo.CDPClientCore.Application.Outlook.OutlookApplication();
			}
			else if (string.Compare(_id, MSOutlookExpress, true) == 0)
			{
				return new Dratavo.CDPClientCore.Application.OutlookExpress.OutlookExpressApplication();
			}
			else if (string.Compare(_id, MSSQL, true) == 0)
			{
				return new Dratavo.CDPClientCore.Application.MSSQL.MSSQLApplication();
			}
			else if (string.Compare(_id, MSExchange, true) == 0)
			{
				return new Dratavo.CDPClientCore.Application.MSExchangeApplication();
			}
			else if (string.Compare(_id, MSADS, true) == 0)
			{
				return new Dratavo.CDPClientCore.Application.MSADSApplication();
			}
			else if (string.Compare(_id, MSNTSystemState, true) == 0)
			{
				return new Dratavo.CDPClientCore.Application.WindowsSystemStateApplication();
			}

			return null;
		}

		public bool ApplicationGroupRootsExist()
		{
			return BackupApplication.IsGroupRootsExist();
		}

		public bool Restore(DratavoConnection _connection)
		{
			return BackupApplication.Restore(_connection);
		}

		public static IBackupApplication getApplication(string _id)
		{
			return getApplication(_id, "");
		}

		/// <summary>
		/// Searches a freshly built catalog and returns a shallow copy of the entry. An id absent
		/// from the catalog, such as MSNTSYSTEMSTATE, returns null.
		/// </summary>
		public static ApplicationBackupItem getApplicationBackupItem(string _id)
		{
			ApplicationBackupItem[] apps = getAvailableApplications();

			for (int i = 0; i < apps.Length; i++)
			{
				if (string.Compare(apps[i].Id, _id, true) == 0)
					return (ApplicationBackupItem)apps[i].MemberwiseClone();
			}

			return null;
		}

		public static ApplicationBackupItem[] getAvailableApplications()
		{
			return getApplications();
		}

		/// <summary>
		/// The list is cloned so that sorting it does not reorder the caller's array. Catalog
		/// entries whose Id is found in the list are dropped; with _filterServerApp true, server
		/// handlers are dropped as well. Example: {"MSSQL"} with false gives the catalog without
		/// the MSSQL entry. Elements may be id strings or ApplicationBackupItem objects, but not a
		/// mix, because sorting compares them with each other. A null list throws.
		/// </summary>
		public static ApplicationBackupItem[] getAvailableApplications(object[] _list, bool _filterServerApp)
		{
			object[] l = (object[])_list.Clone();
			ApplicationBackupItem[] apps = getAvailableApplications();
			ArrayList result = new ArrayList();

			Array.Sort(l);

			for (int i = 0; i < apps.Length; i++)
			{
				if (Array.BinarySearch(l, apps[i].Id) < 0)
				{
					if (_filterServerApp == false || !(apps[i].BackupApplication is IBackupServerApplication))
					{
						result.Add(apps[i]);
					}
				}
			}

			return (ApplicationBackupItem[])result.ToArray(typeof(ApplicationBackupItem));
		}

		/// <summary>
		/// Null entries are skipped; an entry with a null handler fails the type test and is
		/// dropped.
		/// </summary>
		public static ApplicationBackupItem[] getServerApplications(ApplicationBackupItem[] _list)
		{
			ArrayList result = new ArrayList();

			for (int i = 0; i < _list.Length; i++)
			{
				if (_list[i] != null)
				{
					if (_list[i].BackupApplication is IBackupServerApplication)
					{
						result.Add(_list[i]);
					}
				}
			}

			return (ApplicationBackupItem[])result.ToArray(typeof(ApplicationBackupItem));
		}

		/// <summary>
		/// Keeps entries that are neither server applications nor file-system data; an entry with a
		/// null handler passes the first test and then throws on IsFileSystemDataBackup.
		/// </summary>
		public static ApplicationBackupItem[] getApplications(ApplicationBackupItem[] _list)
		{
			ArrayList result = new ArrayList();

			for (int i = 0; i < _list.Length; i++)
			{
				if (_list[i] != null)
				{
					if (!(_list[i].BackupApplication is IBackupServerApplication) &&
						!_list[i].BackupApplication.IsFileSystemDataBackup)
					{
						result.Add(_list[i]);
					}
				}
			}

			return (ApplicationBackupItem[])result.ToArray(typeof(ApplicationBackupItem));
		}

		/// <summary>
		/// Builds the catalog in a fixed order, adding an entry only when its static handler field
		/// is non-null; every entry gets a new handler and null ApplicationData.
		/// </summary>
		public static ApplicationBackupItem[] getApplications()
		{
			ArrayList result = new ArrayList();

			if (AppWindowsDesktop != null)
			{
				result.Add(
					new ApplicationBackupItem(WindowsDesktop,
									"",
									"Windows User Profiles",
									"User Profile - Desktop",
									getApplication("WindowsDesktop"),
									null,
									false));
			}

			if (AppWindowsFavorites != null)
			{
				result.Add(
					new ApplicationBackupItem(WindowsFavorites,
									"",
									"Windows User Profiles",
									"User Profile - Favorites",
									getApplication("WindowsFavorites"),
									null,
									false));
			}

			if (AppWindowsPersonal != null)
			{
				result.Add(
					new ApplicationBackupItem(WindowsPersonal,
									"",
									"Windows User Profiles",
									"User Profile - My Documents",
									getApplication("WindowsPersonal"),
									null,
									false));
			}

			if (AppMSOutlook != null)
			{
				result.Add(
					new ApplicationBackupItem(MSOutlook,
									"",
									"Mails and News",
									"Outlook(2000,2002/XP,2003)",
									getApplication(MSOutlook),
									null,
									false));
			}

			if (AppMSOutlookExpress != null)
			{
				result.Add(
					new ApplicationBackupItem(MSOutlookExpress,
									"",
									"Mails and News",
									"Outlook Express(5,5.5,6)",
									getApplication(MSOutlookExpress),
									null,
									false));
			}

			if (AppMSSQL != null)
			{
				result.Add(
					new ApplicationBackupItem(MSSQL,
									"",
									"Microsoft SQL Server",
									"MS SQL Server(7, 2000, 2005)",
									getApplication(MSSQL),
									null,
									false));
			}

			if (AppMSExchange != null)
			{
				result.Add(
					new ApplicationBackupItem(MSExchange,
									"",
									"Microsoft Exchange Server",
									"Microsoft Exchange Server(2000, 2003)",
									getApplication(MSExchange),
									null,
									false));
			}

			if (AppMSADS != null)
			{
				result.Add(
					new ApplicationBackupItem(MSADS,
									"",
									"Windows Active Directory",
									"Windows Active Directory",
									getApplication(MSADS),
									null,
									false));
			}

			return (ApplicationBackupItem[])result.ToArray(typeof(ApplicationBackupItem));
		}

		/// <summary>
		/// Among non-server entries, this keeps exactly the file-system ones that
		/// getApplications(list) leaves out.
		/// </summary>
		public static ApplicationBackupItem[] getCommonDataFolders(ApplicationBackupItem[] _list)
		{
			ArrayList result = new ArrayList();

			for (int i = 0; i < _list.Length; i++)
			{
				if (_list[i] != null)
				{
					if (!(_list[i].BackupApplication is IBackupServerApplication) &&
						_list[i].BackupApplication.IsFileSystemDataBackup)
					{
						result.Add(_list[i]);
					}
				}
			}

			return (ApplicationBackupItem[])result.ToArray(typeof(ApplicationBackupItem));
		}

		public static ApplicationBackupItem[] getCommonDataFolders()
		{
			return getCommonDataFolders(getApplications());
		}

		/// <summary>
		/// A null handler or a null result gives an empty array; the handler's returned array is
		/// sorted in place with BackupItem's own ordering.
		/// </summary>
		public BackupItem[] GetBackupEntries()
		{
			if (BackupApplication == null) return new BackupItem[0];

			BackupItem[] ret = BackupApplication.GetBackupEntries();

			if (ret == null)
				ret = new BackupItem[0];

			Array.Sort(ret);

			return ret;
		}

		public BackupItem[] GetCurrentUserBackupEntries()
		{
			if (BackupApplication == null) return new BackupItem[0];

			BackupItem[] ret = null;
			// User-profile handlers are asked only for the current user's profile; other handlers
			// return all their entries.
			if (BackupApplication is IUserProfileBackupApplication)
			{
				IUserProfileBackupApplication app = (IUserProfileBackupApplication) BackupApplication;
				ret = app.GetBackupEntries(app.GetCurrentUserProfile());
			}
			else
			{
				ret = BackupApplication.GetBackupEntries();
			}

			if (ret == null)
				ret = new BackupItem[0];
			Array.Sort(ret);
			return ret;
		}

	}

	/// <summary>
	/// One backed-up file as reported by the native stream; its name ordering drives the merge
	/// walks in BackupFolderInfo.
	/// </summary>
	[Serializable]
	public sealed class BackupFileInfo : IComparable
	{
		/// <summary>
		/// A shared zero-length array used as the default and as the "nothing backed up" list in
		/// comparisons.
		/// </summary>
		public static readonly BackupFileInfo[] EmptySet = new BackupFileInfo[0];

		public ulong Id;
		public ulong FolderId;
		public ulong FileSize;
		public DateTime CreationDateTime;
		public DateTime LastAccessDateTime;
		public DateTime LastModifiedDateTime;
		public string Name;
		public string FileAttributes;

		public BackupFileInfo()
		{
		}

		/// <summary>
		/// Orders by name without regard to case and breaks ties with a case-sensitive compare, so
		/// "a.txt" and "A.txt" stay distinct but sort next to each other.
		/// </summary>
		public int CompareTo(object obj)
		{
			int ret;

			if (obj == null)
				return 1;

			if (obj is string)
			{
				ret = string.Compare(Name, (string)obj, true);
				if (ret == 0)
					return string.Compare(Name, (string)obj);

				return ret;
			}
			else
			{
				ret = string.Compare(Name, ((BackupFileInfo)obj).Name, true);
				if (ret == 0)
					return string.Compare(Name, ((BackupFileInfo)obj).Name);

				return ret;
			}
		}

		/// <summary>
		/// The field order differs from the declaration order: size comes last. Timestamps are
		/// converted to local time so they can be compared with FileInfo.LastWriteTime.
		/// </summary>
		internal static BackupFileInfo Read(IDratavoReader reader)
		{
			BackupFileInfo bfi = new BackupFileInfo();

			bfi.Id = reader.readUInt64();
			bfi.FolderId = reader.readUInt64();
			bfi.Name = reader.readString();
			bfi.CreationDateTime = reader.readTimestamp().ToLocalTime();
			bfi.LastAccessDateTime = reader.readTimestamp().ToLocalTime();
			bfi.LastModifiedDateTime = reader.readTimestamp().ToLocalTime();
			bfi.FileAttributes = reader.readString();
			bfi.FileSize = reader.readUInt64();

			return bfi;
		}

		internal static BackupFileInfo[] ReadList(IDratavoReader reader)
		{
			BackupFileInfo[] entries;
			uint l = reader.readUInt32();

			entries = new BackupFileInfo[l];

			for (uint i = 0; i < l; i++)
			{
				entries[i] = Read(reader);
			}

			// The sort puts entries in the name order that the file merge walk in
			// getOutOfSynchFiles depends on.
			Array.Sort(entries);

			return entries;
		}

		internal static BackupFileInfo[] ReadList(IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
			{
				return new BackupFileInfo[0];
			}

			try
			{
				return ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				LibraryWrap.FreeMemory(ptr);
			}
		}
	}

	/// <summary>
	/// A folder node in a backed-up or selected tree; BackupType and IsExclusion are not in the
	/// stream and keep their defaults after Read.
	/// </summary>
	[Serializable]
	public sealed class BackupFolderInfo : IComparable
	{
		public static readonly BackupFolderInfo[] EmptySet = new BackupFolderInfo[0];

		public ulong Id;
		public bool IsRootFolder;
		public bool IsStreamFolder;
		public byte Status;
		public string Name;
		public BackupFolderInfo[] Folders;
		public BackupFileInfo[] Files;
		public BackupType BackupType;
		public bool IsExclusion;

		/// <summary>
		/// Shared empty arrays mean the tree walks never meet null child lists.
		/// </summary>
		public BackupFolderInfo()
		{
			Folders = EmptySet;
			Files = BackupFileInfo.EmptySet;
		}

		/// <summary>
		/// _rootList is the selected tree and _list the backed-up tree; at the top level the path
		/// is empty, so each root name is used as the path itself.
		/// </summary>
		public static string[] GetOutOfSynchFiles(BackupFolderInfo[] _rootList, BackupFolderInfo[] _list)
		{
			ArrayList result = new ArrayList();

			getOutOfSynchFiles(_rootList, _list, "", false, result);

			return (string[])result.ToArray(typeof(string));
		}

		/// <summary>
		/// A merge walk over two name lists, both sorted without regard to case. A selected folder
		/// with no backed-up match is compared against EmptySet, so all its files on disk are
		/// listed. A folder's own files are checked when _addFiles is set or its type is Folder or
		/// FolderTree. Children inherit _addFiles once any ancestor is FolderTree. Example: roots
		/// [A(Folder), B(FolderTree)] with backup [B]: every file in A is listed, and B's files are
		/// checked against its backed-up files.
		/// </summary>
		static void getOutOfSynchFiles(BackupFolderInfo[] _rootList, BackupFolderInfo[] _list, string _path, bool _addFiles, ArrayList _result)
		{
			int r = 0, l = 0;

			// At a leaf of the selection under a FolderTree, only subfolders are walked; the
			// caller has already handled this folder's own files.
			if (_rootList.Length == 0)
			{
				if (_addFiles)
				{
					if (_list.Length == 0)
						getOutOfSynchFiles(_path, false, _result);
					else
						getOutOfSynchFiles(_path, _list, _result);
				}

				return;
			}

			while (r < _rootList.Length && l < _list.Length)
			{
				// Selected names that sort before the current backed-up name have no backup entry.
				while (r < _rootList.Length && String.Compare(_rootList[r].Name, _list[l].Name, true) < 0)
				{
					if (!_rootList[r].IsExclusion)
					{
						if (_addFiles || _rootList[r].BackupType == BackupType.Folder || _rootList[r].BackupType == BackupType.FolderTree)
							getOutOfSynchFiles(_path.Length > 0 ? _path + "\\" + _rootList[r].Name : _rootList[r].Name, BackupFileInfo.EmptySet, _result);

						getOutOfSynchFiles(_rootList[r].Folders, EmptySet, _path.Length > 0 ? _path + "\\" + _rootList[r].Name : _rootList[r].Name,
							_addFiles || _rootList[r].BackupType == BackupType.FolderTree, _result);
					}

					r++;
				}

				// Once the selected list is used up, the remaining backed-up entries are ignored.
				if (r == _rootList.Length) break;

				if (String.Compare(_rootList[r].Name, _list[l].Name, true) == 0)
				{
					if (!_rootList[r].IsExclusion)
					{
						if (_addFiles || _rootList[r].BackupType == BackupType.Folder || _rootList[r].BackupType == BackupType.FolderTree)
							getOutOfSynchFiles(_path.Length > 0 ? _path + "\\" + _rootList[r].Name : _rootList[r].Name, _list[l].Files, _result);

						getOutOfSynchFiles(_rootList[r].Folders, _list[l].Folders, _path.Length > 0 ? _path + "\\" + _rootList[r].Name : _rootList[r].Name,
							_addFiles || _rootList[r].BackupType == BackupType.FolderTree, _result);
					}

					r++;
					l++;
				}
				else
				{
					// A backed-up folder that is not in the selection is skipped.
					l++;
				}
			}

			// Selected folders left over after the backed-up list runs out also have no backup,
			// including every root when _list starts empty.
			while (r < _rootList.Length)
			{
				if (!_rootList[r].IsExclusion)
				{
					if (_addFiles || _rootList[r].BackupType == BackupType.Folder || _rootList[r].BackupType == BackupType.FolderTree)
						getOutOfSynchFiles(_path.Length > 0 ? _path + "\\" + _rootList[r].Name : _rootList[r].Name, BackupFileInfo.EmptySet, _result);

					getOutOfSynchFiles(_rootList[r].Folders, EmptySet, _path.Length > 0 ? _path + "\\" + _rootList[r].Name : _rootList[r].Name,
						_addFiles || _rootList[r].BackupType == BackupType.FolderTree, _result);
				}

				r++;
			}
		}

		/// <summary>
		/// Missing folders and reparse points are skipped, which also keeps the walk out of
		/// junction loops. The full paths share one parent prefix, so sorting them orders them by
		/// folder name.
		/// </summary>
		static void getOutOfSynchFiles(string _path, BackupFolderInfo[] _list, ArrayList _result)
		{
			int f = 0, l = 0;
			DirectoryInfo d = new DirectoryInfo(_path);
			if (!d.Exists || (d.Attributes & FileAttributes.ReparsePoint) != 0)
				return;

			string[] children = Directory.GetDirectories(_path);

			Array.Sort(children, null, 0, children.Length, CaseInsensitiveComparer.Default);

			while (f < children.Length && l < _list.Length)
			{
				while (f < children.Length && String.Compare(Path.GetFileName(children[f]), _list[l].Name, true) < 0)
				{
					// A disk subfolder with no backed-up entry contributes every file beneath it.
					getOutOfSynchFiles(children[f], true, _result);
					f++;
				}

				if (f == children.Length) break;

				if (String.Compare(Path.GetFileName(children[f]), _list[l].Name, true) == 0)
				{
					// A matched subfolder has its files compared and then its subfolders walked
					// the same way.
					getOutOfSynchFiles(children[f], _list[l].Files, _result);
					getOutOfSynchFiles(children[f], _list[l].Folders, _result);
					f++;
					l++;
				}
				else
				{
					l++;
				}
			}

			while (f < children.Length)
			{
				getOutOfSynchFiles(children[f], true, _result);
				f++;
			}
		}

		/// <summary>
		/// Lists every file beneath _path, recursing through sorted subfolders; the flag only
		/// controls whether this folder's own files are included.
		/// </summary>
		static void getOutOfSynchFiles(string _path, bool _includeCurrentFolderFiles, ArrayList _result)
		{
			DirectoryInfo d = new DirectoryInfo(_path);
			if (!d.Exists || (d.Attributes & FileAttributes.ReparsePoint) != 0)
				return;

			// add files
			if (_includeCurrentFolderFiles)
			{
				string[] fileList = Directory.GetFiles(_path);

				Array.Sort(fileList, null, 0, fileList.Length, CaseInsensitiveComparer.Default);

				_result.AddRange(fileList);
			}

			// process folders
			string[] folderList = Directory.GetDirectories(_path);

			Array.Sort(folderList, null, 0, folderList.Length, CaseInsensitiveComparer.Default);

			for (int i = 0; i < folderList.Length; i++)
			{
				getOutOfSynchFiles(folderList[i], true, _result);
			}
		}

		/// <summary>
		/// Files with no backup entry are listed. Backed-up files missing from disk are skipped, so
		/// deletions are never reported.
		/// </summary>
		static void getOutOfSynchFiles(string _path, BackupFileInfo[] _list, ArrayList _result)
		{
			int f = 0, l = 0;

			_path += "\\";

			DirectoryInfo d = new DirectoryInfo(_path);
			if (!d.Exists || (d.Attributes & FileAttributes.ReparsePoint) != 0)
				return;

			string[] children = Directory.GetFiles(_path);

			Array.Sort(children, null, 0, children.Length, CaseInsensitiveComparer.Default);

			while (f < children.Length && l < _list.Length)
			{
				while (f < children.Length && String.Compare(Path.GetFileName(children[f]), _list[l].Name, true) < 0)
				{
					_result.Add(children[f]);
					f++;
				}

				if (f == children.Length) break;

				if (String.Compare(Path.GetFileName(children[f]), _list[l].Name, true) == 0)
				{
					FileInfo fileInfo = new FileInfo(children[f]);

					if (fileInfo.Exists)
					{
						// A file is listed when its size differs or its last write time is more
						// than 5 ms from the backed-up time. Example: backup 10:00:00.000 and disk
						// 10:00:00.004 match; disk .006 is listed.
						if (fileInfo.Length != (long)_list[l].FileSize ||
							fileInfo.LastWriteTime < _list[l].LastModifiedDateTime.AddMilliseconds(-5) ||
							fileInfo.LastWriteTime > _list[l].LastModifiedDateTime.AddMilliseconds(5))
						{
							_result.Add(children[f]);
						}
					}

					f++;
					l++;
				}
				else
				{
					l++;
				}
			}

			while (f < children.Length)
			{
				_result.Add(children[f]);
				f++;
			}
		}

		/// <summary>
		/// The order is id, root flag, stream flag, status, name, files, then subfolders read
		/// recursively; both child lists come back sorted by name.
		/// </summary>
		internal static BackupFolderInfo Read(IDratavoReader reader)
		{
			BackupFolderInfo bfi = new BackupFolderInfo();

			bfi.Id = reader.readUInt64();
			bfi.IsRootFolder = reader.readBool();
			bfi.IsStreamFolder = reader.readBool();
			bfi.Status = reader.readUInt8();
			bfi.Name = reader.readString();
			bfi.Files = BackupFileInfo.ReadList(reader);
			bfi.Folders = ReadList(reader);

			return bfi;
		}

		internal static BackupFolderInfo[] ReadList(IDratavoReader reader)
		{
			BackupFolderInfo[] entries;
			uint l = reader.readUInt32();

			entries = new BackupFolderInfo[l];

			for (uint i = 0; i < l; i++)
			{
				entries[i] = Read(reader);
			}

			Array.Sort(entries);

			return entries;
		}

		/// <summary>
		/// Unlike ReadList, a zero pointer gives null here rather than an empty result.
		/// </summary>
		internal static BackupFolderInfo Read(IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
			{
				return null;
			}

			try
			{
				return Read(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				LibraryWrap.FreeMemory(ptr);
			}
		}

		internal static BackupFolderInfo[] ReadList(IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
			{
				return new BackupFolderInfo[0];
			}

			try
			{
				return ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				LibraryWrap.FreeMemory(ptr);
			}
		}

		/// <summary>
		/// The same two-step ordering as BackupFileInfo, which keeps folder lists in the order the
		/// merge walks expect.
		/// </summary>
		public int CompareTo(object obj)
		{
			int ret;

			if (obj == null)
				return 1;

			if (obj is string)
			{
				ret = string.Compare(Name, (string)obj, true);
				if (ret == 0)
					return string.Compare(Name, (string)obj);

				return ret;
			}
			else
			{
				ret = string.Compare(Name, ((BackupFolderInfo)obj).Name, true);
				if (ret == 0)
					return string.Compare(Name, ((BackupFolderInfo)obj).Name);

				return ret;
			}
		}

		/// <summary>
		/// Passes the text up to and including the first volume separator ("C:\Data" gives "C:") to
		/// the native drive query. A path without a separator that starts with two backslashes
		/// counts as a UNC share, and any other path, including null or empty, is UNKNOWN.
		/// </summary>
		public static DriveType GetDriveType(string _path)
		{
			int i = 0;

			if (_path == null || _path.Length == 0)
			{
				return DriveType.UNKNOWN;
			}

			i = _path.IndexOf(Path.VolumeSeparatorChar);
			if (i < 0)
			{
				if (_path.StartsWith(@"\\"))
					return DriveType.UNC_SHARE;

				return DriveType.UNKNOWN;
			}

			return (DriveType)LibraryWrap.GetDriveTypeW(_path.Substring(0, i + 1));
		}
	}
}
