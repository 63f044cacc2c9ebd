/*
 * Explorer view for one policy. init must supply the policy before getPath, getDetailPath or
 * getChildren run, since each of them reads its name. getChildren lists the clients assigned to
 * that policy, and the detail and context-menu controls both come from one PolicyControl shared by
 * all instances.
 */
namespace dratavo.arch.explorer
{
    using System;
	using System.Drawing;
	using System.Windows.Forms;
	using dratavo.arch.ui;
	using dratavo.app.ui;

	using dratavo.arch.lang;

	using dratavo.app.connection.manager;

	using Dratavo.CDPClientCore;

	/// <summary>
	/// Summary description for PolicyView.
	/// </summary>
	public class PolicyView : BaseExplorerView
	{
		// constants ---------------------------------
		public static int IMAGE_INDEX = 18;
		public String INFO;
		/// <summary>
		/// Static, so every PolicyView hands out the same control; getDetailControl re-initialises
		/// it with this view's policy on each call.
		/// </summary>
		protected static dratavo.client.PolicyControl mPolicyControl = new dratavo.client.PolicyControl();

		private Policy mPolicy = null;

		public PolicyView(ExplorerView aParent) : base(aParent) 
		{ 
			INFO = CDPLang.GetCDPLang().GetString("T1104", "Policy to set predetermined backups and restrict access.");
		}

		public override Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		public override String getPath() 
		{
			return getParent().getPath() + ExplorerView.getPathDivider() + mPolicy.Name;
		}

		public override String getDetailPath()
		{
			return getParent().getDetailPath() + "\nPolicy: " + mPolicy.Name;
		}

		public override String getInfo()
		{
			return INFO;
		}

		public void init(Policy aPolicy)
		{
			mPolicy = aPolicy;
		}

		public Policy getPolicy()
		{
			return mPolicy;
		}

		public override bool update (Byte aMessage, Object aHint)
		{
			switch(aMessage)
			{
				// POLICY_CHANGED and POLICY_REMOVED make this view refresh; POLICY_REMOVED also makes
				// exists report that the view is gone.
				case AppMonitor.POLICY_CHANGED:
				case AppMonitor.POLICY_REMOVED:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Reports the view as gone only for POLICY_REMOVED; every other message, POLICY_CHANGED
		/// included, keeps it.
		/// </summary>
		public override bool exists(byte aMessage, Object aHint)
		{
			if(AppMonitor.POLICY_REMOVED == aMessage)
				return false;

			return true;
		}

		/// <summary>
		/// Builds one PolicyClientListViewItem per client ID returned for the policy name. Any
		/// exception is logged and swallowed, so the result can be null or, after a failure
		/// part-way through the loop, an array with trailing nulls.
		/// </summary>
		public override ExplorerListViewItem[] getChildren(IconList aIconList)
		{
			ExplorerListViewItem[] ret = null;
			try
			{
				dratavo.app.connection.DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
				string[] aClientArr = conn.GetClientsForPolicy(mPolicy.Name);
				ret =  new ExplorerListViewItem[aClientArr.Length];
				for(int idx=0;idx<aClientArr.Length;idx++)
				{
					string aClientID = aClientArr[idx];
					PolicyClientListViewItem aItem = new PolicyClientListViewItem();
					aItem.init(mPolicy, aClientID);
					ret[idx] = aItem;
				}
			}
			catch(Exception ex)
			{
				AppMonitor.getInstance().logException(ex);
			}
			
			return ret;
		}

		public override ContextMenu getContextMenu()
		{
			return  mPolicyControl.mContextMenu;
		}

		public override Control getDetailControl()
		{
			mPolicyControl.initialize(mPolicy);
			return mPolicyControl;
		}
	}
}
