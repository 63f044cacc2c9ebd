using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.app.ui;
using dratavo.client;
using dratavo.admin;
using Dratavo.CDPClientCore;
using Xunit;

namespace Dratavo.Tests
{
    // The admin console on its own UI thread, logged in to the stand-in appliance (DRATAVO_DB)
    // behind the registration check: the appliance is never registered, so the connection is
    // handed over as DratavoConnectionManager.OnTimer does for a registered one. Its static
    // members (Run and the answers to windows) serve the client window's tests too.
    public class AdminConsole : IDisposable
    {
        public const string Password = "admin";
        public Form Form;
        // Mono's Help.ShowHelp (the browser of the printable key and of the report viewer) runs
        // MONO_HELP_VIEWER with the file: here a viewer that notes the file it is given there.
        public readonly string Viewed = Path.Combine(Path.GetTempPath(), "dratavo-viewed-" + Path.GetRandomFileName());
        public DratavoClientConnection Connection;
        private Thread mThread;

        public AdminConsole()
        {
            Environment.SetEnvironmentVariable("DRATAVO_DB", "dbname=dratavo_test");
            Environment.SetEnvironmentVariable("DRATAVO_DATA", Path.Combine(Path.GetTempPath(), "dratavo-admin-" + Path.GetRandomFileName()));
            File.WriteAllText(Viewed + ".sh", "#!/bin/sh\necho \"$1\" > " + Viewed + ".new && mv " + Viewed + ".new " + Viewed + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Viewed + ".sh").WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", Viewed + ".sh");
            mThread = Start(delegate ()
            {
                Connection = DratavoClientConnection.GetConnection("127.0.0.1", 0, "admin", Password, "");
                DratavoConnectionManager.Server = "127.0.0.1";
                DratavoConnectionManager.UserName = "admin";
                DratavoConnectionManager.Password = Password;
                typeof(DratavoConnectionManager).GetField("Connection", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Connection);
                dratavo.application.AppForm form = new dratavo.admin.AdminForm();
                Form = form;
                form.run();
                AppMonitor.getInstance().connectedEvent(DratavoConnectionManager.CONNECTED, Connection);
                return form;
            });
        }

        // Runs the window that aMake builds (and readies) on a UI thread of its own, as
        // DratavoApp.Main does; returns once aMake has.
        public static Thread Start(Func<Form> aMake)
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(delegate ()
            {
                Form form = aMake();
                ready.Set();
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            return thread;
        }

        public List<string> Run(Action act, params Func<Form, DialogResult>[] answers)
        {
            return Run(Form, act, answers);
        }

        // Runs act on the UI thread of aForm. Each modal window it opens goes, in turn, to the next answer,
        // which fills it in and says how to close it (None: ask again later). Returns the texts of the windows answered
        // (a message box's message, else the title). A window past the answers is left to close
        // itself (a progress window) for 30 s, then closed, so that the test fails rather than hangs.
        public static List<string> Run(Control aForm, Action act, params Func<Form, DialogResult>[] answers)
        {
            string[] texts = new string[answers.Length];
            aForm.Invoke((MethodInvoker)delegate
            {
                List<Form> seen = new List<Form>();
                Dictionary<Form, DateTime> since = new Dictionary<Form, DateTime>();
                int next = 0;
                // A timer's tick does not come again while it runs, so each answer gets its own
                // timer for the windows it opens in turn.
                System.Windows.Forms.Timer Watch()
                {
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                    timer.Interval = 100;
                    timer.Tick += delegate
                    {
                        Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && !seen.Contains(x));
                        if (f != null && next >= answers.Length)
                        {
                            if (!since.ContainsKey(f))
                                since[f] = DateTime.Now;
                            if (DateTime.Now > since[f].AddSeconds(30))
                                f.Close();
                        }
                        if (f == null || next >= answers.Length)
                            return;
                        int i = next++;
                        seen.Add(f);
                        FieldInfo msg = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        texts[i] = msg != null ? (string)msg.GetValue(f) : f.Text;
                        DialogResult r;
                        using (Watch())
                            r = answers[i](f);
                        if (r == DialogResult.None)
                        {
                            // not answered yet: asked again later
                            if (next == i + 1)
                                next = i;
                            seen.Remove(f);
                            return;
                        }
                        f.DialogResult = r;
                        f.Close();
                    };
                    timer.Start();
                    return timer;
                }
                using (Watch())
                    act();
            });
            return texts.ToList();
        }

