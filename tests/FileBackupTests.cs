using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using Dratavo.CDPClientCore;
using Xunit;

namespace Dratavo.Tests
{
    // Backing up and restoring files through the client's connection (DratavoClientConnection over
    // DratavoConnection) against the stand-in appliance (DRATAVO_DB), which also plays the agent:
    // adding a folder backs it up, listing it stores what changed.
    public class FileBackupTests : IDisposable
    {
        private readonly DratavoClientConnection mConn;
        private readonly string mClient;
        private readonly string mDir;

        public FileBackupTests()
        {
            Environment.SetEnvironmentVariable("DRATAVO_DB", "dbname=dratavo_test");
            mConn = DratavoClientConnection.GetConnection("127.0.0.1", 0, "");
            mClient = mConn.GetClientName();
            mDir = Path.Combine(Path.GetTempPath(), "dratavo-files-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(mDir, "src", "sub"));
            File.WriteAllText(Path.Combine(mDir, "src", "a.txt"), "one");
            File.WriteAllText(Path.Combine(mDir, "src", "b.txt"), "bee");
            Assert.True(mConn.AddFolderBackup(Src));
        }

        public void Dispose()
        {
            mConn.RemoveFolderBackup(Src, null);
            Directory.Delete(mDir, true);
        }

        private string Src { get { return Path.Combine(mDir, "src"); } }
        private string A { get { return Path.Combine(Src, "a.txt"); } }

        private Dictionary<string, BackupFile> Files()
        {
            return mConn.GetFiles(mClient, Src).Where(f => f.FileId != 0).ToDictionary(f => f.Name);
        }

        [Fact]
        public void ChangedFileGetsASecondVersionAndTheOlderOneRestores()
        {
            Assert.Equal(new[] { "a.txt", "b.txt" }, Files().Keys.OrderBy(n => n));
            Assert.Equal(SynchStatus.TRUE, Files()["a.txt"].SynchStatus);

            File.WriteAllText(A, "one-two");
            BackupFile a = Files()["a.txt"];
            Assert.Equal(SynchStatus.TRUE, a.SynchStatus);
            Assert.Equal(7UL, a.Size);
            BackupRevision[] revs = mConn.GetRevisions(A);
            Assert.Equal(new[] { 3UL, 7UL }, revs.Select(r => r.Size));

            string target = Path.Combine(mDir, "restored");
            Assert.False(mConn.GetFileRestoreContext(mClient, A, revs[0].ID, target).restore());
            Assert.Equal(new byte[] { (byte)'o', (byte)'n', (byte)'e' }, File.ReadAllBytes(Path.Combine(target, "a.txt")));

            Assert.Equal(DratavoErrorCode.ERR_NOERROR, mConn.TrimFileRevisions(A));
            Assert.Equal(new[] { revs[1].ID }, mConn.GetRevisions(A).Select(r => r.ID));
        }

        [Fact]
        public void PurgeRemovesOnlyFilesDeletedLocally()
        {
            File.Delete(Path.Combine(Src, "b.txt"));
            Assert.Equal(SynchStatus.FALSE_DELETED_FILE, Files()["b.txt"].SynchStatus);
            List<string> purged = new List<string>();
            Assert.Equal(DratavoErrorCode.ERR_NOERROR, mConn.RemoveDeletedFiles(Src, delegate (CDPResource r, string n, int i, int t)
            {
                if (r == CDPResource.File) purged.Add(n);
                return false;
            }));
            Assert.Equal(new[] { Path.Combine(Src, "b.txt") }, purged);
            Assert.Equal(new[] { "a.txt" }, Files().Keys);
        }

        [Fact]
        public void OffsiteMarkCoversTheFolderTreeUntilRemoved()
        {
            Assert.True(mConn.AddOffsite(Src));
            Assert.True(mConn.IsFolderOffsite(Path.Combine(Src, "sub")));
            Assert.Contains(Src, mConn.GetOffsiteFolders());
            Assert.True(mConn.RemoveOffsite(Src));
            Assert.False(mConn.IsFolderOffsite(Src));
            Assert.DoesNotContain(Src, mConn.GetOffsiteFolders());
        }

        [Fact]
        public void RestoreIntoAFolderThatCannotBeCreatedFailsAsCreateFailed()
        {
            DratavoException e = Assert.Throws<DratavoException>(() =>
                mConn.RestoreFile(A, 0, 0, Path.Combine(A, "x", "a.txt"), null));
            Assert.Equal(DratavoErrorCode.ERR_FILE_CREATE_FAILED, e.ErrorCode);
        }
    }
}
