/*
 * Carries the SearchType picked in SearchTypeViewer to SearchTypeSelected handlers.
 */
using System;

namespace dratavo.apps.enterprise.search
{
	public class SearchTypeSelectedEventArgs : EventArgs
	{
		public readonly SearchType _searchType;

		public SearchTypeSelectedEventArgs(SearchType searchType)
		{
			_searchType = searchType;
		}

		public SearchType SearchType
		{
			get
			{
				return _searchType;
			}
		}
	}
}
