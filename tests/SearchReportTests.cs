using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using dratavo.app.connection;
using dratavo.app.ui;
using dratavo.apps.enterprise.reporting;
using dratavo.apps.enterprise.search;
using Xunit;

namespace Dratavo.Tests
{
    // Search and reports of the admin console on backups made by an agent of this machine.
    [Collection("Appliance")]
    public class SearchReportTests
    {
        private readonly AdminConsole mConsole;

        public SearchReportTests(AdminConsole aConsole)
        {
            mConsole = aConsole;
        }

        // A new agent backs up a new folder: alpha.txt (3000 bytes, then 4000: two versions),
        // beta.<ext> (5000) and, in the offsite folder sub, gamma.txt (1000, modified in 2020).
        private static string Backup(out string agent, out string ext)
        {
            agent = "srch" + Path.GetRandomFileName().Substring(0, 8);
            ext = agent.Substring(4);
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), agent)).FullName;
            string sub = Directory.CreateDirectory(Path.Combine(dir, "sub")).FullName;
            File.WriteAllText(Path.Combine(dir, "alpha.txt"), new string('a', 3000));
            File.WriteAllText(Path.Combine(dir, "beta." + ext), new string('b', 5000));
            File.WriteAllText(Path.Combine(sub, "gamma.txt"), new string('g', 1000));
            File.SetLastWriteTime(Path.Combine(sub, "gamma.txt"), new DateTime(2020, 1, 1));
            // The agent of this machine, named for the test, stores what it backs up.
            Environment.SetEnvironmentVariable("DRATAVO_CLIENT_NAME", agent);
            DratavoClientConnection conn = DratavoClientConnection.GetConnection("127.0.0.1", 0, "");
            Environment.SetEnvironmentVariable("DRATAVO_CLIENT_NAME", null);
            Assert.True(conn.AddFolderBackup(dir));
            Assert.True(conn.AddOffsite(sub));
            File.WriteAllText(Path.Combine(dir, "alpha.txt"), new string('A', 4000));
            File.SetLastWriteTime(Path.Combine(dir, "alpha.txt"), DateTime.Now.AddMinutes(1));
            conn.GetFolder(agent, dir);
            conn.CloseConnection();
            return dir;
        }

        private static SearchLogicFile Search(FileSearchCriteria c)
        {
            if (c.FolderName == null) c.FolderName = "";
            if (c.FileName == null) c.FileName = "";
            SearchLogicFile logic = new SearchLogicFile(null);
            logic.SetSearchCriteria(c);
            logic.Clear();
            logic.Search(new ManualResetEvent(false));
            return logic;
        }

        private static string Names(SearchLogicFile logic)
        {
            return string.Join(",", logic.Results.Cast<SearchLogicFile.File>().Select(f => f.Name).OrderBy(n => n));
        }

        [Fact]
        public void FilesFoundByEachCriterion()
        {
            string agent, ext;
            string dir = Backup(out agent, out ext);
            FileSearchCriteria c = new FileSearchCriteria();
            c.ClientName = agent;
            SearchLogicFile all = Search(c);
            Assert.Equal("alpha.txt,beta." + ext + ",gamma.txt", Names(all));
            SearchLogicFile.File alpha = all.Results.Cast<SearchLogicFile.File>().First(f => f.Name == "alpha.txt");
            Assert.Equal(dir, alpha.Path.Replace("//", "/"));
            Assert.Equal(4000, alpha.FileSize);
            Assert.Equal(10000, all.TotalSize);

            c.FolderName = Path.Combine(dir, "sub");
            Assert.Equal("gamma.txt", Names(Search(c)));
            c.FolderName = "";
            c.FileName = "*." + ext;
            Assert.Equal("beta." + ext, Names(Search(c)));
            c.FileName = "LPH";
            Assert.Equal("alpha.txt", Names(Search(c)));
            c.FileName = "";
            c.ModifiedSpec = RangeSpecification.LessThan;
            c.Modified1 = new DateTime(2021, 1, 1);
            Assert.Equal("gamma.txt", Names(Search(c)));
            c.ModifiedSpec = RangeSpecification.NotSpecified;
            c.FileSizeSpec = RangeSpecification.Between;
            c.FileSize1 = 2000;
            c.FileSize2 = 4500;
            Assert.Equal("alpha.txt", Names(Search(c)));
            c.FileSizeSpec = RangeSpecification.NotSpecified;
            c.VersionsSpec = RangeSpecification.GreaterThan;
            c.Versions1 = 2;
            Assert.Equal("alpha.txt", Names(Search(c)));
            c.VersionsSpec = RangeSpecification.NotSpecified;
            c.PendingOffsite = TriValue.Yes;
            Assert.Equal("gamma.txt", Names(Search(c)));
            c.PendingOffsite = TriValue.Off;
            c.ExistsOffsite = TriValue.Yes;
            Assert.Equal("", Names(Search(c)));
        }
    }
}
