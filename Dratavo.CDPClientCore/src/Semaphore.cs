/*
 * Wraps a named Win32 kernel semaphore handle through P/Invoke. One constructor creates the
 * semaphore (or opens it if it exists) with given counts, and the other opens an existing one with
 * an access mask, each throwing if no handle comes back. Release, Wait and ClearCount act on that
 * handle, and Dispose, Close or the finalizer close it once and set it to zero.
 */
using System;
using System.Runtime.InteropServices;

namespace Dratavo.CDPClientCore
{
    /// <summary>
    /// Description of Semaphore.
    /// </summary>
    public sealed class Semaphore : IDisposable
    {
        // win32 dll imports

        // Close a semaphore handle.
        [DllImport("Kernel32.dll", EntryPoint = "CloseHandle", CallingConvention = CallingConvention.StdCall)]
        private static extern int CloseHandle(IntPtr _handle);

        // Creates or opens a named semaphore.
        [DllImport("Kernel32.dll", EntryPoint = "CreateSemaphore", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr CreateSemaphore(IntPtr _semaphoreAttributes, int _initialCount, int _maximumCount, [In] string _name);

        // Opens an existing named semaphore.
        [DllImport("Kernel32.dll", EntryPoint = "OpenSemaphore", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr OpenSemaphore(UInt32 _dwDesiredAccess, Int32 _bInheritHandle, [In] string _name);

        // Increases the count of the semaphore object by a specified amount.
        [DllImport("Kernel32.dll", EntryPoint = "ReleaseSemaphore", CallingConvention = CallingConvention.StdCall)]
        private static extern int ReleaseSemaphore(IntPtr _handle, int _releaseCount, out int _previousCount);

        // Blocks execution of this thread until an object is signaled (a semaphore count is greater than 0), or a time-out interval ellapses
        [DllImport("Kernel32.dll", EntryPoint = "WaitForSingleObject", CallingConvention = CallingConvention.StdCall)]
        private static extern int WaitForSingleObject(IntPtr _handle, UInt32 _milliseconds);

        // Semaphore object
        private IntPtr Handle;
        /// <summary>
        /// Set once the handle has been closed, so later Dispose calls do nothing.
        /// </summary>
        private bool disposed;

        public Semaphore(int _initialCount, int _maximumCount, string _name)
        {
            disposed = false;
            // Passing IntPtr.Zero for the attributes gives default security and a handle that
            // child processes cannot inherit.
            Handle = CreateSemaphore(IntPtr.Zero, _initialCount, _maximumCount, _name);
            if (Handle == IntPtr.Zero)
                throw new System.Exception("Failed to create semaphore.");
        }

        public Semaphore(UInt32 _dwDesiredAccess, Int32 _bInheritHandle, string _name)
        {
            disposed = false;
            Handle = OpenSemaphore(_dwDesiredAccess, _bInheritHandle, _name);
            if (Handle == IntPtr.Zero)
                throw new System.Exception("Failed to open semaphore.");
        }

        public int Release(int _count)
        {
            int previousCount = -1;
            // ReleaseSemaphore returns 0 on failure, for example when the release would push the
            // count above the maximum, and that case is reported as -1 instead of a count.
            if (ReleaseSemaphore(Handle, _count, out previousCount) == 0)
                return -1;
            return previousCount;
        }

        /// <summary>
        /// Each zero-timeout wait that succeeds takes one unit from the count, and the loop stops
        /// at WAIT_TIMEOUT (0x102). Example: a count of 3 gives three successful waits and a return
        /// of 3, leaving the count at 0.
        /// </summary>
        public int ClearCount()
        {
            int counter = 0;
            while (Wait(0) != 0x00000102 /* WAIT_TIMEOUT */)
            {
                counter++;
            }
            return counter;
        }

        public int Wait(UInt32 _milliSeconds)
        {
            // Returns the raw WaitForSingleObject code: 0 means a unit was taken and 0x102 means
            // the wait timed out.
            return WaitForSingleObject(Handle, _milliSeconds);
        }

        public void Dispose()
        {
            Dispose(true);
            // Once the handle is closed, the finalizer has nothing left to do, so it is
            // suppressed.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // dispose native handle
            if (!disposed)
            {
                // The handle is zeroed after CloseHandle so it cannot be closed a second time.
                if (Handle != System.IntPtr.Zero)
                {
                    CloseHandle(Handle);
                    Handle = System.IntPtr.Zero;
                }
            }
            disposed = true;
        }

        // finalizer to release native resources
        ~Semaphore()
        {
            // Runs only if Dispose was never called and closes the native handle through the same
            // path.
            Dispose(false);
        }

        public void Close()
        {
            // Close is an alias for Dispose.
            Dispose();
        }
    }
}
