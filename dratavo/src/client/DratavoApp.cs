/*
 * Starts the client. It hooks exception logging, enforces a single running instance unless told
 * otherwise, picks the admin or client form from the command line, and runs that form as the main
 * window.
 */
using System;
using dratavo.admin;
using dratavo.application;
using dratavo.arch;
using dratavo.arch.html;

using System.Windows.Forms;

using dratavo.app.connection;
using dratavo.arch.lang;
using dratavo.apps.enterprise;


namespace dratavo.client
{
	public sealed class DratavoApp
	{
		[STAThread]
		public static void Main(string[] args)
		{
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(OnThreadException);

			try
			{
				// Sorting with the same case-insensitive comparer is what lets the BinarySearch
				// calls below find switches such as "/admin" regardless of case.
				Array.Sort(args, new System.Collections.CaseInsensitiveComparer());

				// Unless /MultiInstance is given, a second copy exits here when the named
				// single-instance check fails.
				if ((Array.BinarySearch(args, "/MultiInstance",new System.Collections.CaseInsensitiveComparer()) < 0) &&
					(!dratavo.arch.SingleInstance.AssertSingleInstance("Dratavo.Client.Appln.V2")))
				{
					return;
				}
				
				AppForm form = null;

				if (Array.BinarySearch(args, "/Admin",new System.Collections.CaseInsensitiveComparer()) >= 0)
				{
					form = new AdminForm();
				}
				else
				{
					form = new dratavo.app.ui.ClientForm();
				}

				// run prepares the form before Application.Run starts the message loop; any
				// exception from this point is shown in a message box.
				form.run();
				Application.Run(form);
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format("Message: {0}\r\n Source: {1}\r\n StackTrace: {2}", 
				ex.Message, ex.Source, ex.StackTrace));
			}
		}

		/// <summary>
		/// Both handlers send exceptions that reach them to the connection's error log.
		/// </summary>
		public static void UnhandledExceptionHandler(Object sender, UnhandledExceptionEventArgs args)
		{
			DratavoClientConnection.LogError(args.ExceptionObject as Exception);
		}

		public static void OnThreadException(Object sender, System.Threading.ThreadExceptionEventArgs t)
		{
			DratavoClientConnection.LogError(t.Exception);
		}
	}
}
