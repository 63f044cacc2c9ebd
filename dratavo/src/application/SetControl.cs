/*
 * Delegate type that takes a single byte control code.
 */
using System.Windows.Forms;

namespace dratavo.application
{
	public delegate void SetControlDelegate(byte aControl);	
}
