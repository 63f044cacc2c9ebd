/*
 * Icon size choices and the SHFILEINFO structure laid out for Windows shell interop, with 260- and
 * 80-character fixed buffers for the display and type names.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace dratavo.arch.ui
{
	public enum IconSize : int {Small=1, Large=2, ShellSize=3};


	#region ShellInfo
	internal struct SHFILEINFO
	{
		public IntPtr hIcon;
		public int iIcon;
		public uint dwAttributes;
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=260)]
		public string szDisplayName;
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=80)]
		public string szTypeName;
	}
	#endregion


}
