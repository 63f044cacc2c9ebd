namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// Marker interface: an application node that is client based (Outlook, Outlook Express,
	/// desktop and other user profiles).
	/// </summary>
	public interface IClientApp
	{
	}
}
