/*
 * Keeps one running copy of the program per mutex name: AssertSingleInstance tries to take a named
 * system mutex and returns true when it gets it, keeping that mutex referenced in a static array.
 * When another holder exists, it looks for a different process running the same executable, brings
 * its main window forward and returns false.
 */
using System;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Runtime.InteropServices;

namespace dratavo.arch
{
    public sealed class SingleInstance
    {

        /// <summary>
        /// Holds every acquired mutex so it stays referenced and owned for the life of the process.
        /// </summary>
        private static Mutex[] Keys = new Mutex[0];

        public SingleInstance(){}

        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync( IntPtr hWnd,int cmdShow);
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow( IntPtr hWnd);



        public static bool AssertSingleInstance( string _name )
        {
            // The name is trimmed before use; null or blank names throw ArgumentException.
            if( _name == null || ( _name = _name.Trim() ).Length == 0 )
            {
                throw new ArgumentException();
            }

            Mutex lMutex = new Mutex( false, _name );
            // Waits at most 10 ms; failure means another holder owns the named mutex.
            bool lInstanceSuccess = lMutex.WaitOne( 10, false );

            if (!lInstanceSuccess)
            {
                lMutex.Close();

                try
                {
                    // try to find 
                    Process lCurrent       = Process.GetCurrentProcess();
                    Process[] lProcesses   = Process.GetProcessesByName(lCurrent.ProcessName);
                    for (int i = 0; i < lProcesses.Length; i ++)
                    {
                        // A match must be a different process whose main module file is the same
                        // executable path as ours.
                        if (lProcesses[i].Id != lCurrent.Id &&
                            lProcesses[i].MainModule.FileName == lCurrent.MainModule.FileName) 
                        {
                            // Get the window handle
                            IntPtr lHandle = lProcesses[i].MainWindowHandle;
                            if (lHandle != IntPtr.Zero)
                            {
								MessageBox.Show("Alex: trying to put focus on existing client.");

                                // ShowWindowAsync with 1 shows the window in its normal state
                                // before it is brought to the foreground.
                                ShowWindowAsync( lHandle, 1 );
                                SetForegroundWindow(lHandle); 
                                return false;
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }

            lock( typeof( SingleInstance ) )
            {
                // The array is grown by copying under a lock on the type, so concurrent callers do
                // not lose each other's mutexes.
                Mutex[] lMutexes = new Mutex[ Keys.Length + 1];
                Array.Copy( Keys, 0, lMutexes, 0, Keys.Length );
                lMutexes[lMutexes.Length - 1] = lMutex;

                Keys = lMutexes;
            }

            return true;
        }
    }
}
