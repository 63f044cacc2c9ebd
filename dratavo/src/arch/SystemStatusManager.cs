/*
 * Holds general server and application details in SystemStatusData and keeps one shared copy fresh
 * from a thread-pool timer firing 10 ms after the instance is created and then every 11 seconds.
 * Each poll gathers version text, server information, local disk figures, default policy settings,
 * client count and a portal port, then copies them into the static snapshot under
 * _systemStatusDataLock. GetSystemStatusData hands out a clone of that snapshot, and a change of
 * server name between polls clears it first.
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
	/// Fields start as empty strings or zero and keep those values wherever a poll does not set
	/// them.
	/// </summary>
	public class SystemStatusData : ICloneable
	{		
		public string	Version = string.Empty;
		public string	AppName = string.Empty;
		public string	Appliance = string.Empty;
		public string	AdminEmail = string.Empty;
		public string	LicenseKey = string.Empty;

		public string	LocalUsage = string.Empty;
		public string	LocalAvailable = string.Empty;

		public string	DefaultPolicyQuota = string.Empty;
		public string	DefaultPolicyFilters = string.Empty;

		public int		InstalledAgentCount = 0;

		public int		PortalConnectionPort = 0;
		
		public SystemStatusData()
		{
		
		}

		/// <summary>
		/// Copies all eleven fields onto the target, so copying a new instance resets every field.
		/// </summary>
		public void CopyTo(SystemStatusData systemStatusData)
		{
			systemStatusData.Version = this.Version;
			systemStatusData.AppName = this.AppName;
			systemStatusData.Appliance = this.Appliance;
			systemStatusData.AdminEmail = this.AdminEmail;
			systemStatusData.LicenseKey = this.LicenseKey;
			systemStatusData.LocalUsage = this.LocalUsage;
			systemStatusData.LocalAvailable = this.LocalAvailable;
			systemStatusData.DefaultPolicyQuota = this.DefaultPolicyQuota;
			systemStatusData.DefaultPolicyFilters = this.DefaultPolicyFilters;
			systemStatusData.InstalledAgentCount = this.InstalledAgentCount;
			systemStatusData.PortalConnectionPort = this.PortalConnectionPort;
		}

		public object Clone()
		{
			SystemStatusData systemStatusData = new SystemStatusData();
			this.CopyTo(systemStatusData);
			return systemStatusData;
		}
	} // End SystemStatusData Class


	/// <summary>
	/// Periodically polls the server for system status data.
	/// </summary>
	public class SystemStatusManager
	{
		private const int	_timerDueTime = 10;
		private const int	_timerInterval = 11000;

		/// <summary>
		/// Both Type objects serve only as lock targets: the first for creating the instance and
		/// for Clear, the second for copying into and cloning the snapshot.
		/// </summary>
		private static object		_systemStatusManagerLock = typeof(SystemStatusManager);
		private static object		_systemStatusDataLock = typeof(SystemStatusData);

		private static SystemStatusManager _systemStatusManager;
		private static SystemStatusData	_systemStatusData;

		private System.Threading.Timer _timer;

		private string	_serverName = string.Empty;
		private bool	_paused = false;

		public bool		Initialized = false;

		private SystemStatusManager()
		{
			_systemStatusData = new SystemStatusData();

			// Timer callback
			_timer = new System.Threading.Timer( new TimerCallback(UpdateSystemStatusData), null,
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
			SystemStatusData systemStatusData = new SystemStatusData();

			lock(_systemStatusManagerLock)
			{
				// Resets the snapshot to empty values and restarts the timer with its 10 ms due
				// time, so the next poll comes almost at once.
				systemStatusData.CopyTo(_systemStatusData);

				this.Pause();

				this.Resume();
			}
		}
	
		public static SystemStatusManager GetSystemStatusManager()
		{
			lock(_systemStatusManagerLock)
			{
				if(_systemStatusManager == null)
					_systemStatusManager = new SystemStatusManager();

				return _systemStatusManager;
			}
		}

		public SystemStatusData GetSystemStatusData()
		{
			lock(_systemStatusDataLock)
			{
				return (SystemStatusData) _systemStatusData.Clone();
			}
		}

		/// <summary>
		/// A failure anywhere is logged and leaves the last good snapshot in place, since only the
		/// final CopyTo touches shared state.
		/// </summary>
		private void UpdateSystemStatusData(object state)
		{
			// Pause the timer, should a callback get blocked, and allow for resetting
			// once the Data has been set or an exception thrown.
			_timer.Change(-1, -1);

			SystemStatusData systemStatusData = new SystemStatusData();

			DratavoClientConnection connection = null;

			try
			{
				connection = DratavoConnectionManager.OpenConnection();
				
				// Check the current server name against the 
				// manager server name and clear the data
				// if they don't match.
				if(_serverName != connection.ServerName)
				{
					// Skips the clear on the first poll, when no server name has been recorded
					// yet.
					if(_serverName != string.Empty)
					{
						this.Clear();
					}
					_serverName = connection.ServerName;
				}

				// Joins the application name and the client version with one space between them.
				systemStatusData.Version = AppMonitor.getInstance().getForm().getApplicationName() +
					" " + DratavoClientConnection.GetClientVersion();
				systemStatusData.Appliance = AppMonitor.getInstance().getServerDescription();

				ServerInfo serverInfo = connection.GetServerInfo();
				systemStatusData.AdminEmail = serverInfo.EmailId;

				systemStatusData.LicenseKey = serverInfo.LicenseKey;

				StorageFreeSpace serverDiskSpace = connection.GetServerDiskspace();
				systemStatusData.LocalUsage = 
					FileSizeFunc.FileSizeToMB(serverDiskSpace.Used, 0);
				systemStatusData.LocalAvailable = 
					FileSizeFunc.FileSizeToMB(serverDiskSpace.Capacity - serverDiskSpace.Used, 0);

				Policy defaultPolicy = connection.GetDefaultPolicy();

				// Without a default policy the quota and filter fields stay empty, and the copy
				// below writes those empty values over the previous snapshot.
				if(defaultPolicy != null)
				{
					CDPLang langUtil = CDPLang.GetCDPLang();

					// The quota number is followed by a space and the localized GB label, so a
					// LocalQuota of 5 becomes 5, a space, then that label.
					systemStatusData.DefaultPolicyQuota = 
						Convert.ToString(defaultPolicy.LocalQuota) + " " +
						langUtil.GB;

					// A null or empty filter is shown as the localized "None set." text rather
					// than a blank.
					if(defaultPolicy.BackupExclusionFilter == null ||
						defaultPolicy.BackupExclusionFilter.Length == 0)
					{
						systemStatusData.DefaultPolicyFilters = 
							langUtil.GetString("T1276", "None set.");
					}
					else
					{
						systemStatusData.DefaultPolicyFilters =
							defaultPolicy.BackupExclusionFilter;
					}
				}

				string[] dratavoClients = connection.GetDratavoClients();
				systemStatusData.InstalledAgentCount = dratavoClients.Length;

				// Only the first returned port is kept as the portal connection port.
				ushort[] ports = connection.GetParentTCPConnectionPorts();
				ushort portalPort = ports[0];
				systemStatusData.PortalConnectionPort = portalPort;

				lock(_systemStatusDataLock)
				{
					systemStatusData.CopyTo(_systemStatusData);
				}

				// Set after the first complete poll; nothing here sets it back to false.
				Initialized = true;
			}
			catch(Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
			finally
			{
				// The finally re-arms the timer for a full 11-second interval whether the poll
				// succeeded or failed, overriding any shorter due time set by Clear during it.
				DratavoConnectionManager.CloseConnection(connection);
				
				// Reset the timer to what the polling
				// interval should be
				_timer.Change(_timerInterval, _timerInterval);
			}
		}

	} // End SystemStatusManager Class
} // End dratavo.arch Namespace
