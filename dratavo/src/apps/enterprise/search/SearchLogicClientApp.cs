/*
 * Search strategy over application backup items. SetSearchCriteria receives a DataTable plus a
 * filter string. Search selects the matching rows, turns each into a Backup, merges rows for the
 * same item by adding their sizes, and accumulates _totSize. FillListView shows six columns and
 * tags each row with its index into _results, which GetItemDetails and RestoreFile later use to
 * find the Backup. RestoreFile hands file-based items to RestoreCommand and folder-based items to
 * RestoreFolder. RestoreFolder opens its own connection, collects revisions, asks for a point in
 * time and a destination, and runs a restore dialog. Trimming revisions does nothing here.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using dratavo.arch.explorer;
using dratavo.arch.lang;

using dratavo.app.ui;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.apps.enterprise.reporting;
using dratavo.apps.enterprise.appbackup;

using Dratavo.CDPClientCore;

namespace dratavo.apps.enterprise.search
{
    public class SearchLogicClientApp : SearchLogicBase
    {
        /// <summary>
        /// Backup is a value type, so _results holds boxed copies. To change an entry, AddBackup
        /// stores a new value at that index instead of editing one in place.
        /// </summary>
        public struct Backup
        {
            public string ClientName;

            public string AppId;

            public string Name;

            public string Path;

            public long FileSize;

            public DateTime LastModifiedTime;

            public bool IsFileBased;

            public bool IsFolderBased;

            /// <summary>
            /// In GetFolderBasedFileCollection, an empty array means every file in the folder is
            /// taken; otherwise only names matching one of these patterns are taken.
            /// </summary>
            public string[] IncludedFilePatterns;

            public string LastModifiedTimeDisplay
            {
                get
                {
                    // DateTime.MinValue is treated as "no time known" and displays as blank.
                    if (LastModifiedTime == DateTime.MinValue)
                    {
                        return String.Empty;
                    }
                    else
                    {
                        return LastModifiedTime.ToShortDateString() + " " + LastModifiedTime.ToShortTimeString();
                    }
                }
            }
        }

        public sealed class ClientAppDataSet
        {
            /// <summary>
            /// Search queries this table with Filter as the DataTable.Select expression. Search
            /// reads these columns: ClientName, AppId, Name, FileSize, LastModifiedTime, Path,
            /// IsFileBased, IsFolderBased and IncludedFilePatterns.
            /// </summary>
            public System.Data.DataTable DataTable;
            public string Filter;

            /// <summary>
            /// Initializes a new instance of the <see cref="ClientAppDataSet"/> class.
            /// </summary>
            /// <param name="_dataTable">The _data table.</param>
            /// <param name="_filter">The _filter.</param>
            public ClientAppDataSet(DataTable _dataTable, string _filter)
            {
                DataTable = _dataTable;
                Filter = _filter;
            }
        }

        /// <summary>
        /// Null until SetSearchCriteria receives a ClientAppDataSet. If Search runs while it is
        /// null, the resulting exception is caught there and ErrorOccurred is set.
        /// </summary>
        private ClientAppDataSet _clientAppDataSet;

        /// <summary>
        /// Initializes a new instance of <see cref="SearchLogicClientApp"/> class.
        /// </summary>
        public SearchLogicClientApp()
        {
            // Looked up in the language table, with the English text as the fallback.
            _name = CDPLang.GetCDPLang().GetString("T1435", "Client Application Search");
        }

        /// <summary>
        /// Sets the list view columns.
        /// </summary>
        /// <param name="listView">The list view.</param>
        public override void SetListViewColumns(ListView listView)
        {
            // This column order must match the order of itemData in FillListView and the column
            // numbers in getSortType.
            listView.Columns.Clear();

            CDPLang lang = CDPLang.GetCDPLang();

            listView.Columns.Add(lang.GetString("T1141", "Agent"), 125, HorizontalAlignment.Left);
            listView.Columns.Add(lang.GetString("T1162", "Application"), 100, HorizontalAlignment.Left);
            listView.Columns.Add(lang.GetString("T1048", "Name"), 100, HorizontalAlignment.Left);
            listView.Columns.Add(lang.GetString("T1436", "Last Modified"), 125, HorizontalAlignment.Right);
            listView.Columns.Add(lang.GetString("T1051", "Size"), 75, HorizontalAlignment.Right);
            listView.Columns.Add(lang.GetString("T1172", "Path"), 150, HorizontalAlignment.Left);
        }

        /// <summary>
        /// Sets the sort options.
        /// </summary>
        /// <param name="listView">The list view.</param>
        /// <param name="subSortTextCol">The logical sub sort text column.</param>
        public override void setSortOptions(ListView listView, ref int subSortTextCol)
        {
            listView.Sorting = SortOrder.None;
            listView.HeaderStyle = ColumnHeaderStyle.Clickable;
            // Headers become clickable, and the secondary text sort uses column 2, which is Name
            // in SetListViewColumns.
            subSortTextCol = 2;
        }

        /// <summary>
        /// Gets the type of the sort.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        public override ListViewSortType getSortType(int column)
		{
			ListViewSortType sortType = ListViewSortType.Text;
			// Column numbers follow SetListViewColumns. Any column outside 0 to 5 keeps the Text
			// default.
			switch(column)
			{
				case 0: //Agent
					sortType = ListViewSortType.Text;
					break;
				case 1: //Application
					sortType = ListViewSortType.Text;
					break;
				case 2: //Name
					sortType = ListViewSortType.Text;
					break;
				case 3: //Last Modified
					sortType = ListViewSortType.Date;
					break;
				case 4: //Size
					// FillListView formats every size with FileSizeToKB, so all values share one
					// unit and can be compared as one-unit sizes.
					sortType = ListViewSortType.SizeOneUnit;
					break;
				case 5: //Path
					sortType = ListViewSortType.Text;
					break;

			}
			return sortType;
		}

        /// <summary>
        /// Fills the list view.
        /// </summary>
        /// <param name="listView">The list view.</param>
        public override void FillListView(ListView listView)
        {
            listView.Items.Clear();

            // Clearing happens before BeginUpdate, so only the adds are batched.
            listView.BeginUpdate();

            for (int i = 0; i < _results.Count; i++)
            {
                Backup backup = (Backup)_results[i];

                string[] itemData = new string[]
					{
						(backup.ClientName),
						(backup.AppId),
						(backup.Name),
						(backup.LastModifiedTimeDisplay),
						(FileSizeFunc.FileSizeToKB(backup.FileSize)),
						(backup.Path)
					};

                ListViewItem item = new ListViewItem(itemData, 0);
                // The Tag holds the index into _results, not the row's position. Sorting the list
                // view therefore does not break the link from a row back to its Backup.
                item.Tag = i;
                listView.Items.Add(item);

                // Pumps pending window messages after each row so the UI stays responsive on long
                // lists. Other UI events can therefore run while the fill is still in progress.
                Application.DoEvents();
            }

            listView.EndUpdate();
        }

        /// <summary>
        /// Sets the search criteria.
        /// </summary>
        /// <param name="searchCriteria">The search criteria.</param>
        public override void SetSearchCriteria(object searchCriteria)
        {
            _clientAppDataSet = searchCriteria as ClientAppDataSet;
        }

        /// <summary>
        /// Searches using the specified cancel operation.
        /// </summary>
        /// <param name="cancelOperation">The cancel operation.</param>
        public override void Search(ManualResetEvent cancelOperation)
        {
            // Each search starts a new list, but _totSize is not reset here. Without a Clear
            // beforehand, the new sizes add onto the previous total.
            _results = new ArrayList();
            try
            {
                // Each cast below needs the column to exist, hold that exact type and not be
                // DBNull. Any mismatch throws and ends the loop in the catch below.
                DataRow[] foundRows = _clientAppDataSet.DataTable.Select(_clientAppDataSet.Filter);

                Backup backup;
                foreach (DataRow row in foundRows)
                {
                    backup = new Backup();
                    backup.ClientName = (string) row["ClientName"];
                    backup.AppId = (string) row["AppId"];
                    backup.Name = (string) row["Name"];
                    backup.FileSize = (long) row["FileSize"];
                    backup.LastModifiedTime = (DateTime) row["LastModifiedTime"];
                    backup.Path = (string) row["Path"];
                    backup.IsFileBased = (bool) row["IsFileBased"];
                    backup.IsFolderBased = (bool) row["IsFolderBased"];
                    backup.IncludedFilePatterns = (string[]) row["IncludedFilePatterns"];

                    // For Outlook Express entries, the displayed name is derived from the path
                    // through ObjectNode instead of taken from the row.
                    if (backup.AppId == Dratavo.CDPClientCore.ApplicationBackupItem.MSOutlookExpress)
                    {
                        backup.Name = ObjectNode.MSOutlookExpressPathToName(backup.Path);
                    }

                    // Every matching row adds to the total, including rows that AddBackup merges.
                    // The total therefore equals the sum of all selected FileSize values.
                    _totSize += backup.FileSize;
                    AddBackup(backup);
                }
            }
            catch (Exception e)
            {
                // Items added before the failure stay in _results, but Successful now returns
                // false.
                ErrorOccurred = true;
                AppMonitor.getInstance().logException(e);
            }
        }

        /// <summary>
        /// Adds the backup.
        /// </summary>
        /// <param name="newBackup">The new backup.</param>
        private void AddBackup(Backup newBackup)
        {
            int index = FindBackup(newBackup);
            if (index >= 0)
            {
                Backup oldBackup = (Backup) _results[index];
                newBackup.FileSize = newBackup.FileSize + oldBackup.FileSize;
                _results[index] = newBackup;
            }
            else
            {
                _results.Add(newBackup);
            }
        }

        /// <summary>
        /// Finds the specified new backup.
        /// </summary>
        /// <param name="newBackup">The new backup.</param>
        /// <returns></returns>
        private int FindBackup(Backup newBackup)
        {
            int index = -1;
            // A linear scan over the results gathered so far, so Search costs grow with the square
            // of the number of rows. A match needs all four of AppId, ClientName, Path and Name to
            // be equal.
            for (int i = 0; i < _results.Count; i++)
            {
                Backup oldBackup = (Backup) _results[i];
                if ((oldBackup.AppId == newBackup.AppId) &&
                    (oldBackup.ClientName == newBackup.ClientName) &&
                    (oldBackup.Path == newBackup.Path) &&
                    (oldBackup.Name == newBackup.Name))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Trims the revisions.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="index">The index.</param>
        public override void TrimRevisions(IWin32Window owner, int index)
        {
            // do nothing;
        }

        /// <summary>
        /// Trims the revisions.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="indexList">The index list.</param>
        public override void TrimRevisions(IWin32Window owner, ArrayList indexList)
        {
            // do nothing;
        }

        /// <summary>
        /// Restores the selected item.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="index">The index.</param>
        public override void RestoreFile(IWin32Window owner, int index)
        {
            // GetCanRestore always returns true here. An item that is neither file-based nor
            // folder-based falls through both branches and nothing happens.
            if (GetCanRestore(index))
            {
                Backup backup = (Backup) _results[index];

                if (backup.IsFileBased)
                {
                    // The full path is rebuilt from the stored folder Path and the item Name.
                    RestoreCommand.restoreRevision(backup.ClientName, backup.Path + Path.DirectorySeparatorChar + backup.Name);
                }
                else if (backup.IsFolderBased)
                {
                    RestoreFolder(backup);
                }
            }
        }

        /// <summary>
        /// Restores the folder.
        /// </summary>
        /// <param name="backup">The backup.</param>
        /// <returns></returns>
        public bool RestoreFolder(Backup backup)
        {
            bool result = false;
            try
            {
                // Can throw because it talks to the server. The catch below logs the exception and
                // the method returns false.
                FolderBasedFileCollection backupFileCollection 
                    = GetFolderBasedFileCollection(backup);

                ArrayList restoreDateTimeSet
                    = backupFileCollection.GetRestoreDateTimeSet();

                ArrayList restoreDateTimeList = new ArrayList();
                foreach (FileRevision fileRevision in restoreDateTimeSet)
                {
                    // Only the modification times of the restore points are passed to the date
                    // dialog.
                    restoreDateTimeList.Add(fileRevision.Modified);
                }

                // Prompt for Restore DateTime
                FolderVersionDialog volumeDialog
                     = new FolderVersionDialog
                        (
                            AppIdToAppDescription(ApplicationBackupItem.MSOutlookExpress),
                            backup.ClientName,
                            restoreDateTimeList
                        );

                if (volumeDialog.ShowDialog() == DialogResult.OK)  
                {
                    DateTime restoreDateTime
                        = volumeDialog.RestoreDt;

                    // Prompt for Restore Path
                    FolderBrowserDialog selectNewPathDialog
                         = new FolderBrowserDialog();

                    selectNewPathDialog.ShowNewFolderButton
                        = true;

                    if (selectNewPathDialog.ShowDialog() == DialogResult.OK) 
                    {
                        // Picks the set of file revisions that GetRevisionSetAsOf returns for the
                        // chosen date.
                        ArrayList restoreFileSet
                            = backupFileCollection.GetRevisionSetAsOf(restoreDateTime);

                        ArrayList restoreList = new ArrayList();
                        foreach (FileRevision fileRevision in restoreFileSet)
                        {
                            RestoreFileGroupProgress.FileToRestore fileToRestore
                                = new RestoreFileGroupProgress.FileToRestore();

                            fileToRestore.Name = fileRevision.FileName;
                            // This is the file's location inside the backup. The destination
                            // folder is passed separately to RestoreFileGroupProgress.
                            fileToRestore.Path 
                                = backup.Path + Path.DirectorySeparatorChar + fileRevision.FileName;
                            fileToRestore.RevisionId = fileRevision.RevisionId;

                            restoreList.Add(fileToRestore);
                        }

                        // Restore!
                        RestoreFileGroupProgress restoreProgress 
                             = new RestoreFileGroupProgress
                                    (
                                        backup.ClientName,
                                        restoreList,
                                        selectNewPathDialog.SelectedPath
                                    );

                        // Modal, so RestoreFolder does not return until the restore dialog is
                        // closed.
                        restoreProgress.ShowDialog();
                    }

                    // Set once a restore date is confirmed, even if the destination dialog was
                    // then cancelled. Only cancelling the date dialog or an exception leaves the
                    // result false.
                    result = true;
                }
            }
            catch (System.Exception e)
            {
                AppMonitor.getInstance().logException(e);
            }

            return result;
        }

        private string AppIdToAppDescription(string appId)
        {
            string result = String.Empty;

            ApplicationBackupItem[] apps 
                = ApplicationBackupItem.getApplications();

            // No break, so if several applications share the id the last one wins. With no match,
            // the result is an empty string.
            foreach (ApplicationBackupItem app in apps)
            {
                if (app.Id == appId)
                {
                    result = app.Description;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the folder based file collection.
        /// </summary>
        /// <param name="backup">The backup.</param>
        /// <returns></returns>
        private FolderBasedFileCollection GetFolderBasedFileCollection(Backup backup)
        {
            DratavoClientConnection conn = null;
            try
            {
                // There is no catch here. Exceptions go back to RestoreFolder after the finally
                // block closes the connection.
                conn = DratavoConnectionManager.OpenConnection();
                // Impersonation comes first so that GetFolder and GetRevisions see this agent's
                // backup.
                conn.ImpersonateClient(backup.ClientName);

                FolderBasedFileCollection backupFileCollection
                    = new FolderBasedFileCollection();

                BackupFolderInfo subFolder = conn.GetFolder(backup.ClientName, backup.Path);
                foreach (BackupFileInfo fileInfoItem in subFolder.Files)
                {
                    // An empty pattern list takes every file. Otherwise the file name must match
                    // at least one pattern.
                    if (
                            (backup.IncludedFilePatterns.Length == 0)
                            ||
                            ObjectNode.NameMatchesPatterns(fileInfoItem.Name, backup.IncludedFilePatterns)
                        )
                    {
                        BackupRevision[] revisions =
                            conn
                                .GetRevisions
                                    (
                                        backup.Path + Path.DirectorySeparatorChar +
                                        fileInfoItem.Name
                                    );

                        // Each revision of each included file becomes its own FileRevision in the
                        // collection.
                        foreach (BackupRevision fileRevisionInfoItem in revisions)
                        {
                            FileRevision fileRevision
                                = new FileRevision
                                    (
                                        fileInfoItem.Name,
                                        fileRevisionInfoItem.LastModifiedTime,
                                        (long)fileRevisionInfoItem.Size,
                                        0,
                                        fileRevisionInfoItem.ID
                                    );

                            backupFileCollection.Add(fileRevision);
                        }
                    }
                }

                return backupFileCollection;
            }
            finally
            {
                DratavoConnectionManager.CloseConnection(conn);
            }
        }

        /// <summary>
        /// Gets the item details.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="itemDesc">The item desc.</param>
        /// <param name="canRestore">if set to <c>true</c> [can restore].</param>
        /// <param name="canTrimRev">if set to <c>true</c> [can trim rev].</param>
        public override void GetItemDetails(int index, out string itemName, out string itemDesc, out bool canRestore, out bool canTrimRev)
        {
            // index is a position in _results, which is the value FillListView stored in each
            // row's Tag.
            Backup backup = (Backup) _results[index];

            itemName = backup.Name;
            itemDesc = FileSizeFunc.FileSizeToBestFit(backup.FileSize) +
                " " + backup.LastModifiedTimeDisplay;

            // canRestore is always true and canTrimRev always false, because the two methods below
            // return constants.
            canRestore = GetCanRestore(index);
            canTrimRev = GetCanTrimRev(index);
        }

        /// <summary>
        /// Gets the can restore.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public override bool GetCanRestore(int index)
        {
            return true;
        }

        /// <summary>
        /// Gets the can trim rev.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public override bool GetCanTrimRev(int index)
        {
            // Trimming is not supported for these items, which matches the TrimRevisions overloads
            // doing nothing.
            return false;
        }

        /// <summary>
        /// Gets the search location long.
        /// </summary>
        /// <returns></returns>
        public override string GetSearchLocationLong()
        {
            return String.Empty;
        }

        /// <summary>
        /// Gets the search location short.
        /// </summary>
        /// <returns></returns>
        public override string GetSearchLocationShort()
        {
            return String.Empty;
        }

        /// <summary>
        /// Gets the count display.
        /// </summary>
        /// <value></value>
        public override string CountDisplay
        {
            get
            {
                CDPLang lang = CDPLang.GetCDPLang();
                int count = 0;
                // Before the first search Results is null, and the count shows as 0.
                if (Results != null)
                    count = Results.Count;

                string suffix = lang.GetString("T1191", "Objects");
                // Only a count of exactly 1 uses the singular; 0 uses the plural. For example,
                // 1234 gives "1,234 Objects" under a culture that groups digits with commas.
                if (count == 1)
                    suffix = lang.GetString("T1184", "Object");

                return count.ToString("n0") + " " + suffix;
            }
        }
    }
}