        // The file last handed to the viewer (which runs on its own: waited for up to 10 s).
        public string ViewedFile()
        {
            for (DateTime end = DateTime.Now.AddSeconds(10); !File.Exists(Viewed) && DateTime.Now < end; )
                Thread.Sleep(100);
            return File.ReadAllText(Viewed).Trim();
        }

        // The item anItem of the menu aMenu of aForm's menu bar
        public static MenuItem Item(Form aForm, string aMenu, string anItem)
        {
            MenuItem menu = aForm.Menu.MenuItems.Cast<MenuItem>().First(m => m.Text.Replace("&", "") == aMenu);
            return menu.MenuItems.Cast<MenuItem>().First(m => m.Text.Replace("&", "") == anItem);
        }

        // A click on the button aButton of aBar
        public static void Press(ToolBar aBar, int aButton)
        {
            typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(aBar, new object[] { new ToolBarButtonClickEventArgs(aBar.Buttons[aButton]) });
        }

        public static T Find<T>(Control c, string name) where T : Control
        {
            return (T)c.Controls.Find(name, true).First();
        }

        // A folder picker (Mono's dialog form) answered with aPath.
        public static Func<Form, DialogResult> Folder(string aPath)
        {
            return f =>
            {
                object dialog = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                typeof(FolderBrowserDialog).GetField("selectedPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, aPath);
                return DialogResult.OK;
            };
        }

        // A progress window (DialogController) starts its work when first activated (raised here,
        // as no window manager does) and closes itself when done; the message box after it is
        // closed with OK.
        public static DialogResult Started(Form aForm)
        {
            if (aForm.GetType().Name == "MessageBoxForm")
                return DialogResult.OK;
            typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(aForm, new object[] { EventArgs.Empty });
            return DialogResult.None;
        }

        // Closes a progress dialog after its first activation, which runs its operation (no
        // window manager activates it here)
        public static readonly Func<Form, DialogResult> Done = f =>
        {
            typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { EventArgs.Empty });
            return DialogResult.Cancel;
        };

        // The file version window (FileVersionDialog): notes how many versions it offers and picks
        // the oldest (listed last).
        public static DialogResult Versions(Form f, List<int> versions)
        {
            ListView list = Find<ListView>(f, "mVersionListView");
            versions.Add(list.Items.Count);
            list.Items[list.Items.Count - 1].Focused = true;
            list.Items[list.Items.Count - 1].Selected = true;
            return DialogResult.OK;
        }

        public static Func<Form, DialogResult> Answer(DialogResult aResult)
        {
            return f => aResult;
        }

        public static Func<Form, DialogResult> Enter(string text)
        {
            return f => { Find<TextBox>(f, "mEditBox").Text = text; return DialogResult.OK; };
        }

        public void Dispose()
        {
            Form.Invoke((MethodInvoker)delegate { Application.ExitThread(); });
            mThread.Join(5000);
        }
    }

    [CollectionDefinition("Appliance")]
    public class ApplianceCollection : ICollectionFixture<AdminConsole> { }

    [Collection("Appliance")]
    public class AdminJobTests
    {
        private readonly AdminConsole mConsole;

        public AdminJobTests(AdminConsole aConsole)
        {
            mConsole = aConsole;
        }

        private static string Unique(string aPrefix)
        {
            return aPrefix + " " + Path.GetRandomFileName().Substring(0, 8);
        }

        private MenuItem Item(string aMenu, string anItem)
        {
            return AdminConsole.Item(mConsole.Form, aMenu, anItem);
        }

        // A click on a tool bar button of the shown control of type T
        private static void Press<T>(Control aParent, int aButton, string aBar = "mToolBar") where T : Control
        {
            AdminConsole.Press(Owned<T, ToolBar>(aParent, aBar), aButton);
        }

