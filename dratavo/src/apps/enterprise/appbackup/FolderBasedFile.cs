/*
 * Gathers every revision of one file name so that the revision in effect at a given moment can be
 * picked.
 */
namespace dratavo.apps.enterprise.appbackup
{
	public class FolderBasedFile
	{
		private string _fileName;
		private FileRevisionCollection _revisions;

		public FolderBasedFile(string fileName)
		{
			_fileName = fileName;
			_revisions = new FileRevisionCollection();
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

		public FileRevisionCollection Revisions
		{
			get
			{
				return _revisions;
			}
			set
			{
				_revisions = value;
			}
		}

		/// <summary>
		/// Returns the newest revision with Modified at or before asOf, or null. With revisions at
		/// 09:00 and 14:00 and asOf 12:00, it returns the 09:00 one. On equal times the first one
		/// found wins, and a revision stamped DateTime.MinValue is never chosen.
		/// </summary>
		public FileRevision GetRevisionAsOf(System.DateTime asOf)
		{
			System.DateTime latest = System.DateTime.MinValue;
			FileRevision latestFileRevision = null;

			foreach (FileRevision fileRevision in Revisions)
			{
				if (fileRevision.Modified <= asOf &&
					fileRevision.Modified > latest)
				{
					latest = fileRevision.Modified;
					latestFileRevision = fileRevision;
				}
			}
			return latestFileRevision;
		}
	}
}
