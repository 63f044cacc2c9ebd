using System.Windows.Forms;
using System.Threading;

namespace dratavo.apps.enterprise.reporting
{
	/// <summary>
	/// Title is 0; the others follow in order.
	/// </summary>
	public enum TextStyle : int {Title=0, SubTitle, Normal}

	/// <summary>
	/// Build should stop when the event is set and then mark Cancelled.
	/// </summary>
	public interface IReport
	{
		// Enterprise report code (e.g. activity, capacity planning, etc)
		string Code { get; }
		// Enterprise report name (e.g. Client Activity, etc)
		string Name { get; }
		// Enterprise report description
		string Description { get; }
		// Indicates whether or not the report has been built
		bool IsBuilt { get; set; }
		// Indicates whether or not the report has been initialized
		bool IsInitialized { get; set; }
		// Cancelled by user
		bool Cancelled { get; set; }
		// Error occurred during build
		bool ErrorOccurred { get; set; }
		// Was the report successful
		bool Successful { get; }

		// Method to build the report
		void Build(ManualResetEvent cancelOperation);
		// Clear the report and all of its data
		void Clear();
	}
}
