using System;
using System.IO;
using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;
using Dratavo.CDPClientCore.Application.Desktop;
using Dratavo.CDPClientCore.Application.MSSQL;
using Xunit;

namespace Dratavo.Tests
{
    public class Win32StubTests
    {
        [Fact]
        public void FreeSpaceAndDriveTypeOfARealFolderAreThisMachines()
        {
            string folder = Path.GetTempPath();
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(folder));
            ulong free = Utility.GetFreeSpaceAvailableForProcessUser(folder);
            Assert.InRange((long)free, drive.AvailableFreeSpace - (256L << 20), drive.AvailableFreeSpace + (256L << 20));
            Assert.Equal((uint)drive.DriveType, (uint)BackupFolderInfo.GetDriveType(folder));
        }

        [Fact]
        public void SemaphoreCountsUpToItsMaximumAndIsSharedByName()
        {
            string name = "dratavo-test-" + Guid.NewGuid().ToString("N");
            using (Semaphore created = new Semaphore(1, 2, name))
            using (Semaphore opened = new Semaphore(0x1F0003u, 0, name))
            {
                Assert.Equal(0, created.Wait(0));
                Assert.Equal(0x102, opened.Wait(10));
                Assert.Equal(0, opened.Release(1));
                Assert.Equal(-1, created.Release(2));
                Assert.Equal(1, created.Release(1));
                Assert.Equal(2, opened.ClearCount());
            }
            Assert.Throws<Exception>(() => new Semaphore(0x1F0003u, 0, name));
        }

        [Fact]
        public void DesktopProfileOfTheUserIsTheDesktopFolderOnceItExists()
        {
            string config = Path.Combine(Path.GetTempPath(), "xdg-" + Path.GetRandomFileName());
            string desktop = Path.Combine(config, "Arbeitsfläche");
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "user-dirs.dirs"), "XDG_DESKTOP_DIR=\"" + desktop + "\"\n");
            string old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            try
            {
                DesktopApplication app = new DesktopApplication();
                Assert.Empty(app.GetBackupEntries(app.GetCurrentUserProfile()));
                Directory.CreateDirectory(desktop);
                BackupItem[] entries = app.GetBackupEntries(app.GetCurrentUserProfile());
                Assert.Single(entries);
                Assert.Equal(desktop, entries[0].FolderPathName);
                Assert.Equal(Environment.UserName, app.GetCurrentUserProfile().GetUserName());
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old);
                Directory.Delete(config, true);
            }
        }

        [Fact]
        public void NoSqlServerIsInstalledHere()
        {
            MSSQLApplication app = new MSSQLApplication();
            Assert.Empty(app.GetInstances());
            Assert.False(app.IsExist());
        }
    }
}
