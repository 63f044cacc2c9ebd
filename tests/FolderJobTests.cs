using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.app.ui;
using dratavo.arch.explorer;
using Dratavo.CDPClientCore;
using Xunit;

namespace Dratavo.Tests
{
    // The client window's Folders view and status page on the stand-in appliance (DRATAVO_DB),
    // behind the registration check: the connection is handed to AppMonitor as
    // DratavoConnectionManager does for a registered appliance. The window keeps its state in
    // statics (as the admin console of the other tests does), so it runs in an application domain
    // of its own; each test runs one static job there.
    public class ClientWindow : IDisposable
    {
        private readonly AppDomain mDomain;
        private readonly FolderJobTests.Remote mRemote;

        public ClientWindow()
        {
            mDomain = AppDomain.CreateDomain("client", null, AppDomain.CurrentDomain.SetupInformation);
            mRemote = (FolderJobTests.Remote)mDomain.CreateInstanceAndUnwrap(typeof(FolderJobTests).Assembly.FullName, typeof(FolderJobTests.Remote).FullName);
        }

        public void Run(string aJob)
        {
            string error = mRemote.Run(aJob);
            if (error != null)
                throw new Xunit.Sdk.XunitException(error);
        }

        public void Dispose()
        {
            mRemote.Stop();
            AppDomain.Unload(mDomain);
        }
    }

    public class FolderJobTests : IClassFixture<ClientWindow>
    {
        private readonly ClientWindow mWindow;

        public FolderJobTests(ClientWindow aWindow)
        {
            mWindow = aWindow;
        }

        public class Remote : MarshalByRefObject
        {
            public Remote()
            {
                Environment.SetEnvironmentVariable("DRATAVO_DB", "dbname=dratavo_test");
                sThread = AdminConsole.Start(delegate ()
                {
                    sConn = DratavoClientConnection.GetConnection("127.0.0.1", 0, "");
                    DratavoConnectionManager.Server = "127.0.0.1";
                    typeof(DratavoConnectionManager).GetField("Connection", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, sConn);
                    ClientForm form = new ClientForm();
                    sForm = form;
                    form.run();
                    AppMonitor.getInstance().connectedEvent(DratavoConnectionManager.CONNECTED, sConn);
                    return form;
                });
            }

            public string Run(string aJob)
            {
                sDir = Path.Combine(Path.GetTempPath(), "dratavo-folders-" + Path.GetRandomFileName());
                Directory.CreateDirectory(Path.Combine(sDir, "src", "sub"));
                File.WriteAllText(Path.Combine(sDir, "src", "a.txt"), "one");
                File.WriteAllText(Path.Combine(sDir, "src", "sub", "b.txt"), "bee");
                try
                {
                    typeof(FolderJobTests).GetMethod(aJob, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                    return null;
                }
                catch (TargetInvocationException e)
                {
                    return e.InnerException.ToString();
                }
                finally
                {
                    sConn.RemoveFolderBackup(Src, null);
                    Directory.Delete(sDir, true);
                }
            }

            public void Stop()
            {
                DratavoConnectionManager.Shutdown();
                sForm.Invoke((MethodInvoker)delegate { Application.ExitThread(); });
                // The domain is unloaded next: a UI thread still running then is aborted mid-paint
                // and Mono crashes.
                sThread.Join();
            }
        }

        private static Form sForm;
        private static Thread sThread;
        private static DratavoClientConnection sConn;
        private static string sDir;

        private static string Src { get { return Path.Combine(sDir, "src"); } }

        // Clicks the named button of a window that stays open (once, after this answer), so that
        // the windows it opens are answered in turn.
        private static DialogResult ClickOnce(Form f, string aButton, ref bool aClicked)
        {
            if (!aClicked)
                f.BeginInvoke((MethodInvoker)delegate { ((Button)f.Controls.Find(aButton, true)[0]).PerformClick(); });
            aClicked = true;
            return DialogResult.None;
        }

