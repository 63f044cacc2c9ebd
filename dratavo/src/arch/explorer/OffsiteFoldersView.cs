/*
 * Explorer node listing the folders currently backed up offsite. getChildren fetches the folder
 * names through a connection from DratavoConnectionManager and wraps each name in an
 * OffsiteFolderListViewItem. That item later builds an OffsiteFolderView for the same folder when
 * asked. update reacts to offsite changes only. The detail panel offers an add command when local
 * management is enabled and delegates the work to OffsiteFolderCommand.addOffsite.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using dratavo.app;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.arch.ui;
using dratavo.app.ui;
 
using Dratavo.CDPClientCore;
using dratavo.arch.lang;


namespace dratavo.arch.explorer
{
	public class OffsiteFoldersView : BaseExplorerView
	{
		public static int IMAGE_INDEX = 10;

		public OffsiteFoldersView(ExplorerView aParent) : base(aParent)
		{
		}

        public static String GetLabel()
        {
            return CDPLang.GetCDPLang().GetString( "T1217", "Offsite Folders" );
        }

        public static String GetInfo()
        {
            return CDPLang.GetCDPLang().GetString( "T1218", "Manage offsite folder backups." );
        }

		public override Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		public override string getPath()
		{
            return getParent().getPath() + ExplorerView.getPathDivider() + GetLabel();
		}

		public override string getInfo()
		{
			return GetInfo();
		}

		/// <summary>
		/// Only OFFSITE_CHANGED makes this view return true. Every other message returns false.
		/// </summary>
		public override Boolean update( Byte aMessage, Object aHint )
		{
			switch (aMessage)
			{

				case AppMonitor.OFFSITE_CHANGED:
					return true;
			}
			return false;
		}

		public override ColumnHeader[] getListColumns()
		{
			// The statuss column header to setup.
			ColumnHeader[] aColList = new ColumnHeader[1];
			ColumnHeader aCol;
			aCol = new ColumnHeader();
            aCol.Text = CDPLang.GetCDPLang().GetString("T1010", "Folders");
			aCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			aCol.Width = 400;
			aColList[0] = aCol;
			return aColList;
		}

		/// <summary>
		/// Returns null rather than an empty array when the server call throws a DratavoException, so
		/// callers must handle null. An empty folder list gives a zero-length array.
		/// </summary>
		public override ExplorerListViewItem[] getChildren( IconList aIconList )
		{
			ExplorerListViewItem[] aItemList = null;

			try
			{
				// The connection is released as soon as the names arrive, so building the items
				// below makes no further server calls.
				DratavoClientConnection aConn = DratavoConnectionManager.GetConnection();
				String[] aFolders = aConn.GetOffsiteFolders();
				DratavoConnectionManager.CloseConnection( aConn );

				// One item per name in the order returned. For example, three names give a
				// three-element array whose index 0 holds the first name.
				aItemList = new ExplorerListViewItem[aFolders.Length];
				for ( Int32 aInd=0;aInd<aFolders.Length; aInd++ )
				{
					String aFolder = aFolders[aInd];
					OffsiteFolderListViewItem aItem = new OffsiteFolderListViewItem();
					aItem.init( aFolder );
					aItemList[aInd] = aItem;
				}
			}
			catch (Dratavo.CDPClientCore.DratavoException e)
			{
                // Only DratavoException is caught here, so any other exception type propagates out
                // of getChildren to the caller.
                AppMonitor.getInstance().logException(e);
			}

			return aItemList;
		}

		public override Control getDetailControl()
		{
			// Init detail area.
            mViewer.newInit(DratavoIcons.Items.OffsiteFolderTitle, GetLabel(), GetInfo(), "");
            // Without local management the panel keeps only its title and info text, with no add
            // command.
            if (AppMonitor.getInstance().isLocalManagementEnabled())
            {
                mViewer.addCommand( DratavoIcons.Items.Add,
                                    CDPLang.GetCDPLang().GetString( "T1219", "Add Offsite Folder" ),
                                    new System.EventHandler(addOffsiteFolderClick),
                                    true );
			}
			return mViewer;
		}

		private void addOffsiteFolderClick(Object sender, EventArgs e)
		{
			OffsiteFolderCommand.addOffsite();
		}
	}
}
