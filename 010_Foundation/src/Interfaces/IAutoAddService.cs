/*
 * Startable and stoppable service that handles new-file events, discovered explorer items and
 * entered modes.
 */
using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface IAutoAddService : IHandle<FileNewEvent>, IHandle<ExplorerItemDiscoveredMessage>, IHandleModeChanged<IModeEnteredMessage>
    {
        void Start();
        void Stop();
    }
}
