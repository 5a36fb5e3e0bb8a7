using System;
using System.Windows.Controls;

using Caliburn.Micro;

using Foundation;
using Foundation.Interfaces;
using PMAccessControl;
using Venue.ViewModels;

namespace Venue
{
    /// <summary>
    /// This class represents the VenuePrefsWizard dialog and is made up of a general
    /// options page, time zone page, self-healing page and file version information page.
    /// </summary>
    public class VenuePrefsWizardViewModel : Screen, IVenueOptionsDialog
    {
        /// <summary>
        /// Each page view model is built once in the constructor and kept for the dialog's
        /// lifetime, so switching pages keeps any unsaved edits until save or discard.
        /// </summary>
        private IFileVersionSettingsViewModel _fileVersionVM;
        private ITimeZoneSettingsViewModel _timeZoneVM;
        private ISelfHealingVenueOptionsViewModel _selfHealingPage;
        private IRoomColorSettingsViewModel _roomColorPage;
        private IVenueOptionsPage _currentPage;
        private AudioVenueOptionsViewModel _audioVenueOptionsPage;
        private IGeneralVenueOptionsViewModel _generalVenueOptionsPage;

        /// <summary>
        /// Read once in OnViewLoaded to pick both the first page shown and the radio button that
        /// gets checked.
        /// </summary>
        private VenueOptionsPage _startupPage;

        public IVenueOptionsPage CurrentPage
        {
            get { return _currentPage; }
            set
            {
                // Reassigning the page that is already shown raises no change notification, so the
                // bound view is not rebuilt.
                if (_currentPage == value)
                {
                    return;
                }
                _currentPage = value;
                NotifyOfPropertyChange(() => CurrentPage);
            }
        }


        /// <summary>
        /// Constructor method.
        /// </summary>
        /// <param name="timeZoneM">Pass the time zone m</param>
        /// <param name="fileVersionM">Pass the file version m</param>
        public VenuePrefsWizardViewModel(ITimeZoneSettings timeZoneM,
            IFileVersionSettings fileVersionM, INodeAggregator nodeAggregator,
            ISelfHealingVenueOptions selfHealingM,
            IRoomColorSettings roomColorSettingsM,
            IAudioVenueOptions audioVenueOptions,
            IGeneralVenueOptions generalVenueOptions, VenueOptionsPage startupPage = VenueOptionsPage.General)
        {
            // Only the file version, time zone and node aggregator arguments are checked here; the
            // other settings objects go straight into their page view models.
            GuardClause.Confirm("VenuePrefsWizardViewModel Constructor", fileVersionM, timeZoneM, nodeAggregator);
            DisplayName = "Venue Options";
            _fileVersionVM = new FileVersionSettingsViewModel(fileVersionM);
            _timeZoneVM = new TimeZoneSettingsViewModel(timeZoneM, nodeAggregator);
            _selfHealingPage = new SelfHealingVenueOptionsViewModel(selfHealingM);
            _roomColorPage = new RoomColorSettingsViewModel(roomColorSettingsM);
            _audioVenueOptionsPage = new AudioVenueOptionsViewModel(audioVenueOptions);
            _generalVenueOptionsPage = new GeneralVenueOptionsViewModel(generalVenueOptions);
            _startupPage = startupPage;
        }

        // Return the appropriate button name based on the page format
        private string ButtonName(VenueOptionsPage page)
        {
            // These captions must equal the radio button Content in the view exactly, because
            // ButtonMatch compares the two strings.
            switch (page)
            {
                case VenueOptionsPage.AudioOptions:
                    return "Networked Audio";
                case VenueOptionsPage.FileVersion:
                    return "File Version";
                case VenueOptionsPage.General:
                    return "General";
                case VenueOptionsPage.RoomColor:
                    return "Room Color";
                case VenueOptionsPage.SelfHealing:
                    return "Self-Healing";
                case VenueOptionsPage.TimeZone:
                    return "Time Zone";
            }

            // Any page value without a caption gives an empty string, so no radio button matches
            // and none is checked at start-up.
            return string.Empty;
        }

        // Returns true if the button's content matches the page format
        private bool ButtonMatch(RadioButton button, VenueOptionsPage page)
        {
            // The Content is cast directly to string, so a button whose content is not a string
            // throws here rather than just failing to match.
            return (string)button.Content == ButtonName(page);
        }

