/*
 * Delegate type taking a byte message code and a hint object, the same shape as notifyViews.
 */
using System;

namespace dratavo.application
{
	public delegate void SetUINotifyDelegate(byte aMessage, Object aHint);
}
