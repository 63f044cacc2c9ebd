using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace dratavo.apps.enterprise.search
{
	/// <summary>
	/// DateTimePicker has a problem where the areas that
	/// are invalid and shown as gray lines don't change
	/// backcolors when changing the backcolor.
	/// </summary>
	public class DratavoDateTimePicker : System.Windows.Forms.DateTimePicker
	{
		private SolidBrush _backBrush;

		public DratavoDateTimePicker()
		{
		}

		[
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				// Replaces the cached brush on every change so that painting always uses the
				// current color, and disposes the old brush so it does not leak.
				if (_backBrush != null)
					_backBrush.Dispose();
				base.BackColor = value;
				_backBrush = new SolidBrush(this.BackColor);
				Invalidate();
			}
		}

		/// <summary>
		/// Listens for background painting
		/// messages and invalidates the background
		/// using the back brush created when the BackColor is set
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc(ref Message m)
		{
			// Handles the erase-background message itself, filling the client area with the
			// BackColor brush instead of passing the message to the base handler.
			if (m.Msg == 0x0014)
			{
				using(Graphics g = Graphics.FromHdc(m.WParam))
				{
					if (_backBrush == null)
					{
						_backBrush = new SolidBrush(this.BackColor);
					}
					g.FillRectangle(_backBrush, ClientRectangle);
				}
			}
			else
			{
				base.WndProc (ref m);
			}
		}

		/// <summary>
		/// cleans up the base resources
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_backBrush != null)
					_backBrush.Dispose();
			}

			base.Dispose (disposing);
		}
	}
}
