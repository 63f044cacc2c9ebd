/*
 * Contract for a run screen: initialize it, set it up, and expose its UI control.
 */
using System.Windows.Forms;

namespace dratavo.app.ui
{
	public interface IRunControl 
	{
		void initialize();
		void setup();
		Control getUI();
	}

}
