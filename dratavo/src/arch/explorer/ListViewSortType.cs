namespace dratavo.arch.explorer
{
	// What type of sort?
	public enum ListViewSortType : byte {Text, SizeOneUnit, Date, Bool};
}
