using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.app.ui;
using Xunit;

namespace Dratavo.Tests
{
    // Start and session: the client window and the admin console against the stand-in appliance
    // (DRATAVO_DB). DratavoConnectionManager, AppMonitor and Controller keep their state in statics
    // and the manager connects on its own timer, so each test runs the program in an application
    // domain of its own, leaving the other tests' connections alone.
    public class StartupTests
    {
        public class Program : MarshalByRefObject
        {
            private Form mForm;
            private Thread mThread;

            // Builds and runs the window on a UI thread of its own, with a data folder of its own
            // (the appliance an earlier program chose is not connected to at start).
            public void Start(bool anAdmin)
            {
                Environment.SetEnvironmentVariable("DRATAVO_DB", "dbname=dratavo_test");
                Environment.SetEnvironmentVariable("DRATAVO_DATA", Path.Combine(Path.GetTempPath(), "dratavo-start-" + Path.GetRandomFileName()));
                mThread = AdminConsole.Start(delegate ()
                {
                    dratavo.application.AppForm form = anAdmin ? (dratavo.application.AppForm)new dratavo.admin.AdminForm() : new ClientForm();
                    mForm = form;
                    form.run();
                    return form;
                });
            }

            // What the login screen's buttons do: the client resets with no user, the admin
            // console with "admin" and the password typed.
            public void Connect(string aServer, string aUser, string aPassword)
            {
                mForm.Invoke((MethodInvoker)delegate
                {
                    DratavoConnectionManager.ResetServer(aServer, 0, aUser, aPassword, "");
                });
            }

