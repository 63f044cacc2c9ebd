/*
 * Runs a file search over database records of files, their revisions, directories and owners, and
 * shows the hits in a WinForms list view. SetSearchCriteria must be called first, because Search
 * reads the stored criteria to assemble one SQL query with a clause for each filter that is set.
 * Search loads the directory tree into _clientDirsAL and _clientDirsHT so that each row can be
 * given a full path and rows in restricted folders can be dropped. FillListView then shows
 * _results, and the restore, trim and detail members look up a File by its index in _results.
 */
using System;
using System.Globalization;
using System.Data;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Threading;

using dratavo.app.ui;
using dratavo.apps.enterprise.reporting;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using dratavo.arch.lang;
using dratavo.arch.ui;
using dratavo.arch.explorer;
using Dratavo.CDPClientCore;


namespace dratavo.apps.enterprise.search
{
    /// <summary>
    /// Builds on SearchLogicBase and uses the inherited _results, _totSize, _avgRevs, _maxResults,
    /// _name and _clientName fields.
    /// </summary>
    public class SearchLogicFile : SearchLogicBase
    {
        #region Private Members

        /// <summary>
        /// Set by SetSearchCriteria. Search, GetSearchLocationLong and GetSearchLocationShort
        /// dereference it, so they fail with a NullReferenceException if no criteria were set.
        /// </summary>
        FileSearchCriteria  _searchCriteria;
        /// <summary>
        /// Directory objects in the order the directory query returns them, which is sorted by
        /// parentId. GetDirChildren depends on that order.
        /// </summary>
        private ArrayList   _clientDirsAL;
        /// <summary>
        /// The same Directory objects keyed by DirectoryId, so a parent or a file's folder is found
        /// in one lookup.
        /// </summary>
        private Hashtable   _clientDirsHT;

        /// <summary>
        /// Supplies the image index for each row from the file name.
        /// </summary>
        IconList            _iconList;
        
        #endregion

        #region Public Members
        
        public SearchLogicFile( IconList iconList ) : base()
        {
            _name       = CDPLang.GetCDPLang().GetString("T1437", "File Search");
            _clientDirsAL = new ArrayList();
            _clientDirsHT = new Hashtable();
            // Used as the SQL "limit". Restricted rows are removed after the limit is applied, so
            // a search can return fewer rows than this even when more files match.
            _maxResults = 50000;
            _iconList   = iconList;
        }

        /// <summary>
        /// The column order here must match the cols array built in FillListView and the column
        /// numbers used by getSortType.
        /// </summary>
        public override void SetListViewColumns( System.Windows.Forms.ListView listView )
        {
            listView.Columns.Clear();

            // headers
            CDPLang lang = CDPLang.GetCDPLang();
            listView.Columns.Add( lang.GetString("T1048", "Name"),          150, HorizontalAlignment.Left  );
            listView.Columns.Add( lang.GetString("T1141", "Agent"),         100, HorizontalAlignment.Left  );
            listView.Columns.Add( lang.GetString("T1172", "Path"),          200, HorizontalAlignment.Left  );
            listView.Columns.Add( lang.GetString("T1438", "Modified"),      100, HorizontalAlignment.Left  );
            listView.Columns.Add( lang.GetString("T1051", "Size"),           75, HorizontalAlignment.Right  );
            listView.Columns.Add( lang.GetString("T1087", "Revisions"),      50, HorizontalAlignment.Right  );
        }

        /// <summary>
        /// Set the sort options for the list view.
        /// </summary>
        /// <param name="listView">The list view.</param>
        /// <param name="subSortTextCol">Which column is the text sort</param>
        public override void setSortOptions(System.Windows.Forms.ListView listView, ref int subSortTextCol)
        {
            // With Sorting set to None, the control keeps rows in insertion order, which is the
            // query's order.
            listView.Sorting = System.Windows.Forms.SortOrder.None;
            listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
            // Column 0, the file name, is reported as the text sub-sort column.
            subSortTextCol = 0;
        }

