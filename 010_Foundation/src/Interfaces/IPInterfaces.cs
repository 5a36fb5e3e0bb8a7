/*
 * Declares contracts that tie together the application's venue surface, device and preset view
 * models, panel designers, partition handling, go-online setup and preferences. Everything here is
 * an interface or one of two delegate types, with no implementation of its own. Many view-model
 * contracts combine Caliburn.Micro screen, conductor and IHandle<T> interfaces, so an implementer
 * is both a bindable screen and a subscriber to the listed message types. Several signatures show
 * collaboration: the go-online factory builds a parameter object that its driver method then
 * takes, and the venue view model builds a collection model before the matching view model.
 * Partition changes reach subscribers as callbacks that carry a changed-args object.
 */
namespace Foundation.Interfaces
{
    using Foundation.Interfaces.Events.Messages.Base;
    using global::PMComponents;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Xml.Linq;
    using Utilities;

    /// <summary>
    /// Both members are void and take no arguments, so what gets reordered is whatever state the
    /// implementer already holds, not something passed in; IPMVenueViewModel takes on this pair.
    /// </summary>
    public interface IOrder
    {
        void SendToBackCommand();

        void BringToFrontCommand();
    }

    /// <summary>
    /// A tree element that also has a grid position; Row and Column are plain ints with no range
    /// enforced by the type, and IOrganizedSVBrickSet's totals are the size information that comes
    /// alongside them.
    /// </summary>
    public interface IOrganizedGridElement : IOrganizedSVTreeElement, IBrick
    {
        int Row { get; }

        int Column { get; }
    }

    public interface IOrganizedSVBrickSet
    {
        /// <summary>
        /// Read-only wrapper: consumers can enumerate and index the bricks but cannot add or remove
        /// through this property.
        /// </summary>
        ReadOnlyCollection<IOrganizedGridElement> Bricks { get; }

        int TotalNumberOfColumns { get; }

        int TotalNumberOfRows { get; }
    }

    /// <summary>
    /// Because RepresentedObject is typed as object, RepresentedType, an enum value, is the typed
    /// information that travels with it; anything needing the concrete object has to cast, and
    /// Depth gives the nesting level.
    /// </summary>
    public interface IOrganizedSVTreeElement
    {
        int Depth { get; }

        object RepresentedObject { get; }

        OrganizedLineRepresentingType RepresentedType { get; }

        string GlobalName { get; }

        string LocalName { get; }

        bool CanExpand { get; }

        /// <summary>
        /// Expanded and IsSelected are the only writable members, so a view can toggle them while
        /// the rest of the element is fixed from this interface's side; CanExpand is read-only and
        /// separate from Expanded.
        /// </summary>
        bool Expanded { get; set; }

        bool IsSelected { get; set; }
    }

    /// <summary>
    /// The changed and changing delegates share one signature but are distinct types: a method
    /// group converts to either, yet an instance of one cannot be assigned to a variable of the
    /// other without wrapping it in a new delegate.
    /// </summary>
    public delegate void IPAddressChangedHandler(string oldIPAddress, string newIPAddress);

    public delegate void IPAddressChangingHandler(string oldIPAddress, string newIPAddress);

    /// <summary>
    /// CopyParameterValues takes any IPEQParams as its source, so copying works between any two
    /// implementations of this interface; ActiveSVI and GainSVI are get-only here.
    /// </summary>
    public interface IPEQParams
    {
        IStateVariableItem ActiveSVI { get; }

        IStateVariableItem GainSVI { get; }

        void CopyParameterValues(IPEQParams source);
    }

    /// <summary>
    /// Caliburn.Micro's conventions treat a property named Can plus an action name as that action's
    /// guard, which matches pairs here such as CanNew with New and CanSave with Save. Load, Save,
    /// SaveAs and the two prompt methods return bool, while New, OpenForDesign and Options return
    /// nothing.
    /// </summary>
    public interface IPMApplicationMenuViewModel : IDisposable,
        IHandleModeChanged<IModeEnteredMessage>,
        IHandleModeChanged<IModeChangedMessage>,
        Caliburn.Micro.IHandle<ISessionChangedMessage>,
        Caliburn.Micro.IHandle
    {
        bool Load();

        void New();

        bool CanNew { get; }

        bool IsNewing { get; }

        void OpenForDesign();

        bool CanSave { get; }

        bool CanSaveAs { get; }

        bool Save();

        bool SaveAs();

        bool CanExit { get; }

        bool PromptAndSaveVenue();

        bool PromptAndCancelSaveVenue();

        /// <summary>
        /// Settable through the interface, so code holding only this contract can assign the shell
        /// screen.
        /// </summary>
        Caliburn.Micro.Screen ShellInstance { get; set; }

        void Options();
    }

    /// <summary>
    /// Combines a large set of capability interfaces with a handful of its own members; Height and
    /// Width are get-only ints, while IsPassive, IsRearFiring and CantReverseDevice can be set by
    /// any holder of the interface.
    /// </summary>
    public interface IPMDeviceBaseViewModel : IDeviceViewModel, IVenueObject, ISurfaceObject, ISelectable, IVisible, IMovable,
        IDisposable, Caliburn.Micro.INotifyPropertyChangedEx, INotifyPropertyChanged, ICanCutAndCopy, IExport,
        IHaveKey<IVenueElementKey>, IHaveContainerType, INameable, IEquatable<IVenueObject>, IHiddenProperties,
        IHaveExtendedRectangleBounds, IHaveDataModel<IVenueDevice>, IContainerChild, IHaveRackSize, IDoubleClickAction,
        ISearchSupport, Foundation.Interfaces.Application.IRouteAudioSupport,
        Caliburn.Micro.IHandle<ISessionChangedMessage>, Caliburn.Micro.IHandle<ApplicationPreferencesEvent>,
        Caliburn.Micro.IHandle, IBlockMouseCapture, IHandleModeChanged<IModeChangedMessage>, IHavePMSyncRequest
    {
        int Height { get; }

        int Width { get; }

        bool IsPassive { get; set; }

        bool IsRearFiring { get; set; }

        IDeviceInfo DeviceInfo { get; }

        bool CantReverseDevice { get; set; }
    }