        // The control named aName whose nearest user control is a T
        private static C Owned<T, C>(Control aParent, string aName) where T : Control where C : Control
        {
            return aParent.Controls.Find(aName, true).Cast<C>().First(b =>
            {
                Control c = b.Parent;
                while (c != null && !(c is UserControl))
                    c = c.Parent;
                return c is T;
            });
        }

        // The names in the explorer list of the view T; selects aSelect if given
        private string[] List<T>(string aSelect) where T : Control
        {
            ListView list = Owned<T, ListView>(mConsole.Form, "mExplorerListView");
            ListViewItem item = list.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == aSelect);
            if (item != null)
            {
                item.Focused = true;
                item.Selected = true;
            }
            return list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        [Fact]
        public void AgentsAreAddedRenamedMovedResetAndRemoved()
        {
            string name = Unique("agent"), renamed = Unique("agent");
            Policy policy = new Policy(true);
            policy.Name = Unique("policy");
            mConsole.Connection.AddPolicy(policy, true, null);
            mConsole.Run(() => ClientCommand.addClient(), AdminConsole.Enter(name));
            List<string> texts = mConsole.Run(() => ClientCommand.addClient(), AdminConsole.Enter(name.ToUpper()), AdminConsole.Answer(DialogResult.OK), AdminConsole.Answer(DialogResult.Cancel));
            Assert.Contains("already exists", texts[1]);
            mConsole.Run(() => ClientCommand.updateClientPolicy(name), f =>
            {
                AdminConsole.Find<ComboBox>(f, "mPolicyComboBox").SelectedItem = policy.Name;
                return DialogResult.OK;
            }, AdminConsole.Done);
            Assert.Equal(policy.Name, mConsole.Connection.GetClientInfo(name).PolicyName);
            mConsole.Run(() =>
            {
                Item("View", "Agents").PerformClick();
                Assert.Contains(name, List<ClientsControl>(name));
                Press<ClientControl>(mConsole.Form, 5);
                Assert.Contains(All(mConsole.Form).OfType<GeneralExplorerControl>(), c => c.Visible);
            });
            mConsole.Run(() => Press<ClientControl>(mConsole.Form, 0), AdminConsole.Enter(renamed));
            mConsole.Run(() => Assert.Contains(renamed, List<ClientsControl>(renamed)));
            mConsole.Run(() => Press<ClientControl>(mConsole.Form, 2), AdminConsole.Answer(DialogResult.OK), AdminConsole.Answer(DialogResult.OK));
            mConsole.Run(() => Press<ClientControl>(mConsole.Form, 3), AdminConsole.Answer(DialogResult.Yes), AdminConsole.Done);
            mConsole.Run(() => Assert.DoesNotContain(renamed, List<ClientsControl>(null)));
        }

        [Fact]
        public void AddFolderRefusesARelativePath()
        {
            List<string> texts = mConsole.Run(() => dratavo.arch.explorer.FolderBackupCommand.addNewDirectoryString(), AdminConsole.Enter("data/sub"), AdminConsole.Answer(DialogResult.OK), AdminConsole.Answer(DialogResult.Cancel));
            Assert.Equal("Please enter a valid folder path.", texts[1]);
        }

        // The applications view loads while the other views' tool bars stand by (their layout
        // once looped without end and hung the load's DoEvents)
        [Fact]
        public void AnAgentsApplicationsAreShown()
        {
            string name = Unique("agent");
            mConsole.Run(() => ClientCommand.addClient(), AdminConsole.Enter(name));
            mConsole.Run(() =>
            {
                Item("View", "Policies").PerformClick();
                Item("View", "Alerts").PerformClick();
                Item("View", "Agents").PerformClick();
                List<ClientsControl>(name);
                Press<ClientControl>(mConsole.Form, 6);
                TreeView tree = All(mConsole.Form).OfType<dratavo.apps.enterprise.appbackup.AppBackupViewer>().Single(v => v.Visible)
                    .Controls.Find("mTreeView", true).Cast<TreeView>().Single();
                Until(() => tree.Enabled && tree.Nodes.Count == 2);
            });
        }