        /// <summary>
        /// Gets the sort flags for the passed in column.
        /// </summary>
        /// <param name="column">The column.</param>
        public override dratavo.arch.explorer.ListViewSortType getSortType(int column)
        {            
            // Any column number outside 0 to 5 falls back to text sorting.
            ListViewSortType sort = ListViewSortType.Text;
            switch (column)
            {
                case 0:                
                case 1: 
                case 2:
                    sort = ListViewSortType.Text;
                    break;
                case 3: 
                    sort = ListViewSortType.Date;
                    break;
                // The size column shows KB text and the revisions column shows grouped numbers
                // ("n0"), so both use the SizeOneUnit comparison rather than plain text.
                case 4: 
                case 5:
                    sort = ListViewSortType.SizeOneUnit;
                    break;
            }
            return sort;
        }

        
        public override void FillListView(ListView listView)
        {
            // Every item is built into an array first and the control gets them all in a single
            // AddRange, which avoids one repaint per row.
            ListViewItem[] items = new ListViewItem[_results.Count];
            for ( int i = 0; i < _results.Count; i++ )
            {
                File file = (File)_results[i];
                string[] cols = new string[6];
                cols[0] = file.Name;
                cols[1] = file.Client;
                cols[2] = file.Path;
                cols[3] = file.ModifiedDisplay;
                cols[4] = FileSizeFunc.FileSizeToKB(file.FileSize);
                cols[5] = file.Revisions.ToString("n0");
                
                int imageIdx = _iconList.GetIconIdx(file.Name, true, 100);
                items[i] = new ListViewItem(cols, imageIdx);
                // Tag holds the row's index into _results, so a selected item still maps to its
                // File after the user re-sorts the view.
                items[i].Tag = i;

                // Pumps the message loop once every 100 rows so the window stays responsive while
                // a large result set (up to 50,000 rows) is prepared.
                if (i % 100 == 0)
                {
                    Application.DoEvents();
                }
            }

            // Clearing and adding inside BeginUpdate and EndUpdate makes the list repaint only
            // once.
            listView.BeginUpdate();
            listView.Items.Clear();
            listView.Items.AddRange(items);
            listView.EndUpdate();
        }