        // The text of the named control on show, once it satisfies aDone (or after 20 s).
        private static string Text(string aName, Func<string, bool> aDone)
        {
            string text = null;
            for (DateTime end = DateTime.Now.AddSeconds(20); ; Thread.Sleep(200))
            {
                sForm.Invoke((MethodInvoker)delegate
                {
                    Control found = sForm.Controls.Find(aName, true).FirstOrDefault(c => c.Visible);
                    text = found != null ? found.Text : null;
                });
                if (aDone(text ?? "") || DateTime.Now > end)
                    return text;
            }
        }

        // The names in the explorer list shown, once aDone holds for them (or after 20 s).
        private static string[] List(Func<string[], bool> aDone, int aSeconds = 20)
        {
            string[] names = null;
            for (DateTime end = DateTime.Now.AddSeconds(aSeconds); ; Thread.Sleep(200))
            {
                sForm.Invoke((MethodInvoker)delegate
                {
                    ListView list = sForm.Controls.Find("mExplorerListView", true).Cast<ListView>().First(l => l.Visible);
                    names = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                });
                if (aDone(names) || DateTime.Now > end)
                    return names;
            }
        }

        private static void Menu(string aMenu, string anItem)
        {
            sForm.Invoke((MethodInvoker)delegate { AdminConsole.Item(sForm, aMenu, anItem).PerformClick(); });
        }

        // Selects anItem in the list shown (null: none) and, with aCommand, clicks that command
        // of the detail panel (the list's context menu holds the same), answering its windows.
        // Both run in one call on the UI thread, so that no refresh of the list comes between.
        private static List<string> Command(string anItem, string aCommand, params Func<Form, DialogResult>[] answers)
        {
            List(n => anItem == null || n.Contains(anItem));
            return AdminConsole.Run(sForm, () =>
            {
                ListView list = sForm.Controls.Find("mExplorerListView", true).Cast<ListView>().First(l => l.Visible);
                list.SelectedItems.Clear();
                foreach (ListViewItem i in list.Items)
                    i.Selected = i.Focused = i.Text == anItem;
                if (aCommand != null)
                    ExplorerView.mViewer.getContextMenu().MenuItems.Cast<MenuItem>().First(m => m.Text == aCommand).PerformClick();
            }, answers);
        }

        // Browses into anItem of the list shown, as Enter does.
        // A refresh of the list (the appliance's change messages) can drop the selection before
        // the key comes: then it is pressed again.
        private static void Open(string anItem)
        {
            for (int i = 0; i < 5; i++)
            {
                Command(anItem, null);
                sForm.Invoke((MethodInvoker)delegate
                {
                    ListView list = sForm.Controls.Find("mExplorerListView", true).Cast<ListView>().First(l => l.Visible);
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { new KeyEventArgs(Keys.Return) });
                });
                if (!List(n => !n.Contains(anItem), 3).Contains(anItem))
                    return;
            }
        }

        private static void Folders()
        {
            Menu("View", "Folders");
            AdminConsole.Run(sForm, () => FolderBackupCommand.addNewDirectory(), AdminConsole.Folder(Src));
        }

        // After connecting, View > Shares (hidden by the designer) and Tools > Restore Agent
        // (offered with /RestoreAgent only) stay hidden as the other items show.
        [Fact]
        public void MenusShowOnlyTheItemsOffered()
        {
            mWindow.Run(nameof(Menus));
        }

        private static void Menus()
        {
            sForm.Invoke((MethodInvoker)delegate
            {
                Assert.True(AdminConsole.Item(sForm, "View", "Folders").Visible);
                Assert.False(AdminConsole.Item(sForm, "View", "Shares").Visible);
                Assert.False(AdminConsole.Item(sForm, "Tools", "Restore Agent").Visible);
            });
        }

        [Fact]
        public void StatusPageShowsCountsDiskPolicyStateAndLog()
        {
            mWindow.Run(nameof(StatusPage));
        }

        private static void StatusPage()
        {
            Folders();
            Menu("View", "Status");
            Assert.Equal("Default Policy", Text("mPolicyNameLabel", t => t.Length > 0));
            Assert.Equal("Normal", Text("mAgentStateLabel", t => t.Length > 0));
            Assert.EndsWith(" MB", Text("mDiskUsedLabel", t => t.Length > 0));
            Assert.EndsWith(" MB", Text("mDiskAvailableLabel", t => t.Length > 0));
            // The appliance is asked every 15 s: the count shows the folder's files from the next answer on.
            Assert.NotEqual("0", Text("mFileCountLabel", t => t.Length > 0 && t != "0"));
            sForm.Invoke((MethodInvoker)delegate
            {
                StatusBar bar = (StatusBar)sForm.Controls.Find("mStatusBarRight", true)[0];
                Assert.StartsWith("Files ", bar.Panels[2].Text);
            });
        }

