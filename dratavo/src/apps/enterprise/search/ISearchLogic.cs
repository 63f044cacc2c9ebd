/*
 * Contract for a pluggable search. Criteria are set as a plain object, Search runs with a
 * ManualResetEvent for cancelling, and the resulting Results then fill the list view along with
 * totals and counts. Row actions such as restoring a file or trimming revisions take indexes into
 * the results.
 */
using System.Collections;
using System.Threading;
using System.Windows.Forms;

using dratavo.arch.explorer;

namespace dratavo.apps.enterprise.search
{
	public interface ISearchLogic
	{
		string Name { get; }
		ArrayList Results { get; }
		long TotalSize { get; }
		string TotalSizeDisplay { get; }
		string CountDisplay { get; }
		double AvgRevisions { get; }
		int MaxResults { get; }
		bool MaxResultsReached { get; }
		string ClientName { get; set; }
		bool Cancelled { get; set; }
		bool ErrorOccurred { get; set; }
		bool Successful { get; }
		bool IsLocalManagementEnabled { get; }

		void SetSearchCriteria(object searchCriteria);
		void Search(ManualResetEvent cancelOperation);
		void SetListViewColumns(ListView listView);
		void FillListView(ListView listView);
		void Clear();
		void TrimRevisions(IWin32Window owner, int index);
		void TrimRevisions(IWin32Window owner, ArrayList indexList);
		void RestoreFile(IWin32Window owner, int index);
		/// <summary>
		/// Returns all the details for one result row at once through out parameters.
		/// </summary>
		void GetItemDetails(int index, out string itemName, out string itemDesc, out bool canRestore, out bool canTrimRev);
		bool GetCanRestore(int index);
		bool GetCanTrimRev(int index);
		string GetSearchLocationLong();
		string GetSearchLocationShort();
		void setSortOptions(ListView listView, ref int subSortTextCol);
		ListViewSortType getSortType(int column);
	}
}
