/*
 * Builds one "Client" table of per-owner storage totals for the reporting page from four SQL
 * queries run through ReportDataSql. GetData makes a new DataSet, and BuildClientDataTable fills
 * it in a fixed order: owner rows first, then three passes that each find those rows by OwnerId
 * and overwrite one size column. The cancel event is polled without waiting between steps and
 * inside every copy loop. Once it is set, the remaining work is skipped and the partly filled
 * DataSet is still returned.
 */
using System;
using System.Data;
using System.Threading;

namespace dratavo.apps.enterprise.reporting
{
    /// <summary>
    /// Helper class for creating the ClientSummary data that is to be displayed in the admin/reporting page
    /// </summary>
    public class ClientSummaryData : IReportDataSource
    {
        #region Public Members

        public ClientSummaryData()
        {
        }

        #endregion Public Members

        #region Data Tables

        // Create a temporary data table to hold results for file info
        private DataTable CreateClientDataTable()
        {
            // Create new temporary table
            DataTable dataTable = new DataTable("Client");

            // Create ownerId column
            DataColumn column = new DataColumn();
            // The key is UInt64, so every lookup below must pass a UInt64 for Rows.Find to match a
            // row.
            column.DataType = Type.GetType("System.UInt64");
            column.ColumnName = "OwnerId";
            column.ReadOnly = true;
            column.Unique = true;
            dataTable.Columns.Add(column); //add to columns collection

            // Create clientName column
            column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.ColumnName = "ClientName";
            column.ReadOnly = true;
            // A second owner with the same name makes Rows.Add throw a ConstraintException, even
            // though the owner ids differ.
            column.Unique = true;
            dataTable.Columns.Add(column); //add to columns collection

            // Create policyName column
            column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.ColumnName = "PolicyName";
            column.ReadOnly = true;
            dataTable.Columns.Add(column); //add to columns collection

            // Create fileSize column
            column = new DataColumn();
            column.DataType = Type.GetType("System.UInt64");
            column.ColumnName = "FileSize";
            // An owner that a size query returns no row for keeps this 0. An owner that
            // cancellation skips also keeps it.
            column.DefaultValue = 0;
            dataTable.Columns.Add(column);

            // Create fileSizeOnDisk column
            column = new DataColumn();
            column.DataType = Type.GetType("System.UInt64");
            column.ColumnName = "FileSizeOnDisk";
            column.DefaultValue = 0;
            dataTable.Columns.Add(column);

            // Create appSize column
            column = new DataColumn();
            column.DataType = Type.GetType("System.UInt64");
            column.ColumnName = "AppSize";
            column.DefaultValue = 0;
            dataTable.Columns.Add(column);

            // make this column a primary key by setting the primary key
            DataColumn[] pk = new DataColumn[1];
            // This key is what lets the size passes use Rows.Find instead of scanning the table.
            pk[0] = dataTable.Columns["OwnerId"];
            dataTable.PrimaryKey = pk;

            return dataTable;
        }

        #endregion Data Tables

        /// <summary>
        /// The table is added under the fixed name "Client", so a second call on the same DataSet
        /// fails when the table is added.
        /// </summary>
        public void BuildClientDataTable(DataSet dataSet, ManualResetEvent cancelOperation)
        {
            // create client dataTable
            dataSet.Tables.Add(CreateClientDataTable());

            // Add clients
            GetClients(dataSet, cancelOperation);

            // Add file sizes
            if (!(cancelOperation.WaitOne(0, false)))
            {
                // The size passes only update rows that GetClients has already added, so
                // GetClients must run first.
                GetFileSize(dataSet, cancelOperation);
            }

            // Add physical file sizes
            if (!(cancelOperation.WaitOne(0, false)))
            {
                GetFileSizeOnDisk(dataSet, cancelOperation);
            }

            // Add Application sizes
            if (!(cancelOperation.WaitOne(0, false)))
            {
                GetAppSize(dataSet, cancelOperation);
            }
        }

        // Extract and store client data
        private void GetClients(DataSet dataSet, ManualResetEvent cancelOperation)
        {
            ReportDataSql SQLHelper = new ReportDataSql();

            // Owners with no policyId are joined to the default policy with the lowest id. The
            // left join keeps an owner even when no policy matches.
            string sql = 
                "select o.ownerId, o.name as clientName, p.name as policyName " +
                "from owner o " +
                "left outer join policy p on p.policyId = coalesce(o.policyId, (select min(policyId) from policy where isDefault = true)) " +
                "order by o.name ";
            DataTable clientTable = new DataTable("result");
            // The helper fills clientTable in place. Its "ownerId" values are unboxed as UInt64
            // below, so any other numeric type would throw InvalidCastException.
            SQLHelper.GetData(sql, ref clientTable);

            // Returning here leaves the Client table empty. The later checks in
            // BuildClientDataTable then skip the size passes.
            if (cancelOperation.WaitOne(0, false))
            {
                return;
            }

            // Move into result table
            DataTable resultTable = dataSet.Tables["Client"];
            DataRow resultRow;
            foreach (DataRow clientRow in clientTable.Rows)
            {
                resultRow = resultTable.NewRow();
                resultRow["OwnerId"] = (UInt64)clientRow["ownerId"];
                resultRow["ClientName"] = clientRow["clientName"].ToString();
                resultRow["PolicyName"] = clientRow["policyName"].ToString();
                resultTable.Rows.Add(resultRow);

                // The check comes after the Add, so a cancelled run keeps every row copied so far.
                if (cancelOperation.WaitOne(0, false))
                {
                    break;
                }
            }
        }

