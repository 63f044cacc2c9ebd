/*
 * Explorer node for a single application backed up offsite, holding the ApplicationBackupItem
 * given to init. Its path appends a fixed label to the parent's path, while its detail path is the
 * parent's unchanged. The detail panel always shows the title and info text. A remove command is
 * added only while local management is enabled, and it hands the stored item to
 * OffsiteCommand.removeOffsite.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Dratavo.CDPClientCore;

using dratavo.arch.ui;

using dratavo.app.ui;
using dratavo.arch.lang;


namespace dratavo.arch.explorer
{
	public class OffsiteApplicationView: BaseExplorerView
	{

		public static string LABEL	= "Offsite Application";
		public static int IMAGE_INDEX   = 5;

		public static string INFO = "This application is currently being backed up offsite.";

		// Data
		private ApplicationBackupItem mApplicationBackupItem;


        public OffsiteApplicationView(ExplorerView aParent) : base(aParent)
		{
			mApplicationBackupItem = null;
		}


		/// <summary>
		/// Call before the remove command can fire, because until then the field is null and that
		/// null is what the click handler passes on.
		/// </summary>
		public void init( ApplicationBackupItem aAppItem )
		{
			mApplicationBackupItem = aAppItem;
		}

        public ApplicationBackupItem getAppItem()
        {
            return mApplicationBackupItem;
        }

		public override System.Drawing.Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		public override string getPath()
		{
			return getParent().getPath() + ExplorerView.getPathDivider() + LABEL;
		}

		public override string getDetailPath ()
		{
			return getParent().getDetailPath();
		}

		public override string getInfo()
		{
			return INFO;
		}

		public override Control getDetailControl()
		{
			mViewer.newInit( DratavoIcons.Items.OffsiteApplicationTitle, LABEL, INFO, "" );
            if (AppMonitor.getInstance().isLocalManagementEnabled())
            {
			    mViewer.addCommand( DratavoIcons.Items.RemoveSingle,
								    "Remove Offsite Application",
								    new System.EventHandler(removeOffsiteApplicationClick),
								    true );
            }
			return mViewer;
		}

		private void removeOffsiteApplicationClick(Object sender, EventArgs e)
		{
			OffsiteCommand.removeOffsite(mApplicationBackupItem);
		}
	}
}
