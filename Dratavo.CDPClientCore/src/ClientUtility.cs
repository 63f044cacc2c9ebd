/*
 * Gathers client helpers and serializable data types. One helper maps socket error text to a
 * NetworkServerStatus. Another decides whether the current process user is kept out of a folder by
 * its DACL. The data types hold e-mail settings, file properties and file revisions, and each
 * parses itself from a reader stream in a fixed field order. Their IntPtr overloads wrap a native
 * buffer in a reader, free it after parsing, and turn a null pointer into null or an empty array.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Security;
using Microsoft.Win32;
using Microsoft.Win32.Security;

namespace Dratavo.CDPClientCore
{
	public sealed class ClientUtility
	{
		/// <summary>
		/// Checks the message for known error-code substrings in a fixed order and returns the
		/// first match, so a message naming both WSAENETDOWN and WSAETIMEDOUT yields NetworkDown.
		/// Null and unrecognized messages both give ProgramError.
		/// </summary>
		public static NetworkServerStatus GetNetworkServerStatus(string _errorMessage)
		{
			if(_errorMessage == null)
			{
				return NetworkServerStatus.ProgramError;
			}

			if(-1 != _errorMessage.IndexOf("ErrorCode: WSAENETDOWN."))
			{
				return NetworkServerStatus.NetworkDown;
			}

			if(-1 != _errorMessage.IndexOf("ErrorCode: WSAEHOSTUNREACH."))
			{
				return NetworkServerStatus.HostUnreachable;
			}

			if(-1 != _errorMessage.IndexOf("ErrorCode: WSAEHOSTDOWN."))
			{
				return NetworkServerStatus.HostDown;
			}

			if(-1 != _errorMessage.IndexOf("ErrorCode: WSAECONNREFUSED."))
			{
				return NetworkServerStatus.ServiceDown;
			}

			if(-1 != _errorMessage.IndexOf("ErrorCode: WSAETIMEDOUT."))
			{
				return NetworkServerStatus.ServiceBusy;
			}

			if(-1 != _errorMessage.IndexOf("ErrorCode: WSAAUTHORIZATION."))
			{
				return NetworkServerStatus.ServiceAuthorizationError;
			}

			if(-1 != _errorMessage.IndexOf("ErrorCode: WSAAUTHENTICATION."))
			{
				return NetworkServerStatus.ServiceAuthenticationError;
			}

			// A zero error code is told apart only by the word broadcast: with it the result is
			// NoServerAvailable, without it NetworkDown.
			if(-1 != _errorMessage.IndexOf("ErrorCode: WSAERRORCODE:0."))
			{
				if(-1 != _errorMessage.IndexOf("broadcast"))
				{
					return NetworkServerStatus.NoServerAvailable;
				}

				return NetworkServerStatus.NetworkDown;
			}

			return NetworkServerStatus.ProgramError;
		}

		/// <summary>
		/// Returns true when the DACL denies the current process user access matching the mask
		/// 0x92020000, either directly or through one of the user's groups, or when no entry grants
		/// that access. Empty paths and paths starting with the non-file-system indicator count as
		/// unrestricted.
		/// </summary>
		public static bool isFolderRestricted(string _path)
		{
			if(_path == null || _path.Length == 0 || _path[0] == ApplicationBackupItem.NonFileSystemPathRootCharIndicator)
			{
				return false;
			}

			// A bare drive such as C: becomes C:\ so that the security lookup is made on the
			// volume root.
			if(_path[_path.Length - 1] == Path.VolumeSeparatorChar)
			{
				_path += @"\";
			}

			bool bHasFullControl = false;
			int i, j;

			// The token is opened only for querying, and the using block disposes it on every
			// return path.
			using(AccessToken token = new AccessTokenProcess(Process.GetCurrentProcess().Id, TokenAccessType.TOKEN_QUERY))
			{
				try
				{
					using(SecurityDescriptor SD = SecurityDescriptor.GetFileSecurity(_path, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION))
					{
						if(SD == null)
						{
							return false;
						}

						// Since this function will throw a FileNotFoundException if the os is Win95 or the file doesn't
						// exist, we can assume that it will only return a null security descriptor if there is no DACL.
						// If there is no DACL, anyone can do all things

						// To determine folder access on the local machine for NT/2000/XP
						for(i = 0; i != SD.Dacl.AceCount; i++)
						{
							Ace ace = SD.Dacl.GetAce(i);

							// An allowing ACE only sets the flag and the loop goes on, so a later
							// deny still wins. For example, an allow for the user followed by a
							// deny for one of the user's groups returns true.
							if(ace.Sid.Equals(token.User) && ace.Type == AceType.ACCESS_ALLOWED && ((int) ace.AccessType & unchecked((int) 0x92020000)) != 0)
							{
								bHasFullControl = true;
							}
							else if(ace.Sid.Equals(token.User) && ace.Type == AceType.ACCESS_DENIED && ((int) ace.AccessType & unchecked((int) 0x92020000)) != 0)
							{
								// If a deny is found, return immediately
								return true;
							}

							// Each ACE is also checked against every group SID in the token, using
							// the same allow and deny rules as for the user SID.
							for(j = 0; j != token.Groups.Count; j++)
							{
								if(ace.Sid.Equals(token.Groups[j].Sid) && ace.Type == AceType.ACCESS_ALLOWED && ((int) ace.AccessType & unchecked((int) 0x92020000)) != 0)
								{
									bHasFullControl = true;
								}
								else if(ace.Sid.Equals(token.Groups[j].Sid) && ace.Type == AceType.ACCESS_DENIED && ((int) ace.AccessType & unchecked((int) 0x92020000)) != 0)
								{
									// If a deny is found, return immediately
									return true;
								}
							}
						}
						// No matching allow and no deny means restricted, so a DACL with zero
						// entries returns true.
						return bHasFullControl == false;
					}
				}
				catch(FileNotFoundException)
				{
					// The folder is not restricted because it doesn't exist
					return false;
				}
				catch(UnauthorizedAccessException)
				{
					// The user doesn't have permission to access the security information for the folder,
					// so they might not have any permissions to access the folder
					return true;
				}
				catch(SecurityException)
				{
					// The user doesn't have permission to access the folder
					return true;
				}
			}
		}
	}

	[Serializable]
	public sealed class EMailSettings
	{
		public string ToEmail;
		public string FromEmail;
		public string FromDomain;
		public string MailServer;
		public string UserName;
		public string Password;

		/// <summary>
		/// For deserialization.
		/// </summary>
		public EMailSettings()
		{
			this.ToEmail = "";
			this.FromEmail = "";
			this.FromDomain = "";
			this.MailServer = "";
			this.UserName = "";
			this.Password = "";
		}

		/// <summary>
		/// Unlike the parameterless constructor, this one stores null arguments as given.
		/// </summary>
		public EMailSettings(string _toEmail, string _fromEmail, string _fromDomain, string _mailServer, string _userName, string _password)
		{
			this.ToEmail = _toEmail;
			this.FromEmail = _fromEmail;
			this.FromDomain = _fromDomain;
			this.MailServer = _mailServer;
			this.UserName = _userName;
			this.Password = _password;
		}

		internal static EMailSettings Read(IDratavoReader reader)
		{
			// C# evaluates arguments left to right, so the six strings are read in order:
			// recipient, sender, sender domain, mail server, user name, password.
			return new EMailSettings(reader.readString(), reader.readString(), reader.readString(), reader.readString(), reader.readString(), reader.readString());
		}

		internal static EMailSettings[] ReadList(IDratavoReader reader)
		{
			EMailSettings[] infoArray;
			uint count = reader.readUInt32();
			infoArray = new EMailSettings[(int)count];
			for(uint i = 0; i < count; i++)
			{
				infoArray[(int)i] = EMailSettings.Read(reader);
			}

			return infoArray;
		}

		internal static EMailSettings Read(IntPtr ptr)
		{
			if(IntPtr.Zero == ptr)
			{
				return null;
			}

			try
			{
				return EMailSettings.Read(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				// Freed in finally so that the native buffer is released even when parsing throws.
				LibraryWrap.FreeMemory(ptr);
			}
		}

		internal static EMailSettings[] ReadList(IntPtr ptr)
		{
			if(IntPtr.Zero == ptr)
			{
				return new EMailSettings[0];
			}

			try
			{
				return EMailSettings.ReadList(DratavoStreamUtility.GetReader(ptr));
			}
			finally
			{
				LibraryWrap.FreeMemory(ptr);
			}
		}

		/// <summary>
		/// Shared zero-length array; since it is empty, there is nothing in it for callers to
		/// change.
		/// </summary>
		public static readonly EMailSettings[] EmptySet = new EMailSettings[0];
	}

	[Serializable]
	public sealed class FilePropertyInfo
	{
		public DateTime creationDateTime;
		public DateTime lastAccessDateTime;
		public DateTime lastModifiedDateTime;
		public string fileAttributes;
		public ulong fileSize;
		public FileBackupType backupType;
		public uint blockSize;
		public ushort flags;
		public ulong childId;

		public FilePropertyInfo()
		{
		}

		/// <summary>
		/// Fields are read in declaration order, and the backup type comes from a single byte. Each
		/// timestamp goes through ToLocalTime, which treats an unspecified kind as UTC and leaves a
		/// local one unchanged.
		/// </summary>
		internal static FilePropertyInfo Read(IDratavoReader reader)
		{
			FilePropertyInfo result = new FilePropertyInfo();

			result.creationDateTime = reader.readTimestamp().ToLocalTime();
			result.lastAccessDateTime = reader.readTimestamp().ToLocalTime();
			result.lastModifiedDateTime = reader.readTimestamp().ToLocalTime();
			result.fileAttributes = reader.readString();
			result.fileSize = reader.readUInt64();
			result.backupType = (FileBackupType)reader.readUInt8();
			result.blockSize = reader.readUInt32();
			result.flags = reader.readUInt16();
			result.childId = reader.readUInt64();
			return result;
		}

		internal static FilePropertyInfo[] ReadList(IDratavoReader _reader)
		{
			FilePropertyInfo[] RevisionList = new FilePropertyInfo[_reader.readUInt32()];

			for(int i = 0; i != RevisionList.Length; i++)
			{
				RevisionList[i] = Read(_reader);
			}

			return RevisionList;
		}

		internal static FilePropertyInfo[] ReadList(IntPtr ptr)
		{
			if(IntPtr.Zero == ptr)
			{
				return new FilePropertyInfo[0];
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
	/// Holds information about a revision.
	/// </summary>
	[Serializable]
	public sealed class FileRevisionInfo
	{
		public ulong RevisionId;
		public FilePropertyInfo FilePropertyInfo;
		public uint BlocksCount;
		public ulong SizeOnBackup;

		public FileRevisionInfo()
		{
		}

		public FileRevisionInfo(ulong revisionId, FilePropertyInfo filePropertyInfo, uint _blocksCount, ulong _sizeOnBackup)
		{
			this.RevisionId = revisionId;
			this.FilePropertyInfo = filePropertyInfo;
			this.BlocksCount = _blocksCount;
			this.SizeOnBackup = _sizeOnBackup;
		}

		public static FileRevisionInfo Read(IDratavoReader _reader)
		{
			// Arguments are evaluated left to right, so the wire holds the revision id, the nested
			// file properties, the block count, and then the size on backup.
			return new FileRevisionInfo(_reader.readUInt64(), FilePropertyInfo.Read(_reader), _reader.readUInt32(), _reader.readUInt64());
		}

		internal static FileRevisionInfo[] ReadList(IDratavoReader _reader)
		{
			FileRevisionInfo[] RevisionList = new FileRevisionInfo[_reader.readUInt32()];

			for(int i = 0; i != RevisionList.Length; i++)
			{
				RevisionList[i] = Read(_reader);
			}

			return RevisionList;
		}

		internal static FileRevisionInfo[] ReadList(IntPtr ptr)
		{
			if(IntPtr.Zero == ptr)
			{
				return new FileRevisionInfo[0];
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
}