        // The status page shows every column of each agent's row: under Mono a sub-item is drawn
        // at its bounds, which a cloned item's sub-items take from the item not listed.
        [Fact]
        public void StatusPageShowsEachAgentsColumns()
        {
            mConsole.Connection.AddClient(Unique("agent"));
            mConsole.Run(() =>
            {
                Item("View", "Status").PerformClick();
                ListView list = AdminConsole.Find<ListView>(mConsole.Form, "mAgentListView");
                Until(() => list.Items.Count > 0, 30);
                foreach (ListViewItem row in list.Items)
                {
                    Assert.Equal(4, row.SubItems.Count);
                    Assert.NotEqual("", row.SubItems[3].Text);
                    Assert.Equal(row.Bounds.Y, row.SubItems[3].Bounds.Y);
                }
            });
        }

        [Fact]
        public void ApplianceSettingsAreKeptAndShown()
        {
            string empty = null;
            List<string> texts = mConsole.Run(() => Item("Edit", "Mail Server Settings").PerformClick(), f =>
            {
                AdminConsole.Find<Button>(f, "mEditButton").PerformClick();
                AdminConsole.Find<TextBox>(f, "mMailServerTextBox").Text = "";
                AdminConsole.Find<Button>(f, "mSaveButton").PerformClick();
                empty = AdminConsole.Find<Label>(f, "mStatusLabel").Text;
                AdminConsole.Find<TextBox>(f, "mMailServerTextBox").Text = "localhost";
                AdminConsole.Find<TextBox>(f, "mToEmailTextBox").Text = "admin@example.com";
                AdminConsole.Find<TextBox>(f, "mFromEmailTextBox").Text = "appliance@example.com";
                AdminConsole.Find<TextBox>(f, "mFromDomainTextBox").Text = "example.com";
                AdminConsole.Find<Button>(f, "mSaveButton").PerformClick();
                AdminConsole.Find<Button>(f, "mSendTestEmailButton").PerformClick();
                return DialogResult.Cancel;
            }, AdminConsole.Answer(DialogResult.OK), AdminConsole.Answer(DialogResult.OK));
            Assert.Equal("Mail server is required.", empty);
            Assert.Equal(new[] { "Mail settings saved.", "Test email sent." }, texts.Skip(1));
            Assert.Equal("admin@example.com", mConsole.Connection.GetMailConfiguration().ToEmail);

            mConsole.Run(() => Item("Tools", "Set Offsite Connection").PerformClick(), f =>
            {
                AdminConsole.Find<ComboBox>(f, "mPortComboBox").SelectedItem = "2000";
                return DialogResult.OK;
            });
            Assert.Equal((ushort)2000, mConsole.Connection.GetParentTCPConnectionPorts()[0]);

            string key = null;
            File.Delete(mConsole.Viewed);
            texts = mConsole.Run(() => Item("Edit", "Encryption Settings").PerformClick(), f =>
            {
                // Once the appliance has a key (the test database outlives a run) the button
                // only points to support
                if (AdminConsole.Find<TextBox>(f, "mKeyEdit").Text == "Not Set.")
                    AdminConsole.Find<Button>(f, "mEncryptionButton").PerformClick();
                key = AdminConsole.Find<TextBox>(f, "mKeyEdit").Text;
                AdminConsole.Find<Button>(f, "mPrintableKey").PerformClick();
                AdminConsole.Find<Button>(f, "mCopyToClipboardButton").PerformClick();
                return DialogResult.OK;
            }, AdminConsole.Answer(DialogResult.OK));
            Assert.Equal(mConsole.Connection.GetEncryptionKey(), key);
            Assert.Contains("copied", texts[1]);
            // read on the window's thread: Mono's X11 clipboard read from another thread can wait
            // for ever on the selection the window's thread takes
            Assert.Equal(key, (string)mConsole.Form.Invoke((Func<string>)Clipboard.GetText));
            // the printable key: a report file, handed to the browser
            Assert.Equal(Path.Combine(Path.GetTempPath(), "swcdp.htm"), mConsole.ViewedFile());
            Assert.Contains(key, File.ReadAllText(Path.Combine(Path.GetTempPath(), "swcdp.htm")));

            texts = mConsole.Run(() => Item("Tools", "Check for Updates").PerformClick(), AdminConsole.Answer(DialogResult.No));
            Assert.Contains("(" + mConsole.Connection.GetServerVersion() + ")", texts[0]);
            // Administrative settings show the appliance's; saving them takes the licence key of a
            // registered appliance, which this one never is.
            string shown = null, refused = null;
            mConsole.Run(() => Item("Edit", "Administrative Settings").PerformClick(), f =>
            {
                shown = AdminConsole.Find<TextBox>(f, "mDescriptionTextBox").Text;
                AdminConsole.Find<Button>(f, "mRegisterButton").PerformClick();
                refused = AdminConsole.Find<Label>(f, "mMessageLabel").Text;
                return DialogResult.Cancel;
            });
            Assert.Equal(mConsole.Connection.GetServerInfo().Description, shown);
            Assert.Equal("Please enter the license key.", refused);

            foreach (string item in new[] { "CDP Help", "CDP Downloads" })
            {
                File.Delete(mConsole.Viewed);
                mConsole.Run(() => Item("Help", item).PerformClick());
                Assert.Equal("http://software.vendor.example/applications/dataprotect/", mConsole.ViewedFile());
            }
            texts = mConsole.Run(() => Item("Help", "About").PerformClick(), AdminConsole.Answer(DialogResult.OK));
            Assert.Contains("About", texts[0]);
            mConsole.Run(() =>
            {
                Item("View", "Alerts").PerformClick();
                Assert.Equal(5, All(mConsole.Form).OfType<AlertControl>().Single().Controls.Find("mNotifyListView", true).Cast<ListView>().Single().Items.Count);
            });
        }

