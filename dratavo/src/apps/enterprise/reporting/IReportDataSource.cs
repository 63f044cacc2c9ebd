using System.Threading;
using System.Data;

namespace dratavo.apps.enterprise.reporting
{
	/// <summary>
	/// Should return early when the cancel event is set.
	/// </summary>
	public interface IReportDataSource
	{
		// Retrieve the data for the report
		DataSet GetData(ManualResetEvent cancelOperation);
	}
}