    public interface IPMDiscoveredRackExplorerItem
    {
        string ClassName { get; }

        void RemoveAllNodesFromContainer();
    }

    /// <summary>
    /// CreatePMGoOnlineDriverParms gathers its six arguments into a parameter object that
    /// CreateGoOnlineDriver takes, which gives the natural order: parameters first, then driver.
    /// The parms interface also exposes Messaging and a factory reference, neither of which is
    /// among those arguments, and isUnitTesting has no matching property.
    /// </summary>
    public interface IPMGoOnlineDriverFactory
    {
        IGoOnlineDriver CreateGoOnlineDriver(IPMGoOnlineDriverParms parms);

        IPMGoOnlineDriverParms CreatePMGoOnlineDriverParms(
            bool isUnitTesting,
            INodeAggregator ncm,
            IDiscoveryManager dm,
            ISynchronizeInvoke gui,
            ISubscribeParms subscribeParms,
            IPMNetworkSyncEvents pmNetworkSyncEvents);

        /// <summary>
        /// Takes no arguments, so the instance it acts on is state kept by the factory rather than
        /// something the caller passes.
        /// </summary>
        void CancelAndDisposeOldGoOnlineMain();
    }

    public interface IPMGoOnlineDriverParms
    {
        ISubscribeParms SubscribeParms { get; }

        INodeAggregator NodeAggregator { get; }

        IDiscoveryManager DiscoveryManager { get; }

        IIQMessaging Messaging { get; }

        /// <summary>
        /// ISynchronizeInvoke lets a caller test InvokeRequired and marshal work through Invoke or
        /// BeginInvoke onto the thread the synchronizer represents.
        /// </summary>
        ISynchronizeInvoke Synchronizer { get; }

        IPMGoOnlineDriverFactory PMGoOnlineDriverFactory { get; }

        IPMNetworkSyncEvents NetworkSyncEvents { get; }
    }

    /// <summary>
    /// Both methods return void, so any finding about firmware is not delivered through a return
    /// value; CheckFirmwareStatus targets a single node by its ushort address.
    /// </summary>
    public interface IPMGoOnlineVerification
    {
        void CheckIfFirmwareAllowsUsOnline();

        void CheckFirmwareStatus(ushort nodeAdress);
    }

    public interface IPMHaveDeviceLocate
    {
        bool IsLocating { get; }
    }

    /// <summary>
    /// Templates come back as key and XElement pairs in a plain sequence rather than a dictionary,
    /// so the type does not rule out repeated keys. A consumer that builds a lookup from them must
    /// decide how duplicates are handled.
    /// </summary>
    public interface IPMLineArrayTemplateInfo
    {
        IEnumerable<KeyValuePair<string, XElement>> GetTemplates();

        string ToolboxName { get; }
    }

    public interface IPMMiscPrefs
    {
        bool ShowDeviceNames { get; set; }

        bool ShowContainerNames { get; set; }

        bool AutomaticZoomFitEnabled { get; set; }

        /// <summary>
        /// Stored as a byte, so the version is limited to 0 through 255.
        /// </summary>
        byte DPDAVersion { get; set; }

        bool ShowDPDAEducation { get; set; }

        string DefaultRack { get; set; }

        bool MatchDevicesUsesVenueNodeAddresses { get; set; }

        bool OpenNetworkAdapter { get; set; }
    }

    /// <summary>
    /// Holds two separately signalled conditions, each with a wait, a set and a reset method
    /// returning bool, the same shape as EventWaitHandle's WaitOne, Set and Reset; IsAutoMatchDone
    /// is a plain flag beside them.
    /// </summary>
    public interface IPMNetworkSyncEvents
    {
        bool IsAutoMatchDone { get; set; }

        bool WaitForSyncInitialization();

        bool SetSyncInitializationEvent();

        bool ResetSyncInitializationEvent();

        bool WaitForDeviceSyncCompletion();

        bool SetDeviceSyncCompletionEvent();

        bool ResetDeviceSyncCompletionEvent();
    }

    /// <summary>
    /// ProductName is write-only through this interface, so code holding it can assign the name but
    /// must keep its own copy if it needs the value again.
    /// </summary>
    public interface IPMNodeCollectionFactory : INodeCollectionFactory
    {
        SpeakerContainers SpeakerContainers { get; set; }

        string ProductName { set; }
    }

    public interface IPMNodeCollectionManager
    {
        /// <summary>
        /// The node is typed object, so any value compiles and the implementer decides what it
        /// accepts. sendGoodbye defaults to true; as with every optional parameter, the default
        /// comes from the declaration of the type the call is made through.
        /// </summary>
        void PMRemoveOnlineNodeFromContainer(object node, bool sendGoodbye = true);

        bool PMResetDPDAData(ushort nodeID);

        IGenericSpeaker GetGenericSpeakerFromProductName(string productName);

