/*
 * Leaf explorer view that supplies static label and info text from CDPLang and reports itself as
 * not browsable, leaving everything else to BaseExplorerView.
 */
using System;
using System.Data;

using Dratavo.CDPClientCore;

using dratavo.arch.ui;

using dratavo.app.ui;
using dratavo.arch.lang;

namespace dratavo.arch.explorer
{
	public class StatusInfoView: BaseExplorerView
	{
		public static int IMAGE_INDEX   = 17;


        public StatusInfoView(ExplorerView aParent) : base(aParent)
		{
		}

        public static String GetLabel()
        {
            return CDPLang.GetCDPLang().GetString("T1103", "System");
        }

        public static String GetInfo()
        {
            return CDPLang.GetCDPLang().GetString("T1105", "Disk usage, settings, quota, etc.");
        }

		public override bool isBrowsable()
		{
			return false;
		}

	}
}
