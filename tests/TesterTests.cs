using System.IO;
using dratavo.tester;
using Xunit;

namespace Dratavo.Tests
{
    public class TesterTests
    {
        [Fact]
        public void TestCasesAreWrittenToTestCasesXmlAndReadBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tester-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string xml = Path.Combine(dir, "TestCases.xml");
            try
            {
                // The tester reads the file before the first case is written.
                Assert.Empty(TestCase.Deserialize(xml));

                TestCase[] cases = new TestCase[] {
                    new TestCase("dratavo.tester.FileArchiveTest", "archive <one> & \"two\"",
                        new Parameter[] { new Parameter("FileName", @"C:\data\a.txt") }),
                    null,
                    new TestCase("dratavo.tester.FolderBrowseTest", "browse", new Parameter[0]) };
                TestCase.Serialize(xml, cases);

                TestCase[] read = TestCase.Deserialize(xml);
                Assert.Equal(2, read.Length);
                Assert.Equal("dratavo.tester.FileArchiveTest", read[0].ClassName);
                Assert.Equal("archive <one> & \"two\"", read[0].Description);
                Assert.Equal("FileName", read[0].Parameters[0].Name);
                Assert.Equal(@"C:\data\a.txt", read[0].Parameters[0].Value);
                Assert.Equal("browse", read[1].Description);
                Assert.Empty(read[1].Parameters);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
