/*
 * Holds the state every report shares: read-only code, name and description that subclasses set
 * through the protected fields, and status flags that Init, Build and Clear update.
 */
using System.Threading;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace dratavo.apps.enterprise.reporting
{
	public abstract class ReportBase : IReport
	{
		protected string _code = string.Empty;
		protected string _name = string.Empty;
		protected string _description = string.Empty;
		protected bool _isBuilt = false;
		protected bool _isInitialized = false;
		protected bool _cancelled = false;
		protected bool _errorOccurred = false;

		protected ReportBase()
		{
		}

		protected abstract void Init();

		public string Code { get { return _code; } }
		public string Name { get { return _name; } }
		public string Description { get { return _description; } }
		public bool IsBuilt { get { return _isBuilt; } set { _isBuilt = value; } }
		public bool IsInitialized { get { return _isInitialized; } set { _isInitialized = value; } }
		public bool Cancelled { get { return _cancelled; } set { _cancelled = value; } }
		public bool ErrorOccurred { get { return _errorOccurred; } set { _errorOccurred = value; } }
		/// <summary>
		/// True only while neither flag is set; IsBuilt is not checked, so a report that was never
		/// built also reads as successful.
		/// </summary>
		public bool Successful { get { return !_cancelled && !_errorOccurred; } }

		public abstract void Build(ManualResetEvent cancelOperation);

		/// <summary>
		/// Resets the build and outcome flags but leaves IsInitialized unchanged.
		/// </summary>
		public virtual void Clear()
		{
			IsBuilt = false;
			Cancelled = false;
			ErrorOccurred = false;
		}
	}
}