        [Fact]
        public void AddFolderAndCommonFolder()
        {
            mWindow.Run(nameof(AddFolders));
        }

        private static void AddFolders()
        {
            Menu("View", "Folders");
            List<string> texts = Command(null, "Add Folder", AdminConsole.Folder("/"), AdminConsole.Answer(DialogResult.OK), AdminConsole.Answer(DialogResult.Cancel));
            Assert.Equal("Root drive letters cannot be selected. Please choose a folder within this drive.", texts[1]);
            Command(null, "Add Folder", AdminConsole.Folder(Src));
            Assert.Contains(Src, List(n => n.Contains(Src)));
            // Favorites is the folder of that name in the home folder (made here if missing).
            string favorites = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Favorites");
            bool made = !Directory.Exists(favorites);
            Directory.CreateDirectory(favorites);
            try
            {
                Command(null, "Add Common Folder", f =>
                {
                    ListView l = (ListView)f.Controls.Find("mAppListView", true)[0];
                    ListViewItem item = l.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text.Contains(favorites));
                    if (item == null)
                        return DialogResult.Cancel;
                    item.Selected = item.Focused = true;
                    return DialogResult.OK;
                });
                Assert.Contains(favorites, List(n => n.Contains(favorites)));
            }
            finally
            {
                sConn.RemoveFolderBackup(favorites, null);
                if (made)
                    Directory.Delete(favorites);
            }
        }

        // The agent's policy reaches its client window: the policy's common folder (Favorites) is
        // shown and backed up, but for the files of a filtered extension.
        [Fact]
        public void PolicyCommonFolderAndFiltersReachTheAgent()
        {
            mWindow.Run(nameof(PolicyFolders));
        }

        private static void PolicyFolders()
        {
            string favorites = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Favorites");
            bool made = !Directory.Exists(favorites);
            Directory.CreateDirectory(favorites);
            string[] files = { Path.Combine(favorites, "kept.url"), Path.Combine(favorites, "left.bak") };
            foreach (string f in files)
                File.WriteAllText(f, "x");
            Policy policy = new Policy(true);
            policy.Name = "policy " + Path.GetRandomFileName();
            policy.BackupExclusionFilter = "bak;tmp";
            policy.Applications = new[] { ApplicationBackupItem.getApplicationBackupItem(ApplicationBackupItem.WindowsFavorites) };
            sConn.AddPolicy(policy, true, null);
            try
            {
                sConn.UpdateClientPolicy(sConn.GetClientName(), policy.Name, true, null);
                Menu("View", "Folders");
                Assert.Contains(favorites, List(n => n.Contains(favorites)));
                Open(favorites);
                Assert.Equal(new[] { "kept" }, List(n => n.Length > 0));
            }
            finally
            {
                sConn.UpdateClientPolicy(sConn.GetClientName(), "", true, null);
                sConn.DeletePolicy(policy.Name, true, null);
                foreach (string f in files)
                    File.Delete(f);
                if (made)
                    Directory.Delete(favorites);
            }
        }

        [Fact]
        public void FileVersionsRestoreAndDeletedFile()
        {
            mWindow.Run(nameof(FileVersions));
        }

