using System;
using System.Data;
using System.IO;
using System.Linq;
using Dratavo.CDPClientCore;
using Xunit;

namespace Dratavo.Tests
{
    // Dratavo.CDPClientCore's DratavoConnection against the stand-in appliance (DRATAVO_DB, a real
    // PostgreSQL database) logged in as the admin; names are unique per test so runs can share the database.
    public class ApplianceConnectionTests : IDisposable
    {
        private readonly DratavoConnection mAdmin;

        public ApplianceConnectionTests()
        {
            Environment.SetEnvironmentVariable("DRATAVO_DB", "dbname=dratavo_test");
            if (Environment.GetEnvironmentVariable("DRATAVO_DATA") == null)
                Environment.SetEnvironmentVariable("DRATAVO_DATA", Path.Combine(Path.GetTempPath(), "dratavo-appl-" + Path.GetRandomFileName()));
            mAdmin = DratavoConnection.GetDratavoConnection("127.0.0.1", 0, "admin", "admin", "");
        }

        public void Dispose()
        {
            mAdmin.Close();
        }

        private static string Unique(string prefix)
        {
            return prefix + Path.GetRandomFileName().Substring(0, 8);
        }

        [Fact]
        public void WrongPasswordAndOutsideAddressGiveTheirStatus()
        {
            NetworkServerStatus status;
            string message;
            Assert.Null(DratavoConnection.GetDratavoConnection("127.0.0.1", 0, "admin", "wrong", "", out status, out message));
            Assert.Equal(NetworkServerStatus.ServiceAuthenticationError, status);
            Assert.Null(DratavoConnection.GetDratavoConnection("192.0.2.1", 0, "admin", "admin", "", out status, out message));
            Assert.Equal(NetworkServerStatus.HostUnreachable, status);
        }

        [Fact]
        public void ReportQueryReadsStoredRows()
        {
            string client = Unique("rep");
            mAdmin.AddClient(client);
            // ClientSummaryData's client query (dratavo reporting)
            string sql =
                "select o.ownerId, o.name as clientName, p.name as policyName " +
                "from owner o " +
                "left outer join policy p on p.policyId = coalesce(o.policyId, (select min(policyId) from policy where isDefault = true)) " +
                "order by o.name ";
            DataTable t = mAdmin.GetRecordSet(sql, "result", new DataTable("result"));
            DataRow row = t.Rows.Cast<DataRow>().Single(r => (string)r["clientName"] == client);
            Assert.True((UInt64)row["ownerId"] > 0);
            Assert.Equal(mAdmin.GetDefaultPolicy().Name, (string)row["policyName"]);
            mAdmin.DeleteClient(client);

            DratavoException ex = Assert.Throws<DratavoException>(() => mAdmin.GetRecordSet("delete from owner", "", null));
            Assert.Equal(DratavoErrorCode.ERR_SQL_CMD_EXECUTE_FAILED, ex.ErrorCode);
            // The native error block gives the exception its class and message too.
            Assert.StartsWith("std::logic_error.dratavo_error", ex.Class);
            Assert.Contains("read-only", ex.Message);
        }

        [Fact]
        public void RegistrationIsRefused()
        {
            Assert.False(mAdmin.IsRegistered());
            ServerInfo info = mAdmin.GetServerInfo();
            info.LicenseKey = info.LicenseKey + "-X";
            DratavoException ex = Assert.Throws<DratavoException>(() => mAdmin.UpdateServerInfo(info));
            Assert.Equal(DratavoErrorCode.ERR_LICENSE_INVALID, ex.ErrorCode);
            Assert.False(mAdmin.IsRegistered());
        }
    }
}
