/*
 * Image index numbers for application backup nodes and actions; the values are explicit and not
 * sequential.
 */
namespace dratavo.apps.enterprise.appbackup
{
	public enum AppBackupImageIndex : int
	{
		AppNode = 2, OwnerNode = 30,
		
		InstanceNode = 6, ObjectNode = 7, BackupNode = 27,

		Add = 0, Remove = 22, Restore = 25,

		Configure = 28,
		
		Offsite = 13, Authentication = 17,
	}
}
