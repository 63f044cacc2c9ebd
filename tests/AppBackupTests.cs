using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using dratavo.app.connection;
using dratavo.app.ui;
using dratavo.arch.explorer;
using dratavo.apps.enterprise.appbackup;
using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;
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

        // A folder picker (Mono's dialog form) answered with aPath.
        private static Func<Form, DialogResult> Folder(string aPath)
        {
            return f =>
            {
                object dialog = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                typeof(FolderBrowserDialog).GetField("selectedPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, aPath);
                return DialogResult.OK;
            };
        }

        // A DialogController window starts its work when first activated (here without a window
        // manager, so the activation is raised as one would) and closes itself when done.
        private static DialogResult Started(Form aForm)
        {
            typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(aForm, new object[] { EventArgs.Empty });
            return DialogResult.None;
        }

        private static Func<Form, DialogResult> Answer(DialogResult aResult)
        {
            return f => aResult;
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

        [Fact]
        public void OutlookAddedWithItsMailFileThenRemoved()
        {
            AddOutlook();
            Assert.Contains(ApplicationBackupItem.MSOutlook, mConn.GetClientApplications().Select(a => a.Id));
            Assert.Equal(2, mConn.GetRevisions(Pst).Length);

            OwnerNode owner = Load()[ApplicationBackupItem.MSOutlook].Owners[mClient];
            mConsole.Run(() => owner.RemoveNode(null, EventArgs.Empty), Answer(DialogResult.Yes), Started);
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

        [Fact]
        public void ApplicationFileRestoredToAVersionAndItsOldVersionsTrimmed()
        {
            AddOutlook();
            ObjectNode mail = Object(Load(), ApplicationBackupItem.MSOutlook);
            string target = Path.Combine(mDir, "restored");
            Directory.CreateDirectory(target);
            mConsole.Run(() => mail.RestoreClientFile(null, EventArgs.Empty), f =>
            {
                ListView list = AdminConsole.Find<ListView>(f, "mVersionListView");
                ListViewItem oldest = list.Items.Cast<ListViewItem>().OrderBy(i => ((FileVersionItem)i).getRevisionID()).First();
                oldest.Focused = true;
                oldest.Selected = true;
                AdminConsole.Find<Button>(f, "mRestoreButton").PerformClick();
                return DialogResult.OK;
            }, Folder(target), Started);
            Assert.Equal("one", File.ReadAllText(Path.Combine(target, "mail.pst")));

            mConsole.Run(() => mail.TrimRevisions(null, EventArgs.Empty), Answer(DialogResult.Yes));
            Assert.Single(mConn.GetRevisions(Pst));
        }
    }
}
