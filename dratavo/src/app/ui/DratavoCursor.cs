using System;
using System.Windows.Forms;

namespace dratavo.app.ui
{
	// Saves the current cursor when created, sets it to the new cursor passed in
	// Sets saved cursor back when destroyed
	internal class DratavoCursor : IDisposable
	{
        /// <summary>
        /// Cursor captured at construction; use in a using block so Dispose restores it even when
        /// an exception is thrown.
        /// </summary>
        private Cursor saved = null;

        public DratavoCursor( Cursor newCursor )
        {
			saved = Cursor.Current;
			Cursor.Current = newCursor;
		}

        public void Dispose()
        {
            Cursor.Current = saved;
        }
    }
}
