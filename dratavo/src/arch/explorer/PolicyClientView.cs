/*
 * Represents one agent within a policy, holding the policy and agent name set by init. Its detail
 * path adds a localized agent line under the parent's. Its detail control offers one command that
 * asks PolicyCommand to remove this agent from this policy.
 */
namespace dratavo.arch.explorer
{
	using System;
	using System.Text;
	using System.Windows.Forms;
	using dratavo.arch.ui;
	using System.Drawing;
	using dratavo.arch.lang;

	public class PolicyClientView : BaseExplorerView
	{
		private Dratavo.CDPClientCore.Policy mPolicy;
		private string mDratavoClient;

		public PolicyClientView(ExplorerView aParent) : base(aParent)
		{
		}

		public static string GetInfo()
		{
			return CDPLang.GetCDPLang().GetString("T1270", "Agent currently using this policy.");
		}
		
		public override Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		public static int IMAGE_INDEX = 3;

		/// <summary>
		/// For a parent detail path "P" and agent "alpha", this gives "P", a newline, then "Agent:
		/// alpha" when the lookup uses its default string.
		/// </summary>
		public override string getDetailPath()
		{
			return getParent().getDetailPath() + 
				"\n" + 
				CDPLang.GetCDPLang().GetString("T1141", "Agent") + 
				": " + 
				mDratavoClient;
		}
		    
		public override string getInfo()
		{
			return GetInfo();
		}

		public void init(Dratavo.CDPClientCore.Policy aPolicy, string aDratavoClientName)
		{
			mPolicy = aPolicy;
			mDratavoClient = aDratavoClientName;
		}

		public Dratavo.CDPClientCore.Policy getPolicy()
		{
			return mPolicy;
		}

		public string getDratavoClient()
		{
			return mDratavoClient;
		}

		public override System.Windows.Forms.Control getDetailControl()
		{
			mViewer.newInit(null, "PolicyChildControl", "", "");

			mViewer.addCommand(
				dratavo.app.ui.DratavoIcons.Items.Item,
				dratavo.arch.lang.CDPLang.GetCDPLang().GetString("T1271", "Remove From Policy"),
				new System.EventHandler(removeFromPolicy),
				true);

			return mViewer;
		}

		/// <summary>
		/// Uses the values stored by init, so init must have run before the command is clicked.
		/// </summary>
		private void removeFromPolicy(object sender, EventArgs e)
		{
			dratavo.app.ui.PolicyCommand.removeClientFromPolicy(mPolicy, mDratavoClient);
		}
	}
}
