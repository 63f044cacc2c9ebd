using System;
using System.IO;
using System.Collections;
using Dratavo.CDPClientCore;

namespace Dratavo.CDPClientCore.Application.Outlook
{
	//
	//File Name		: ../Application/Outlook/OutlookApplication.cs
	//Date			: 24 Jan 2003
	//Description	: This file defines classes to support Microsoft Outlook Backup specific requirement
	//

	//
	// Class Name   : OutlookApplication<
	// Description	: Offers services for MS Outlook configuration backup
	//                This class defines the behaviour of this BackupMSOutlookApplication specific to Dratavo Client Application
	//
	//
	public sealed class OutlookApplication : IUserProfileBackupApplication
	{
		//
		// Constructor	: OutlookApplication
		//
		//
		public OutlookApplication()
		{
		}

		/// <summary>
		/// Lists the files one user's Outlook profiles need backed up: the archive folder file, if
		/// set, plus every mail store and address book file.
		/// </summary>
		public static BackupItem[] GetBackupEntries(OutlookUserProfle _profile)
		{
			ArrayList _backupItems = new ArrayList();

			//
			// The duplicate entries for backing up shared archive file names are not handle, as
			// different users can use tham under different configuration
			// CDP server should be smart enough to skip sharing the backup files
			//
			
			foreach (OutlookProfle _oController in _profile.Profiles)
			{
				// An empty archive path means no archive file is configured, so nothing is added
				// for it.
				if (_oController.ArchivePersonalFolder.Length > 0)
				{
					// Each entry is a single file split into its folder and file name, tagged as
					// file-system application data for MSOutlook.
					_backupItems.Add(new BackupItem("", Path.GetDirectoryName(_oController.ArchivePersonalFolder), 
						Path.GetFileName(_oController.ArchivePersonalFolder), 0, 
						BackupType.Folder, 
						false,/*IncrementalBackup*/ true/*SystemFileList*/, 0,
						ApplicationBackupItem.MSOutlook));
				}				
				
				for (int i = 0; i < _oController.MailStores.Length; i++)
				{
					// Mail store and address book files are added without checking whether they
					// are empty or exist.
					_backupItems.Add(new BackupItem("", Path.GetDirectoryName(_oController.MailStores[i].File), 
						Path.GetFileName(_oController.MailStores[i].File), 0,
						BackupType.Folder, 
						false,/*IncrementalBackup*/ true/*SystemFileList*/, 0,
						ApplicationBackupItem.MSOutlook));
				}

				for (int i = 0; i < _oController.AddressBook.Length; i++)
				{
					_backupItems.Add(new BackupItem("", Path.GetDirectoryName(_oController.AddressBook[i].File), 
						Path.GetFileName(_oController.AddressBook[i].File), 0,
						BackupType.Folder, 
						false,/*IncrementalBackup*/ true/*SystemFileList*/, 0,
						ApplicationBackupItem.MSOutlook));
				}
			}
			
			return (BackupItem[]) _backupItems.ToArray(typeof(BackupItem));
		}

		//
		//Property	: IsFileSystemDataBackup
		//Description	: Flag to denote whether application data backup covers file system Data Backup
		//
		//
		public bool IsFileSystemDataBackup
		{
			get
			{
				return false;
			}
		}

		//
		// Method name  : IsExist
		//
		// Description	: Whether application or data source exists
		//
		// Parameters	: None
		//
		// Return type  : <code>bool</code> - status true if the application or data source exists
		//
		public bool IsExist()
		{
			return true;
		}
		
		//
		// Method name  : Serialize
		//
		// Description	: Writes the Data into a stream
		//
		// Parameters	:
		//		_writer			stream to write the data
		//		_data			Data to be serialized
		//
		//* Return type  : <code>void</code> - no return
		//
		public void Serialize(IDratavoWriter _writer, Object _data)
		{
			// The data must be an OutlookUserProfle array. Any other type throws
			// InvalidCastException.
			OutlookUserProfle.WriteList(_writer, (OutlookUserProfle[]) _data);
		}
		
