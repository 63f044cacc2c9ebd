/*
 * An AppNode whose type carries IClientApp; the name and id go straight to AppNode.
 */
namespace dratavo.apps.enterprise.appbackup
{
	public class ClientApp : AppNode, IAppNode, IClientApp
	{
		public ClientApp(string name, string id) : base(name, id)
		{
		}
	}
}