        /// <summary>
        /// Both argument and result are typed object, so callers must cast the result to whatever
        /// the implementer returns.
        /// </summary>
        object GetAllPMRackModels(object parent);

        IProductInfo GetProdInfoFromClassName(string className);

        /// <summary>
        /// CheckFirmwareVersion returns a FirmwareStatus, while IsFirmwareUpdateRequired answers
        /// with a bool for the same kind of ushort node address.
        /// </summary>
        FirmwareStatus CheckFirmwareVersion(ushort nodeAddress);

        ISynchronizeInvoke Synchronizer { get; }

        bool IsFirmwareUpdateRequired(ushort nodeAddress);
    }

    /// <summary>
    /// Beyond IProducts, the Caliburn.Micro interfaces listed here (activate, deactivate, guard
    /// close, close and display name) make every implementer a full screen that a conductor can
    /// manage.
    /// </summary>
    public interface IPMProducts : IProducts, IHandleModeChanged<IModeChangedMessage>,
        Caliburn.Micro.IHandle<ISessionChangedMessage>, Caliburn.Micro.IHandle, Caliburn.Micro.IViewAware,
        IWindowViewModel, IHaveDockingPrecedence, Caliburn.Micro.IScreen, Caliburn.Micro.IHaveDisplayName,
        Caliburn.Micro.IActivate, Caliburn.Micro.IDeactivate, Caliburn.Micro.IGuardClose, Caliburn.Micro.IClose,
        Caliburn.Micro.INotifyPropertyChangedEx, INotifyPropertyChanged
    {
        void CreateGenericSpeaker();

        void CleanGenericSpeakersCommand();
    }

    /// <summary>
    /// CanExitRunShow and ExitRunShow form a Caliburn.Micro guard-and-action pair; the mode-change
    /// handlers cover the entering, entered and left messages.
    /// </summary>
    public interface IPMRunShowRibbonViewModel : IApplicationDependency, IStartupDependency, IDependency,
        Caliburn.Micro.INotifyPropertyChangedEx, INotifyPropertyChanged,
        IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeftMessage>,
        IHandleModeChanged<IModeEnteringMessage>, Caliburn.Micro.IHandle<ISessionChangedMessage>,
        Caliburn.Micro.IHandle, IDisposable
    {
        bool CanExitRunShow { get; }

        void ExitRunShow();
    }

    /// <summary>
    /// As a Caliburn.Micro active-item conductor, the shell keeps one active child item;
    /// CanShowGroupEQ is its only own member and has no matching action method on this interface.
    /// </summary>
    public interface IPMShell : Caliburn.Micro.IConductActiveItem, Caliburn.Micro.IConductor, Caliburn.Micro.IParent,
        Caliburn.Micro.INotifyPropertyChangedEx, INotifyPropertyChanged, Caliburn.Micro.IHaveActiveItem,
        Caliburn.Micro.IHandle<Foundation.Events.SelectionEvent>, Caliburn.Micro.IHandle<Foundation.Events.SystemEvents>,
        Caliburn.Micro.IHandle<WorkspaceDeactivatedMessage>, IHandleModeChanged<ISubModeChangedMessage>,
        IHandleModeChanged<IModeEnteringMessage>, IHandleModeChanged<IModeChangedMessage>,
        IHandleModeChanged<IModeEnteredMessage>, Caliburn.Micro.IHandle<ISessionChangedMessage>,
        Caliburn.Micro.IHandle<WorkspaceChangedMessage>, Caliburn.Micro.IHandle<UpdateRibbonMessage>,
        Caliburn.Micro.IHandle, IReceiveDeviceCountUpdates
    {
        bool CanShowGroupEQ { get; }
    }

    public interface IPMSupportOptions : ISupportOptions, IApplicationDependency, IStartupDependency, IDependency
    {
        IPMPreferences PMPrefs { get; }
    }

    /// <summary>
    /// CanShowEventLog pairs with ShowEventLog as guard and action; CanEnableToolsTab has no
    /// matching action here, and Initialize is a separate call from construction.
    /// </summary>
    public interface IPMToolsRibbonViewModel : IApplicationDependency, IStartupDependency, IDependency, IAlign, ISpace,
        IDisposable, Caliburn.Micro.IHandle<Foundation.Events.SelectionEvent>,
        Caliburn.Micro.IHandle<ISessionChangedMessage>, Caliburn.Micro.IHandle
    {
        bool CanShowEventLog { get; }

        void ShowEventLog();

        bool CanEnableToolsTab { get; }

        void ShowFirmwareUpdateWithMessage(string additionalMessage);

        void Initialize();
    }

