using System;
using System.Data;
using System.IO;
using System.Linq;
using Dratavo.CDPClientCore;
using Xunit;

namespace Dratavo.Tests
{
    // 001's DratavoConnection against the stand-in appliance (DRATAVO_DB, a real PostgreSQL
    // database) logged in as the admin; names are unique per test so runs can share the database.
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
        public void ConnectReadsTheConnectionData()
        {
            Assert.Equal("127.0.0.1", mAdmin.Server);
            Assert.NotEqual("", mAdmin.Id);
            Assert.Equal(mAdmin.GetServerInfo().Description, mAdmin.Description);
            Assert.Equal(DratavoConnectionState.Open, mAdmin.GetConnectionState());
            Assert.Equal(2, mAdmin.GetServerVersion().Major);
            Assert.NotEqual("", mAdmin.GetClientName());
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
        public void AgentIsAddedRenamedListedAndDeleted()
        {
            using (DratavoConnection agent = DratavoConnection.GetDratavoConnection("127.0.0.1", 0, ""))
            {
                Assert.Contains(mAdmin.GetClients(), c => c.Name == agent.GetLocalClientName());
            }
            string name = Unique("agt");
            mAdmin.AddClient(name);
            Assert.Throws<DratavoException>(() => mAdmin.AddClient(name.ToUpper()));
            mAdmin.RenameClient(name, name + "x");
            Assert.True(mAdmin.ImpersonateClient(name + "x"));
            Assert.Equal(name + "x", mAdmin.GetClientName());
            mAdmin.DeleteClient(name + "x");
            Assert.DoesNotContain(mAdmin.GetClients(), c => c.Name.StartsWith(name));
            mAdmin.DeleteClient(name + "x");   // one that is gone is deleted already (the tester deletes before it adds)
        }

        [Fact]
        public void PolicyIsAddedUpdatedAssignedAndDeleted()
        {
            string name = Unique("pol"), client = Unique("cli");
            Policy p = new Policy();
            p.Name = name;
            p.Roots = new BackupItem[] { new BackupItem("", "/srv/data", "*", 0, BackupType.FolderTree, false, true, 0, "") };
            p.Roots[0].IsOffsite = true;
            mAdmin.AddPolicy(p);
            Policy stored = mAdmin.GetPolicy(name);
            Assert.True(stored.Roots[0].IsOffsite);
            Assert.Equal(stored.Id, stored.Roots[0].PolicyId);

            stored.RevisionLimit = 7;
            mAdmin.AddPolicy(stored);
            Assert.Equal(7, mAdmin.GetPolicy(stored.Id).RevisionLimit);
            Assert.Single(mAdmin.GetPolicies(), x => x.Name == name);

            mAdmin.AddClient(client);
            mAdmin.UpdateClientPolicy(client, name);
            Assert.Equal(name, mAdmin.GetClients().First(c => c.Name == client).PolicyName);
            mAdmin.ImpersonateClient(client);
            Assert.Contains(mAdmin.GetClientBackupPolicy().AppBackupItems.SelectMany(g => g.BackupItems),
                b => b.FolderPathName == "/srv/data" && b.PolicyId == stored.Id);

            Assert.Throws<DratavoException>(() => mAdmin.DeletePolicy(mAdmin.GetDefaultPolicy().Name));
            mAdmin.DeletePolicy(name);
            Assert.Null(mAdmin.GetPolicy(name));
            Assert.Equal("", mAdmin.GetClients().First(c => c.Name == client).PolicyName);
            Assert.True(mAdmin.GetClientPolicy().IsDefault);
            mAdmin.DeleteClient(client);
        }

        [Fact]
        public void MailSettingsRoundTripAndAreChecked()
        {
            mAdmin.SetMailConfiguration("ops@example.org", "appliance@example.org", "example.org", "localhost", "u", "pw");
            EMailSettings m = mAdmin.GetMailConfiguration();
            Assert.Equal("ops@example.org", m.ToEmail);
            Assert.Equal("localhost", m.MailServer);
            Assert.Equal("pw", m.Password);
            mAdmin.TestMailConfiguration();

            mAdmin.SetMailConfiguration("nobody", "appliance@example.org", "example.org", "localhost", "", "");
            Assert.Throws<DratavoException>(() => mAdmin.TestMailConfiguration());
        }

        [Fact]
        public void ReportQueryReadsStoredRows()
        {
            string client = Unique("rep");
            mAdmin.AddClient(client);
            // ClientSummaryData's client query (002 reporting)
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
