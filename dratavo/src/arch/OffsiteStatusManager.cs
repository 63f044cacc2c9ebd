/*
 * Holds offsite storage figures in OffsiteStatusData and refreshes one shared copy from a
 * thread-pool timer that fires 20 ms after the instance is created and then every 11 seconds. Each
 * poll reads offsite capacity from the connection and usage from StatusDbFunc, turns them into raw
 * numbers and display strings, and copies the result into the static snapshot under
 * _offsiteStatusDataLock. Callers read a clone of that snapshot through GetOffsiteStatusData, and
 * Pause, Resume and Clear drive the same timer.
 */
using System;
using System.Data;
using System.Text;
using System.Timers;
using System.Threading;
using System.Windows.Forms;
using Dratavo.CDPClientCore;
using dratavo.apps.enterprise.reporting;
using dratavo.arch.lang;
using dratavo.app.ui;
using dratavo.app.connection;
using dratavo.app.connection.manager;

namespace dratavo.arch
{
	/// <summary>
	/// Raw fields hold the unformatted numbers the display strings are made from; raws are set to
	/// zero when a figure is not available.
	/// </summary>
	public class OffsiteStatusData : ICloneable
	{
		public ulong	OffsiteUsageRaw = 0;
		public ulong	OffsiteAvailableRaw = 0;
		public ulong	OffsiteCapacityRaw = 0;

		public string	OffsiteUsage = string.Empty;
		public string	OffsiteAvailable = string.Empty;

		public int		PortalConnectionPort = 0;

		public OffsiteStatusData()
		{
		}

		/// <summary>
		/// Copies all six fields onto the target, which must not be null; the strings are shared
		/// but immutable, so later changes to either object do not affect the other.
		/// </summary>
		public void CopyTo(OffsiteStatusData offsiteStatusData)
		{
			offsiteStatusData.OffsiteUsage = this.OffsiteUsage;
			offsiteStatusData.OffsiteAvailable = this.OffsiteAvailable;
			offsiteStatusData.OffsiteUsageRaw = this.OffsiteUsageRaw;
			offsiteStatusData.OffsiteAvailableRaw = this.OffsiteAvailableRaw;
			offsiteStatusData.PortalConnectionPort = this.PortalConnectionPort;
			offsiteStatusData.OffsiteCapacityRaw = this.OffsiteCapacityRaw;
		}

		/// <summary>
		/// A new object filled through CopyTo, so a clone and the shared snapshot never refer to
		/// the same instance.
		/// </summary>
		public object Clone()
		{
			OffsiteStatusData offsiteStatusData = new OffsiteStatusData();
			this.CopyTo(offsiteStatusData);
			return offsiteStatusData;
		}
	} // End OffsiteStatusData Class


	/// <summary>
	/// Periodically polls the server for offsite storage status data.
	/// </summary>
	public class OffsiteStatusManager
	{
		private const int	_timerDueTime = 20;
		private const int	_timerInterval = 11000;

		private static object		_offsiteStatusManagerLock = typeof(OffsiteStatusManager);
		private static object		_offsiteStatusDataLock = typeof(OffsiteStatusData);

		private static OffsiteStatusManager _offsiteStatusManager;
		private static OffsiteStatusData	_offsiteStatusData;

		private System.Threading.Timer _timer;

		private string	_serverName = string.Empty;
		private bool	_paused = false;

		public bool		Initialized = false;

