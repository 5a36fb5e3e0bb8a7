/*
 * Application menu contract for loading, creating, saving and save-as of venues, and for saving,
 * loading or removing a venue on the device network. It handles selection and session-change
 * events and mode entered and changed messages, and opens the application options dialog.
 */
using Caliburn.Micro;
using Foundation.Events;
using System;


namespace Foundation.Interfaces
{
    public interface IApplicationMenuViewModel : IDisposable, IHandle<SelectionEvent>, IHandle<ISessionChangedMessage>, IHandle,
                    IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeChangedMessage>
    {
        void Load();
        void New();
        bool CanNew { get; }
        bool IsNewing { get; }
        bool CanSave { get; }
        bool CanSaveAs { get; }
        bool Save();
        bool SaveAs();

        bool IsNetworkVenue { get; }
        string NetworkVenueName { get; }
        void SaveToDevNetwork();
        void LoadFromDevNetwork();
        void RemoveFromDeviceNetwork();
                        
        bool PromptAndSaveVenue();      
        Screen ShellInstance { get;  set; }
        void ShowApplicationOptionsDialog();
        /// <summary>
        /// With no argument the wizard opens on the General page.
        /// </summary>
        void ShowVenuePrefsWizard(VenueOptionsPage startupPage = VenueOptionsPage.General);
    }
}
