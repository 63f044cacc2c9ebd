/*
 * Sums file sizes from the pFile table, with an optional event that lets a caller abandon the
 * result once the query has returned.
 */
using System.Data;
using System.Threading;
using dratavo.app.ui;
using dratavo.apps.enterprise.reporting;

namespace dratavo.arch
{
	/// <summary>
	/// Database queries used by the status managers.
	/// </summary>
	public class StatusDbFunc
	{
		private StatusDbFunc()
		{
		}

		public static ulong GetOffsiteUsage()
		{
			// This event is never signalled, so this overload always runs to completion.
			ManualResetEvent cancelOperation = new ManualResetEvent(false);
			return GetOffsiteUsage(cancelOperation);
		}
		
		public static ulong GetOffsiteUsage(ManualResetEvent cancelOperation)
		{
			ulong retValue = 0;
			
			// coalesce turns the NULL sum of an empty table into 0, so the aggregate yields a
			// number even with no files.
			string sql = "select coalesce(sum(fileSize), 0) as fileSize"
				+ " from pFile";

			DataTable resultTable = new DataTable("result");
			ReportDataSql reportDataSql = new ReportDataSql();
		
			reportDataSql.GetData(sql, ref resultTable);

			// WaitOne with a zero timeout only tests the event without blocking; a signal here
			// returns 0, and inside the loop it stops with the sum so far.
			if (cancelOperation.WaitOne(0, false))
				return 0;

			foreach(DataRow offsiteRow in resultTable.Rows)
			{
				retValue = retValue + ((ulong) offsiteRow["fileSize"]);

				if (cancelOperation.WaitOne(0, false))
					break;
			}	

			return retValue;
		}
	} // End StatusDbFunc Class
} // End dratavo.arch Namespace