        /// <summary>
        /// The explicit cast throws InvalidCastException for any object that is not a
        /// FileSearchCriteria. The client name is also copied into the base class's _clientName.
        /// </summary>
        public override void SetSearchCriteria( object searchCriteria )
        {
            _searchCriteria = (FileSearchCriteria)searchCriteria;
            _clientName = ((FileSearchCriteria)searchCriteria).ClientName;
        }

        
        /// <summary>
        /// Builds independent " and ..." fragments for name, date, size, version count, offsite
        /// state, client and folder, joins them onto a fixed select, runs the query, and turns each
        /// row into a File. Cancellation is checked once before the directories are loaded and
        /// again after each row.
        /// </summary>
        public override void Search(ManualResetEvent cancelOperation)
        {
            // Results are replaced on every search. _totSize is only added to below and is not
            // reset in this method.
            _results = new ArrayList();
            
            long        revisionTotal   = 0;
            string      whereClause     = string.Empty;

            string      nameFilter = string.Empty;
            // A name that contains "*" is used as a pattern, so "*.doc" becomes "%.doc". Any other
            // name is matched as a substring, so "report" becomes "%report%".
            if (_searchCriteria.FileName != string.Empty)
            {
                string nameClause = string.Empty;
                if (_searchCriteria.FileName.IndexOf("*") >= 0)
                {
                    nameClause = _searchCriteria.FileName.Replace("*", "%");
                }
                else
                {
                    nameClause = "%" + _searchCriteria.FileName + "%";
                }
                // ILIKE matches without regard to case. Single quotes are doubled before the value
                // is placed inside the quoted literal.
                nameFilter = "and f.name ilike '" + EscapeSqlLiteral(nameClause) + "'";
            }

            string      dateClause = string.Empty;
            if (_searchCriteria.ModifiedSpec != RangeSpecification.NotSpecified)
            {
                if (_searchCriteria.ModifiedSpec == RangeSpecification.LessThan)
                {
                    // ToFileTime gives 100-nanosecond ticks since 1601 UTC. Dividing by
                    // TicksPerMillisecond (10,000) gives milliseconds, which is the unit of the
                    // stored modified column. For example, 10,000,000 ticks becomes 1,000 ms.
                    long date = (_searchCriteria.Modified1.ToFileTime() / TimeSpan.TicksPerMillisecond);
                    dateClause = " and modified <= " + date.ToString(CultureInfo.InvariantCulture) + "";
                }
                
                if (_searchCriteria.ModifiedSpec == RangeSpecification.GreaterThan)
                {
                    long date = (_searchCriteria.Modified1.ToFileTime() / TimeSpan.TicksPerMillisecond);
                    dateClause = " and modified >= " + date.ToString(CultureInfo.InvariantCulture) + "";
                }

                // EqualTo matches the 24 hours starting at Modified1, with both ends inclusive.
                if (_searchCriteria.ModifiedSpec == RangeSpecification.EqualTo)
                {
                    long date = (_searchCriteria.Modified1.ToFileTime() / TimeSpan.TicksPerMillisecond);
                    long date2 = (_searchCriteria.Modified1.AddDays(1.0).ToFileTime() / TimeSpan.TicksPerMillisecond);
                    dateClause = " and modified >= " + date.ToString(CultureInfo.InvariantCulture) + " and modified <= " + date2.ToString(CultureInfo.InvariantCulture);
                }

                // Between runs from Modified1 to one day past Modified2, so files changed anywhere
                // on Modified2's day are included.
                if (_searchCriteria.ModifiedSpec == RangeSpecification.Between)
                {
                    long date = (_searchCriteria.Modified1.ToFileTime() / TimeSpan.TicksPerMillisecond);
                    long date2 = (_searchCriteria.Modified2.AddDays(1.0).ToFileTime() / TimeSpan.TicksPerMillisecond);
                    dateClause = " and modified >= " + date.ToString(CultureInfo.InvariantCulture) + " and modified <= " + date2.ToString(CultureInfo.InvariantCulture);
                }
            }

            string      sizeClause = string.Empty;
            // The size bounds are compared directly with the stored fileSize values, and every
            // bound is inclusive.
            if (_searchCriteria.FileSizeSpec != RangeSpecification.NotSpecified)
            {
                if (_searchCriteria.FileSizeSpec == RangeSpecification.LessThan)
                {
                    long size = _searchCriteria.FileSize1;
                    sizeClause = " and fileSize <= " + size.ToString(CultureInfo.InvariantCulture) + "";
                }

                if (_searchCriteria.FileSizeSpec == RangeSpecification.GreaterThan)
                {
                    long size = _searchCriteria.FileSize1;
                    sizeClause = " and fileSize >= " + size.ToString(CultureInfo.InvariantCulture) + "";
                }

                if (_searchCriteria.FileSizeSpec == RangeSpecification.EqualTo)
                {
                    long size = _searchCriteria.FileSize1;
                    sizeClause = " and fileSize = " + size.ToString(CultureInfo.InvariantCulture) + "";
                }

                if (_searchCriteria.FileSizeSpec == RangeSpecification.Between)
                {
                    long size = _searchCriteria.FileSize1;
                    long size2 = _searchCriteria.FileSize2;
                    sizeClause = " and fileSize >= " + size.ToString(CultureInfo.InvariantCulture) + " and fileSize <= " + size2.ToString(CultureInfo.InvariantCulture);
                }
            }

            string      versionClause = string.Empty;
            // A correlated subquery counts all revision rows for the file. The version filters
            // compare that count, and the same count is selected as "revisions".
            string revCountClause = "(select count(*) from revision r where r.fileId = f.fileId)";
            if (_searchCriteria.VersionsSpec != RangeSpecification.NotSpecified)
            {
            
                if (_searchCriteria.VersionsSpec == RangeSpecification.LessThan)
                {
                    long endNum = _searchCriteria.Versions1;

                    versionClause = " and " + revCountClause + " <= " + endNum.ToString(CultureInfo.InvariantCulture) + "";
                }

                if (_searchCriteria.VersionsSpec == RangeSpecification.GreaterThan)
                {
                    long endNum = _searchCriteria.Versions1;

                    versionClause = " and " + revCountClause + " >= " + endNum.ToString(CultureInfo.InvariantCulture) + "";
                }

                if (_searchCriteria.VersionsSpec == RangeSpecification.EqualTo)
                {
                    long endNum = _searchCriteria.Versions1;

                    versionClause = " and " + revCountClause + " = " + endNum.ToString(CultureInfo.InvariantCulture) + "";
                }
            
                if (_searchCriteria.VersionsSpec == RangeSpecification.Between)
                {
                    long startNum = _searchCriteria.Versions1;
                    long endNum = _searchCriteria.Versions2;

                    // Both bounds are inclusive. With Versions1 = 2 and Versions2 = 5, a file with
                    // 2, 3, 4 or 5 revisions matches.
                    versionClause = " and " + revCountClause + " >= " + startNum.ToString(CultureInfo.InvariantCulture) + " and " + revCountClause + " <= " + endNum.ToString(CultureInfo.InvariantCulture) + "";
                }
            }

            string      existsOffsiteClause = string.Empty;
            // Off adds no clause. Yes keeps only files whose latest selected revision has a
            // parentRevision, and No keeps only files whose latest selected revision has none.
            if (_searchCriteria.ExistsOffsite != TriValue.Off)
            {
                switch (_searchCriteria.ExistsOffsite)
                {
                    case TriValue.Yes:
                        existsOffsiteClause = " and (parentRevision is not null)";
                        break;

                    case TriValue.No:
                        existsOffsiteClause = " and (parentRevision is null)";
                        break;
                }
            }

            string      offsiteClause = string.Empty;
            if (_searchCriteria.PendingOffsite != TriValue.Off)
            {
                string dirOffsiteClause = "(select offsite from directory d where d.directoryId = f.directoryId)";

                switch (_searchCriteria.PendingOffsite)
                {
                    case TriValue.Yes:
                        offsiteClause = " and " + dirOffsiteClause + " = true";
                        // This block runs after the ExistsOffsite block, so PendingOffsite = Yes
                        // replaces any ExistsOffsite clause. The result is files in
                        // offsite-flagged directories whose revision has no parentRevision.
                        // PendingOffsite = No adds nothing.
                        existsOffsiteClause = " and (parentRevision is null)";
                        break;

                    case TriValue.No:
                        break;
                }
            }


            // Returns before any database work if cancellation was already signalled, which leaves
            // _results empty.
            if (cancelOperation.WaitOne(0, false))
            {
                return;
            }


            string      clientClause = string.Empty;
            string dirClause = string.Empty;
            if (_searchCriteria.ClientName != string.Empty)
            {
                // If GetOwnerId fails, it returns 0. The filter then becomes "f.ownerId = 0", and
                // LoadClientDirs(0) loads every directory.
                ulong ownerId  = GetOwnerId(_searchCriteria.ClientName);
                clientClause = " and f.ownerId = " + ownerId.ToString(CultureInfo.InvariantCulture);
                LoadClientDirs(ownerId);

                // The folder filter is applied only together with a client name, because folder
                // paths are resolved within that client's directory tree.
                if (_searchCriteria.FolderName != string.Empty)
                {
                    string dirList = GetDirListForClientPath(_searchCriteria.ClientName, _searchCriteria.FolderName);
                    dirClause = " and directoryId in (" + dirList + ")";
                }
            }
            else
            {
                // With no client selected, directories for all owners are loaded so that every row
                // can still be given a path.
                LoadClientDirs();
            }
            

            StringBuilder sb = new StringBuilder();
            sb.Append("select f.fileId, f.directoryId, f.name, r.modified, r.fileSize, parentRevision, ");
            sb.Append("(select count(*) from revision r where r.fileId = f.fileId) as revisions, ");
            sb.Append("(select offsite from directory d where d.directoryId = f.directoryId) as offsite, o.name as client ");
            sb.Append("from file f ");
            // Joins only the revision with the highest revisionId whose attributes start with
            // "WinNT:FA=". A file with no such revision drops out of the inner join. The modified
            // and fileSize values come from that revision.
            sb.Append("join revision r on r.fileId = f.fileId and r.revisionId = (select max(revisionId) from revision r2 where r2.fileId = r.fileId and r2.attributes like 'WinNT:FA=%') ");
            sb.Append("join owner o on o.ownerId = f.ownerId ");

            sb.Append(nameFilter);
            sb.Append(dateClause);
            sb.Append(sizeClause);
            sb.Append(clientClause);
            sb.Append(versionClause);
            sb.Append(offsiteClause);
            sb.Append(existsOffsiteClause);
            sb.Append(dirClause);

            // Appended last, after all filter clauses.
            sb.Append(" limit " + this._maxResults.ToString(CultureInfo.InvariantCulture));

            string query = sb.ToString();
            
            DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
            DataTable dTable = new DataTable();
            conn.GetRecordSet(query, dTable);
            
            foreach ( DataRow row in dTable.Rows )
            {
                File file = new File();
                // The database values are read as unsigned integers. fileSize and revisions go
                // through ulong before being narrowed to long.
                file.FileId = (ulong)row["fileId"];
                file.DirectoryId = (ulong)row["directoryId"];
                file.Name = row["name"].ToString();
                file.FileSize = (long)(ulong)row["fileSize"];
                file.Offsite = (bool)row["offsite"];
                // A NULL parentRevision leaves the default value of 0.
                if (!(row["parentRevision"] is System.DBNull))
                {
                    file.ParentRevision = (ulong)row["parentRevision"];
                }
                file.Revisions = (long)(ulong)row["revisions"];
                // these are offsets from 1601 in ms
                long dateMs = (long)(ulong)row["modified"];
                // This reverses the conversion used in the filters. Milliseconds times 10,000
                // gives ticks counted from year 1, and AddYears(1600) moves the origin to 1601.
                // Because the DateTime kind is Unspecified, ToLocalTime treats the value as UTC.
                DateTime utc = new DateTime(dateMs * TimeSpan.TicksPerMillisecond);
                file.Modified = utc.AddYears(1600).ToLocalTime();
                file.Client = row["client"].ToString();
                // A directory that was not loaded gives an empty path, and the file is still kept.
                Directory dir = (Directory)_clientDirsHT[file.DirectoryId];
                file.Path = (dir == null) ? "" : dir.Path;
                // Files in restricted folders are skipped and are not added to the size or
                // revision totals. Restriction is set only for non-admin users.
                if (dir == null || ( ! dir.IsRestricted) )
                {
                    _results.Add( file );
                    _totSize += file.FileSize;
                    revisionTotal += file.Revisions;
                }
                
                // stop if the operation was cancelled
                if ( cancelOperation.WaitOne(0, false) )
                {
                    break;
                }
            }

            // The average is computed only from kept rows, and only when there is at least one,
            // which avoids dividing by zero. After a cancel it covers the partial result.
            if ( _results.Count > 0 )
            {
                _avgRevs = (double)revisionTotal / _results.Count;
            }
        }

        
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, turning
        /// "it's" into "it''s". A null value is returned unchanged.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            if (value == null)
                return value;
            return value.Replace("'", "''");
        }

        
        /// <summary>
        /// Gives a directory its full path by joining ancestor names with the platform separator,
        /// and sets IsRestricted for non-admin users. Ancestors are resolved recursively, and a
        /// non-empty Path marks a directory as already done, so each chain is walked only once.
        /// </summary>
        private void SetDirectoryPathAccess(Directory _dir, bool _isAdmin)
        {
            // A ParentId of 0 marks a root, whose path is its own name. Roots are recomputed on
            // every call.
            if (_dir.ParentId == 0)
            {
                _dir.Path = _dir.Name;
                if (!_isAdmin)
                    _dir.IsRestricted = ClientUtility.isFolderRestricted(_dir.Path);
            }
            else
            {
                if (_dir.Path == null || _dir.Path.Length == 0)
                {
                    Directory parent = (Directory)_clientDirsHT[_dir.ParentId];
                    // If the parent was not loaded, the directory falls back to its own name as
                    // the path.
                    if (parent == null)
                    {
                        _dir.Path = _dir.Name;
                    }
                    else
                    {
                        SetDirectoryPathAccess(parent, _isAdmin);
                        // If the parent resolves to an empty path, the directory uses just its own
                        // name, which avoids a leading separator.
                        if (parent.Path.Length > 0)
                            _dir.Path = parent.Path + System.IO.Path.DirectorySeparatorChar + _dir.Name;
                        else
                            _dir.Path = _dir.Name;
                    }

                    // Restriction is inherited: a child of a restricted parent is restricted
                    // without checking its own path. Otherwise its full path is checked. For
                    // admins IsRestricted stays false.
                    if (!_isAdmin)
                    {
                        _dir.IsRestricted = (parent != null && parent.IsRestricted);
                        if (!_dir.IsRestricted )
                            _dir.IsRestricted = ClientUtility.isFolderRestricted(_dir.Path);
                    }
                }
            }
        }

        
        /// <summary>
        /// Turns a client folder path into a comma-separated list of directory ids covering that
        /// folder and all folders below it, for use in an SQL "in (...)" list. An empty rootDir
        /// gives an empty string.
        /// </summary>
        private string GetDirListForClientPath(string clientName, string rootDir)
        {
            StringBuilder sb = new StringBuilder();
            if (rootDir != string.Empty)
            {
                // For example, "a\b" on Windows splits into "a" and "b". The walk starts at parent
                // 0, finds the root named "a", then finds that root's child named "b".
                string[] split = rootDir.Split(new Char [] {System.IO.Path.DirectorySeparatorChar});
                ulong dirId = 0;
                for ( int i = 0; i < split.Length; i++)
                {
                    foreach ( Directory dir in _clientDirsAL )
                    {
                        // Names are compared after trailing separators are trimmed. If a segment
                        // has no match, dirId keeps the last matched level. If even the first
                        // segment fails, it stays 0.
                        if ( dir.ParentId == dirId && dir.Name.TrimEnd(System.IO.Path.DirectorySeparatorChar) == split[i] )
                        {
                            dirId = dir.DirectoryId;
                            break;
                        }
                    }
                }
                
                // The matched folder's own id comes first and its descendants follow, giving a
                // list like "12,15,16".
                sb.Append(dirId.ToString());
                GetDirChildren(dirId, sb);
            }
            
            return sb.ToString();
        }
        

