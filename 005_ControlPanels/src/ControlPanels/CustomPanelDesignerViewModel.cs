/*
 * Ties one custom-panel designer window to the shared ribbon. Each constructor records where the
 * panel comes from: a gallery handle, another designer to duplicate, a saved XML stream, or a new
 * panel of a given type. Initialize then asks the factory for the designer model and attaches to
 * it. Attaching wires up naming, activation, reaper and link events. Ribbon command methods pass
 * work to that model, and their Can* guards are refreshed through Caliburn.Micro property
 * notifications. Opening and closing run through the nested CreateAndDestroyViewModel command, so
 * the Caretaker can undo them. The model can be reaped and later rebuilt from _formId through the
 * Model property.
 */
namespace ControlPanels
{
    using AccessControl;
    using Caliburn.Micro;
    using TELTANEX.VALRIBEX.Components;
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Storage;
    using Foundation;
    using Foundation.Enumerations;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Panels;
    using Infragistics.Windows.Ribbon;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.Windows.Media.Imaging;
    using System.Xml.Linq;
    using Utilities;
    using Utilities.Extensions;
    
    /// <summary>
    /// Holds the ribbon logic for one designer panel. The composer binds the Can* properties and
    /// command methods by name. The event aggregator delivers session, mode and clipboard messages
    /// only after AttachModel has subscribed this instance.
    /// </summary>
    public class CustomPanelDesignerViewModel :  PropertyChangedBase, ICustomPanelDesignerViewModel, IClipboardCommands, IEdit, IDelete, IHaveSelectedItems, IGalleryHandle, INeedInitialize, IDisposable, IWindowRemote, IHaveCustomPanelType, IHandle<ISessionChangedMessage>, IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeftMessage>, IHandle<NotifyClipboardMessages>, IHandle
    {
        protected IRibbonComposer _composer;
        protected IControlPanelFactory _factory;
        protected IWindowGovernor _windowGovernor;
        protected IEnumToToolboxItemMap _enumMap;
        protected IRibbonSubItemNotifier _guardMethodChangedNotifier;
        protected ICcpNamingHelper _naming;
        protected IStateMachine _stateMachine;
        protected IEventAggregator _event;
        protected INodeEvents _nodeEvents;
        protected INodeAggregator _nodeAggregator;
        protected IGrimReaper _grimReaper;
        protected IExplorer _explorer;
        protected IHiQnetLinkServicePackage _hqLinkServicePackage;
        /// <summary>
        /// Set only by the stream constructor. GetPanelTypeFromStream reads it after rewinding, the
        /// factory reads it again in Initialize, and Dispose disposes it.
        /// </summary>
        protected Stream _panelStream;
        /// <summary>
        /// Designer to duplicate. Initialize uses it only when it is a
        /// CustomPanelDesignerViewModel, so it can read that instance's _formId.
        /// </summary>
        protected IGalleryHandle _handleCopy;
        protected CustomPanelTypes _panelType;
        /// <summary>
        /// Existing gallery entry to open. Initialize checks it first, so it wins over both
        /// _handleCopy and _panelStream.
        /// </summary>
        protected IGalleryHandle _galleryHandle;
        /// <summary>
        /// Null before Initialize succeeds, after ReapDoomedModel runs, or when the factory returns
        /// nothing. The Model property rebuilds it from _formId on demand.
        /// </summary>
        protected IDesignerPanel _viewModel;
        /// <summary>
        /// Key the factory uses for this panel. It outlives _viewModel, so UpdateModel can recreate
        /// a reaped model, and Dispose clears it.
        /// </summary>
        protected FormId _formId;
        /// <summary>
        /// Carries the gallery label. Changes made through it come back to
        /// GalleryLabelSyncValueChanged and are recorded in the naming helper's undo stack.
        /// </summary>
        protected IListeningUnitSync<string> _galleryLabelSycn;
        /// <summary>
        /// Backing field for CanSearch. It is kept in step with the venue device count by the node
        /// event handlers.
        /// </summary>
        private bool _canSearch;

        /// <summary>
        /// Indicates whether or not the current view model has been attached
        /// </summary>
        protected bool _modelIsAttached;

        /// <summary>
        /// Indicates whether or not we are midway through opening or closing the model
        /// </summary>
        protected bool _isOpeningOrClosingModel;

        //Exports/load 
        private ICustomPanelGallery _customPanelGallery;
        /// <summary>
        /// Informs us not to call release if we are not in the gallery
        /// </summary>
        private bool _viewModelOutForRent;
        /// <summary>
        /// Mode that Activate and _model_Activated switch the state machine into, so opening a
        /// designer always enters the designer display.
        /// </summary>
        private readonly System.Enum OUR_ASSOCIATED_MODE = AuxiliaryDisplay.CCPDesigner;
        /// <summary>
        /// Creates a new, empty panel of the given type. Initialize takes the
        /// CreateDesignerControlPanel(type) branch because no handle or stream is set.
        /// </summary>
        public CustomPanelDesignerViewModel(
                                                      IRibbonComposer composer, 
                                                      IControlPanelFactory controlPanel, 
                                                      IWindowGovernor windowGovernor, 
                                                      IEnumToToolboxItemMap enumMap,      
                                                      IRibbonSubItemNotifier subItemNotify,
                                                      ICcpNamingHelper naming,
                                                      IStateMachine stateMachine,
                                                      CustomPanelTypes panelType,
                                                      IEventAggregator eventAggregator,
                                                      INodeEvents nodeEvents,
                                                      INodeAggregator nodeAggregator,
                                                      IGrimReaper grimReaper,
                                                      IExplorer explorer,
                                                      ICustomPanelGallery customPanelGallery,
                                                      IHiQnetLinkServicePackage hqLinkServicePackage)
        {
            _panelType = panelType;

            ConstructorParamSet(composer, controlPanel, windowGovernor, enumMap, subItemNotify, naming, stateMachine, eventAggregator, nodeEvents, nodeAggregator, grimReaper, explorer, customPanelGallery, hqLinkServicePackage);
        }

        /// <summary>
        /// Opens an existing gallery entry. _galleryHandle must be assigned before
        /// ConstructorParamSet, because that call ends in Initialize, which tests it.
        /// </summary>
        public CustomPanelDesignerViewModel(IRibbonComposer composer,
                                                      IControlPanelFactory controlPanel,
                                                      IWindowGovernor windowGovernor,
                                                      IEnumToToolboxItemMap enumMap,
                                                      IRibbonSubItemNotifier subItemNotify,
                                                      ICcpNamingHelper naming,
                                                      IStateMachine stateMachine,
                                                      CustomPanelTypes panelType,
                                                      IGalleryHandle galleryHandle,
                                                      IEventAggregator eventAggregator,
                                                      INodeEvents nodeEvents,
                                                      INodeAggregator nodeAggregator,
                                                      IGrimReaper grimReaper,
                                                      IExplorer explorer,
                                                      ICustomPanelGallery customPanelGallery,
                                                      IHiQnetLinkServicePackage hqLinkServicePackage)
        {
            _panelType = panelType;
            _galleryHandle = galleryHandle;

            ConstructorParamSet(composer, controlPanel, windowGovernor, enumMap, subItemNotify, naming, stateMachine, eventAggregator, nodeEvents, nodeAggregator, grimReaper, explorer, customPanelGallery, hqLinkServicePackage);
        }

