using System.Windows.Forms;

using dratavo.arch.lang;

namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// Image indexes refer to the tree's image list.
	/// </summary>
	public interface ITreeNode
	{
		// Abstract method to return treenode
		TreeNode ToTreeNode();
		// Property for node image
		int ImageIndex { get; }
		// Property for Selected node image
		int SelectedImageIndex { get; }
	}
}