        // Fills in the policy form and saves it (aFill may open the form's own dialogs)
        private static Func<Form, DialogResult> Save(Action<Form> aFill)
        {
            return f =>
            {
                aFill(f);
                AdminConsole.Find<Button>(f, "mAcceptButton").PerformClick();
                return DialogResult.OK;
            };
        }

        // Clicks aButton in a window (answering what it opens), then closes it with OK
        private static Func<Form, DialogResult> Click(string aButton)
        {
            return f => { AdminConsole.Find<Button>(f, aButton).PerformClick(); return DialogResult.OK; };
        }

        // Picks the first row of the list aList and clicks aButton
        private static Func<Form, DialogResult> Pick(string aList, string aButton)
        {
            return f =>
            {
                ListViewItem item = AdminConsole.Find<ListView>(f, aList).Items[0];
                item.Focused = true;
                item.Selected = true;
                return Click(aButton)(f);
            };
        }

        [Fact]
        public void PoliciesAreAddedEditedAndRemoved()
        {
            string name = Unique("policy"), folder = "/srv/" + Path.GetRandomFileName();
            List<string> texts = mConsole.Run(() =>
            {
                Item("View", "Policies").PerformClick();
                Press<PoliciesControl>(mConsole.Form, 0, "mNavBar");
            }, Save(f =>
            {
                // the form's fields show (its panel grows with them)
                Assert.NotEqual(0, AdminConsole.Find<TextBox>(f, "mPolicyNameTextBox").Parent.Height);
                AdminConsole.Find<NumericUpDown>(f, "mLocalQuota").Value = 7;
                AdminConsole.Find<NumericUpDown>(f, "mOffsiteQuota").Value = 3;
                AdminConsole.Find<NumericUpDown>(f, "mRevisionLimit").Value = 4;
                AdminConsole.Find<CheckBox>(f, "mRemoteAccessCheckBox").Checked = true;
                AdminConsole.Find<CheckBox>(f, "mOffsiteBackupCheckBox").Checked = true;
                foreach (string b in new[] { "mManageFoldersButton", "mManageCommonFoldersButton", "mManageFiltersButton", "mManageApplicationsButton" })
                    AdminConsole.Find<Button>(f, b).PerformClick();
            }), Click("mAddButton"), AdminConsole.Enter(folder),
                Click("mAddButton"), Pick("mCommonFolderListView", "mAddAppButton"),
                Click("mAddButton"), AdminConsole.Enter("tmp"),
                Click("mAddButton"), Pick("mAppListView", "mAddAppButton"),
                AdminConsole.Answer(DialogResult.OK), Save(f => AdminConsole.Find<TextBox>(f, "mPolicyNameTextBox").Text = name));
            // saved without a name: the form reopens with what was entered
            Assert.Equal("Policy must have a name.", texts[9]);
            Policy policy = mConsole.Connection.GetPolicy(name);
            Assert.Equal(new object[] { 7UL, 3UL, 4, true, true, "tmp", folder }, new object[] { policy.LocalQuota, policy.OffsiteQuota, policy.RevisionLimit,
                policy.RemoteAccessEnabled, policy.OffsiteStorageEnabled, policy.BackupExclusionFilter, policy.Roots.Single().FolderPathName });
            Assert.Equal(new[] { false, true }, policy.Applications.Select(a => a.BackupApplication.IsFileSystemDataBackup).OrderBy(b => b));

            // An offsite flag edited in the folder, common folder and application windows and
            // then cancelled leaves the policy's items as they were.
            Func<Form, DialogResult> editCancelled = f => { Pick("mListView", "mEditButton")(f); return DialogResult.Cancel; };
            Func<Form, DialogResult> offsiteToggled = f => { CheckBox c = AdminConsole.Find<CheckBox>(f, "mOffsiteCheckBox"); c.Checked = !c.Checked; return DialogResult.OK; };
            mConsole.Run(() =>
            {
                Assert.Contains(name, List<PoliciesControl>(name));
                Press<PolicyControl>(mConsole.Form, 1, "mNavBar");
            }, Save(f =>
            {
                AdminConsole.Find<NumericUpDown>(f, "mRevisionLimit").Value = 9;
                foreach (string b in new[] { "mManageFoldersButton", "mManageCommonFoldersButton", "mManageApplicationsButton" })
                    AdminConsole.Find<Button>(f, b).PerformClick();
            }), editCancelled, offsiteToggled, editCancelled, offsiteToggled, editCancelled, offsiteToggled, AdminConsole.Done);
            Policy edited = mConsole.Connection.GetPolicy(name);
            Assert.Equal(9, edited.RevisionLimit);
            Assert.Equal(new[] { policy.Roots.Single().IsOffsite }.Concat(policy.Applications.OrderBy(a => a.Description).Select(a => a.IsOffsite)),
                new[] { edited.Roots.Single().IsOffsite }.Concat(edited.Applications.OrderBy(a => a.Description).Select(a => a.IsOffsite)));

            Policy master = mConsole.Connection.GetDefaultPolicy();
            try
            {
                mConsole.Run(() => Item("Edit", "Default Policy").PerformClick(), Save(f =>
                {
                    Assert.Equal(master.Name, AdminConsole.Find<TextBox>(f, "mPolicyNameTextBox").Text);
                    AdminConsole.Find<CheckBox>(f, "mRemoteFileSharingCheckBox").Checked = !master.RemoteShareEnabled;
                }), AdminConsole.Done);
                Assert.Equal(!master.RemoteShareEnabled, mConsole.Connection.GetDefaultPolicy().RemoteShareEnabled);
            }
            finally
            {
                mConsole.Connection.AddPolicy(master, true, null);
            }

            mConsole.Run(() =>
            {
                List<PoliciesControl>(name);
                Press<PolicyControl>(mConsole.Form, 2, "mNavBar");
            }, AdminConsole.Answer(DialogResult.Yes), AdminConsole.Done);
            Assert.Null(mConsole.Connection.GetPolicy(name));
            mConsole.Run(() => Assert.DoesNotContain(name, List<PoliciesControl>(null)));
        }

