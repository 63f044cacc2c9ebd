using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Dratavo.CDPClientCore.Application.MSExchange;
using PritaVio;

namespace PritaVioExample
{
    /// <summary>
    /// Calls the three methods of PritaVio.MsExchangeRestore on a description file and an archive
    /// made in a temp folder. The methods answer through a MessageBox; a timer on this thread
    /// prints each box's text and closes it, as a user pressing OK would.
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main()
        {
            string dir = Path.Combine(Path.GetTempPath(), "PritaVioExample");
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);

            string validXml = Path.Combine(dir, "CDPMsExchangeBackup.xml");
            MsExchangeInstance ins = new MsExchangeInstance(1, true, 1, "", "EXCH01",
                new MsExchangeStore[] { new MsExchangeStore("SG1", "First Storage Group", new string[] { "priv1.edb" }) },
                new string[] { "E00.log" });
            using (TextWriter tw = new StreamWriter(validXml, false, Encoding.UTF8))
                new XmlSerializer(typeof(MsExchangeInstance)).Serialize(tw, ins);
            string invalidXml = Path.Combine(dir, "invalid.xml");
            File.WriteAllText(invalidXml, "<MsExchangeInstance><Name>EXCH01</Name>");

            Console.WriteLine("IsValidCDPExchangeBackupConfigXml(valid file): " + MsExchangeRestore.IsValidCDPExchangeBackupConfigXml(validXml));
            Console.WriteLine("IsValidCDPExchangeBackupConfigXml(invalid file): " + MsExchangeRestore.IsValidCDPExchangeBackupConfigXml(invalidXml));

            Timer closer = new Timer();
            closer.Interval = 200;
            closer.Tick += delegate
            {
                foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
                {
                    // Mono's MessageBox keeps its text in this field of its form.
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Console.WriteLine("  MessageBox: " + (text != null ? text.GetValue(f) : f.Text));
                    f.Close();
                }
            };
            closer.Start();

            string archive = Path.Combine(dir, "E00.log");
            File.WriteAllText(archive, "Exchange log records");
            string target = Path.Combine(dir, "extracted");
            Console.WriteLine("ExtractFiles(" + archive + ", " + target + "):");
            MsExchangeRestore.ExtractFiles(new string[] { archive }, target);
            foreach (string file in Directory.GetFiles(target, "*", SearchOption.AllDirectories))
                Console.WriteLine("  wrote " + file + ": \"" + File.ReadAllText(file) + "\"");

            Console.WriteLine("Restore(" + validXml + "):");
            MsExchangeRestore.Restore(validXml);
            closer.Dispose();
        }
    }
}
