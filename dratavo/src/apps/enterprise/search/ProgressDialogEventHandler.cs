using System;

namespace dratavo.apps.enterprise.search
{
	/// <summary>
	/// Returning true stops the dialog; nextMessage is the text to show next.
	/// </summary>
	public delegate bool ProgressDialogEventHandler(Object target, out string nextMessage);
}
