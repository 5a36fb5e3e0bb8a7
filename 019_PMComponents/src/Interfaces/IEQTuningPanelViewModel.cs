/*
 * EQ tuning panel contract for a pluggable, view-aware window that is reaped only on application
 * close and handles session-changed, mode-entered and user group messages. ClearData comes both
 * without arguments and with a speaker collection argument.
 */
using System.Windows;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using PMComponents.Controls;
using PMComponents.ViewModels;
using PMComponents.Views;
using Storage.Interfaces;

namespace PMComponents.Interfaces
{
    public interface IEQTuningPanelViewModel : IPluggableWindowViewModel, IViewAware, IReapOnlyOnApplicationClose, IHandle<ISessionChangedMessage>, IHandleModeChanged<IModeEnteredMessage>, IHandle<UserGroupEvent>
    {
        void ClearData();

        void ClearData(ISpeakerCollectionBaseViewModel array);
    }
}
