/*
 * Shared helpers for the backup applications. Plain holders describe item groups and named backup
 * types. Other helpers read and write the agent's temp folder setting and its share credentials in
 * the local-machine registry, and report a path's free space. Some expand a backup-type bitmask
 * into a named list, and some merge ids that only exist on the server into local instance or
 * object lists as deleted placeholders. Others parse "key=value;key=value" attribute strings into
 * backup types and restore details.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;
using System.Text;

namespace Dratavo.CDPClientCore.Application
{
	/// <summary>
	/// Names a set of backup items; OutlookExpressApplication builds these for its address book and
	/// mail groups.
	/// </summary>
	public sealed class BackupItemGroup
	{
		public string Description;
		public BackupItem[] BackupEntries;
		public BackupItemGroup()
		{
		}
		public BackupItemGroup(string _description, BackupItem[] _backupEntries)
		{
			this.Description = _description;
			this.BackupEntries = _backupEntries;
		}
	}
	/// <summary>
	/// One backup-type flag together with whether the application marks it mandatory.
	/// </summary>
	public sealed class BackupTypeName
	{
		public string Name;
		public DataBackupType BackupType;
		public bool IsMandatory;
		public BackupTypeName()
		{
			Name = "";
			this.BackupType = DataBackupType.None;
			this.IsMandatory = false;
		}
		public BackupTypeName(string _name, DataBackupType _backupType, bool _isMandatory)
		{
			this.Name = _name;
			this.BackupType = _backupType;
			this.IsMandatory = _isMandatory;
		}
	}
	public sealed class Utility
	{
		public Utility()
		{
		}
		/// <summary>
		/// When the key is missing, rk is null and GetValue throws; the catch swallows that, so the
		/// method returns "". A stored value that is not a string comes back as null through the as
		/// cast.
		/// </summary>
		public static string GetApplicationBackupTempFolder()
		{
			RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Dratavo Logic\\CDPClient\\CDPAgent");
			try
			{
				return rk.GetValue("TempFolder", "") as string;
			}
			catch (Exception)
			{
			}
			finally
			{
				if (rk != null)
					rk.Close();
			}
			return "";
		}
		/// <summary>
		/// Null arguments become "". A path on a mapped network drive is rewritten to its UNC form
		/// before it is stored. Share credentials are kept only when the final path starts with
		/// "\\" and the trimmed user name is not blank. A missing key or any other failure is
		/// swallowed, so nothing is written.
		/// </summary>
		public static void SetApplicationBackupTempFolder(string _tempFolder, string _userName, string _password)
		{
			if (_tempFolder == null) _tempFolder = "";
			if (_userName == null) _userName = "";
			if (_password == null) _password = "";
			RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Dratavo Logic\\CDPClient\\CDPAgent", true);
			try
			{
				if ( _tempFolder.Length > 0 && LibraryWrap.GetDriveTypeW(DratavoConnection.GetPathRoot(_tempFolder)) == 4/*DRIVE_REMOTE*/)
				{
					// 260 characters is the buffer size; len goes in as the capacity and
					// WNetGetConnectionW may update it.
					StringBuilder sb = new StringBuilder(260);
					uint len = (uint)sb.Capacity;
					string tmp = DratavoConnection.GetPathRoot(_tempFolder);
					// Drops the root's last character, so a root such as "Z:\" becomes the drive
					// name "Z:".
					tmp = tmp.Substring(0, tmp.Length-1);
					// Example: "Z:\tmp" mapped to "\\srv\share" becomes "\\srv\share\tmp"; the
					// rewritten path is the one stored.
					if (LibraryWrap.WNetGetConnectionW(tmp, sb, ref len) == 0)
						_tempFolder = sb.ToString() + _tempFolder.Substring(_tempFolder.IndexOf(System.IO.Path.VolumeSeparatorChar)+1);
				}
				rk.SetValue("TempFolder", _tempFolder);
				// A blank user name, or a path that is not UNC, means no credentials are stored.
				if (_tempFolder.Length == 0 || !_tempFolder.StartsWith("\\\\"))
					_userName = "";
				_userName = _userName.Trim();
				// Old credentials are removed on every call, and false stops DeleteValue from
				// throwing when they are absent. A local path therefore clears credentials set
				// earlier.
				rk.DeleteValue("TempFolderShareUserName", false);
				rk.DeleteValue("TempFolderShareUserPassword", false);
				if (_userName.Length > 0 )
				{
					rk.SetValue("TempFolderShareUserName", _userName);
					rk.SetValue("TempFolderShareUserPassword", _password);
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				if (rk != null)
					rk.Close();
			}
		}
		public static void SetApplicationBackupTempFolder(string _tempFolder)
		{	
			SetApplicationBackupTempFolder(_tempFolder, "", "");
		}
		/// <summary>
		/// Returns the bytes the calling user may use, which can be less than the disk's total free
		/// space; a failed query throws IOException.
		/// </summary>
		public static ulong GetFreeSpaceAvailableForProcessUser(string _path)
		{
			ulong freeBytesAvailableToCaller = 0;//The amount of free space available to the caller
			ulong totalNumberOfBytes = 0;//The total size of the disk
			ulong totalNumberOfFreeBytes = 0;//The total amount of free space available on the disk, regardless of whether the caller can use it.
			if (LibraryWrap.GetDiskFreeSpaceEx(DratavoConnection.GetPathRoot(_path), ref freeBytesAvailableToCaller, ref totalNumberOfBytes, ref totalNumberOfFreeBytes) == 0)
				throw new IOException();
			return freeBytesAvailableToCaller;
		}
		/// <summary>
		/// The supported set must equal mandatory OR optional, and the two must not overlap;
		/// otherwise ArgumentException. Set bits are then listed from low to high, mandatory ones
		/// first. For example, mandatory Full and optional Log give [Full (mandatory), Log
		/// (optional)]. A set bit with no enum name gets a null Name.
		/// </summary>
		public static BackupTypeName[] getbackupTypeNames(IBackupServerApplication _app)
		{
			if ((uint)_app.SupportedBackupType != ((uint)_app.MandatoryBackupType | (uint)_app.OptionalBackupType))
				throw new ArgumentException();
			if ((_app.MandatoryBackupType & _app.OptionalBackupType) != 0)
				throw new ArgumentException();
			ArrayList backupTypeList = new ArrayList();
			uint mfalg = (uint)_app.MandatoryBackupType;
			for (int i = 0, ibit = 1; i < 32; i++, ibit <<= 1)
				if ((mfalg & ibit) != 0)
					backupTypeList.Add(new BackupTypeName(Enum.GetName(typeof(DataBackupType), (DataBackupType)ibit), (DataBackupType)ibit, true));
			uint oflag = (uint)_app.OptionalBackupType;
			for (int i = 0, ibit = 1; i < 32; i++, ibit <<= 1)
				if ((oflag & ibit) != 0)
					backupTypeList.Add(new BackupTypeName(Enum.GetName(typeof(DataBackupType), (DataBackupType)ibit), (DataBackupType)ibit, false));
			return (BackupTypeName[])backupTypeList.ToArray(typeof(BackupTypeName));
		}
		/// <summary>
		/// Sorts the caller's array in place, because BinarySearch needs sorted input. Without
		/// archived items the sorted array is returned as is. Otherwise each server id that is not
		/// found becomes a placeholder with IsDeleted set, using the id for all three name parts
		/// and zero versions. For example, local {A, C} and server {A, B} give A, C and a deleted
		/// B, sorted again.
		/// </summary>
		public static ServerInstance[] GetInstances(string _appId, ServerInstance[] _appInstances, DratavoConnection _connection, bool _includeArchivedItems)
		{
			Array.Sort(_appInstances);
			if (!_includeArchivedItems)
				return _appInstances;
			// Arguments are checked only when archived items are wanted, so callers may pass a
			// null connection with false.
			if (_connection == null || _appId == null || _appId.Length == 0)
				throw new ArgumentException();
			string[] necessaryInstancesIds = _connection.GetServerBackupInstances(_appId);
			ArrayList deletedInstancesList = new ArrayList();
			for (int i = 0; i < necessaryInstancesIds.Length; i++)
			{
				if (Array.BinarySearch(_appInstances, 0, _appInstances.Length, necessaryInstancesIds[i]) < 0)
				{
					ServerInstance instance = new ServerInstance(new ObjectName(necessaryInstancesIds[i], necessaryInstancesIds[i], necessaryInstancesIds[i]), false, 0,0,0);
					instance.IsDeleted = true;
					deletedInstancesList.Add(instance);
				}
			}
			if (deletedInstancesList.Count > 0)
			{
				ServerInstance[] allInst = new ServerInstance[_appInstances.Length + deletedInstancesList.Count];
				for (int i = 0; i < _appInstances.Length; i++)
					allInst[i] = _appInstances[i];
				for (int i = 0; i < deletedInstancesList.Count; i++)
					allInst[_appInstances.Length + i] = (ServerInstance)deletedInstancesList[i];
				Array.Sort(allInst);
				_appInstances = allInst;
			}
			return _appInstances;
		}
		/// <summary>
		/// Works like GetInstances, but for object names within one instance; _isNameComposite is
		/// passed on to the server query.
		/// </summary>
		public static ObjectName[] GetBackupObjectNames(string _appId, string _instanceId, ObjectName[] _obNames, DratavoConnection _connection, bool _includeArchivedItems, bool _isNameComposite)
		{
            Array.Sort(_obNames);
			if (!_includeArchivedItems)
				return _obNames;
			if (_connection == null || _appId == null || _appId.Length == 0 || _instanceId == null || _instanceId.Length == 0)
				throw new ArgumentException();
			string[] necessaryObjectsIds = _connection.GetServerBackupObjects(_appId, _instanceId, _isNameComposite);
			ArrayList deletedObjectsList = new ArrayList();
			for (int i = 0; i < necessaryObjectsIds.Length; i++)
		    {
				if (Array.BinarySearch(_obNames, 0, _obNames.Length, necessaryObjectsIds[i]) < 0)
				{				    
                    ObjectName obName = new ObjectName(necessaryObjectsIds[i], necessaryObjectsIds[i], necessaryObjectsIds[i]);
                    obName.IsDeleted = true;
                    deletedObjectsList.Add(obName);
				}
		    }
			if (deletedObjectsList.Count > 0)
			{
				ObjectName[] allObjNames = new ObjectName[_obNames.Length + deletedObjectsList.Count];
				for (int i = 0; i < _obNames.Length; i++)
					allObjNames[i] = _obNames[i];
				for (int i = 0; i < deletedObjectsList.Count; i++)
					allObjNames[_obNames.Length + i] = (ObjectName)deletedObjectsList[i];
				Array.Sort(allObjNames);
				_obNames = allObjNames;
			}
			return _obNames;
		}
		/// <summary>
		/// Only the first character of the value matters, and any character not listed maps to
		/// None.
		/// </summary>
		public static DataBackupType getBackupType(char _backupType)
		{
			switch (_backupType)
			{
				case 'D': return DataBackupType.Full;
				case 'I': return DataBackupType.Differential;
				case 'L': return DataBackupType.Log;				
				case 'F': return DataBackupType.File;
				case 'M': return DataBackupType.MultiFileData;
				default: return DataBackupType.None;
			}
		}
		/// <summary>
		/// Example: "a=1; BackupType = L" gives Log. The key match ignores case and surrounding
		/// spaces, and the first matching pair wins. Pairs without '=' or with a blank value are
		/// skipped, as is text after a second '='. A null or key-less string gives None.
		/// </summary>
		public static DataBackupType GetObjectBackupType(string _attr)
		{
			string[] fieldPair, fieldPairs;
			if (_attr != null)
				fieldPairs = _attr.Split(new char[]{';'});
			else
				fieldPairs = new string[0];
			foreach (string fieldPairS in fieldPairs)
			{
				fieldPair = fieldPairS.Split(new char[]{'='});
				if (fieldPair.Length > 1)
				{
					fieldPair[1] = fieldPair[1].Trim();
					if (fieldPair[1].Length > 0)
					{
						fieldPair[0] = fieldPair[0].Trim();
						if (string.Compare(fieldPair[0], "BackupType", true) == 0)
						{
							return getBackupType(fieldPair[1][0]);
						}
					}
				}
			}
			return DataBackupType.None;
		}
		/// <summary>
		/// Each backup file's attributes are parsed with defaults of Full, empty RelativeTo and
		/// LLSN, and ulong.MaxValue as RestoreSize. When a key repeats, the later value wins. A
		/// null FileAttributes throws. The results are put in order by
		/// ServerObjectBackupInfo.SortByBackupSequence.
		/// </summary>
		public static ServerObjectBackupInfo[] GetBackupObjectBackup( string _appId, string _instanceId, string _objectId, DratavoConnection _connection)
		{
			if (_connection == null || _appId == null || _appId.Length == 0 || _instanceId == null || _instanceId.Length == 0 || _objectId == null || _objectId.Length == 0)
				throw new ArgumentException();
			BackupFileInfo[] backups = _connection.GetServerObjectBackup(_appId, _instanceId, _objectId);
			ServerObjectBackupInfo[] infos = new ServerObjectBackupInfo[backups.Length];
			for (int i = 0; i < backups.Length; i++)
			{
				DataBackupType type = DataBackupType.Full;
				string relativeTo = "";
				string llsn = "";
				ulong restoreSize = ulong.MaxValue;

				string[] fieldPair, fieldPairs = backups[i].FileAttributes.Split(new char[]{';'});
				foreach (string fieldPairS in fieldPairs)
				{
					fieldPair = fieldPairS.Split(new char[]{'='});
					if (fieldPair.Length > 1)
					{
						fieldPair[1] = fieldPair[1].Trim();
						if (fieldPair[1].Length > 0)
						{
							fieldPair[0] = fieldPair[0].Trim();
							if (string.Compare(fieldPair[0], "BackupType", true) == 0)
							{
								type = getBackupType(fieldPair[1][0]);
							}
							else if (string.Compare(fieldPair[0], "RelativeTo", true) == 0)
							{
								relativeTo = fieldPair[1];
							}
							else if (string.Compare(fieldPair[0], "LLSN", true) == 0)
							{
								llsn = fieldPair[1];
							}
							else if (string.Compare(fieldPair[0], "RestoreSize", true) == 0)
							{
								// An unparsable or overflowing size is ignored, so RestoreSize
								// keeps ulong.MaxValue.
								try{restoreSize = ulong.Parse(fieldPair[1]);}catch(Exception){}
							}
						}
					}
				}
				infos[i] = new ServerObjectBackupInfo(backups[i].Id, backups[i].Name, _appId, _instanceId, _objectId, backups[i].FileSize, backups[i].CreationDateTime, backups[i].LastModifiedDateTime, type, relativeTo, llsn, restoreSize);
			}
			ServerObjectBackupInfo.SortByBackupSequence(infos);
			return infos;
		}
	}
}