		//
		// Method name  : Deserialize
		//
		// Description	: Reads the Data from the stream
		//
		// Parameters	:
		//		_reader			stream from which data is to be read
		//
		// Return type  : <code>object</code> - Physical Entity Data Object
		//
		//
		public Object Deserialize(IDratavoReader _reader)
		{
			return OutlookUserProfle.ReadList(_reader);
		}

		//
		// Method name  : GetBackupEntries<br>
		//
		// Description	: Gets the folders/files of entities being backed up<br>
		//
		// Parameters	: None<br>
		//
		// Return type  : <code>BackupItem[]</code> - List of directories or files to be backed up<br>
		//
		//
		public BackupItem[] GetBackupEntries()
		{
			// This collects all local users' profiles, not only the current user's.
			OutlookUserProfle[] _userProfiles = OutlookUserProfle.GetOutlookUserProfles();
			ArrayList _backupItems = new ArrayList();			

			//
			// The same objects will be added again for each user who has this profile setup
			//
			foreach (OutlookUserProfle _userProfile in _userProfiles)
			{
				// No duplicates are removed. A file used by several users or profiles appears once
				// for each of them.
				_backupItems.AddRange(GetBackupEntries(_userProfile));
			}

			return (BackupItem[]) _backupItems.ToArray(typeof(BackupItem));
		}

		public BackupItemGroup[] GetGroupBackupEntries()
		{
			//
			// This operation is N/A
			//
			throw new InvalidOperationException();
		}

		public BackupItem[] GetBackupEntries(IUserProfile _profile)
		{
			// The profile must be an OutlookUserProfle. Any other IUserProfile throws
			// InvalidCastException.
			return GetBackupEntries((OutlookUserProfle)_profile);
		}
		

		public BackupItemGroup[] GetGroupBackupEntries(IUserProfile _profile)
		{
			//
			// This operation is N/A
			//
			throw new InvalidOperationException();
		}

		public bool IsGroupRootsExist()
		{
			//
			// N/A
			//
			return false;

		}

		//
		// Method name  : Restore<br>
		//
		// Description	: Restores application configuration<br>
		//
		// Parameters	: None<br>
		//
		// Return type  : <code>bool</code> - status true if the restore operation is successful <br>
		//
		//
		public bool Restore(DratavoConnection _connection)
		{
			//
			// This operation is N/A
			//
			return false;
		}

		public IUserProfile[] GetLocalUserProfiles()
		{
			return OutlookUserProfle.GetOutlookUserProfles();
		}

		public  IUserProfile GetCurrentUserProfile()
		{
			return OutlookUserProfle.GetCurrentUserOutlookUserProfle();
		}
	}

	//
	// Class Name   : OutlookProfle
	// Description	: Entity defining Outlook Profile class
	//                This class defines the behaviour of this Microsoft Outlook Profile Replication
	//
	[Serializable]
	public sealed class OutlookProfle
	{
		//
		//Member Name	: Name
		//Description	: Outlook Profile Name
		//
		//
		public string Name;

		//
		//Member Name	: ArchivePersonalFolder
		//Description	: Archive Personal Folder File where instance data resides
		//
		//
		public string ArchivePersonalFolder;

		//
		//Member Name	: MailStores
		//Description	: List of mail stores in this profile
		//
		//
		public OutlookProfleService[] MailStores;

		//
		//Member Name	: AddressBook
		//Description	: List of address books in this profile
		//
		//
		public OutlookProfleService[] AddressBook;

		//
		// Constructor	: OutlookProfle
		//
		//
		public OutlookProfle()
		{
		}

		//
		// Constructor	: OutlookProfle
		//
		//
		public OutlookProfle(string _name, string _archivePersonalFolder, OutlookProfleService[] _mailStores, OutlookProfleService[] _addressBook)
		{
			Name = _name;
			ArchivePersonalFolder = _archivePersonalFolder;
			MailStores = _mailStores;
			AddressBook = _addressBook;
		}	

