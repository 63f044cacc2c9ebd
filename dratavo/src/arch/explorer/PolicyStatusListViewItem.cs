/*
 * Plain two-column list row, name then description, built on the WinForms ListViewItem rather than
 * the explorer item type; init clears the existing columns before filling them.
 */
namespace dratavo.arch.explorer
{
    using System;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for PolicyStatusListViewItem.
	/// </summary>
	public class PolicyStatusListViewItem : System.Windows.Forms.ListViewItem
	{
		public PolicyStatusListViewItem()
		{
		}

		public void init(String aName, String aDesc)
		{
			this.SubItems.Clear();
			UseItemStyleForSubItems = true;
			this.SubItems[0].Text = aName;
			this.SubItems.Add(aDesc);
		}
	}
}
