/*
 * Callback that receives the available server addresses and the default one.
 */
using Dratavo.CDPClientCore;

namespace dratavo.app.connection.manager
{
	public delegate void ServerSelectEventHandler(ServerAddress[] serverAddress, ServerAddress defaultServer);
}
