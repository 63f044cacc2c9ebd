using System;
using System.Windows.Forms;
using dratavo.app.connection;
using dratavo.app.connection.manager;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	/// <summary>
	/// Actions offered from the status pages and the Edit and Tools menus.
	/// </summary>
	public class StatusCommand
	{
		public StatusCommand()
		{
		}

		/// <summary>
		/// Compares this software's version with the appliance's. Older software is offered the
		/// download page; otherwise the user is told it is up to date.
		/// </summary>
		public static void updateNow()
		{
			try
			{
				DratavoClientConnection conn = DratavoConnectionManager.GetConnection();
				ServerVersion lServerVersion = conn.GetServerVersion();
				DratavoConnectionManager.CloseConnection(conn);

				Version lClientVersion = new Version(DratavoClientConnection.GetClientVersion());
				if (lClientVersion.Major * 100 + lClientVersion.Minor < lServerVersion.Major * 100 + lServerVersion.Minor)
				{
					if (MessageBox.Show("A newer version of the CDP software (" + lServerVersion.ToString() + ") is available for this appliance.\n\nDownload it now?",
						Application.CompanyName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						AppCommand.OpenSoftwareDownload();
					}
				}
				else
				{
					MessageBox.Show("Your CDP software (" + DratavoClientConnection.GetClientVersion() + ") is up to date.",
						Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (Exception e)
			{
				AppMonitor.getInstance().logException(e);
				MessageBox.Show(UIManager.GetErrorMessage(DratavoErrorCode.ERR_UNKNOWN, ""), Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// The administrator settings are the registration page's fields (description, contact
		/// and password) with the licence key kept, shown in a dialog of their own.
		/// </summary>
		public static void updateAdminSettings()
		{
			dratavo.admin.ui.AdminRegistration lSettings = new dratavo.admin.ui.AdminRegistration();
			lSettings.initSettings();

			Form lForm = new Form();
			lForm.Text = "Administrative Settings";
			lForm.FormBorderStyle = FormBorderStyle.FixedDialog;
			lForm.MaximizeBox = false;
			lForm.MinimizeBox = false;
			lForm.ShowInTaskbar = false;
			lForm.StartPosition = FormStartPosition.CenterParent;
			lForm.ClientSize = lSettings.Size;
			lSettings.Dock = DockStyle.Fill;
			lForm.Controls.Add(lSettings);
			lForm.ShowDialog(AppMonitor.getInstance().getForm());
			lForm.Dispose();
		}

		/// <summary>
		/// EncryptionSettings needs init() before it is shown. A modal form is not disposed when it
		/// closes; left to the finalizer, an owned form is unhooked from its owner off the UI thread.
		/// </summary>
		public static void manageEncryption()
		{
			EncryptionSettings lEncryptionSettings = new EncryptionSettings();
			lEncryptionSettings.init();
			lEncryptionSettings.ShowDialog(AppMonitor.getInstance().getForm());
			lEncryptionSettings.Dispose();
		}
	}
}
