using System;
using System.Collections;
using System.Windows.Forms;
using dratavo.app.connection.manager;
namespace dratavo.app.ui
{

	/// <summary>
	/// Responsible for launching port dialogs.
	/// </summary>
	public class PortCommand
	{
		public PortCommand()
		{
		}

		/// <summary>
		/// Launch command for clients to update server port
		/// </summary>
		public static void managePort()
		{
			try
			{
				// Every failure, including an empty port array or a bad port string, is only
				// logged; the user sees no message.
				dratavo.app.connection.DratavoClientConnection conn = DratavoConnectionManager.GetConnection();

				PortConfiguration portDialog = new PortConfiguration();

				//get current port
				ushort[] tList = conn.GetParentTCPConnectionPorts();
				// Only the first parent port is shown; an empty array throws here and is logged.
				ushort currentPort = tList[0];

				//get list of avail ports
				portDialog.init(getPorts(), Convert.ToString(currentPort));

				if (portDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					string p = portDialog.getSelectedPort();
					ushort[] tPortArr = new ushort[1];
					tPortArr[0] = Convert.ToUInt16(p);
					// Replaces the whole port list with the single chosen port.
					conn.SetParentTCPConnectionPorts(tPortArr);
				}
				
				// The connection is closed only on success; an exception skips this call.
				DratavoConnectionManager.CloseConnection(conn);
			}
			catch(System.Exception e)
			{
				AppMonitor.getInstance().logException(e);
			}
		}

		/// <summary>
		///  Creates the port list because the existing interface doesn't expose any method of querying
		///  allowed ports.
		/// </summary>
		/// <returns></returns>
		public static ArrayList getPorts()
		{
			ArrayList ports = new ArrayList();
			// Entries must be digit strings that Convert.ToUInt16 accepts (0 to 65535), because
			// the chosen entry is parsed back as a port.
			ports.Add ("80");
			ports.Add ("2000");
			ports.Add ("58273");
			return ports;
		}
		
	}
}
