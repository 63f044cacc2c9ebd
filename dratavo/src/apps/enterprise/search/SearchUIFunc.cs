/*
 * Static helpers that give an input control a white background to mark it active, and restore its
 * normal background afterwards.
 */
using System.Drawing;
using System.Windows.Forms;

namespace dratavo.apps.enterprise.search
{
	public class SearchUIFunc
	{
		public static void HighlightControl(Control control)
		{
			control.BackColor = Color.White;
		}

		public static void UnHighlightControl(Control control)
		{
			// A DateTimePicker gets the explicit Control colour; every other control gets
			// Color.Empty, which resets BackColor to its default.
			if (control is DateTimePicker)
			{
				control.BackColor = Color.FromKnownColor(KnownColor.Control);
			}
			else
			{
				control.BackColor = Color.Empty;
			}
		}

		public SearchUIFunc()
		{
		}
	}
}
