/*
 * Hosts the application's main window as a Caliburn.Micro conductor that keeps many screens open
 * and one active, and doubles as the source of most ribbon commands. The constructor registers
 * with the ribbon composer, event aggregator, state machine and node events. OnViewLoaded then
 * builds the tool panes, the venue document and the ribbon's extra controls. Ribbon methods mostly
 * switch state-machine modes, with Can-prefixed guard properties that are re-raised when mode,
 * session, selection or mute messages arrive, often deferred through IdleMethodManager. Screen
 * activation and closing are mirrored in the order tracker and active-document tracker and
 * recorded as undoable Caretaker commands. DoDeactivate unwinds all of this when the shell closes.
 */
namespace PMShell.ViewModels
{
    #region Using Statements

    using AccessControl;
    using Caliburn.Micro;
    using Controls;
    using EventLog;
    using Foundation;
    using Foundation.Events;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Events.Messages.Base;
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Storage;
    using Infragistics.Windows.DockManager;
    using Infragistics.Windows.Ribbon;
    using PMAccessControl;
    using PMComponents;
    using PMComponents.Controls;
    using PMComponents.ViewModels;
    using PMShell.Interfaces;
    using Storage.Database;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Principal;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Utilities;
    using Application = System.Windows.Application;
    using Binding = System.Windows.Data.Binding;
    using Color = System.Windows.Media.Color;
    using FontFamily = System.Windows.Media.FontFamily;

    #endregion

    /// <summary>
    /// Items holds every conducted screen, while _activeDocumentTracker separately remembers the
    /// last document-area screen. The two can differ because ActiveItem also follows non-document
    /// panes in ActivePaneChanged, and the edit guards deliberately read one or the other.
    /// </summary>
    public sealed class PMShellViewModel : Conductor<IScreen>.Collection.OneActive, IPMShell,
        IHandle<SelectionEvent>, IHandle<SystemEvents>, IHandle<WorkspaceDeactivatedMessage>,
        IHandleModeChanged<ISubModeChangedMessage>, IHandleModeChanged<IModeEnteringMessage>,
        IHandleModeChanged<IModeChangedMessage>, IHandleModeChanged<IModeEnteredMessage>,
        IHandle<ISessionChangedMessage>, IHandle<WorkspaceChangedMessage>, IHandle<UpdateRibbonMessage>,
        IReceiveDeviceCountUpdates
    {
        #region Data

        /// <summary>
        /// Keeps screens in recency order: activation puts a screen at the front, deactivation
        /// without close moves it to the end, closing removes it, and DoDeactivate clears it.
        /// </summary>
        private readonly PMScreenOrderTracker _screenOrderTracker;
        /// <summary>
        /// Created in OnViewLoaded only when the window content has an adorner layer;
        /// DisableMainWindow and EnableMainWindow switch it between its two states.
        /// </summary>
        private PMWindowDisabledAdorner _windowDisabledAdorner;

        private readonly IApplicationDependency _dependencies;
        private readonly IWindowGovernor _windowGovernor;
        private readonly IRibbonComposer _composer;
        private readonly IEventAggregator _events;
        private readonly IStateMachine _stateMachine;
        private readonly IVenueFile _venueFile;
        private readonly IPMApplicationMenuViewModel _applicationVm;
        private readonly IAlign _align;
        /// <summary>
        /// Coordinates teardown: SubscribeToGrimReaper registers each screen added to Items,
        /// CanClose raises ApocalypseRequested, and IsApocalypse blanks the info bar and stops undo
        /// commands for closed screens.
        /// </summary>
        private readonly IGrimReaper _grimReaper;
        private readonly INetworkSynchronizationMediator _synchronizationMediator;
        private readonly INodeEvents _nodeEvents;
        private readonly IParameterlessScreenFactory _parameterlessScreenFactory;
        private readonly IModeTransitionManager _modeTransitionManager;
        private readonly INotifyOfDeviceCount _deviceCount;
        private readonly IPMToolsRibbonViewModel _toolsViewModel;
        private readonly IPMRunShowRibbonViewModel _runShowRibbonVM;
        private readonly IActiveDocumentTracker _activeDocumentTracker;
        private readonly IRackTemplateManager _rackTemplateManager;
        private readonly IGenericSpeakerManager _genericSpeakerManager;
        private readonly INetworkInitializer _netInitializer;
        private readonly ICrashReporterOption _errorReporterOption;

        /// <summary>
        /// Static and lazily filled by SetMuteProtectionButtonImage, so every caller of the helper
        /// shares one image per on/off state.
        /// </summary>
        public static ImageSource MuteOffImage;
        public static ImageSource MuteOnImage;

        /// <summary>
        /// Starts null and is filled through a ref argument the first time a mode-entered message
        /// finds the ribbon button; later calls reuse it.
        /// </summary>
        private ButtonTool _muteProtectionButton;

        public static ImageSource SoloOnImage;
        public static ImageSource SoloOffImage;

        private ButtonTool _soloButton;
        #endregion

        /// <summary>
        /// Storing, registering and subscribing happen in a fixed order: the composer receives this
        /// instance and shows the Welcome tab, dependencies and the network start, then
        /// state-machine, caretaker, collection, node-event, device-count and mute-mediator
        /// subscriptions follow. Several arguments (clm, validModeEnforcer, devicePreset and
        /// keeper) are only passed to the guard or used inside the constructor and are not kept in
        /// fields.
        /// </summary>
        public PMShellViewModel(IApplicationDependency dependencies, IWindowGovernor windowManager, IRibbonComposer composer, IEventAggregator events, IStateMachine stateMachine, IStateRestrictionKeeper keeper, IVenueFile venueFile, IPMApplicationMenuViewModel applicationVm, IAlign align, IGrimReaper grimReaper, INetworkInitializer netinitalizer, INetworkSynchronizationMediator synchronizationMediator, INodeEvents nodeEvents, IParameterlessScreenFactory parameterlessScreenFactory, IModeTransitionManager modeTransitionManager, INotifyOfDeviceCount deviceCount, IPMToolsRibbonViewModel toolsViewModel, IPMRunShowRibbonViewModel runShowRibbonVM, IActiveDocumentTracker activeDocumentTracker, IControlLinkManager clm, IValidModeEnforcer validModeEnforcer, ICrashReporterOption errorReporterOption, IRackTemplateManager rackTemplateManager, IGenericSpeakerManager genericSpeakerManager, TELTANEX.VALRIBEX.Storage.Interfaces.IDevicePreset devicePreset)
        {
            DisplayName = TeltaNexStrings.APP_NAME;
            GuardClause.Confirm("ShellViewModel constructor.", dependencies, windowManager, composer, events, stateMachine, keeper, venueFile, applicationVm, align, grimReaper, netinitalizer, synchronizationMediator, nodeEvents, parameterlessScreenFactory, modeTransitionManager, deviceCount, toolsViewModel, runShowRibbonVM, activeDocumentTracker, clm, validModeEnforcer, errorReporterOption, rackTemplateManager, genericSpeakerManager, devicePreset);

            _dependencies = dependencies;
            _windowGovernor = windowManager;
            _composer = composer;
            _events = events;
            _stateMachine = stateMachine;
            // The restriction keeper is used only for the two subscriptions further down and is
            // not stored.
            IStateRestrictionKeeper stateKeeper = keeper;
            _venueFile = venueFile;
            _applicationVm = applicationVm;
            _align = align;
            _grimReaper = grimReaper;
            _netInitializer = netinitalizer;
            _synchronizationMediator = synchronizationMediator;
            _nodeEvents = nodeEvents;
            _parameterlessScreenFactory = parameterlessScreenFactory;
            _modeTransitionManager = modeTransitionManager;
            _deviceCount = deviceCount;
            _toolsViewModel = toolsViewModel;
            _runShowRibbonVM = runShowRibbonVM;
            _activeDocumentTracker = activeDocumentTracker;
            _rackTemplateManager = rackTemplateManager;
            _genericSpeakerManager = genericSpeakerManager;
            _errorReporterOption = errorReporterOption;


            // The shell registers itself with the composer before any tab is selected; the static
            // button-image helpers later find ribbon tools through this same composer.
            _composer.Add(this);
            _composer.SelectTab(RibbonTabs.Welcome);

            // Registers the Handle overloads for SelectionEvent, SystemEvents, workspace, session
            // and ribbon-update messages with the event aggregator.
            _events.Subscribe(this);

            _dependencies.Start();
            _netInitializer.Startup(false);
            // These subscriptions deliver mode-entering, entered and changed messages for the
            // listed modes; the Offline and Online entries are the ones the two Handle overloads
            // below test for.
            _stateMachine.Subscribe(this, PMPreShowWorkflow.Offline);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.Synchronize);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.Online);
            _stateMachine.Subscribe(this, PMMainWorkflow.RunShow);
            _stateMachine.Subscribe(this, PMModeFunctions.Meters);
            _stateMachine.Subscribe(this, PMMuteProtection.Active);
            _stateMachine.Subscribe(this, PMMuteProtection.Inactive);
            _stateMachine.Subscribe(this, PMSoloMode.Inactive);
            _stateMachine.Subscribe(this, PMSoloMode.Active);
            _stateMachine.Subscribe(this, PMOnlineControl.Simulate);

            _applicationVm.ShellInstance = this;

