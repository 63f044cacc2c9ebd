/*
 * Message report shown by the viewer at startup and after failed or cancelled runs, asking the
 * user to pick a report.
 */
using System;
using dratavo.arch.lang;

namespace dratavo.apps.enterprise.reporting
{
	public class UserMessageReportWelcome : UserMessageReportBase
	{
		public UserMessageReportWelcome()
		{
			_code = "UserMessageReportWelcome";
			_name = String.Empty;
			_description = CDPLang.GetCDPLang().GetString("T1388", "Please select a report.");
		}
	}
}
