/*
 * Models the nodes of an application backup browser for Windows Forms tree, list, menu and toolbar
 * controls. AppBackup provides localized group titles and a separator character.
 * AppBackupNodeAction pairs a click handler with its label, icon index and placement flags.
 * AppBackupNodeBase turns a node's action list into context menu items and toolbar buttons, and
 * turns its Attributes into two-column list view rows. AppNode specializes this for one
 * application keyed by Id. Its sizes are computed lazily from its owner collection, and in
 * single-client mode its actions come from that client's owner node.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using dratavo.arch.lang;
using dratavo.apps.enterprise.reporting;
using dratavo.app.ui;

namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// Static holder for shared values; the private constructor stops instances from being created.
	/// </summary>
	public class AppBackup
	{
		public static readonly char TagSeparator = '|';

		public static string GetServerAppsTitle()
        {
            // Looks up localized text by key, passing the English text alongside it.
            return(CDPLang.GetCDPLang().GetString("T1158", "Server Applications" ));
        }

        public static string GetClientAppsTitle()
        {
            return(CDPLang.GetCDPLang().GetString("T1159", "Client Applications" ));
        }

		private AppBackup()
		{
		}
	}

    /// <summary>
    /// Represents an 'action' node (e.g., refresh, etc.)
    /// </summary>
    public class AppBackupNodeAction
    {
        /// <summary>
        /// Name is used for menu items and as the tooltip fallback. ShortName is the toolbar button
        /// text in the base class.
        /// </summary>
        protected string _name;
        protected string _shortName;
        /// <summary>
        /// Kept as a plain int because the constructor converts the AppBackupImageIndex enum to
        /// int.
        /// </summary>
        protected int _imageIndex = 0;
        /// <summary>
        /// Empty means no tooltip of its own, so the base AddToolBarButtons falls back to Name.
        /// </summary>
        protected string _toolTip = string.Empty;
        /// <summary>
        /// Both flags default to true, so a new action appears in both the tree context menu and
        /// the toolbar unless turned off.
        /// </summary>
        protected bool _displayInTree = true;
        protected bool _displayInToolBar = true;
        protected EventHandler _onClick;

        public AppBackupNodeAction(string name, string shortName, EventHandler onClick,
            AppBackupImageIndex imageIndex)
        {
            _name = name;
            _shortName = shortName;
            _onClick = onClick;
            _imageIndex = (int)imageIndex;
        }

        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        public string ShortName
        {
            set { _shortName = value; }
            get { return _shortName; }
        }

        public EventHandler OnClick
        {
            set { _onClick = value; }
            get { return _onClick; }
        }

        public int ImageIndex
        {
            set { _imageIndex = value; }
            get { return _imageIndex; }
        }

        public string ToolTip
        {
            set { _toolTip = value; }
            get { return _toolTip; }
        }

        public bool DisplayInTree
        {
            set { _displayInTree = value; }
            get { return _displayInTree; }
        }

        public bool DisplayInToolBar
        {
            set { _displayInToolBar = value; }
            get { return _displayInToolBar; }
        }
    }

    /// <summary>
    /// Base class used to represent the various folders/files/nodes in the
    /// client's policy tree, or the server's client tree.
    /// </summary>
    public abstract class AppBackupNodeBase : IAppBackupNode
    {
        // instance properties
        protected string _name = string.Empty;			// displayed in the tree view
        /// <summary>
        /// -1 means the size is not yet known. AppNode's getters treat any negative value as a
        /// signal to compute the size from its owners.
        /// </summary>
        protected long _size = -1;						// logical size
        protected long _sizeOnDisk = -1;				// actual physical size

        #region constructors/destructors
        public AppBackupNodeBase()
        {
        }
        #endregion

        #region virtual accessors
        /// <summary>
        /// Returns the name of the node.
        /// </summary>
        public virtual string Name   // property
        {
            set { _name = value; }
            get { return _name; }
        }

        public virtual long Size
        {
            set { _size = value; }
            get { return _size; }
        }

        public virtual long SizeOnDisk
        {
            set { _sizeOnDisk = value; }
            get { return _sizeOnDisk; }
        }

        public virtual string SizeDisplay
        {
            // Reads the Size property rather than the field, so an override's lazy computation
            // runs before the value is formatted.
            get { return FileSizeFunc.FileSizeToBestFit(Size); }
        }

        public virtual string SizeOnDiskDisplay
        {
            get { return FileSizeFunc.FileSizeToBestFit(SizeOnDisk); }
        }

        #endregion

        #region virtual methods
        /// <summary>
        /// Returns the name to display in the right pane.
        /// </summary>
        public virtual string Title
        {
            get { return string.Empty; }
        }

        public virtual ArrayList Attributes
        {
            // The base returns null, so a subclass must override this before DisplayAttributes is
            // used, because enumerating null throws.
            get { return null; }
        }

        public virtual string AttrName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Displays the attributes.
        /// </summary>
        public virtual void DisplayAttributes(ListView listView)
        {
            // Clearing first means that selecting a node again replaces the rows instead of adding
            // to them.
            listView.Items.Clear();
            // Every entry must be a DictionaryEntry, and its Key and Value must be non-null
            // because ToString is called on both.
            foreach (DictionaryEntry attr in Attributes)
            {
                // Column 0 holds the attribute label and column 1 holds its formatted value.
                string[] attrs = new string[2];
                attrs[0] = attr.Key.ToString();
                attrs[1] = attr.Value.ToString();
                
                ListViewItem item = new ListViewItem(attrs);

                listView.Items.Add(item);
            }
        }

        /// <summary>
        /// Display children (right pane).
        /// </summary>
        public virtual void DisplayChildren(ListView listView)
        {
		}

        public virtual ArrayList GetActions()
        {
            // With no actions, both the context menu and the toolbar come out empty.
            return new ArrayList();
        }

        /// <summary>
        /// Generates a context menu
        /// </summary>
        public virtual void AddContextMenuItems(ContextMenu menu)
        {
            // The menu is rebuilt from scratch, so it shows only the current node's actions.
            menu.MenuItems.Clear();
            foreach (AppBackupNodeAction action in GetActions())
            {
                if (action.DisplayInTree)
                {
                    menu.MenuItems.Add(action.Name, 
                        new EventHandler(action.OnClick));
                }
            }        
        }

        /// <summary>
        /// Adds a tool bar button for each action shown in the tool bar.
        /// </summary>
        /// <param name="toolBar"></param>
        public virtual void AddToolBarButtons(ToolBar toolBar)
        {
            // The toolbar is rebuilt for each node in the same way as the context menu.
            toolBar.Buttons.Clear();

            foreach (AppBackupNodeAction action in GetActions())
            {
                if (action.DisplayInToolBar)
                {
                    ToolBarButton button = new ToolBarButton();
                    button.Text = action.ShortName;
                    // The handler travels in the button's Tag rather than through an event
                    // subscription, so the toolbar's click handling has to read it from there.
                    button.Tag = action.OnClick;

                    // For example, an action named "Refresh" with no tooltip of its own gets
                    // "Refresh" as its tooltip.
                    if (action.ToolTip == string.Empty)
                    {
                        button.ToolTipText = action.Name;
                    }
                    else
                    {
                        button.ToolTipText = action.ToolTip;
                    }

                    button.ImageIndex = action.ImageIndex;
                    toolBar.Buttons.Add(button);
                }
            }
        }
        #endregion
    }

    public abstract class AppNode : AppBackupNodeBase, ITreeNode, IDisposable
    {
        /// <summary>
        /// _owners is created in the constructor with this node as its parent. _appNodes stays null
        /// until it is assigned, yet Attributes and GetActions read its SingleClient flag, so it
        /// must be set before those are used.
        /// </summary>
        protected OwnerNodeCollection _owners;
        protected string _id = string.Empty;
        protected string _description = string.Empty;
        protected AppNodeCollection _appNodes = null;

        #region constructors
        public AppNode(string name, string id)
        {
            _name = name;
            _id = id;
            _owners = new OwnerNodeCollection(this);
        }
        #endregion

        #region properties
        public string Id
        {
            set { _id = value; }
            get { return _id; }
        }

        public string Description
        {
            set { _description = value; }
            get { return _description; }
        }

        public OwnerNodeCollection Owners
        {
            set { _owners = value; }
            get { return _owners; }
        }

        public AppNodeCollection AppNodes
        {
            set { _appNodes = value; }
            get { return _appNodes; }
        }

        public bool Editable
        {
            get
            {
                bool editable = false;
                // Server and client apps use the same rule. An AppNode that is neither kind is
                // never editable.
                if (this is IServerApp)
                {
                    editable = AppMonitor.getInstance().isAdminClient() || AppMonitor.getInstance().isLocalManagementEnabled();
                }
                else if (this is IClientApp)
                {
                    editable = AppMonitor.getInstance().isAdminClient() || AppMonitor.getInstance().isLocalManagementEnabled();
                }
                return editable;
            }
        }

        /// <summary>
        /// Disposes and removes every owner whose name matches. After each removal the scan
        /// restarts from index 0, and it stops once a full pass ends at the last index without a
        /// match. For example, removing "A" from [A, B, A]: the first pass removes index 0, leaving
        /// [B, A]; the second pass removes index 1, leaving [B]; the third pass reaches B as the
        /// last item with no match and stops. An empty list ends at once.
        /// </summary>
        public void RemoveOwner(string clientName)
        {
            bool done = (Owners.Count == 0);

            while (!done)
            {
                for (int i = 0; i < Owners.Count; ++i)
                {
                    // Names are compared with ==, so the match is exact and case-sensitive.
                    if (Owners[i].Name == clientName)
                    {
                        Owners[i].Dispose();
                        Owners.RemoveAt(i);
                        done = (Owners.Count == 0);
                        break;
                    }
                    else if (i == Owners.Count - 1)
                    {
                        done = true;
                    }
                }
            }
        }

        #endregion

        #region overrides
        /// <summary>
        /// Equality rests on Id alone, which matches GetHashCode. Two different nodes with the same
        /// id count as equal, for example in ArrayList.Contains.
        /// </summary>
        public override bool Equals(object obj)
        {
            AppNode o = (AppNode)obj;
            return (o._id == _id);
        }

        public override string ToString()
        {
            // Returns the id, not the display name.
            return (_id);
        }

        /// <summary>
        /// Returns the hash code for the specified object.
        /// </summary>
        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        #endregion
        #region ITreeNode Members

        public int ImageIndex
        {
            get
            {
                // Selected and unselected states use the same icon.
                return (int)AppBackupImageIndex.AppNode;
            }
        }

        public int SelectedImageIndex
        {
            get
            {
                return (int)AppBackupImageIndex.AppNode;
            }
        }

        public TreeNode ToTreeNode()
        {
            TreeNode node =
				new TreeNode(Name, ImageIndex, SelectedImageIndex);
            // The tree node's Tag holds the Id string rather than this object, so code that
            // handles tree selection maps back by id.
            node.Tag = Id;
            return node;
        }

        #endregion

        #region virtual properties
        /// <summary>
        /// Lazy and cached: while _size is negative, the first read sums the owners' sizes and
        /// stores the result. For example, -1 with owners totalling 2048 gives 2048 on every later
        /// read. Setting a negative value forces the sum to be computed again.
        /// </summary>
        public override long Size
        {
            set { _size = value; }
            get
            {
                if (_size < 0)
                {
                    _size = _owners.Size;
                }
                return _size;
            }
        }

        /// <summary>
        /// Follows the same caching rule as Size, using the owners' on-disk total.
        /// </summary>
        public override long SizeOnDisk
        {
            set { _sizeOnDisk = value; }
            get
            {
                if (_sizeOnDisk < 0)
                {
                    _sizeOnDisk = _owners.SizeOnDisk;
                }
                return _sizeOnDisk;
            }
        }
        #endregion

        #region virtual methods
        public override string Title
        {
            get
            {
                return Description;
            }
        }

        public override ArrayList Attributes
        {
            get
            {
                CDPLang lang = CDPLang.GetCDPLang();

                // These temporary nodes with empty names exist only to read the AttrName labels of
                // their child collections. They are never displayed.
                OwnerNode ownerNode = new OwnerNode(string.Empty, this);
                InstanceNode instNode = new InstanceNode(string.Empty, ownerNode);

                ArrayList attrs = new ArrayList();
                attrs.Add(new DictionaryEntry(
                    AttrName, Description));
                // The owner count row is shown only when several clients are listed.
                if (!AppNodes.SingleClient)
                {
                    attrs.Add(new DictionaryEntry(
                        Owners.AttrName, Owners.Count.ToString("n0")));
                }
                attrs.Add(new DictionaryEntry(
                    ownerNode.Instances.AttrName,
                    Owners.InstanceCount.ToString("n0")));
                attrs.Add(new DictionaryEntry(
                    instNode.ObjectNodes.AttrName, 
                    Owners.BackupObjectCount.ToString("n0")));

                // In single-client mode a client app instead shows how that client's backup is
                // configured. These rows are skipped if the named client is not among the owners.
                if ((this is IClientApp) && AppNodes.SingleClient)
                {
                    OwnerNode owner = Owners[AppNodes.ClientName];
                    if (owner != null)
                    {
                        attrs.Add(new DictionaryEntry(
                            lang.GetString("T1160", "Is Client Based" ),
                            lang.BoolToString(owner.IsClientBased)));
                        attrs.Add(new DictionaryEntry(
                            lang.GetString("T1161", "Is Policy Based" ),
                            lang.BoolToString(owner.IsPolicyBased)));
                    }
                }

                // Reading SizeDisplay triggers the lazy size computation described above.
                attrs.Add(new DictionaryEntry(
                    lang.GetString("T1051", "Size" ), SizeDisplay));
                attrs.Add(new DictionaryEntry(
                    CDPLang.GetCDPLang().GetString("T1382", "Size on Disk" ),
					SizeOnDiskDisplay));

                return attrs;
            }
        }

        public override string AttrName
        {
            get
            {
                return CDPLang.GetCDPLang().GetString("T1162", "Application" );
            }
        }

        /// <summary>
        /// The right pane lists the owners rather than this node's attributes.
        /// </summary>
        public override void DisplayChildren(ListView listView)
        {
            Owners.DisplayContents(listView);
        }

        /// <summary>
        /// Only in single-client mode does the app offer actions, and then they are the owner's own
        /// list. If the owner is missing or returns null, an empty list keeps the foreach loops in
        /// the menu and toolbar builders working.
        /// </summary>
        public override ArrayList GetActions()
        {
            ArrayList actions = null;
            if (AppNodes.SingleClient)
            {
                OwnerNode owner = Owners[AppNodes.ClientName];
                if (owner != null)
                {
                    actions = owner.GetActions();
                }
            }
            if (actions == null)
            {
                actions = new ArrayList();
            }
            return actions;
        }

        /// <summary>
        /// Generates a context menu
        /// </summary>
        public override void AddContextMenuItems(ContextMenu menu)
        {
            // Same logic as the base method.
            menu.MenuItems.Clear();
            foreach (AppBackupNodeAction action in GetActions())
            {
                if (action.DisplayInTree)
                {
                    menu.MenuItems.Add(action.Name,
                        new EventHandler(action.OnClick));
                }
            }        
        }

        /// <summary>
        /// Adds a tool bar button for each action shown in the tool bar.
        /// </summary>
        /// <param name="toolBar"></param>
        public override void AddToolBarButtons(ToolBar toolBar)
        {
            // Unlike the base method, the button text is the full Name, and ToolTip is used as it
            // is, with no fallback to Name when it is empty.
            toolBar.Buttons.Clear();

            foreach (AppBackupNodeAction action in GetActions())
            {
                if (action.DisplayInToolBar)
                {
                    ToolBarButton button = new ToolBarButton(
                        action.Name);
                    button.Tag = action.OnClick;
                    button.ToolTipText = action.ToolTip;
                    button.ImageIndex = action.ImageIndex;
                    toolBar.Buttons.Add(button);
                }
            }
        }
        #endregion

        /// <summary>
        /// Each owner is disposed before the collection is cleared. Afterwards _owners and
        /// _appNodes are null, so Size, Attributes, GetActions, RemoveOwner and a second Dispose
        /// can no longer be used on this node.
        /// </summary>
        public void Dispose()
        {
            foreach (OwnerNode owner in _owners)
            {
                owner.Dispose();
            }
            _owners.Clear();
            _owners = null;
            _appNodes = null;
        }
    }
}