        /// <summary>
        /// Appends ",id" for every descendant of dirId, depth first.
        /// </summary>
        private void GetDirChildren(ulong dirId, StringBuilder sb)
        {
            
            bool foundParent = false;
            foreach ( Directory dir in _clientDirsAL)
            {
                if ( dir.ParentId == dirId )
                {
                    sb.Append("," + dir.DirectoryId.ToString());
                    GetDirChildren(dir.DirectoryId, sb);
                    foundParent = true;
                }
                else if ( foundParent )
                {
                    // Because _clientDirsAL is sorted by parentId, all children of one parent are
                    // adjacent, so the scan can stop at the first non-match after a match. Without
                    // that order, children would be missed.
                    break;
                }
            }
        }

        
        /// <summary>
        /// Looks up the owner id for a client name. Any exception is logged and 0 is returned,
        /// including the out-of-range error when no owner row matches.
        /// </summary>
        private ulong GetOwnerId(string clientName)
        {
            ulong rvalID = 0;
            try
            {
                string query = "select ownerId from owner where name = '" + EscapeSqlLiteral(clientName) + "'";
                DratavoClientConnection client = DratavoConnectionManager.GetConnection();
                DataTable tbl = client.GetRecordSet(query, string.Empty);
                rvalID = (ulong)tbl.Rows[0]["ownerId"];
            }
            catch (Exception err)
            {
                AppMonitor.getInstance().logException(err);
            }
            return rvalID;
        }


