using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Text;

using dratavo.arch.lang;
using dratavo.app.connection;


namespace dratavo.apps.enterprise.reporting
{
	/// <summary>
	/// Summarizes the disk space used by file extension
	/// </summary>
	public class SpaceByExtensionData : IReportDataSource
	{
		public SpaceByExtensionData() 
		{}

		private void GetClients(DataSet dataSet)
		{
			ReportDataSql proxy = new ReportDataSql();

			StringBuilder query = new StringBuilder();
			// Takes the text after the last dot in lowercase, so "a.tar.gz" groups as "gz" and
			// a name with no dot gives an empty extension.
			query.Append("select lower(coalesce(substring(f.name from '[.]([^.]*)$'), '')) as extension, ");
			query.Append("coalesce(sum(r.fileSize), 0) as fileSize, ");
			// Sums physical size over all revisions of each file, while fileSize comes only from
			// the latest revision whose attributes start with 'WinNT:FA='.
			query.Append("coalesce(sum((select sum(physicalSize) from revision r where r.fileId = f.fileId)), 0) as physSizeRev, ");
			query.Append("count(*) as files ");
			query.Append("from file f ");
			// Files with no such revision are left out entirely.
			query.Append("join revision r on r.fileId = f.fileId and r.revisionId = (select max(revisionId) from revision r2 where r2.fileId = r.fileId and r2.attributes like 'WinNT:FA=%') ");
			query.Append("group by extension order by fileSize desc ");
			string sql = query.ToString();
			
			// fetch the rows
			DataTable tmpTable = new DataTable("extension");
			proxy.GetData(sql, ref tmpTable);

			dataSet.Tables.Add(tmpTable);
		}



		public DataSet GetData(ManualResetEvent cancelOperation)
		{
			DataSet dataSet = new DataSet();

			GetClients(dataSet);

			return dataSet;
		}
	}
}
