using System.Web.UI.WebControls;

using dratavo.arch.lang;

namespace dratavo.apps.enterprise.reporting
{
	/// <summary>
	/// User Message before build report is finished
	/// </summary>
	public class UserMessageReportBuilding : UserMessageReportBase
	{
		/// <summary>
		/// Has no name; only the localized description is shown while a report is being built.
		/// </summary>
		public UserMessageReportBuilding(): base()
		{
			_code = "UserMessageReportBuilding";
			_name = string.Empty;
			_description = CDPLang.GetCDPLang().GetString("T1387","Building report...");
		}	
	}
}
