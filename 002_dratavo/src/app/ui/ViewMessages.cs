namespace dratavo.app.ui
{
	/// <summary>
	/// Notification codes tested by the admin explorer views in update(byte, object). They share
	/// the byte space of AppMonitor's message constants, so each value must stay clear of those.
	/// </summary>
	public enum ViewMessages : byte
	{
		MakeNotification		= 200,
		RefreshPolicies			= 201,
		RefreshFromServer		= 202,
		RefreshClientPolicies	= 203
	}
}
