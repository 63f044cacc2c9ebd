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
    // handed over as DratavoConnectionManager.OnTimer does for a registered one.
    public class AdminConsole : IDisposable
    {
        public const string Password = "admin";
        public Form Form;
        public DratavoClientConnection Connection;
        private Thread mThread;

        public AdminConsole()
        {
            Environment.SetEnvironmentVariable("DRATAVO_DB", "dbname=dratavo_test");
            Environment.SetEnvironmentVariable("DRATAVO_DATA", Path.Combine(Path.GetTempPath(), "dratavo-admin-" + Path.GetRandomFileName()));
            ManualResetEvent ready = new ManualResetEvent(false);
            mThread = new Thread(delegate ()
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
                ready.Set();
                Application.Run(form);
            });
            mThread.SetApartmentState(ApartmentState.STA);
            mThread.Start();
            ready.WaitOne();
        }

        // Runs act on the UI thread. Each modal window it opens goes, in turn, to the next answer,
        // which fills it in and says how to close it (None: ask again later). Returns the texts
        // of the windows answered (a message box's message, else the title).
        public List<string> Run(Action act, params Func<Form, DialogResult>[] answers)
        {
            List<string> texts = new List<string>();
            Form.Invoke((MethodInvoker)delegate
            {
                List<Form> seen = new List<Form>();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && !seen.Contains(x));
                    if (f == null || texts.Count >= answers.Length)
                        return;
                    DialogResult r = answers[texts.Count](f);
                    if (r == DialogResult.None)
                        return;
                    seen.Add(f);
                    FieldInfo msg = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    texts.Add(msg != null ? (string)msg.GetValue(f) : f.Text);
                    f.DialogResult = r;
                    f.Close();
                };
                timer.Start();
                try { act(); }
                finally { timer.Dispose(); }
            });
            return texts;
        }

        public static T Find<T>(Control c, string name) where T : Control
        {
            return (T)c.Controls.Find(name, true).First();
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
            MenuItem menu = mConsole.Form.Menu.MenuItems.Cast<MenuItem>().First(m => m.Text.Replace("&", "") == aMenu);
            return menu.MenuItems.Cast<MenuItem>().First(m => m.Text.Replace("&", "") == anItem);
        }

        // A click on a tool bar button of the shown control of type T
        private static void Press<T>(Control aParent, int aButton) where T : Control
        {
            ToolBar bar = Owned<T, ToolBar>(aParent, "mToolBar");
            typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(bar, new object[] { new ToolBarButtonClickEventArgs(bar.Buttons[aButton]) });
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

        private static Func<Form, DialogResult> Answer(DialogResult aResult)
        {
            return f => aResult;
        }

        // Closes a progress dialog after its first activation, which runs its operation (no
        // window manager activates it here)
        private static readonly Func<Form, DialogResult> Done = f =>
        {
            typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { EventArgs.Empty });
            return DialogResult.Cancel;
        };

        [Fact]
        public void AgentsAreAddedRenamedMovedResetAndRemoved()
        {
            string name = Unique("agent"), renamed = Unique("agent");
            Policy policy = new Policy(true);
            policy.Name = Unique("policy");
            mConsole.Connection.AddPolicy(policy, true, null);
            mConsole.Run(() => ClientCommand.addClient(), AdminConsole.Enter(name));
            List<string> texts = mConsole.Run(() => ClientCommand.addClient(), AdminConsole.Enter(name), Answer(DialogResult.OK), Answer(DialogResult.Cancel));
            Assert.Contains("already exists", texts[1]);
            mConsole.Run(() => ClientCommand.updateClientPolicy(name), f =>
            {
                AdminConsole.Find<ComboBox>(f, "mPolicyComboBox").SelectedItem = policy.Name;
                return DialogResult.OK;
            }, Done);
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
            mConsole.Run(() => Press<ClientControl>(mConsole.Form, 2), Answer(DialogResult.OK), Answer(DialogResult.OK));
            mConsole.Run(() => Press<ClientControl>(mConsole.Form, 3), Answer(DialogResult.Yes), Done);
            mConsole.Run(() => Assert.DoesNotContain(renamed, List<ClientsControl>(null)));
        }

        private static IEnumerable<Control> All(Control aControl)
        {
            return aControl.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        // Pumps the UI until aDone holds (10 s at most)
        private static void Until(Func<bool> aDone)
        {
            for (int i = 0; i < 200 && !aDone(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(aDone());
        }
    }
}
