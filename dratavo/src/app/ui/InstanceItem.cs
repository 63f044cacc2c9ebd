/*
 * A list view row that shows a server instance's name and description and keeps the instance for
 * getAvailableInstance.
 */
using System.Windows.Forms;
using System.Drawing;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	public class InstanceItem :  System.Windows.Forms.ListViewItem
	{
		public InstanceItem()
		{
		}
		private Dratavo.CDPClientCore.Application.ServerInstance mAvailableInstance;

		public Dratavo.CDPClientCore.Application.ServerInstance getAvailableInstance()
		{
			return mAvailableInstance;
		}

		/// <summary>
		/// Rebuilds the row with the name first and the description as a second column. It sets a
		/// fixed image index and black text.
		/// </summary>
		public void init(Dratavo.CDPClientCore.Application.ServerInstance aAvailableInstance)
		{
			SubItems.Clear();
			SubItems[0].Text = aAvailableInstance.ObName.Name;
			SubItems.Add(aAvailableInstance.ObName.Description);
			ImageIndex = 0;
			ForeColor = Color.Black;
			mAvailableInstance = aAvailableInstance;
		}
	}
}
