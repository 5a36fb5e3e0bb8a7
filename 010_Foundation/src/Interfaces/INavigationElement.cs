/*
 * A navigation window view model that handles workspace changes, entered and left modes and
 * active-surface messages. It is reaped only on application close and can be told of manual wire
 * changes.
 */
using Caliburn.Micro;
using Foundation.Interfaces.Controls;

namespace Foundation.Interfaces
{
    public interface INavigationElement : IToolSupport, IWindowViewModel, IHaveDefaultState, IDependency, IHandle<WorkspaceChangedMessage>,
        IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeftMessage>, IHandle<IActiveSurface>, IReapOnlyOnApplicationClose
    {
        void NotifyOfWireChange(ManualWireChangedMessage message);
    }
}