            // Hands AppMonitor a connection as DratavoConnectionManager does for a registered
            // appliance (the stand-in never is); returns the appliance's description. The system
            // poll needs a portal port (SystemStatusManager reads the first), set as PortCommand does.
            public string HandOver()
            {
                DratavoClientConnection conn = DratavoClientConnection.GetConnection("127.0.0.1", 0, "admin", "admin", "");
                conn.SetParentTCPConnectionPorts(new ushort[] { 2000 });
                // under the manager's lock, as its timer sets them, so that the timer does not
                // connect on its own in between
                lock (typeof(DratavoConnectionManager).GetField("Lock", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                {
                    DratavoConnectionManager.Server = "127.0.0.1";
                    DratavoConnectionManager.UserName = "admin";
                    DratavoConnectionManager.Password = "admin";
                    typeof(DratavoConnectionManager).GetField("Connection", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, conn);
                }
                mForm.Invoke((MethodInvoker)delegate
                {
                    AppMonitor.getInstance().connectedEvent(DratavoConnectionManager.CONNECTED, conn);
                });
                return conn.ServerDescription;
            }

            // Clicks the login screen's lost-password link and answers its question with Yes;
            // returns the message shown then.
            public string LostPassword()
            {
                return AdminConsole.Run(mForm, delegate
                {
                    LinkLabel link = (LinkLabel)mForm.Controls.Find("mLostPasswordLinkLabel", true)[0];
                    typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                }, f => DialogResult.Yes, f => DialogResult.OK)[1];
            }

            // The text of the named control on show, once it equals anExpected (at once for null) or
            // after 20 s.
            public string WaitText(string aName, string anExpected)
            {
                string text = null;
                for (DateTime end = DateTime.Now.AddSeconds(20); ; Thread.Sleep(200))
                {
                    mForm.Invoke((MethodInvoker)delegate
                    {
                        Control[] found = mForm.Controls.Find(aName, true);
                        text = found.Length > 0 ? found[0].Text : null;
                    });
                    if (anExpected == null || text == anExpected || DateTime.Now > end)
                        return text;
                }
            }

            // Clicks the login screen's Select Appliance button and Connect in the list it opens.
            public void SelectAppliance()
            {
                AdminConsole.Run(mForm, delegate
                {
                    ((Button)mForm.Controls.Find("mServerSelectButton", true)[0]).PerformClick();
                }, f => { AdminConsole.Find<Button>(f, "mConnectButton").PerformClick(); return DialogResult.OK; });
            }

            // Closes the window as its close box does; true once its UI thread has ended.
            public bool Close()
            {
                mForm.Invoke((MethodInvoker)delegate { mForm.Close(); });
                return mThread.Join(10000);
            }

            // The domain is unloaded after the connection is closed and the UI thread has ended (a
            // domain unloaded under a live UI thread aborts it mid-paint and Mono crashes).
            public void Stop()
            {
                DratavoConnectionManager.Shutdown();
                if (mThread.IsAlive)
                    mForm.Invoke((MethodInvoker)delegate { Application.ExitThread(); });
                mThread.Join();
            }
        }

        private static void Run(bool anAdmin, Action<Program> aTest)
        {
            AppDomain domain = AppDomain.CreateDomain("program", null, AppDomain.CurrentDomain.SetupInformation);
            Program program = (Program)domain.CreateInstanceAndUnwrap(typeof(Program).Assembly.FullName, typeof(Program).FullName);
            program.Start(anAdmin);
            try
            {
                aTest(program);
            }
            finally
            {
                program.Stop();
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void ClientShowsUnregisteredApplianceAndUnreachableOne()
        {
            Run(false, delegate (Program p)
            {
                p.Connect("127.0.0.1", "", "");
                Assert.Equal("The CDP Appliance must be registered to operate. Please launch the Enterprise Manager to initiate the registration process.",
                    p.WaitText("mReasonLabel", "The CDP Appliance must be registered to operate. Please launch the Enterprise Manager to initiate the registration process."));

                p.Connect("192.0.2.1", "", "");
                Assert.Equal("Your network appears to be down. Please verify network connectivity.",
                    p.WaitText("mReasonLabel", "Your network appears to be down. Please verify network connectivity."));

                // Connect at once in the appliance list: its first row is selected, not focused
                p.SelectAppliance();
                Assert.Equal("The CDP Appliance must be registered to operate. Please launch the Enterprise Manager to initiate the registration process.",
                    p.WaitText("mReasonLabel", "The CDP Appliance must be registered to operate. Please launch the Enterprise Manager to initiate the registration process."));
            });
        }

        // Closing the window ends the program: under Mono, the Application.Exit of its Closing
        // handler raised Closing again without end.
        [Fact]
        public void ClosingTheWindowEndsTheProgram()
        {
            Run(false, delegate (Program p)
            {
                Assert.True(p.Close());
            });
        }

        [Fact]
        public void AdminLoginRefusesWrongPasswordThenAsksForRegistration()
        {
            Run(true, delegate (Program p)
            {
                p.Connect("127.0.0.1", "admin", "not the password");
                Assert.Equal("Incorrect password.", p.WaitText("mReasonLabel", "Incorrect password."));

                p.Connect("127.0.0.1", "admin", "admin");
                Assert.Equal("Step 1 of 2: Appliance network settings", p.WaitText("mStepLabel", "Step 1 of 2: Appliance network settings"));
                Assert.Equal("255.0.0.0", p.WaitText("mSubnetMaskLabel", "255.0.0.0"));
            });
        }

        // The new password goes to the appliance's outgoing mail (the stand-in's outbox); the test
        // sets the old one back with it.
        [Fact]
        public void AdminLoginScreenResetsALostPassword()
        {
            Run(true, delegate (Program p)
            {
                Assert.StartsWith("Your password has been reset.", p.LostPassword());
            });
            string data = Environment.GetEnvironmentVariable("DRATAVO_DATA");
            string mail = File.ReadAllText(Path.Combine(string.IsNullOrEmpty(data) ? Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".dratavo") : data, "outbox"));
            string password = Regex.Matches(mail, "The new admin password is (\\S+)").Cast<Match>().Last().Groups[1].Value;
            DratavoClientConnection conn = DratavoClientConnection.GetConnection("127.0.0.1", 0, "admin", password, "");
            conn.CloseConnection();
            // the appliance saves no settings (it refuses every licence key): its database takes
            // the old password back
            System.Diagnostics.Process.Start("psql", "\"" + Environment.GetEnvironmentVariable("DRATAVO_DB") +
                "\" -c \"update appliance_setting set value = convert_to('admin', 'UTF8') where key = 'Password'\"").WaitForExit();
        }

        [Fact]
        public void StatusPageShowsTheApplianceFromTheStatusManagers()
        {
            Run(true, delegate (Program p)
            {
                string description = p.HandOver();
                Assert.Equal(description, p.WaitText("mApplianceLabel", description));
                Assert.StartsWith("Enterprise Manager ", p.WaitText("mVersionLabel", null));
                Assert.Equal("2000", p.WaitText("mPortalPortLabel", null));
            });
        }
    }
}
