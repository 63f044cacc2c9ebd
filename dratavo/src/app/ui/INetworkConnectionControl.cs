/*
 * Contract for the network connection screen: initialize it, show a message, and expose its
 * control.
 */
using System.Windows.Forms;


namespace dratavo.app.ui
{
	public interface INetworkConnectionControl
	{
		void initialize();
		void setMessage(string aMessage);
		Control getControl();
	}
}