        /// <summary>
        /// Selects the start-up page once the view is loaded.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // The start-up page is selected before the matching radio button is checked, so
            // CurrentPage is already set when the button becomes checked.
            Initialize();

            // Loop through all the children and identify the radio button that
            // matches the provided start up page
            VenuePrefsWizardView venLayout = view as VenuePrefsWizardView;

            // The cast above yields null for any other view type, and that null is dereferenced
            // here; this dialog expects only VenuePrefsWizardView.
            foreach (object child in venLayout.menuPanel.Children)
            {
                if (child is RadioButton)
                {
                    RadioButton rad = child as RadioButton;
                    if (ButtonMatch(rad, _startupPage))
                    {
                        rad.IsChecked = true;
                        // Only the first matching button is checked; scanning stops there.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// This method determines the navigation page of the VenuePrefsWizard dialog.
        /// </summary>
        public void DisplayFileVersionInfo()
        {
            CurrentPage = _fileVersionVM as IVenueOptionsPage;
        }

        /// <summary>
        /// This method determines the navigation page of the VenuePrefsWizard dialog.
        /// </summary>
        public void DisplayTimeZoneInfo()
        {
            CurrentPage = _timeZoneVM as IVenueOptionsPage;
        }

        public void DisplaySelfHealingSettings()
        {
            CurrentPage = _selfHealingPage as IVenueOptionsPage;
        }

        public void DisplayRoomColorSettings()
        {
            CurrentPage = _roomColorPage;
        }

        public void DisplayAudioVenueOptions()
        {
            CurrentPage = _audioVenueOptionsPage;
        }

        public void DisplayGeneralOptions()
        {
            CurrentPage = _generalVenueOptionsPage as IVenueOptionsPage;
        }

        /// <summary>
        /// Calls the save methods tied to each child page.
        /// </summary>
        public void SaveVenuePreferences()
        {
            (_timeZoneVM as IVenuePreferences).SaveVenuePreferences();
            (_fileVersionVM as IVenuePreferences).SaveVenuePreferences();
            (_selfHealingPage as IVenuePreferences).SaveVenuePreferences();
            (_roomColorPage as IVenuePreferences).SaveVenuePreferences();
            // This page is held as its concrete type, so its save method is called directly with
            // no interface cast.
            _audioVenueOptionsPage.SaveVenuePreferences();
            (_generalVenueOptionsPage as IVenuePreferences).SaveVenuePreferences();

            // Every page saves, in this order, before the dialog closes; if any save throws, the
            // dialog stays open and the pages after it are not saved.
            TryClose();
        }

        /// <summary>
        /// Attempts to close view model.
        /// </summary>
        public void DiscardChanges()
        {
            // Closing without calling any page's save leaves the underlying settings untouched,
            // which is what makes this a discard.
            TryClose();
        }

        /// <summary>
        /// Opens the online help HTML file in the internet browser for the view.
        /// </summary>
        public void HelpRequested()
        {
            // Performance Manager opens a different help file and topic from the plain venue
            // application.
            if (ApplicationState.IsPerformanceManager)
            {
                System.Windows.Forms.Help.ShowHelp(null, Utilities.TeltaNexApplication.PerformanceManagerHelpNamespace, @"/Overview/Application_Options/Application_Options.htm");
            }
            else
            {
                System.Windows.Forms.Help.ShowHelp(null, Utilities.TeltaNexApplication.HelpNameSpace, @"/File_Menu/Options/Venue_Options.htm");
            }
        }

        private void Initialize()
        {
            SelectStartUpPage(_startupPage);
        }

        private void SelectStartUpPage(VenueOptionsPage startupPage)
        {
            switch (startupPage)
            {
                case VenueOptionsPage.General:
                    DisplayGeneralOptions();
                    break;
                case VenueOptionsPage.TimeZone:
                    DisplayTimeZoneInfo();
                    break;
                case VenueOptionsPage.FileVersion:
                    DisplayFileVersionInfo();
                    break;
                case VenueOptionsPage.SelfHealing:
                    DisplaySelfHealingSettings();
                    break;
                case VenueOptionsPage.RoomColor:
                    DisplayRoomColorSettings();
                    break;
                case VenueOptionsPage.AudioOptions:
                    DisplayAudioVenueOptions();
                    break;
                // An unknown page value leaves CurrentPage unset, so the dialog opens with no page
                // shown.
                default:
                    break;
            }
        }

        public bool StartupPage
        {
            get;
            set;
        }

    }
}
