/*
 * Holds the fields of a file search: client, folder and file name, plus range filters on modified
 * date, size and version count, each given as a RangeSpecification with two bound values, and
 * tri-state offsite flags.
 */
using System;

namespace dratavo.apps.enterprise.search
{
	public enum RangeSpecification : byte {NotSpecified, GreaterThan, LessThan, Between, EqualTo}

	public enum TriValue : byte {Off, No, Yes}

	public struct FileSearchCriteria
	{
		public string ClientName;
		public string FolderName;
		public string FileName;
		public RangeSpecification ModifiedSpec;
		public DateTime Modified1;
		public DateTime Modified2;
		public RangeSpecification FileSizeSpec;
		public long FileSize1;
		public long FileSize2;
		public RangeSpecification VersionsSpec;
		public long Versions1;
		public long Versions2;
		public TriValue PendingOffsite;
		public TriValue ExistsOffsite;
	}
}