        /// <summary>
        /// Loads a panel from a saved stream. The panel type comes from the stream's XML rather
        /// than from a parameter.
        /// </summary>
        public CustomPanelDesignerViewModel(IRibbonComposer composer,
                                                      IControlPanelFactory controlPanel,
                                                      IWindowGovernor windowGovernor,
                                                      IEnumToToolboxItemMap enumMap,
                                                      IRibbonSubItemNotifier subItemNotify,
                                                      ICcpNamingHelper naming,
                                                      IStateMachine stateMachine,
                                                      Stream panelStream,
                                                      IEventAggregator eventAggregator,
                                                      INodeEvents nodeEvents,
                                                      INodeAggregator nodeAggregator,
                                                      IGrimReaper grimReaper,
                                                      IExplorer explorer,
                                                      ICustomPanelGallery customPanelGallery,
                                                      IHiQnetLinkServicePackage hqLinkServicePackage)
        {
            // Must be assigned before the next line, because GetPanelTypeFromStream reads this
            // field and ignores its argument.
            _panelStream = panelStream;
            CustomPanelTypes panelType = GetPanelTypeFromStream(_panelStream);

            ConstructorParamSet(composer, controlPanel, windowGovernor, enumMap, subItemNotify, naming, stateMachine, eventAggregator, nodeEvents, nodeAggregator, grimReaper, explorer, customPanelGallery, hqLinkServicePackage);
            // Stored only after ConstructorParamSet, so it is the field value and not the
            // PanelType setter. Initialize on this path builds from the stream and does not use
            // _panelType.
            _panelType = panelType;
        }

        /// <summary>
        /// Duplicates another designer. _panelType is not set here, so it keeps its default value
        /// unless PanelType is assigned later.
        /// </summary>
        public CustomPanelDesignerViewModel(IRibbonComposer composer,
                                                      IControlPanelFactory controlPanel,
                                                      IWindowGovernor windowGovernor,
                                                      IEnumToToolboxItemMap enumMap,
                                                      IRibbonSubItemNotifier subItemNotify,
                                                      ICcpNamingHelper naming,
                                                      IStateMachine stateMachine,
                                                      IGalleryHandle handleCopy,
                                                      IEventAggregator eventAggregator,
                                                      INodeEvents nodeEvents,
                                                      INodeAggregator nodeAggregator,
                                                      IGrimReaper grimReaper,
                                                      IExplorer explorer,
                                                      ICustomPanelGallery customPanelGallery,
                                                      IHiQnetLinkServicePackage hqLinkServicePackage)
        {
            _handleCopy = handleCopy;
            ConstructorParamSet(composer, controlPanel, windowGovernor, enumMap, subItemNotify, naming, stateMachine, eventAggregator, nodeEvents, nodeAggregator, grimReaper, explorer, customPanelGallery, hqLinkServicePackage);
        }

        /// <summary>
        /// Shared tail of every constructor. It stores the services, hooks node and state-machine
        /// events, seeds CanSearch and then calls Initialize. Whatever the calling constructor set
        /// beforehand decides which factory call Initialize makes.
        /// </summary>
        private void ConstructorParamSet(IRibbonComposer composer,
                                                      IControlPanelFactory controlPanel,
                                                      IWindowGovernor windowManager,
                                                      IEnumToToolboxItemMap enumMap,
                                                      IRibbonSubItemNotifier subItemNotify,
                                                      ICcpNamingHelper naming,
                                                      IStateMachine stateMachine,
                                                      IEventAggregator eventAggregator,
                                                      INodeEvents nodeEvents,
                                                      INodeAggregator nodeAggregator,
                                                      IGrimReaper grimReaper,
                                                      IExplorer explorer,
                                                      ICustomPanelGallery customPanelGallery,
                                                      IHiQnetLinkServicePackage hqLinkServicePackage)
        {
            _composer = composer;
            _factory = controlPanel;
            _windowGovernor = windowManager;
            _enumMap = enumMap;
            _guardMethodChangedNotifier = subItemNotify;
            _naming = naming;
            _stateMachine = stateMachine;
            _grimReaper = grimReaper;
            _explorer = explorer;
            _event = eventAggregator;
            _customPanelGallery = customPanelGallery;
            _hqLinkServicePackage = hqLinkServicePackage;
            _nodeEvents = nodeEvents;
            _nodeAggregator = nodeAggregator;

            // The label sync reports every value change to GalleryLabelSyncValueChanged, which
            // renames the window and records the change for undo.
            _galleryLabelSycn = new UnitSync<string>(new SyncSettings<string>
            {
                ValueChanged = GalleryLabelSyncValueChanged
            });
            // These handlers keep CanSearch and the New Link guard methods current as devices come
            // and go. Dispose removes both handlers.
            _nodeEvents.ElementAdded += NodeEventsElementAdded;
            _nodeEvents.ElementRemoved += NodeEventsElementRemoved;
            //Register that we are potentially running canalign commands
            _stateMachine.Subscribe(this, MainWorkflow.Design);
            // Subscribes for both main workflows, so this instance can react to Design and
            // OperateAndMonitor. Dispose unsubscribes both.
            _stateMachine.Subscribe(this, MainWorkflow.OperateAndMonitor);
            // Search is possible only when at least one venue device exists, for example a count
            // of 3 gives true and 0 gives false.
            CanSearch = _nodeAggregator.VenueDeviceCount > 0;
            Initialize();
        }

        /// <summary>
        /// A removal can only turn search off, and only when the count reaches 0; it never turns it
        /// back on.
        /// </summary>
        private void NodeEventsElementRemoved(IVenueItem item)
        {
            if (_nodeAggregator.VenueDeviceCount == 0)
                CanSearch = false;

            // Asks the ribbon to re-run the guard methods of the StateVariableLinkTypes submenu,
            // because the set of linkable devices may have changed.
            _guardMethodChangedNotifier.Notify(typeof(StateVariableLinkTypes));
        }
        
        /// <summary>
        /// Unlike removal, this recomputes CanSearch from the count every time.
        /// </summary>
        private void NodeEventsElementAdded(IVenueItem item)
        {
            CanSearch = _nodeAggregator.VenueDeviceCount > 0;
            _guardMethodChangedNotifier.Notify(typeof(StateVariableLinkTypes));
        }

        /// <summary>
        /// Picks the factory call in a fixed order: gallery handle, then copy of another designer,
        /// then a new panel by type, then the stream. Each branch fills _formId through its out
        /// parameter.
        /// </summary>
        public void Initialize()
        {
            if (_galleryHandle != null)
            {
                _viewModel =  _factory.CreateDeviceDesignerControlPanel(out _formId, _galleryHandle, _panelType);
            }
            else if (_handleCopy != null)
            {
                 // When the copy handle is not a CustomPanelDesignerViewModel, nothing is created,
                 // and both _viewModel and _formId stay null.
                 if (_handleCopy as CustomPanelDesignerViewModel is CustomPanelDesignerViewModel cpvm)
                     _viewModel = _factory.DuplicateDesignerPanel(cpvm._formId, out _formId);
            }
            else if (_panelStream == null)
            {
                _viewModel = _factory.CreateDesignerControlPanel(out _formId, _panelType);
            }
            else
            {
                _viewModel = _factory.CreateDesignerControlPanel(out _formId, _panelStream);
            }
            // With a model, it attaches and records a Create command with showOnCreate false, so
            // running it does not show a window, and undoing it destroys the model.
            if (_viewModel != null)
            {
                AttachModel();
                var command = new CreateAndDestroyViewModel(this, CreateAndDestroyViewModel.Direction.Create, false);
                Caretaker.Instance.ExecuteAdd(command);
            }
            else if (_formId != null)
            {
                _naming.Register(_formId, _galleryLabelSycn);
            }
        }

        /// <summary>
        /// Only a ControlPanelForm whose MenuForm is a CustomControlPanel is affected. Any other
        /// model leaves the flag untouched.
        /// </summary>
        private void UpdateDesignerMode(bool isInDesignMode)
        {
            if (_viewModel is ControlPanelForm form)
            {
                var customControlPanel = form.MenuForm as CustomControlPanel;
                if (customControlPanel != null)
                    customControlPanel.IsInDesignerMode = isInDesignMode;
            }
        }

        /// <summary>
        /// Both DisplayName and Label receive the prefixed text. For example, a label of "Lobby"
        /// becomes "Editing: Lobby". The undo stack is updated even when no model is attached.
        /// </summary>
        private void GalleryLabelSyncValueChanged(string oldvalue, string newValue, object tag)
        {
            string displayName = string.Format("Editing: {0}", newValue);
            if (_viewModel != null)
            {
                _viewModel.DisplayName = displayName;
                _viewModel.Label = displayName;
            }

            _naming.UpdateUndoStack(_galleryLabelSycn, oldvalue, newValue);
        }