        [Fact]
        public void AgentsAreAssignedToAPolicyAndRemovedFromIt()
        {
            string agent = Unique("agent");
            Policy policy = new Policy(true);
            policy.Name = Unique("policy");
            mConsole.Connection.AddPolicy(policy, true, null);
            mConsole.Connection.AddClient(agent);
            mConsole.Run(() =>
            {
                Item("View", "Policies").PerformClick();
                List<PoliciesControl>(policy.Name);
                Press<PolicyControl>(mConsole.Form, 0, "mNavBar");
            }, f =>
            {
                ListBox outside = AdminConsole.Find<ListBox>(f, "lbNotInPolicy");
                outside.SelectedItem = agent;
                foreach (string b in new[] { "btnRightSelected", "btnNext", "btnContinue", "btnFinish" })
                    AdminConsole.Find<Button>(f, b).PerformClick();
                return DialogResult.OK;
            });
            Assert.Equal(policy.Name, mConsole.Connection.GetClientInfo(agent).PolicyName);
            mConsole.Run(() =>
            {
                Assert.Equal(new[] { agent }, List<PolicyControl>(agent));
                All(mConsole.Form).OfType<dratavo.client.common.DetailControl>().Single().getContextMenu().MenuItems
                    .Cast<MenuItem>().First(m => m.Text == "Remove From Policy").PerformClick();
            }, AdminConsole.Answer(DialogResult.Yes), AdminConsole.Done);
            Assert.NotEqual(policy.Name, mConsole.Connection.GetClientInfo(agent).PolicyName);
            mConsole.Run(() => Assert.Empty(List<PolicyControl>(null)));
        }

