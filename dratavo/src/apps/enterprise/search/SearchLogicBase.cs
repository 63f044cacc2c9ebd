/*
 * Abstract base for the search strategies behind ISearchLogic. It holds the state every search
 * shares: the result list, total size, average revisions, result limit, agent name, and the cancel
 * and error flags. That state is exposed as read-only or simple properties. Subclasses supply the
 * criteria handling, the search itself, list view layout and filling, and restore and trim
 * actions. Search fills _results, and the list view and item methods read it by index afterwards.
 * Clear resets one run's state so the same object can be reused.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using dratavo.arch.explorer;
using dratavo.apps.enterprise.reporting;

namespace dratavo.apps.enterprise.search
{
    public abstract class SearchLogicBase : ISearchLogic
    {
        protected string _name;
        protected ArrayList _results;
        protected long _totSize = 0;
        protected double _avgRevs = 0.0;
        protected int _maxResults = 0;
        protected string _clientName = String.Empty;
        protected bool _cancelled = false;
        protected bool _errorOccurred = false;
        /// <summary>
        /// Off means not looked up yet. IsLocalManagementEnabled replaces it with Yes or No on
        /// first read, and that answer is kept for the life of the object.
        /// </summary>
        protected TriValue _isLocalManagementEnabled = TriValue.Off;

        public SearchLogicBase()
        {
        }

        public ArrayList Results
        {
            get { return _results; }
        }

        public string Name
        {
            get { return _name; }
        }

        public long TotalSize
        {
            get { return _totSize; }
        }

        public string TotalSizeDisplay
        {
            // Formats the raw byte total for display, choosing a unit that suits its size.
            get { return FileSizeFunc.FileSizeToBestFit(_totSize); }
        }

        public virtual string CountDisplay
        {
            // Subclasses that report a count override this. The base shows nothing.
            get { return String.Empty; }
        }

        public double AvgRevisions
        {
            get { return _avgRevs; }
        }

        public int MaxResults
        {
            get { return _maxResults; }
        }

        public bool MaxResultsReached
        {
            get
            {
                // Before any search has run there is no list, so the limit cannot have been hit.
                if (_results == null)
                    return false;
                else
                    return _maxResults > 0 && _maxResults == _results.Count;
            }
        }

        /// <summary>
        /// An empty name means the search covers every agent; ResultsViewer chooses the label
        /// shown for it.
        /// </summary>
        public virtual string ClientName
        {
            get
            {
                return _clientName;
            }

            set { _clientName = value; }
        }

        public bool Cancelled
        {
            get { return _cancelled; }
            set { _cancelled = value; }
        }

        public bool ErrorOccurred
        {
            get { return _errorOccurred; }
            set { _errorOccurred = value; }
        }

        public bool Successful
        {
            // A run counts as successful only if it was neither cancelled nor failed. Both flags
            // start false and Clear sets both back to false.
            get { return (!_cancelled && !_errorOccurred); }
        }

        public bool IsLocalManagementEnabled
        {
            get
            {
                if (_isLocalManagementEnabled == TriValue.Off)
                {
                    // The AppMonitor query runs once per object. Later reads return the cached
                    // Yes/No, so a change in the setting after the first read is not seen.
                    if (dratavo.app.ui.AppMonitor.getInstance().isLocalManagementEnabled())
                        _isLocalManagementEnabled = TriValue.Yes;
                    else
                        _isLocalManagementEnabled = TriValue.No;
                }
                return _isLocalManagementEnabled == TriValue.Yes;
            }
        }

        public void Clear()
        {
            // The list is emptied in place, not replaced, so anyone holding Results sees it empty.
            // _name, _maxResults and the cached local-management answer survive Clear.
            if (_results != null)
                _results.Clear();

            _clientName = String.Empty;
            _totSize = 0;
            _avgRevs = 0.0;
            _cancelled = false;
            _errorOccurred = false;
        }

        public abstract void SetSearchCriteria(object searchCriteria);

        public abstract void Search(ManualResetEvent cancelOperation);

        public abstract void SetListViewColumns(ListView listView);

        public  virtual void setSortOptions(ListView listView, ref int subSortTextCol)
        {
            // By default the list is not sortable: no sort order, headers that cannot be clicked,
            // and -1 for the secondary text column.
            listView.Sorting = SortOrder.None;
            listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            subSortTextCol = -1;
        }
 
        public  virtual ListViewSortType getSortType(int column)
		{
			// Every column sorts as plain text unless a subclass overrides this.
			return ListViewSortType.Text;
		}

        public abstract void FillListView(ListView listView);

        public abstract void TrimRevisions(IWin32Window owner, int index);
        public abstract void TrimRevisions(IWin32Window owner, ArrayList indexList);
        public abstract void RestoreFile(IWin32Window owner, int index);

        public abstract void GetItemDetails(int index, out string itemName, out string itemDesc,
                                            out bool canRestore, out bool canTrimRev);

        public abstract bool GetCanRestore(int index);
        public abstract bool GetCanTrimRev(int index);

        public abstract string GetSearchLocationLong();
        public abstract string GetSearchLocationShort();
    }
}