        /// <summary>
        /// Preconditions are that no rental is outstanding and no model is attached yet. A second
        /// attach is logged and ignored, so events are never subscribed twice.
        /// </summary>
        private void AttachModel()
        {
            TelnetLog.Assert(!_viewModelOutForRent, "Someone called RentViewModel and hasn't returned their rental yet! RentViewModel should always be shortly followed by ReturnRentalViewModel!");
            if (_modelIsAttached)
            {
                TelnetLog.Fail("Model has already been attached.");
                return;
            }

            // Registers again on every attach, because UpdateModel can attach a freshly recreated
            // model for the same _formId.
            _naming.Register(_formId, _galleryLabelSycn);

            _viewModel.PossibleCommandsChanged += new EventHandler(PossibleCommandsChanged);

            _viewModel.Activated += _model_Activated;
            _viewModel.Deactivated += _model_Deactivated;
            // The reaper calls ReapDoomedModel for this model, and that undoes the event
            // subscriptions made in this method.
            _grimReaper.SubscribeForFuneralInvitation(_viewModel, ReapDoomedModel);
            // Gives the model a reference back to this ribbon logic, and the next line registers
            // this as its remote.
            _viewModel.InstanceWithMyRibbonLogic = this;
            _viewModel.SetRemote(this);
            _modelIsAttached = true;
            // From here on, session, mode and clipboard messages reach the Handle methods.
            // ReapDoomedModel unsubscribes again.
            _event.Subscribe(this);

            // Any link added, deleted or retyped, or any change to a link's attached items,
            // rebuilds the link submenus.
            _hqLinkServicePackage.HQLinkEventService.LinkAdded += HandleLinkChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkDeleted += HandleLinkChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkTypeChanged += HandleLinkChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkHiQnetThingsAttached += HandleLinkSVsChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkHiQnetThingsDetached += HandleLinkSVsChanged;
        }

        /// <summary>
        /// Rewinds the stream and parses it as XML with no resolver, so external references are not
        /// fetched. It then returns the first PanelType attribute found on a Panel element, in
        /// document order, that Enum.TryParse accepts. A missing attribute leaves the string empty,
        /// TryParse fails and the result is Basic. For example, PanelType="Basic" gives Basic, and
        /// no Panel elements at all also gives Basic.
        /// </summary>
        private CustomPanelTypes GetPanelTypeFromStream(Stream panelStream)
        {
            _panelStream.Seek(0, SeekOrigin.Begin);
            XElement xml = XElement.Load(new System.Xml.XmlTextReader(_panelStream) { XmlResolver = null });
            string panelType = string.Empty;
            if (xml != null)
            {
                // DescendantsAndSelf also matches when the root element itself is the Panel.
                var panels = (from el in xml.DescendantsAndSelf("Panel") select el);
                foreach (XElement panel in panels)
                {
                    XAttribute panelTypeAtt = panel.Attribute("PanelType");
                    if (panelTypeAtt != null)
                    {
                        panelType = panelTypeAtt.Value;
                        break;
                    }
                }
            }
            // Enum.TryParse also accepts numeric strings, so a numeric attribute yields that
            // number as the enum value.
            CustomPanelTypes returnType = 0;
            if (Enum.TryParse(panelType, out returnType))
                return returnType;

            return CustomPanelTypes.Basic;
        }

        /// <summary>
        /// Opens the designer window. The _isOpeningOrClosingModel flag drops nested calls made
        /// while a create or destroy is already running.
        /// </summary>
        public void Activate(bool undoable)
        {
            if (_isOpeningOrClosingModel)
                return;

            _isOpeningOrClosingModel = true;

            // When undoable, the Caretaker is set to auto-composite for the mode change and the
            // Create command. The finally block resets it even if a step throws.
            if (undoable)
                Caretaker.Instance.IsAutoCompositing = true;

            try
            {         
                // The mode switch happens only for undoable opens, and only if the state machine
                // is not already in designer mode.
                if (undoable && !_stateMachine.IsInMode(OUR_ASSOCIATED_MODE))
                {
                    _stateMachine.ChangeMode(OUR_ASSOCIATED_MODE);
                }

                // showOnCreate is true, so executing the command shows the window. The command is
                // pushed to the Caretaker only when undoable, but it runs either way.
                var command = new CreateAndDestroyViewModel(this, CreateAndDestroyViewModel.Direction.Create, true);
                if (undoable)
                    Caretaker.Instance.Add(command);
                command.Execute();
            }
            finally
            {
                // Runs even on failure, so the link submenus reflect whatever model exists
                // afterward.
                DetermineLinkMenuItems();
                _isOpeningOrClosingModel = false;
                if(undoable)
                {
                    Caretaker.Instance.IsAutoCompositing = false;
                }
                
            }
        }

        /// <summary>
        /// Closes the window but keeps the panel in the factory. UndoableDispose is the variant
        /// that also releases it.
        /// </summary>
        public void Deactivate(bool undoable)
        {
            UndoableClose(undoable, false);
        }

        /// <summary>
        /// Closes the designer and records the close as a Destroy command. With
        /// deleteUnderlyingData, the factory entry is also released.
        /// </summary>
        private void UndoableClose(bool undoable, bool deleteUnderlyingData)
        {
            if (_isOpeningOrClosingModel)
                return;

            _isOpeningOrClosingModel = true;
            // Decides whether undo should reopen a window. If the model is null or the window
            // governor cannot find it, the window counts as already closed.
            bool modelWasClosed = _viewModel == null || _windowGovernor.Find(_viewModel, null) == null; //It has been closed if we can't find it in the window governer

            try
            {
                // The last argument drives Unexecute. An open window gives true, so undo recreates
                // and shows it, while an already closed one is only recreated.
                var command = new CreateAndDestroyViewModel(this, CreateAndDestroyViewModel.Direction.Destroy, !modelWasClosed);
                if (deleteUnderlyingData)
                {
                    // Auto-compositing is used only on the delete path, so the Destroy command and
                    // the factory release are grouped in the Caretaker.
                    if (undoable)
                        Caretaker.Instance.IsAutoCompositing = true;
          
                    try
                    {
                        if(undoable)
                            Caretaker.Instance.Add(command);
                        command.Execute();
                        // Releases the panel by id after the model is destroyed, passing along
                        // whether this step is undoable.
                        _factory.ReleaseControlPanel(_formId, undoable);
                        
                    }
                    finally
                    {
                        if(undoable)
                            Caretaker.Instance.IsAutoCompositing = false;
                    }
                }
                else
                {
                    //Add ourselves to the closed cpvm stack so we can be undone
                    if (undoable)
                        Caretaker.Instance.Add(command);
                    // The plain close still runs the Destroy command when not undoable; it just is
                    // not recorded.
                    command.Execute();
                }
            }
            finally
            {
                _isOpeningOrClosingModel = false;
            }
        }

        /// <summary>
        /// Always undoable and always deletes, so it both closes the window and releases the
        /// factory's panel.
        /// </summary>
        public void UndoableDispose()
        {
            UndoableClose(true, true);
        }

