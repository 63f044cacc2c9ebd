/*
 * Explorer leaf for one offsite folder, identified by the string passed to init and empty until
 * init is called. Label and info text come from CDPLang through static getters. The detail path is
 * inherited from the parent. When local management is enabled, the detail panel adds a remove
 * command that passes the stored folder string to OffsiteFolderCommand.removeOffsite.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Dratavo.CDPClientCore;

using dratavo.arch.ui;
using dratavo.app.ui;
using dratavo.arch.lang;

namespace dratavo.arch.explorer
{
	public class OffsiteFolderView : BaseExplorerView
	{
		public static int IMAGE_INDEX = 8;

		// Data
		private String mFolder;

        public OffsiteFolderView(ExplorerView aParent) : base(aParent)
		{
			mFolder = "";
		}

        public static String GetLabel()
        {
            return CDPLang.GetCDPLang().GetString( "T1220", "Offsite Folder" );
        }

        public static String GetInfo()
        {
            return CDPLang.GetCDPLang().GetString( "T1221", "This folder is currently being backed up offsite." );
        }

		public String getFolder()
		{
			return mFolder;
		}

		public void init( String aFolder )
		{
			mFolder = aFolder;
		}

		public override Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		public override string getPath()
		{
			// The folder name is not part of the path, so every folder under the same parent
			// yields the same path string.
			return getParent().getPath() + ExplorerView.getPathDivider() + GetLabel();
		}

		public override string getDetailPath ()
		{
			return getParent().getDetailPath();
		}

		public override string getInfo()
		{
			return GetInfo();
		}

		public override Boolean isBrowsable()
		{
			// A leaf: nothing below a single folder is offered for browsing.
			return false;
		}

		public override Control getDetailControl()
		{
            mViewer.newInit(DratavoIcons.Items.OffsiteFolderTitle, GetLabel(), GetInfo(), "");
            if (AppMonitor.getInstance().isLocalManagementEnabled())
            {
                mViewer.addCommand( DratavoIcons.Items.RemoveSingle,
                                    CDPLang.GetCDPLang().GetString( "T1222", "Remove Offsite Folder" ),
                                    new System.EventHandler(removeOffsiteFolderClick),
                                    true );
            }
			return mViewer;
		}

		private void removeOffsiteFolderClick(Object sender, EventArgs e)
		{
			OffsiteFolderCommand.removeOffsite(mFolder);
		}
	}
}
