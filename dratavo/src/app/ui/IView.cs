/*
 * Contract for a view that exposes its root control and returns controls by name.
 */
using System.Windows.Forms;

namespace  dratavo.app.ui
{
	public interface IView
	{
		Control getUI();
		Control getControl(string aName);
	}
}
