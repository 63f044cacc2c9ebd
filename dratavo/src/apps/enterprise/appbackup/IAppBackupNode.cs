using System.Windows.Forms;
using System.Collections;

using dratavo.arch.lang;

namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// A node in the app backup tree that fills list views, menus and tool bars for itself.
	/// </summary>
	public interface IAppBackupNode
	{		
		// Property for Name attribute
		string Name { get; set; }
		// Property for Size attribute
		long Size { get; set; }
		// Property for SizeOnDisk attribute
		long SizeOnDisk { get; set; }
		// Property for Size attribute
		string SizeDisplay { get; }
		// Property for SizeOnDisk attribute
		string SizeOnDiskDisplay { get; }
		// Property to get title
		string Title { get; }
		// Property for Attributes
		ArrayList Attributes { get; }
		// Property for Name of Container of child objects
		string AttrName { get; }

		// Abstract method to display node attributes in a listview
		void DisplayAttributes(ListView listView);
		// Abstract method to display children
		void DisplayChildren(ListView listView);
		// Get available actions
		ArrayList GetActions();
		// Assemble the content menu for the object
		void AddContextMenuItems(ContextMenu menu);
		// Assemble the tool bar for the object
		void AddToolBarButtons(ToolBar toolBar);
	}


}
