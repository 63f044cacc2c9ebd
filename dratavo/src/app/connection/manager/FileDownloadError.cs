/*
 * Lists download failure codes with fixed numbers, from 0 for no error to 12 for unknown. It also
 * declares the callbacks that report progress for directory restore, file restore and backup root
 * deletion, each returning a bool to its caller.
 */
namespace dratavo.app.connection.manager
{
	public enum FileDownloadError : int {NoError = 0, 
										CreateFailed = 1,
										TransmissionError = 2,
										DiskSpaceFull = 3,
										InUse = 4,
										ServerError = 5,
										Cancelled = 6,
										ReadOnlyMedia = 7,
										InvalidFolder = 8,
										InvalidPath = 9,
										MediaError = 10,
		                                ServerFileInUse = 11,
		                                Unknown = 12};


	public delegate bool DirectoryRestoreEventHandler(FileProgressInfo aFileProgressInfo, DirectoryProgressInfo aDirProgressInfo);
	public delegate bool BackupRootDeleteEventHandler(CDPResource _resource, string _name, int _current, int _total);
	public delegate bool FileRestoreEventHandler(FileProgressInfo aFileProgressInfo);
}