		private OffsiteStatusManager()
		{
			_offsiteStatusData = new OffsiteStatusData();

			// Timer callback
			_timer = new System.Threading.Timer( new TimerCallback(UpdateOffsiteStatusData), null,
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
			// Timeout.Infinite for both values stops the timer until Resume or the end of a poll
			// re-arms it.
			_timer.Change(-1, -1);
			_paused = true;
		}

		public void Resume()
		{
			_timer.Change(_timerDueTime, _timerInterval);
			_paused = false;
		}

		public void Clear()
		{
			OffsiteStatusData offsiteStatusData = new OffsiteStatusData();
			lock(_offsiteStatusManagerLock)
			{
				// Overwrites the shared snapshot with fresh-object values, then Pause and Resume
				// restart the timer so a new poll starts within about 20 ms.
				offsiteStatusData.CopyTo(_offsiteStatusData);

				this.Pause();

				this.Resume();
			}
		}
	
		public static OffsiteStatusManager GetOffsiteStatusManager()
		{
			lock(_offsiteStatusManagerLock)
			{
				if(_offsiteStatusManager == null)
					_offsiteStatusManager = new OffsiteStatusManager();

				return _offsiteStatusManager;
			}
		}

		public OffsiteStatusData GetOffsiteStatusData()
		{
			lock(_offsiteStatusDataLock)
			{
				return (OffsiteStatusData) _offsiteStatusData.Clone();
			}
		}


		/// <summary>
		/// Builds the result in a local object so a failure part-way leaves the previous snapshot
		/// untouched.
		/// </summary>
		private void UpdateOffsiteStatusData(object state)
		{
			// Pause the timer, should a callback get blocked, and allow for resetting
			// once the Data has been set or an exception thrown.
			_timer.Change(-1, -1);


			OffsiteStatusData offsiteStatusData = new OffsiteStatusData();

			DratavoClientConnection connection = null;


			try
			{
				connection = DratavoConnectionManager.OpenConnection();
				
				// Check the current server name against the 
				// manager server name and clear the data
				// if they don't match.
				if(_serverName != connection.ServerName)
				{
					// Empty means no server has been recorded yet; only a switch between two named
					// servers clears the old figures.
					if(_serverName != string.Empty)
					{
						this.Clear();
					}
					_serverName = connection.ServerName;
				}

				StorageFreeSpace offsiteDiskSpace = connection.GetOffsiteDiskspace();
				// StatusDbFunc has no catch of its own, so a database failure lands in the catch
				// below and the snapshot is not updated.
				ulong offsiteDiskUsage = StatusDbFunc.GetOffsiteUsage();

				// What to do when offsite usage or capacity can't be found.
				if(offsiteDiskUsage == ulong.MaxValue)
				{
					offsiteStatusData.OffsiteUsageRaw = 0;
					offsiteStatusData.OffsiteUsage = CDPLang.GetCDPLang().GetString("T1059", "n/a");
				}
				else
				{
					offsiteStatusData.OffsiteUsageRaw = offsiteDiskUsage;
					offsiteStatusData.OffsiteUsage = FileSizeFunc.FileSizeToMB(offsiteDiskUsage, 0);
				}

				if(offsiteDiskSpace.Capacity == ulong.MaxValue)
				{
					offsiteStatusData.OffsiteCapacityRaw = 0;
					offsiteStatusData.OffsiteAvailableRaw = 0;
					offsiteStatusData.OffsiteAvailable = CDPLang.GetCDPLang().GetString("T1059", "n/a");
				}
				else
				{
					ulong availableDiskSpace = 0;
					// Clamps at zero: capacity 1000 with usage 400 gives 600, usage 1200 gives 0,
					// and a usage of ulong.MaxValue also gives 0 since no capacity exceeds it.
					if(offsiteDiskSpace.Capacity > offsiteDiskUsage)
					{
						availableDiskSpace = offsiteDiskSpace.Capacity - offsiteDiskUsage;
					}

					offsiteStatusData.OffsiteCapacityRaw = offsiteDiskSpace.Capacity;
					offsiteStatusData.OffsiteAvailableRaw = availableDiskSpace;
					offsiteStatusData.OffsiteAvailable = FileSizeFunc.FileSizeToMB(availableDiskSpace, 0);
				}

				// Same lock as GetOffsiteStatusData, so a clone is never taken while this copy is
				// in progress.
				lock(_offsiteStatusDataLock)
				{
					offsiteStatusData.CopyTo(_offsiteStatusData);
				}

				// Becomes true after the first complete poll and is not set back to false here.
				Initialized = true;
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
			finally
			{
				// Closing and re-arming in finally means one full 11-second interval follows every
				// poll, successful or not.
				DratavoConnectionManager.CloseConnection(connection);
				
				// Reset the timer to what the polling
				// interval should be
				_timer.Change(_timerInterval, _timerInterval);
			}
		}

		private ulong GetOffsiteUsage()
		{
			ulong retValue = 0;

			try
			{
			
				ReportDataSql reportDataSql = new ReportDataSql();
		
				StringBuilder sbSql = new StringBuilder();
	
				sbSql.Append("select sum(r.fileSize) as fileSize "); 
				sbSql.Append("from file f ");
				sbSql.Append("join revision r on r.revisionId = f.parentRevision "); 
				sbSql.Append("join directory d on d.directoryId = f.directoryId "); 
				sbSql.Append("join owner o on o.ownerId = f.ownerId ");
				sbSql.Append("where d.offsite = true ");
				sbSql.Append("and f.parentRevision is not null ");

				string strSql = sbSql.ToString();

				DataTable resultTable = new DataTable("result");
			
				reportDataSql.GetData(strSql, ref resultTable);

				retValue = (ulong) resultTable.Rows[0]["fileSize"];
			}
			catch (Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}

			return retValue;
		}

	} // End OffsiteStatusManager Class
} // End dratavo.arch Namespace