        /// <summary>
        /// Callback registered in AttachModel. For this instance's own model, it reverses every
        /// subscription AttachModel made, deactivates the model with close set, and clears
        /// _viewModel, so Model recreates it on next use. Any other model is only deactivated, if
        /// it supports IDeactivate.
        /// </summary>
        private void ReapDoomedModel(object model)
        {
            TelnetLog.Assert(!_viewModelOutForRent, "Someone called RentViewModel and hasn't returned their rental yet! RentViewModel should always be shortly followed by ReturnRentalViewModel!");
            if (model == _viewModel)
            {
                // Removal with a new delegate works because delegates compare by target and
                // method, not by instance.
                _viewModel.PossibleCommandsChanged -= new EventHandler(PossibleCommandsChanged);
                _viewModel.Deactivate(true);
                _viewModel.Activated -= _model_Activated;
                _viewModel.Deactivated -= _model_Deactivated;
                // _modelIsAttached is cleared together with _viewModel, so a later AttachModel is
                // accepted.
                _viewModel = null;
                _modelIsAttached = false;
                _event.Unsubscribe(this);
                _hqLinkServicePackage.HQLinkEventService.LinkAdded -= HandleLinkChanged;
                _hqLinkServicePackage.HQLinkEventService.LinkDeleted -= HandleLinkChanged;
                _hqLinkServicePackage.HQLinkEventService.LinkTypeChanged -= HandleLinkChanged;
                _hqLinkServicePackage.HQLinkEventService.LinkHiQnetThingsAttached -= HandleLinkSVsChanged;
                _hqLinkServicePackage.HQLinkEventService.LinkHiQnetThingsDetached -= HandleLinkSVsChanged;
            }
            else
            {
                var deactivator = model as IDeactivate;
                if (deactivator != null)
                    deactivator.Deactivate(true);
            }
        }

        /// <summary>
        /// Only a real close matters. It removes this from the Design tab and closes the explorer
        /// if it is open.
        /// </summary>
        private void _model_Deactivated(object sender, DeactivationEventArgs e)
        {
            if (e.WasClosed)
            {
                _composer.Release(RibbonTabs.Design, this);
                SysExplorer.CloseIfOpen();

                // A close started by the user, rather than by Activate, UndoableClose or the
                // command, is recorded here so undo can reopen and show the window. Closes from
                // those paths already record their own command.
                if (!_isOpeningOrClosingModel)
                {
                    var command = new CreateAndDestroyViewModel(this, CreateAndDestroyViewModel.Direction.Destroy, true);
                    Caretaker.Instance.Add(command);
                }

                UpdateDesignerMode(false);
            }
        }

        /// <summary>
        /// Runs whenever the panel window gains focus. This panel becomes the visible designer,
        /// claims the Design tab and forces designer mode. The link guards and submenus are
        /// refreshed because they depend on the now-visible panel.
        /// </summary>
        private void _model_Activated(object sender, ActivationEventArgs e)
        {
            _viewModel.IsCCPDesignerVisible = true;
            SetOtherCCPDesignerVisibiltyToFalse();
            _composer.Add(RibbonTabs.Design, this);

            //We must change to design mode when we open panels
            _stateMachine.ChangeMode(OUR_ASSOCIATED_MODE);

            NotifyOfPropertyChange(() => CanCreateNewParameterLink);
            NotifyOfPropertyChange(() => CanAddToFloatingLink);

            DetermineLinkMenuItems();

            UpdateDesignerMode(true);
        }

        /// <summary>
        /// Hides the designer flag of other panels whose Remote is a gallery handle. Panels are
        /// compared by Label, so one with the same label as this panel keeps its flag.
        /// </summary>
        private void SetOtherCCPDesignerVisibiltyToFalse()
        {
            var customPanelViewModels = _windowGovernor.FindAllWindowViewModels(vm =>
            {
                IGalleryHandle galleryHandle = vm.Remote as IGalleryHandle;
                return (galleryHandle != null);
            });
            foreach (IDesignerPanel designerPanel in customPanelViewModels.OfType<IDesignerPanel>())
            {
                if (designerPanel != null)
                {
                    if (!designerPanel.Label.Equals(_viewModel.Label))
                        designerPanel.IsCCPDesignerVisible = false;
                }
            }
        }

        /// <summary>
        /// Commands that need CanAlignMultiple in CanAlign. AlignToGrid and the two Center options
        /// use the plain CanAlign check.
        /// </summary>
        private static readonly HashSet<LayoutMenuOptions> commandsRequiringCanAlignMultiple = 
            new HashSet<LayoutMenuOptions>() 
            {
                LayoutMenuOptions.AlignLefts, 
                LayoutMenuOptions.AlignHorizontalCenters, 
                LayoutMenuOptions.AlignRights, 
                LayoutMenuOptions.AlignTops, 
                LayoutMenuOptions.AlignBottoms, 
                LayoutMenuOptions.AlignVerticalCenters 
            };

        /// <summary>
        /// Raised by the model when its available commands change. Refresh raises change
        /// notifications for every property, and the Notify calls make the ribbon re-run guard
        /// methods of the submenus keyed by these enum types.
        /// </summary>
        private void PossibleCommandsChanged(object sender, EventArgs e)
        {
            Refresh();
            _guardMethodChangedNotifier.Notify(typeof(LayoutMenuOptions));
            _guardMethodChangedNotifier.Notify(typeof(Duplicate));
            _guardMethodChangedNotifier.Notify(typeof(Readdress));
            //Because this is a single instance view model by default (all designers share same rental ribbon)
            //I don't know which screen we are currently on so I have to refresh the link menu items each time
            //One of my model's possibilities changes.
            DetermineLinkMenuItems();
        }

        /// <summary>
        /// Basic panels allow every control. Other panel types allow only the eight cases listed.
        /// For example, FaderHorizontal returns false for a non-Basic panel.
        /// </summary>
        public bool CanNewBasicControl(DropableControls type)
        {
            if (PanelType == CustomPanelTypes.Basic)
                return true;

            switch (type)
            {
                case DropableControls.ButtonMomentary:
                case DropableControls.ButtonOnOff:
                case DropableControls.FaderVertical:
                case DropableControls.LedColor:
                case DropableControls.MeterFast:
                case DropableControls.Textbox:
                case DropableControls.TextLabel:
                case DropableControls.ComboBox:
                    return true;
            }

            return false;
        }

        [RibbonComposition("Controls", RibbonTabs.Design, RibbonGroups.Controls, 0, ToolType.Menu, RibbonToolSizingMode.ImageAndTextLarge, "Controls",
            DropableControls.Button, DropableControls.ButtonLatching, DropableControls.ButtonMomentary, DropableControls.ButtonMultiState, DropableControls.ButtonOnOff, DropableControls.ButtonRadio, DropableControls.ButtonSystemOnOff, DropableControls.FaderHorizontal, DropableControls.FaderMultiParameter, DropableControls.FaderTickMarker, DropableControls.FaderVertical, DropableControls.LedColor, DropableControls.LedImage, DropableControls.LedPresetTrigger, DropableControls.LedSystemIndicator, DropableControls.MeterFast, DropableControls.MeterGradient, DropableControls.MeterSegmented, DropableControls.MeterSegmentedAdvanced, DropableControls.MeterSegmentedDial, DropableControls.PanelLink, DropableControls.PanelPresetBar, DropableControls.RegionControl, DropableControls.RegionLed, DropableControls.RotaryKnob, DropableControls.RotaryEncoder, DropableControls.TextNote, DropableControls.Textbox, DropableControls.TextDisplay, DropableControls.TextLabel, DropableControls.CheckBox, DropableControls.ComboBox, DropableControls.ListBox, DropableControls.Spinner)]
        public void NewBasicControl(DropableControls type)
        {
            // The menu entry's enum value picks the toolbox item inserted into the panel.
            AddControl(type);
        }

        private void AddControl(DropableControls type)
        {
            // Maps the ribbon enum to a toolbox item and hands it to the model for insertion.
            _viewModel.AcceptControlForInsertion(_enumMap.GetToolboxItem(type));
        }

        public bool CanNewImage(DropableControls type)
        {
            // Asks the filtering helper whether this toolbox item type may be placed in the
            // model's host, with no outer control given.
            var toolboxItem = _enumMap.GetToolboxItem(type);

            //Yes it would be nice if we could pass in the outer control and selection but since this call does not come from a control handler we can omit that...
            var result = ControlFilteringHelper.IsControlAllowedInThisContext(toolboxItem.TypeName,
                _viewModel.Host, null);
            return result.Success;
        }

        [RibbonComposition("Images", RibbonTabs.Design, RibbonGroups.Controls, 2, ToolType.Menu, RibbonToolSizingMode.ImageAndTextLarge, "Images",
            DropableControls.Image, DropableControls.StraightLine, DropableControls.CurvedLine, DropableControls.Rectangle, DropableControls.Ellipse)]
        public void NewImage(DropableControls type)
        {
            AddControl(type);
        }

