using System.Diagnostics;
using System.IO;
using Dratavo.CDPClientCore;
using Xunit;

namespace Dratavo.Tests
{
    public class CoreLibraryTests
    {
        private static void Chmod(string mode, string path)
        {
            using (Process p = Process.Start("chmod", mode + " \"" + path + "\""))
            {
                p.WaitForExit();
            }
        }

        [Fact]
        public void FolderIsRestrictedOnlyWhereNoOneMayReadIt()
        {
            string open = Path.Combine(Path.GetTempPath(), "restrict-open-" + Path.GetRandomFileName());
            string closed = Path.Combine(Path.GetTempPath(), "restrict-closed-" + Path.GetRandomFileName());
            Directory.CreateDirectory(open);
            Directory.CreateDirectory(closed);
            try
            {
                Chmod("755", open);
                Chmod("000", closed);
                Assert.False(ClientUtility.isFolderRestricted(open));
                Assert.True(ClientUtility.isFolderRestricted(closed));
                Assert.False(ClientUtility.isFolderRestricted(Path.Combine(open, "missing")));
            }
            finally
            {
                Chmod("755", closed);
                Directory.Delete(open);
                Directory.Delete(closed);
            }
        }
    }
}
