using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using dratavo.app.connection;
using dratavo.app.ui;
using dratavo.apps.enterprise.reporting;
using dratavo.apps.enterprise.search;
using Dratavo.CDPClientCore;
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
            DratavoClientConnection conn = Agent(agent);
            Assert.True(conn.AddFolderBackup(dir));
            Assert.True(conn.AddOffsite(sub));
            File.WriteAllText(Path.Combine(dir, "alpha.txt"), new string('A', 4000));
            File.SetLastWriteTime(Path.Combine(dir, "alpha.txt"), DateTime.Now.AddMinutes(1));
            conn.GetFolder(agent, dir);
            conn.CloseConnection();
            return dir;
        }

        // The agent of this machine, named anAgent for the test, which stores what it backs up.
        private static DratavoClientConnection Agent(string anAgent)
        {
            Environment.SetEnvironmentVariable("DRATAVO_CLIENT_NAME", anAgent);
            DratavoClientConnection conn = DratavoClientConnection.GetConnection("127.0.0.1", 0, "");
            Environment.SetEnvironmentVariable("DRATAVO_CLIENT_NAME", null);
            return conn;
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

        [Fact]
        public void ResultOffersItsVersionsAndLosesTheOldOnes()
        {
            string agent, ext;
            Backup(out agent, out ext);
            FileSearchCriteria c = new FileSearchCriteria();
            c.ClientName = agent;
            c.FileName = "alpha.txt";
            SearchLogicFile logic = Search(c);
            List<int> versions = new List<int>();

            // Restore offers the two versions of the result; the older goes to the folder picked.
            // The restore window starts on its first activation (a window manager's; none here).
            string target = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), agent + "-restored")).FullName;
            List<string> texts = mConsole.Run(() => logic.RestoreFile(mConsole.Form, 0), f => AdminConsole.Versions(f, versions), AdminConsole.Folder(target), AdminConsole.Done, f => DialogResult.OK);
            Assert.Equal(new List<int> { 2 }, versions);
            Assert.Null(texts[3]); // no error message
            Assert.Equal(new string('a', 3000), File.ReadAllText(Path.Combine(target, "alpha.txt")));

            texts = mConsole.Run(() => logic.TrimRevisions(mConsole.Form, 0), f => DialogResult.Yes);
            Assert.StartsWith("Remove old versions for this file?", texts[0]);
            Assert.Equal(1, ((SearchLogicFile.File)Search(c).Results[0]).Revisions);
        }

        // Closes a message box (an error); other windows, such as progress dialogs, close themselves.
        private static DialogResult Message(Form f)
        {
            return f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance) != null ? DialogResult.OK : DialogResult.None;
        }

        [Fact]
        public void AllResultsLoseTheirOldVersions()
        {
            string agent, ext;
            Backup(out agent, out ext);
            FileSearchCriteria c = new FileSearchCriteria();
            c.ClientName = agent;
            c.FolderName = c.FileName = "";
            ResultsViewer viewer = null;
            List<string> texts = mConsole.Run(() =>
            {
                // as CriteriaViewerFile hands a search to its results viewer
                viewer = new ResultsViewer();
                SearchLogicFile logic = new SearchLogicFile(viewer.IconList);
                logic.SetSearchCriteria(c);
                viewer.SetData(logic);
            }, Message);
            Assert.DoesNotContain("An error occurred while searching.", texts);
            // Only alpha.txt has old versions; the progress dialog trims it and closes itself.
            texts = mConsole.Run(() => AdminConsole.Press(AdminConsole.Find<ToolBar>(viewer, "tbResults"), 0), f => DialogResult.Yes);
            Assert.Equal(new List<string> { "Trim Revisions for the following number of files: 1 ?" }, texts);
            Assert.Equal(new long[] { 1, 1, 1 }, Search(c).Results.Cast<SearchLogicFile.File>().Select(f => f.Revisions));
        }

        [Fact]
        public void NothingFoundAndRejectedCriterionGiveTheirMessages()
        {
            FileSearchCriteria c = new FileSearchCriteria();
            c.FileName = Path.GetRandomFileName();
            ResultsViewer viewer = null;
            mConsole.Run(() => { viewer = new ResultsViewer(); viewer.SetData(Search(c)); });
            Assert.Equal("Search returned no results.", AdminConsole.Find<ListView>(viewer, "lvResults").Items[0].Text);

            // The client-application search takes its criterion as a row filter; one naming no
            // column is rejected.
            SearchLogicClientApp apps = new SearchLogicClientApp();
            apps.SetSearchCriteria(new SearchLogicClientApp.ClientAppDataSet(new System.Data.DataTable(), "Owner = 'x'"));
            List<string> texts = mConsole.Run(() => viewer.SetData(apps), f => DialogResult.OK);
            Assert.Equal(new List<string> { "An error occurred while searching." }, texts);
        }

        [Fact]
        public void ReportsBuiltOnTheBackups()
        {
            string agent, ext;
            string dir = Backup(out agent, out ext);
            // big.txt (20000 bytes) changed in its last block: its second version takes 3616 bytes on disk
            string big = Path.Combine(dir, "big.txt");
            DratavoClientConnection conn = Agent(agent);
            File.WriteAllText(big, new string('c', 20000));
            conn.GetFolder(agent, dir);
            File.WriteAllText(big, new string('c', 19999) + "C");
            File.SetLastWriteTime(big, DateTime.Now.AddMinutes(2));
            conn.GetFolder(agent, dir);
            conn.CloseConnection();
            // a policy with no agents
            Policy empty = new Policy(true);
            empty.Name = "policy " + agent;
            mConsole.Connection.AddPolicy(empty, true, null);
            Dictionary<string, string> html = new Dictionary<string, string>();
            foreach (HtmlReportBase report in ReportFunc.GetReportList())
            {
                report.Build(new ManualResetEvent(false));
                Assert.True(report.Successful, report.Code);
                StringWriter text = new StringWriter();
                report.RenderReport(new System.Web.UI.HtmlTextWriter(text));
                html[report.Code] = System.Text.RegularExpressions.Regex.Replace(
                    System.Text.RegularExpressions.Regex.Replace(text.ToString(), "<style.*?</style>|<[^>]*>|&nbsp;", " ",
                    System.Text.RegularExpressions.RegexOptions.Singleline), "\\s+", " ");
            }
            // newest versions 30000 bytes, all versions 36616 on disk; beta 5000; gamma (1000) waits for offsite
            Assert.Contains(agent + " 29.30 KB 35.76 KB 0.00 KB Default Policy", html["CDP-ExecutiveSummary"]);
            Assert.Contains(agent + " 29.30 KB 35.76 KB 0.00 KB Default Policy", html["CDP-AgentSummary"]);
            Assert.Contains(" " + ext + " 4.88 KB 4.88 KB 1 ", html["CDP-DiskSpaceByFileType"]);
            Assert.Matches(agent + " 0.03 MB [0-9.]+% 6 ", html["CDP-DiskSpaceByAgent"]);
            Assert.Contains(empty.Name + " 0 ", html["CDP-PolicySummary"]);
            Assert.Contains(agent + " 0.00 KB 0.98 KB 0.98 KB", html["CDP-OffsiteService"]);
            Assert.Matches("Default Policy [^<]*" + agent, html["CDP-AgentsByPolicy"]);
        }

        [Fact]
        public void ReportShownInTheViewerAndSaved()
        {
            string agent, ext;
            Backup(out agent, out ext);
            string saved = Path.Combine(Path.GetTempPath(), agent + ".htm");
            string name = ReportFunc.GetReportList().Cast<HtmlReportBase>().First(r => r.Code == "CDP-AgentSummary").Name;
            Control viewer = null;
            string shown = null;
            List<string> texts = mConsole.Run(() =>
            {
                AdminConsole.Item(mConsole.Form, "View", "Reports").PerformClick();
                viewer = AdminConsole.Find<ReportViewer>(mConsole.Form, "ReportViewer");
                ListView list = AdminConsole.Find<ListView>(viewer, "lvReports");
                list.Items.Cast<ListViewItem>().First(i => i.Text == name).Selected = true;
                // Enter builds the report (its progress dialog closes itself) and shows it.
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(list, new object[] { new KeyPressEventArgs('\r') });
                shown = Texts(viewer).First(t => t.ReadOnly).Text.Replace('\u00a0', ' ');
            }, Message);
            Assert.DoesNotContain("An error occurred while generating the report.", texts);
            Assert.Contains(agent + "\t9.77 KB\t12.70 KB\t0.00 KB\tDefault Policy", shown);

            // Save: the file name typed in Mono's dialog, then its save button (which closes it).
            mConsole.Run(() => AdminConsole.Press(AdminConsole.Find<ToolBar>(viewer, "tbReport"), 0), f =>
            {
                f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = saved;
                ((Button)f.AcceptButton).PerformClick();
                return DialogResult.None;
            });
            Assert.Equal(File.ReadAllText(Path.Combine(Path.GetTempPath(), "swcdp.htm")), File.ReadAllText(saved));
            Assert.Contains(agent, File.ReadAllText(saved));

            // Browser: the report handed to the web browser
            File.Delete(mConsole.Viewed);
            mConsole.Run(() => AdminConsole.Press(AdminConsole.Find<ToolBar>(viewer, "tbReport"), 1));
            Assert.Contains(agent, File.ReadAllText(mConsole.ViewedFile()));
        }

        private static IEnumerable<TextBox> Texts(Control aControl)
        {
            return aControl.Controls.Cast<Control>().SelectMany(c => (c is TextBox ? new[] { (TextBox)c } : new TextBox[0]).Concat(Texts(c)));
        }
    }
}
