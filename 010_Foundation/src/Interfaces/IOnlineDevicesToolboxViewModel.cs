/*
 * A toolbox window view model that handles entering and left mode messages and can clear its tree
 * selection.
 */
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface IOnlineDevicesToolboxViewModel : IWindowViewModel, IViewAware, IHandleModeChanged<IModeEnteringMessage>, IHandleModeChanged<IModeLeftMessage>
    {
        void ClearTreeSelection();
    }
}
