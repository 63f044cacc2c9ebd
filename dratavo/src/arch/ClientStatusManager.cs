/*
 * Keeps one process-wide snapshot of per-client status, refreshed by a thread-pool timer that
 * first fires 10 ms after the single instance is created and then every 10 seconds. Each poll
 * opens a connection, builds a fresh ClientStatusData with one Clients entry per client plus disk
 * totals, and copies it into the static shared object under _clientStatusDataLock. Callers take
 * the instance from GetClientStatusManager and read through GetClientStatusData, which clones
 * under that same lock. Pause, Resume and Clear all act on the one timer.
 */
using System;
using System.Timers;
using System.Threading;
using System.Windows.Forms;
using Dratavo.CDPClientCore;
using dratavo.apps.enterprise.reporting;
using dratavo.app.ui;
using dratavo.app.connection;
using dratavo.app.connection.manager;

namespace dratavo.arch
{
	/// <summary>
	/// Periodically polls the server for per-client status data.
	/// </summary>
	public class ClientStatusManager
	{
		private const int	_timerDueTime = 10;
		private const int	_timerInterval = 10000;

		private static object		_clientStatusManagerLock = typeof(ClientStatusManager);
		private static object		_clientStatusDataLock = typeof(ClientStatusData);

		private static ClientStatusManager _clientStatusManager;
		private static ClientStatusData	_clientStatusData;

		private System.Threading.Timer _timer;

		private string	_serverName = string.Empty;
		private bool	_paused = false;

		public bool		Initialized = false;

		private ClientStatusManager()
		{
			_clientStatusData = new ClientStatusData();

			// Timer callback
			_timer = new System.Threading.Timer( new TimerCallback(UpdateClientStatusData), null,
										_timerDueTime,
										_timerInterval);
		}

		public bool Paused 
		{
			get
			{
				return _paused;
			}
		}
		
		public void Pause()
		{
			// -1 for both arguments is Timeout.Infinite, so the timer stops firing until Change is
			// called again.
			_timer.Change(-1, -1);
			_paused = true;
		}

		public void Resume()
		{
			// Restarts with the 10 ms due time, so a poll runs almost at once rather than after a
			// full interval.
			_timer.Change(_timerDueTime, _timerInterval);
			_paused = false;
		}

		public void Clear()
		{
			// Copying a new ClientStatusData over the shared one resets it to fresh-object values;
			// Pause then Resume restarts the timer so new data is fetched within about 10 ms.
			ClientStatusData clientStatusData = new ClientStatusData();

			lock(_clientStatusManagerLock)
			{
				clientStatusData.CopyTo(_clientStatusData);

				this.Pause();

				this.Resume();
			}
		}
	
		public static ClientStatusManager GetClientStatusManager()
		{
			lock(_clientStatusManagerLock)
			{
				if(_clientStatusManager == null)
					_clientStatusManager = new ClientStatusManager();

				return _clientStatusManager;
			}
		}

		public ClientStatusData GetClientStatusData()
		{
			lock(_clientStatusDataLock)
			{
				return (ClientStatusData) _clientStatusData.Clone();
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. Results are built in a local object and only copied to the
		/// shared one at the end, so a failure part-way leaves the previous snapshot in place.
		/// </summary>
		private void UpdateClientStatusData(object state)
		{
			// Pause the timer, should a callback get blocked, and allow for resetting
			// once the Data has been set or an exception thrown.
			_timer.Change(-1, -1);

			ClientStatusData clientStatusData = new ClientStatusData();

			DratavoClientConnection connection = null;

			try
			{
				connection = DratavoConnectionManager.OpenConnection();
				
				// Check the current server name against the 
				// manager server name and clear the data
				// if they don't match.
				if(_serverName != connection.ServerName)
				{
					// Empty means no server name has been recorded yet, so the first server is
					// only recorded; polling server A and later server B clears the data once, at
					// B.
					if(_serverName != string.Empty)
					{
						this.Clear();
					}
					_serverName = connection.ServerName;
				}

				string[] dratavoClients = connection.GetDratavoClients();
				ulong diskUsedRunningTotal = 0;

				foreach (string clientName in dratavoClients)
				{
					clientStatusData.Clients.Add(
						Client2ListViewItem(clientName, connection, ref diskUsedRunningTotal));
					
					// Set on every pass, so after the loop both hold the sum over all clients,
					// e.g. 100 and 250 used give a raw total of 350; with no clients the loop
					// never sets them.
					clientStatusData.DiskUsed = 
						FileSizeFunc.FileSizeToMB(diskUsedRunningTotal, 0);
					clientStatusData.DiskUsedRaw = diskUsedRunningTotal;
				}

				StorageFreeSpace serverDiskSpace = connection.GetServerDiskspace();
				clientStatusData.ApplianceDiskUsage = 
					FileSizeFunc.FileSizeToMB(serverDiskSpace.Used, 0);
				clientStatusData.ApplianceDiskAvailable = 
					FileSizeFunc.FileSizeToMB(serverDiskSpace.Capacity - serverDiskSpace.Used, 0);

				lock(_clientStatusDataLock)
				{
					clientStatusData.CopyTo(_clientStatusData);
				}

				Initialized = true;
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
			finally
			{
				// Runs after success or failure, so every poll is followed by one full 10-second
				// interval; this Change also supersedes any 10 ms due time set by Clear during the
				// poll.
				DratavoConnectionManager.CloseConnection(connection);
				
				// Reset the timer to what the polling
				// interval should be
				_timer.Change(_timerInterval, _timerInterval);
			}
		}

		/// <summary>
		/// Adds this client's used space to the caller's running total through ref and returns a
		/// list row; on any exception it logs and returns null, and the total keeps whatever was
		/// added before the failure.
		/// </summary>
		private System.Windows.Forms.ListViewItem Client2ListViewItem(
			string clientName, DratavoClientConnection connection,
			ref ulong diskUsedRunningTotal)
		{
			try
			{
				connection.ImpersonateClient(clientName);

				ulong files = 0;
				ulong folders = 0;
				ulong size = 0;
				connection.GetFolderCount(ref size, ref folders, ref files);

				StorageFreeSpace spaceData = connection.GetClientDiskspace();

				string spaceUsage = FileSizeFunc.FileSizeToBestFit(spaceData.Used);
				diskUsedRunningTotal += spaceData.Used;

				ulong availableSpace = 0;
				// Clamps to zero because unsigned subtraction would wrap: capacity 500 with 600
				// used gives 0, not a huge number.
				if(spaceData.Capacity > spaceData.Used)
				{
					availableSpace = spaceData.Capacity - spaceData.Used;
				}

				string spaceAvailable = FileSizeFunc.FileSizeToBestFit(availableSpace);
				string strFiles = Convert.ToString(folders);

				ListViewItem lvi = new ListViewItem();
				lvi.ImageIndex = 3;

				// Name
				lvi.SubItems[0].Text = clientName;

				// Space Usage
				lvi.SubItems.Add(spaceUsage);

				// Space Available
				lvi.SubItems.Add(spaceAvailable);

				// Files
				lvi.SubItems.Add(strFiles);

				return lvi;
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}

			return null;
		}

	} // End ClientStatusManager Class
} // End dratavo.arch Namespace
