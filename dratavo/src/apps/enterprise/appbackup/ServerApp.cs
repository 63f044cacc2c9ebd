namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// Summary description for ServerApp.
	/// </summary>
	public class ServerApp : AppNode, IAppNode, IServerApp
	{
		/// <summary>
		/// Its only job is to mark an application as server based through IServerApp.
		/// </summary>
		public ServerApp(string name, string id) : base(name, id)
		{
		}
	}
}
