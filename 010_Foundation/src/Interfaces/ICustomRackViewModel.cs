/*
 * Declares a rack view model that handles PMAmplifyEvent and exposes its node collection model.
 */
using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface ICustomRackViewModel : IPMRackViewModel, IHandle<PMAmplifyEvent>
    {
        INodeCollection Model { get; }
    }
}
