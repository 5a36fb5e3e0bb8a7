/*
 * Declares the custom panel designer view model, which combines clipboard, edit, delete and
 * selection contracts with handlers for session, mode and clipboard messages. Its designer panel
 * is rented through one method and handed back through ReturnRentalViewModel.
 */
using System;
using Caliburn.Micro;
using Foundation.Interfaces.Panels;

namespace Foundation.Interfaces
{
    public interface ICustomPanelDesignerViewModel : IClipboardCommands, IEdit, IDelete, IHaveSelectedItems, IGalleryHandle, INeedInitialize, IDisposable, IWindowRemote, IHaveCustomPanelType,
        IHandle<ISessionChangedMessage>, IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeftMessage>, IHandle<NotifyClipboardMessages>
    {
        IDesignerPanel RentViewModelReadHeaderCommentBeforeUsing();
        void ReturnRentalViewModel();
    }
}
