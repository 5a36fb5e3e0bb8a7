/*
 * View model behind the application (File) menu, which routes New, Open, Save, Save As, Switch
 * User, Options and Exit through access-control guards before acting on the shared venue file.
 * Each command follows the same order: check its Can guard, ask about unsaved changes when the
 * undo caretaker is dirty, open a new access-control session if needed, then do the file work
 * inside a SuspendAction scope. Successful saves and loads rename the shell's title bar and push
 * the path into a recent-files list kept in the registry, which is rebuilt as ribbon buttons after
 * each change. After loads and user switches, SetDeviceToolboxVisiblity re-checks that the current
 * state-machine mode is still permitted and moves to an allowed one if not.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using AccessControl;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Infragistics.Windows.Ribbon;
using PMAccessControl;
using PMComponents;
using PMComponents.Interfaces;
using Utilities;
using TELTANEX.VALRIBEX.Storage;
using System.IO;


namespace PMShell.ViewModels
{
    /// <summary>
    ///	View model for application menu (aka File button menu)
    /// </summary>
    internal class PMApplicationMenuViewModel : PropertyChangedBase, IPMApplicationMenuViewModel, IApplicationMenuViewModel, IDisposable,
        IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeChangedMessage>, IHandle<ISessionChangedMessage>
    {
        #region MRU class
        /// <summary>
        /// Holds one recent-file entry; fileName is the short name used as the key into
        /// GetRecentFileList.
        /// </summary>
        class MRU
        {
            public string fileName;
        }
        /// <summary>
        /// Bundles a ribbon button with its recent-file entry and the owning view model, so the
        /// button's command lambda can reach both when clicked.
        /// </summary>
        class MRUButtonTool
        {
            public MRU fileInMRU;
            public ButtonTool recentFile;
            public PMApplicationMenuViewModel thisVenueInstance;
        }
        #endregion MRU class

        #region Constants
        /// <summary>
        /// Caption for the open-for-design command, used in the RibbonComposition attribute on
        /// OpenForDesign.
        /// </summary>
        private const string PM_OPEN_FOR_DESIGN = "Open for design";
        #endregion Constants

        #region Member variables
        protected readonly IRibbonComposer _composer;
        protected readonly IEventAggregator _events;
        protected readonly IStateMachine _stateMachine;
        protected readonly IWindowGovernor _windowGovernor;
        protected readonly IVenueFile _venueFile;
        protected readonly INodeEvents _nodeEvents;
        protected readonly IGenericViewModelFactory _vmFactory;
        protected readonly IPMPreferences _preferences;
        protected readonly IPMVenueItemMediator _pmVenueMediator;
        protected readonly ISpeakerTuningMediator _speakerTuningMediator;
        protected readonly IHaveSpeakerAndAmplifierCount _speakerAndAmpCounter;
        protected readonly INetworkInitializer _networkInitializer;
        protected readonly IFileLoadNotifier _fileLoadNotifier;
        protected IGrimReaper _grimReaper;
        /// <summary>
        /// The shell screen whose DisplayName this class rewrites as the title bar; New, Save,
        /// SaveAs, Load, the recent-file click and the caretaker handler use it without a null
        /// check, so it must be set through ShellInstance first.
        /// </summary>
        protected Screen _shellObject;
        /// <summary>
        /// Window options handed to the window governor when the Options dialog is shown; built
        /// once in the constructor.
        /// </summary>
        private Dictionary<string, object> _optionsWindowSettings;
        /// <summary>
        /// Registry keys RecentFile1 through RecentFile17 are used, since every loop runs from 1
        /// while the counter is below this value; with 18, at most 17 recent files are kept.
        /// </summary>
        private int MaxRecentFileEntries = 18;
        /// <summary>
        /// Prefix for the registry value names; the slot number is appended, giving RecentFile1,
        /// RecentFile2 and so on.
        /// </summary>
        private String RecentFile = "RecentFile";
        #endregion Member variables

        #region Constructor
        /// <summary>
        /// Every service argument except fileLoadNotifier is checked for null, and one
        /// ArgumentNullException is thrown if any is missing. The composer is stored before
        /// InitializeMRUFileList runs, because that method reaches the ribbon through _composer.
        /// </summary>
        public PMApplicationMenuViewModel(IRibbonComposer composer, IWindowGovernor windowGovernor, IVenueFile venueFile,
            IEventAggregator events, IStateMachine stateMachine, INodeEvents nodeEvents, IGenericViewModelFactory vmFactory,
            IPMPreferences preferences, ISpeakerTuningMediator speakerTuningMediator, IPMVenueItemMediator pmVenueMediator,
            IHaveSpeakerAndAmplifierCount speakerAndAmpCounter, INetworkInitializer networkInitializer, IFileLoadNotifier fileLoadNotifier,
            IGrimReaper grimReaper)
        {
            IsNewing = false;
            if ((null == composer) || (null == windowGovernor) || (null == venueFile) ||
                (null == events) || (null == stateMachine) || (null == nodeEvents) ||
                (null == vmFactory) || (null == preferences) || (null == speakerTuningMediator) ||
                (null == pmVenueMediator) || (null == speakerAndAmpCounter) || (null == networkInitializer) || (null == grimReaper))
            {
                throw new ArgumentNullException("ApplicationMenuViewModel Constructor");
            }

            _composer = composer;
            // Registers this view model with the ribbon composer so its RibbonComposition methods
            // can appear in the menu.
            _composer.Add(this);

            _venueFile = venueFile;
            _windowGovernor = windowGovernor;
            _vmFactory = vmFactory;
            _preferences = preferences;
            _events = events;
            // Subscribes to the event aggregator so the Handle methods, including the
            // session-change handler, receive messages.
            _events.Subscribe(this);
            _stateMachine = stateMachine;
            _speakerTuningMediator = speakerTuningMediator;
            _pmVenueMediator = pmVenueMediator;
            _speakerAndAmpCounter = speakerAndAmpCounter;
            _networkInitializer = networkInitializer;
            _fileLoadNotifier = fileLoadNotifier;
            // After each file load the mode permission check runs; it is unsubscribed again in
            // Dispose.
            _fileLoadNotifier.Subscribe(SetDeviceToolboxVisiblity, Int32.MaxValue);
            _grimReaper = grimReaper;
            InitializeOptionsWindowSettings();
            InitializeMRUFileList();

            _nodeEvents = nodeEvents;

            // Each undo-history change rewrites the title bar to add or drop the unsaved-changes
            // asterisk.
            Caretaker.Instance.CaretakerChanged += CaretakerChanged;
        }

        /// <summary>
        /// Removes the file-load subscription and the caretaker handler added in the constructor,
        /// so the notifier and the Caretaker singleton stop calling into this instance.
        /// </summary>
        public void Dispose()
        {
            _fileLoadNotifier.Unsubscribe(this.SetDeviceToolboxVisiblity);
            Caretaker.Instance.CaretakerChanged -= CaretakerChanged;
        }
        #endregion

        #region Public commands

        #region "New" command
        /// <summary>
        /// New command
        /// </summary>
        public bool IsNewing { get; set; }

        /// <summary>
        /// Set by the shell incase we need to change the title
        /// bar after new or save as
        /// </summary>
        public Screen ShellInstance
        {
            // Plain pass-through to _shellObject.
            get { return _shellObject; }
            set { _shellObject = value; }
        }

        /// <summary>
        /// Clears the venue and starts a blank one. IsNewing is set true for the duration; the
        /// unsaved-changes prompt is skipped while PromptToSave is suspended, so a caller that has
        /// already asked can suppress a second prompt.
        /// </summary>
        [RibbonComposition("New", 0, "New")]
        public void New()
        {
            if (!CanNew)
            {
                return;
            }

            // Stays true until the end of this method, so code reading IsNewing sees a new venue
            // being built.
            IsNewing = true;

            // If the venue has unsaved changes, we need to ask whether or not it should be saved
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.PromptToSave) == false)
            {
                if (Caretaker.Instance.IsDirty)
                {
                    WPFMessageBoxResult promptResult = PromptForUnsavedChanges();
                    // Cancel, or a failed save chosen with Yes, stops here and the venue is left
                    // as it was.
                    if (promptResult == WPFMessageBoxResult.Cancel)
                        return;
                }
            }

            //If access is enabled go to logon dialog.
            if (PMAccessControlManager.Instance.IsAccessControlEnabled)
            {
                // With access control on, a new session is created before the venue is cleared.
                PMAccessControlManager.Instance.CreateNewSession();
            }

            // Cursor animation, edit commands and the state machine are suspended for the clear,
            // and released when the using block ends.
            using (new SuspendAction(SuspendAction.SuspendActionType.CursorAnimate | SuspendAction.SuspendActionType.EditCommands | SuspendAction.SuspendActionType.StateMachine))
            {
                BusyState.SetBusy();

                // ResetAll is published before the venue file's data is cleared, so subscribers
                // reset while the old venue data is still present.
                _events.Publish(new SystemEvents(SystemAction.ResetAll));
                _venueFile.FileIO.ClearAllData();
                _venueFile.FileName = string.Empty;
                // An empty FileName plus this title mark the venue as unnamed; SetFileNameDirty
                // and SetFileNameInTitleBar show the same "New Venue" text for an empty name.
                ShellInstance.DisplayName = String.Format("{0} - {1}", TeltaNexStrings.APP_NAME, "New Venue");

                // Alert components that venue is being cleared (new being pressed).
                _composer.SelectTab(RibbonTabs.Venue);

                //not allow undo on after new venue creation
                Foundation.Caretaker.Instance.Clear();

                //After cleaning memory from the venue, force a garbage collection, since there
                //can be lots of memory released with a new venue, in particular if an existing
                //venue was just closed.
                System.GC.Collect();
                // Waits for finalizers so memory they release is freed before the new-venue events
                // go out.
                System.GC.WaitForPendingFinalizers();
                _events.Publish(new FileNewEvent());
                // A null bandpass tells listeners that no band-pass selection remains in the blank
                // venue.
                _events.Publish(new PMBandpassSelectionChangeEvent { Bandpass = null });
            }

            IsNewing = false;
        }

        /// <summary>
        /// Caliburn.Micro guard for New, matched by name; re-evaluated when a change notification
        /// for it is raised.
        /// </summary>
        public bool CanNew
        {
            get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.FileItemNew); }
        }

        public bool CanOpenForDesign
        {
            // Open-for-design needs both the session check in CanLoad and the ODF GUI permission;
            // recent-file buttons use this same guard.
            get { return CanLoad && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.FileItemODF); }

        }

        #endregion

        #region "Open for design" and "Open for controls" commands

        [RibbonComposition(PM_OPEN_FOR_DESIGN, 2, "Open")]
        public void OpenForDesign()
        {
            // The bool returned by Load is dropped here.
            Load();
        }

        [RibbonComposition("Open For Control (Receive from Network)", 4, "Open in Run Show")]
        public void OpenShowModeRecieve()
        {
            // true selects the receive-from-network variant, passed through FileOpenShowMode to
            // GoOnlineAutoMatchRunShow.
            FileOpenShowMode(true);
        }

        public bool CanOpenShowModeRecieve
        {
            get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.FileItemOSR); }
        }

        [RibbonComposition("Open For Control (Send to Network)", 6, "Open for Control Send")]
        public void OpenShowModeSend()
        {
            // false selects the send-to-network variant.
            FileOpenShowMode(false);
        }

        public bool CanOpenShowModeSend
        {
            get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.FileItemOSS); }
        }

        #endregion

        #region "Save" command

        public bool CanSave
        {
            // Saving requires the EnableSave preference, the session's FileSave function and the
            // Save GUI function; CanSaveAs uses the same three checks.
            get { return CheckACPrefsKioskSaveOK && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.FileItemSave); }
        }

        /// <summary>
        /// Save command
        /// </summary>
        [RibbonComposition("Save", 8, "Save")]
        public bool Save()
        {
            if (!CanSave) return false;
            string newFileName;  // Declared outside the using block
            // so that the below functions have scope
            using (new SuspendAction(SuspendAction.SuspendActionType.CursorAnimate | SuspendAction.SuspendActionType.EditCommands |
                SuspendAction.SuspendActionType.StateMachine))
            {
                if (_venueFile.Save())
                {
                    //Set file name in the title bar. Can't trust the shell. This could all go into a message subscriber.
                    newFileName = _venueFile.FileName;
                    // Recorded with the caretaker before the title is set, so the title written
                    // next carries no asterisk unless the caretaker is still dirty and fires
                    // again.
                    Caretaker.Instance.Save();
                    ShellInstance.DisplayName = String.Format("{0} - {1}", TeltaNexStrings.APP_NAME, newFileName);

                    // Moves the just-saved file to the first recent-file slot and rebuilds the
                    // menu.
                    AddToRecentFileList(newFileName);
                    EventLog.TeltaNexLog.Log(new EventLog.LogEntry(0, EventLog.logType.Success, EventLog.logCategory.Venue, EventLog.logPriority.Information, DateTime.Now, "File Save", "Successfully saved file " + newFileName + ". "));
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region "SaveAs" command
        public bool CanSaveAs
        {
            get { return CheckACPrefsKioskSaveOK && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.FileItemSave); }
        }

        /// <summary>
        /// Save Command
        /// </summary>
        [RibbonComposition("Save As", 10, "Save As")]
        public bool SaveAs()
        {
            if (!CanSaveAs) return false;
            using (new SuspendAction(SuspendAction.SuspendActionType.CursorAnimate | SuspendAction.SuspendActionType.EditCommands |
                 SuspendAction.SuspendActionType.StateMachine))
            {
                if (_venueFile.SaveAs())
                {
                    Caretaker.Instance.Save();
                    //Set file name in the title bar. Can't trust the shell. This could all go into a message subscriber.
                    ShellInstance.DisplayName = String.Format("{0} - {1}", TeltaNexStrings.APP_NAME, _venueFile.FileName);
                    // The name is read after SaveAs so the recent list and title get the newly
                    // chosen file rather than the previous one.
                    AddToRecentFileList(_venueFile.FileName);
                    EventLog.TeltaNexLog.Log(new EventLog.LogEntry(0, EventLog.logType.Success, EventLog.logCategory.Venue, EventLog.logPriority.Information, DateTime.Now, "File Save As", "Successfully saved file " + _venueFile.FileName + ". "));
                    return true;
                }
                else
                    EventLog.TeltaNexLog.Log(new EventLog.LogEntry(0, EventLog.logType.Fail, EventLog.logCategory.Venue, EventLog.logPriority.High, DateTime.Now, "File Save As", "Failed to save file"));
            }
            return false;
        }
        #endregion

        #region "switch user" command

        /// <summary>
        /// Asks about unsaved changes, then shows the switch-user dialog; a Cancel answer or a
        /// failed save ends it before the dialog opens.
        /// </summary>
        [RibbonComposition("Logout", 12, "Switch User")]
        public void SwitchUser()
        {
            // If the venue has unsaved changes, we need to ask whether or not it should be saved before change the user
            if (Caretaker.Instance.IsDirty)
            {
                    WPFMessageBoxResult promptResult = PromptForUnsavedChanges();
                    if (promptResult == WPFMessageBoxResult.Cancel)
                        return;
            }

            PMComponents.SwitchUserDialog switchUserDialog = new PMComponents.SwitchUserDialog();
            bool? dialogResult = switchUserDialog.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true counts, so a closed or
            // dismissed dialog (false or null) changes nothing.
            bool success = (dialogResult.HasValue && dialogResult.Value);
            if (success)
            {
                // Published first so subscribers see the new user before the mode check below.
                _events.Publish(new SessionChangedMessage());

                // The current mode may not be allowed for the new user; this moves to a permitted
                // one.
                SetDeviceToolboxVisiblity();

                //close also all running panels that are not allowed
                if (!PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.SessionOpenPanelsLikeCurrent))
                {
                    // Runs only when the new user may not keep panels open like the current one.
                    CloseAllRunningPanelsThatAreNotAllowed();
                }
            }
        }

        public bool CanSwitchUser
        {
            get
            {
                var current = PMAccessControlManager.Instance;

                // Switching users needs both the manager instance and a SystemEngineer value.
                return current != null && current.SystemEngineer != null;
            }
        }
        #endregion
        #region "Options" command
        public bool CanOptions
        {
            get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ToolItemOptions); }

        }

        [RibbonComposition("Application Options", 14, "Options")]
        public void Options()
        {
            // Launch the dialog
            var optionsDialog = _vmFactory.CreateViewModel<IOptionsDialog>();
            optionsDialog.DoGeneralSettingsCheck();
            // Passes the window settings built in InitializeOptionsWindowSettings: hidden from the
            // taskbar, not resizable, with the options icon.
            _windowGovernor.ShowDialog(optionsDialog, null, _optionsWindowSettings);
        }

        public void ShowApplicationOptionsDialog()
        {
            Options();
        }

        /// <summary>
        /// Shows the venue options dialog, opened on the given page.
        /// </summary>
        public void ShowVenuePrefsWizard(VenueOptionsPage startupPage = VenueOptionsPage.General)
        {
            // Each option service is resolved from the Caliburn.Micro IoC container at call time,
            // so a fresh wizard is built on every call and opens on startupPage.
            var wizard = new Venue.VenuePrefsWizardViewModel(IoC.Get<ITimeZoneSettings>(), IoC.Get<IFileVersionSettings>(),
                IoC.Get<INodeAggregator>(), IoC.Get<Venue.ISelfHealingVenueOptions>(), IoC.Get<IRoomColorSettings>(),
                IoC.Get<Venue.IAudioVenueOptions>(), IoC.Get<IGeneralVenueOptions>(), startupPage);
            _windowGovernor.ShowDialog(wizard);
        }

        #endregion
        #region "Exit" command
        public bool CanExit
        {
            get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.FileItemExit); }
        }

        [RibbonComposition("Exit", 18, "Exit")]
        public void Exit()
        {
            // ExceptionTracker is also suspended here, unlike the other commands, while the shell
            // is asked to close.
            using (new SuspendAction(SuspendAction.SuspendActionType.CursorAnimate | SuspendAction.SuspendActionType.EditCommands |
                SuspendAction.SuspendActionType.StateMachine | SuspendAction.SuspendActionType.ExceptionTracker))
            {
                _shellObject.TryClose();
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Mode messages are received but need no action here.
        /// </summary>
        public void Handle(IModeEnteredMessage message)
        {
        }

        public void Handle(IModeChangedMessage message)
        {
        }

        /// <summary>
        /// Raising change notifications makes Caliburn.Micro re-read each guard, so the menu
        /// commands enable or disable for the new session's rights. CanLoad is not raised here,
        /// while UpdateACProperties raises it.
        /// </summary>
        public void Handle(ISessionChangedMessage message)
        {
            //update commands
            NotifyOfPropertyChange(() => CanSwitchUser);
            NotifyOfPropertyChange(() => CanNew);
            NotifyOfPropertyChange(() => CanOpenForDesign);
            NotifyOfPropertyChange(() => CanOpenShowModeRecieve);
            NotifyOfPropertyChange(() => CanOpenShowModeSend);

            NotifyOfPropertyChange(() => CanSave);
            NotifyOfPropertyChange(() => CanSaveAs);

            NotifyOfPropertyChange(() => CanOptions);
            NotifyOfPropertyChange(() => CanExit);
        }

        /// <summary>
        /// Fires on each undo-history change and redraws the title with or without the dirty
        /// marker.
        /// </summary>
        private void CaretakerChanged(object sender, CaretakerChangedEventArgs e)
        {
            SetFileNameDirty(Foundation.Caretaker.Instance.IsDirty);
        }

        /// <summary>
        /// Prompts a message box if the venueu has unsaved changes.
        /// </summary>
        /// <returns>Yes (Save to venue file), No (Don't save to venue file), Cancel</returns>
        private WPFMessageBoxResult PromptForUnsavedChanges()
        {
            if (CanSave == false && CanSaveAs == false)
            {
                //changes will not be saved in any case, don't ask user
                return Utilities.WPFMessageBoxResult.No;
            }

            WPFMessageBoxResult result;

            using (new SuspendAction(SuspendAction.SuspendActionType.CursorAnimate | SuspendAction.SuspendActionType.EditCommands | SuspendAction.SuspendActionType.StateMachine))
            {
                // The suspension keeps edit commands and the state machine from acting while the
                // modal box and any save run.
                result = Utilities.WPFMessageBox.Show("Save Changes", "This venue has been edited. Do you want to save your changes?", WPFMessageBoxButtons.YesNoCancel);

                // Ask if the user would like to save and that happens just be calling Save again
                if (result == WPFMessageBoxResult.Yes)
                {
                    bool save_success = Save();

                    // Something went wrong, default to return just like a cancel
                    if (save_success == false)
                        result = WPFMessageBoxResult.Cancel;
                }
            }
            return result;  // result has to be outside the using structure to have scope
        }

        /// <summary>
        /// The keys are window property names read by the window governor when the Options dialog
        /// is shown.
        /// </summary>
        private void InitializeOptionsWindowSettings()
        {
            _optionsWindowSettings = new Dictionary<string, object>();
            _optionsWindowSettings.Add("ShowInTaskbar", false);
            _optionsWindowSettings.Add("ResizeMode", System.Windows.ResizeMode.NoResize);
            // Pack URI pointing to an icon resource in the PMShell assembly.
            string strIconUri = string.Format("pack://application:,,,/{0};component/Resources/LargeIcons/Options.png", "PMShell");
            // RelativeOrAbsolute accepts the pack URI as written; the image is created once and
            // reused for every Options dialog.
            BitmapImage icon = new BitmapImage(new Uri(strIconUri, UriKind.RelativeOrAbsolute));
            _optionsWindowSettings.Add("Icon", icon);
        }

        /// <summary>
        /// Sets the MRU (Most Recent Used) file list
        /// </summary>
        private void InitializeMRUFileList()
        {
            // Without a WPF Application (for example a non-UI host) the recent-items header and
            // list are not set up at all.
            if (null != Application.Current)
            {
                // The header template comes from the application resources by key; the as-cast
                // gives null if the resource is missing or of another type.
                _composer.Ribbon.ApplicationMenu.RecentItemsHeaderTemplate = Application.Current.Resources["AppMenuRecentItems"] as DataTemplate;
                _composer.Ribbon.ApplicationMenu.RecentItemsHeader = "Recent Items";
                LoadRecentFileMenuItems();
            }
        }

        /// <summary>
        /// Adds to MRU list, saves it if MaxRecentFileEntries is reached, and ensures first in list is the most recently used file
        /// </summary>
        /// <param name="fileName">The file name to add</param>
        private void AddToRecentFileList(String fileName)
        {
            List<string> recentfileList = new List<string>();
            for (int iter = 1; iter < MaxRecentFileEntries; iter++)
            {
                string recentSecond = iter.ToString();
                String recentFile = RegistryAccess.GetStringRegistryValue(RecentFile + recentSecond, "");
                recentfileList.Add(recentFile);
            }
            // A new name is inserted, giving 18 items, of which only the first 17 are written
            // back; an existing name is removed first so it appears once.
            if (!recentfileList.Contains(fileName))
            {
                recentfileList.Insert(0, fileName);
            }
            else
            {
                // Remove takes only the first match, and the list holds each name at most once
                // when built by this method, so no duplicate remains.
                recentfileList.Remove(fileName);
                recentfileList.Insert(0, fileName);
            }
            // The counter goes 0 to 17, but the condition skips the last pass; list index iter
            // goes to slot iter + 1, so index 0 becomes RecentFile1.
            for (int iter = 0; iter < MaxRecentFileEntries; iter++)
            {
                if (iter + 1 < MaxRecentFileEntries)
                {
                    string recentSecond = (iter + 1).ToString();
                    String contest = recentfileList[iter];
                    RegistryAccess.SetStringRegistryValue(RecentFile + recentSecond, contest);
                }
            }

            // Rebuilds the ribbon buttons so the menu order matches the registry immediately.
            LoadRecentFileMenuItems();
        }

        /// <summary>
        /// Loads recent file menu items
        /// </summary>
        private void LoadRecentFileMenuItems()
        {
            // Clear and Add can throw InvalidOperationException from the ribbon's item collection;
            // each is reported and the rebuild goes on.
            try
            {
                _composer.Ribbon.ApplicationMenu.RecentItems.Clear();
            }
            catch (InvalidOperationException ex)
            {
                ExceptionTracker.Send(ex);
            }

            // Keys are short file names, the values full paths; the dictionary order follows the
            // registry slots, so the newest file is usually first.
            foreach (string fileName in this.GetRecentFileList().Keys)
            {
                MRU fileNames = new MRU();
                fileNames.fileName = fileName;

                MRUButtonTool recentFileButton = new MRUButtonTool();
                recentFileButton.fileInMRU = fileNames;
                recentFileButton.thisVenueInstance = this;
                recentFileButton.recentFile = new ButtonTool();
                // A single underscore in a WPF caption is taken as an access-key marker; doubling
                // it shows it literally, so "my_show" is displayed as typed.
                String displayFileName = fileNames.fileName.Replace("_", "__");
                recentFileButton.recentFile.Caption = displayFileName;
                // The tooltip shows the full path for the short name in the caption.
                recentFileButton.recentFile.ToolTip = this.GetRecentFileList()[fileNames.fileName];
                // The lambda captures this iteration's recentFileButton, so each button opens its
                // own file; it is enabled only while CanOpenForDesign holds.
                recentFileButton.recentFile.Command = new RelayCommand(o => recentFileButton.thisVenueInstance.MRUVenueClickCommand(recentFileButton.recentFile, recentFileButton.fileInMRU.fileName), o => CanOpenForDesign);

                try
                {
                    _composer.Ribbon.ApplicationMenu.RecentItems.Add(recentFileButton.recentFile);
                }
                catch (InvalidOperationException ex)
                {
                    ExceptionTracker.Send(ex);
                }
            }
        }

        /// <summary>
        /// Command upon clicking recent file
        /// </summary>
        /// <param name="recentFile">The Button tool containing the recent file</param>
        /// <param name="recentFileName">The recent file name</param>
        private void MRUVenueClickCommand(ButtonTool recentFile, string recentFileName)
        {
            if (Caretaker.Instance.IsDirty)
            {
                WPFMessageBoxResult promptResult = PromptForUnsavedChanges();
                if (promptResult == WPFMessageBoxResult.Cancel)
                    return;
            }
            if (PMAccessControlManager.Instance.IsAccessControlEnabled)
            {
                PMAccessControlManager.Instance.CreateNewSession();
            }
            if (null != recentFile && !String.IsNullOrEmpty(recentFileName))
            {
                // The short name is looked up again in the registry, so the path is the current
                // one for that name.
                String fullPath = GetRecentFileList()[recentFileName];

                if (System.IO.File.Exists(fullPath))
                {
                    IsNewing = true;
                    if (_venueFile.Load(fullPath))
                    {
                        ShellInstance.DisplayName = string.Format("{0} - {1}", TeltaNexStrings.APP_NAME, _venueFile.FileName);
                        // Loading also moves the file to the top of the recent list.
                        AddToRecentFileList(fullPath);
                        // Clears undo history so the freshly loaded venue starts clean.
                        Foundation.Caretaker.Instance.Clear();
                        EventLog.TeltaNexLog.Log(new EventLog.LogEntry(0, EventLog.logType.Success, EventLog.logCategory.Venue, EventLog.logPriority.Information, DateTime.Now, "File Open", "Successfully opened file " + fullPath + ". "));

                    }
                    else if ((_venueFile.FileName != null) && !(_venueFile.FileName.Equals(string.Empty)))
                    {
                        // load failed, create a blank file
                        this.New();
                    }
                    // Reset here because New also changes IsNewing during a failed load.
                    IsNewing = false;
                }

                else
                {
                    // The returned button is not used; the box only informs the user.
                    WPFMessageBoxResult result = Utilities.WPFMessageBox.Show("Open File", "Warning: The file '" + fullPath + "' was not found.", WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
                }

            }

            SetDeviceToolboxVisiblity();
        }

        /// <summary>
        /// Gets the MRU (Most Recent Used) list from the registry
        /// </summary>
        /// <returns>MRU in a dictionary of file names and paths</returns>
        private Dictionary<String, String> GetRecentFileList()
        {
            Dictionary<String, String> fileList = new Dictionary<String, String>();

            try
            {
                for (int iter = 1; iter < MaxRecentFileEntries; iter++)
                {
                    String recentFilePath = RegistryAccess.GetStringRegistryValue(RecentFile + iter.ToString(), "");

                    String[] splitString = recentFilePath.Split('\\');
                    // For a value with no backslash the whole string is the short name; an empty
                    // registry value gives an empty name and ends the loop.
                    string recentFile = splitString[splitString.Length - 1];

                    if (false == String.IsNullOrEmpty(recentFile))
                    {
                        if (false == fileList.ContainsKey(recentFile))
                        {
                            fileList.Add(recentFile, recentFilePath);
                        }
                    }
                    else
                    {
                        // Slots after the first empty one are ignored, even if later ones hold
                        // paths.
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is reported to the tracker, the telnet log and the event log, and
                // the entries read so far are still returned.
                ExceptionTracker.Send(ex);
                TelnetLog.Fail(ex.ToString());
                EventLog.TeltaNexLog.Log(0, EventLog.logType.Error, EventLog.logCategory.Venue, EventLog.logPriority.Information, DateTime.Now, "GetRecentFileList", ex.ToString());
            }

            return fileList;
        }

        #region File methods
        /// <summary>
        /// With no current Session (or one of another type) loading is allowed; otherwise the
        /// session must permit the FileOpen GUI function.
        /// </summary>
        public bool CanLoad
        {
            get
            {
                Session session = AccessControlManager.CurrentSession as Session;
                return (session == null) || session.IsAllowedGuiFunction(Foundation.Interfaces.GuiFunctionIndexes.FileOpen);
            }
        }
        /// <summary>
        /// Load the venue file
        /// </summary>
        public bool Load()
        {
            if (!CanLoad)
            {
                return false;
            }

            // If the venue has unsaved changes, we need to ask whether or not it should be saved
            if (Caretaker.Instance.IsDirty)
            {
                WPFMessageBoxResult promptResult = PromptForUnsavedChanges();
                if (promptResult == WPFMessageBoxResult.Cancel)
                    return false;
            }

            //If access control is on show the access control dialog.
            if (PMAccessControlManager.Instance.IsAccessControlEnabled)
            {
                // Access control gets a new session before the file is read, as in New.
                PMAccessControlManager.Instance.CreateNewSession();
            }

            bool wasFileLoaded = false;

            using (new SuspendAction(SuspendAction.SuspendActionType.CursorAnimate | SuspendAction.SuspendActionType.EditCommands | SuspendAction.SuspendActionType.StateMachine))
            {
                // Marks the load as under way for code that reads IsNewing during it.
                IsNewing = true;
                if (_venueFile.Load())
                {
                    // Sets the title, adds the file to the recent list and clears undo history.
                    SetFileNameInTitleBar();
                    wasFileLoaded = true;
                    EventLog.TeltaNexLog.Log(new EventLog.LogEntry(0, EventLog.logType.Success, EventLog.logCategory.Venue, EventLog.logPriority.Information, DateTime.Now, "File Open", "Successfully opened file " + _venueFile.FileName + ". "));
                }
                else if ((_venueFile.FileName != null) && !(_venueFile.FileName.Equals(string.Empty)))
                {
                    // load failed, create a blank file
                    this.New();
                }

                IsNewing = false;
            }

            SetDeviceToolboxVisiblity();
            return wasFileLoaded;
        }

        /// <summary>
        /// Shows "New Venue" for an empty file name, otherwise the name; then records the name as
        /// recent and drops undo history, so the loaded venue is not marked dirty.
        /// </summary>
        private void SetFileNameInTitleBar()
        {
            string FilenameToDisplay = string.IsNullOrEmpty(_venueFile.FileName) ? "New Venue" : _venueFile.FileName;
            ShellInstance.DisplayName = string.Format("{0} - {1}", TeltaNexStrings.APP_NAME, FilenameToDisplay);
            AddToRecentFileList(_venueFile.FileName);
            Caretaker.Instance.Clear();
        }

        /// <summary>
        /// Builds the same title as SetFileNameInTitleBar with an asterisk appended when dirty, for
        /// example "&lt;app name&gt; - Hall.venue*".
        /// </summary>
        private void SetFileNameDirty(bool isDirty)
        {
            string FilenameToDisplay = string.IsNullOrEmpty(_venueFile.FileName) ? "New Venue" : _venueFile.FileName;
            string DisplayName = string.Format("{0} - {1}", TeltaNexStrings.APP_NAME, FilenameToDisplay);
            if (isDirty)
                DisplayName += "*";
            ShellInstance.DisplayName = DisplayName;
        }
        #endregion

        /// <summary>
        /// Raises change notifications for the access-control dependent guards, including CanLoad,
        /// so bound menu items refresh.
        /// </summary>
        public void UpdateACProperties()
        {
            NotifyOfPropertyChange(() => CanSwitchUser);
            NotifyOfPropertyChange(() => CanLoad);
            NotifyOfPropertyChange(() => CanSave);
            NotifyOfPropertyChange(() => CanSaveAs);
            NotifyOfPropertyChange(() => CanNew);
        }

        /// <summary>
        /// True only when the user chose Yes and the save succeeded, since a failed save becomes
        /// Cancel. It prompts whether or not the venue is dirty.
        /// </summary>
        public bool PromptAndSaveVenue()
        {
            return PromptForUnsavedChanges() == WPFMessageBoxResult.Yes;
        }

        /// <summary>
        /// True when the user cancelled or when a Yes save failed; callers can treat true as
        /// "stop".
        /// </summary>
        public bool PromptAndCancelSaveVenue()
        {
            return PromptForUnsavedChanges() == WPFMessageBoxResult.Cancel;
        }

        /// <summary>
        /// Combines the EnableSave preference with the session's FileSave right; a missing session
        /// counts as allowed, but a false preference blocks saving for everyone.
        /// </summary>
        private bool CheckACPrefsKioskSaveOK
        {
            get
            {
                Session session = AccessControlManager.CurrentSession as Session;
                return (_preferences.EnableSave) && ((session == null) || session.IsAllowedGuiFunction(Foundation.Interfaces.GuiFunctionIndexes.FileSave));
            }
        }

        /// <summary>
        /// Helper function for FileShowrecieve and FileShowmodesend
        /// </summary>
        /// <param name="receive"> true if its receive</param>
        private void FileOpenShowMode(bool receive)
        {
            // A cancelled or failed load ends here with no message, as Load has already handled
            // it.
            if (!Load())
            {
                return;
            }

            // All three conditions must hold: at least one speaker, amplified containers present,
            // and no old tuning data.
            bool condition = (_speakerAndAmpCounter.VenueSpeakerCount > 0) && _pmVenueMediator.HasAmplifiedContainers && !_speakerTuningMediator.HasOldTuningData;

            if (!condition)
            {
                WPFMessageBox.Show("Open File in Show Mode", "The selected file does not contain any HiQnet devices," + Environment.NewLine + "or has not had speaker tunings sent to these devices." + Environment.NewLine + "The file will be opened in offline design mode.", WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
            }
            else if (!_pmVenueMediator.AllContainersHaveLegalCircuits)
            {
                WPFMessageBox.Show("Open File in Show Mode", "Selected venue file has at least one container with illegal circuiting." + Environment.NewLine + "The file will be opened in offline design mode.", WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
            }
            else
            {

                bool openShowPermission = PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.WorkflowOLGoOnline);

                if (!openShowPermission)
                {
                    // Lacking the go-online right, the mode is set to offline design before the
                    // warning is shown.
                    _stateMachine.ChangeMode(PMOfflineDesign.OfflineDesignMode);
                    WPFMessageBox.Show("Open File in Show Mode", "All the Online mode permissions are disabled in Access Control." + Environment.NewLine + "The file will be opened in offline design mode.", WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
                }
                else
                {
                    bool openVenPermission = PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.WorkflowOLRunMode);

                    if (!openVenPermission)
                    {
                        _stateMachine.ChangeMode(PMOfflineDesign.OfflineDesignMode);
                        WPFMessageBox.Show("Open File in Show Mode", "All the Run Show mode permissions are disabled in Access Control." + Environment.NewLine + "The file will be opened in offline design mode.", WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
                    }
                    else
                    {
                        // The matching flag is set before going online so the collection manager
                        // is matching devices when the automatic match starts.
                        NodeCollectionManager.Instance.MatchingDevices = true;
                        _pmVenueMediator.GoOnlineAutoMatchRunShow(receive);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the window governor for every window whose view model is an IFormPane and hands
        /// each view model to the grim reaper to close.
        /// </summary>
        private void CloseAllRunningPanelsThatAreNotAllowed()
        {
            IEnumerable<IFormPane> mobilePanels = _windowGovernor.FindAll(viewModel => viewModel is IFormPane).Select(mobilePane => mobilePane.ViewModel).Cast<IFormPane>();
            foreach (IFormPane innerFormPane in mobilePanels)
            {
                _grimReaper.Reap(innerFormPane);
            }
        }

        /// <summary>
        /// Leaves the state machine alone when the current mode is permitted. Otherwise it picks a
        /// fallback: within online control it tries the online control modes, then pre-show; a
        /// disallowed run mode goes to exit-show; then the four offline design modes in order, then
        /// pre-show with search; and last offline design with its search mode. Example: in advanced
        /// edit without that right but with online control, the mode becomes online control.
        /// </summary>
        private void SetDeviceToolboxVisiblity()
        {
            // check Access Control
            bool hasPermission =
                (_stateMachine.IsInMode(PMOfflineDesign.OfflineDesignMode) && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemOfflineDesign)) ||
                (_stateMachine.IsInMode(PMOfflineDesign.OfflineDesignOLMode) && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemOFLFDesign)) ||
                (_stateMachine.IsInMode(PMOfflineDesign.OfflineDesignSSMode) && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemOFSSDesign)) ||
                (_stateMachine.IsInMode(PMOfflineDesign.OfflineDesignARMode) && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemOFARDesign)) ||
                (_stateMachine.IsInMode(PMPreShowWorkflow.Mode) && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemPreShow)) ||
                (_stateMachine.IsInMode(PMOnlineControl.OnlineControlMode) && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemOnlineControl)) ||
                (_stateMachine.IsInMode(PMOnlineControl.OnlineControlDEMode) && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemOnlineDataEntry)) ||
                (_stateMachine.IsInMode(PMOnlineControl.OnlineControlAEMode) && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemAdvancedEdit)) ||
                (_stateMachine.IsInMode(PMOnlineControl.OnlineControlExOMode) && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemExitShowMode)) ||
                (_stateMachine.IsInMode(PMMainWorkflow.RunMode) && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.WorkflowOLRunMode));

            // Each mode pairs with one access function; holding the function for the current mode
            // is enough to stay.
            if (hasPermission)
                return;

            // change mode in case current mode is not allowed
            if (_stateMachine.IsInMode(PMOnlineControl.OnlineControlMode)
                || _stateMachine.IsInMode(PMOnlineControl.OnlineControlDEMode)
                || _stateMachine.IsInMode(PMOnlineControl.OnlineControlAEMode)
                || _stateMachine.IsInMode(PMOnlineControl.OnlineControlExOMode))
            {
                if (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemOnlineControl))
                {
                    _stateMachine.ChangeMode(PMOnlineControl.OnlineControlMode);
                    return;
                }
                if (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemOnlineDataEntry))
                {
                    _stateMachine.ChangeMode(PMOnlineControl.OnlineControlDEMode);
                    return;
                }
                if (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemAdvancedEdit))
                {
                    _stateMachine.ChangeMode(PMOnlineControl.OnlineControlAEMode);
                    // Advanced edit and exit-show are each followed by a second ChangeMode with
                    // the mode-changing reason value.
                    _stateMachine.ChangeMode(Foundation.PMModeFunctions.ModeChangingReason);
                    return;
                }
                if (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemExitShowMode))
                {
                    _stateMachine.ChangeMode(PMOnlineControl.OnlineControlExOMode);
                    _stateMachine.ChangeMode(Foundation.PMModeFunctions.ModeChangingReason);
                    return;
                }
                // With none of the online modes allowed but run mode allowed, the pre-show mode is
                // chosen.
                if (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.WorkflowOLRunMode))
                {
                    _stateMachine.ChangeMode(PMPreShowWorkflow.Mode);
                    return;
                }
            }
            // Reached when run mode is current but not allowed; it goes to exit-show with the same
            // second ChangeMode call.
            if (_stateMachine.IsInMode(PMMainWorkflow.RunMode) && (!(PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.WorkflowOLRunMode))))
            {
                _stateMachine.ChangeMode(PMOnlineControl.OnlineControlExOMode);
                _stateMachine.ChangeMode(Foundation.PMModeFunctions.ModeChangingReason);
                return;
            }

            // Offline design modes are tried in a fixed order; the first allowed one wins.
            if (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemOfflineDesign))
            {
                _stateMachine.ChangeMode(PMOfflineDesign.OfflineDesignMode);
                return;
            }
            if (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemOFLFDesign))
            {
                _stateMachine.ChangeMode(PMOfflineDesign.OfflineDesignOLMode);
                return;
            }
            if (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemOFSSDesign))
            {
                _stateMachine.ChangeMode(PMOfflineDesign.OfflineDesignSSMode);
                return;
            }
            if (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemOFARDesign))
            {
                _stateMachine.ChangeMode(PMOfflineDesign.OfflineDesignARMode);
                return;
            }
            // search state cannot be selected at system start
            if (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ModeItemPreShow) &&
                !_stateMachine.IsInMode(PMOfflineDesign.OfflineDesignSearchMode))
            {
                _stateMachine.ChangeMode(PMPreShowWorkflow.Mode);
                _stateMachine.ChangeMode(PMOnlineControl.OnlineControlSearchMode);
                return;
            }

           // When nothing above matched, offline design is entered and then its search mode.
           _stateMachine.ChangeMode(PMOfflineDesign.OfflineDesignMode);
           _stateMachine.ChangeMode(PMOfflineDesign.OfflineDesignSearchMode);
        }

        #region IApplicationMenuViewModel
        // The venue is kept only as a file on this computer: there is no venue on the device
        // network to save, load or remove.
        void IApplicationMenuViewModel.Load() { Load(); }
        /// <summary>
        /// Always false here, so callers take the file path rather than a network venue.
        /// </summary>
        public bool IsNetworkVenue { get { return false; } }
        /// <summary>
        /// Empty because no network venue name exists.
        /// </summary>
        public string NetworkVenueName { get { return string.Empty; } }
        public void SaveToDevNetwork() { throw new NotSupportedException("The venue is kept only as a file."); }
        public void LoadFromDevNetwork() { throw new NotSupportedException("The venue is kept only as a file."); }
        public void RemoveFromDeviceNetwork() { throw new NotSupportedException("The venue is kept only as a file."); }
        /// <summary>
        /// Selection events are accepted and ignored.
        /// </summary>
        public void Handle(SelectionEvent message) { }
        #endregion



    }
}
