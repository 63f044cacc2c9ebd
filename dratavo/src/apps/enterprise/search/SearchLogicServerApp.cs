/*
 * Turns a caller-supplied list of server-application backup records into search results, shows
 * them in a six-column list view and offers restore for a selected row. SetSearchCriteria must run
 * before Search, which copies each ClientAppInstObj into a Backup struct, adds its size and
 * revisions to running totals and works out the average revision count. FillListView,
 * GetItemDetails, GetCanRestore and RestoreFile then all address results by their position in
 * _results. Trimming revisions is not offered for these results. Restore is allowed only for the
 * local client, and only when the caller is an admin client or local management is enabled.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using dratavo.arch.explorer;
using dratavo.arch.lang;
using dratavo.app.connection.manager;
using dratavo.app.ui;
using dratavo.apps.enterprise.reporting;

namespace dratavo.apps.enterprise.search
{
	public class SearchLogicServerApp : SearchLogicBase
	{
		/// <summary>
		/// Criteria list stored by SetSearchCriteria and walked by Search; if Search runs while it
		/// is still null, the foreach throws and the catch there records it as an error.
		/// </summary>
		private ArrayList _clientAppInstObjs;

		public SearchLogicServerApp()
		{
			_name = CDPLang.GetCDPLang().GetString("T1442", "Server Application Search");
		}

		public override void SetListViewColumns(ListView listView)
		{
			listView.Columns.Clear();
			CDPLang lang = CDPLang.GetCDPLang();

			listView.Columns.Add(lang.GetString("T1141", "Agent"), 125, HorizontalAlignment.Left);
			listView.Columns.Add(lang.GetString("T1162", "Application"), 100, HorizontalAlignment.Left);
			listView.Columns.Add(lang.GetString("T1174", "Instance"), 125, HorizontalAlignment.Left);
			listView.Columns.Add(lang.GetString("T1184", "Object"), 125, HorizontalAlignment.Left);
			listView.Columns.Add(lang.GetString("T1051", "Size"), 75, HorizontalAlignment.Right);
			listView.Columns.Add(lang.GetString("T1087", "Revisions"), 50, HorizontalAlignment.Right);
		}
 
		/// <summary>
		/// Leaves the items in insertion order with clickable headers, and hands back column 2
		/// (Instance) through subSortTextCol.
		/// </summary>
		public override void setSortOptions(ListView listView, ref int subSortTextCol)
		{
			listView.Sorting = SortOrder.None;
			listView.HeaderStyle = ColumnHeaderStyle.Clickable;
			subSortTextCol = 2;
		}

		/// <summary>
		/// Any column index outside 0 to 5 keeps the initial Text value.
		/// </summary>
		public override ListViewSortType getSortType(int column)
		{
			ListViewSortType sortType = ListViewSortType.Text;

			switch (column)
			{
				case 0:
				case 1:
				case 2:
				case 3:
					sortType = ListViewSortType.Text;
					break;
				// Column 4 holds a size and column 5 a revision count: both sort by numeric value.
				case 5:
				case 4:
					sortType = ListViewSortType.SizeOneUnit;
					break;
			}

			return sortType;
		}

		/// <summary>
		/// Rebuilds every row from _results. Sizes are shown through FileSizeToMB, and revisions
		/// use "n0" group separators, so 12345 shows as "12,345" under an en-US culture.
		/// </summary>
		public override void FillListView(ListView listView)
		{
			listView.Items.Clear();
			listView.BeginUpdate();

			for (int i = 0; i < _results.Count; i++)
			{
				Backup backup = (Backup)_results[i];

				string[] itemData = new string[6];
				itemData[0] = backup.ClientName;
				itemData[1] = backup.AppId;
				itemData[2] = backup.InstanceId;
				itemData[3] = backup.ObjectId;
				itemData[4] = FileSizeFunc.FileSizeToMB(backup.FileSize);
				itemData[5] = backup.Revisions.ToString("n0");

				ListViewItem item = new ListViewItem(itemData, 0);
				// The Tag keeps the row's index into _results, so a row can be mapped back to its
				// Backup.
				item.Tag = i;
				listView.Items.Add(item);

				// Pumps pending window messages after each row so a long fill does not freeze the
				// window.
				Application.DoEvents();
			}

			listView.EndUpdate();
		}

		public override void SetSearchCriteria(object searchCriteria)
		{
			// A non-null argument that is not an ArrayList throws InvalidCastException; null is
			// stored as is.
			_clientAppInstObjs = (ArrayList)searchCriteria;
		}

		/// <summary>
		/// Each call replaces _results. Exceptions, including a list element that is not a
		/// ClientAppInstObj, set ErrorOccurred and are logged instead of propagating.
		/// </summary>
		public override void Search(ManualResetEvent cancelOperation)
		{
			long totRevs = 0;
			_results = new ArrayList();

			try
			{
				Backup backup;

				foreach (ClientAppInstObj obj in _clientAppInstObjs)
				{
					backup = new Backup();
					backup.ClientName = obj.ClientName;
					backup.AppId = obj.AppId;
					backup.InstanceId = obj.InstanceName;
					backup.ObjectId = obj.ObjName;
					backup.FileSize = obj.FileSize;
					// The int count from the criteria widens to long here.
					backup.Revisions = obj.Revisions;

					_results.Add(backup);
					_totSize += backup.FileSize;
					totRevs += backup.Revisions;

					// A zero-timeout poll of the cancel event. It runs after the current object is
					// added, so a cancelled search keeps every object read so far, including this
					// one.
					if (cancelOperation.WaitOne(0, false))
					{
						break;
					}
				}

				// Without this guard an empty result would divide 0.0 by 0.0 and give NaN.
				// Example: three objects with 2, 4 and 6 revisions give 12 / 3 = 4.0.
				if (_results.Count > 0)
				{
					_avgRevs = (double)totRevs / (double)_results.Count;
				}
			}
			catch (Exception e)
			{
				ErrorOccurred = true;
				AppMonitor.getInstance().logException(e);
			}
		}

		public override void TrimRevisions(IWin32Window owner, int index)
		{
			// Not Applicable: not implemented for ServerApp search result.
		}

		public override void TrimRevisions(IWin32Window owner, ArrayList indexList)
		{
			// Not Applicable: not implemented for ServerApp search result.
		}

		/// <summary>
		/// Returns silently when GetCanRestore refuses. Otherwise the connection impersonates the
		/// result's client, fetches that client's application list and restores through the first
		/// item whose Id equals AppId. If no item matches, nothing is restored.
		/// </summary>
		public override void RestoreFile(IWin32Window owner, int index)
		{
			if (!GetCanRestore(index))
			{
				return;
			}

			Backup result = (Backup)_results[index];
			dratavo.app.connection.DratavoClientConnection dratavoConnection = DratavoConnectionManager.GetConnection();

			dratavoConnection.ImpersonateClient(result.ClientName);

			Dratavo.CDPClientCore.ApplicationBackupItem[] backupItems = dratavoConnection.GetClientApplications();

			foreach (Dratavo.CDPClientCore.ApplicationBackupItem backupItem in backupItems)
			{
				if (backupItem.Id == result.AppId)
				{
					// The instance and the object are each wrapped in an ObjectName that uses the
					// same string for all three arguments.
					Dratavo.CDPClientCore.Application.ObjectName instance = new Dratavo.CDPClientCore.Application.ObjectName(result.InstanceId, result.InstanceId, result.InstanceId);
					Dratavo.CDPClientCore.Application.ObjectName database = new Dratavo.CDPClientCore.Application.ObjectName(result.ObjectId, result.ObjectId, result.ObjectId);
					AppBackupCommand.restoreBackupObject(result.ClientName, backupItem, instance, database);
					break;
				}
			}
		}

		public override void GetItemDetails(int index, out string itemName, out string itemDesc, out bool canRestore, out bool canTrimRev)
		{
			Backup result = (Backup)_results[index];
			itemName = result.ObjectId;
			// The description is the size in whichever unit FileSizeToBestFit picks.
			itemDesc = FileSizeFunc.FileSizeToBestFit(result.FileSize);
			canRestore = GetCanRestore(index);
			canTrimRev = GetCanTrimRev(index);
		}

		public override bool GetCanRestore(int index)
		{
			Backup result = (Backup)_results[index];
			// Both parts must hold: a result from another agent is refused even for an admin
			// client.
			return result.ClientName == DratavoConnectionManager.GetConnection().GetLocalClientName() && (AppMonitor.getInstance().isAdminClient() || IsLocalManagementEnabled);
		}

		public override bool GetCanTrimRev(int index)
		{
			// Always false, matching the TrimRevisions overloads that do nothing.
			return false;
		}

		public override string GetSearchLocationLong()
		{
			// Neither location method has anything to report for this search, so both return an
			// empty string.
			return string.Empty;
		}

		public override string GetSearchLocationShort()
		{
			return string.Empty;
		}

		public override string CountDisplay
		{
			get
			{
				CDPLang lang = CDPLang.GetCDPLang();

				int count = 0;
				// Count falls back to 0 when there are no results yet.
				if (Results != null)
				{
					count = Results.Count;
				}

				string objects = lang.GetString("T1191", "Objects");
				// Only exactly one uses the singular, so 0 gives "0 Objects", 1 gives "1 Object"
				// and 1234 gives "1,234 Objects".
				if (count == 1)
				{
					objects = lang.GetString("T1184", "Object");
				}

				string countDisplay = count.ToString("n0") + " " + objects;
				return countDisplay;
			}
		}

		/// <summary>
		/// A value type, so items cast out of _results are copies, and changing them does not
		/// change the stored result. Search fills only the first six properties.
		/// </summary>
		public struct Backup
		{
			private string _clientName;
			private string _appId;
			private string _instanceId;
			private string _objectId;
			private long _fileSize;
			private long _revisions;
			private Dratavo.CDPClientCore.Application.DataBackupType _backupType;
			private DateTime _creationDateTime;

			public string ClientName
			{
				get
				{
					return _clientName;
				}

				set
				{
					_clientName = value;
				}
			}

			public string AppId
			{
				get
				{
					return _appId;
				}

				set
				{
					_appId = value;
				}
			}

			public string InstanceId
			{
				get
				{
					return _instanceId;
				}

				set
				{
					_instanceId = value;
				}
			}

			public string ObjectId
			{
				get
				{
					return _objectId;
				}

				set
				{
					_objectId = value;
				}
			}

			public long FileSize
			{
				get
				{
					return _fileSize;
				}

				set
				{
					_fileSize = value;
				}
			}

			public long Revisions
			{
				get
				{
					return _revisions;
				}

				set
				{
					_revisions = value;
				}
			}

			public Dratavo.CDPClientCore.Application.DataBackupType BackupType
			{
				get
				{
					return _backupType;
				}

				set
				{
					_backupType = value;
				}
			}

			public string BackupTypeDisplay
			{
				get
				{
					// Returns the enum member's name, or null when _backupType matches no defined
					// member.
					return Enum.GetName(typeof(Dratavo.CDPClientCore.Application.DataBackupType), _backupType);
				}
			}

			public DateTime CreationDateTime
			{
				get
				{
					return _creationDateTime;
				}

				set
				{
					_creationDateTime = value;
				}
			}

			public string CreationDateTimeDisplay
			{
				get
				{
					// Both parts follow the current culture's short date and short time patterns.
					return _creationDateTime.ToShortDateString() + " " + _creationDateTime.ToShortTimeString();
				}
			}
		}

		/// <summary>
		/// Input record expected in the ArrayList given to SetSearchCriteria. Its Revisions is an
		/// int, while Backup.Revisions is a long.
		/// </summary>
		public struct ClientAppInstObj
		{
			public string ClientName;
			public string AppId;
			public string InstanceName;
			public string ObjName;
			public long FileSize;
			public int Revisions;
		}
	}
}
