/*
 * Keeps a shared, periodically refreshed summary of the local agent's status for the UI to read. A
 * lazily created singleton owns a thread-pool timer that first fires after 10 ms and calls
 * UpdateAgentStatusData. That method stops the timer, opens a connection, builds a fresh
 * AgentStatusData, copies it into the static instance under _agentStatusDataLock, and then rearms
 * the timer for 15 s. The UI thread calls GetAgentStatusData, which returns a clone taken under
 * the same lock. Pause and Resume stop and restart the timer, and a change of server name resets
 * the cached data.
 */
using System;
using System.Threading;
using Dratavo.CDPClientCore;
using dratavo.arch.lang;
using dratavo.app.connection;

/// NOTE: AgentStatusManager implements the Singleton pattern.   Make sure you
/// don't add any of your own public constructors.

namespace dratavo.arch
{
  /// <summary>
  /// A plain set of display strings; CopyTo overwrites all twelve fields of the target, and Clone
  /// builds a new instance through CopyTo.
  /// </summary>
  public class AgentStatusData : ICloneable
  {
    public string Appliance = string.Empty;
    public string VersionShort = string.Empty;
    /// <summary>
    /// Shown until the first successful refresh, and again after Clear.
    /// </summary>
    public string VersionLong = "Agent Tool";
    public string FileCount = string.Empty;
    public string DiskUsed = string.Empty;
    public string DiskAvailable = string.Empty;
    public string PolicyName = string.Empty;
    public string RemoteAcccess = string.Empty;
    public string OffsiteBackup = string.Empty;
    public string Management = string.Empty;
    public string Quota = string.Empty;
    public string Filters = string.Empty;

    public AgentStatusData()
    {
    }

    public void CopyTo( AgentStatusData agentStatusData )
    {
      agentStatusData.Appliance = this.Appliance;
      agentStatusData.VersionShort = this.VersionShort;
      agentStatusData.VersionLong = this.VersionLong;
      agentStatusData.FileCount = this.FileCount;
      agentStatusData.DiskUsed = this.DiskUsed;
      agentStatusData.DiskAvailable = this.DiskAvailable;
      agentStatusData.PolicyName = this.PolicyName;
      agentStatusData.RemoteAcccess = this.RemoteAcccess;
      agentStatusData.OffsiteBackup = this.OffsiteBackup;
      agentStatusData.Management = this.Management;
      agentStatusData.Quota = this.Quota;
      agentStatusData.Filters = this.Filters;
    }

    public object Clone()
    {
      AgentStatusData agentStatusData = new AgentStatusData();
      this.CopyTo( agentStatusData );
      return agentStatusData;
    }
  }

  public class AgentStatusManager
  {
    // For AgentStatusManager Singleton.
    private static object _agentStatusManagerLock = typeof(AgentStatusManager);
    private static AgentStatusManager _agentStatusManager = null;

    // For Singleton AgentStatusData
    private static object _agentStatusDataLock = typeof(AgentStatusData);
    private static AgentStatusData _agentStatusData = null;

    private Timer _timer = null;
    private const int _timerDueTime = 10;
    private const int _timerInterval = 15000;

    private string _serverName = string.Empty;
    private bool _paused = false;

    public bool Initialized = false;

    private AgentStatusManager()
    {
      _agentStatusData = new AgentStatusData();
      // The first callback comes after 10 ms, then every 15000 ms until the callback changes the
      // schedule.
      _timer = new Timer(new TimerCallback(UpdateAgentStatusData), null, _timerDueTime, _timerInterval);
    }

    // Query if we've been paused.
    public bool Paused
    {
      get
      {
        return _paused;
      }
    }

    public void Pause()
    {
      // Timeout.Infinite for both values disables the timer without disposing it, so Resume can
      // restart it with a 10 ms due time.
      _timer.Change( Timeout.Infinite, Timeout.Infinite );
      _paused = true;
    }

    public void Resume()
    {
      _timer.Change( _timerDueTime, _timerInterval );
      _paused = false;
    }

    public void Clear()
    {
      // A new default instance copied over the shared one resets every field to its initial value.
      AgentStatusData agentStatusData = new AgentStatusData();
      lock( _agentStatusManagerLock )
      {
        agentStatusData.CopyTo( _agentStatusData );
        // Pause then Resume schedules a prompt refresh; when Clear runs inside
        // UpdateAgentStatusData, the finally block there later rearms the timer for the full
        // interval instead.
        Pause();
        Resume();
      }
    }

    /// <summary>
    /// This will be first method called from document thread to create singleton.
    /// </summary>
    public static AgentStatusManager GetAgentStatusManager()
    {
      lock( _agentStatusManagerLock )
      {
        if( _agentStatusManager == null )
        {
          _agentStatusManager = new AgentStatusManager();
        }
        return _agentStatusManager;
      }
    }

