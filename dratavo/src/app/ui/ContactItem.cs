using System;
using System.Windows.Forms;
using dratavo.app.connection.manager;

namespace dratavo.app.ui
{
	//======================================================================
	public class ts_CDP
	{
		/// <summary>
		/// Values are the image indexes of the contact lists: 0 address, 1 client.
		/// </summary>
		public enum ContactType
		{
			Address = 0,
			Client = 1
		}
	}

	//======================================================================
	/// <summary>
	/// One contact row: name and email columns, with the Contact kept in Tag.
	/// </summary>
	public class ContactItem : ListViewItem
	{
		public ContactItem()
		{
		}

		//======================================================================
		public void init(Contact aContact, int anImageIndex)
		{
			this.SubItems.Clear();
			this.Tag = aContact;
			this.SubItems[0].Text = aContact.Name;
			this.SubItems.Add(aContact.Email);
			this.ImageIndex = anImageIndex;
		}

		//======================================================================
		public void init(Contact aContact, ts_CDP.ContactType aType)
		{
			init(aContact, (int)aType);
		}
	}
}
