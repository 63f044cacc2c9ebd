/*
 * Static UI commands for managing agents: each one asks the user through a dialog, gets a
 * connection from DratavoConnectionManager, calls the server, closes the connection and then
 * broadcasts DRATAVO_CLIENT_CHANGE through AppMonitor. Add and rename check clientExists first
 * and, on a clash, show a message and call the same command again, so the user is prompted anew
 * inside the running call. Removal and policy changes hand their work to a RemoveFolderController
 * shown inside a DialogController. Exceptions raised while talking to the connection are logged
 * through AppMonitor rather than shown.
 */
using System;
using System.Windows.Forms;

using Dratavo.CDPClientCore;

using dratavo.arch;
using dratavo.arch.lang;
using dratavo.app.ui;
using dratavo.app.connection;
using dratavo.app.connection.manager;

namespace dratavo.app.ui 
{
    public class ClientCommand
    {
        public ClientCommand()
        { 
        }

        public static void addClient()
        {
            TextEntry lTextEntry = new TextEntry();
            string lTitle;
            string lMessage;
            string lActionLabel;
            CDPLang lLang = CDPLang.GetCDPLang();

            lTitle = lLang.GetString("T1268", "Add CDP Agent");
            lMessage = lLang.GetString("T1012", "Enter CDP agent name");
            lActionLabel = lLang.GetString("T1021", "Add Agent");
            // The last argument is the initial text, so the entry box starts empty for a new
            // agent.
            lTextEntry.initialize(256, lTitle, lMessage, lActionLabel, "");
            
            if (lTextEntry.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
                    // The duplicate check and the add share one connection, and the entered name
                    // is read from the dialog again for each call.
                    if (!clientExists(lConnection, lTextEntry.getValue()))
                    {
                        lConnection.AddClient(lTextEntry.getValue());
                    }
                    else
                    {
                        // duplicate name in the database
                        System.Windows.Forms.MessageBox.Show("PritaVio CDP Agent name already exists, two agents cannot have the same name.");
                        // Re-prompting recurses: the nested addClient opens its own connection,
                        // and when it returns this call still closes its connection and sends the
                        // change notice, so a clash followed by a successful retry notifies the
                        // views twice.
                        addClient();
                    }
                    DratavoConnectionManager.CloseConnection(lConnection);
                    // DRATAVO_CLIENT_CHANGE is sent after add, rename, remove and policy changes so the
                    // views reload their agent list.
                    AppMonitor.getInstance().notifyViews(AppMonitor.DRATAVO_CLIENT_CHANGE, "");
                }
                catch (Exception ex)
                {
                    AppMonitor.getInstance().logException(ex);
                }
                
            }
        }


        public static void removeClient(String aClientName)
        {
            // A null name does nothing: no dialog is built and no notice is sent.
            if (aClientName != null)
            {
                DialogController lDialog = new DialogController();
                lDialog.hideAcceptButton();
                lDialog.setTitle("Removing Client");

                RemoveFolderController lController = new RemoveFolderController();
                lController.setClientInfo(aClientName);
                lDialog.addMain(lController);

                CDPLang lLang = CDPLang.GetCDPLang();
                // The removal dialog is built before asking for confirmation; if the user
                // declines, it is dropped without being shown and the views are not notified.
                bool confirm = UIManager.getConfirmDialog(lLang.GetString("T1209", "Remove Agent"), 
                    lLang.GetString("T1553", "Do you wish to remove this agent?"), aClientName);
                if (confirm == true)
                {
                    // The notice is sent only after show() returns, so the views reload once the
                    // removal dialog is done.
                    lDialog.show();
                    AppMonitor.getInstance().notifyViews(AppMonitor.DRATAVO_CLIENT_CHANGE, "");
                }
            }
        }

