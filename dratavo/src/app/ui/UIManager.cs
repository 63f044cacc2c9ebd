/*
 * Static helpers for common message boxes, for building a dialog around a controller, and for
 * turning error codes into messages for the user. The question dialogs show the path two lines
 * below the question and return true only for Yes. Error display skips ERR_NOERROR; for any other
 * code it shows the text from GetErrorMessage in a modal error box owned by the given form.
 */
using System;

using System.Text;
using System.Windows.Forms;

using dratavo.arch.lang;

using Microsoft.Win32;
using Dratavo.CDPClientCore;

namespace dratavo.app.ui
{
	public class UIManager
	{
		public UIManager()
		{
		}
		
		public static bool getConfirmDialog(string aTitle, string aQuestion, string aPath)
		{ 
			DialogResult dialogResult = 
				MessageBox.Show(aQuestion + "\n\n" + aPath, "PritaVio - " + aTitle, MessageBoxButtons.YesNo,MessageBoxIcon.Question);

			if (dialogResult == DialogResult.Yes)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Same layout and result as getConfirmDialog, with the warning icon instead of the
		/// question icon.
		/// </summary>
		public static bool getWarningDialog(string aTitle, string aQuestion, string aPath)
		{ 
			DialogResult dialogResult = 
                MessageBox.Show(aQuestion + "\n\n" + aPath, "PritaVio - " + aTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

			if (dialogResult == DialogResult.Yes)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public static DialogController getDialog(string aTitle, string aSmallTitle, 
			string aAccept, Controller aController)
		{
			// The dialog is returned without being shown; calling show on the result displays it
			// modally and returns whether it was accepted.
			DialogController dialogController = new DialogController();
			dialogController.setTitle(aTitle);
			dialogController.setAccept(aAccept);
			dialogController.setCancel(CDPLang.GetCDPLang().GetString("T1156", "&Cancel"));
			// addMain comes after the labels are set; it adds the controller's control to the
			// dialog and grows the dialog by that control's height.
			dialogController.addMain(aController);
						
			return dialogController;
		}

		public static DialogController getComplexDialog(string aTitle, string aSmallTitle, 
			string aAccept, Controller aController)
		{
			// Builds the dialog in the same steps as getDialog.
			DialogController dialogController = new DialogController();
			dialogController.setTitle(aTitle);
			dialogController.setAccept(aAccept);
			dialogController.setCancel(CDPLang.GetCDPLang().GetString("T1156", "&Cancel"));
			dialogController.addMain(aController);
						
			return dialogController;
		}

        /// <summary>
        /// Returns an empty string for ERR_NOERROR; codes not listed below fall to the generic
        /// unknown-error text. _sz fills the folder name only in the privilege message.
        /// </summary>
        public static string GetErrorMessage(DratavoErrorCode _errorCode, string _sz)
        {
            // Several codes share one message: both connection codes give the same text, and the
            // listed data, IO, busy and timeout codes fall through to default and get the generic
            // text.
            switch (_errorCode)
            {
                case DratavoErrorCode.ERR_NOERROR:
                    break;

                case DratavoErrorCode.ERR_EXC_NETWORK:
                    return CDPLang.GetCDPLang().GetString("T1601", "Your network appears to be down. Please verify network connectivity.");

                case DratavoErrorCode.ERR_CONNECTION_OUTBOUND_FAILED:
                case DratavoErrorCode.ERR_EXC_CONNECTION:
                    return CDPLang.GetCDPLang().GetString("T1569", "Connection failed.");

                case DratavoErrorCode.ERR_EXC_PRIVILEGE:
                    // The folder name fills {0}; through the two-argument overload it is an empty
                    // string, so the quotes are left empty.
                    return String.Format(CDPLang.GetCDPLang().GetString("T1688", @"You do not have permission to access folder '{0}'."), _sz);

                //
                // The following error codes generate a general error messages.
                //
                case DratavoErrorCode.ERR_STREAMCORRUPT:
                case DratavoErrorCode.ERR_EXC_DATA:
                case DratavoErrorCode.ERR_SYSTEM_BUSY:
                case DratavoErrorCode.ERR_EXC_TIMEOUT:
                case DratavoErrorCode.ERR_EXC_IO:
                default:
                    return CDPLang.GetCDPLang().GetString("T1685", "An unknown error occurred.");

            }

            return "";
        }

        /// <summary>
        /// Shows nothing for ERR_NOERROR, so callers may pass any result code without checking it
        /// first.
        /// </summary>
        public static void DisplayErrorMessage(Form _form, DratavoErrorCode _errorCode, string _sz)
        {
            if (_errorCode != DratavoErrorCode.ERR_NOERROR)
            {
                // Application.CompanyName becomes the box caption, and passing the form makes the
                // box modal over it.
                MessageBox.Show(_form, GetErrorMessage(_errorCode, _sz), Application.CompanyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public static void DisplayErrorMessage(Form _form, DratavoErrorCode _errorCode)
        {
            DisplayErrorMessage(_form, _errorCode, "");
        }
    }
}
