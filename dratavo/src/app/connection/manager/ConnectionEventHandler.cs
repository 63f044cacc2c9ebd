/*
 * Callback type for connection events: a byte message code plus a hint object.
 */
using System;

namespace dratavo.app.connection.manager
{
	public delegate void ConnectionEventHandler(byte aMessage, Object aHint);
}
