using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Dratavo.CDPClientCore;
using dratavo.app.connection.manager;
using dratavo.tester;
using Xunit;

namespace Dratavo.Tests
{
    // The tester's templates against the stand-in appliance, connected as the admin console is
    // (AdminConsole hands DratavoConnectionManager its connection and credentials).
    [Collection("Appliance")]
    public class TesterTemplateTests
    {
        private readonly AdminConsole mConsole;

        public TesterTemplateTests(AdminConsole aConsole)
        {
            mConsole = aConsole;
            // The templates put their restore copies under %TEMP%.
            Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath().TrimEnd('/'));
            // They run where an agent is known to the appliance: its first connection adds it.
            using (DratavoConnection.GetDratavoConnection("127.0.0.1", 0, "")) { }
        }

        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tester-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.txt"), "first file");
            File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), new string('b', 20000));
            return dir;
        }

        private static TesterProcessBase Make(string aClass, string aName, string aValue)
        {
            return new TestCase("dratavo.tester." + aClass, aClass,
                new Parameter[] { new Parameter(aName, aValue) }).ToTestProcess();
        }

        [Fact]
        public void FolderArchiveTestArchivesRestoresComparesAndDeletesAFolderNotYetOnTheAppliance()
        {
            TesterProcessBase test = Make("FolderArchiveTest", "FolderPath", NewFolder());
            test.SetConnectionInfo(DratavoConnectionManager.Server, DratavoConnectionManager.ServerPort,
                DratavoConnectionManager.UserName, DratavoConnectionManager.Password, DratavoConnectionManager.ServerId);
            List<string> events = new List<string>();
            test.TaskEvent += delegate (object c, TaskId t, TaskOp o, string s, EventPhase p, MessageClass m, string msg) {
                events.Add(t + " " + o + " " + s + " " + p + " " + m);
            };

            test.Main();

            Assert.DoesNotContain(events, e => e.EndsWith("Error") || e.EndsWith("Exception"));
            Assert.Equal(2, events.FindAll(e => e == "File None FileCompare OnEnd Info").Count);
            Assert.Equal(3, events.FindAll(e => e == "Folder Delete  OnEnd Info").Count);
            Assert.Equal("Test None FolderArchiveTest OnEnd Info", events[events.Count - 1]);
        }

        [Fact]
        public void QueuedTestsRunTheirIterationsIntoTheLogAndStopAborts()
        {
            TesterProcessCollection tests = new TesterProcessCollection(null);
            tests.DataFolder = Path.Combine(Path.GetTempPath(), "tester-data-" + Path.GetRandomFileName());
            Directory.CreateDirectory(tests.DataFolder);
            TesterInfo archive = null, connections = null;
            mConsole.Run(delegate {
                archive = tests.AddTest(Make("FolderArchiveTest", "FolderPath", NewFolder()));
                connections = tests.AddTest(Make("MaximumConnectionTest", "ConnectionCount", "2"));
            }, f => { AdminConsole.Find<NumericUpDown>(f, "mIterationsUpDown").Value = 2; AdminConsole.Find<Button>(f, "mOKButton").PerformClick(); return DialogResult.OK; },
               f => { AdminConsole.Find<Button>(f, "mOKButton").PerformClick(); return DialogResult.OK; });

            Assert.True(tests.StartAllTests());
            // What TesterForm's timer does each second, until the archive test has run twice.
            for (int i = 0; i < 60; i++)
            {
                Thread.Sleep(500);
                tests.ProcessStatusUpdates();
                if (archive.TestDone)
                    break;
                tests.RestartStoppedThreads();
            }
            tests.AbortAllTests();

            Assert.True(archive.TestDone);
            Assert.Equal(0, archive.ErrorCount + archive.ExceptionCount);
            string[] log = File.ReadAllLines(Path.Combine(tests.LogFolder, archive.LogFileName));
            Assert.Contains(log, l => l.EndsWith("\t2\t1\tTest\tNone\tFolderArchiveTest\tOnEnd\t"));
            Assert.Contains(log, l => l.EndsWith("\t2\t2\tTest\tNone\tFolderArchiveTest\tOnEnd\t"));
            // The connection test holds its connections for a minute: Stop ends it before that.
            Assert.True(connections.TestThread.Join(5000));
        }

        // A test that throws (its login refused) counts one exception; a file archive test whose
        // file changes once archived, so that its restored copy differs, counts one error.
        [Fact]
        public void FailuresAreCountedAsExceptionsAndErrors()
        {
            TesterProcessCollection tests = new TesterProcessCollection(null);
            tests.DataFolder = Path.Combine(Path.GetTempPath(), "tester-data-" + Path.GetRandomFileName());
            Directory.CreateDirectory(tests.LogFolder);
            string file = Path.Combine(NewFolder(), "a.txt");
            TesterProcessBase refused = Make("FileArchiveTest", "FileName", file), changed = Make("FileArchiveTest", "FileName", file);
            TesterInfo[] infos = new TesterInfo[2];
            Func<Form, DialogResult> once = f => { AdminConsole.Find<Button>(f, "mOKButton").PerformClick(); return DialogResult.OK; };
            mConsole.Run(delegate { infos[0] = tests.AddTest(refused); infos[1] = tests.AddTest(changed); }, once, once);
            refused.SetConnectionInfo(DratavoConnectionManager.Server, DratavoConnectionManager.ServerPort,
                DratavoConnectionManager.UserName, "not " + DratavoConnectionManager.Password, DratavoConnectionManager.ServerId);
            changed.SetConnectionInfo(DratavoConnectionManager.Server, DratavoConnectionManager.ServerPort,
                DratavoConnectionManager.UserName, DratavoConnectionManager.Password, DratavoConnectionManager.ServerId);
            changed.TaskEvent += delegate (object c, TaskId t, TaskOp o, string s, EventPhase p, MessageClass m, string msg) {
                if (t == TaskId.File && o == TaskOp.Create && p == EventPhase.OnEnd)
                    File.AppendAllText(file, "+");
            };

            refused.Main();
            changed.Main();
            tests.ProcessStatusUpdates();

            Assert.Equal(new[] { 0, 1, 1, 0 }, new[] { infos[0].ErrorCount, infos[0].ExceptionCount, infos[1].ErrorCount, infos[1].ExceptionCount });
        }

        // A file BLD test on an empty file, whose two revisions keep one backup size, ends after its
        // minute of polling with an error and deletes the file from the appliance.
        [Fact]
        public void FileBldTestOnAnEmptyFileEndsWithAnError()
        {
            string file = Path.Combine(NewFolder(), "empty.txt");
            File.WriteAllText(file, "");
            TesterProcessBase test = Make("FileBLDTest", "FileName", file);
            test.SetConnectionInfo(DratavoConnectionManager.Server, DratavoConnectionManager.ServerPort,
                DratavoConnectionManager.UserName, DratavoConnectionManager.Password, DratavoConnectionManager.ServerId);
            List<string> events = new List<string>();
            test.TaskEvent += delegate (object c, TaskId t, TaskOp o, string s, EventPhase p, MessageClass m, string msg) {
                events.Add(t + " " + o + " " + s + " " + p + " " + m);
            };

            Thread run = new Thread(test.Main);
            run.Start();
            Assert.True(run.Join(90000));
            Assert.Contains("File Get BLDTest OnEnd Error", events);
            Assert.Equal("Test None FileBLDTest OnEnd Info", events[events.Count - 1]);
        }
    }
}