    /// <summary>
    /// The widest contract in this set: the view model is at once a drawing surface, an editing and
    /// clipboard target, a Caliburn.Micro screen, and a subscriber to selection, matched-item,
    /// file-new, custom-circuit and other event types.
    /// </summary>
    public interface IPMVenueViewModel : ISurface, IEdit, IDelete, IOrder, ISupportImportExport, IImport, IExport,
        IZoomSupport, IHaveSelectedItems, IClipboardCommands, IGuardClipboardCommands, ICanClipboard<ISerializable>,
        IHaveClipboardReadyItems, IControlNavigationVisibility, Caliburn.Micro.IHandle<Foundation.Events.SelectionEvent>,
        IHandleModeChanged<IModeChangedMessage>, IHaveCustomMenu, IDisposable, IStreamXml, IVenueViewInfo,
        IHaveDefaultState, IDependency, IVenueDisplayOptions, IHandleDrop, IReapOnlyOnApplicationClose,
        Caliburn.Micro.IViewAware, IWindowViewModel, IHaveDockingPrecedence, Caliburn.Micro.IScreen,
        Caliburn.Micro.IHaveDisplayName, Caliburn.Micro.IActivate, Caliburn.Micro.IDeactivate,
        Caliburn.Micro.IGuardClose, Caliburn.Micro.IClose, Caliburn.Micro.INotifyPropertyChangedEx,
        INotifyPropertyChanged, INotifyOfMatchedDeviceCount, Caliburn.Micro.IHandle<ExplorerItemIsMatchChangedMessage>,
        IFindDevice, Caliburn.Micro.IHandle<Foundation.Events.PMAmplifyEvent>,
        Caliburn.Micro.IHandle<Foundation.Events.FileNewEvent>,
        Caliburn.Micro.IHandle<Foundation.Events.CustomCircuitChangedEvent>,
        Caliburn.Micro.IHandle<ISessionChangedMessage>, Caliburn.Micro.IHandle
    {
        /// <summary>
        /// AllVenueItems is a read-only sequence, while Items is a Caliburn.Micro
        /// BindableCollection that raises collection-change notifications for bound views; they are
        /// separate properties, and the interface does not state that they hold the same objects.
        /// </summary>
        IEnumerable<IVenueObject> AllVenueItems { get; }

        bool IsRubberbanding { get; }

        Caliburn.Micro.BindableCollection<IVenueObject> Items { get; }

        bool CanOpenMeasurementMode { get; }

        void AddElementFromStream(IVenueItem model);

        /// <summary>
        /// When omitted, location is default(Point), which is (0,0).
        /// </summary>
        void AddControl(IVenueObject obj, Point location = default(Point));

        void RemoveElements(List<IVenueObject> items);

        void RemoveAllElements();

        /// <summary>
        /// CollectionModel builds an INodeCollection, and CollectionViewModel takes that model as
        /// an argument, so the model is created first and then handed on; both calls carry the
        /// container key and drop point.
        /// </summary>
        INodeCollection CollectionModel(
            IVenueElementKey containerKey,
            DeviceContainerType containerType,
            IVenueElementKey key,
            string startname,
            Point dropPoint);

        ICollectionViewModel CollectionViewModel(IVenueElementKey containerKey, INodeCollection collectionModel, Point dropPoint);

        /// <summary>
        /// The payload arrives as a WPF IDataObject, so its content format is only known by
        /// querying it.
        /// </summary>
        void AddDroppedItem(IDataObject dataObject, IVenueElementKey containerKey, Point dropAt);

        INodeCollection DoAddStack(string name, Point dropPoint, IVenueElementKey containerKey, SpeakerContainers speakerContainers);

        IVenueObject Find(IVenueElementKey key);

        /// <summary>
        /// Both flags default to true; a caller wanting different behaviour must pass false
        /// explicitly.
        /// </summary>
        void Remove(IVenueObject viewModel, bool removeChildren = true, bool removeModel = true);

        /// <summary>
        /// The result is a non-generic IEnumerable even though a type argument is given, so items
        /// come back as object and must be cast to be used as T.
        /// </summary>
        IEnumerable GetElements<T>();

        void NotifyRibbonButtons();

        /// <summary>
        /// creationSettings is passed by ref, so the implementer may replace the caller's settings
        /// object, and the caller sees the replacement after the call; the two trailing flags
        /// default to false.
        /// </summary>
        bool AddDevices(
            IProductInfo productInfo,
            IList<IVenueObject> collectionViewModelList,
            Point dropPoint,
            IVenueElementKey key,
            IVenueElementKey containerKey,
            QuantityItem<IProductInfo> actualItem,
            ref IDeviceCreationSettings creationSettings,
            bool suppressReAdrressing = false,
            bool addSpeakersToEmptyArrayFromLAC = false);

        /// <summary>
        /// Both return an int; on UnselectAllBandpasses, notifyMediator defaults to true, so a
        /// caller must pass false explicitly to change that.
        /// </summary>
        int SelectAllBandpasses();

        int UnselectAllBandpasses(bool notifyMediator = true);

        /// <summary>
        /// Parameter order is speaker first, then rack, the reverse of the order in which
        /// RackCircuitTypeShown and SpeakerCircuitTypeShown are declared below. Both parameters
        /// share one enum type, so swapped arguments compile without error.
        /// </summary>
        void SetCircuitIndication(
            Foundation.Enumerations.CircuitIndications speakerIndication,
            Foundation.Enumerations.CircuitIndications rackIndication,
            bool forceVisible = false);

        Foundation.Enumerations.CircuitIndications RackCircuitTypeShown { get; set; }

        Foundation.Enumerations.CircuitIndications SpeakerCircuitTypeShown { get; set; }

        void GoOnlineAutoMatchRunShow(bool receive);

        IVenueObject FirstSelectedItem { get; }

        void NextMode();

        void PreviousMode();

        void AutoZoomToFit();
    }

    /// <summary>
    /// SupportedDevices here is an array, while IProcessingObject exposes its own SupportedDevices
    /// as a List of the same element type.
    /// </summary>
    public interface IPOInfo
    {
        string Category { get; }

        ushort ClassID { get; }

        bool Hidden { get; }

        bool NoDelete { get; }

        RALRAREXNodeClassID[] SupportedDevices { get; }

        string Type { get; }
    }

    public interface IPOSurfaceScreenKey : IWireSurfaceScreenKey, IVenueElementMultiKey, IMultiKey,
        IEquatable<IWireSurfaceScreenKey>, ILinqXml
    {
        ProcessingObjectSurfaceType POSurfaceType { get; }

        uint ObjectID { get; }
    }

