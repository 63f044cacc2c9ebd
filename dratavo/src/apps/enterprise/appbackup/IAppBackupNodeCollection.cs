using System.Windows.Forms;


using dratavo.arch.lang;

namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// Group of nodes whose sizes are totals for its members.
	/// </summary>
	public interface IAppBackupNodeCollection
	{
		// Property for Name of Container of child objects
		string AttrName { get; }
		// Property for Size attribute
		long Size { get; }
		// Property for SizeOnDisk attribute
		long SizeOnDisk { get; }
		// Abstract method to display listview
		void DisplayContents(ListView listView);
	}
}