        public bool CanNewAdvancedControl(DropableControls type)
        {
            // The control type is ignored here: advanced controls are offered only on Basic
            // panels.
            return PanelType == CustomPanelTypes.Basic;
        }

        [RibbonComposition("Advanced", RibbonTabs.Design, RibbonGroups.Controls, 4, ToolType.Menu, RibbonToolSizingMode.ImageAndTextLarge, "Advanced",
            DropableControls.Panel, DropableControls.TabPanel, DropableControls.DeviceFrame, DropableControls.GraphFreqGain,
            DropableControls.GraphDynamicProcessor, DropableControls.SelectorPanel, DropableControls.WidgetPanel)]
        public void NewAdvancedControl(DropableControls type)
        {
            AddControl(type);
        }

        public bool CanGroup
        {
            get
            {
                // False with no model, so the ribbon button is disabled while the model is reaped.
                return _viewModel != null && _viewModel.CanGroupControls();
            }
        }

        /// <summary>
        /// Re-checks the guard before grouping, then refreshes both grouping guards, because
        /// grouping changes what can be ungrouped.
        /// </summary>
        public void Group()
        {
            if (_viewModel.CanGroupControls())
            {
                _viewModel.GroupCommand();
                UpdateGroupControls();
            }
        }

        public bool CanUngroup
        {
            get
            {
                return _viewModel != null && _viewModel.CanUngroupControls();
            }
        }
        /// <summary>
        /// Mirror of Group, and it refreshes the same two guards.
        /// </summary>
        public void Ungroup()
        {
            if (_viewModel.CanUngroupControls())
            {
                _viewModel.UngroupCommand();
                UpdateGroupControls();
            }
        }

        #region CommandMethods

        /// <summary>
        /// Enables the Duplicate menu if either kind is possible. Each kind is checked again in
        /// DuplicateControl.
        /// </summary>
        public bool CanDuplicateControl
        {
            get
            {
                if (_viewModel == null)
                    return false;

                return _viewModel.CanDuplicate() || _viewModel.CanDuplicateSpecial();
            }
        }

        /// <summary>
        /// Each case checks its own guard, so choosing a kind that is not allowed does nothing.
        /// Unknown values return without action.
        /// </summary>
        public void DuplicateControl(Duplicate type)
        {
            switch (type)
            {
                case Duplicate.Duplicate:
                    if (_viewModel.CanDuplicate())
                        _viewModel.DuplicateCommand();
                    break;
                case Duplicate.DuplicateSpecial:
                    if (_viewModel.CanDuplicateSpecial())
                        _viewModel.DuplicateSpecialCommand();
                    break;
                default:
                    return;
            }
        }

        public bool CanCut
        {
            get
            {
                return _viewModel.CanCut;
            }
        }

        /// <summary>
        /// Like the other command methods, this re-checks the model's guard before acting, so a
        /// call based on stale ribbon state does nothing.
        /// </summary>
        public void Cut()
        {
            if (_viewModel.CanCut)
                _viewModel.Cut();
        }

        public bool CanCopy
        {
            get
            {
                return _viewModel.CanCopy;
            }
        }

        public void Copy()
        {
            if (_viewModel.CanCopy)
                _viewModel.Copy();
        }

        public bool CanPaste
        {
            get
            {
                return _viewModel.CanPaste;
            }
        }

        public void Paste()
        {
            if (_viewModel.CanPaste)
                _viewModel.Paste();
        }

        /// <summary>
        /// Copy and paste of visuals use method guards on the model rather than the properties that
        /// plain cut, copy and paste use.
        /// </summary>
        public bool CanCopyVisual
        {
            get
            {
                if (_viewModel == null)
                    return false;

                return _viewModel.CanCopyVisual();
            }
        }

        public void CopyVisual()
        {
            if (_viewModel.CanCopyVisual())
                _viewModel.CopyVisual();
        }

        public bool CanPasteVisual
        {
            get
            {
                if (_viewModel == null)
                    return false;

                return _viewModel.CanPasteVisual();
            }
        }

        public void PasteVisual()
        {
            if (_viewModel.CanPasteVisual())
                _viewModel.PasteVisual();
        }

        public bool CanDelete
        {
            get
            {
                return _viewModel != null && _viewModel.CanDelete;
            }
        }

        public void Delete()
        {
            if (_viewModel.CanDelete)
                _viewModel.Delete();
        }

        /// <summary>
        /// Does nothing with no model, matching CanSelectAll.
        /// </summary>
        public void SelectAll()
        {
            if (_viewModel != null)
                _viewModel.SelectAll();
        }

        public bool CanSelectAll
        {
            get
            {
                return _viewModel != null && _viewModel.CanSelectAll;
            }
        }

        /// <summary>
        /// Chooses the guard by option. AlignLefts, for example, needs CanAlignMultiple, while
        /// AlignToGrid or CenterVertically needs only CanAlign.
        /// </summary>
        public bool CanAlign(LayoutMenuOptions align)
        {
            if (_viewModel == null)
                return false;

            if (commandsRequiringCanAlignMultiple.Contains(align)) //CanAlignMultiple includes both AlignXXX and SizeSimilar functions
                return _viewModel.CanAlignMultiple();

            return _viewModel.CanAlign();
        }