    /// <summary>
    /// This is called constantly from document thread.
    /// </summary>
    public AgentStatusData GetAgentStatusData()
    {
      // Don't lock while doing work, since there is a lag.   Only lock while copying the existing
      // AgentStatusData object into a new AgentStatusData object.
      lock( _agentStatusDataLock )
      {
        // The caller gets a private copy, so the UI reads it without holding the lock while the
        // timer thread overwrites the shared instance.
        return (AgentStatusData) _agentStatusData.Clone();
      }
    }

    // This is called by timer in scheduler thread.
    private void UpdateAgentStatusData(object state)
    {
      // Stops the timer first so a slow refresh is not re-entered by the next tick; the finally
      // block rearms it.
      _timer.Change( Timeout.Infinite, Timeout.Infinite );

      AgentStatusData agentStatusData = new AgentStatusData();
      DratavoClientConnection conn = null;
      try
      {
        conn = dratavo.app.connection.manager.DratavoConnectionManager.OpenConnection();

        // Detect ServerName changes, if changed clear cached data.
        if( _serverName != conn.ServerName )
        {
          // Skipped on the first pass, while _serverName is still empty, so only a real switch of
          // server clears the cache.
          if( _serverName != string.Empty )
          {
            this.Clear();
          }
          _serverName = conn.ServerName;
        }

        agentStatusData.Appliance = dratavo.app.ui.AppMonitor.getInstance().getServerDescription();
        agentStatusData.VersionShort = DratavoClientConnection.GetClientVersion();
        agentStatusData.VersionLong = dratavo.app.ui.AppMonitor.getInstance().getForm().getApplicationName() + " " + DratavoClientConnection.GetClientVersion();

        ulong Folders = 0;
        ulong Files = 0;
        ulong UnSelectableFolders = 0;
        conn.GetFolderCount( ref UnSelectableFolders, ref Files, ref Folders );
        string count = System.Convert.ToString(Files);
        agentStatusData.FileCount = count;

        // Available Space
        StorageFreeSpace cdiskspace = conn.GetClientDiskspace();
        agentStatusData.DiskUsed = dratavo.apps.enterprise.reporting.FileSizeFunc.FileSizeToMB( cdiskspace.Used, 0 );
        long available = (long)(cdiskspace.Capacity - cdiskspace.Used);
        // The clamp keeps the available space from being shown as a negative size.
        if( available < 0 )
          available = 0;
        agentStatusData.DiskAvailable = dratavo.apps.enterprise.reporting.FileSizeFunc.FileSizeToMB( available, 0 );

        // Policy.
        Policy policy = dratavo.app.ui.AppMonitor.getInstance().getClientPolicy();
        CDPLang cdpLang = CDPLang.GetCDPLang();
        // Only the literal default policy name is localized; any other policy name is shown as
        // stored.
        if( policy.Name == "Default Policy" )
        {
          // "T1138" = "Default Policy"
          agentStatusData.PolicyName = cdpLang.GetString("T1138", "Default Policy");
        }
        else
        {
          agentStatusData.PolicyName = policy.Name;
        }

        agentStatusData.OffsiteBackup = policy.OffsiteStorageEnabled ? cdpLang.GetString("T1114", "Enabled") : cdpLang.GetString("T1115", "Disabled");
        agentStatusData.Management = policy.LocalManagementEnabled ? cdpLang.GetString("T1636", "Enabled") : cdpLang.GetString("T1637", "Disabled");
        // For example, a LocalQuota of 5 becomes "5 GB", with the unit text taken from CDPLang.
        agentStatusData.Quota = System.Convert.ToString( policy.LocalQuota ) + " " + cdpLang.GB;
        if( policy.BackupExclusionFilter == null || policy.BackupExclusionFilter.Length == 0 )
        {
          // "T1276" = "None set."
          agentStatusData.Filters = cdpLang.GetString("T1276", "None set.");
        }
        else
        {
          agentStatusData.Filters = policy.BackupExclusionFilter;
        }

        // Now set into our AgentStatus data.  Lock, copy data.  
        lock( _agentStatusDataLock )
        {
          // All fields are replaced under the lock that GetAgentStatusData clones under, so its
          // clone does not see this copy half done.
          agentStatusData.CopyTo( _agentStatusData );
        }

        // Set only after a full refresh; an exception skips it and leaves the shared data as it
        // was.
        this.Initialized = true;
      }
      catch( Exception ex )
      {
        dratavo.app.ui.AppMonitor.getInstance().logException(ex);
      }
      finally
      {
        // Runs with conn still null when OpenConnection threw.
        dratavo.app.connection.manager.DratavoConnectionManager.CloseConnection( conn );

        // Reset the timer.
        _timer.Change( _timerInterval, _timerInterval );
      }
    }
  }
}
