/*
 * Kinds of server resources, with Error as -1 and None as 0.
 */
namespace dratavo.app.connection.manager
{
	public enum CDPResource : int
	{
		Error = -1,
		None = 0,
		BackupRoot,
		File,
		Folder,
		Offsite,
		LocalShare,
		PublicShare,
		Contacts
	}
}
