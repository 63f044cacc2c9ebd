namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// Marker interface: an application node that is server based (SQL Server, Active Directory,
	/// Exchange).
	/// </summary>
	public interface IServerApp
	{
	}
}