    public interface IPanelAccessHelper
    {
        bool IsPanelAllowedToDisplayByAccessControl(Utilities.FormId formId);
    }

    public interface IPanelAdapter
    {
        bool IsUserMadeCustomPanel { get; }
    }

    /// <summary>
    /// PanelType is read-only while PanelFormId can be reassigned, so the form an assignment points
    /// at can change while its panel type stays the same.
    /// </summary>
    public interface IPanelAssignmentModel : INameable
    {
        bool IsSelected { get; set; }

        PanelType PanelType { get; }

        Utilities.FormId PanelFormId { get; set; }
    }

    public interface IPanelContainer
    {
        PanelContainerType PanelContainerType { get; set; }

        bool IsAutoGenerated { get; }
    }

    /// <summary>
    /// Every creation method returns an IGalleryHandle except CreateMasterGalleryItemModel, and the
    /// three Release overloads take back a screen, a handle or an item model;
    /// CreateMasterPanelDesigner's stream defaults to null.
    /// </summary>
    public interface IPanelDesignerFactory
    {
        IGalleryHandle CreateCustomPanelDesigner(CustomPanelTypes panelType);

        IGalleryHandle CreateCustomPanelDesigner(Stream panelStream);

        /// <summary>
        /// Overload resolution picks this overload for an IGalleryHandle argument and the Stream
        /// overload for a stream; a literal null is ambiguous between the two and needs a cast.
        /// </summary>
        IGalleryHandle CreateCustomPanelDesigner(IGalleryHandle copy);

        IGalleryHandle CreateDeviceCustomPanelDesigner(CustomPanelTypes panelType, IGalleryHandle galleryHandle);

        IGalleryHandle CreateMasterPanelDesigner(Stream panelStream = null);

        IGalleryItemModel CreateMasterGalleryItemModel(IGalleryHandle handle, bool isChannelMaster, PanelGenus panelGenus);

        void Release(Caliburn.Micro.IScreen instance);

        void Release(IGalleryHandle instance);

        void Release(IGalleryItemModel instance);
    }

    public interface IPanelGallaryViewModel : IHaveDefaultState, IDependency,
        Caliburn.Micro.IHandle<ISessionChangedMessage>, Caliburn.Micro.IHandle,
        IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeftMessage>
    {
        IEnumerable<IGalleryItemModel> GalleryPanels { get; }
    }

    /// <summary>
    /// Four independent settings; DevicePanel_DefaultMode, of type FormTypes, is the only one that
    /// is not a bool.
    /// </summary>
    public interface IPanelPreferences
    {
        bool DockPanels { get; set; }

        FormTypes DevicePanel_DefaultMode { get; set; }

        bool RecycleDevicePanel { get; set; }

        bool RecycleControlPanel { get; set; }
    }

    public interface IPanelPresetRecord
    {
        string PanelName { get; }

        int Number { get; }
    }

    public interface IParameterDatabaseDebug
    {
        void ParameterDatabaseDebug();
    }

    /// <summary>
    /// The three drag handlers follow WPF's (sender, DragEventArgs) event-handler shape, so they
    /// can be wired to a view's DragEnter, DragOver and Drop. The preset methods each take a
    /// ushort, named presetID, uid or presetIndex.
    /// </summary>
    public interface IParameterPresetsGridViewModel : IThirdPartyControllerGrid, IVerticallyScrollingGridViewModel,
        IDelete, IDisposable, IHandleModeChanged<IModeEnteredMessage>, IHandleSoundwebPresetGroupNameChanges
    {
        void OnDragEnter(object sender, DragEventArgs e);

        void OnDragOver(object sender, DragEventArgs e);

        void OnDrop(object sender, DragEventArgs e);

        void SetDefaultValueForPreset(ushort presetID);

        void SetCurrentValueForPreset(ushort uid);

        void RecallPreset(ushort uid);

        void TogglePresetSelection(ushort uid);

        void BlockHeaderClicked();

        IColumnHeaderViewModel FindColumnHeaderForPreset(ushort presetIndex);
    }

    /// <summary>
    /// Each method takes no arguments; CreateVenue is typed only as IWindowViewModel, not as the
    /// richer venue contract.
    /// </summary>
    public interface IParameterlessScreenFactory
    {
        IPropertiesGrid CreatePropertiesGrid();

        INavigationElement CreateNavigationElement();

        ICompilerReport CreateCompilerReport();

        IExplorer CreateExplorer();

        IWindowViewModel CreateVenue();

        IAccessControlGridViewModel CreateAccessControlViewModel();
    }

    public interface IParentSelectable : ISelectable, IVisible
    {
        IList<ISelectable> Children { get; }
    }

    /// <summary>
    /// The whole dictionary is settable, so a holder can replace the map outright rather than only
    /// editing its entries.
    /// </summary>
    public interface IPartitionButtonTracker
    {
        Dictionary<IVenueElementKey, IQSurfacePartitionButtonViewModel> KeysToPartitionButtons { get; set; }
    }

    public interface IPartitionHelper
    {
        IQSurfacePartitionButtonModel FindPartitionButtonModel(IVenueElementKey qButtonKey);

        bool DoesSelectionContainPartitions(List<IVenueObject> selectedItems);

        Rect CalculatePartitionButtonBound(Rect firstRect, Rect secondRect, int gridSize);
    }

