/*
 * Drives an explorer-style screen: a list of the children of the browsed item, a detail panel, a
 * path label and picture, and a back, forward and up toolbar. Browsing an item through setBrowsed
 * replaces everything: the current item, detail panel, context menu, path, columns, list items and
 * sort options. Selecting an item only swaps the detail panel and the context menu. The items
 * supply all content, and mCurrentBrowseItem is the shared state that the handlers read.
 * setStartPoint must be called before start for a first item to be shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using dratavo.app.ui;
using dratavo.arch.lang;

namespace dratavo.arch.explorer
{
	public class ExplorerController : dratavo.app.ui.Controller
	{
		public static readonly string EXPLORER_LISTVIEW = "mExplorerListView";
		public static readonly string DETAIL_PANEL      = "mDetailControl";
		public static readonly string TOOLBAR			= "mToolBar";
		public static readonly string PATH_LABEL	    = "mPathLabel";
		public static readonly string PATH_PICTURE		= "mPathPicture";

		public ExplorerController() : base(new dratavo.client.GeneralExplorerControl())
		{
			init();
		}
		
		public ExplorerController(ViewControl aControl) : base(aControl)
		{
			init();
		}
		
		public ListView getListView()
		{
			return mExplorerListView;
		}
		
		/// <summary>
		/// Controls are looked up by name from the view. The list view must exist, while the path
		/// label, picture, detail panel and toolbar are checked for null before they are used.
		/// </summary>
		public void init()
		{
			mPathLabel = (Label) mView.getControl(PATH_LABEL);
			mPathPicture = (PictureBox) mView.getControl(PATH_PICTURE);
			mDetailControl = mView.getControl(DETAIL_PANEL);
			mExplorerListView = (ListView) mView.getControl(EXPLORER_LISTVIEW);
			mExplorerListView.KeyDown += new System.Windows.Forms.KeyEventHandler(keyDown);
			mExplorerListView.DoubleClick += new System.EventHandler(doubleClick);
			mExplorerListView.Click += new System.EventHandler(singleClick);						
			mExplorerListView.SelectedIndexChanged += new System.EventHandler(selectIndexChange);
			mExplorerListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(columnClick);
			mExplorerListView.SmallImageList =	DratavoIcons.Items.mImageList;			
			mExplorerListView.Items.Clear();

			mIconList = new dratavo.arch.ui.IconList(DratavoIcons.Items.mImageList, dratavo.arch.ui.IconSize.Small);
			
			mToolBar = (ToolBar) mView.getControl(TOOLBAR);
			
			if(mToolBar != null)
			{
				mToolBar.ButtonClick +=new System.Windows.Forms.ToolBarButtonClickEventHandler(toolBarClick);
			}
		}
				
		public override void start()
		{
			base.start();
				
			// Without a starting point the list stays empty until some other call browses an item.
			if(mStartingItem != null)
			{
				browseItem(mStartingItem);
			}
		}
		
		public void setStartPoint(ExplorerView aStartingItem)
		{			
			mStartingItem = aStartingItem;
		}
		
		public override void update(byte aMessage, object aHint)
		{
			base.update(aMessage, aHint);
			
			// The browsed item decides whether the message concerns it. If it does, the item is
			// reloaded; if it no longer exists, its parent is browsed instead, or the starting
			// item when there is no parent.
			if(mCurrentBrowseItem != null)
			{
				if(mCurrentBrowseItem.update(aMessage, aHint))
				{
					if(mCurrentBrowseItem.exists(aMessage, aHint))
					{
						setBrowsed(mCurrentBrowseItem);
					}
					else
					{
						if(mCurrentBrowseItem.getParent() != null)
						{
							setBrowsed(mCurrentBrowseItem.getParent());
						}
						else
						{
							setBrowsed(mStartingItem);
						}
					}
				}
			}
		}
		
		private void doubleClick(object sender, System.EventArgs e)
		{
			itemClick();
		}
		
		private void keyDown(object sender,System.Windows.Forms.KeyEventArgs e) 
		{
			// Enter acts like a double-click on the focused item.
			if(e.KeyValue.Equals(((int) System.Windows.Forms.Keys.Return))) 
			{
				itemClick();
			}
		}
			
		private void singleClick(object sender, System.EventArgs e)
		{
			itemSelected();
		}					
							
		private void selectIndexChange(object sender, System.EventArgs e)
		{
			itemSelected();
		}


		private void itemClick()
		{
			if(mExplorerListView.FocusedItem != null)
			{
				
				ExplorerListViewItem anItem = (ExplorerListViewItem) mExplorerListView.FocusedItem;
				
				// Browsable items open in the list; others are only selected, which shows their
				// detail panel and menu.
				if(anItem.isBrowsable())
				{
					browseItem(anItem.getExplorerView(mCurrentBrowseItem));
				}
				else
				{
					selectItem(anItem.getExplorerView(mCurrentBrowseItem));
				}
			}
		}
	
		private void itemSelected()
		{
			if(mExplorerListView.FocusedItem != null)
			{
				ExplorerListViewItem anItem = (ExplorerListViewItem) mExplorerListView.FocusedItem;
				
				// When the selection has been cleared, the focused item's parent is selected
				// instead, so the detail panel shows the item that contains it.
				if(mExplorerListView.SelectedItems.Count > 0)
				{
					selectItem(anItem.getExplorerView(mCurrentBrowseItem));
				}
				else
				{
					selectParent(anItem.getExplorerView(mCurrentBrowseItem));
				}
			}
		}		
		
		private void columnClick(object o,ColumnClickEventArgs e)
		{
			// Clicking the same column again flips the order, and a new column starts ascending;
			// since CurSortColumn starts at -1, the first click is ascending too. Example:
			// clicking column 2 and then column 2 again gives ascending, then descending.
			if( CurSortColumn == e.Column )
			{
				CurSortDesc = !CurSortDesc;
			}
			else
			{
				CurSortDesc = false;
			}
			CurSortColumn = e.Column;


			// The browsed item picks the kind of comparison for each column; a type outside the
			// four cases keeps the previous sorter.
			ListViewSortType aSortType = mCurrentBrowseItem.getSortType(e.Column);

			switch(aSortType)
			{
				case ListViewSortType.Text:
					mExplorerListView.ListViewItemSorter =  new ListViewItemComparerText(e.Column, SubSortTextColumn, CurSortDesc);
					break;
				case ListViewSortType.SizeOneUnit:					
					mExplorerListView.ListViewItemSorter =  new ListViewItemComparerSizeKb(e.Column, SubSortTextColumn, CurSortDesc);
					break;
				case ListViewSortType.Date:
					mExplorerListView.ListViewItemSorter =  new ListViewItemComparerDate(e.Column, SubSortTextColumn, CurSortDesc);
					break;
				case ListViewSortType.Bool:
					mExplorerListView.ListViewItemSorter =  new ListViewItemComparerBool(e.Column, SubSortTextColumn, CurSortDesc);
					break;
			}

			mExplorerListView.Sort();
		}
		
		private void toolBarClick(object sender,ToolBarButtonClickEventArgs e)
		{
			// Buttons are matched by position: the first is back, the second forward and the third
			// up; any other button does nothing.
			switch(mToolBar.Buttons.IndexOf(e.Button))
			{
				case 0 :
					backClick();
					break;
				case 1 :
					forwardClick();
					break;
				case 2 :
					upClick();
					break;
				default:
					break;
			}
		}

		private void backClick()
		{
			if(mCurrentBrowseItem != null)
			{
				if(mCurrentBrowseItem.getParent() != null)
				{
					ExplorerView anIt = mCurrentBrowseItem.getParent();
				
					// Back moves to the parent through setBrowsed and leaves mSelectedItem as it
					// was, unlike up, which also clears it.
					setBrowsed(mCurrentBrowseItem.getParent());		
				}
			}
		}
		
		private void forwardClick()
		{
			if(mCurrentBrowseItem != null)
			{
				// Forward browses the child that the current item reports, and only when that
				// child is browsable.
				ExplorerView aView = mCurrentBrowseItem.getChild();
				
				if(aView != null)
				{
					if(aView.isBrowsable())
					{
						setBrowsed(mCurrentBrowseItem.getChild());
					}
				}
			}
		}
		
		private void upClick()
		{			
			if(mCurrentBrowseItem != null)
			{
				ExplorerView aParent = mCurrentBrowseItem.getParent(); 
				
				if(aParent != null)
				{
					browseItem(aParent);
				}
			}
		}
				  
		private void selectItem(ExplorerView aExplorerView)
		{
			setSelected(aExplorerView);

			// mSelectedItem is set after the panel and menu are updated, and browseItem clears it
			// again.
			mSelectedItem = aExplorerView;					
		}
				
		protected void browseItem(ExplorerView aExplorerView)
		{	
			setBrowsed(aExplorerView);
			mSelectedItem = null;
		}

		protected void selectParent(ExplorerView aItem)
		{
			ExplorerView newItem = aItem.getParent();
			
			if(newItem != null)
			{
				selectItem(newItem);
			}
		}
						
		private void setSelected(ExplorerView aExplorerView)
		{	
			setDetailPanel(aExplorerView);	
			setContextMenu(aExplorerView.getContextMenu());
		}
		
		private void setBrowsed(ExplorerView aExplorerView)
		{
			mCurrentBrowseItem = aExplorerView;
			
			setSelected(aExplorerView);
			
			setPath(aExplorerView.getIcon(mIconList), aExplorerView.getPath());
			setListColumns(aExplorerView.getListColumns());
			loadChildren(aExplorerView.getChildren(mIconList));
			// SubSortTextColumn is passed by reference so the browsed item can set it; columnClick
			// then passes it to every comparer.
			aExplorerView.setSortOptions(mExplorerListView, ref SubSortTextColumn);
			// Hook for subclasses, called after the new item is fully loaded.
			browseItemChanged();
		}
        protected virtual void browseItemChanged() { }

		private void setListColumns(ColumnHeader[] aHeaderList)
		{
			// A null header list keeps the previous columns.
			if(aHeaderList != null)
			{				
				mExplorerListView.Columns.Clear();
				mExplorerListView.Columns.AddRange(aHeaderList);
			}
		}
		
		private void setPath(Image aImage, string aPath)
		{
			// An empty path or a null image keeps whatever is already shown.
			if(aPath != "")
			{
				if(mPathLabel != null)
				{
					mPathLabel.Text = aPath;
					
					// Going through UITools keeps the full path in the registry while the label
					// shows a shortened form whenever the path does not fit.
					dratavo.app.ui.UITools.setLabelText(mPathLabel);
				}
			}
			
			if(aImage != null)
			{
				if(mPathPicture != null)
				{
					mPathPicture.Image = aImage;
				}
			}
		}
		
		private void setContextMenu(ContextMenu aMenu)
		{	
			if(aMenu != null)
			{
				mExplorerListView.ContextMenu = aMenu; 
			}
			else
			{
				mExplorerListView.ContextMenu = null;
			}
		}
	
		private void setDetailPanel(ExplorerView aExplorerView)
		{
			Control aControl = aExplorerView.getDetailControl();
			
			 if(mDetailControl != null)
			 {
				if(aControl != null)
				{
					if(mDetailControl.Controls.Count > 0)
					{
						Control aChildControl = mDetailControl.Controls[0];
							
						// When the panel already holds this control, the control is only refreshed
						// rather than removed and added again.
						if(aChildControl != null && aChildControl.Equals(aControl))
						{
							aControl.Refresh();
						}
						else
						{
							changeDetailPanel(aControl);
						}
					}
					else
					{
						changeDetailPanel(aControl);
					}
				}
				else
				{
					// A view without a detail control clears the panel only at the root; below the
					// root the previous panel stays.
					if(aExplorerView.getParent() == null)
					{
						mDetailControl.Controls.Clear();
					}
				}
			}
		}

		private void changeDetailPanel(Control aControl)
		{			
			mDetailControl.Controls.Clear();
			
			aControl.Dock = DockStyle.Fill;
			
			mDetailControl.Controls.Add(aControl);
		}
		
		private void loadChildren(ExplorerListViewItem[] aItemList)
		{
			// BeginUpdate and EndUpdate hold off redrawing while the list is cleared and refilled;
			// a null or empty array leaves the list empty.
			mExplorerListView.BeginUpdate();
			mExplorerListView.Items.Clear();

			if (aItemList != null)
			{
				if(aItemList.Length > 0)
				{
					for(int i = 0; i < aItemList.Length; i++)
					{
						ExplorerListViewItem anItem = aItemList[i];
					
						mExplorerListView.Items.Add(anItem);	
					}
				}
			}

			mExplorerListView.EndUpdate();
		}

		protected Label mPathLabel;
		protected PictureBox mPathPicture;
		protected ListView mExplorerListView;
		protected Control mDetailControl;
		protected ToolBar mToolBar;
		protected dratavo.arch.ui.IconList mIconList;
		protected ExplorerView mStartingItem;
		protected ExplorerView mCurrentBrowseItem;
		protected ExplorerView mSelectedItem;
		protected int SubSortTextColumn = 0;
		protected int CurSortColumn = -1;
		protected bool CurSortDesc = false;
	}
}