        /// <summary>
        /// An owner id of 0 means no owner filter, so every directory is loaded.
        /// </summary>
        private void LoadClientDirs()
        {
            LoadClientDirs(0);
        }

        
        private void LoadClientDirs(ulong ownerId)
        {
            try
            {
                DratavoClientConnection client = DratavoConnectionManager.GetConnection();
                
                string query = string.Empty;
                if ( ownerId == 0 )
                {
                    // The "order by parentId" is required by the early exit in GetDirChildren.
                    query = "select directoryId, parentId, name from directory order by parentId";
                }
                else
                {
                    query = "select directoryId, parentId, name from directory where ownerId = " + ownerId.ToString(CultureInfo.InvariantCulture) + " order by parentId";
                }

                DataTable dirTable = client.GetRecordSet(query, string.Empty);
                bool isUserAdmin = client.IsAdmin;

                foreach ( DataRow row in dirTable.Rows )
                {
                    Directory dir = new Directory();
                    dir.DirectoryId = (ulong)row["directoryId"];
                    // A NULL parentId leaves ParentId at 0, so the directory is handled as a root.
                    if ( !(row["parentId"] is System.DBNull) )
                    {
                        dir.ParentId = (ulong)row["parentId"];
                    }
                    dir.Name = row["name"].ToString();
                    // An empty Path marks the directory as unresolved for SetDirectoryPathAccess.
                    dir.Path = "";
                    _clientDirsAL.Add( dir );
                    // Hashtable.Add throws on a key that is already present. The catch below logs
                    // that exception, and the paths are then not built.
                    _clientDirsHT.Add( dir.DirectoryId, dir );
                }

                // Paths are built only after every row is stored, so a parent listed after its
                // child can still be found in _clientDirsHT.
                for ( int i = 0; i < _clientDirsAL.Count; i++ )
                {
                    SetDirectoryPathAccess((Directory)_clientDirsAL[i], isUserAdmin);
                }
            }
            catch (Exception err)
            {
                AppMonitor.getInstance().logException(err);
            }
        }
        
        
        /// <summary>
        /// Rebuilds the file's full path from Path and Name and passes it, with the client name, to
        /// the revision-trimming command.
        /// </summary>
        public override void TrimRevisions(IWin32Window owner, int index)
        {
            File item = (File)this._results[index];
            FolderBackupCommand.trimFileRevisions(item.Client, item.Path + System.IO.Path.DirectorySeparatorChar + item.Name);
        }

        
        /// <summary>
        /// Shows a notice and returns when there are no indexes. Otherwise it asks the user to
        /// confirm the count, then runs the progress dialog, which calls TrimRevEvent for the items
        /// with the wait cursor shown.
        /// </summary>
        public override void TrimRevisions(IWin32Window owner, ArrayList indexList)
        {
            CDPLang lang = CDPLang.GetCDPLang();
            if (indexList.Count == 0)
            {
                MessageBox.Show(owner, lang.GetString("T1439","No files have old versions to remove."), Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            ProgressDialogEventHandler piHandler = new ProgressDialogEventHandler(TrimRevEvent);

            if (MessageBox.Show(owner, lang.GetString("T1440", "Trim Revisions for the following number of files:") + " " + indexList.Count.ToString( "n0" ) + " ?", Application.CompanyName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                using (new DratavoCursor(Cursors.WaitCursor))
                {
                    ProgressDialog pd = new ProgressDialog(indexList, piHandler);
                    pd.ShowDialog(owner);
                }
            }
        }


        /// <summary>
        /// Progress callback for the trim dialog. It trims the result at the given index and
        /// returns, in nextMessage, the name of the result at index + 1 for the dialog to show
        /// next.
        /// </summary>
        private bool TrimRevEvent(object index, out string nextMessage)
        {
            nextMessage = string.Empty;

            int item = (int)index;
            int nextItem = item + 1;
            
            try
            {
                // A negative index skips trimming, so an index of -1 only yields the name of
                // result 0.
                if (item >= 0)
                {
                    File file = (File)this._results[item];
                    FolderBackupCommand.trimFileRevisions(file.Client, file.Path + System.IO.Path.DirectorySeparatorChar + file.Name, true);
                }
                
                if ( nextItem < _results.Count )
                {
                    File file = (File)this._results[nextItem];
                    nextMessage = file.Name;
                }
            }
            catch (Exception ex)
            {
                AppMonitor.getInstance().logException(ex);
            }
            // Always returns false, whether or not the trim succeeded.
            return false;
        }


        /// <summary>
        /// Restores by client name and the full path built from Path and Name, as in TrimRevisions.
        /// </summary>
        public override void RestoreFile(IWin32Window owner, int index)
        {
            File item = (File)this._results[index];
            RestoreCommand.restoreRevision(item.Client, item.Path + System.IO.Path.DirectorySeparatorChar + item.Name);
        }
       
        /// <summary>
        /// Description text is the best-fit size plus the modified time, for example a size string
        /// followed by the short date and time. Both flags are always true here, whatever the
        /// revision count.
        /// </summary>
        public override void GetItemDetails(int index, out string itemName, out string itemDesc, out bool canRestore, out bool canTrimRev)
        {
            File item = (File)this._results[index];
            itemName = item.Name;
            itemDesc = FileSizeFunc.FileSizeToBestFit(item.FileSize) + " " + item.ModifiedDisplay;

            canRestore = true;
            canTrimRev = true;
        }

        
        /// <summary>
        /// Every result is reported as restorable.
        /// </summary>
        public override bool GetCanRestore(int index)
        {
            return true;
        }

        
        /// <summary>
        /// Trimming is offered only for a file with more than one revision. An index past the end
        /// of _results gives false instead of throwing.
        /// </summary>
        public override bool GetCanTrimRev(int index)
        {
            bool result = false;
            if (index < _results.Count)
            {
                File selected = (File)_results[index];
                result = (selected.Revisions > 1);
            }
            return result;
        }

        
        public override string GetSearchLocationLong()
        {
            string trimmedLoc = _searchCriteria.FolderName;
            return trimmedLoc;
        }
        
        
        /// <summary>
        /// Returns the last backslash-separated segment, so "a\b\c" gives "c". A trailing backslash
        /// gives an empty string.
        /// </summary>
        public override string GetSearchLocationShort()
        {
            if (_searchCriteria.FolderName != string.Empty)
            {
                string trimmedLoc = _searchCriteria.FolderName;
                string[] split = trimmedLoc.Split(new char [] {'\\'});
                return split[split.Length-1];
            }
            return string.Empty;
        }


        /// <summary>
        /// Uses the singular word only when the count is exactly 1, and formats the count with the
        /// language's number format. A null Results counts as 0.
        /// </summary>
        public override string CountDisplay
        {
            get
            {
                CDPLang lang = CDPLang.GetCDPLang();
                int count = 0;

                if (this.Results != null)
                {
                    count = this.Results.Count;
                }

                string resultType = lang.GetString("T1142", "Files");
                if (count == 1)
                {
                    resultType = lang.GetString("T1187", "File");
                }

                return count.ToString("n0", CDPLang.GetCDPLang().NumberFormatInfo) + " " + resultType;
            }
        }
        #endregion

        #region Directory
        /// <summary>
        /// A loaded directory row. Path and IsRestricted are filled in by SetDirectoryPathAccess
        /// after all rows are loaded.
        /// </summary>
        private class Directory
        {
            #region Private members
            public ulong   DirectoryId  = 0;
            public ulong   ParentId     = 0;
            public string  Name         = null;
            public string  Path         = null;
            public bool    Offsite      = false;
            public bool    IsRestricted = false;
            #endregion
        }
        #endregion

        #region File
        /// <summary>
        /// A value type, so a File cast out of _results is a copy, and changes made to that copy do
        /// not reach the stored item.
        /// </summary>
        public struct File
        {
            private ulong _fileId;
            private ulong _directoryId;
            private string _name;
            private string _client;
            private DateTime _modified;
            private long _fileSize;
            private ulong _parentRevision;
            private string _path;
            private long _revisions;
            private bool _offsite;

            #region Properties
            public ulong FileId
            {
                get { return _fileId; }
                set { _fileId = value; }
            }
            public ulong DirectoryId
            {
                get { return _directoryId; }
                set { _directoryId = value; }
            }
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            public string Client
            {
                get { return _client; }
                set { _client = value; }
            }
            public DateTime Modified
            {
                get { return _modified; }
                set { _modified = value; }
            }

            /// <summary>
            /// Short date and short time, formatted with the current culture.
            /// </summary>
            public string ModifiedDisplay
            {
                get
                {
                    return _modified.ToShortDateString() + " " + _modified.ToShortTimeString();
                }
            }

            public long FileSize
            {
                get { return _fileSize; }
                set { _fileSize = value; }
            }
            public ulong ParentRevision
            {
                get { return _parentRevision; }
                set { _parentRevision = value; }
            }
            public string Path
            {
                get { return _path; }
                set { _path = value; }
            }
            public long Revisions
            {
                get { return _revisions; }
                set { _revisions = value; }
            }
            public bool Offsite
            {
                get { return _offsite; }
                set { _offsite = value; }
            }
            private bool OffsiteCurrent
            {
                get { return false; }
            }
            #endregion
        }
        #endregion
    }
}