    /// <summary>
    /// Partitions maps a key to its partition model, and SurfaceButtonsToPartitions maps keys to
    /// keys; both are exposed as IDictionary. The manager also handles FileClearEvent as a
    /// Caliburn.Micro subscriber.
    /// </summary>
    public interface IPartitionManager : ILinqXml, Caliburn.Micro.IHandle<Foundation.Events.FileClearEvent>, Caliburn.Micro.IHandle
    {
        bool DoesPartitionExist(IVenueElementKey firstRoomKey, IVenueElementKey secondRoomKey);

        IDictionary<IVenueElementKey, IPartitionModel> Partitions { get; }

        IDictionary<IVenueElementKey, IVenueElementKey> SurfaceButtonsToPartitions { get; }

        /// <summary>
        /// Adding and removing each have two paths: the WithUndo methods take room and button view
        /// models or a partition key, while the plain methods take a finished model or key
        /// directly.
        /// </summary>
        void AddPartitionWithUndo(IRoomViewModel roomOne, IRoomViewModel roomTwo, IQSurfacePartitionButtonViewModel buttonKey);

        void AddPartition(IPartitionModel partitionModel);

        void RemovePartitionWithUndo(IVenueElementKey partitionKey);

        void RemovePartition(IVenueElementKey partitionKey);

        bool IsNameTaken(string name, IVenueElementKey partitionKey);

        void ButtonNameChanged(string name, IVenueElementKey partitionButtonKey);

        /// <summary>
        /// Each notification carries an IPartitionsChangedEventArgs. Keep the delegate that was
        /// subscribed so that same instance can be passed to
        /// UnsubscribeForNotificationWhenPartitionsChange, because a newly written lambda is a
        /// different delegate object.
        /// </summary>
        void SubscribeForNotificationWhenPartitionsChange(Action<IPartitionsChangedEventArgs> callback);

        void UnsubscribeForNotificationWhenPartitionsChange(Action<IPartitionsChangedEventArgs> callback);
    }

    /// <summary>
    /// A partition links two room keys and also records a QButtonKey and a CombinableGroupKey; only
    /// Name is writable.
    /// </summary>
    public interface IPartitionModel : ILinqXml
    {
        IVenueElementKey Key { get; }

        IVenueElementKey RoomOneKey { get; }

        IVenueElementKey RoomTwoKey { get; }

        IVenueElementKey QButtonKey { get; }

        IVenueElementKey CombinableGroupKey { get; }

        string Name { get; set; }
    }

    /// <summary>
    /// VenueViewModel is write-only here, so it cannot be read back through this interface.
    /// </summary>
    public interface IPartitionRemovalService
    {
        void RemovePartitions(List<IQSurfacePartitionButtonViewModel> partitionButtons);

        void RemovePartitions(IEnumerable<IVenueElementKey> roomKeys);

        bool DoesAnyRoomHaveAPartition(IEnumerable<IVenueElementKey> roomKeys);

        /// <summary>
        /// The change method takes one group and the deletion method a set, so several deleted
        /// groups arrive in one call.
        /// </summary>
        void CombinableGroupChanged(ICombinableGroup groupThatHasChangedInternally);

        void CombinableGroupDeleted(ISet<ICombinableGroup> groupsRemoved);

        IVenueViewModel VenueViewModel { set; }
    }

    public interface IPartitionVenueMediator : Caliburn.Micro.IHandle<Foundation.Events.SelectionEvent>, Caliburn.Micro.IHandle
    {
        bool DoesPartitionExist(IVenueElementKey firstRoomKey, IVenueElementKey secondRoomKey);

        void AddPartition(IRoomViewModel roomOne, IRoomViewModel roomTwo);
    }

    /// <summary>
    /// PartitionsChanged is a HashSet, so each key appears at most once per notification, and IsAdd
    /// is a single flag for the whole set.
    /// </summary>
    public interface IPartitionsChangedEventArgs
    {
        IVenueElementKey GroupKey { get; }

        HashSet<IVenueElementKey> PartitionsChanged { get; }

        bool IsAdd { get; }
    }

    /// <summary>
    /// Both search methods take a bool that selects which connections are examined; the dock
    /// variant also takes an int dock index and returns docks rather than objects.
    /// </summary>
    public interface IPassThroughObject : IWirableObject, IWirableModel, IHiQnetObject, IDisposable, ISVParent,
        IQueryFromXmlReason, INameable, ISVObject, IStreamXml, IHiQnetThing, IHaveKey<IVenueElementKey>,
        IHaveChildrenThatNeedSafeCutCheck, ISerializable, IMovable, IWirable, IHaveAssociatedSurface,
        IHaveDelayedSerialization, IVisible, IHavePresets, ILinqXml
    {
        List<IWireDock> FindDocksConnectedToBuddyObject(int dockIndex, bool getInputs);

        List<IWirableObject> FindAllConnectedObjects(bool getInputs);
    }

    public interface IPassiveDeviceModel : IVenueDevice, IVenueItem, ISimpleVenueItem, IHaveKey<IVenueElementKey>,
        IHaveContainerType, Caliburn.Micro.INotifyPropertyChangedEx, INotifyPropertyChanged, IVisible, ICanCutAndCopy,
        INameable, IDisposable, ICanBeExported, IStreamXml, ILinqXml, IBasicDeviceInfo, IHaveVenueData, ISupportRearFiring
    {
        /// <summary>
        /// The address is a string, so the type enforces no format.
        /// </summary>
        string IPAddress { get; set; }
    }

    /// <summary>
    /// StartTime is a TimeSpan; File and IsStereo are plain settable values.
    /// </summary>
    public interface IPlayInfo
    {
        string File { get; set; }