        // Extract and store file sizes
        private void GetFileSize(DataSet dataSet, ManualResetEvent cancelOperation)
        {
            ReportDataSql SQLHelper = new ReportDataSql();

            // For each file, only its newest "WinNT:FA=" revision counts. If a file has such
            // revisions 1 at 100 bytes and 2 at 120 bytes, the subquery picks revision 2 and adds
            // 120. Revisions with other attributes are ignored even when they are newer.
            String sql =
                "select f.ownerId, sum(r.fileSize) as fileSize " +
                "from file f " +
                "join revision r on r.fileId = f.fileId and r.revisionId = (select max(revisionId) from revision r2 where r2.fileId = r.fileId and r2.attributes like 'WinNT:FA=%') " +
                "group by f.ownerId ";
            DataTable clientTable = new DataTable("result");

            SQLHelper.GetData(sql, ref clientTable);

            if (cancelOperation.WaitOne(0, false))
            {
                return;
            }

            // Move into result table
            DataTable resultTable = dataSet.Tables["Client"];
            DataRow resultRow;
            foreach (DataRow clientRow in clientTable.Rows)
            {
                // This finds the owner row that GetClients added, using the primary key.
                resultRow = resultTable.Rows.Find((UInt64)clientRow["ownerId"]);
                resultRow["FileSize"] = (UInt64)clientRow["fileSize"];
                // The row is committed back to Unchanged, so the Client table holds no pending
                // edits after each pass.
                resultRow.AcceptChanges();

                if (cancelOperation.WaitOne(0, false))
                {
                    break;
                }
            }
        }

        // Extract and store physical file sizes
        private void GetFileSizeOnDisk(DataSet dataSet, ManualResetEvent cancelOperation)
        {
            ReportDataSql SQLHelper = new ReportDataSql();

            // Sums the physical size of every "WinNT:FA=" revision, not only the newest. With
            // revisions stored as 100 and 20 bytes, this adds 120.
            String sql =
                "select f.ownerId, sum(r.physicalSize) as filePhysSizeRev " +
                "from file f " +
                "join revision r on r.fileId = f.fileId and r.attributes like 'WinNT:FA=%' " +
                "group by f.ownerId ";
            DataTable clientTable = new DataTable("result");
            SQLHelper.GetData(sql, ref clientTable);

            if (cancelOperation.WaitOne(0, false))
            {
                return;
            }

            // Move into result table
            DataTable resultTable = dataSet.Tables["Client"];
            DataRow resultRow;
            foreach (DataRow clientRow in clientTable.Rows)
            {
                resultRow = resultTable.Rows.Find((UInt64)clientRow["ownerId"]);
                // This overwrites the default 0 only for owners that have at least one "WinNT:FA="
                // revision.
                resultRow["FileSizeOnDisk"] = (UInt64)clientRow["filePhysSizeRev"];
                resultRow.AcceptChanges();

                if (cancelOperation.WaitOne(0, false))
                {
                    break;
                }
            }
        }

        // Extract and store application sizes
        private void GetAppSize(DataSet dataSet, ManualResetEvent cancelOperation)
        {
            ReportDataSql SQLHelper = new ReportDataSql();

            // This mirrors GetFileSize with the filter inverted. If a file has revision 3 (other
            // attributes, 50 bytes) and revision 4 ("WinNT:FA=", 80 bytes), the subquery picks
            // revision 3 and adds 50 to AppSize.
            string sql =
                "select f.ownerId, sum(r.fileSize) as appSize " +
                "from file f " +
                "join revision r on r.fileId = f.fileId and r.revisionId = (select max(revisionId) from revision r2 where r2.fileId = r.fileId and r2.attributes not like 'WinNT:FA=%') " +
                "group by f.ownerId ";
            DataTable clientTable = new DataTable("result");
            SQLHelper.GetData(sql, ref clientTable);

            if (cancelOperation.WaitOne(0, false))
            {
                return;
            }

            // Move into result table
            DataTable resultTable = dataSet.Tables["Client"];
            DataRow resultRow;
            foreach (DataRow clientRow in clientTable.Rows)
            {
                resultRow = resultTable.Rows.Find((UInt64)clientRow["ownerId"]);
                // Owners whose files have only "WinNT:FA=" revisions get no row here and keep
                // AppSize at 0.
                resultRow["AppSize"] = (UInt64)clientRow["appSize"];
                resultRow.AcceptChanges();

                if (cancelOperation.WaitOne(0, false))
                {
                    break;
                }
            }
        }

        #region IReportDataSource Members

        // Return result in a DataSet
        public DataSet GetData(System.Threading.ManualResetEvent cancelOperation)
        {
            // Create dataSet object
            DataSet dataSet = new DataSet();

            // Add the client dataTable
            BuildClientDataTable(dataSet, cancelOperation);

            // After cancellation the set can hold fewer client rows, or sizes still at 0. The
            // caller gets no separate signal of that.
            return dataSet;
        }

        #endregion
    }
}