            // The shared control link manager is created from the node events before ElementAdded
            // and ElementRemoved are attached to them below.
            TELTANEX.VALRIBEX.Controls.ControlLinkManager.CreateInstance(nodeEvents);
            // Caretaker changes drive the trailing asterisk on DisplayName that marks unsaved
            // changes.
            Caretaker.Instance.CaretakerChanged += Instance_CaretakerChanged;
            // Attached before OnViewLoaded adds the venue, so every screen added to Items later,
            // including the venue, is registered with the reaper for teardown.
            Items.CollectionChanged += SubscribeToGrimReaper;

            // Each node added to the venue starts feeding its online-status changes to the device
            // counter; removal detaches the same handler.
            nodeEvents.ElementAdded += ElementAdded;
            nodeEvents.ElementRemoved += ElementRemoved;

            stateKeeper.Subscribe(this, PMOnlineControl.Online);
            stateKeeper.Subscribe(this, PMPreShowWorkflow.Offline);

            // Built in the constructor because every call into it (activation, deactivation,
            // shutdown) happens after construction.
            _screenOrderTracker = new PMScreenOrderTracker();

            _events.Subscribe(this);
            // Device-count changes arrive in DeviceCountChanged, which refreshes the info bar
            // text.
            _deviceCount.SubscribeForAll(this);
            // Meters are started here; DisableMainWindow stops them and EnableMainWindow restarts
            // them.
            TELTANEX.VALRIBEX.Controls.TeltaNexMeterBase.RestartMeters();

            // The network starts in offline mode; Handle(IModeEnteredMessage) later mirrors
            // entering Online or Offline into this flag.
            _netInitializer.OnlineMode = false;

            // The mediator handlers are attached only if the mediator already exists; DoDeactivate
            // detaches them under the same check.
            if (MuteMediator.Instance != null)
            {
                MuteMediator.Instance.MutingChanged += OnMutingChanged;
                MuteMediator.Instance.SoloMultipleOrMuteProtectionChanged += OnSoloMultipleOrMuteProtectionChanged;
            }

