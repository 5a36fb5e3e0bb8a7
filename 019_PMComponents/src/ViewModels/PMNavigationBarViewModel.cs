namespace PMComponents.ViewModels
{
    using System;
    using System.Linq;
    using Caliburn.Micro;
    using global::Controls;
    using Foundation;
    using Foundation.Events;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Controls;

    /// <summary>
    /// Implements IScreen which is Caliburn.Micro's base for view model adapters.
    /// </summary>
    public class PMNavigationBarViewModel : AuxiliaryScreen, INavigationElement, IToolSupport, IDisposable, IHandle<WorkspaceChangedMessage>,
                                     IHandleModeChanged<IModeEnteredMessage>,
                                     IHandleModeChanged<IModeLeftMessage>,
                                     IHandle<IActiveSurface>,
                                     IReapOnlyOnApplicationClose,
                                     IHandle<PMBandpassSelectionChangeEvent>,
                                     IHandleModeChanged<IModeChangedMessage>
    {
        #region Data Members
        /// <summary>
        /// The surface factory to get zoom controllers from.
        /// </summary>
        private readonly ISurfaceFactory _vmFactory;

        /// <summary>
        /// The remote for kicking off window
        /// </summary>
        private readonly IWindowRemote _remote;

        /// <summary>
        /// Window governor 
        /// </summary>
        private readonly IWindowGovernor _windowGovernor;

        /// <summary>
        /// The node event source
        /// </summary>
        private readonly INodeEvents _nodeEvents;

        /// <summary>
        /// The active docuemnt tracker object.
        /// </summary>
        private readonly IActiveDocumentTracker _activeDocumentTracker;

        /// <summary>
        /// Speaker Tuning Mediator service
        /// </summary>
        private readonly ISpeakerTuningMediator _speakerTuningMediator;

        /// <summary>
        /// Flag indicating whether the view has been loaded.
        /// </summary>
        private bool _isViewLoaded;

        /// <summary>
        /// The event Aggregator
        /// </summary>
        private readonly IEventAggregator _events;

        /// <summary>
        /// The state machine.
        /// </summary>
        private readonly IStateMachine _stateMachine;

        #endregion Data Members
        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PMNavigationBarViewModel" /> class. 
        /// </summary>
        /// <param name="vmfactory">
        /// The surface factory used to locate ZoomControllers
        /// </param>
        /// <param name="commonRemoteFactory">
        /// The remote factory for creating window communication classes
        /// </param>
        /// <param name="windowGovernor">
        /// The opens windows in the UI system
        /// </param>
        /// <param name="nodeEvents">The node event source</param>
        /// <param name="activeDocumentTracker">
        /// The active docuemnt tracker object 
        /// </param>
        /// <param name="speakerTuningMediator">
        /// Speaker Tuning Mediator service
        /// </param>
        /// <param name="events">
        /// The event aggregator. 
        /// </param>
        /// <param name="stateMachine">
        /// The state machine.
        /// </param>
        public PMNavigationBarViewModel(
            ISurfaceFactory vmfactory,
            ICommonRemoteFactory commonRemoteFactory,
            IWindowGovernor windowGovernor,
            INodeEvents nodeEvents,
            IActiveDocumentTracker activeDocumentTracker,
            ISpeakerTuningMediator speakerTuningMediator,
            IEventAggregator events,
            IStateMachine stateMachine)
            : base()
        {
            GuardClause.Confirm(
                "PMNavigationBarViewModel",
                vmfactory,
                commonRemoteFactory,
                windowGovernor,
                nodeEvents,
                activeDocumentTracker,
                speakerTuningMediator,
                events,
                stateMachine);

            this._vmFactory = vmfactory;
            this._windowGovernor = windowGovernor;
            this._nodeEvents = nodeEvents;
            // RelyOnClose is passed as the remote's way to disappear; the lambda hands the remote
            // this view model whenever it is asked for it.
            this._remote = commonRemoteFactory.CreateRemote(() => this, Foundation.Interfaces.WaysToDisappear.RelyOnClose);
            this._stateMachine = stateMachine;
            // The mode subscriptions are what deliver the mode-change messages that refresh
            // IsZoomToFitVisible and IsOnlineMode.
            this._stateMachine.Subscribe(this, PMPreShowWorkflow.SystemScan);
            this._stateMachine.Subscribe(this, PMOnlineControl.AdvancedDiscoveryInitializing);
            this._stateMachine.Subscribe(this, PMOnlineControl.Disconnecting);
            this._stateMachine.Subscribe(this, PMOnlineControl.AdvancedNodeDiscoverUtility);
            this._stateMachine.Subscribe(this, PMModeFunctions.FunctionThatEnablesZoomToFitButton);
            this._stateMachine.Subscribe(this, PMModeFunctions.ServerOutOfDate);
            // Handlers are attached before the event aggregator subscription, so element changes
            // can already queue refreshes during construction.
            this.SubscribeOrUnsubscribeNodeEvents(subscribe: true);
            this._activeDocumentTracker = activeDocumentTracker;
            this._speakerTuningMediator = speakerTuningMediator;
            this._events = events;
            this._events.Subscribe(this);
        }

        #endregion Constructors and Destructor

        #region Properties

        /// <summary>
        /// Gets the ZoomControl instance.
        /// </summary>
        public IZoomElement ZoomControl { get; private set; }

        /// <summary>
        /// Gets the active surface from the shell. Binds to the active zoom controller
        /// </summary>
        /// <value>The surface.</value>
        public IScreen Surface
        {
            get { return this._activeDocumentTracker.ActiveDocument; }
        }

        /// <summary>
        /// Gets a value indicating whether [zoom to fit is enabled] on the toller bar.
        /// </summary>
        public bool IsZoomToFitEnabled
        {
            get
            {
                var surface = this.Surface as ISurface;
                // Enabled only if the active document is a surface that holds at least one object;
                // an empty surface has nothing to fit to.
                return surface != null && surface.SurfaceObjects.FirstOrDefault() != null;
            }
        }

     #region PM 524

        /// <summary>
        /// Gets a value indicating whether is zoom to fit visible main view
        /// </summary>
        public bool IsZoomToFitVisible
        {
            get
            {
                // The zoom-to-fit button is shown in either of these two modes; its enabled state
                // is tracked separately by IsZoomToFitEnabled.
                return this._stateMachine.IsInMode(PMModeFunctions.FunctionThatEnablesZoomToFitButton) ||
                       this._stateMachine.IsInMode(PMModeFunctions.ServerOutOfDate);            
            }
        }

        /// <summary>
        /// Gets Diagnostic Text
        /// </summary>
        public string DiagnosticText
        {
            get
            {
                var loadedData = this._speakerTuningMediator.DiagnosticText;
                // An empty or null mediator text hides the label completely, so no bare prefix is
                // ever shown.
                return !string.IsNullOrEmpty(loadedData) ? string.Format("Loaded preset data: {0}", loadedData) : string.Empty;
            }
        }
        #endregion PM 524

        #region PM604
        /// <summary>
        /// Is Online mode
        /// </summary>
        public bool IsOnlineMode
        {
            get
            {
                return this._stateMachine.IsInMode(PMOnlineControl.AdvancedNodeDiscoverUtility);
            }
        }
        #endregion PM604
        #endregion Properties

        #region Methods

        /// <summary>
        /// Creates the zoom control for the active surface once the view is loaded.
        /// </summary>
        /// <param name="view">The loaded view.</param>
        protected override void OnViewLoaded(object view)
        {
            // The zoom control is built only once, from the surface that is active at load time;
            // later workspace changes raise Surface but do not rebuild it.
            if (this.Surface != null)
            {
                this.ZoomControl = this._vmFactory.Create(this.Surface as IZoomSupport);
                this.NotifyOfPropertyChange(() => this.ZoomControl);
            }

            base.OnViewLoaded(view);
            // This flag is set after the base load, so workspace messages that arrive earlier skip
            // the pane-visibility update and the resubscription.
            this._isViewLoaded = true;
        }

        /// <summary>
        /// Releases the zoom control and unsubscribes from node events.
        /// </summary>
        public void Dispose()
        {
            // ZoomControl is null if no surface existed at load time, and in that case nothing is
            // released.
            if (this.ZoomControl != null)
            {
                this._vmFactory.Release(this.ZoomControl);
            }

            // The node event source outlives this view model, so the handlers must be detached
            // here or they keep this instance alive.
            this.SubscribeOrUnsubscribeNodeEvents(subscribe: false);
        }

        /// <summary>
        /// Does the zoom to fit.
        /// </summary>
        public void DoZoomToFit()
        {
            var zoomSupport = this.Surface as IZoomSupport;
            if (zoomSupport != null)
            {
                zoomSupport.ZoomToFit();
            }
        }
        public void NotifyOfWireChange(ManualWireChangedMessage message)
        {
        }
        #endregion Methods

        #region IWindowViewModel Members

        public bool RulesEventActive { set { } }

        /// <summary>
        /// This windows Remote: used primarily by the document manager and the window governor
        /// </summary>
        public IWindowRemote Remote
        {
            get { return _remote; }
        }

        /// <summary>
        /// The Default location for a window to appear on the screen.
        /// </summary>
        public DockManagerSettings DefaultDisplaySettings
        {
            get
            {
                return new DockManagerSettings(
                    selectWhenShown: false,
                    initialLocation: Infragistics.Windows.DockManager.PaneLocation.DockedTop,
                    allowClose: false,
                    allowDocking: false,
                    allowFloating: false,
                    allowInDocumentHost: false);
            }
        }

        /// <summary>
        /// Order within a queue this window is placed id it is asked to goo to the InsertionQueue
        /// </summary>
        public DocumentOrderOptions DockOrder
        {
            get { return DocumentOrderOptions.FirstChance; }
        }
        public IVenueElementKey AssociatedElementKey
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region IDependency Members

        /// <summary>Gets a value indicating whether this view replaces views of the same order.</summary>
        public bool ReplacesViewsOfSameOrder
        {
            get { return false; }
        }
        #endregion

        #region IActivate Members

        public void Activate()
        {
        }

        public void Deactivate(bool close)
        {
        }

        #endregion

        #region IDefaultState Members

        public void RevertToDefault()
        {

        }
        #endregion

        #region IHandle<WorkspaceChangedMessage> Members

        /// <summary>Handles the specified message.</summary>
        /// <param name="message">The message signalling that the workspace has changed.</param>
        public void Handle(WorkspaceChangedMessage message)
        {
            this.NotifyOfPropertyChange(() => this.Surface);
            // The refresh is deferred to idle so it runs once the new workspace's surfaces are
            // populated.
            IdleMethodManager.Queue(this.NotifyZoomToFitButton);
            if (_isViewLoaded)
            {
                var surface = this.Surface as IControlNavigationVisibility;
                if (surface != null)
                {
                    surface.SetPaneVisibility(_windowGovernor, this);
                }

                // Detaching before attaching keeps each handler attached once, even though
                // delegate removal is ignored when nothing is attached.
                this.SubscribeOrUnsubscribeNodeEvents(subscribe: false);
                this.SubscribeOrUnsubscribeNodeEvents(subscribe: true);
            }
        }
        #endregion
        #region IHandleModeChanged<IModeChangedMessage> Members

        public void Handle(IModeChangedMessage message)
        {
            this.NotifyOfPropertyChange(() => this.IsZoomToFitVisible);
            this.NotifyOfPropertyChange(() => this.IsOnlineMode);
        }

        public void Handle(IModeEnteredMessage message)
        {
            
        }

        public void Handle(IModeLeftMessage message)
        {
            
        }
        #endregion

        #region IHandle<IActiveSurface> Members

        public void Handle(IActiveSurface message)
        {
            // Only changes to the surface collection affect whether there is anything to zoom to.
            if (message != null && message.IsSurfaceCollectionUpdated)
            {
                IdleMethodManager.Queue(this.NotifyZoomToFitButton);
            }
        }
        #endregion

        private void NotifyZoomToFitButton()
        {
            this.NotifyOfPropertyChange(() => this.IsZoomToFitEnabled);
        }

        private void OnElementAdded(IVenueItem item)
        {
            IdleMethodManager.Queue(this.NotifyZoomToFitButton);
        }

        private void OnElementRemoved(IVenueItem item)
        {
            IdleMethodManager.Queue(this.NotifyZoomToFitButton);
        }

        private void OnNodeCollectionRemoved(IVenueElementKey key)
        {
            IdleMethodManager.Queue(this.NotifyZoomToFitButton);
        }

        private void OnNodeCollectionAdded(IVenueElementKey key)
        {
            IdleMethodManager.Queue(this.NotifyZoomToFitButton);
        }

        /// <summary>
        /// Both branches must list the same four events, or handlers will be left behind or
        /// attached twice.
        /// </summary>
        private void SubscribeOrUnsubscribeNodeEvents(bool subscribe)
        {
            if (subscribe)
            {
                this._nodeEvents.ElementAdded += this.OnElementAdded;
                this._nodeEvents.ElementRemoved += this.OnElementRemoved;
                this._nodeEvents.NodeCollectionKeyAdded += this.OnNodeCollectionAdded;
                this._nodeEvents.NodeCollectionKeyRemoved += this.OnNodeCollectionRemoved;

            }
            else
            {
                this._nodeEvents.ElementAdded -= this.OnElementAdded;
                this._nodeEvents.ElementRemoved -= this.OnElementRemoved;
                this._nodeEvents.NodeCollectionKeyAdded -= this.OnNodeCollectionAdded;
                this._nodeEvents.NodeCollectionKeyRemoved -= this.OnNodeCollectionRemoved;
            }
        }

        /// <summary>
        /// Handles the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Handle(PMBandpassSelectionChangeEvent message)
        {
            // A bandpass selection change may change the mediator's loaded preset text, so the
            // label is re-read.
            this.NotifyOfPropertyChange(() => this.DiagnosticText);
        }
    }
}
