/*
 * List entry for the policies node: it shows the localized label and description with the policies
 * icon, is not browsable, and opens a new PoliciesView under the given parent.
 */
namespace dratavo.arch.explorer
{
	using dratavo.arch.lang;

	public class PoliciesListViewItem : ExplorerListViewItem
	{
		public PoliciesListViewItem()
		{
			this.SubItems.Clear();
			this.UseItemStyleForSubItems = true;

			this.SubItems[0].Text = PoliciesView.GetLabel();
			this.ImageIndex = PoliciesView.IMAGE_INDEX;
			this.SubItems.Add(PoliciesView.GetInfo());
		}

		public override bool isBrowsable()
		{
			return false;
		}

		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			PoliciesView lPoliciesView = new PoliciesView(aParent);

			return lPoliciesView;
		}

	}
}