            // Every IdleMethodManager.Queue call in this class depends on the manager created
            // here; DoDeactivate destroys it when useApplication is true.
            IdleMethodManager.Create();
            // Turns on themed rendering for Windows Forms UI opened from this WPF shell, such as
            // the help viewer used by Help.
            System.Windows.Forms.Application.EnableVisualStyles();
        }

        /// <summary>
        /// A dirty venue triggers the save prompt first; if the prompt reports a cancel, the
        /// callback gets false and the close stops. Otherwise the reaper's ApocalypseRequested flag
        /// is raised around the base conductor's check, so child screens asked whether they can
        /// close can see that the shell is closing. The finally block lowers the flag even if the
        /// base check throws, and it only covers the synchronous part of that check.
        /// </summary>
        public override void CanClose(Action<bool> callback)
        {
            if (_applicationVm.CanExit == false)
            {
                return;
            }

            if (Caretaker.Instance.IsDirty)
            {
                // A true result means the user cancelled the save prompt, so the shell refuses to
                // close.
                if (_applicationVm.PromptAndCancelSaveVenue())
                {
                    callback(false);
                    return;
                }
            }

            try
            {
                // Set before the base check runs so each conducted screen's own CanClose observes
                // the request.
                _grimReaper.ApocalypseRequested = true;

                base.CanClose(callback);
            }
            finally
            {
                _grimReaper.ApocalypseRequested = false;
            }
        }

        /// <summary>
        /// The warning is shown only on displays that are not 96 DPI and only while the preference
        /// allows it; the dialog is owned by the main window so it stays in front of it.
        /// </summary>
        private void CheckDPI()
        {
            if (SystemDPI.Is96DPI == false)
            {
                if (TeltaNexApplication.Preferences != null && TeltaNexApplication.Preferences.ShowDPIWarning)
                {
                    var d = new UserMessageDialog("Audio Architect has detected that your computer is configured to use a video dot density other than 96dpi." +
                                                  "Currently this application is not optimized for your configuration, this may cause certain screens and images to appear incorrectly.",
                                                  TeltaNexApplication.AppName);
                    WindowWrapper.SetOwner(d, System.Windows.Application.Current.MainWindow);
                    d.ShowDialog();
                    // The preference keeps its value unless the user ticked the opt-out box. For
                    // example, NeverShowAgain true stores false, and the warning is not shown on
                    // later starts.
                    TeltaNexApplication.Preferences.ShowDPIWarning = (d.NeverShowAgain == false);

                }
            }
        }

        /// <summary>
        /// Queued from OnViewLoaded, so it runs when the dispatcher is idle after loading. The
        /// preference is cleared after the first showing whatever the user chose, so the dialog
        /// appears at most once.
        /// </summary>
        private void ShowCrashReporterLegalDialog()
        {
            if (TeltaNexApplication.PMPreferences != null && TeltaNexApplication.PMPreferences.ShowCrashReporterLegal)
            {
                _errorReporterOption.ShowDialog();
                TeltaNexApplication.PMPreferences.ShowCrashReporterLegal = false;
            }
        }

        /// <summary>
        /// Exposes the composer's ribbon so the view can place it.
        /// </summary>
        public XamRibbon Ribbon
        {
            get { return _composer.Ribbon; }
        }

        /// <summary>
        /// The load sequence runs in order. Register the window handle and check DPI, create the
        /// disabling adorner, initialise mode transitions, show the three tool panes and the venue,
        /// then point file IO at Items. Next, reset state-machine and caretaker state, refresh the
        /// info bar, add the extra ribbon controls, import the libraries, initialise muting, show
        /// the readme and initialise the tools ribbon. The legal dialog is queued last.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            SetPrimaryWindowHandle();
            CheckDPI();

            Window v = view as Window;
            if (v != null)
            {
                UIElement content = v.Content as UIElement;
                if (content != null)
                {
                    // WPF returns null here when no adorner decorator sits above the content; in
                    // that case no adorner is created.
                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(content);
                    if (adornerLayer != null) _windowDisabledAdorner = new PMWindowDisabledAdorner(content, adornerLayer);
                }
            }
            // The window starts enabled; SystemEvents messages later disable and re-enable it
            // through the same adorner.
            _windowDisabledAdorner.EnableWindow();

            _modeTransitionManager.Initialize();
            // Navigation, explorer and properties panes are shown through the window governor; the
            // explorer is cast so the IWindowViewModel overload of Show is used.
            _windowGovernor.Show(_parameterlessScreenFactory.CreateNavigationElement());
            _windowGovernor.Show((IWindowViewModel)_parameterlessScreenFactory.CreateExplorer());
            _windowGovernor.Show(_parameterlessScreenFactory.CreatePropertiesGrid());
            // The venue becomes the first conducted item, the front of the order tracker, the
            // active document and the active item.
            CreateAndDisplayVenue();
            SetupDesktopCollection();
            // Venue file IO receives the conductor's own Items collection, so loading and saving
            // work against the screens currently conducted.
            _venueFile.FileIO.Items = Items;

            // Mode and caretaker state are reset only after the panes and the venue exist, so the
            // UI starts from the default mode.
            ResetRibbon();
            Caretaker.Instance.RevertToDefault();
            base.OnViewLoaded(view);
            // Raised once after load so the bound status text shows the initial user, state and
            // device counts.
            NotifyOfPropertyChange(() => InfoBarText);

            // Needs the loaded view, because the help and event-log buttons take their template
            // from the window resources through GetView.
            AddControlsToRibbonTab();
            // The rack-template and generic-speaker libraries are imported here and exported again
            // in DoDeactivate.
            _rackTemplateManager.ImportLibrary();
            _genericSpeakerManager.ImportLibrary();

            MuteMediator.Instance.Initialize();

            ShowReadMe();

            _toolsViewModel.Initialize();

            // Deferred to idle time so the legal dialog opens after the rest of the load sequence
            // has finished.
            IdleMethodManager.Queue(ShowCrashReporterLegalDialog);
        }

        public void New()
        {
            _applicationVm.New();
        }

        public void OpenForDesign()
        {
            _applicationVm.OpenForDesign();
        }

        /// <summary>
        /// The current Windows user's security identifier, used by ShowReadMe to name a per-user
        /// marker file.
        /// </summary>
        private SecurityIdentifier SID
        {
            get
            {
                WindowsIdentity wi = WindowsIdentity.GetCurrent();
                return wi.User;
            }
        }

        /// <summary>
        /// The readme opens once per Windows user on this machine. The first run finds no marker
        /// file named after the user's SID, creates an empty one and opens the readme; later runs
        /// find the file and return. If building the path or creating the file throws, the
        /// exception is discarded and the readme still opens.
        /// </summary>
        private void ShowReadMe()
        {
            try
            {
                string blah = Path.Combine(System.Windows.Forms.Application.CommonAppDataPath, SID.ToString());
                if (File.Exists(blah))
                {
                    return;
                }

                // File.Create returns an open stream; closing it at once releases the handle and
                // leaves an empty marker file.
                File.Create(blah).Close();
            }
            catch
            { }

            try
            {
                // A file name passed to Process.Start is opened with its associated program,
                // resolved against the current directory; failures are reported and logged, not
                // rethrown.
                Process.Start("Readme.html");

            }
            catch (Exception e)
            {
                ExceptionTracker.Send(e);
                TeltaNexLog.Log(e);
            }
        }

        /// <summary>
        /// Called from OnViewLoaded, when the main window is loaded and has an HWND; before the
        /// window's source exists WindowInteropHelper.Handle would be zero.
        /// </summary>
        private static void SetPrimaryWindowHandle()
        {
            WindowInteropHelper w = new WindowInteropHelper(Application.Current.MainWindow);
            WindowWrapper.SetPrimaryGUIThreadHWnd(w.Handle);
        }

        private void ResetRibbon()
        {
            _stateMachine.RevertToDefault();
        }

        /// <summary>
        /// A normal deactivation always uses the full teardown, including destroying the idle
        /// method manager.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            DoDeactivate(close, true);
        }

        /// <summary>
        /// Work happens only when close is true. Every step runs with undo/redo, dirty-flag,
        /// property-update, refresh and device-count processing suspended, so resetting the venue
        /// with New() records no undo, sets no dirty flag and does not take the network offline
        /// through Handle(IModeEnteringMessage). The order is: warn the reaper, reset the venue,
        /// detach handlers, shut the network down, export the libraries, reap, stop dependencies,
        /// check Items, then destroy the singletons. With useApplication false, IdleMethodManager
        /// survives.
        /// </summary>
        public void DoDeactivate(bool close, bool useApplication)
        {
            if (close)
            {
                using (new SuspendAction(SuspendAction.SuspendActionType.UndoRedo))
                using (new SuspendAction(SuspendAction.SuspendActionType.DirtyFlag))
                using (new SuspendAction(SuspendAction.SuspendActionType.PropertyUpdates))
                using (new VERefreshSuspendAction(true))
                using (new SuspendAction(SuspendAction.SuspendActionType.DeviceCountProcessing))
                {
                    _grimReaper.WarnOfApocalypseImminent();

                    New();

                    // Detached before BeginApocalypse, so screens removed from Items while reaping
                    // no longer pass through SubscribeToGrimReaper's MarkAsAlreadyDone.
                    Items.CollectionChanged -= SubscribeToGrimReaper;

                    _nodeEvents.ElementAdded -= ElementAdded;
                    _nodeEvents.ElementRemoved -= ElementRemoved;

                    _stateMachine.Unsubscribe(this, Online.Online);
                    _stateMachine.Unsubscribe(this, FunctionalityModes.None);

                    _netInitializer.Shutdown();
                    
                    if (MuteMediator.Instance != null)
                    {
                        MuteMediator.Instance.MutingChanged -= OnMutingChanged;
                        MuteMediator.Instance.SoloMultipleOrMuteProtectionChanged -= OnSoloMultipleOrMuteProtectionChanged;
                    }

                    // The libraries are exported while their managers are still running, before
                    // the dependencies are stopped.
                    _rackTemplateManager.ExportLibrary();
                    _genericSpeakerManager.ExportLibrary();

                    _grimReaper.BeginApocalypse();

                    _dependencies.Stop();

                    // This only reports screens still left in Items after reaping; it does not
                    // remove them.
                    EnsureEmptyItems();
                    _screenOrderTracker.Clear();
                    // The database singletons are destroyed after the dependencies they serve have
                    // stopped.
                    SADatabase.DestroyInstance();
                    PresetDatabase.DestroyInstance();

                    // Skipped when the caller passes useApplication false, leaving the idle queue
                    // available to it.
                    if (useApplication) IdleMethodManager.Destroy();
                }
            }

            base.OnDeactivate(close);
        }
        /// <summary>
        /// Finds the first XamTabControl inside the ribbon and puts a horizontal stack of
        /// user/status text, the event-log button and the help button into its post-tab-item area.
        /// If no tab control is found, nothing is added. The bindings created for these controls
        /// name only a path, so they resolve against the inherited DataContext.
        /// </summary>
        private void AddControlsToRibbonTab()
        {
            Infragistics.Windows.Controls.XamTabControl tabControl = Infragistics.Windows.Utilities.GetDescendantFromType(_composer.Ribbon, typeof(Infragistics.Windows.Controls.XamTabControl), true) as Infragistics.Windows.Controls.XamTabControl;
            if (tabControl != null)
            {
                var buttonStack = new StackPanel { Orientation = Orientation.Horizontal };
                buttonStack.Children.Add(CreateActiveUserTextBlock());

                Button eventLogBtn = CreateEventLogButton();

                buttonStack.Children.Add(eventLogBtn);
                // The updater receives the event-log button right after the button is placed in
                // the stack.
                new PMEventLogButtonUpdater(eventLogBtn);

                buttonStack.Children.Add(CreateHelpButton());

                tabControl.PostTabItemContent = buttonStack;
            }
        }

        /// <summary>
        /// A white status line whose Text is bound by path to InfoBarText, so the
        /// NotifyOfPropertyChange calls for that property update it.
        /// </summary>
        private TextBlock CreateActiveUserTextBlock()
        {
            var block = new TextBlock
            {
                Foreground = new SolidColorBrush(Colors.White),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 7, 0),
                FontFamily = new FontFamily("Segoe UI"),
                FontSize = 10
            };

            // Freezing makes the brush read-only, which WPF can share and render more cheaply.
            block.Foreground.Freeze();

            Binding textBinding = new Binding("InfoBarText");
            block.SetBinding(TextBlock.TextProperty, textBinding);

            return block;
        }

        /// <summary>
        /// The 14-pixel icon comes from a pack URI into the shell assembly's resources. The button
        /// takes the window's taskButtonTemplate when the view is a Window and the resource exists;
        /// otherwise it keeps the default button look. Clicking calls Help through HelpBtnClick.
        /// </summary>
        private Button CreateHelpButton()
        {
            var toBeReturnedBtn = new Button();

            // A pack URI that loads the icon from the PMShell assembly's resources.
            String uriString = String.Format("pack://application:,,,/{0};component/Resources/ToolboxIcons/Help 16.png", "PMShell");

            var uri = new Uri(uriString, UriKind.RelativeOrAbsolute);

            var image = new Image();
            // The chained assignment sets both width and height to 14, inside a button at least 17
            // by 17.
            image.Width = image.Height = 14;
            image.Source = new BitmapImage(uri);

            toBeReturnedBtn.Content = image;
            toBeReturnedBtn.ToolTip = "Help";

            toBeReturnedBtn.MinHeight = 17;
            toBeReturnedBtn.MinWidth = 17;

            toBeReturnedBtn.VerticalAlignment = VerticalAlignment.Center;
            toBeReturnedBtn.Margin = new Thickness(0, 0, 11, 0);
            toBeReturnedBtn.Click += HelpBtnClick;

            var mainWindow = GetView() as Window;
            // Without a Window view there are no resources to search, so the button is returned
            // with its default template.
            if (mainWindow == null) return toBeReturnedBtn;

            var taskButtonTemplate = mainWindow.Resources["taskButtonTemplate"] as ControlTemplate;

            if (taskButtonTemplate != null)
            {
                toBeReturnedBtn.Template = taskButtonTemplate;
            }

            return toBeReturnedBtn;
        }

        /// <summary>
        /// The event-log button uses the same optional template lookup as the help button. Its
        /// IsEnabled is bound to CanShowEventLog, which passes through the tools ribbon's value.
        /// </summary>
        private Button CreateEventLogButton()
        {
            var eventlogButton = new Button { ToolTip = "Event Log", MinHeight = 17, MinWidth = 17, VerticalAlignment = VerticalAlignment.Center };

            eventlogButton.Click += EventLogClick;

            Window mainWindow = GetView() as Window;

            if (mainWindow != null)
            {
                var taskButtonTemplate = mainWindow.Resources["taskButtonTemplate"] as ControlTemplate;

                if (taskButtonTemplate != null)
                {
                    eventlogButton.Template = taskButtonTemplate;
                }
            }

            Binding isEnabledBinding = new Binding("CanShowEventLog");
            eventlogButton.SetBinding(UIElement.IsEnabledProperty, isEnabledBinding);

            return eventlogButton;
        }

        /// <summary>
        /// The text is empty once the reaper reports the apocalypse. Detected is the sum of
        /// discovered and matched counts. For example, discovered 3, matched 2, synced 1 and venue
        /// 5 give "Venue: 5 Detected: 5 Matched: 2 Synchronized: 1" after the user and state text.
        /// The asserts require matched not to exceed detected and synced not to exceed matched.
        /// </summary>
        public string InfoBarText
        {
            get
            {
                if(_grimReaper.IsApocalypse)
                    return string.Empty;

                int totalCount = _deviceCount.DiscoveredDeviceCount + _deviceCount.MatchedDeviceCount;

                TelnetLog.Assert(totalCount >= _deviceCount.MatchedDeviceCount, "There cannot be more matched devices than detected devices.");
                TelnetLog.Assert(_deviceCount.MatchedDeviceCount >= _deviceCount.SyncedDeviceCount, "There cannot be more sync'd devices than matched devices.");

                return String.Format("{0}       {1}       Venue: {2}       Detected: {3}       Matched: {4}       Synchronized: {5}",
                                    GetUpdatedUsername(), OnlineState, _deviceCount.VenueDeviceCount, totalCount,
                                    _deviceCount.MatchedDeviceCount, _deviceCount.SyncedDeviceCount);
            }
        }

        /// <summary>
        /// The checks run in the same order as OnlineState, so text and colour agree: Offline is
        /// light grey (221,221,221), Simulating is orange (255,166,100) and anything else is green
        /// (0,225,0). A new frozen brush is built on each read.
        /// </summary>
        public SolidColorBrush InfoBarTextColor
        {
            get
            {
                SolidColorBrush tempt;
                if (_stateMachine.IsInMode(PMPreShowWorkflow.Offline))
                    tempt = new SolidColorBrush(Color.FromArgb(255, 221, 221, 221));
                else if (_stateMachine.IsInMode(Foundation.Simulate.Simulating))
                    tempt = new SolidColorBrush(Color.FromArgb(255, 255, 166, 100));
                else
                    tempt = new SolidColorBrush(Color.FromArgb(255, 0, 225, 0));
                tempt.Freeze();
                return tempt;
            }
        }

        /// <summary>
        /// Offline wins over Simulating; any other mode is reported as Online.
        /// </summary>
        private string OnlineState
        {
            get
            {
                if (_stateMachine.IsInMode(PMPreShowWorkflow.Offline)) return "Offline";
                if (_stateMachine.IsInMode(Foundation.Simulate.Simulating)) return "Simulating";
                return "Online";
            }
        }

        public bool CanShowEventLog
        {
            get { return _toolsViewModel.CanShowEventLog; }
        }

        public void HelpBtnClick(object sender, RoutedEventArgs e)
        {
            Help();
        }

        private void EventLogClick(object sender, RoutedEventArgs e)
        {
            _toolsViewModel.ShowEventLog();
        }

        /// <summary>
        /// Opens the application's help through Windows Forms with no parent control.
        /// </summary>
        public void Help()
        {
            System.Windows.Forms.Help.ShowHelp(null, TeltaNexApplication.PerformanceManagerHelpNamespace);
        }

        /// <summary>
        /// Logs a failure that names each leftover screen's type on its own line. For example, two
        /// open screens add two lines after the explanation. An empty Items collection returns at
        /// once.
        /// </summary>
        private void EnsureEmptyItems()
        {
            if (Items.Count <= 0)
                return;

            var buildMessage = new StringBuilder();
            foreach (var item in Items)
            {
                buildMessage.Append("\n");
                buildMessage.Append(item.GetType().Name);
            }

            TelnetLog.Fail(string.Format("{0}  {1} {2}\n{3}", "The screen conductor is trying to close, but it still has open items.", "Please make sure the following screens have been properly deactivated", "and closed before, execution reaches this point.", buildMessage));
        }

        /// <summary>
        /// Null and auxiliary panes are ignored. A document pane that differs from the tracked
        /// active document cleans up the previous document, records an undoable
        /// ActivateScreenCommand, moves to the front of the order tracker and becomes the active
        /// document. Any window pane, document or not, then becomes the conductor's ActiveItem.
        /// Edit guards are refreshed at idle time for IEdit or IDelete screens, and CanFindDevice
        /// is raised at once.
        /// </summary>
        public void ActivePaneChanged(object sender, PaneChangedEventArgs args)
        {
            if (args.ViewModel != null && !(args.ViewModel is IAuxiliaryScreen))
            {
                IWindowViewModel newItem = args.ViewModel as IWindowViewModel;
                if (newItem != null)
                {
                    if (IsDocumentViewModel(newItem) && _activeDocumentTracker.ActiveDocument != newItem && !(newItem is IAuxiliaryScreen))
                    {

                        IWindowViewModel old = _activeDocumentTracker.ActiveDocument;

                        if (old != null)
                        {
                            INeedCleanupOnDeactivate cleanableOldItem = old as INeedCleanupOnDeactivate;

                            if (cleanableOldItem != null)
                                cleanableOldItem.Cleanup();

                            // Undoing this command re-activates the previous document's window;
                            // redoing re-activates the new one.
                            Caretaker.Instance.Add(new ActivateScreenCommand(old.Remote, newItem.Remote));
                        }
                        else
                        {
                            // With no previous document only a failure is logged; the new document
                            // still becomes active below.
                            TelnetLog.Fail("All active screen must implement IWindowViewModel.");
                        }

                        _screenOrderTracker.PutAtBeginningOfList(newItem);
                        _activeDocumentTracker.ActiveDocument = newItem;
                    }

                    if (!ReferenceEquals(newItem, ActiveItem))
                        ChangeActiveItem(newItem, false);

                    if (newItem is IEdit || newItem is IDelete)
                    {
                        IdleMethodManager.Queue(NotifyEditPropertyChange);
                    }

                    NotifyOfPropertyChange(() => CanFindDevice);
                }
            }
        }

        /// <summary>
        /// A screen is added only if it is not already conducted and is not auxiliary, so repeated
        /// pane events cannot duplicate it; each addition also registers it with the reaper through
        /// SubscribeToGrimReaper.
        /// </summary>
        public void NewPaneAdded(object sender, PaneChangedEventArgs args)
        {
            if (args != null && args.ViewModel != null)
            {
                var screen = args.ViewModel as IScreen;
                if (screen != null && !Items.Contains(screen) && !(screen is IAuxiliaryScreen))
                    Items.Add(screen);
            }
            else
            {
                TelnetLog.Fail("A new pane event was fired containing no data.");
            }
        }

        /// <summary>
        /// True only for a window view model whose pane the governor can find docked in the
        /// document area; floating or tool panes and unknown screens give false.
        /// </summary>
        private bool IsDocumentViewModel(IScreen item)
        {
            IWindowViewModel windowViewModel = item as IWindowViewModel;

            if (windowViewModel == null)
                return false;

            IMobilePane pane = _windowGovernor.Find(windowViewModel);
            return (pane != null) && (pane.PaneLocation == PaneLocation.Document);
        }

        /// <summary>
        /// Removing a newly built delegate works because delegates compare equal by target and
        /// method, so this detaches the handler ElementAdded attached.
        /// </summary>
        private void ElementRemoved(IVenueItem item)
        {
            var node = item as INode;

            if (node != null)
            {
                node.INodeOnlineStatusChanged -= new INodeOnlineStatusChangedHandler(_deviceCount.NodeOnlineHandler);
            }
        }

        private void ElementAdded(IVenueItem item)
        {
            var node = item as INode;

            if (node != null)
            {
                node.INodeOnlineStatusChanged += new INodeOnlineStatusChangedHandler(_deviceCount.NodeOnlineHandler);
            }
        }

        #region Implementation of IHandle<SubModeEnteredMessage>

        public void Handle(ISubModeChangedMessage message)
        {
        }

        #endregion Implementation of IHandle<SubModeEnteredMessage>

        #region Implementation of IHandle<ModeChangeMessage>

        /// <summary>
        /// Runs only when the machine is moving to Offline while leaving Online and device-count
        /// processing is not suspended. DoDeactivate suspends that processing, so shutdown skips
        /// this path. Synchronisation is cancelled before the network goes offline.
        /// </summary>
        public void Handle(IModeEnteringMessage message)
        {
            if (message.ModesLeaving.Contains(PMPreShowWorkflow.Online)
                && message.CallingMode.Equals(PMPreShowWorkflow.Offline)
                    && !SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.DeviceCountProcessing))
            {
                _synchronizationMediator.CancelSynchronization();
                _netInitializer.GoOffline();
            }
        }

        /// <summary>
        /// OnlineMode follows only the Online and Offline modes; other modes leave it unchanged.
        /// The mute-protection and solo button images are refreshed on every entered message from
        /// the current mode state.
        /// </summary>
        public void Handle(IModeEnteredMessage message)
        {
            if (message.CallingMode.Equals(PMPreShowWorkflow.Offline) || message.CallingMode.Equals(PMPreShowWorkflow.Online))
            {
                if (message.CallingMode.Equals(PMPreShowWorkflow.Online))
                {
                    _netInitializer.OnlineMode = true;
                }
                else if (message.CallingMode.Equals(PMPreShowWorkflow.Offline))
                {
                    _netInitializer.OnlineMode = false;
                }
            }

            // The ref arguments let the static helpers find each button once and store it in this
            // instance's field for later calls.
            SetMuteProtectionButtonImage(_composer, RibbonTabs.Welcome, ref _muteProtectionButton, _stateMachine.IsInMode(PMMuteProtection.Active));
            SetSoloButtonImage(_composer, RibbonTabs.Welcome, ref _soloButton, _stateMachine.IsInMode(PMSoloMode.Active));
        }

        #endregion Implementation of IHandle<ModeChangeMessage>

        #region IHandle<UpdateRibbonMessage> Members

        /// <summary>
        /// Only updates aimed at the venue-delete group refresh the edit guards, and only at idle
        /// time.
        /// </summary>
        public void Handle(UpdateRibbonMessage message)
        {
            if (message.GroupToUpdate == RibbonGroups.VenueDelete)
            {
                IdleMethodManager.Queue(NotifyEditChanged);
            }
        }

        #endregion

        /// <summary>
        /// Selection changes can alter whether deleting, selecting all or finding is possible, so
        /// the edit guards are re-raised.
        /// </summary>
        public void Handle(SelectionEvent message)
        {
            NotifyEditPropertyChange();
        }

        /// <summary>
        /// Raises the three edit guards together; it is normally reached through the idle queue.
        /// </summary>
        private void NotifyEditChanged()
        {
            NotifyOfPropertyChange(() => CanDelete);
            NotifyOfPropertyChange(() => CanSelectAll);
            NotifyOfPropertyChange(() => CanFindDevice);
        }

        /// <summary>
        /// Defers the guard refresh until the dispatcher is idle instead of raising it during the
        /// triggering operation.
        /// </summary>
        private void NotifyEditPropertyChange()
        {
            IdleMethodManager.Queue(NotifyEditChanged);
        }

        #region Automatically removes old collectionItems from conductor

        /// <summary>
        /// Added screens are registered so the reaper can call RemoveDoomedSurface for them;
        /// removed screens are marked as already handled. A Replace change carries both lists and
        /// does both. A Reset change carries neither list, so it registers and marks nothing.
        /// </summary>
        private void SubscribeToGrimReaper(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    _grimReaper.SubscribeForFuneralInvitation(item, RemoveDoomedSurface);
                }
            }

            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    _grimReaper.MarkAsAlreadyDone(item, RemoveDoomedSurface);
                }
            }
        }

        #endregion

        #region Implementation of IHandle<WorkspaceClosedMessage>

        /// <summary>
        /// A workspace asking to be deactivated or closed goes through the override below, so the
        /// trackers and undo history stay in step.
        /// </summary>
        public void Handle(WorkspaceDeactivatedMessage message)
        {
            DeactivateItem(message.Workspace, message.Close);
        }

        /// <summary>
        /// The order tracker is updated first. If the item is the active document, its successor is
        /// chosen before the base call removes it, while its index in Items is still valid, and is
        /// activated afterwards. Closing the active document also records an undoable deactivation.
        /// </summary>
        public override void DeactivateItem(IScreen item, bool close)
        {
            if(close)
                _screenOrderTracker.RemoveThisScreen(item);
            else
                _screenOrderTracker.PutAtEndOfList(item);

            bool wasActiveWhenDeactivated = _activeDocumentTracker.ActiveDocument == item;

            IScreen newScreenToActivate = null;

            if(wasActiveWhenDeactivated)
            {
                newScreenToActivate = DetermineNextItemToActivate(Items, Items.IndexOf(item));
            }

            base.DeactivateItem(item, close);

            if(newScreenToActivate != null)
            {
                ActivateItem(newScreenToActivate);
            }

            if(close && wasActiveWhenDeactivated)
                AddDeativationCommandToCaretaker(item);
        }

        /// <summary>
        /// Nothing is recorded while undo is suspended or during the apocalypse. Otherwise both the
        /// closed screen and the new ActiveItem must be window view models; then the command is
        /// recorded, the new item becomes the active document and the edit guards are refreshed.
        /// </summary>
        private void AddDeativationCommandToCaretaker(IScreen item)
        {
            if(!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.UndoRedo) &&
               _grimReaper.IsApocalypse == false)
            {
                IWindowViewModel oldModel = item as IWindowViewModel;
                IWindowViewModel newModel = ActiveItem as IWindowViewModel;

                if(oldModel != null && newModel != null)
                {
                    Caretaker.Instance.Add(new DeactivateScreenCommand(oldModel.Remote, newModel.Remote));
                    _activeDocumentTracker.ActiveDocument = newModel;
                    NotifyEditPropertyChange();
                }
                else
                {
                    TelnetLog.Fail("Screens given to the conductor need to implement IWindowViewModel in order to function correctly with undo/redo.");
                }
            }
        }

        /// <summary>
        /// The reaper's callback for a doomed screen: it closes that screen through DeactivateItem,
        /// so the trackers and undo history are updated as for any close.
        /// </summary>
        private void RemoveDoomedSurface(object doomedObject)
        {
            IScreen surface = doomedObject as IScreen;

            if(surface != null)
            {
                DeactivateItem(surface, true);
            }
            else
            {
                TelnetLog.Fail("Unintended use of RemoveDoomedSurface was detected.");
            }
        }
        #endregion

        #region IHandle<PresetEditWorkspaceChangedMessage> Members

        /// <summary>
        /// Keeps ActiveItem and, for non-auxiliary document screens, the active document in step
        /// with the workspace the message names, then refreshes the edit guards at idle time.
        /// </summary>
        public void Handle(WorkspaceChangedMessage message)
        {
            if (!ActiveItem.Equals(message.Workspace))
            {
                ChangeActiveItem(message.Workspace as IScreen, false);
            }

            if (!_activeDocumentTracker.ActiveDocument.Equals(message.Workspace) && !(message.Workspace is IAuxiliaryScreen) && IsDocumentViewModel(message.Workspace as IScreen))
            {
                _activeDocumentTracker.ActiveDocument = message.Workspace as IWindowViewModel;
            }

            NotifyEditPropertyChange();
        }
        #endregion

        #region IHandle<SystemEvent> Members

        /// <summary>
        /// Each system action maps to one private handler; actions not listed are ignored.
        /// CloseShell runs TryClose with both close-venue and action suspension, combined with a
        /// bitwise OR into one SuspendAction.
        /// </summary>
        public void Handle(SystemEvents message)
        {
            switch (message.SystemAction)
            {
                case SystemAction.CloseTabs:
                    CloseTabs();
                    break;
                case SystemAction.EnableMainWindow:
                    EnableMainWindow();
                    break;
                case SystemAction.DisableMainWindow:
                    DisableMainWindow();
                    break;
                case SystemAction.CloseShell:
                    using (new SuspendAction(SuspendAction.SuspendActionType.CloseVenue |
                        SuspendAction.SuspendActionType.Actions))
                        TryClose();
                    break;
                case SystemAction.ShowMainWindow:
                    ShowMainWindow();
                    break;
                case SystemAction.HideMainWindow:
                    HideMainWindow();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// At most one asterisk is kept: becoming dirty turns "Name" into "Name*", and becoming
        /// clean turns "Name*" back into "Name". Other caretaker changes leave the title alone.
        /// </summary>
        private void Instance_CaretakerChanged(object sender, CaretakerChangedEventArgs e)
        {
            if (e.WhatChanged == CaretakerChanges.IsDirty)
            {
                if (Caretaker.Instance.IsDirty && !DisplayName.EndsWith("*"))
                {
                    DisplayName = String.Format("{0}*", DisplayName);
                }
                else if (!Caretaker.Instance.IsDirty && DisplayName.EndsWith("*"))
                {
                    DisplayName = DisplayName.Substring(0, DisplayName.Length - 1);
                }
            }
        }

        /// <summary>
        /// Adding to Items also registers the venue with the reaper. The venue is then shown, put
        /// at the front of the order tracker and set as both the active document and the
        /// conductor's active item.
        /// </summary>
        private void CreateAndDisplayVenue()
        {
            IWindowViewModel venueInstance = _parameterlessScreenFactory.CreateVenue();
            Items.Add(venueInstance);

            _windowGovernor.Show(venueInstance);
            _screenOrderTracker.PutAtBeginningOfList(venueInstance);

            _activeDocumentTracker.ActiveDocument = venueInstance;
            ActiveItem = venueInstance;
        }

        /// <summary>
        /// The assert expects the desktop collection to exist already; if it does not, one is
        /// created anyway before the help file path, built from the startup folder, is stored under
        /// HelpNameSpace.
        /// </summary>
        private void SetupDesktopCollection()
        {
            TelnetLog.Assert(DeskTopCollection.Instance != null);

            if (DeskTopCollection.Instance == null)
            {
                DeskTopCollection.CreateInstance();
            }

            DeskTopCollection.Instance["HelpNameSpace"] = System.Windows.Forms.Application.StartupPath + "\\Help\\AudioArchitectHelp.chm";
        }

        #region Disable / Enable Main Window

        /// <summary>
        /// The empty Invoke at Render priority makes the current dispatcher process pending work at
        /// that priority and above first, so the disabled overlay is drawn before the caller
        /// continues. Errors are reported and logged, not rethrown.
        /// </summary>
        private void DisableMainWindow()
        {
            try
            {
                _windowDisabledAdorner.DisableWindow();
                TeltaNexMeterBase.StopMeters();
                Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Render, new System.Action(() => { }));
            }
            catch (Exception e)
            {
                ExceptionTracker.Send(e);
                TeltaNexLog.Log(0, logType.Alert, logCategory.General, logPriority.embedglueLogPrioityCritical, DateTime.Now, "DisableMainWindow", e.ToString());
            }
        }

        /// <summary>
        /// Meter restart sits in finally, so it runs even if the logging inside the inner catch
        /// throws.
        /// </summary>
        private void EnableMainWindow()
        {
            try
            {
                try
                {
                    _windowDisabledAdorner.EnableWindow();
                }
                catch (Exception e)
                {
                    ExceptionTracker.Send(e);
                    TeltaNexLog.Log(0, logType.Alert, logCategory.General, logPriority.embedglueLogPrioityCritical, DateTime.Now, "EnableMainWindow", e.ToString());
                }
            }
            finally
            {
                TeltaNexMeterBase.RestartMeters();
            }
        }
        #endregion

        #region Close Tabs
        /// <summary>
        /// Items is copied with ToList because reaping removes screens from Items while the loop
        /// runs; screens marked IReapOnlyOnApplicationClose stay open.
        /// </summary>
        private void CloseTabs()
        {
            Items.ToList().ForEach(x =>
            {
                if (!(x is IReapOnlyOnApplicationClose))
                {
                    _grimReaper.Reap(x);
                }
            });
        }
        #endregion

        #region Show/Hide Main Window

        /// <summary>
        /// Only a Window view is shown; other views are ignored, and errors are reported and
        /// logged.
        /// </summary>
        private void ShowMainWindow()
        {
            try
            {
                Window mainWin = GetView() as Window;
                if (mainWin != null) mainWin.Show();
            }
            catch (Exception e)
            {
                ExceptionTracker.Send(e);
                TeltaNexLog.Log(0, logType.Alert, logCategory.General, logPriority.embedglueLogPrioityCritical, DateTime.Now, "ShowMainWindow", e.ToString());
            }
        }

        /// <summary>
        /// Mirrors ShowMainWindow but hides the window.
        /// </summary>
        private void HideMainWindow()
        {
            try
            {
                Window mainWin = GetView() as Window;
                if (mainWin != null) mainWin.Hide();
            }
            catch (Exception e)
            {
                ExceptionTracker.Send(e);
                TeltaNexLog.Log(0, logType.Alert, logCategory.General, logPriority.embedglueLogPrioityCritical, DateTime.Now, "HideMainWindow", e.ToString());
            }
        }

        #endregion

        #region TOOLS Ribbon 

        #region MODES Group - Bandpasses, Devices, Orientation

        /// <summary>
        /// Under Caliburn.Micro's naming convention this guards ShowBandpasses; it and the other
        /// access-controlled guards are re-raised when the session changes.
        /// </summary>
        public bool CanShowBandpasses { get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.BandpassesModesTab); } }

        [RibbonComposition("Bandpasses", RibbonTabs.PMTools, RibbonGroups.PMDeviceView, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Bandpasses")]
        public void ShowBandpasses()
        {
            _stateMachine.ChangeMode(PMDeviceMode.Bandpasses);
        }

        public bool CanShowDevices { get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.BandpassesModesTab); } }

        [RibbonComposition("Devices", RibbonTabs.PMTools, RibbonGroups.PMDeviceView, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Devices")]
        public void ShowDevices()
        {
            _stateMachine.ChangeMode(PMDeviceMode.Devices);
        }

        public bool CanShowOrientation { get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.BandpassesModesTab); } }

        [RibbonComposition("Orientation", RibbonTabs.PMTools, RibbonGroups.PMDeviceView, 4, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Orientation")]
        public void ShowOrientation()
        {
            _stateMachine.ChangeMode(PMDeviceMode.Orientation);
        }

        public void SeparatorDummy2() { }

        #endregion

        #region METERS Group - Input, Output

        public bool CanShowInputMeters { get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.MetersTab); } }

        /// <summary>
        /// The modes change in order: the meters function, the input meter type, then the device
        /// meter kind. The shared meter helper is configured before PMMeterTypeChangeEvent is
        /// published, so listeners already see the new helper settings.
        /// </summary>
        [RibbonComposition("Input Meters", RibbonTabs.PMTools, RibbonGroups.PMMonitor, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Input Meters")]
        public void ShowInputMeters()
        {
            _stateMachine.ChangeMode(PMModeFunctions.Meters);
            _stateMachine.ChangeMode(PMMeterType.Input);
            _stateMachine.ChangeMode(PMMeterKind.Device);
            MeterControlsCreationHelper.Instance.MeterType = MeterTypes.InputMeterType;
            MeterControlsCreationHelper.Instance.MeterAttribute = MeterAttributes.DevicesMeterAttribute;
            _events.Publish(new PMMeterTypeChangeEvent { NewType = PMMeterType.Input});
        }

        public bool CanShowOutputMeters { get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.MetersTab); } }

        /// <summary>
        /// Same sequence as ShowInputMeters, with the output meter type.
        /// </summary>
        [RibbonComposition("Output Meters", RibbonTabs.PMTools, RibbonGroups.PMMonitor, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Output Meters")]
        public void ShowOutputMeters()
        {
            _stateMachine.ChangeMode(PMModeFunctions.Meters);
            _stateMachine.ChangeMode(PMMeterType.Output);
            _stateMachine.ChangeMode(PMMeterKind.Device);
            MeterControlsCreationHelper.Instance.MeterType = MeterTypes.OutputMeterType;
            MeterControlsCreationHelper.Instance.MeterAttribute = MeterAttributes.DevicesMeterAttribute;
            _events.Publish(new PMMeterTypeChangeEvent { NewType = PMMeterType.Output });
        }

        public void SeparatorDummy3() { }

        #endregion

        #region MUTING AND SOLO Group - Mute Matrix, Solo, Mute Prevention


        public bool CanShowMuteMatrix { get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.MutingAndSoloTab); } }

        [RibbonComposition("Mute Matrix", RibbonTabs.PMTools, RibbonGroups.Muting, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Mute Matrix")]
        public void ShowMuteMatrix()
        {
            _stateMachine.ChangeMode(PMModeFunctions.MuteMatrix);
        }

        /// <summary>
        /// Solo is unavailable while mute protection is on, as well as without the access right;
        /// mediator events re-raise this guard.
        /// </summary>
        public bool CanToggleSolo
        {
            get
            {
                return (!MuteMediator.Instance.IsMuteProtectionEnabled
                    && PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.MutingAndSoloToggle));
            }
        }

        /// <summary>
        /// Solo turns on only from the inactive state when the mediator accepts the current
        /// selection, and then every bandpass is muted. Any other case sets Inactive. For example,
        /// an inactive machine whose selection is rejected stays inactive.
        /// </summary>
        [RibbonComposition("Solo", RibbonTabs.PMTools, RibbonGroups.Muting, 2, ToolType.ToggleButton, RibbonToolSizingMode.ImageAndTextLarge, "Solo")]
        public void ToggleSolo()
        {
            if (_stateMachine.IsInMode(PMSoloMode.Inactive) && MuteMediator.Instance.CanMovetoSoloSelection())
            {
                _stateMachine.ChangeMode(PMSoloMode.Active);
                MuteMediator.Instance.MuteAllBandpasses();
            }
            else
            {
                _stateMachine.ChangeMode(PMSoloMode.Inactive);
            }
        }

        public bool CanToggleMuteProtection { get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.MuteProtectionToggle); } }

        [RibbonComposition("Mute Protection", RibbonTabs.PMTools, RibbonGroups.Muting, 4, ToolType.ToggleButton, RibbonToolSizingMode.ImageAndTextLarge, "Mute Protection")]
        public void ToggleMuteProtection()
        {
            // Flips the mute-protection mode between Active and Inactive.
            _stateMachine.ChangeMode(_stateMachine.IsInMode(PMMuteProtection.Active) ? PMMuteProtection.Inactive : PMMuteProtection.Active);
        }


        #endregion

        #region FiR Group - Group Array Tapering, Array Shading, Group Delay, Advanced Group EQ
        [RibbonComposition("Group Array Tapering", RibbonTabs.PMTools, RibbonGroups.PMModeFunctions, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Group Array Tapering")]
        public void ShowGroupArrayTapering()
        {
            _stateMachine.ChangeMode(PMModeFunctions.GroupArrayTapering);
        }

        /// <summary>
        /// Needs both the access right and a grouping toolbox whose selection is valid for
        /// tapering; with no toolbox the guard is false. It is re-raised on mode and session
        /// changes.
        /// </summary>
        public bool CanShowGroupArrayTapering
        {
            get
            {
                if (!PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.GroupArrayTapering))
                    return false;

                var grpVM = MuteMediator.Instance.GroupingToolboxVM;
                return grpVM != null && grpVM.IsValidArrayTaperingSelection;

            }
        }

        public bool CanShowArrayShading { get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ArrayShading); } }

        [RibbonComposition("Array Shading", RibbonTabs.PMTools, RibbonGroups.PMModeFunctions, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Array Shading")]
        public void ShowArrayShading()
        {
            _stateMachine.ChangeMode(PMModeFunctions.ArrayShading);
        }

        public bool CanShowArrayLevelAndShading { get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.ArrayLevelAndShading); } }

        [RibbonComposition("Array Level and Shading", RibbonTabs.PMTools, RibbonGroups.PMModeFunctions, 4, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Array Level and Shading")]
        public void ShowArrayLevelAndShading()
        {
            _stateMachine.ChangeMode(PMModeFunctions.ArrayLevelAndShading);
        }

        public bool CanShowDelay { get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.GroupDelay); } }

        [RibbonComposition("Group Delay", RibbonTabs.PMTools, RibbonGroups.PMModeFunctions, 6, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Group Delay")]
        public void ShowDelay()
        {
            _stateMachine.ChangeMode(PMModeFunctions.Delay);
        }

        /// <summary>
        /// The delay unit buttons (seconds, feet, meters) only switch the delay-type mode and have
        /// no guard properties.
        /// </summary>
        [RibbonComposition("Seconds", RibbonTabs.PMTools, RibbonGroups.PMModeFunctions, 8, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Seconds")]
        public void ShowDelaySeconds()
        {
            _stateMachine.ChangeMode(PMDelayType.Seconds);
        }

        [RibbonComposition("Feet", RibbonTabs.PMTools, RibbonGroups.PMModeFunctions, 10, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Feet")]
        public void ShowDelayFeet()
        {
            _stateMachine.ChangeMode(PMDelayType.Feet);
        }

        [RibbonComposition("Meters", RibbonTabs.PMTools, RibbonGroups.PMModeFunctions, 12, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Meters")]
        public void ShowDelayMeters()
        {
            _stateMachine.ChangeMode(PMDelayType.Meters);
        }

        [RibbonComposition("Advanced Group EQ", RibbonTabs.PMTools, RibbonGroups.PMModeFunctions, 14, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Advanced Group EQ")]
        public void ShowGroupEQ()
        {
            _stateMachine.ChangeMode(PMModeFunctions.GroupEQ);
        }

        /// <summary>
        /// Same shape as CanShowGroupArrayTapering, but tests the toolbox's EQ-tuning selection.
        /// </summary>
        public bool CanShowGroupEQ
        {
            get
            {
                if (!PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.GroupEQ))
                    return false;

                var grpVM = MuteMediator.Instance.GroupingToolboxVM;
                return grpVM != null && grpVM.IsValidEQTuningSelection;
            }
        }

        #endregion

        #region VOLUME Group - Array Volume

        public bool CanShowArrayVolume { get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.CrossAmpGainControl); } }

        [RibbonComposition("Array Volume", RibbonTabs.PMTools, RibbonGroups.PMOperate, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Array Volume")]
        public void ShowArrayVolume()
        {
            _stateMachine.ChangeMode(PMModeFunctions.ArrayVolume);
        }

        /// <summary>
        /// Built up in steps. The tools tab must be enabled, and the machine must not be
        /// synchronising, online or in run-show. The target is ActiveItem if it can delete,
        /// otherwise the active document. It must exist, must not be being reaped, and must report
        /// CanDelete. In the venue's add-devices mode the session must also allow adding nodes. For
        /// example, offline in add-devices with a permission-less session gives false.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                if (!_toolsViewModel.CanEnableToolsTab)
                {
                    return false;
                }

                bool canDelete = true;

                canDelete &= !_stateMachine.IsInMode(PMPreShowWorkflow.Synchronize) && 
                             !_stateMachine.IsInMode(PMPreShowWorkflow.Online) && 
                             !_stateMachine.IsInMode(PMMainWorkflow.RunShow);

                IDelete canDeleteItem = ActiveItem as IDelete ?? _activeDocumentTracker.ActiveDocument as IDelete;

                if (canDeleteItem != null && !_grimReaper.IsObjectBeingReaped(canDeleteItem))
                {
                    canDelete &= canDeleteItem.CanDelete;
                }
                else
                {
                    canDelete = false;
                }

                if (IsInteractingWithVenueAndInAddDevicesMode)
                {
                    canDelete &= CanAddNodes;
                }

                return canDelete;
            }
        }

        /// <summary>
        /// A missing session counts as allowed.
        /// </summary>
        private bool CanAddNodes
        {
            get
            {
                var session = AccessControlManager.CurrentSession;
                return session == null || session.IsAllowedGuiFunction(GuiFunctionIndexes.AddNodes);
            }
        }

        /// <summary>
        /// True only when the venue display and the add-devices mode are both active.
        /// </summary>
        private bool IsInteractingWithVenueAndInAddDevicesMode
        {
            get
            {
                bool isAddDevicesMode = _stateMachine.IsInMode(Offline.AddDevices);
                return _stateMachine.IsInMode(AuxiliaryDisplay.Venue) && isAddDevicesMode;
            }
        }

        /// <summary>
        /// Uses the same preference as CanDelete: ActiveItem is tried first, and the active
        /// document is used only when ActiveItem does not support deletion.
        /// </summary>
        [RibbonComposition("Delete", RibbonTabs.PMTools, RibbonGroups.PMEditing, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Delete")]
        public void Delete()
        {
            if (CanDelete && !TryDeleteFromSurface(ActiveItem))
            {
                TryDeleteFromSurface(_activeDocumentTracker.ActiveDocument);
            }
        }

        [RibbonComposition("Select All", RibbonTabs.PMTools, RibbonGroups.PMEditing, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Select All")]
        public void SelectAll()
        {
            IEdit screenToHaveAllSelected = _activeDocumentTracker.ActiveDocument as IEdit;

            if (screenToHaveAllSelected != null)
            {
                using (new PropertyGridSuspendAction())
                {
                    screenToHaveAllSelected.SelectAll();
                }
            }

            FocusOnActiveItem();
        }

        [RibbonComposition("Find Device", RibbonTabs.PMTools, RibbonGroups.PMEditing, 4, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Find Device")]
        public void FindDevice()
        {
            // The guard is re-checked here, so the find dialog opens only for a venue document
            // that has items; the dialog is modal.
            if (!CanFindDevice)
                return;

            var venueVM = _activeDocumentTracker.ActiveDocument as IPMVenueViewModel;

            if (venueVM != null)
            {
                var dialog = new FindElementDialog(venueVM);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// False unless the tools tab is enabled and the active document is a venue with at least
        /// one item.
        /// </summary>
        public bool CanFindDevice
        {
            get
            {
                if (!_toolsViewModel.CanEnableToolsTab)
                    return false;

                var venueVM = _activeDocumentTracker.ActiveDocument as IPMVenueViewModel;
                
                if (venueVM != null)
                {
                    return (venueVM.AllVenueItems != null) && (venueVM.AllVenueItems.Any());
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns false without deleting for screens that do not support deletion; after a delete,
        /// the edit guards are refreshed at idle time.
        /// </summary>
        private bool TryDeleteFromSurface(IScreen surfaceToDeleteFrom)
        {
            IDelete itemToDelete = surfaceToDeleteFrom as IDelete;

            if (itemToDelete == null)
                return false;

            itemToDelete.Delete();
            NotifyEditPropertyChange();
            return true;
        }

        /// <summary>
        /// Passes through the active document's own CanSelectAll, or false when the tools tab is
        /// disabled or the document cannot edit.
        /// </summary>
        public bool CanSelectAll
        {
            get
            {
                if (!_toolsViewModel.CanEnableToolsTab)
                    return false;

                bool canSelectAll = false;

                IEdit selectableItem = _activeDocumentTracker.ActiveDocument as IEdit;

                if (selectableItem != null)
                {
                    canSelectAll = selectableItem.CanSelectAll;
                }

                return canSelectAll;
            }
        }

        /// <summary>
        /// Focuses the governor's pane for the active document; a missing document or pane is only
        /// logged.
        /// </summary>
        private void FocusOnActiveItem()
        {
            IWindowViewModel activeDocument = _activeDocumentTracker.ActiveDocument;

            if (activeDocument != null)
            {
                IMobilePane pane = _windowGovernor.Find(activeDocument);

                if (pane != null)
                {
                    pane.Focus();
                }
                else
                {
                    TelnetLog.Fail("Windows Management Failure.  The window governer was unable to find the pane of the active item.");
                }
            }
            else
            {
                TelnetLog.Fail("Either the ActiveItem is not a window view model, or it is null.  Either way we have a problem.");
            }
        }

        public bool Save()
        {
            return _applicationVm.Save();
        }

        public bool SaveAs()
        {
            return _applicationVm.SaveAs();
        }

        [RibbonComposition("Align Left", RibbonTabs.PMTools, RibbonGroups.PMLayout, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Align Left")]
        public void AlignLeft()
        {
            _align.AlignLeftCommand();
        }

        [RibbonComposition("Align Right", RibbonTabs.PMTools, RibbonGroups.PMLayout, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Align Right")]
        public void AlignRight()
        {
            _align.AlignRightCommand();
        }

        [RibbonComposition("Align Top", RibbonTabs.PMTools, RibbonGroups.PMLayout, 4, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Align Top")]
        public void AlignTop()
        {
            _align.AlignTopCommand();
        }

        [RibbonComposition("Align Bottom", RibbonTabs.PMTools, RibbonGroups.PMLayout, 6, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Align Bottom")]
        public void AlignBottom()
        {
            _align.AlignBottomCommand();
        }
        #endregion

        /// <summary>
        /// Renames only when at most one item is selected; a null selection also proceeds. The
        /// selected item is cast through object so the as-cast to INameable compiles whatever its
        /// static type.
        /// </summary>
        [RibbonComposition("Rename", RibbonTabs.PMTools, RibbonGroups.PMEditing, 6, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Rename")]
        public void RenameItem()
        {
            var venueVM = _activeDocumentTracker.ActiveDocument as IPMVenueViewModel;
            if (venueVM == null)
                return;
            var sel = venueVM.GetSelection();
            if (sel != null && sel.Count() > 1)
                return;
            var node = venueVM.FirstSelectedItem;
            var rename = (object) node as INameable;
            if (rename != null)
            {
                var keyPad = new OnScreenKeypad(rename.Name, true);
                var dlg = keyPad.ShowDialog();
                // The keypad dialog returns a nullable bool; only an explicit true applies the
                // name, so closing it or cancelling leaves the item unchanged.
                if (dlg.HasValue && dlg.Value)
                {
                    rename.Name = keyPad.Value;
                    var inpcex = node as INotifyPropertyChangedEx;
                    if (inpcex != null)
                    {
                        // Both Name and NameLabel are raised so views bound to either refresh
                        // after the rename.
                        inpcex.NotifyOfPropertyChange("Name");
                        inpcex.NotifyOfPropertyChange("NameLabel");
                    }
                }
            }
        }

        /// <summary>
        /// Steps the venue document forward through its modes; other documents ignore the request.
        /// </summary>
        public void NextMode()
        {
            var venueVM = _activeDocumentTracker.ActiveDocument as IPMVenueViewModel;
            if (venueVM != null) 
                venueVM.NextMode();
        }

        /// <summary>
        /// In run-show, going back means leaving run-show when allowed, and the venue's mode never
        /// steps back; otherwise the venue document steps back.
        /// </summary>
        public void PreviousMode()
        {
            if (_stateMachine.IsInMode(PMMainWorkflow.RunShow))
            {
                if (_runShowRibbonVM.CanExitRunShow) 
                    _runShowRibbonVM.ExitRunShow();
                return;
            }
            var venueVM = _activeDocumentTracker.ActiveDocument as IPMVenueViewModel;
            if (venueVM != null)
                venueVM.PreviousMode();
        }

        /// <summary>
        /// Each key handler forwards to the measurement control panel only in Measurement mode,
        /// through TryGetMsrmtControlPanelVM.
        /// </summary>
        public void TurnSignalGenOnKeyDown()
        {
            IMeasurementControlPanelViewModel controlPanelVM;
            if (TryGetMsrmtControlPanelVM(out controlPanelVM) && controlPanelVM != null)
            {
                controlPanelVM.TurnSignalGenOnKeyDown();
            }
        }

        public void FindDelayOnKeyDown()
        {
            IMeasurementControlPanelViewModel controlPanelVM;
            if (TryGetMsrmtControlPanelVM(out controlPanelVM) && controlPanelVM != null)
            {
                controlPanelVM.FindDelayOnKeyDown();
            }
        }

        public void SwitchCohDisplayOnKeyDown()
        {
            IMeasurementControlPanelViewModel controlPanelVM;
            if (TryGetMsrmtControlPanelVM(out controlPanelVM) && controlPanelVM != null)
            {
                controlPanelVM.SwitchCohDisplayOnKeyDown();
            }
        }

        public void SwitchMsrmtStatusOnKeyDown()
        {
            IMeasurementControlPanelViewModel controlPanelVM;
            if (TryGetMsrmtControlPanelVM(out controlPanelVM) && controlPanelVM != null)
            {
                controlPanelVM.SwitchMsrmtStatusOnKeyDown();
            }
        }

        public void CaptureMeasTraceOnKeyDown()
        {
            IMeasurementControlPanelViewModel controlPanelVM;
            if (TryGetMsrmtControlPanelVM(out controlPanelVM) && controlPanelVM != null)
            {
                controlPanelVM.CaptureTrace();
            }
        }

    #endregion TOOLS Ribbon 

        #region Msg Handling
        /// <summary>
        /// A mode change can alter the status text, its colour and the mode-dependent guards, so
        /// each is re-raised.
        /// </summary>
        public void Handle(IModeChangedMessage message)
        {
            NotifyOfPropertyChange(() => InfoBarText);
            NotifyOfPropertyChange(() => InfoBarTextColor);
            NotifyOfPropertyChange(() => CanShowGroupEQ);
            NotifyOfPropertyChange(() => CanShowGroupArrayTapering);
            NotifyOfPropertyChange(() => CanDelete);
        }

        /// <summary>
        /// A new session can change the user and every access-controlled guard, so all are
        /// re-raised at once, with the edit guards also queued for idle time.
        /// </summary>
        public void Handle(ISessionChangedMessage message)
        {
            NotifyOfPropertyChange(() => InfoBarText);
            NotifyOfPropertyChange(() => InfoBarTextColor);
            NotifyOfPropertyChange(() => CanShowBandpasses);
            NotifyOfPropertyChange(() => CanShowDevices);
            NotifyOfPropertyChange(() => CanShowOrientation);
            NotifyOfPropertyChange(() => CanShowDelay);
            NotifyOfPropertyChange(() => CanShowGroupEQ);
            NotifyOfPropertyChange(() => CanShowMuteMatrix);
            NotifyOfPropertyChange(() => CanToggleMuteProtection);
            NotifyOfPropertyChange(() => CanToggleSolo);
            NotifyOfPropertyChange(() => CanShowInputMeters);
            NotifyOfPropertyChange(() => CanShowOutputMeters);
            NotifyOfPropertyChange(() => CanShowGroupArrayTapering);
            NotifyOfPropertyChange(() => CanShowArrayShading);
            NotifyOfPropertyChange(() => CanDelete);
            NotifyOfPropertyChange(() => CanSelectAll);
            NotifyOfPropertyChange(() => CanFindDevice);
            NotifyOfPropertyChange(() => CanShowArrayVolume);
            NotifyOfPropertyChange(() => CanShowArrayLevelAndShading);

            IdleMethodManager.Queue(NotifyEditChanged);
        }

        /// <summary>
        /// Both arguments are ignored; any count change rebuilds the whole status text.
        /// </summary>
        public void DeviceCountChanged(DeviceState deviceState, int newCount)
        {
            NotifyOfPropertyChange(() => InfoBarText);
        }
        /// <summary>
        /// Uses the description of the current user's type; with no access manager or no signed-in
        /// user, the fixed venue text is shown instead.
        /// </summary>
        private string GetUpdatedUsername()
        {
            PMAccessControlManager p = PMAccessControlManager.Instance;

            if (p != null && p.CurrentUser != null)
            {
                return PMUser.GetEnumerationDescription(p.CurrentUser.UserType);
            }

            return "Venue (System Engineer)";
        }
        /// <summary>
        /// Muting changes re-raise the mute-protection guard.
        /// </summary>
        private void OnMutingChanged(object sender, EventArgs e)
        {
            NotifyOfPropertyChange(()=>CanToggleMuteProtection);
        }
        /// <summary>
        /// Solo and mute-protection toggles depend on each other through CanToggleSolo, so both
        /// guards are re-raised.
        /// </summary>
        private void OnSoloMultipleOrMuteProtectionChanged(object sender, EventArgs e)
        {
            NotifyOfPropertyChange(()=>CanToggleMuteProtection);
            NotifyOfPropertyChange(()=>CanToggleSolo);
        }

        #endregion

        #region Static Helpers

        /// <summary>
        /// The button is looked up by method name in the MuteProtection group only while the ref is
        /// null; if it is still not found, nothing happens and the next call tries again. Each
        /// image is built once and then reused from the static fields.
        /// </summary>
        public static void SetMuteProtectionButtonImage(IRibbonComposer composer, Foundation.RibbonTabs ribbon, ref ButtonTool button, bool isOn)
        {
            // locate button if it hasnt been loaded yet
            if (button == null)
                button = composer.FindControl(ribbon, Foundation.RibbonGroups.MuteProtection, "ToggleMuteProtection") as ButtonTool;

            if (button == null) return;

            if (isOn)
            {
                if (MuteOnImage == null)
                    MuteOnImage = ComposableRibbon.RibbonCreationHelper.MakeRibbonImage("Mute Prevention On", "LargeIcons");
                button.LargeImage = MuteOnImage;
            }
            else
            {
                if (MuteOffImage == null)
                    MuteOffImage = ComposableRibbon.RibbonCreationHelper.MakeRibbonImage("Mute Prevention Off", "LargeIcons");
                button.LargeImage = MuteOffImage;
            }
        }

        /// <summary>
        /// Same lazy lookup and static image caching as SetMuteProtectionButtonImage, for the solo
        /// toggle button and its own image fields.
        /// </summary>
        public static void SetSoloButtonImage(IRibbonComposer composer, Foundation.RibbonTabs ribbon, ref ButtonTool button, bool isOn)
        {
            // locate button if it hasnt been loaded yet
            if (button == null)
                button = composer.FindControl(ribbon, Foundation.RibbonGroups.MuteProtection, "ToggleSolo") as ButtonTool;

            if (button == null) return;

            if (isOn)
            {
                if (SoloOnImage == null)
                    SoloOnImage = ComposableRibbon.RibbonCreationHelper.MakeRibbonImage("Mute Prevention On", "LargeIcons");
                button.LargeImage = SoloOnImage;
            }
            else
            {
                if (SoloOffImage == null)
                    SoloOffImage = ComposableRibbon.RibbonCreationHelper.MakeRibbonImage("Mute Prevention Off", "LargeIcons");
                button.LargeImage = SoloOffImage;
            }
        }
        #endregion
        /// <summary>
        /// Returns false with a null result outside Measurement mode; otherwise the panel view
        /// model is resolved from the Caliburn.Micro IoC container.
        /// </summary>
        private bool TryGetMsrmtControlPanelVM(out IMeasurementControlPanelViewModel msrmtControlPanelVM)
        {
            msrmtControlPanelVM = null;
            if (!_stateMachine.IsInMode(PMMainWorkflow.Measurement))
            {
                return false;
            }
            // Get ControlPanelModel
            msrmtControlPanelVM = IoC.Get<IMeasurementControlPanelViewModel>();
            return true;
        }

        #region Nested Types


        /// <summary>
        /// An undo command recorded when document activation changes. Execute re-activates the new
        /// window and Unexecute the old one, each with undo/redo suspended so the activation does
        /// not record a further command where that suspension is honoured, as in
        /// AddDeativationCommandToCaretaker.
        /// </summary>
        public class ActivateScreenCommand : IDontSetDirtyFlag, Foundation.ICommand
        {
            readonly IWindowRemote _newWindowRemote;
            readonly IWindowRemote _oldWindowRemote;

            public ActivateScreenCommand(IWindowRemote oldWindowRemote, IWindowRemote newWindowRemote)
            {
                TelnetLog.Assert(oldWindowRemote != null && newWindowRemote != null, "Undo will break because we have recieved unimplemented remotes.");

                _newWindowRemote = newWindowRemote;
                _oldWindowRemote = oldWindowRemote;
            }

            public bool Execute()
            {
                using (new SuspendAction(SuspendAction.SuspendActionType.UndoRedo))
                {
                    _newWindowRemote.Activate(false);
                }

                return true;
            }

            public bool Unexecute()
            {
                using (new SuspendAction(SuspendAction.SuspendActionType.UndoRedo))
                {
                    _oldWindowRemote.Activate(false);
                }

                return true;
            }
        }

        /// <summary>
        /// An undo command recorded when the active document closes. Execute activates the
        /// replacement and then deactivates the closed window; Unexecute only re-activates the
        /// closed window. Both run with undo/redo suspended.
        /// </summary>
        public class DeactivateScreenCommand : IDontSetDirtyFlag, Foundation.ICommand
        {
            readonly IWindowRemote _newWindowRemote;
            readonly IWindowRemote _oldWindowRemote;

            public DeactivateScreenCommand(IWindowRemote oldWindowRemote, IWindowRemote newWindowRemote)
            {
                TelnetLog.Assert(oldWindowRemote != null && newWindowRemote != null, "Undo will break because we have recieved unimplemented remotes.");

                _newWindowRemote = newWindowRemote;
                _oldWindowRemote = oldWindowRemote;
            }

            public bool Execute()
            {
                using (new SuspendAction(SuspendAction.SuspendActionType.UndoRedo))
                {
                    _newWindowRemote.Activate(false);
                    _oldWindowRemote.Deactivate(false);
                }
                return true;
            }

            public bool Unexecute()
            {
                using (new SuspendAction(SuspendAction.SuspendActionType.UndoRedo))
                {
                    _oldWindowRemote.Activate(false);
                }

                return true;
            }
        }

        #endregion
    }
}