        // After an agent is removed the console goes on with the other agents and policies: a
        // policy with a member is removed; an add under a name in use leaves that policy and its
        // member's folders as they were.
        [Fact]
        public void PoliciesAreRemovedAndAddedAfterAnAgentIsRemoved()
        {
            string gone = Unique("agent"), member = Unique("agent"), folder = "/srv/" + Path.GetRandomFileName();
            Policy policy = new Policy(true);
            policy.Name = Unique("policy");
            policy.Roots = new[] { new BackupItem("", folder, "", 0, BackupType.Folder, false, true, 0, "") };
            mConsole.Connection.AddPolicy(policy, true, null);
            mConsole.Connection.AddClient(gone);
            mConsole.Connection.AddClient(member);
            mConsole.Connection.UpdateClientPolicy(member, policy.Name, true, null);
            mConsole.Run(() =>
            {
                Item("View", "Agents").PerformClick();
                List<ClientsControl>(gone);
                Press<ClientControl>(mConsole.Form, 3);
            }, AdminConsole.Answer(DialogResult.Yes), AdminConsole.Done);
            mConsole.Run(() =>
            {
                Item("View", "Policies").PerformClick();
                List<PoliciesControl>(policy.Name);
                Press<PolicyControl>(mConsole.Form, 2, "mNavBar");
            }, AdminConsole.Answer(DialogResult.Yes), AdminConsole.Done);
            Assert.Null(mConsole.Connection.GetPolicy(policy.Name));

            mConsole.Connection.AddPolicy(policy, true, null);
            mConsole.Connection.UpdateClientPolicy(member, policy.Name, true, null);
            mConsole.Run(() =>
            {
                Item("View", "Policies").PerformClick();
                Press<PoliciesControl>(mConsole.Form, 0, "mNavBar");
            }, Save(f =>
            {
                AdminConsole.Find<TextBox>(f, "mPolicyNameTextBox").Text = policy.Name;
                AdminConsole.Find<NumericUpDown>(f, "mRevisionLimit").Value = 9;
            }));
            Assert.Equal(policy.RevisionLimit, mConsole.Connection.GetPolicy(policy.Name).RevisionLimit);
            Assert.Equal(folder, mConsole.Connection.GetPolicy(policy.Name).Roots.Single().FolderPathName);
            mConsole.Connection.ImpersonateClient(member);
            Assert.Contains(mConsole.Connection.GetRootDirectories(), d => d.Path == folder);
        }

        private static IEnumerable<Control> All(Control aControl)
        {
            return aControl.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        // Pumps the UI until aDone holds (10 s, or aSeconds, at most)
        private static void Until(Func<bool> aDone, int aSeconds = 10)
        {
            for (int i = 0; i < aSeconds * 20 && !aDone(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(aDone());
        }
    }
}