        private static void FileVersions()
        {
            Folders();
            Open(Src);
            Assert.Equal(new[] { "a", "sub" }, List(n => n.Length == 2).OrderBy(n => n));
            string a = Path.Combine(Src, "a.txt"), target = Path.Combine(sDir, "out");
            File.WriteAllText(a, "one-two");
            sConn.GetFiles(sConn.GetClientName(), Src);
            List<int> versions = new List<int>();
            Func<Form, DialogResult> oldest = f => AdminConsole.Versions(f, versions);
            Command("a", "Restore File Version", oldest, AdminConsole.Folder(target), AdminConsole.Started);
            Assert.Equal(new List<int> { 2 }, versions);
            Assert.Equal("one", File.ReadAllText(Path.Combine(target, "a.txt")));

            // a cancel on the start notice leaves the file at the target as it was
            File.WriteAllText(Path.Combine(target, "a.txt"), "mine");
            FileRestoreContext context = sConn.GetFileRestoreContext(sConn.GetClientName(), a, 0, target);
            context.onProgress += info => info.FileSize == ulong.MaxValue;
            Assert.True(context.restore());
            Assert.Equal("mine", File.ReadAllText(Path.Combine(target, "a.txt")));

            File.Delete(a);
            Command("a", "Restore Deleted File", AdminConsole.Started);
            Assert.Equal("one-two", File.ReadAllText(a));
        }

        [Fact]
        public void OffsiteMarkAndUnmark()
        {
            mWindow.Run(nameof(Offsite));
        }

        private static void Offsite()
        {
            Folders();
            foreach (bool mark in new[] { true, false })
            {
                Command(Src, "Backup Offsite", f =>
                {
                    ((CheckBox)f.Controls.Find("mCheckBox", true)[0]).Checked = mark;
                    ((Button)f.Controls.Find("mAcceptButton", true)[0]).PerformClick();
                    return DialogResult.None;
                });
                Assert.Equal(mark, sConn.IsFolderOffsite(Src));
            }
        }

        [Fact]
        public void RemoveFolderFromBackup()
        {
            mWindow.Run(nameof(Remove));
        }

        private static void Remove()
        {
            Folders();
            Command(Src, "Remove Folder", AdminConsole.Answer(DialogResult.Yes), AdminConsole.Started);
            Assert.DoesNotContain(Src, List(n => !n.Contains(Src)));
        }

        [Fact]
        public void FolderPropertiesCountFilesAndFolders()
        {
            mWindow.Run(nameof(Properties));
        }

        private static void Properties()
        {
            Folders();
            Command(Src, "Properties");
            string counts = null;
            sForm.Invoke((MethodInvoker)delegate
            {
                Form f = Application.OpenForms.OfType<FolderPropertyProgress>().Last();
                counts = f.Controls.Find("mCounts", true)[0].Text;
                f.Close();
            });
            Assert.Contains("2", counts);
        }

        // Old versions removed for one file, one folder and all folders; then deleted items.
        [Fact]
        public void RemoveOldVersionsAndDeletedItems()
        {
            mWindow.Run(nameof(Trim));
        }

        private static int Versions(string aPath)
        {
            File.AppendAllText(aPath, "+");
            sConn.GetFiles(sConn.GetClientName(), Src);
            return FolderBackupCommand.getRevisions(sConn.GetClientName(), aPath).Length;
        }

        private static void Trim()
        {
            Folders();
            string a = Path.Combine(Src, "a.txt");
            Assert.Equal(2, Versions(a));
            Command(null, "Remove Old Versions", AdminConsole.Answer(DialogResult.Yes));
            Assert.Equal(2, Versions(a));
            Command(Src, "Remove Old Versions", AdminConsole.Answer(DialogResult.Yes));
            Assert.Equal(2, Versions(a));
            Open(Src);
            Command("a", "Remove Old Versions", AdminConsole.Answer(DialogResult.Yes));
            Assert.Single(FolderBackupCommand.getRevisions(sConn.GetClientName(), a));
            File.Delete(a);
            sConn.GetFiles(sConn.GetClientName(), Src);
            Menu("View", "Folders");
            Command(Src, "Remove Deleted Items", AdminConsole.Answer(DialogResult.Yes), AdminConsole.Started);
            Assert.Empty(FolderBackupCommand.getRevisions(sConn.GetClientName(), a));
        }

        // A deleted subfolder restored in place.
        [Fact]
        public void RestoreDeletedFolderInPlace()
        {
            mWindow.Run(nameof(RestoreFolder));
        }

