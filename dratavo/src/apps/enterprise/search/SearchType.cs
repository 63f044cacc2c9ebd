/*
 * Search kinds, with None as -1, and the delegate that signals a selected type.
 */
using System;

namespace dratavo.apps.enterprise.search
{
	public enum SearchType : int {None = -1, File = 0, ServerApp, ClientApp}

	public delegate void SearchTypeSelectedEventHandler(Object o, SearchTypeSelectedEventArgs e);
}
