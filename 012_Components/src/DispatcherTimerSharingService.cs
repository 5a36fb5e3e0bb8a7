/*
 * Holds one worker Dispatcher and its DispatcherTimer so that later meter bitmaps can reuse them.
 * The dispatcher counts as created once ProvideDispatcher has stored a non-null one.
 */
using System.Windows.Threading;

namespace Components
{
    public class DispatcherTimerSharingService
    {
        public Dispatcher SharedDispatcher { get; private set; }
        public DispatcherTimer SharedTimer { get; private set; }

        public bool IsDispatcherAlreadyCreated
        {
            get { return SharedDispatcher != null; }
        }

        public void ProvideDispatcher(Dispatcher dispatcher, DispatcherTimer timer)
        {
            this.SharedDispatcher = dispatcher;
            this.SharedTimer = timer;
        }
    }
}
