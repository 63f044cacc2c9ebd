/*
 * Restores a Microsoft Exchange backup described by a UTF-8 XML file that deserializes into an
 * MsExchangeInstance. IsValidCDPExchangeBackupConfigXml only checks that the file parses. Restore
 * parses the file and rewrites log and database references to point at files beside the XML when
 * they exist there. It then hands the instance to MSExchangeApplication.RestoreMSExchange.
 * ExtractFiles passes a set of CDP archives to ExtractCDPArchive. Every outcome is shown to the
 * user in a message box rather than returned.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Dratavo.CDPClientCore;
using Dratavo.CDPClientCore.Application;
using Dratavo.CDPClientCore.Application.MSExchange;

namespace PritaVio
{
    public class MsExchangeRestore
    {

        /// <summary>
        /// Gives true only when the path is non-null, names an existing file, and deserializes as
        /// MsExchangeInstance. Any exception during deserialization yields false, and the parsed
        /// object is discarded.
        /// </summary>
        public static bool IsValidCDPExchangeBackupConfigXml(string _cdpExchangeBackupConfigXmlFilePath)
        {
            if (_cdpExchangeBackupConfigXmlFilePath != null && File.Exists(_cdpExchangeBackupConfigXmlFilePath))
            {
                using (TextReader tr = new
                    StreamReader(_cdpExchangeBackupConfigXmlFilePath, Encoding.UTF8))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(MsExchangeInstance));
                    try
                    {
                        MsExchangeInstance ins = (MsExchangeInstance)xs.Deserialize(tr);
                    }
                    catch
                    {
                        return false;
                    }
                    finally
                    {
                        tr.Close();
                    }
                }
                return true;
            }
            return false;
        }






        /// <summary>
        /// Nothing is returned. A file that fails to deserialize ends the method after an "Invalid
        /// input file." message, before any path rewriting or restore.
        /// </summary>
        public static void Restore(string _cdpExchangeBackupConfigXmlFilePath)
        {
            MsExchangeInstance ins = null;
            using (TextReader tr = new
                StreamReader(_cdpExchangeBackupConfigXmlFilePath, Encoding.UTF8))
            {
                XmlSerializer xs = new XmlSerializer(typeof(MsExchangeInstance));
                try
                {
                    ins = (MsExchangeInstance)xs.Deserialize(tr);
                }
                catch
                {
                    MessageBox.Show("Invalid input file.");
                    return;
                }
                finally
                {
                    tr.Close();
                }
            }

            {

                // check if logs and datafiles exist in archive working dir
                string archiveWorkingDir = Path.GetDirectoryName(_cdpExchangeBackupConfigXmlFilePath);
                // An empty directory name means the XML path has no directory part, so every
                // reference is left as written.
                if (archiveWorkingDir.Length > 0)
                {
                    // A log name is prefixed with the XML file's directory only when a file of
                    // that combined name exists, so other entries stay unchanged. For example,
                    // directory C:\work and log E00.log become C:\work\E00.log when that file
                    // exists.
                    for (int i = 0; i < ins.Logs.Length; i++)
                    {
                        if (File.Exists(archiveWorkingDir + Path.DirectorySeparatorChar +
                                        ins.Logs[i]))
                        {
                            ins.Logs[i] = archiveWorkingDir + Path.DirectorySeparatorChar +
                                          ins.Logs[i];
                        }
                    }

                    for (int i = 0; i < ins.Stores.Length; i++)
                    {
                        for (int j = 0; j < ins.Stores[i].Database.Length; j++)
                        {
                            if (File.Exists(archiveWorkingDir + Path.DirectorySeparatorChar +
                                            ins.Stores[i].Database[j]))
                            {
                                ins.Stores[i].Database[j] = archiveWorkingDir + Path.DirectorySeparatorChar +
                                                            ins.Stores[i].Database[j];
                            }
                            else
                            {
                                // An entry not found as a plain name is tried as "path|filename",
                                // split at the first '|'. Only the part after it is looked up in
                                // the working directory, and the part before it is kept. For
                                // example, "X|priv1.edb" becomes "X|C:\work\priv1.edb" when
                                // C:\work\priv1.edb exists.
                                int index = ins.Stores[i].Database[j].IndexOf('|');
                                if (index >= 0)
                                {
                                    string dBPath = ins.Stores[i].Database[j].Substring(0, index);
                                    string dBFilename = ins.Stores[i].Database[j].Substring(index + 1);
                                    if (File.Exists(archiveWorkingDir + Path.DirectorySeparatorChar + dBFilename))
                                    {
                                        ins.Stores[i].Database[j] = dBPath + "|" + archiveWorkingDir +
                                            Path.DirectorySeparatorChar + dBFilename;
                                    }
                                }
                            }
                        }
                    }
                }


                MSExchangeApplication exchangeApplication = new MSExchangeApplication();

                try
                {
                    // Only ERR_NOERROR counts as success; any other code is shown in the failure
                    // message. Exceptions from the restore are caught here and shown by their
                    // message.
                    DratavoErrorCode result = exchangeApplication.RestoreMSExchange(ins, "", "", "", null);
                    if (result == DratavoErrorCode.ERR_NOERROR)

                    {
                        MessageBox.Show("Backup restored successfuly.");

                    }
                    else
                    {
                        MessageBox.Show(string.Format("Failed to restore backup.\n\tErrorCode:{0}", result));
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(string.Format("Failed to restore backup.\n\t{0}", e.Message));

                }
            }
        }

        /// <summary>
        /// Sends the archives and target path to ExtractCDPArchive. A success message, the returned
        /// error code, or a caught exception's message is shown to the user.
        /// </summary>
        public static void ExtractFiles(string[] _backupArchives, string _restoreDataPath)
        {
            MSExchangeApplication exchangeApplication = new MSExchangeApplication();

            try
            {
                DratavoErrorCode result = exchangeApplication.ExtractCDPArchive(_backupArchives, _restoreDataPath, null);
                if (result == DratavoErrorCode.ERR_NOERROR)

                {
                    MessageBox.Show("CDP archive extraction completed successfuly.");

                }
                else
                {
                    MessageBox.Show(string.Format("Failed to extract backup.\n\tErrorCode:{0}", result));



                }
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Failed to extract backup.\n\t{0}", e.Message));

            }
        }
    }
}
