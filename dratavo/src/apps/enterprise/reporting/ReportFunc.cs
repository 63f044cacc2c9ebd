/*
 * Static helpers for reporting: a factory that lists the available reports, and a mapping from
 * text style to the CSS class names the rendered HTML styles.
 */
using System.Collections;
using System.Windows.Forms;
using dratavo.arch.lang;
using System.Data.SqlClient;

namespace dratavo.apps.enterprise.reporting
{
	public class ReportFunc
	{
		public const int MAX_EXTENSION_LENGTH = 30;
		public const string EXTENSION_TRUNC_SYMBOL = "[...]";

		private ReportFunc()
		{
		}

		/// <summary>
		/// Creates new report objects on every call, so callers never share report state; list
		/// order is the order in which the nine reports are added below.
		/// </summary>
		public static ArrayList GetReportList()
		{
			ArrayList reportList = new ArrayList();
			ReportBase report = null;

			report = new ExecutiveSummaryReport();
			reportList.Add(report);

			report = new ClientSummaryReport();
			reportList.Add(report);

			report = new SpaceByExtensionReport();
			reportList.Add(report);

			report = new SpaceByClientReport();
			reportList.Add(report);

			report = new PolicySummaryReport();
			reportList.Add(report);

			report = new ClientsByPolicyReport();
			reportList.Add(report);

			report = new AppBackupSummaryReport();
			reportList.Add(report);

			report = new ClientAppBackupReport();
			reportList.Add(report);

			report = new OffsiteStatusReport();
			reportList.Add(report);

			return reportList;
		}

		/// <summary>
		/// desc1, desc2 and desc3 match the div styles written in HtmlReportBase.RenderReport (bold
		/// small, bold x-small, plain xx-small); any other TextStyle value yields an empty class.
		/// </summary>
		public static string TextStyleToClassValue(TextStyle textStyle)
		{
			string result = string.Empty;

			switch (textStyle)
			{
				case TextStyle.Title:
					result = "desc1";
					break;
				case TextStyle.SubTitle:
					result = "desc2";
					break;
				case TextStyle.Normal:
					result = "desc3";
					break;
			}

			return result;
		}
	}
}
