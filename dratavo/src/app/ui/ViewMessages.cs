namespace dratavo.app.ui
{
	/// <summary>
	/// Notification codes tested by the admin explorer views in update(byte, object): the codes
	/// the agent and policy commands send through notifyViews (AppMonitor's message constants).
	/// </summary>
	public enum ViewMessages : byte
	{
		MakeNotification		= AppMonitor.DRATAVO_CLIENT_CHANGE,
		RefreshPolicies			= AppMonitor.POLICY_CHANGED,
		RefreshFromServer		= AppMonitor.POLICY_REMOVED,
		RefreshClientPolicies	= AppMonitor.REMOVE_CLIENT_FROM_POLICY
	}
}
