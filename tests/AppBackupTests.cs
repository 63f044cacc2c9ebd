using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using dratavo.app.connection;
using dratavo.app.ui;
using dratavo.arch.explorer;
using dratavo.apps.enterprise.appbackup;
using dratavo.apps.enterprise.search;
using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;
using dratavo.arch.ui;
using Xunit;

namespace Dratavo.Tests
{
    // The Applications view in the admin console on the stand-in appliance, for this machine's
    // client. Outlook's files are made where the stand-in reads them (<XDG_DATA_HOME>/Microsoft/
    // Outlook, Outlook Express under Identities); a SQL Server backup is stored by the agent
    // connection, as SQL Server's agent would.
    [Collection("Appliance")]
    public class AppBackupTests
    {
        private readonly AdminConsole mConsole;
        private readonly DratavoClientConnection mConn;
        private readonly string mClient;
        private readonly string mDir;

        public AppBackupTests(AdminConsole aConsole)
        {
            mConsole = aConsole;
            mConn = aConsole.Connection;
            mClient = mConn.GetLocalClientName();
            if (!mConn.GetDratavoClients().Contains(mClient))
                mConsole.Run(() => ClientCommand.addClient(), AdminConsole.Enter(mClient));
            mConn.ImpersonateClient(mClient);
            foreach (ApplicationBackupItem app in mConn.GetClientApplications())
                mConn.RemoveClientApplication(app, null);
            mDir = Path.Combine(Path.GetTempPath(), "dratavo-apps-" + Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", mDir);
        }

        private string Pst { get { return Path.Combine(mDir, "Microsoft", "Outlook", "mail.pst"); } }

        private static string Write(string aPath, string aText, int aMinutesAgo)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(aPath));
            File.WriteAllText(aPath, aText);
            File.SetLastWriteTime(aPath, DateTime.Now.AddMinutes(-aMinutesAgo));
            return aPath;
        }

        // Picks the application in AppBackupDialog and adds it.
        private static Func<Form, DialogResult> Pick(string aId)
        {
            return f =>
            {
                ListView list = AdminConsole.Find<ListView>(f, "mAppListView");
                ListViewItem item = list.Items.Cast<ListViewItem>().First(i => ((AppBackupListViewItem)i).getApplication().Id == aId);
                item.Focused = true;
                item.Selected = true;
                AdminConsole.Find<Button>(f, "mAddAppButton").PerformClick();
                return DialogResult.OK;
            };
        }

        // Outlook with mail.pst stored twice ("one", then "one-two").
        private void AddOutlook()
        {
            Write(Pst, "one", 10);
            mConsole.Run(() => AppBackupCommand.addAppBackup(), Pick(ApplicationBackupItem.MSOutlook));
            Write(Pst, "one-two", 5);
            mConn.GetFolder(mClient, Path.GetDirectoryName(Pst));
        }

        private AppNodeCollection Load()
        {
            AppNodeCollection nodes = new AppNodeCollection(mClient);
            mConsole.Run(() => new LoadProgress(nodes).ShowDialog());
            return nodes;
        }

        private ObjectNode Object(AppNodeCollection aNodes, string aAppId)
        {
            return aNodes[aAppId].Owners[mClient].Instances.Cast<InstanceNode>().SelectMany(i => i.ObjectNodes.Cast<ObjectNode>()).First();
        }

        [DllImport("libc")]
        private static extern int setxattr(string aPath, string aName, byte[] aValue, IntPtr aSize, int aFlags);