		//
		// Method name  : Read
		//
		// Description	: Gets the object from the stream
		//
		// Parameters	:
		//		_reader			Stream Info
		//
		// Return type  : <code>OutlookProfle</code> - Object extracted from the specified stream
		//
		internal static OutlookProfle Read(IDratavoReader _reader)
		{
			// Fields are read in the order Write emits them: name, archive path, mail stores,
			// address books. Changing one side alone breaks the stream format.
			return new OutlookProfle(_reader.readString(), _reader.readString(), OutlookProfleService.ReadList(_reader),
				OutlookProfleService.ReadList(_reader));
		}

		//
		// Method name  : ReadList
		//
		// Description	: Gets the object list from the stream
		//
		// Parameters	:
		//		_reader			Stream Info
		//
		// Return type  : <code>OutlookProfle []</code> - Objects extracted from the specified stream
		//
		internal static OutlookProfle[] ReadList(IDratavoReader _reader)
		{
			// The element count precedes the elements. A zero count yields an empty array, never
			// null.
			OutlookProfle[] _list = new OutlookProfle[_reader.readUInt32()];

			for (int i = 0; i < _list.Length; i++)
			{
				_list[i] = Read(_reader);
			}

			return _list;
		}

		//
		// Method name  : Write
		//
		// Description	: Writes the object into a stream
		//
		// Parameters	:
		//		_writer			Stream Info
		//
		//
		internal void Write(IDratavoWriter _writer)
		{
			_writer.writeString(Name);
			_writer.writeString(ArchivePersonalFolder);
			OutlookProfleService.WriteList(_writer, MailStores);
			OutlookProfleService.WriteList(_writer, AddressBook);
		}
		
		//
		// Method name  : WriteList
		//
		// Description	: Writes the object list into a stream
		//
		// Parameters	:
		//		_writer			Stream Info
		//		_list			object list to writes
		//
		internal static void WriteList(IDratavoWriter _writer, OutlookProfle[] _list)
		{
			// A null list is written as a zero count, so it reads back as an empty array, not
			// null.
			if (_list == null)
			{
				_writer.writeInt32(0);
				return;
			}

			_writer.writeInt32(_list.Length);

			for (int i = 0; i < _list.Length; i++)
			{
				_list[i].Write(_writer);
			}
		}