        public static void editClientName(String aClientName)
        {
            if (aClientName != null)
            {
                CDPLang lLang = CDPLang.GetCDPLang();
                TextEntry lTextEntry = new TextEntry();
                // The box is prefilled with the current name so the user edits it rather than
                // typing it from scratch.
                lTextEntry.initialize(256, 
                    lLang.GetString("T1554", "Rename Agent"), lLang.GetString("T1555", "Rename agent") + " (" + aClientName +"):", 
                    lLang.GetString("T1556", "Rename"), 
                    aClientName );
                if (lTextEntry.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
                        // An unchanged name skips the server call and the refresh.
                        if (!aClientName.Equals(lTextEntry.getValue()))
                        {
                            if (!clientExists(lConnection, lTextEntry.getValue()))
                            {
                                lConnection.RenameClient(aClientName, lTextEntry.getValue());
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show(lLang.GetString("T1557", "Agent name already exists. Two agents cannot have the same name."));
                                // The retry is passed the original name, so the new prompt is
                                // prefilled with the old name and the rejected text is lost; after
                                // it returns, this call still sends its own notice.
                                editClientName(aClientName);
                            }
                            AppMonitor.getInstance().notifyViews(AppMonitor.DRATAVO_CLIENT_CHANGE, "");
                        }
                        DratavoConnectionManager.CloseConnection(lConnection);
                    }
                    catch (Exception ex)
                    {
                        AppMonitor.getInstance().logException(ex);
                    }
                }
            }

        }

		public static void resetClientCookie(String aClientName)
		{
			if (aClientName != null)
			{
				CDPLang lLang = CDPLang.GetCDPLang();

				// Button2 (Cancel) is the default, so pressing Enter does not reset the key; the
				// caption comes from Application.CompanyName.
				DialogResult Result = MessageBox.Show( lLang.GetString( "T1633", "Reset the Security Key for") + " '" + aClientName + "'?",
					Application.CompanyName,
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Warning,
					MessageBoxDefaultButton.Button2 );

				if ( Result == DialogResult.OK )
				{
					try
					{
						DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
						lConnection.ResetClientCookie(aClientName);
						DratavoConnectionManager.CloseConnection(lConnection);
						// The completion message appears only when ResetClientCookie and
						// CloseConnection return without throwing.
						MessageBox.Show( lLang.GetString( "T1634", "Security Key reset complete."), Application.CompanyName );
					}
					catch (Exception ex)
					{
						AppMonitor.getInstance().logException(ex);
					}
				}
			}
		}

        /// <summary>
        /// The comparison ignores case, so "Agent" and "agent" count as the same name.
        /// </summary>
        private static bool clientExists(DratavoClientConnection aConnection, String aClientName)
        {
            // The full agent list is fetched from the server on every check and scanned linearly.
            String[] lClients = aConnection.GetDratavoClients();

            foreach (String lName in lClients)
            {
                if (String.Compare(lName, aClientName, true) == 0)
                    return true;
            }

            return false;
        }

        public static void updateClientPolicy(String aClientName)
        {
            if (aClientName != null)
            {
                try
                {
                    DratavoClientConnection lConnection = DratavoConnectionManager.GetConnection();
                    Policy[] lPolicyList = lConnection.GetPolicies();
                    Policy lDefaultPolicy = lConnection.GetDefaultPolicy();

                    DratavoClient lClient = lConnection.GetClientInfo(aClientName);
                    // Only the name is filled in, because PolicySelectionDialog.initialize matches
                    // the current policy by name.
                    Policy lClientPolicy = new Policy();
                    lClientPolicy.Name = lClient.PolicyName;

                    PolicySelectionDialog lPolicyDialog = new PolicySelectionDialog();
                    // A client policy whose name matches the default policy or no listed policy
                    // leaves row 0 (the default) selected.
                    lPolicyDialog.initialize(lPolicyList, lDefaultPolicy, lClientPolicy);
                    if (lPolicyDialog.ShowDialog() == DialogResult.OK)
                    {
                        Policy lSelectedPolicy = lPolicyDialog.getSelectedPolicy();
                        // Whether a choice counts as a change depends on Policy.Equals comparing
                        // the selection with this name-only object.
                        if (!lSelectedPolicy.Equals(lClientPolicy))
                        {
                            if (!lSelectedPolicy.IsDefault)
                            {
                                processUpdateClientPolicy(aClientName, lSelectedPolicy.Name);
                            }
                            else
                            {
                                // Choosing the default policy is sent to the server as an empty
                                // policy name rather than the default's own name.
                                processUpdateClientPolicy(aClientName, "");
                            }
                        }
                        // The notice is sent whenever the user presses Update, even if the same
                        // policy was kept.
                        AppMonitor.getInstance().notifyViews(AppMonitor.DRATAVO_CLIENT_CHANGE, "");
                    }

                    // The connection stays open for as long as the selection dialog is on screen.
                    DratavoConnectionManager.CloseConnection(lConnection);
                }
                catch (Exception ex)
                {
                    AppMonitor.getInstance().logException(ex);
                }
            }
        }

        public static bool processUpdateClientPolicy(String aClientName, String aPolicyName)
        {
            DialogController lDialog = new DialogController();
            lDialog.hideAcceptButton();
            lDialog.setTitle("Update Client Policy");

            RemoveFolderController lController = new RemoveFolderController();
            lController.setUpdatePolicy(aClientName, aPolicyName);
            lDialog.addMain(lController);

            lDialog.show();

            // The controller's completion state is returned; updateClientPolicy does not use it.
            return lController.getCompleteState();
        }
    }
}