        // An archive as a server application's agent uploads it: under :\<app>\<instance>\<object>,
        // its backup attributes beside it (the stand-in reads them from user.cdp.attributes).
        private void Archive(string aObjectPath, string aName, string aText, string aAttributes)
        {
            string file = Write(Path.Combine(mDir, "archives", aName), aText, 0);
            byte[] value = Encoding.UTF8.GetBytes(aAttributes);
            Assert.Equal(0, setxattr(file, "user.cdp.attributes", value, (IntPtr)value.Length, 0));
            using (DratavoConnection agent = DratavoConnection.GetDratavoConnection("127.0.0.1", 0, ""))
                agent.ArchiveFile(Path.GetDirectoryName(file), aName, @":\" + aObjectPath, aName, 0, ulong.MaxValue);
            Thread.Sleep(20);
        }

        // A server application protected on this client with one instance and object, whose full
        // backup and a differential on it are on the appliance.
        private ApplicationBackupItem ServerApp(string aAppId, string anInstance, string anObject)
        {
            Archive(aAppId + @"\" + anInstance + @"\" + anObject, "full.bak", "full", "BackupType=D;LLSN=1;RestoreSize=4");
            Archive(aAppId + @"\" + anInstance + @"\" + anObject, "diff.bak", "diff", "BackupType=I;RelativeTo=full;LLSN=2");
            ApplicationBackupItem app = ApplicationBackupItem.getApplicationBackupItem(aAppId);
            BackupObject obj = new BackupObject(new ObjectName(anObject, anObject, anObject), DataBackupType.Full, new ScheduleInterval());
            BackupInstance instance = new BackupInstance(new ObjectName(anInstance, anInstance, anInstance), false, DataBackupType.Full,
                new AuthenticationInfo(AuthenticationType.Trusted, "", "", null), new ScheduleInterval(), new BackupObject[] { obj });
            app.ApplicationData = new ServerBackup(DataBackupType.Full, new ScheduleInterval(), new BackupInstance[] { instance });
            mConn.AddClientApplication(app);
            return app;
        }

        // RestoreObjectDialog: picks the newest backup, to disk or into the application.
        private static Func<Form, DialogResult> Backup(bool aToDisk)
        {
            return f =>
            {
                ListView list = AdminConsole.Find<ListView>(f, "mBackupListView");
                list.Items[0].Selected = true;
                AdminConsole.Find<RadioButton>(f, aToDisk ? "mDiskRadioButton" : "mApplicationRadioButton").Checked = true;
                AdminConsole.Find<Button>(f, "mRestoreButton").PerformClick();
                return DialogResult.OK;
            };
        }

        [Fact]
        public void OutlookAddedWithItsMailFileThenRemoved()
        {
            AddOutlook();
            Assert.Contains(ApplicationBackupItem.MSOutlook, mConn.GetClientApplications().Select(a => a.Id));
            Assert.Equal(2, mConn.GetRevisions(Pst).Length);

            OwnerNode owner = Load()[ApplicationBackupItem.MSOutlook].Owners[mClient];
            mConsole.Run(() => owner.RemoveNode(null, EventArgs.Empty), AdminConsole.Answer(DialogResult.Yes), AdminConsole.Started);
            Assert.DoesNotContain(ApplicationBackupItem.MSOutlook, mConn.GetClientApplications().Select(a => a.Id));
            Assert.Empty(mConn.GetRevisions(Pst));
        }

        [Fact]
        public void ApplicationBackupsBrowsedDownToTheVersions()
        {
            AddOutlook();
            AppNodeCollection nodes = Load();
            TreeView tree = new TreeView();
            tree.Nodes.Add("Client Applications");
            tree.Nodes.Add("Server Applications");
            nodes.FillTree(tree);
            Assert.Equal("Microsoft Outlook", tree.Nodes[0].Nodes[0].Text);
            ObjectNode mail = Object(nodes, ApplicationBackupItem.MSOutlook);
            Assert.Equal(Pst, mail.Path);
            Assert.Equal(new long[] { 3, 7 }, mail.BackupNodes.Cast<BackupNode>().Select(b => b.Size).OrderBy(n => n));
        }

        // The file versions window: the oldest version restored.
        private static DialogResult Oldest(Form f)
        {
            ListView list = AdminConsole.Find<ListView>(f, "mVersionListView");
            ListViewItem oldest = list.Items.Cast<ListViewItem>().OrderBy(i => ((FileVersionItem)i).getRevisionID()).First();
            oldest.Focused = true;
            oldest.Selected = true;
            AdminConsole.Find<Button>(f, "mRestoreButton").PerformClick();
            return DialogResult.OK;
        }

        [Fact]
        public void ApplicationFileRestoredToAVersionAndItsOldVersionsTrimmed()
        {
            AddOutlook();
            ObjectNode mail = Object(Load(), ApplicationBackupItem.MSOutlook);
            string target = Path.Combine(mDir, "restored");
            Directory.CreateDirectory(target);
            mConsole.Run(() => mail.RestoreClientFile(null, EventArgs.Empty), Oldest, AdminConsole.Folder(target), AdminConsole.Started);
            Assert.Equal("one", File.ReadAllText(Path.Combine(target, "mail.pst")));

            mConsole.Run(() => mail.TrimRevisions(null, EventArgs.Empty), AdminConsole.Answer(DialogResult.Yes));
            Assert.Single(mConn.GetRevisions(Pst));
        }

        [Fact]
        public void OutlookExpressStoresRestoredAsOfTheirOlderVersion()
        {
            string store = Path.Combine(mDir, "Identities", "{1}", "Microsoft", "Outlook Express");
            Write(Path.Combine(store, "Inbox.dbx"), "one", 2 * 24 * 60);
            mConsole.Run(() => AppBackupCommand.addAppBackup(), Pick(ApplicationBackupItem.MSOutlookExpress));
            Write(Path.Combine(store, "Inbox.dbx"), "one-two", 5);
            mConn.GetFolder(mClient, store);
            ObjectNode inbox = Object(Load(), ApplicationBackupItem.MSOutlookExpress);   // a restore point a day
            DateTime[] dates = inbox.BackupNodes.Cast<BackupNode>().Select(b => b.BackupDateTime).ToArray();
            string target = Path.Combine(mDir, "restored");
            Directory.CreateDirectory(target);
            mConsole.Run(() => inbox.RestoreClientFolder(null, EventArgs.Empty), f =>
            {
                AdminConsole.Find<ListView>(f, "mVersionListView").Items[Array.IndexOf(dates, dates.Min())].Selected = true;
                AdminConsole.Find<Button>(f, "mRestoreButton").PerformClick();
                return DialogResult.OK;
            }, AdminConsole.Folder(target), AdminConsole.Answer(DialogResult.None));
            Assert.Equal("one", File.ReadAllText(Path.Combine(target, "Inbox.dbx")));
            // the object's pattern takes whole names only
            Assert.False(ObjectNode.NameMatchesPatterns("x.dbx.bak", new[] { "*.dbx" }));
        }

        [Fact]
        public void ServerApplicationsNotOfferedAndNoInstanceToAddWithoutTheServer()
        {
            ServerApp(ApplicationBackupItem.MSSQL, "MSSQLSERVER", "sales");
            OwnerNode owner = Load()[ApplicationBackupItem.MSSQL].Owners[mClient];
            List<string> offered = null;
            mConsole.Run(() => AppBackupCommand.addAppBackup(), f =>
            {
                offered = AdminConsole.Find<ListView>(f, "mAppListView").Items.Cast<AppBackupListViewItem>().Select(i => i.getApplication().Id).ToList();
                return DialogResult.Cancel;
            });
            Assert.Empty(offered.Intersect(new[] { ApplicationBackupItem.MSSQL, ApplicationBackupItem.MSExchange, ApplicationBackupItem.MSADS }));
            int instances = -1;
            mConsole.Run(() => owner.AddServerChildNode(null, EventArgs.Empty), f =>
            {
                instances = AdminConsole.Find<ListView>(f, "mInstanceListView").Items.Count;
                return DialogResult.Cancel;
            });
            Assert.Equal(0, instances);
        }

        [Fact]
        public void ServerApplicationSettingsChangedThenObjectAndInstanceRemoved()
        {
            // a log interval offered only in tester mode is kept as the default, not as 3 hours
            ApplicationBackupItem configured = ServerApp(ApplicationBackupItem.MSSQL, "MSSQLSERVER", "sales");
            ((ServerBackup)configured.ApplicationData).Instances[0].Objects[0].Schedule.LogBackupInterval = 5;
            mConn.AddClientApplication(configured);
            AppNodeCollection nodes = Load();
            OwnerNode owner = nodes[ApplicationBackupItem.MSSQL].Owners[mClient];
            InstanceNode instance = owner.Instances["MSSQLSERVER"];
            // The shared connection left on another agent: each setting is saved as the node's own.
            string other = "agent " + Path.GetRandomFileName();
            mConn.AddClient(other);
            mConn.ImpersonateClient(other);
            mConsole.Run(() => instance.ConfigServerAuth(null, EventArgs.Empty), f =>
            {
                AdminConsole.Find<CheckBox>(f, "mTrustedConnectionCheckBox").Checked = false;
                AdminConsole.Find<TextBox>(f, "mUserNameTextBox").Text = "sa";
                AdminConsole.Find<Button>(f, "mApplyButton").PerformClick();
                return DialogResult.OK;
            });
            mConn.ImpersonateClient(other);
            mConsole.Run(() => Object(nodes, ApplicationBackupItem.MSSQL).SetServerBackupInterval(null, EventArgs.Empty), f =>
            {
                ComboBox full = AdminConsole.Find<ComboBox>(f, "mFullBackupCombo");
                full.SelectedIndex = full.Items.Count - 1;
                AdminConsole.Find<Button>(f, "mSaveButton").PerformClick();
                return DialogResult.OK;
            });
            mConn.ImpersonateClient(other);
            mConsole.Run(() => owner.SetOffsiteBackup(null, EventArgs.Empty), f =>
            {
                AdminConsole.Find<CheckBox>(f, "mCheckBox").Checked = true;
                AdminConsole.Find<Button>(f, "mAcceptButton").PerformClick();
                return DialogResult.OK;
            });
            mConn.ImpersonateClient(mClient);
            ApplicationBackupItem app = mConn.GetClientApplications().First(a => a.Id == ApplicationBackupItem.MSSQL);
            BackupInstance saved = ((ServerBackup)app.ApplicationData).Instances[0];
            Assert.Equal(AuthenticationType.UserNamePassword, saved.Authentication.Type);
            Assert.Equal("sa", saved.Authentication.UserName);
            Assert.NotEqual(0u, saved.Objects[0].Schedule.FullBackupInterval);
            Assert.Equal(0u, saved.Objects[0].Schedule.LogBackupInterval);
            Assert.True(app.IsOffsite);

            // a named account without a name is refused, and Cancel then keeps the settings as they were
            List<string> texts = mConsole.Run(() => instance.ConfigServerAuth(null, EventArgs.Empty), f =>
            {
                AdminConsole.Find<TextBox>(f, "mUserNameTextBox").Text = " ";
                AdminConsole.Find<Button>(f, "mApplyButton").PerformClick();
                return DialogResult.Cancel;
            }, AdminConsole.Answer(DialogResult.OK));
            Assert.Equal("If 'Use Trusted Connection' is not selected, User Name is required.", texts[1]);
            mConn.ImpersonateClient(mClient);

            mConsole.Run(() => Object(nodes, ApplicationBackupItem.MSSQL).RemoveNode(null, EventArgs.Empty), AdminConsole.Answer(DialogResult.Yes));
            Assert.Equal("sa", ((ServerBackup)mConn.GetClientApplications().First(a => a.Id == ApplicationBackupItem.MSSQL).ApplicationData).Instances[0].Authentication.UserName);
            Assert.Empty(((ServerBackup)mConn.GetClientApplications().First(a => a.Id == ApplicationBackupItem.MSSQL).ApplicationData).Instances[0].Objects);
            Assert.Empty(mConn.GetServerBackupObjects(ApplicationBackupItem.MSSQL, "MSSQLSERVER"));
            instance = Load()[ApplicationBackupItem.MSSQL].Owners[mClient].Instances["MSSQLSERVER"];
            mConsole.Run(() => instance.RemoveNode(null, EventArgs.Empty), AdminConsole.Answer(DialogResult.Yes));
            Assert.Empty(((ServerBackup)mConn.GetClientApplications().First(a => a.Id == ApplicationBackupItem.MSSQL).ApplicationData).Instances);
        }

        // Remove Application on Active Directory: SQL Server's instance folder (its object removed)
        // stays under the application root.
        [Fact]
        public void ServerApplicationRemovedWhileAnotherOnesFoldersRemain()
        {
            ServerApp(ApplicationBackupItem.MSSQL, "MSSQLSERVER", "sales");
            ServerApp(ApplicationBackupItem.MSADS, Environment.MachineName, "Windows Active Directory Services");
            AppNodeCollection nodes = Load();
            mConsole.Run(() => Object(nodes, ApplicationBackupItem.MSSQL).RemoveNode(null, EventArgs.Empty), AdminConsole.Answer(DialogResult.Yes));
            OwnerNode owner = nodes[ApplicationBackupItem.MSADS].Owners[mClient];
            mConsole.Run(() => owner.RemoveNode(null, EventArgs.Empty), AdminConsole.Answer(DialogResult.Yes), AdminConsole.Started);
            Assert.Equal(new[] { ApplicationBackupItem.MSSQL }, mConn.GetClientApplications().Select(a => a.Id));
        }

        [Fact]
        public void SqlServerBackupBrowsedRestoredToDiskAndIntoSqlServer()
        {
            ServerApp(ApplicationBackupItem.MSSQL, "MSSQLSERVER", "sales");
            AppNodeCollection nodes = Load();
            ObjectNode sales = Object(nodes, ApplicationBackupItem.MSSQL);
            Assert.Equal("sales", sales.Name);
            Assert.Equal(new[] { DataBackupType.Full, DataBackupType.Differential }, sales.BackupNodes.Cast<BackupNode>().Select(b => b.DataBackupType).OrderBy(t => t).ToArray());

            string target = Path.Combine(mDir, "disk");
            Directory.CreateDirectory(target);
            mConsole.Run(() => sales.RestoreServerNode(null, EventArgs.Empty), Backup(true), AdminConsole.Folder(target), AdminConsole.Started);
            Assert.Equal("full", File.ReadAllText(Path.Combine(target, "MSSQL_MSSQLSERVER_sales_full.bak")));
            Assert.Equal("diff", File.ReadAllText(Path.Combine(target, "MSSQL_MSSQLSERVER_sales_diff_1.bak")));

            // into SQL Server: its data folder is asked of the server, which is not there; the
            // restore ends there (logged), nothing is restored
            List<string> texts = mConsole.Run(() => sales.RestoreServerNode(null, EventArgs.Empty), Backup(false), AdminConsole.Folder(target), AdminConsole.Started);
            Assert.Null(texts[2]);

            // an object on the appliance that the settings do not name is restored by its name
            Archive(ApplicationBackupItem.MSSQL + @"\MSSQLSERVER\crm", "full.bak", "crm", "BackupType=D;LLSN=1;RestoreSize=3");
            ObjectNode crm = Load()[ApplicationBackupItem.MSSQL].Owners[mClient].Instances["MSSQLSERVER"].ObjectNodes.Cast<ObjectNode>().First(o => o.Name == "crm");
            mConsole.Run(() => crm.RestoreServerNode(null, EventArgs.Empty), Backup(true), AdminConsole.Folder(target), AdminConsole.Started);
            Assert.Equal("crm", File.ReadAllText(Path.Combine(target, "MSSQL_MSSQLSERVER_crm_full.bak")));
        }

        [Fact]
        public void ExchangeBackupExtractedToDiskAndNotRestoredIntoExchange()
        {
            ServerApp(ApplicationBackupItem.MSExchange, "MAIL", "First Storage Group");
            ObjectNode group = Object(Load(), ApplicationBackupItem.MSExchange);
            string target = Path.Combine(mDir, "disk");
            Directory.CreateDirectory(target);
            List<string> texts = mConsole.Run(() => group.RestoreServerNode(null, EventArgs.Empty), Backup(true), AdminConsole.Folder(target), AdminConsole.Started);
            Assert.Equal("Extracting Files For Restore", texts[2]);
            Assert.Equal("full", File.ReadAllText(Path.Combine(target, "Backup0001", "MSEXCHANGE_MAIL_First Storage Group_full.bak")));
            Assert.Equal("diff", File.ReadAllText(Path.Combine(target, "Backup0002", "MSEXCHANGE_MAIL_First Storage Group_diff_1.bak")));
            texts = mConsole.Run(() => group.RestoreServerNode(null, EventArgs.Empty), Backup(false), AdminConsole.Folder(target), AdminConsole.Started);
            Assert.Equal("The application is not available for a restore. Restore failed.", texts[2]);
        }

        [Fact]
        public void ActiveDirectoryBackupNotRestoredWithoutTheDirectoryService()
        {
            ServerApp(ApplicationBackupItem.MSADS, Environment.MachineName, "Windows Active Directory Services");
            ObjectNode directory = Object(Load(), ApplicationBackupItem.MSADS);
            string target = Path.Combine(mDir, "temp");
            Directory.CreateDirectory(target);
            List<string> texts = mConsole.Run(() => directory.RestoreServerNode(null, EventArgs.Empty), Backup(false), AdminConsole.Folder(target), AdminConsole.Started);
            Assert.Equal("The application is not available for a restore. Restore failed.", texts[2]);
            Assert.Empty(Directory.GetFileSystemEntries(target));
        }
        // The search window's criteria view for application backups (all agents, as in the admin
        // console) loads the agents' applications, then searches for anApp of this client; returns
        // the results view with the search it was handed.
        private ResultsViewer SearchApps(Func<ResultsViewer, UserControl> aCriteria, string anApp)
        {
            ResultsViewer results = null;
            UserControl criteria = null;
            mConsole.Run(() =>
            {
                results = new ResultsViewer();
                criteria = aCriteria(results);
                criteria.CreateControl();
                criteria.GetType().GetMethod("Activate").Invoke(criteria, null);
            });
            FieldInfo done = criteria.GetType().GetField("_done", BindingFlags.NonPublic | BindingFlags.Instance);
            for (DateTime end = DateTime.Now.AddSeconds(20); !(bool)mConsole.Form.Invoke((Func<bool>)(() => (bool)done.GetValue(criteria))) && DateTime.Now < end; )
                Thread.Sleep(100);
            mConsole.Run(() =>
            {
                foreach (var pick in new[] { Tuple.Create("cbApplication", anApp), Tuple.Create("cbClient", mClient) })
                {
                    ComboBox box = AdminConsole.Find<ComboBox>(criteria, pick.Item1);
                    box.SelectedItem = box.Items.Cast<object>().First(i => i.ToString() == pick.Item2);
                }
                AdminConsole.Find<Button>(criteria, "btnSearch").PerformClick();
            });
            return results;
        }

        private static string[] Found(ResultsViewer aResults)
        {
            return AdminConsole.Find<ListView>(aResults, "lvResults").Items.Cast<ListViewItem>()
                .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text))).ToArray();
        }

