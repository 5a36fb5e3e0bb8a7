/*
 * Window view model for matching devices that can clear its tree selection. Through
 * Caliburn.Micro's IHandle it receives explorer messages for discovered items, removed and
 * removing items, device state changes and name changes, and it also handles IModeLeftMessage.
 */
using System.Runtime.CompilerServices;
using Caliburn.Micro;
using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// IViewAware lets Caliburn.Micro attach a view to this view model and hand it back through
    /// GetView.
    /// </summary>
    public interface IMatchDevicesToolboxViewModel : IWindowViewModel, IViewAware,
                                                     IHandle<ExplorerItemDiscoveredMessage>,
                                                     IHandle<ExplorerDiscoveredItemRemovedMessage>,
                                                     IHandle<ExplorerItemDeviceStateChangedMessage>,
                                                     IHandle<ExplorerDiscoveredItemNameChangedMessage>,
                                                     IHandle<ExplorerDiscoveredItemRemovingMessage>,
                                                     IHandleModeChanged<IModeLeftMessage>
    {
        void ClearTreeSelection();
    }
}
