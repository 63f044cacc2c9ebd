/*
 * Runs one SQL query that totals, for each owner, the physical size of all revisions of that
 * owner's files and the number of those revisions, largest size first. The result comes back as
 * the single table of a DataSet. Owners with no revisions do not appear, because both joins are
 * inner joins.
 */
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Text;

using dratavo.arch.lang;
using dratavo.app.connection;

namespace dratavo.apps.enterprise.reporting
{
	/// <summary>
	/// Summarizes the physical disk space used by backup clients
	/// </summary>
	public class SpaceByClientData : IReportDataSource
	{
		public SpaceByClientData() 
		{	}

		private void GetClients(DataSet dataSet)
		{
            ReportDataSql proxy = new ReportDataSql();

            StringBuilder query = new StringBuilder();
            query.Append("select o.name, coalesce(sum(r.physicalSize),0) as diskSpace, count(*) as revCount ");
            query.Append("from file f ");
            query.Append("join revision r on r.fileId = f.fileId ");
            query.Append("join owner o on o.ownerId = f.ownerId ");
            query.Append("group by o.name ");
            query.Append("order by diskSpace desc ");
            string sql = query.ToString();
			
			// fetch the rows
			DataTable tmpTable = new DataTable("client");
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