        /// <summary>
        /// CanAlign is required before any option. AlignToGrid and the two Center options then run
        /// directly, and the multi-control options listed with a CanAlignMultiple check run only
        /// when it passes. Unknown values return.
        /// </summary>
        public void Align(LayoutMenuOptions align)
        {
            if (!_viewModel.CanAlign())
                return;

            switch (align)
            {
                case LayoutMenuOptions.AlignToGrid:
                    _viewModel.AlignToGridCommand();
                    break;
                case LayoutMenuOptions.AlignLefts:
                    if (_viewModel.CanAlignMultiple())
                        _viewModel.AlignLeftCommand();
                    break;
                case LayoutMenuOptions.AlignHorizontalCenters:
                    if (_viewModel.CanAlignMultiple())
                        _viewModel.AlignHorizontalCenterCommand();
                    break;
                case LayoutMenuOptions.AlignRights:
                    if (_viewModel.CanAlignMultiple())
                        _viewModel.AlignRightCommand();
                    break;
                case LayoutMenuOptions.AlignTops:
                    if (_viewModel.CanAlignMultiple())
                        _viewModel.AlignTopCommand();
                    break;
                case LayoutMenuOptions.AlignVerticalCenters:
                    _viewModel.AlignVerticalCenterCommand();
                    break;
                case LayoutMenuOptions.AlignBottoms:
                    if (_viewModel.CanAlignMultiple())
                        _viewModel.AlignBottomCommand();
                    break;
                case LayoutMenuOptions.CenterHorizontally:
                    _viewModel.CenterHorizontallyCommand();
                    break;
                case LayoutMenuOptions.CenterVertically:
                    _viewModel.CenterVerticallyCommand();
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// A single guard covers every sizing option in the menu.
        /// </summary>
        public bool CanSize
        {
            get
            {
                if (_viewModel == null)
                    return false;

                return _viewModel.CanSize();
            }
        }

        /// <summary>
        /// Every option needs only CanSize. MakeSameSize maps to the model's uniform sizing
        /// command.
        /// </summary>
        public void Size(LayoutMenuOptions size)
        {
            if (!_viewModel.CanSize())
                return;

            switch (size)
            {
                case LayoutMenuOptions.SizeToGrid:
                    _viewModel.SizeToGridCommand();
                    break;
                case LayoutMenuOptions.MakeSameWidth:
                    _viewModel.MakeSameWidthCommand();
                    break;
                case LayoutMenuOptions.MakeSameHeight:
                    _viewModel.MakeSameHeightCommand();
                    break;
                case LayoutMenuOptions.MakeSameSize:
                    _viewModel.MakeSameUniformCommand();
                    break;
                default:
                    return;
            }
        }

        public bool CanSpace
        {
            get
            {
                if (_viewModel == null)
                    return false;

                return _viewModel.CanSpace();
            }
        }

        /// <summary>
        /// Every option needs only CanSpace. The Remove options map to the model's Concatenate
        /// commands for that axis.
        /// </summary>
        public void Space(LayoutMenuOptions space)
        {
            if (!_viewModel.CanSpace())
                return;

            switch (space)
            {
                case LayoutMenuOptions.MakeHorizontalSpacingEqual:
                    _viewModel.MakeHorizontalSpacingEqualCommand();
                    break;
                case LayoutMenuOptions.IncreaseHorizontalSpacing:
                    _viewModel.IncreaseHorizontalSpacingCommand();
                    break;
                case LayoutMenuOptions.DecreaseHorizontalSpacing:
                    _viewModel.DecreaseHorizontalSpacingCommand();
                    break;
                case LayoutMenuOptions.RemoveHorizontalSpacing:
                    _viewModel.ConcatenateHorizontalSpacingCommand();
                    break;
                case LayoutMenuOptions.MakeVerticalSpacingEqual:
                    _viewModel.MakeVerticalSpacingEqualCommand();
                    break;
                case LayoutMenuOptions.IncreaseVerticalSpacing:
                    _viewModel.IncreaseVerticalSpacingCommand();
                    break;
                case LayoutMenuOptions.DecreaseVerticalSpacing:
                    _viewModel.DecreaseVerticalSpacingCommand();
                    break;
                case LayoutMenuOptions.RemoveVerticalSpacing:
                    _viewModel.ConcatenateVerticalSpacingCommand();
                    break;
                default:
                    return;
            }
        }

        public bool CanOrder
        {
            get
            {
                if (_viewModel == null)
                    return false;

                return _viewModel.CanOrder();
            }
        }

        /// <summary>
        /// Only BringToFront and SendToBack are handled. Other options return without action.
        /// </summary>
        public void Order(LayoutMenuOptions order)
        {
            if (!_viewModel.CanOrder())
                return;

            switch (order)
            {
                case LayoutMenuOptions.BringToFront:
                    _viewModel.BringToFrontCommand();
                    break;
                case LayoutMenuOptions.SendToBack:
                    _viewModel.SendToBackCommand();
                    break;
                default:
                    return;
            }
        }

        public bool CanEdit
        {
            get
            {
                if (_viewModel == null)
                    return false;

                return _viewModel.CanEditParameters();
            }
        }

        /// <summary>
        /// Edits the parameters of the current selection, if the model allows it.
        /// </summary>
        public void Edit()
        {
            if (_viewModel.CanEditParameters())
                _viewModel.EditParametersCommand();
        }

        public bool CanRemove
        {
            get
            {
                if (_viewModel == null)
                    return false;

                return _viewModel.CanRemoveParameters();
            }
        }

        /// <summary>
        /// Removes parameters from the selection, if the model allows it.
        /// </summary>
        public void Remove()
        {
            if (_viewModel.CanRemoveParameters())
                _viewModel.RemoveParametersCommand();
        }

        /// <summary>
        /// The setter raises a notification on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool CanSearch
        {
            get { return _canSearch; }
            set
            {
                _canSearch = value;
                NotifyOfPropertyChange(() => CanSearch);
            }
        }

        /// <summary>
        /// Does nothing when there is no explorer instance. Otherwise it initializes the explorer,
        /// shows it in a window wrapper if hidden, and brings it forward.
        /// </summary>
        public void Search()
        {
            var explorer = SysExplorer.Instance;
            if (explorer != null)
            {
                explorer.Initialize();
                if (!explorer.Visible)
                    explorer.Show(new WindowWrapper());
                explorer.Activate();
            }
        }

        public bool CanReaddressControls
        {
            get
            {
                if (_viewModel == null)
                    return false;

                return _viewModel.CanReaddressControls();
            }
        }

        /// <summary>
        /// AllControls passes false and SelectedControls passes true to RunReaddress. Other values
        /// return without action.
        /// </summary>
        public void ReaddressControls(Readdress type)
        {
            if (!_viewModel.CanReaddressControls())
                return;

            switch (type)
            {
                case Readdress.AllControls:
                    _viewModel.RunReaddress(false);
                    break;
                case Readdress.SelectedControls:
                    _viewModel.RunReaddress(true);
                    break;
                default:
                    return;
            }
        }


        #endregion //CommandMethods

        #region Export / Load

        public void Launch()
        {
            // The factory must also implement ISimpleFormHost, or this cast throws
            // InvalidCastException.
            ISimpleFormHost host = (ISimpleFormHost)_factory;
            host.DisplayCustomPanelFromSaWindowManager(FormID, false);
        }

        [RibbonComposition("Export", RibbonTabs.Design, RibbonGroups.ControlPanels, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Export")]
        public void Export()
        {
            // Exports the gallery panel identified by this designer's FormID.
            _customPanelGallery.ExportPanel(FormID);
        }


        /// <summary>
        /// With no session, export is allowed. Otherwise the current user's modify right for this
        /// panel, keyed by FormID as a string, decides. Handle(ISessionChangedMessage) re-raises
        /// this guard.
        /// </summary>
        public bool CanExport
        {
            get
            {
                var currentSession = AccessControlManager.CurrentSession;
                return (currentSession == null || currentSession.CurrentUser.CustomPanel.GetCustomPanelModify(FormID.ToString()));
            }
        }

        #endregion //Export/Load

        #region Create New Links

        /// <summary>
        /// The clicked menu item's string form must name a StateVariableLinkTypes value, or be a
        /// number, or Enum.Parse throws. The new link is built from the current selection, and the
        /// submenus are then rebuilt to match.
        /// </summary>
        public void CreateNewParameterLink(object selection)
        {
            StateVariableLinkTypes linkType = (StateVariableLinkTypes)Enum.Parse(typeof(StateVariableLinkTypes), selection.ToString());

            var selectedSVs = GetSelectedSVs();

            LinkCreationHelper.CreateNewLink(linkType, _hqLinkServicePackage.HQLinkManager, null, selectedSVs);

            DetermineLinkMenuItems();
        }

        /// <summary>
        /// Operate-and-monitor mode makes link creation and adding to links read-only.
        /// </summary>
        public bool IsReadonly
        {
            get
            {
                return _stateMachine.IsInMode(MainWorkflow.OperateAndMonitor);
            }
        }

        /// <summary>
        /// Needs write access and at least one venue device that reports a linking virtual device.
        /// The mode handlers re-raise this guard.
        /// </summary>
        public bool CanCreateNewParameterLink
        {
            get
            {
                return !IsReadonly && AtleastOneRALRAREXDeviceWithLinkingVDExists();
            }
        }

        private List<IDeviceStateVariable> GetSelectedSVs()
        {
            List<IDeviceStateVariable> svList = new List<IDeviceStateVariable>();
            // With no model, the result is an empty list rather than null. Only TeltaNexSVControl
            // selections contribute parameters.
            if(_viewModel!=null)
                _viewModel.GetSelection().OfType<TeltaNexSVControl>().Apply(svc =>
                    svList.AddRange(svc.StateVariableItems.Select(svi => svi.SV)));

            return svList;
        }

        /// <summary>
        /// Builds the New Link submenu from the selection, starting from a header entry and four
        /// link types. If the basic criteria fail, or the selection's range check fails, the
        /// submenu is emptied. Otherwise IntPush is dropped when any item is binary or a string,
        /// and both Bool types are dropped unless all items are binary. For example, two binary
        /// items give the header, IntContinuous, BoolContinuous and BoolPush. One non-binary
        /// integer item gives the header, IntContinuous and IntPush.
        /// </summary>
        private void DetermineNewLinkMenuItems()
        {
            List<object> newLinkMenuItems = new List<object>(){DummySubItem.NewLink,
                                    StateVariableLinkTypes.IntContinuous,
                                    StateVariableLinkTypes.IntPush,
                                    StateVariableLinkTypes.BoolContinuous, 
                                    StateVariableLinkTypes.BoolPush
            };

            var selection = GetSelectedSVs();

            if (LinkItemHelpers.PassesBasicStateVariableLinkingCriteria(selection, _hqLinkServicePackage.HQLinkManager, AtleastOneContrioServerExists()))
            {
                // An empty selection that passes the basic criteria keeps all five entries.
                if (selection.Count > 0)
                {
                    //Check to ensure that the min and max don't cross 0
                    var rangeOk = LinkItemHelpers.CheckParameterRange(selection[0], selection, AtleastOneContrioServerExists());
                    if (rangeOk)
                    {
                        var setAreBinary = LinkItemHelpers.AreBinaryStateVariables(selection.ToList());
                        var stringParameterSelected = LinkItemHelpers.ContainsStringStateVariables(selection.ToList());
                        if (LinkItemHelpers.AnyBinaryStateVariables(selection.ToList()) || stringParameterSelected)
                            newLinkMenuItems.Remove(StateVariableLinkTypes.IntPush);

                        if (!setAreBinary)
                        {
                            newLinkMenuItems.Remove(StateVariableLinkTypes.BoolContinuous);
                            newLinkMenuItems.Remove(StateVariableLinkTypes.BoolPush);
                        }
                    }
                    else
                        newLinkMenuItems = new List<object>();
                }
            }
            else
                newLinkMenuItems = new List<object>();

            // Replaces the submenu in place. Clicks on its items go to CreateNewParameterLink.
            _composer.ReplaceMenuItems(newLinkMenuItems, CreateNewParameterLink, RibbonGroups.NewLink, "New Link");
        }

        /// <summary>
        /// The ribbon is shared, so only the panel currently flagged as the visible designer may
        /// rebuild the link submenus. Calls from other instances do nothing.
        /// </summary>
        private void DetermineLinkMenuItems()
        {
            if (_viewModel != null && _viewModel.IsCCPDesignerVisible)
            {
                DetermineNewLinkMenuItems();
                DetermineAddToLinkMenuItems();
            }
        }

        /// <summary>
        /// Only a LinkItemWrapper built by DetermineAddToLinkMenuItems is accepted. The selection
        /// is attached to that link by its key, and nothing happens with no selection or no link.
        /// </summary>
        public void AddToLink(object linkObject)
        {
            var linkItemWrapper = linkObject as LinkItemWrapper;
            if (linkItemWrapper == null)
            {
                TelnetLog.Fail("Wrong item type passed into add to link");
                return;
            }

            if (GetSelectedSVs() != null && GetSelectedSVs().Count() > 0)
            {
                if (linkItemWrapper.Link != null)
                {
                    var selection = GetSelectedSVs().ToList();
                    _hqLinkServicePackage.HQLinkManager.AttachHQThingsToLink(linkItemWrapper.Link.Key, selection);
                    DetermineLinkMenuItems();
                }
            }
        }

        /// <summary>
        /// Turns off the ability to add to a floating link while the system is read only.
        /// </summary>
        public bool CanAddToFloatingLink
        {
            get
            {
                return !IsReadonly;
            }
        }

        /// <summary>
        /// Builds the Add To Link submenu with one entry per link compatible with the current
        /// selection, or an empty list when the basic criteria fail, which clears the submenu.
        /// </summary>
        private void DetermineAddToLinkMenuItems()
        {
            var addToLinkMenuItems = new List<object>();

            var selection = GetSelectedSVs();

            if (LinkItemHelpers.PassesBasicStateVariableLinkingCriteria(selection, _hqLinkServicePackage.HQLinkManager, AtleastOneContrioServerExists()))
            {
                var compatibleLinks = _hqLinkServicePackage.HQLinkManager.FindCompatibleLinksForHQThings(GetSelectedSVs().ToList());
                foreach (var link in compatibleLinks)
                {
                    var iconPath = string.Empty;
                    // The link's type is converted to the enum so its IconAttribute can supply the
                    // image. When that fails, the path stays empty and the entry is still added.
                    var linkTypeNullable = link.LinkControl.LinkType.TryConvertToEnum<StateVariableLinkTypes>();
                    if (linkTypeNullable != null)
                    {
                        var iconAttribute = General.GetEnumAttribute<IconAttribute>(linkTypeNullable.Value);
                        if (iconAttribute != null)
                            iconPath = iconAttribute.IconPath;
                        else
                            TelnetLog.Fail("Could not find an icon for the given link type");
                    }
                    else
                        TelnetLog.Fail("Unhandled link type");

                    addToLinkMenuItems.Add(new LinkItemWrapper()
                        {
                            Link = link,
                            Name = HiQnetThingLabelBuilder.GetLabel(link, false, false),
                            Icon = new Image()
                            {
                                Source = new BitmapImage(new Uri(iconPath, UriKind.RelativeOrAbsolute))
                            }
                        });
                }
            }
            // Clicks on these entries go to AddToLink with the wrapper as argument.
            _composer.ReplaceMenuItems(addToLinkMenuItems, AddToLink, RibbonGroups.NewLink, "Add To Link");
        }
        #endregion //Create New Links

        //One of the XAML triggers won't work without this
        public IEnumerable<object> GetSelection()
        {
            // Goes through Model, so it may recreate a reaped model from _formId first.
            return Model.GetSelection();
        }
        
        public IListeningUnitSync<string> GalleryLabelSync
        {
            get
            {
                return _galleryLabelSycn;
            }
        }

        /// <summary>
        /// Unsubscribes from the state machine and node events and reaps the model if one exists.
        /// It then disposes the stream, clears the form id and hands this instance itself to the
        /// reaper.
        /// </summary>
        public void Dispose()
        {
            _stateMachine.Unsubscribe(this, MainWorkflow.Design);
            _stateMachine.Unsubscribe(this, MainWorkflow.OperateAndMonitor);
            if(_viewModel!=null)
                _grimReaper.Reap(_viewModel);
            _nodeEvents.ElementAdded -= NodeEventsElementAdded;
            _nodeEvents.ElementRemoved -= NodeEventsElementRemoved;
            if (_panelStream != null)
                _panelStream.Dispose();

            _formId = null;
            _grimReaper.Reap(this);
        }

        /// <summary>
        /// Rents the view model using the Reaper
        /// YOU MUST CALL RETURN RENTAL VIEW MODEL when you are done
        /// with this reference.
        /// </summary>
        public IDesignerPanel RentViewModelReadHeaderCommentBeforeUsing()
        {
            // A model that is already attached is returned without setting the rental flag, so
            // ReturnRentalViewModel then does nothing. Only when Model must recreate the model is
            // the flag set, and a matching return is then required.
            TelnetLog.Assert(!_viewModelOutForRent, "Do not embed calls to rent view model within other calls!");
            if (_viewModel != null)
            {
                return _viewModel; //Don't call release because we aren't a view model if were not in the gallery
            }
            var model = Model;
            _viewModelOutForRent = true;
            return model;
        }

        /// <summary>
        /// Releases the view model using the reaper, if RentViewModel
        /// is called twice you will leak memory because the refcount will never hit zero to kill
        /// </summary>
        public void ReturnRentalViewModel()
        {
            // Reaps the model and clears the flag only when a rental is outstanding, so an extra
            // call is harmless.
            if (_viewModelOutForRent)
            {
                _viewModelOutForRent = false;
                _grimReaper.Reap(_viewModel);
            }
        }

        /// <summary>
        /// Lazily rebuilds the model through UpdateModel when it has been reaped. It still returns
        /// null when no form id exists or the factory returns nothing.
        /// </summary>
        private IDesignerPanel Model
        {
            get
            {
                if (_viewModel == null)
                {
                    UpdateModel();
                }
                return _viewModel;
            }
        }

        private void UpdateModel()
        {
            // With no form id, nothing is ever created here, for example after Dispose or after a
            // failed duplicate.
            if (_formId == null) //We don't have enough of a model yet
                return; 

            if (_viewModel == null)
            {
                // Recreates the panel from its id and attaches only if the factory returned a
                // model, so a null result leaves no subscriptions.
                _viewModel = _factory.RecreateDesignerControlPanel(_formId);
                if (_viewModel != null)
                    AttachModel();
            }
        }

        public string GalleryLabel
        {
            get
            {
                return _galleryLabelSycn.SettableValue;
            }
            set
            {
                // Assigning through the sync raises GalleryLabelSyncValueChanged, which renames
                // the window and records the old and new label for undo.
                _galleryLabelSycn.SettableValue = value;
            }
        }

        public CustomPanelTypes PanelType
        {
            get { return _panelType;  }
            set
            {
                // Stored even with no model. A model created later by Initialize takes the type
                // from the factory call instead.
                _panelType = value;
                if (_viewModel != null)
                    _viewModel.PanelType = value;
            }
        }

        public FormId FormID
        {
            get { return _formId; }
        }


        public void HandleLinkSVsChanged(HiQnetLinkAttachedHiQnetThingsChangedMessage message)
        {
            // Subscribed in AttachModel. Any change to what a link holds rebuilds both link
            // submenus.
            DetermineLinkMenuItems();
        }

        public void HandleLinkChanged(HiQnetLinkChangedMessage message)
        {
            DetermineLinkMenuItems();
        }

        /// <summary>
        /// For security purposes we need to expose methods based on the state of the access (user) info, currently if there is not session we 
        /// open an export dialog that allows for overriding...
        /// </summary>
        /// <param name="message"></param>
        public void Handle(ISessionChangedMessage message)
        {
            // Only CanExport depends on the session, so that is the only guard raised.
            NotifyOfPropertyChange(() => CanExport);
        }

        /// <summary>
        /// We need to know if there is a linking vd, we only handle Main workflow mode change to avoid iteration on more than is needed
        /// </summary>
        /// <param name="message"></param>
        public void Handle(IModeEnteredMessage message)
        {
            // Mode messages from other mode enums are ignored. Only MainWorkflow switches change
            // read-only state and the two link guards.
            if (message.CallingMode.GetType().Equals(typeof(MainWorkflow)))
            {
                NotifyOfPropertyChange(() => CanCreateNewParameterLink);
                NotifyOfPropertyChange(() => CanAddToFloatingLink);
            }
        }

        /// <summary>
        /// We need to know if there is a linking vd, we only handle Main workflow mode change to avoid iteration on more than is needed
        /// </summary>
        /// <param name="message"></param>
        public void Handle(IModeLeftMessage message)
        {
            if (message.CallingMode.GetType().Equals(typeof(MainWorkflow)))
            {
                NotifyOfPropertyChange(() => CanCreateNewParameterLink);
                NotifyOfPropertyChange(() => CanAddToFloatingLink);
            }
        }

        /// <summary>
        /// A clipboard change can alter what the selection allows, so every selection-dependent
        /// guard not covered by Refresh elsewhere is re-raised here.
        /// </summary>
        public void Handle(NotifyClipboardMessages message)
        {
            NotifyOfPropertyChange(() => CanOrder);
            NotifyOfPropertyChange(() => CanReaddressControls);
            NotifyOfPropertyChange(() => CanRemove);
            NotifyOfPropertyChange(() => CanEdit);
            NotifyOfPropertyChange(() => CanDuplicateControl);
            NotifyOfPropertyChange(() => CanCopyVisual);
            NotifyOfPropertyChange(() => CanPasteVisual);
        }

        /// <summary>
        /// Raised after a group or ungroup command, because each one changes what the other allows.
        /// </summary>
        private void UpdateGroupControls()
        {
            NotifyOfPropertyChange(() => CanGroup);
            NotifyOfPropertyChange(() => CanUngroup);
        }

        /// <summary>
        /// Iterates though all of the devices in a system to see if there is virtual device that RALRAREX Devices can link to...
        /// </summary>
        /// <returns></returns>
        private bool AtleastOneRALRAREXDeviceWithLinkingVDExists()
        {
            // Stops at the first venue device that casts to the node interface checked here and
            // returns a non-null linking virtual device. It returns false when none exists,
            // including when there are no devices.
            bool atleastOneRALRAREXDeviceWithLinkingVDExists = false;
            foreach (var virtualDevice in _nodeAggregator.Root.AllVenueDevices)
            {
                var soundwebDevice = virtualDevice as ISoundwebLondonNode;
                if (soundwebDevice != null)
                {
                    var linkingVD = soundwebDevice.GetLinkingVirtualDevice();
                    if (linkingVD != null)
                    {
                        atleastOneRALRAREXDeviceWithLinkingVDExists = true;
                        break;
                    }
                }
            }

            return atleastOneRALRAREXDeviceWithLinkingVDExists;
        }

        /// <summary>
        /// Detect if there are any control servers in the system to add and modify variable links
        /// </summary>
        /// <returns></returns>
        private bool AtleastOneContrioServerExists()
        {
            // Passed to the link helpers, which use it when checking selection criteria and
            // ranges.
            return VenueServerHelper.Instance.AtLeastOneServerExists();
        }

        /// <summary>
        /// Undoable command that creates or destroys the designer view model.
        /// </summary>
        private class CreateAndDestroyViewModel : ICommand
        {
            /// <summary>
            /// Create makes or shows the model on Execute. Destroy reaps it on Execute, and
            /// Unexecute runs the opposite direction.
            /// </summary>
            public enum Direction { Create, Destroy };
            private CustomPanelDesignerViewModel _outerClass;
            private Direction _direction;
            /// <summary>
            /// Used only by Create. When true, the recreated model is also shown through the window
            /// governor, whether Create runs from Execute or from undoing a Destroy.
            /// </summary>
            private bool _showOnActivate;

            public CreateAndDestroyViewModel(CustomPanelDesignerViewModel outerClass,
                Direction direction, bool showOnCreate)
            {
                _outerClass = outerClass;
                _direction = direction;
                _showOnActivate = showOnCreate;
            }

            /// <summary>
            /// Always reports success. Failures inside Create or Destroy surface as exceptions.
            /// </summary>
            public bool Execute()
            {
                if (_direction == Direction.Create)
                    Create();
                else Destroy();

                return true;
            }

            /// <summary>
            /// Reverses Execute: a Create command destroys and a Destroy command creates.
            /// </summary>
            public bool Unexecute()
            {
                if (_direction == Direction.Destroy)
                    Create();
                else Destroy();

                return true;
            }

            /// <summary>
            /// Sets the outer guard flag for its duration and then restores the previous value, not
            /// false. A Create running inside Activate therefore leaves the flag set for Activate's
            /// finally block to clear. While the flag is set, _model_Deactivated records no extra
            /// command and Activate or UndoableClose calls are dropped.
            /// </summary>
            private void Create()
            {
                var wasInOpenClose = _outerClass._isOpeningOrClosingModel;
                _outerClass._isOpeningOrClosingModel = true;

                try
                {
                    // Rebuilds from _formId only if the model was reaped. An existing model is
                    // just shown.
                    if (_outerClass._viewModel == null)
                        _outerClass.UpdateModel();
                    if (_showOnActivate)
                        _outerClass._windowGovernor.Show(_outerClass._viewModel);
                }
                finally
                {
                    _outerClass._isOpeningOrClosingModel = wasInOpenClose;
                }
            }

            /// <summary>
            /// Uses the same save-and-restore of the guard flag as Create. While it is set, a close
            /// raised during reaping records no second Destroy command.
            /// </summary>
            private void Destroy()
            {
                bool wasInOpenClose = _outerClass._isOpeningOrClosingModel;
                _outerClass._isOpeningOrClosingModel = true;

                try
                {
                    // Nothing to reap when the model is already gone, so destroying twice is
                    // harmless.
                    if (_outerClass._viewModel != null)
                        _outerClass._grimReaper.Reap(_outerClass._viewModel);
                }
                finally
                {
                    _outerClass._isOpeningOrClosingModel = wasInOpenClose;
                }
            }
        }

    }
}
