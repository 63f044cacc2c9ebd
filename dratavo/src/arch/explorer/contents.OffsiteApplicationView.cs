/*
 * Shows the client's applications that are flagged for offsite storage. getChildren reads every
 * client application over one connection, closes it, and keeps only those with IsOffsite, each
 * wrapped in an OffsiteAppBackupListViewItem. The static GetLabel and GetInfo let
 * OffsiteApplicationsListViewItem show the same text before any view exists, and the detail panel
 * offers Add Offsite Application only when local management is enabled.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using dratavo.app.ui;
using dratavo.arch.ui;
using dratavo.arch.lang;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using Dratavo.CDPClientCore;

namespace dratavo.arch.explorer
{		
	/// <summary>
    /// This is the view for the applications marked for offsite storage in the Dratavo Client Application
	/// </summary>
	public class OffsiteApplicationsView : BaseExplorerView
	{						
		/// <summary>
		/// Shared with OffsiteApplicationsListViewItem, so the list entry and this view show the
		/// same icon.
		/// </summary>
		public static int IMAGE_INDEX = 5;							
		
		/// <summary>
		/// Constructor
		/// </summary>
		public OffsiteApplicationsView( ExplorerView aParent) : base( aParent )
		{                        
		}

		/// <summary>
        /// Language specific label
		/// </summary>
		/// <returns></returns>
		public static string GetLabel()
		{												
			return CDPLang.GetCDPLang().GetString( "T1214", "Offsite Applications" );			
		}

		/// <summary>
        /// Language specific label info
		/// </summary>
		/// <returns></returns>
		public static string GetInfo()
		{									
            return CDPLang.GetCDPLang().GetString("T1215", "Manage offsite applications.");			
		}

		public override Image getIcon( IconList aIconList)
		{									
			return aIconList.m_ImageList.Images[IMAGE_INDEX];				
		}
			
		/// <summary>
		/// Expects a parent view; the localized label is appended to the parent's path, while the
		/// detail path is the parent's unchanged.
		/// </summary>
		public override string getPath()
		{
			return getParent().getPath() + ExplorerView.getPathDivider() + GetLabel();			
		}

		public override string getDetailPath()
		{
			return getParent().getDetailPath();
		}

		public override string getInfo()
		{												
			return GetInfo();
		}
		
		/// <summary>
		/// Only a client change is reported as relevant, since the list is built from that client's
		/// applications.
		/// </summary>
		public override bool update(byte aMessage, object aHint)
		{					
			switch(aMessage){
				case AppMonitor.DRATAVO_CLIENT_CHANGE				:return true;
			}
			
			return false;
		}	
		
		#region   Interfaces for ListView //BaseExplorerView Overrides
		
		/// <summary>
		/// Grid headers
		/// </summary>
		/// <returns></returns>
		public override ColumnHeader[] getListColumns()
		{
			// A single column; each item fills only its first subitem, with the application
			// description.
			ColumnHeader[] headerArray = new ColumnHeader[1];
			
			ColumnHeader column = new ColumnHeader();			
			column.Text      = CDPLang.GetCDPLang().GetString( "T1011", "Applications" );
			column.TextAlign = HorizontalAlignment.Left;
			column.Width     = 400;
			headerArray[0]   = column;			
			
			return headerArray;
		}		

		public override ExplorerListViewItem[] getChildren(IconList aIconList)
		{							
			//Gets the server objects
			ExplorerListViewItem[] retVal = null;

			try
			{
				DratavoClientConnection connection = DratavoConnectionManager.GetConnection();
				ApplicationBackupItem[] applications = connection.GetClientApplications();
				DratavoConnectionManager.CloseConnection(connection);

				ArrayList retList = new ArrayList();					

				for (int i = 0; i < applications.Length; i++)
				{
					ApplicationBackupItem record = applications[i];

					//Check for offsite applications now
					if ( record.IsOffsite )
					{
						OffsiteAppBackupListViewItem appItem = new OffsiteAppBackupListViewItem();
						appItem.init(record);				
						retList.Add(appItem);					
					}
				}
		
				// ToArray with the element type yields a typed array, so the cast succeeds; with
				// no offsite applications the result is empty rather than null.
				retVal = (ExplorerListViewItem [])retList.ToArray( typeof( ExplorerListViewItem ) );
			}
			catch(DratavoException e)
			{
				// Only DratavoException is caught here; after logging, retVal is still null and
				// that is what gets returned.
				AppMonitor.getInstance().logException(e);
			}

			return retVal;
		}	
		
		#endregion //BaseExplorerView Overrides
		
		public override Control getDetailControl()
		{
			mViewer.newInit(DratavoIcons.Items.OffsiteApplicationTitle, GetLabel(), OffsiteApplicationsView.GetInfo() , "" );
						
			if ( AppMonitor.getInstance().isLocalManagementEnabled() )
			{
				mViewer.addCommand(DratavoIcons.Items.Add,       CDPLang.GetCDPLang().GetString("T1216", "Add Offsite Application") ,						new System.EventHandler(addOffsiteApplicationClick),			true );											
			}

			return mViewer;
		}
				
		private void addOffsiteApplicationClick( object sender, EventArgs e)
		{			
			OffsiteCommand.addOffsite();			
		}	
	}
}
