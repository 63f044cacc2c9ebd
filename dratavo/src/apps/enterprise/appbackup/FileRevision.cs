/*
 * Records one stored revision of a file: its name, modification time, logical size, size on disk
 * and a revision id. Every field can be set after construction.
 */
namespace dratavo.apps.enterprise.appbackup
{
	public class FileRevision
	{
		private string _fileName;
		private System.DateTime _modified;
		private long _size;
		private long _sizeOnDisk;
		private ulong _revisionId;

		/// <summary>
		/// Builds a revision with RevisionId 0.
		/// </summary>
		public FileRevision(string fileName, System.DateTime modified, long size, long sizeOnDisk) : this(fileName, modified, size, sizeOnDisk, 0)
		{
		}

		public FileRevision(string fileName, System.DateTime modified, long size, long sizeOnDisk, ulong revisionId)
		{
			_fileName = fileName;
			_modified = modified;
			_size = size;
			_sizeOnDisk = sizeOnDisk;
			_revisionId = revisionId;
		}

		public string FileName
		{
			get
			{
				return _fileName;
			}
			set
			{
				_fileName = value;
			}
		}

		public System.DateTime Modified
		{
			get
			{
				return _modified;
			}
			set
			{
				_modified = value;
			}
		}

		public string ModifiedDisplay
		{
			get
			{
				// Uses the current culture's short date and short time, joined by one space.
				return _modified.ToShortDateString() + " " + _modified.ToShortTimeString();
			}
		}

		/// <summary>
		/// Logical size, summed into restore-point totals by FolderBasedFileCollection.
		/// </summary>
		public long Size
		{
			get
			{
				return _size;
			}
			set
			{
				_size = value;
			}
		}

		/// <summary>
		/// Size on disk, kept separately from the logical size and summed alongside it.
		/// </summary>
		public long SizeOnDisk
		{
			get
			{
				return _sizeOnDisk;
			}
			set
			{
				_sizeOnDisk = value;
			}
		}

		public ulong RevisionId
		{
			get
			{
				return _revisionId;
			}
			set
			{
				_revisionId = value;
			}
		}
	}
}
