/*
 * A meter view model exposing a percentage, a message and a visibility flag, and handling
 * WorkspaceChangedMessage through Caliburn.Micro.
 */
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface IMeterViewModel : IHandle<WorkspaceChangedMessage>
    {
        double PercentageValue { get; }
        string UserMessage { get; }
        bool IsResourceMeterVisible { get;  }
    }
}