		//
		// Method name  : ReadList
		//
		// Description	: Gets the object list from the native stream and frees it
		//
		// Parameters	:
		//		ptr			Native stream pointer
		//
		// Return type  : <code>OutlookProfle []</code> - Objects extracted from the specified stream
		//
		internal static OutlookProfle[] ReadList(IntPtr ptr)
		{
			// A zero native pointer yields an empty array. Any other pointer is freed in the
			// finally block even if parsing throws, so the caller must not use it again.
			if (ptr == IntPtr.Zero)
				return new OutlookProfle[0];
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

	//
	// Class Name   : OutlookProfleService
	// Description	: Entity defining Outlook Profile Service class
	//                This class defines the behaviour of this Microsoft Outlook Profile Service
	//
	[Serializable]
	public sealed class OutlookProfleService
	{
		//
		//Member Name	: DisplayName
		//Description	: Display Name that user see
		//
		//
		public string DisplayName;

		//
		//Member Name	: ProviderName
		//Description	: Service module name that provide access the related profile service Eg. MSUPST.DLL
		//
		//
		public string ProviderName;

		//
		//Member Name	: File
		//Description	: the actual file to be used by related profile service
		//
		//
		public string File;

		//
		// Constructor	: OutlookProfleService
		//
		//
		public OutlookProfleService()
		{
		}
		
		//
		// Constructor	: OutlookProfleService
		//
		//
		public OutlookProfleService(string _displayName, string _providerName, string _file)
		{
			DisplayName = _displayName;
			ProviderName = _providerName;
			File = _file;
		}	

		//
		// Method name  : Read
		//
		// Description	: Gets the object from the stream
		//
		// Parameters	:
		//		_reader			Stream Info
		//
		// Return type  : <code>OutlookProfleService</code> - Object extracted from the specified stream
		//
		internal static OutlookProfleService Read(IDratavoReader _reader)
		{
			// Fields are read as display name, provider name, file, which is the same order Write
			// uses.
			return new OutlookProfleService(_reader.readString(), _reader.readString(), _reader.readString());
		}

		//
		// Method name  : ReadList
		//
		// Description	: Gets the object list from the stream
		//
		// Parameters	:
		//		_reader			Stream Info
		//
		// Return type  : <code>OutlookProfleService []</code> - Objects extracted from the specified stream
		//
		internal static OutlookProfleService[] ReadList(IDratavoReader _reader)
		{
			OutlookProfleService[] _list = new OutlookProfleService[_reader.readUInt32()];

			for (int i = 0; i < _list.Length; i++)
			{
				_list[i] = Read(_reader);
			}

			return _list;
		}

		//
		// Method name  : Write
		//
		// Description	: Writes the object into a stream
		//
		// Parameters	:
		//		_writer			Stream Info
		//
		//
		internal void Write(IDratavoWriter _writer)
		{
			_writer.writeString(DisplayName);
			_writer.writeString(ProviderName);
			_writer.writeString(File);
		}
		
		//
		// Method name  : WriteList
		//
		// Description	: Writes the object list into a stream
		//
		// Parameters	:
		//		_writer			Stream Info
		//		_list			object list to writes
		//
		internal static void WriteList(IDratavoWriter _writer, OutlookProfleService[] _list)
		{
			// A null list is written as count 0 and comes back as an empty array.
			if (_list == null)
			{
				_writer.writeInt32(0);
				return;
			}

			_writer.writeInt32(_list.Length);

			for (int i = 0; i < _list.Length; i++)
			{
				_list[i].Write(_writer);
			}
		}

		//
		// Method name  : ReadList
		//
		// Description	: Gets the object list from the native stream and frees it
		//
		// Parameters	:
		//		ptr			Native stream pointer
		//
		// Return type  : <code>OutlookProfleService []</code> - Objects extracted from the specified stream
		//
		internal static OutlookProfleService[] ReadList(IntPtr ptr)
		{
			// The native buffer is released here after reading, whether or not reading succeeds.
			if (ptr == IntPtr.Zero)
				return new OutlookProfleService[0];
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
	
	//
	// Class Name   : OutlookUserProfle
	// Description	: Entity defining Outlook User Profile class
	//                This class defines the behaviour of this Microsoft Outlook User Profile
	//
	[Serializable]
	public sealed class OutlookUserProfle : IUserProfile
	{
		//
		//Member Name	: UserName
		//Description	: User Name
		//
		//
		public string UserName;

		//
		//Member Name	: UserSid
		//Description	: SID for this user
		//
		//
		public string UserSid;

		//
		//Member Name	: DefaultProfile
		//Description	: Identify the Outlook User Profile which is start the OUTLOOK.EXE
		//
		//
		public string DefaultProfile;
		//
		//Member Name	: Profiles
		//Description	: Outlook Profiles
		//
		//
		public OutlookProfle[] Profiles;

		//
		// Constructor	: OutlookUserProfle
		//
		//
		public OutlookUserProfle()
		{
		}
		
		//
		// Constructor	: OutlookUserProfle
		//
		//
		public OutlookUserProfle(string _userName, string _userSid, string _defaultProfile, OutlookProfle[] _profiles)
		{
			UserName = _userName;
			UserSid = _userSid;
			DefaultProfile = _defaultProfile;
			Profiles = _profiles;
		}	

		//
		// Method name  : Read
		//
		// Description	: Gets the object from the stream
		//
		// Parameters	:
		//		_reader			Stream Info
		//
		// Return type  : <code>OutlookUserProfle</code> - Object extracted from the specified stream
		//
		internal static OutlookUserProfle Read(IDratavoReader _reader)
		{
			// The order is user name, SID, default profile, profiles. It must stay aligned with
			// Write.
			return new OutlookUserProfle(_reader.readString(), _reader.readString(), _reader.readString(),
				OutlookProfle.ReadList(_reader));
		}

		//
		// Method name  : ReadList
		//
		// Description	: Gets the object list from the stream
		//
		// Parameters	:
		//		_reader			Stream Info
		//
		// Return type  : <code>OutlookUserProfle []</code> - Objects extracted from the specified stream
		//
		internal static OutlookUserProfle[] ReadList(IDratavoReader _reader)
		{
			OutlookUserProfle[] _list = new OutlookUserProfle[_reader.readUInt32()];

			for (int i = 0; i < _list.Length; i++)
			{
				_list[i] = Read(_reader);
			}

			return _list;
		}

		//
		// Method name  : Write
		//
		// Description	: Writes the object into a stream
		//
		// Parameters	:
		//		_writer			Stream Info
		//
		//
		internal void Write(IDratavoWriter _writer)
		{
			_writer.writeString(UserName);
			_writer.writeString(UserSid);
			_writer.writeString(DefaultProfile);
			OutlookProfle.WriteList(_writer, Profiles);
		}
		
		//
		// Method name  : WriteList
		//
		// Description	: Writes the object list into a stream
		//
		// Parameters	:
		//		_writer			Stream Info
		//		_list			object list to writes
		//
		internal static void WriteList(IDratavoWriter _writer, OutlookUserProfle[] _list)
		{
			// A null list is written as count 0, and ReadList then returns an empty array.
			if (_list == null)
			{
				_writer.writeInt32(0);
				return;
			}

			_writer.writeInt32(_list.Length);

			for (int i = 0; i < _list.Length; i++)
			{
				_list[i].Write(_writer);
			}
		}

		//
		// Method name  : ReadList
		//
		// Description	: Gets the object list from the native stream and frees it
		//
		// Parameters	:
		//		ptr			Native stream pointer
		//
		// Return type  : <code>OutlookUserProfle []</code> - Objects extracted from the specified stream
		//
		internal static OutlookUserProfle[] ReadList(IntPtr ptr)
		{
			// A zero pointer means no data and gives an empty array. Otherwise the native buffer
			// is always freed after reading.
			if (ptr == IntPtr.Zero)
				return new OutlookUserProfle[0];
			try
			{
				return ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				LibraryWrap.FreeMemory(ptr);
			}
		}

		public string GetUserName()
		{
			return UserName;
		}

		public string GetUserSid()
		{
			return UserSid;
		}

		//
		// Method name  : GetCurrentUserOutlookUserProfle
		//
		// Description	: Get current user profile
		//
		// Parameters	:
		//
		// Return type  : <code>OutlookUserProfle</code> - Objects extracted from the OS
		//
		//
		public static OutlookUserProfle GetCurrentUserOutlookUserProfle()
		{		    			
			//
			// Call the native message to get the service configuration list...
			//
			IntPtr _backupObjectListStream, _errorStream = IntPtr.Zero;
					
			_backupObjectListStream = LibraryWrap.GetCurrentUserMSOutlookUserProfle_(ref _errorStream);
			// A non-zero error stream means the native call failed, and the error is raised as a
			// DratavoException.
			if (_errorStream != IntPtr.Zero)
				throw DratavoException.Read(_errorStream);

			OutlookUserProfle[] _data = OutlookUserProfle.ReadList(_backupObjectListStream);

			// Only the first entry of the returned list is used. An empty list gives null, so
			// callers must handle a missing profile.
			if ((_data != null) && (_data.Length > 0))
			{
				return _data[0];
			}

			return null;
		}
		
		//
		// Method name  : GetOutlookUserProfles
		//
		// Description	: Get Outlook user profile
		//
		// Parameters	:
		//
		// Return type  : <code>OutlookUserProfle[]</code> - Objects extracted from the OS
		//
		//
		public static OutlookUserProfle[] GetOutlookUserProfles()
		{		    			
			//
			// Call the native message to get the service configuration list...
			//
			IntPtr _backupObjectListStream, _errorStream = IntPtr.Zero;
					
			_backupObjectListStream = LibraryWrap.GetMSOutlookUserProfles_(ref _errorStream);
			// A native failure raises a DratavoException. An empty result comes back as an empty
			// array.
			if (_errorStream != IntPtr.Zero)
				throw DratavoException.Read(_errorStream);

			return ReadList(_backupObjectListStream);
		}
	}
}
