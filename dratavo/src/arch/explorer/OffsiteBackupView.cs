/*
 * Explorer node grouping offsite data into two fixed children, offsite folders and then offsite
 * applications, shown under a single column. Its path extends the parent's path with LABEL, while
 * its detail path is the parent's unchanged. The detail panel carries only a placeholder command
 * whose handler does nothing.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Dratavo.CDPClientCore;

using dratavo.arch.ui;
using dratavo.app;
using dratavo.app.ui;
using dratavo.arch;

namespace dratavo.arch.explorer
{
	public class OffsiteBackupView : BaseExplorerView
	{
		public static int IMAGE_INDEX = 9;
		public static string INFO = "Manage all offsite data.";
		public static string LABEL = "Offsite Data.";

		public OffsiteBackupView(ExplorerView aParent) : base(aParent)
		{
		}

		public override Image getIcon(IconList aIconList)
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

		public override ColumnHeader[] getListColumns()
		{
			// The controls column header to setup.
			ColumnHeader[] aColList = new ColumnHeader[1];
			ColumnHeader aCol;
			aCol = new ColumnHeader();
			aCol.Text = "Offsite Data Types";
			aCol.TextAlign = HorizontalAlignment.Left;
			aCol.Width = 400;
			aColList[0] = aCol;
			return aColList;
		}

		public override ExplorerListViewItem[] getChildren( IconList aIconList )
		{
			// The array length must match the entries filled below, since any unfilled slot would
			// stay null.
			ExplorerListViewItem[] aItemList = new ExplorerListViewItem[2];

			aItemList[0] = new OffsiteFoldersListViewItem();
			aItemList[1] = new OffsiteApplicationsListViewItem();

			return aItemList;
		}

		public override Control getDetailControl()
		{
			// Init detail area.
			mViewer.newInit(DratavoIcons.Items.OffsiteDataTitle, LABEL, INFO, "");
			mViewer.addCommand( null,
								"None.",
								new System.EventHandler(emptyClick),
								false );
			return mViewer;
		}

		/// <summary>
		/// Does nothing and exists only so the placeholder command has an EventHandler to attach.
		/// </summary>
		private void emptyClick(Object sender, EventArgs e)
		{
		}
	}
}