        bool IsStereo { get; set; }

        TimeSpan StartTime { get; set; }
    }

    /// <summary>
    /// ShowPOsFor takes a device and a surface together; IsToolboxEmpty is a read-only flag that
    /// callers can check.
    /// </summary>
    public interface IPoToolbox : IWindowViewModel, IHaveDockingPrecedence, Caliburn.Micro.IScreen,
        Caliburn.Micro.IActivate, Caliburn.Micro.IDeactivate, Caliburn.Micro.IGuardClose, Caliburn.Micro.IClose,
        Caliburn.Micro.INotifyPropertyChangedEx, INotifyPropertyChanged, Caliburn.Micro.IHaveDisplayName,
        IHandleModeChanged<IModeChangedMessage>, IReapOnlyOnApplicationClose, Caliburn.Micro.IViewAware
    {
        void ShowPOsFor(ISoundwebLondonNode device, IAudioSurfaceViewModel surface);

        bool IsToolboxEmpty { get; }
    }

    /// <summary>
    /// The two MAC lists are exposed as read-only collections, and changes go through the add,
    /// remove and clear methods, each of which selects a list with MACListType. Adding one address
    /// returns a bool, while the list form of add, both remove forms and clear return int.
    /// </summary>
    public interface IPortAndConnectedDevice
    {
        string PortName { get; set; }

        ReadOnlyCollection<string> OldDeviceMACAddress { get; }

        ReadOnlyCollection<string> CurrentDeviceMACAddress { get; }

        /// <summary>
        /// ignorePortsWithMultipleMACEntries defaults to true, so a caller that wants those ports
        /// considered must pass false.
        /// </summary>
        bool ContainsDeviceMACAddress(MACListType type, string deviceMACAddres, bool ignorePortsWithMultipleMACEntries = true);

        bool AddToDevicesList(MACListType type, string macAddress);

        int AddToDevicesList(MACListType type, List<string> macAddressList);

        int RemoveFromDevicesList(MACListType type, string macAddress);

        int RemoveFromDevicesList(MACListType type, List<string> macAddressList);

        int ClearDevicesList(MACListType type);
    }

    /// <summary>
    /// Aggregates many preference interfaces into one. ICloneable.Clone returns object and needs a
    /// cast, while Copy(IPreferences) is the typed member that takes another instance.
    /// </summary>
    public interface IPreferences : INetworkPreferences, IVenueViewPrefs, IPanelPreferences, IHiQnetStringPreferences,
        IGeneralSettingsPreferences, IAutoSaveSettings, ICustomControlPanelPreferences, ISortedPreferences, ICloneable,
        IDebugToolsPreferences, IApplicationCrashData, IWiringPreferences, IRealTimeLassoPreferences
    {
        LogPrefs LogPrefs { get; set; }

        SyncPreferences SyncPrefs { get; set; }

        void Copy(IPreferences pref);

        string BLUBusDisplayGridLayout { get; set; }

        bool LuaEditorFlyoutOpen { get; set; }

        bool IsSelfHealingByAAEnabled { get; set; }
    }

    public interface IPreferencesSettingsFactory
    {
        IOptionsPage CreateSettings(SettingsType type);
    }

    /// <summary>
    /// Presets is a mutable List exposed alongside a separate Count, while Remove works by string
    /// key; UpdatePresets and ChangePanelId each take an old and a new identifier.
    /// </summary>
    public interface IPresetCollection : ILinqXml, IStreamXml
    {
        int Count { get; }

        string LastStoredPresetName { get; set; }

        List<IPanelPresetRecord> Presets { get; }

        void ChangePanelId(Utilities.FormId oldPanelId, Utilities.FormId newPanelId);

        void UpdatePresets(ushort oldAddress, ushort newAddress);

        void Remove(string key);
    }

    public interface IPresetColumnExplorerItem : IVenueExplorerItem, IExplorerItem<IVenueElementKey>, ITreeViewItem,
        ICollectionViewSupport, IComparable, IDragSource, Caliburn.Micro.INotifyPropertyChangedEx,
        INotifyPropertyChanged, IUniqueDesignation<IVenueElementKey>, IDoubleClickAction
    {
        IRalrarexPresetKey RALRAREXKey { get; set; }

        void CleanUp();
    }

    /// <summary>
    /// The column method takes the same arguments as the group method plus a second preset key,
    /// ralraRexKey; RootKey is read-only.
    /// </summary>
    public interface IPresetExplorerItemFactory
    {
        IVenueElementKey RootKey { get; }

        IVenueExplorerItem CreateNewPresetGroupItem(string presetName, IRalrarexPresetKey groupKey, IVenueExplorerItem parent, IExplorer explorer);

        IVenueExplorerItem CreateNewPresetColumnItem(
            string presetName,
            IRalrarexPresetKey groupKey,
            IVenueExplorerItem parent,
            IRalrarexPresetKey ralraRexKey,
            IExplorer explorer);
    }

    /// <summary>
    /// PresetParameterValue has a setter, and SetPresetValueWithoutCreatingUndoAction also takes a
    /// value to write, while CurrentParameterValue is read-only. IComparable lets lists of fields
    /// be sorted with the default comparer.
    /// </summary>
    public interface IPresetFieldModel : IComparable
    {
        string ParamName { get; }

        string CurrentParameterValue { get; }

        string PresetParameterValue { get; set; }

        void SetPresetValueWithoutCreatingUndoAction(string value);

        IVenueElementKey SVKey { get; }
    }

