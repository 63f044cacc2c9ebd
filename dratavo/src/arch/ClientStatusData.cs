/*
 * Holds a snapshot of client list rows and disk usage texts that can be copied or cloned as one
 * unit.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace dratavo.arch
{
  public class ClientStatusData : ICloneable
  {
    public ArrayList Clients;
    public string DiskUsed;
    public ulong DiskUsedRaw;
    public string ApplianceDiskUsage;
    public string ApplianceDiskAvailable;
    
    public ClientStatusData()
    {
      this.Clients = new ArrayList();
      this.DiskUsed = string.Empty;
      this.DiskUsedRaw = 0;
      this.ApplianceDiskUsage = "";
      this.ApplianceDiskAvailable = "";
    }

    public void CopyTo( ClientStatusData clientStatusData )
    {
      // Clearing first makes the target's list match the source instead of appending to it.
      clientStatusData.Clients.Clear();
      // Each ListViewItem is cloned, so the target's rows are separate objects from the source's;
      // every entry in Clients must be a ListViewItem, or the loop's cast throws.
      foreach( ListViewItem oldItem in this.Clients )
      {
        ListViewItem newItem = (ListViewItem) oldItem.Clone();
        clientStatusData.Clients.Add( newItem );
      }
      clientStatusData.DiskUsed = this.DiskUsed;
      clientStatusData.DiskUsedRaw = this.DiskUsedRaw;
      clientStatusData.ApplianceDiskUsage = this.ApplianceDiskUsage;
      clientStatusData.ApplianceDiskAvailable = this.ApplianceDiskAvailable;
    }

    public object Clone()
    {
      ClientStatusData clientStatusData = new ClientStatusData();
      this.CopyTo( clientStatusData );
      return clientStatusData;
    }
  }
}