        private static void RestoreFolder()
        {
            Folders();
            Directory.Delete(Path.Combine(Src, "sub"), true);
            Open(Src);
            Command("sub", "Restore Deleted Folder", AdminConsole.Started);
            Assert.Equal("bee", File.ReadAllText(Path.Combine(Src, "sub", "b.txt")));

            // a file whose place is taken by a folder fails, and its message shows
            Directory.Delete(Path.Combine(Src, "sub"), true);
            Directory.CreateDirectory(Path.Combine(Src, "sub", "b.txt"));
            List<string> texts = Command("sub", "Restore Deleted Folder", AdminConsole.Started);
            Assert.Equal("Either drive is read-only or you don't have permission to write data. Restore failed", texts[0]);
        }
        // A folder saved to another location with all versions of its files.
        [Fact]
        public void SaveFolderToLocationWithAllVersions()
        {
            mWindow.Run(nameof(SaveToLocation));
        }

        private static void SaveToLocation()
        {
            Folders();
            File.WriteAllText(Path.Combine(Src, "a.txt"), "one-two");
            sConn.GetFiles(sConn.GetClientName(), Src);
            string target = SaveTo(true, AdminConsole.Started);
            // The older version of a.txt is saved beside it, named with its time.
            string[] saved = Directory.GetFiles(Path.Combine(target, "src"), "a_*.txt");
            Assert.Equal("one", File.ReadAllText(Assert.Single(saved)));
            Assert.Equal("one-two", File.ReadAllText(Path.Combine(target, "src", "a.txt")));
            Assert.Equal("bee", File.ReadAllText(Path.Combine(target, "src", "sub", "b.txt")));
        }

        // A backed-up folder that holds no stored files: the restore window ends.
        [Fact]
        public void SaveEmptyFolderToLocation()
        {
            mWindow.Run(nameof(SaveEmptyToLocation));
        }

        private static void SaveEmptyToLocation()
        {
            Directory.Delete(Src, true);
            Directory.CreateDirectory(Src);
            Folders();
            // A restore window still open after 20 s is closed, and the test fails.
            DateTime end = DateTime.Now.AddSeconds(20);
            bool closed = false;
            SaveTo(false, f =>
            {
                if (DateTime.Now < end)
                    return AdminConsole.Started(f);
                closed = true;
                return DialogResult.Cancel;
            });
            Assert.False(closed);
        }

        // Save To Location of Src (with all versions or not) into a new folder, which it returns;
        // the windows after the dialog go to anAfter.
        private static string SaveTo(bool anAllVersions, Func<Form, DialogResult> anAfter)
        {
            string target = Path.Combine(sDir, "out");
            Directory.CreateDirectory(target);
            // Browse is clicked once the dialog shows; the folder picker it opens gets the target.
            bool browsed = false;
            Command(Src, "Save To Location", f =>
            {
                if (!(f is SaveFolderToLocationDialog))
                    return AdminConsole.Folder(target)(f);
                return ClickOnce(f, "mBrowseButton", ref browsed);
            }, f =>
            {
                // Browsing pumps messages while the free space is found: wait until it is shown.
                if (!Regex.IsMatch(f.Controls.Find("mFreeSpaceLabel", true)[0].Text, "[0-9]"))
                    return DialogResult.None;
                ((CheckBox)f.Controls.Find("mRestoreAllVersionsCheckBox", true)[0]).Checked = anAllVersions;
                return ((Button)f.Controls.Find("mRestoreButton", true)[0]).Enabled ? DialogResult.OK : DialogResult.Cancel;
            }, anAfter);
            return target;
        }

        // Restore Agent (Tools menu, offered with /RestoreAgent) brings back this machine's folders.
        [Fact]
        public void RestoreAgentRestoresThisMachine()
        {
            mWindow.Run(nameof(RestoreAgent));
        }

        private static void RestoreAgent()
        {
            Folders();
            Directory.Delete(Src, true);
            bool clicked = false;
            AdminConsole.Run(sForm, () => Menu("Tools", "Restore Agent"), f =>
            {
                if (!(f is RestoreAgentDialog))
                    return AdminConsole.Started(f);
                return ClickOnce(f, "mRestoreButton", ref clicked);
            });
            Assert.Equal("one", File.ReadAllText(Path.Combine(Src, "a.txt")));
            Assert.Equal("bee", File.ReadAllText(Path.Combine(Src, "sub", "b.txt")));
        }
    }
}