    public interface IPresetGroupExplorerItem : IVenueExplorerItem, IExplorerItem<IVenueElementKey>, ITreeViewItem,
        ICollectionViewSupport, IComparable, IDragSource, Caliburn.Micro.INotifyPropertyChangedEx,
        INotifyPropertyChanged, IUniqueDesignation<IVenueElementKey>, IDoubleClickAction
    {
        void CleanUp();

        IRalrarexPresetKey GroupKey { get; }
    }

    public interface IPresetLoad : Caliburn.Micro.IHandle<WorkspaceChangedMessage>, Caliburn.Micro.IHandle
    {
        bool IsPresetLoadVisible { get; }

        string PresetName { get; set; }
    }

    /// <summary>
    /// The value travels as a string with an int DataType beside it; the object address is a uint
    /// and SVID a ushort.
    /// </summary>
    public interface IPresetSVData
    {
        uint ObjAddr { get; set; }

        ushort SVID { get; set; }

        int DataType { get; set; }

        string StringValue { get; set; }
    }

    /// <summary>
    /// SetPropertyValue comes in a single-name form and a batched form of (name, value) tuples,
    /// both with needCompile defaulting to true; GetPropertyValue returns object, so callers cast
    /// the result.
    /// </summary>
    public interface IProcessingObject : ISoundwebLondonObject, IWirableObject, IWirableModel, IHiQnetObject,
        IDisposable, ISVParent, IQueryFromXmlReason, INameable, ISVObject, IStreamXml, IHiQnetThing,
        IHaveKey<IVenueElementKey>, IHaveChildrenThatNeedSafeCutCheck, ISerializable, IMovable, IWirable,
        IHaveAssociatedSurface, IHaveDelayedSerialization, IVisible, IHavePresets, ILinqXml,
        INeedContext<ISoundwebLondonVirtualDevice>, INeedContext<ReadOnlyCollection<IProcessingObjectType>>,
        ICloneable, IWriteDeviceFormattedXML, ISafeCutCheck
    {
        ReadOnlyCollection<ushort> StateVariableIDs { get; }

        IProcessingObjectType PoType { get; }

        Foundation.Enumerations.CompilerSelectionType CompilerSelection { get; set; }

        ReadOnlyCollection<IProcessingObject> BuddyObjects { get; }

        string Category { get; }

        event StateVariablesRefreshedEventHandler IsBusyChanged;

        event CompilerSelectionChangedEvent OnCompilerSelectionChanged;

        void SetPropertyValue(string propertyName, object value, bool needCompile = true);

        void SetPropertyValue(List<Tuple<string, object>> propAssigns, bool needCompile = true);

        object GetPropertyValue(string propertyName);

        List<RALRAREXNodeClassID> SupportedDevices { get; }

        /// <summary>
        /// Takes panel text and returns text; since strings are immutable, a caller must use the
        /// returned string, because its argument cannot have changed.
        /// </summary>
        string DoSpecificPanelEdits(string panel);

        int GetConnectorCountIncludingHiddenSignalNameConnectors(bool inputs);

        ErrorStatus CanGoOnline();

        bool CanSetAddress { get; }
    }

    /// <summary>
    /// CreateProcessingObject returns a list, so one call can yield several objects; key and name
    /// default to null, addPO to true and assignedSlot to -1.
    /// </summary>
    public interface IProcessingObjectFactory
    {
        IList<IProcessingObject> CreateProcessingObject(
            IProcessingObjectType type,
            ISoundwebLondonVirtualDevice parent,
            uint id,
            IWireSurfaceScreenKey surfaceKey,
            IVenueElementKey key = null,
            bool addPO = true,
            int assignedSlot = -1,
            string name = null);

        ReadOnlyCollection<IProcessingObjectType> AllDefinedProcessingObjectTypes { get; }

        List<KnownProcessingObjectTypes> DefaultIOProcessingObjects { get; }

        /// <summary>
        /// candidateName defaults to null, so the method can be called with only the device.
        /// </summary>
        string PickSafeNameForProcessingObject(IWirableVirtualDevice audioVD, string candidateName = null);
    }

    public interface IProcessingObjectFactorySpecs
    {
        uint Address { get; }

        ushort ClassId { get; }

        string Name { get; }

        object Parent { get; }

        IProcessingObjectType Type { get; }

        IWireSurfaceScreenKey SurfaceKey { get; }

        IVenueElementKey Key { get; }

        bool AddPO { get; }

        int AssignedSlot { get; }
    }

    /// <summary>
    /// Being IDisposable, a context can be scoped with a using statement, whose Dispose call runs
    /// when the block exits, even through an exception.
    /// </summary>
    public interface IProcessingObjectInternalChangeContext : IGlobalContext, IDisposable
    {
        IProcessingObject ProcessingObjectUnderChange { get; }

        bool IsProcessingObjectLosingStateVariables { get; }
    }

    /// <summary>
    /// Equals and GetHashCode are redeclared here, but every class already satisfies them through
    /// System.Object, so implementers are not forced to override them; without overrides, equality
    /// stays reference equality.
    /// </summary>
    public interface IProcessingObjectType
    {
        string DisplayName { get; }

        bool Equals(object o);

        int GetHashCode();

        DataObject GroupingData { get; }

        uint ID { get; }

        IPOInfo POInfo { get; }

        /// <summary>
        /// Both address bounds are uint, matching the uint ID property and the uint id taken by
        /// CreateProcessingObject.
        /// </summary>
        uint GetStartingAddress();

        uint GetMaximumAddress();
    }
}
