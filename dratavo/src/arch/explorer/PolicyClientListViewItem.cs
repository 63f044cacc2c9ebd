/*
 * List entry for one agent under a policy, showing the agent name and then the policy name. It
 * keeps both values so getExplorerView can pass them to a new PolicyClientView; before init they
 * are null and empty.
 */
namespace dratavo.arch.explorer
{
	public class PolicyClientListViewItem : ExplorerListViewItem
	{
		private Dratavo.CDPClientCore.Policy mPolicy;
		private string mDratavoClient;

		public PolicyClientListViewItem()
		{
			mPolicy = null;
			mDratavoClient = "";
		}

		public void init(Dratavo.CDPClientCore.Policy aPolicy, string aClientName)
		{
			mPolicy = aPolicy;
			mDratavoClient = aClientName;

			this.SubItems.Clear();
			this.UseItemStyleForSubItems = true;
			this.ImageIndex = PolicyClientView.IMAGE_INDEX;
			this.SubItems[0].Text = aClientName;
			this.SubItems.Add(aPolicy.Name);
		}

		public override bool isBrowsable()
		{
			return false;
		}

		public override ExplorerView getExplorerView(ExplorerView aParent)
		{
			PolicyClientView lPolicyClientView = new PolicyClientView(aParent);
			lPolicyClientView.init(mPolicy, mDratavoClient);

			return lPolicyClientView;
		}

	}
}
