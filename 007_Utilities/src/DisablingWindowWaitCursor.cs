using System;
using Caliburn.Micro;
using Foundation.Events;

namespace Utilities
{
    /// <summary>
    /// Disables the main window and shows the wait cursor for the life of a using block; on
    /// dispose the window is enabled again and the cursor from before comes back.
    /// </summary>
    public class DisablingWindowWaitCursor : IDisposable
    {
        private readonly IEventAggregator _events;
        private readonly WaitCursor _waitCursor;
        private bool _disposed;

        public DisablingWindowWaitCursor(IEventAggregator events)
        {
            _events = events;
            _events.Publish(new SystemEvents(SystemAction.DisableMainWindow));
            _waitCursor = new WaitCursor();
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            _waitCursor.Dispose();
            _events.Publish(new SystemEvents(SystemAction.EnableMainWindow));
        }
    }
}