        private static ISearchLogic Logic(ResultsViewer aResults)
        {
            return (ISearchLogic)typeof(ResultsViewer).GetField("_searchLogic", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aResults);
        }

        [Fact]
        public void ClientApplicationSearchFindsOutlookAndRestoresAVersion()
        {
            AddOutlook();
            ResultsViewer results = SearchApps(r => new CriteriaViewerClientApp(r), ApplicationBackupItem.MSOutlook);
            Assert.StartsWith(mClient + "|MSOutlook|mail.pst|", Assert.Single(Found(results)));
            Assert.Equal("Agent [" + mClient + "] 1 Object 0.01 KB", AdminConsole.Find<Label>(results, "lblTitle").Text);
            string target = Path.Combine(mDir, "restored");
            Directory.CreateDirectory(target);
            mConsole.Run(() => Logic(results).RestoreFile(results, 0), Oldest, AdminConsole.Folder(target), AdminConsole.Started);
            Assert.Equal("one", File.ReadAllText(Path.Combine(target, "mail.pst")));
        }

        [Fact]
        public void ServerApplicationSearchFindsTheDatabaseAndRestoresItToDisk()
        {
            ServerApp(ApplicationBackupItem.MSSQL, "MSSQLSERVER", "sales");
            // accounts: a full backup and two differentials
            for (int i = 1; i <= 3; i++)
                Archive(ApplicationBackupItem.MSSQL + @"\MSSQLSERVER\accounts", i + ".bak", "a", i == 1 ? "BackupType=D;LLSN=1" : "BackupType=I;RelativeTo=1;LLSN=" + i);
            ResultsViewer results = SearchApps(r => new CriteriaViewerServerApp(r), ApplicationBackupItem.MSSQL);
            string accounts = mClient + "|MSSQL|MSSQLSERVER|accounts|0.00 MB|3", sales = mClient + "|MSSQL|MSSQLSERVER|sales|0.00 MB|2";
            Assert.Equal(new[] { accounts, sales }, Found(results));
            // sorted by Revisions
            mConsole.Run(() => typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(AdminConsole.Find<ListView>(results, "lvResults"), new object[] { new ColumnClickEventArgs(5) }));
            Assert.Equal(new[] { sales, accounts }, Found(results));
            string target = Path.Combine(mDir, "disk");
            Directory.CreateDirectory(target);
            mConsole.Run(() => Logic(results).RestoreFile(results, 1), Backup(true), AdminConsole.Folder(target), AdminConsole.Started);
            Assert.Equal("full", File.ReadAllText(Path.Combine(target, "MSSQL_MSSQLSERVER_sales_full.bak")));
        }
    }
}
