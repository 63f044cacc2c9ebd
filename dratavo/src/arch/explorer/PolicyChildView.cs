/*
 * Represents one policy's node, whose children are the agents the server reports for that policy.
 * init must be called with a non-null policy before getChildren, which looks up clients by the
 * policy's Name.
 */
namespace dratavo.arch.explorer
{
	using System;
	using System.Text;
	using dratavo.app.connection;
	using dratavo.app.connection.manager;
	using dratavo.app.ui;
	using Dratavo.CDPClientCore;
	using System.Windows.Forms;
	using dratavo.arch.ui;
	using dratavo.arch.lang;



	public class PolicyChildView : BaseExplorerView
	{
		private Policy mPolicy;

		public PolicyChildView(ExplorerView aParent) : base(aParent)
		{
		}

		public void init(Policy aPolicy)
		{
			mPolicy = aPolicy;
		}

		/// <summary>
		/// Only RefreshClientPolicies is answered with true.
		/// </summary>
		public override bool update(byte aMessage, object aHint)
		{
			switch(aMessage)
			{
				case (byte)ViewMessages.RefreshClientPolicies :
				{
					return true;
				}
			}

			return false;
		}

		public override ExplorerListViewItem[] getChildren(IconList aIconList)
		{
			// Stays null if getting the connection or the client list throws; in that case the
			// exception is logged and null is returned.
			ExplorerListViewItem[] lListViewItems = null;

			try
			{
				DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
				string[] lClients = lConnection.GetClientsForPolicy(mPolicy.Name);

				lListViewItems = new ExplorerListViewItem[lClients.Length];

				for(int i=0; i<lClients.Length; i++)
				{
					string lClient = lClients[i];
					PolicyClientListViewItem lListViewItem = new PolicyClientListViewItem();
					// Each item receives the same policy object along with one client name, so the
					// view it opens can refer back to this policy.
					lListViewItem.init(mPolicy, lClient);
					lListViewItems[i] = lListViewItem;
				}
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}

			return lListViewItems;
		}

		public override System.Windows.Forms.Control getDetailControl()
		{
			mViewer.newInit(null, "PolicyChildControl", "", "");

			mViewer.addCommand(
				DratavoIcons.Items.Item,
				CDPLang.GetCDPLang().GetString("T1268", "Add CDP Agent"), 
				new System.EventHandler(addDratavoClientToPolicy),
				true);

			return mViewer;
		}

		private void addDratavoClientToPolicy(object sender, EventArgs e)
		{
			MessageBox.Show(CDPLang.GetCDPLang().GetString("T1269", "Add Client To Policy"));
		}
	}
}
