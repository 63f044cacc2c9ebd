using System;

namespace dratavo.apps.enterprise.search
{
	/// <summary>
	/// Returning false stops the dialog; nextMessage is the text to show next.
	/// </summary>
	public delegate bool ProgressDialogEventHandler(Object target, out string nextMessage);
}
