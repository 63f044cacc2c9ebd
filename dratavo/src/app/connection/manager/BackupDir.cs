/*
 * Describes backed-up folders and files as plain data. BackupDir holds a path, sync and policy
 * flags and file patterns; BackupFile adds a name, size, ID and revisions; BackupRevision
 * describes one stored revision. CompareTo orders folders and files together, so a sorted list
 * puts each folder right before the files that share its path.
 */
using System;
using Dratavo.CDPClientCore;

namespace dratavo.app.connection.manager
{
    #region Backup Root definitions

    #region BackupDir
    public class BackupDir : IComparable
    {
        public SynchStatus SynchStatus;
        public bool IsEditable;
        public bool IsPolicyBased;
        public bool IsApplicationBased;

        public string Path;
        public string UserName;
        public string AppId;
        public string[] IncludedFilePatterns;
        public string[] ExcludedFilePatterns;

        // ====================================================================================

        public BackupDir()
            : this("", SynchStatus.TRUE, true, false, false, "")
        {
        }

        public BackupDir(string _path, SynchStatus _synched)
            : this(_path, _synched, true, false, false, "")
        {
        }

        public BackupDir(string _path, SynchStatus _synched, bool _isEditable, bool _isPolicyBased, bool _isApplicationBased, string _appId)
        {
            SynchStatus = _synched;
            IsEditable = _isEditable;
            IsPolicyBased = _isPolicyBased;
            IsApplicationBased = _isApplicationBased;
            Path = _path;
            UserName = "";
            AppId = _appId == null ? "" : _appId;
            // Both pattern fields start out as the same empty array instance; assigning a new
            // array to one leaves the other empty.
            IncludedFilePatterns = new string[0];
            ExcludedFilePatterns = IncludedFilePatterns;
        }

        /// <summary>
        /// Orders by Path ignoring case, then puts a BackupDir before a BackupFile with the same
        /// path, then orders files by Name ignoring case. A string argument is compared with Path
        /// alone, and any other non-BackupDir type fails the cast. Example: folder C:\Docs against
        /// file c:\docs\a.txt gives 0 on the paths, then -1.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj == null)
            {
                // A null argument sorts first.
                return 1;
            }

            if (obj is string)
                return string.Compare(Path, (string)obj, true);
            BackupDir dir = (BackupDir)obj;
            int cmp = string.Compare(Path, dir.Path, true);
            if (cmp == 0)
            {
                BackupFile dirFile = this as BackupFile;
                BackupFile objFile = obj as BackupFile;
                if (dirFile == null)
                {
                    cmp = objFile == null ? 0 : -1; //So that BackupDir comes up first in the list
                }
                else if (objFile == null)
                {
                    cmp = 1;
                }
                else
                {
                    cmp = string.Compare(dirFile.Name, objFile.Name, true);
                }
            }
            return cmp;
        }
    }
    #endregion	// BackupDir

    #region BackupFile

    public sealed class BackupFile : BackupDir
    {
        public string Name;
        public ulong Size;
        public DateTime LastModifiedTime;
        public ulong FileId;
        public BackupOffsiteSynchStatus OffsiteSynchStatus;

        public BackupRevision[] Revision;

        public BackupFile(string _name, ulong _fileId, ulong _size, SynchStatus _synched, DateTime _lastModifiedTime)
            : this(_name, _fileId, _size, _synched, _lastModifiedTime, true, false, false, "", null)
        {
        }

        /// <summary>
        /// The base gets an empty path. Path and Name are then split from the full _name, and a
        /// null _revision becomes an empty array.
        /// </summary>
        public BackupFile(string _name, ulong _fileId, ulong _size, SynchStatus _synched, DateTime _lastModifiedTime, bool _isEditable, bool _isPolicyBased, bool _isApplicationBased, string _appId, BackupRevision[] _revision)
            : base("", _synched, _isEditable, _isPolicyBased, _isApplicationBased, _appId)
        {
            Path = DratavoConnection.GetDirectoryName(_name);
            Name = DratavoConnection.GetFileName(_name);
            Size = _size;
            LastModifiedTime = _lastModifiedTime;
            FileId = _fileId;
            OffsiteSynchStatus = BackupOffsiteSynchStatus.NotMarkedForOffsite;
            Revision = _revision == null ? new BackupRevision[0] : _revision;
        }
    }

    /// <summary>
    /// One stored revision of a file, as listed in BackupFile.Revision.
    /// </summary>
    public sealed class BackupRevision
    {
        public ulong ID;
        public ulong Size;
        public uint BlocksCount;
        public ulong SizeOnBackup;
        public DateTime LastModifiedTime;
        public BackupRevision(ulong _id, ulong _size, DateTime _lastModifiedTime,uint _blocksCount,ulong _sizeOnBackup)
        {
            ID = _id;
            Size = _size;
            LastModifiedTime = _lastModifiedTime;
            BlocksCount = _blocksCount;
            SizeOnBackup = _sizeOnBackup;
        }
    }
    #endregion	// BackupFile

    #endregion	// Backup Root definitions
}
