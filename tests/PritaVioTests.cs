using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Dratavo.CDPClientCore.Application.MSExchange;
using PritaVio;
using Xunit;

namespace Dratavo.Tests
{
    // PritaVio answers through MessageBoxes: these tests need an X display (xvfb-run -a).
    public class PritaVioTests
    {
        [Fact]
        public void IsValidCDPExchangeBackupConfigXmlAcceptsOnlyAnInstanceDescription()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pritavio-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string valid = Path.Combine(dir, "CDPMsExchangeBackup.xml");
            using (TextWriter tw = new StreamWriter(valid))
                new System.Xml.Serialization.XmlSerializer(typeof(MsExchangeInstance)).Serialize(tw,
                    new MsExchangeInstance(1, true, 1, "", "EXCH01", new MsExchangeStore[] { new MsExchangeStore("SG1", "SG1", new string[] { "priv1.edb" }) }, new string[] { "E00.log" }));
            string invalid = Path.Combine(dir, "invalid.xml");
            File.WriteAllText(invalid, "<MsExchangeInstance><Name>EXCH01</Name>");

            Assert.True(MsExchangeRestore.IsValidCDPExchangeBackupConfigXml(valid));
            Assert.False(MsExchangeRestore.IsValidCDPExchangeBackupConfigXml(invalid));
        }

        [Fact]
        public void ExtractFilesWritesEachArchivedFileIntoItsBackupFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pritavio-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string archive = Path.Combine(dir, "E00.log");
            byte[] data = new byte[70000];
            new System.Random(12).NextBytes(data);
            File.WriteAllBytes(archive, data);

            List<string> messages = CloseMessageBoxes(() => MsExchangeRestore.ExtractFiles(new string[] { archive }, Path.Combine(dir, "out")));

            Assert.Equal(new string[] { "CDP archive extraction completed successfuly." }, messages);
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "out", "Backup0001", "E00.log")));
        }

        // Runs the call while a timer on this thread takes down each MessageBox it shows (as OK
        // would) and returns their texts, which Mono's MessageBox form keeps in msgbox_text.
        static List<string> CloseMessageBoxes(System.Action call)
        {
            List<string> messages = new List<string>();
            using (Timer closer = new Timer())
            {
                closer.Interval = 100;
                closer.Tick += delegate
                {
                    foreach (Form f in new ArrayList(Application.OpenForms))
                    {
                        FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text == null || f.InvokeRequired)
                            continue;
                        messages.Add((string)text.GetValue(f));
                        f.Close();
                    }
                };
                closer.Start();
                call();
            }
            return messages;
        }
    }
}
