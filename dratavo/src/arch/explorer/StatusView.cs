/*
 * Explorer view that lists agent and policy status as name and description rows under two bold
 * group headings. getChildren queries client info, version, folder counts, disk space and the
 * client policy through one connection. It turns each value into a StatusInfoListViewItem using
 * three builders: plain rows, gray policy rows and bold headers. Rows collect in an ArrayList and
 * become an array only after the last query. The detail panel offers a command to change the
 * appliance through AppMonitor.selectServer.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Dratavo.CDPClientCore;

using dratavo.app;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.arch.ui;
using dratavo.app.ui;
using dratavo.arch.lang;


namespace dratavo.arch.explorer
{
	public class StatusView : BaseExplorerView
	{
		public static int IMAGE_INDEX = 17;


        public StatusView(ExplorerView aParent) : base(aParent)
		{
		}

        public static String GetLabel()
        {
            return CDPLang.GetCDPLang().GetString( "T1103", "System" );
        }

        public static String GetInfo()
        {
            return CDPLang.GetCDPLang().GetString( "T1105", "Disk usage, settings, quota, etc." );
        }

		public override System.Drawing.Image getIcon(IconList aIconList)
		{
			return aIconList.m_ImageList.Images[IMAGE_INDEX];
		}

		public override string getPath()
		{
            // A null parent makes this view the root, so the path is just the label. Otherwise the
            // label follows the parent's path and the divider.
            if (getParent() == null)
            {
                return GetLabel();
            }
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

		/// <summary>
		/// Only ACCOUNTSETTING_CHANGED returns true. Every other message returns false.
		/// </summary>
		public override Boolean update( Byte aMessage, Object aHint )
		{
			switch (aMessage)
			{

				case AppMonitor.ACCOUNTSETTING_CHANGED:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Column 0 shows subitem 0 (the name) and column 1 shows subitem 1 (the description), both
		/// set by StatusInfoListViewItem.init.
		/// </summary>
		public override ColumnHeader[] getListColumns()
		{
			// The statuss column header to setup.
			ColumnHeader[] aColList = new ColumnHeader[2];
			ColumnHeader aCol;
			aCol = new ColumnHeader();
            aCol.Text = CDPLang.GetCDPLang().GetString( "T1048", "Name" );
			aCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			aCol.Width = 130;
			aColList[0] = aCol;

			aCol = new ColumnHeader();
            aCol.Text = CDPLang.GetCDPLang().GetString("T1106", "Description");
			aCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			aCol.Width = 145;
			aColList[1] = aCol;
			return aColList;
		}

		/// <summary>
		/// Any exception discards every row and returns null, so the list is all or nothing. The
		/// connection stays open through all calls below and is closed at the end, after a failure
		/// too.
		/// </summary>
		public override ExplorerListViewItem[] getChildren( IconList aIconList )
		{
			ExplorerListViewItem[] aItemList = null;
			// Declared outside the try so the finally block can reach it. If GetConnection itself
			// throws, it is still null there.
			DratavoClientConnection aConn = null;

			try
			{
                CDPLang aLang = CDPLang.GetCDPLang();
				ArrayList aStatusExplorerList = new ArrayList();

				aConn = DratavoConnectionManager.GetConnection();

				// Rows are appended in display order: a group header, then that group's rows.
				buildStatusGroup( "Agent Info", aStatusExplorerList );
				buildStatusItem( aLang.GetString( "T1107", "PritaVio CDP Appliance" ), AppMonitor.getInstance().getServerDescription(), aStatusExplorerList ); 

				aConn.GetLocalClientInfo();
				buildStatusItem( aLang.GetString( "T1108", "Current Version" ), DratavoClientConnection.GetClientVersion(), aStatusExplorerList ); 

				UInt64 aCount = 0;
				UInt64 aFolderCount = 0; 
				UInt64 aFileCount = 0;
				// All three counters are filled by reference, but only aFolderCount is converted
				// and displayed below.
				aConn.GetFolderCount( ref aCount, ref aFolderCount, ref aFileCount );
				String aFileCountStr = Convert.ToString( aFolderCount );
				buildStatusItem( aLang.GetString( "T1042", "File Count" ), aFileCountStr, aStatusExplorerList ); 

				StorageFreeSpace aSpace = aConn.GetClientDiskspace();
				String aUsedStr = DirUtils.getFileSizeInKBString(aSpace.Used);
				buildStatusItem( aLang.GetString( "T1109", "Disk Space Used" ), aUsedStr, aStatusExplorerList ); 


				// Available space is capacity minus used. For example, Capacity 500 and Used 120
				// pass 380 to getFileSizeInKBString.
				String aAvailStr = DirUtils.getFileSizeInKBString( aSpace.Capacity - aSpace.Used );
				buildStatusItem( aLang.GetString( "T1110", "Disk Space Available" ), aAvailStr, aStatusExplorerList ); 

				// Get the agent policy settings.
				Policy aPolicy = aConn.GetClientPolicy();
				buildStatusGroup( aLang.GetString( "T1111", "Agent Policy" ), aStatusExplorerList );
				// Policy rows go through buildAdminStatusItem and so render in gray, unlike the
				// agent rows above.
				buildAdminStatusItem( aLang.GetString( "T1037", "Policy Name" ), aPolicy.Name, aStatusExplorerList ); 
				buildAdminStatusItem( aLang.GetString( "T1036", "Offsite Backup" ), aPolicy.OffsiteStorageEnabled ? aLang.GetString( "T1114", "Enabled" ) : aLang.GetString( "T1115", "Disabled" ), aStatusExplorerList ); 
				buildAdminStatusItem( aLang.GetString( "T1112", "Local Management" ), aPolicy.LocalManagementEnabled ? aLang.GetString( "T1636", "Enabled" ) : aLang.GetString( "T1637", "Disabled" ), aStatusExplorerList ); 
				// The quota number is followed by a space and CDPLang's GB unit, so 80 shows as 80
				// then that unit.
				buildAdminStatusItem( aLang.GetString( "T1113", "Local Quota" ), Convert.ToString(aPolicy.LocalQuota) + " " + aLang.GB, aStatusExplorerList ); 
				// A null filter and an empty filter both show the none-set text; any other value
				// is shown as stored.
				if ( (aPolicy.BackupExclusionFilter == null) ||
					 (aPolicy.BackupExclusionFilter.Length == 0) )
				{
                    buildAdminStatusItem(aLang.GetString("T1033", "Filters"), aLang.GetString("T1640", "None set."), aStatusExplorerList );
				}
				else
				{
					buildAdminStatusItem( aLang.GetString( "T1033", "Filters" ), aPolicy.BackupExclusionFilter, aStatusExplorerList );
				}

				// ToArray with the element type yields a typed ExplorerListViewItem array rather
				// than an object array.
				aItemList = (ExplorerListViewItem[])aStatusExplorerList.ToArray( typeof(ExplorerListViewItem) );
			}
			catch (Exception le)
			{
				// Every exception type is caught here, unlike OffsiteFoldersView, which catches
				// only DratavoException.
				AppMonitor.getInstance().logException( le );
			}
			finally
			{
				DratavoConnectionManager.CloseConnection( aConn );
			}

			return aItemList;
		}


		/// <summary>
		/// Plain name and description row in the default color.
		/// </summary>
		private void buildStatusItem( String aName, String aDescription, ArrayList aStatusExplorerList )
		{
			StatusInfoListViewItem aViewItem = new StatusInfoListViewItem();
			aViewItem.init( aName, aDescription );
			aStatusExplorerList.Add( aViewItem );
		}

		private void buildAdminStatusItem( String aName, String aDescription, ArrayList aStatusExplorerList )
		{
			StatusInfoListViewItem aViewItem = new StatusInfoListViewItem();
			aViewItem.init( aName, aDescription );
			aViewItem.ForeColor = Color.Gray;
			aStatusExplorerList.Add( aViewItem );
		}

		/// <summary>
		/// A header has no description. Only the first subitem's text is set, and the item's font
		/// is replaced with a bold copy of its current font.
		/// </summary>
		private void buildStatusGroup( String aName, ArrayList aStatusExplorerList )
		{
			StatusInfoListViewItem aViewItem = new StatusInfoListViewItem();
			aViewItem.SubItems.Clear();
			aViewItem.SubItems[0].Text = aName;
			aViewItem.Font = new Font( aViewItem.Font, FontStyle.Bold );
			aStatusExplorerList.Add( aViewItem );
		}

		public override Control getDetailControl()
		{
			// Init detail area.
			mViewer.newInit(DratavoIcons.Items.StatusTitle, CDPLang.GetCDPLang().GetString( "T1009", "Status" ), GetInfo(), "");
			// This command is added without checking local management, unlike the commands in the
			// offsite views.
			mViewer.addCommand( DratavoIcons.Items.ChangeAppliance,
								CDPLang.GetCDPLang().GetString( "T1116", "Change CDP Appliance" ),
								new System.EventHandler(changeCDPApplianceClick),
								true );
			return mViewer;
		}

		private void changeCDPApplianceClick(Object sender, EventArgs e)
		{
			AppMonitor.getInstance().selectServer( true );
		}
	}
}
