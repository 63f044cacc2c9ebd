/*
 * Groups FileRevision records by file name into FolderBasedFile entries and derives restore points
 * from them. GetRestoreDateTimeSet walks each calendar day from the earliest to the latest
 * revision and takes that day's latest revision time. It then collects, per file, the revision in
 * effect at that moment and sums their sizes into one summary record. The other Get methods are
 * the steps of that walk, and each scans every revision of every file.
 */
using System;
using System.Collections;

namespace dratavo.apps.enterprise.appbackup
{
	public class FolderBasedFileCollection
	{
		private ArrayList _list;

		public FolderBasedFileCollection()
		{
			_list = new ArrayList();
		}

		/// <summary>
		/// Names are compared with ==, which is ordinal and case-sensitive, so names differing only
		/// in case become separate files. A new entry is created the first time a name appears.
		/// </summary>
		public void Add(FileRevision revision)
		{
			bool exists = false;
			foreach (FolderBasedFile entry in _list)
			{
				if (entry.FileName == revision.FileName)
				{
					entry.Revisions.Add(revision);
					exists = true;
					break;
				}
			}
			if (!exists)
			{
				FolderBasedFile entry = new FolderBasedFile(revision.FileName);
				entry.Revisions.Add(revision);
				_list.Add(entry);
			}
		}

		public System.DateTime GetLatestModifiedDateTime()
		{
			// DateTime.MinValue doubles as the "no revisions" result that GetRestoreDateTimeSet
			// checks for.
			System.DateTime dateTime = System.DateTime.MinValue;

			foreach (FolderBasedFile entry in _list)
			{
				foreach (FileRevision revision in entry.Revisions)
				{
					if (revision.Modified > dateTime)
					{
						dateTime = revision.Modified;
					}
				}
			}

			return dateTime;
		}

		public System.DateTime GetEarliestModifiedDateTime()
		{
			// DateTime.MaxValue is returned when there are no revisions at all.
			System.DateTime dateTime = System.DateTime.MaxValue;

			foreach (FolderBasedFile entry in _list)
			{
				foreach (FileRevision revision in entry.Revisions)
				{
					if (revision.Modified < dateTime)
					{
						dateTime = revision.Modified;
					}
				}
			}

			return dateTime;
		}

		public System.DateTime GetLatestModifiedDateTimeForDate(System.DateTime date)
		{
			System.DateTime dateTime = System.DateTime.MinValue;

			foreach (FolderBasedFile entry in _list)
			{
				foreach (FileRevision revision in entry.Revisions)
				{
					// The window is half-open: from midnight of date up to but not including
					// midnight of the next day. The date argument is expected to be at midnight
					// already.
					if (revision.Modified >= date &&
						revision.Modified < date.AddDays(1) &&
						revision.Modified > dateTime)
					{
						dateTime = revision.Modified;
					}
				}
			}

			return dateTime;
		}

		/// <summary>
		/// Holds at most one revision per file. Files whose every revision is later than asOf are
		/// left out.
		/// </summary>
		public ArrayList GetRevisionSetAsOf(System.DateTime asOf)
		{
			ArrayList set = new ArrayList();
			foreach (FolderBasedFile entry in _list)
			{
				FileRevision revision = entry.GetRevisionAsOf(asOf);
				if (revision != null)
				{
					set.Add(revision);
				}
			}
			return set;
		}

		public ArrayList GetRestoreDateTimeSet()
		{
			ArrayList set = new ArrayList();
			System.DateTime earliest = GetEarliestModifiedDateTime();
			System.DateTime latest = GetLatestModifiedDateTime();
			// The two sentinels mean the collection is empty; an empty list is then returned.
			if (earliest != System.DateTime.MaxValue &&
				latest != System.DateTime.MinValue)
			{
				// Truncating to midnight makes the loop step whole calendar days. With the
				// earliest revision on 3 Mar at 15:20 and the latest on 5 Mar at 08:00, days 3, 4
				// and 5 are visited, and a day without revisions adds nothing.
				earliest = new System.DateTime(earliest.Year, earliest.Month, earliest.Day);
				latest = new System.DateTime(latest.Year, latest.Month, latest.Day);
				for (System.DateTime current = earliest; current <= latest; current = current.AddDays(1))
				{
					System.DateTime dateTime = GetLatestModifiedDateTimeForDate(current);
					if (dateTime != System.DateTime.MinValue)
					{
						System.Collections.ArrayList files = GetRevisionSetAsOf(dateTime);
						long size = 0;
						long sizeOnDisk = 0;
						foreach (FileRevision revision in files)
						{
							size += revision.Size;
							sizeOnDisk += revision.SizeOnDisk;
						}
						// Each result is a summary FileRevision with an empty name: Modified is
						// the restore point, and the sizes are totals over the whole file set as
						// of that moment.
						set.Add(new FileRevision(string.Empty, dateTime, size, sizeOnDisk));
					}
				}
			}
			return set;
		}
	}
}
