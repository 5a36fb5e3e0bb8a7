using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace Utilities
{
    /// <summary>
    /// Shows the wait cursor for the life of a using block, then the cursor from before.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor _previousCursor;
        private readonly System.Windows.Forms.Cursor _previousFormsCursor;

        public WaitCursor()
        {
            _previousCursor = Mouse.OverrideCursor;
            _previousFormsCursor = System.Windows.Forms.Cursor.Current;
            Mouse.OverrideCursor = Cursors.Wait;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
            System.Windows.Forms.Cursor.Current = _previousFormsCursor;
        }
    }

    /// <summary>
    /// Shows the wait cursor until the program is idle again, for work that ends on its own.
    /// </summary>
    public static class BusyState
    {
        private static bool _isBusy;

        public static void SetBusy()
        {
            if (_isBusy)
                return;
            _isBusy = true;
            Mouse.OverrideCursor = Cursors.Wait;
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                _isBusy = false;
                Mouse.OverrideCursor = null;
            }));
        }
    }
}
