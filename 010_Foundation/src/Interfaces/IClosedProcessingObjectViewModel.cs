/*
 * Wirable view model that exposes its processing object instance and handles reset highlight
 * events.
 */
using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface IClosedProcessingObjectViewModel : IWirableViewModel, IHandle<ResetPoHighlightEvent>
    {
        IWirableObject ProcessingObjectInstance { get; }
    }
}
