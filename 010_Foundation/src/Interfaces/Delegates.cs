/*
 * Declares the callback signatures that the Foundation interfaces use for events and hooks: change
 * notices for nodes, rooms, venue items, presets, media, simulation and wiring, handlers for
 * incoming network messages, and a few predicates and converters that return a value. Nothing here
 * holds state or runs code. Each delegate only fixes the argument list that a raiser must supply
 * and a subscriber must accept. Most return void, so many subscribers can be chained on one
 * instance. The few that return bool or another value hand back only the last subscriber's result
 * when several are attached.
 */
namespace Foundation.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using Foundation.Events;
    using Utilities;

    /// <summary>
    /// InputRoutingStateChanged, RoutingStateChanged, NameChanged and SlotConfigurationChanged
    /// share the one (object sender) shape, yet each is a separate delegate type, so an instance of
    /// one cannot be assigned to a variable of another without wrapping; a method with that
    /// parameter list can still be bound to any of them.
    /// </summary>
    public delegate void InputRoutingStateChanged(object sender);
    public delegate void InputsChangedEvent(int numberOfInputs);
    public delegate void IsDisposingHandler(ISoundwebLondonNode disposingNode);
    public delegate void IsMatchedChangedHandler(IAddressableDevice node);
    /// <summary>
    /// Returns a bool, so when several handlers are combined into one instance the caller sees only
    /// the last handler's answer; the node is a ushort address, 0 to 65535.
    /// </summary>
    public delegate bool IsNodeLocked(ushort node);
    /// <summary>
    /// The added and removed forms carry the item with the grid cell it entered or left, while
    /// ItemMovedDelegate carries no item, only the cell it left and the cell it reached, for
    /// example column 2 row 0 to column 3 row 1.
    /// </summary>
    public delegate void ItemAddedDelegate(IVenueItem item, int column, int row);
    public delegate void ItemMovedDelegate(int previousColumn, int previousRow, int newColumn, int newRow);
    public delegate void ItemRemovedDelegate(IVenueItem item, int column, int row);
    public delegate void LocationChangedEvent(Point newLocation);
    public delegate void MasterPanelChanged(string panelName);
    public delegate void MasterPanelRenamed(string oldName, string newName);

    /// <summary>
    /// Passes both the old and the new address, so a subscriber can map one to the other without
    /// having kept the old value itself.
    /// </summary>
    public delegate void LegacyHiQnetObjectAddressChangingHandler(IQNetAddress addressOld, IQNetAddress addressNew);
    public delegate void LegacyNodeAddressChangedHandler(ushort nodeAddressOld, ushort nodeAddressNew);

    public delegate void MediaConfigItemChangedEventHandler(object sender, MediaConfigItemChangedEventArgs e);
    public delegate void MediaPositionChangedEventHandler(object sender, TimeSpan oldPosition, TimeSpan newPosition);
    public delegate void MediaStateChangedEventHandler(object sender, MediaState oldState, MediaState newState);

    public delegate void MultipleNodeAddressChangedHandler();
    public delegate void MultipleNodeAddressChangingHandler();
    public delegate void NameChanged(object sender);
    public delegate void NameChangedEvent(string newName);
    public delegate void NameChangedHandler(ushort nodeAddress, string name);
    public delegate void NetworkStateChangedDelegate(bool on);
    public delegate void NewSectorCreatedDelegate();
    /// <summary>
    /// Marked obsolete with no message and no error flag, so references to it still build but are
    /// reported with an obsolete warning.
    /// </summary>
    [Obsolete]
    public delegate void NodeCollectionChangedDelegate(string pathName);
    public delegate void NodeCollectionKeyDelegate(IVenueElementKey key);
    public delegate void NodeCollectionNameChangedDelegate(string oldPathName, string newPathName);
    public delegate void NodeCollectionNameChangedHandler(INodeCollection nc, string oldname, string newname);
    public delegate void NodeDetectedHandler(IDetectedNode node);
    /// <summary>
    /// Like IsNodeLocked, the bool result of a combined instance is the last handler's result only;
    /// the file name arrives as a plain string.
    /// </summary>
    public delegate bool NodeDeviceLoadRequestHandler(INode node, string Filename);
    public delegate void NodeDisposalDelegate(ushort nodeAddress);
    /// <summary>
    /// Passes only the node's key, with no old or new address, unlike NodeAddressChangingHandler on
    /// the next line, which passes both ushort addresses.
    /// </summary>
    public delegate void NodeAddressChangedHandler(IVenueElementKey nodeKey);
    public delegate void NodeAddressChangingHandler(ushort nodeAddressOld, ushort nodeAddressNew);
    public delegate void NodeBusyStatusChangedHandler(ushort nodeAddress, bool newState);
    public delegate void NodeKeyChangedHandler(IVenueElementKey oldKey, IVenueElementKey newKey);

    public delegate void NodeNameChangedDelegate(IVenueElementKey nodeKey);
    public delegate void NodeNameChangedEvent(string newName);
    public delegate void NodeOnlineOfflineHandler(IDetectedNode node);
    public delegate void NodesClearedEventDelegate();

    public delegate void OnCompileFinished(CompileResultEventArgs e);
    public delegate void OnCompileStarted();
    public delegate void OnCompileStarting();

    public delegate void OnlineNodeAddressChangedHandler(ushort nodeAddressOld, ushort nodeAddressNew);
    public delegate void OutputsChangedEvent(int numberOfOutputs);
    public delegate void PanelNameChanged(FormId formId, string newName);
    public delegate void ParentChangedHandler(IVenueItem item, IVenueElementKey oldKey);
    public delegate void PoDeletedEventHandler();
    public delegate void PresetChangedEvent(PresetChangedState whatChanged);
    public delegate void PresetSelectionChangedHandler(IRalrarexPresetKey oldValue, IRalrarexPresetKey newValue);
    public delegate void PropertiesScreenNeedsRefreshHandler();
    public delegate void RedHighlightChangedEventHandler(object sender, RedHighlightChangedEventArgs args);
    /// <summary>
    /// Takes no arguments, so the condition must read whatever it tests from state it captured when
    /// it was created.
    /// </summary>
    public delegate bool RestrictionCondition();
    public delegate void RoomCollectionChanged(IVenueElementKey roomKey);
    public delegate void RoomColorChangedHandler();
    public delegate void RoomColorUpdatedHandler();
    public delegate void RoomNameChanged(IVenueElementKey roomKey, string newName);
    public delegate void RoomShapeChangedDelegate(IVenueElementKey roomKey);
    public delegate void RoutingStateChanged(object sender);
    public delegate void RunOrderChangedEvent(int newRunOrder);
    /// <summary>
    /// All subscribers receive the same List instance, so a handler that adds to or removes from it
    /// changes what later handlers see.
    /// </summary>
    public delegate void SVsRemovedHandler(List<IDeviceStateVariable> svsRemoved);
    public delegate void SampleRateChanged(object sender, SampleRate oldValue, SampleRate newValue);
    public delegate void SegmentEvent(object sender, WireSegmentEventArgs e);
    public delegate void SessionChangedEventHandler(ISessionChangedMessage message);
    public delegate void ShowLabelChangedEvent(bool newValue);
    /// <summary>
    /// Both lists are passed by reference to every subscriber, so the same sharing rule as for
    /// SVsRemovedHandler applies to inputs and outputs.
    /// </summary>
    public delegate void SignalNamesChangedEvent(List<String> inputs, List<String> outputs);
    public delegate void SimulationIsActiveChangedEvent(bool isActive);
    public delegate void SimulationRateChangeEvent();
    public delegate void SlotConfigurationChanged(object sender);
    public delegate void StateVariableChangeHandler(object sender, IDeviceStateVariable stateVariable, eSvChangeType type);
    public delegate void StateVariablesRefreshedEventHandler();
    public delegate void StatusChangedDelegate();
    public delegate void SwitchOnlineStatusChangedHandler(IGenericSwitch networkSwitch, bool isOnline);
    public delegate void SwitchPortStatusChangedHandler(IGenericSwitch networkSwitch, bool isChanged);

    /// <summary>
    /// The type parameters fix input and output, so SyncConverter&lt;int, string&gt; takes an int
    /// and returns a string, with an untyped tag passed alongside the value.
    /// </summary>
    public delegate ToType SyncConverter<FromType, ToType>(FromType fromValue, object tag);

    /// <summary>
    /// Every implementation must assign isGlobal before returning, on the false path too; with
    /// several handlers combined, the caller ends up with the last handler's return value and the
    /// last value written to isGlobal.
    /// </summary>
    public delegate bool SyncGuardCondition<T>(T potentialNewValue, object tag, out bool isGlobal);
    public delegate void UpdateRibbonSubItemsHandler();
    public delegate void VenueDataChangedHandler(ushort nodeAddress, VenueData venueData);
    public delegate void VoidFunctionDelegate();
    /// <summary>
    /// The zone and assignment index are nullable, so handlers must check HasValue before reading
    /// them; grid is typed as System.Enum, so any enum value arrives boxed and must be type-tested
    /// to get its concrete enum.
    /// </summary>
    public delegate void WallControllerUpdateEventHandler(
        IWallControllerDevice device,
        ushort? zoneNumber,
        Enum grid,
        ushort? assignmentIndex
        );

    public delegate void WayPointEvent(object sender, WayPointEventArgs e);
    /// <summary>
    /// The wirable events below carry what changed: the docks a new connection joins, the new back
    /// colour, the dock whose state changed, and the object selected in the venue explorer.
    /// </summary>
    public delegate void ConnectionEvent(IWireDock output, IWireDock input);
    /// <summary>
    /// Spells out System.Windows.Media.Color, the WPF colour struct, so a System.Drawing.Color must
    /// be converted before it can be passed.
    /// </summary>
    public delegate void ColorChangedDelegate(System.Windows.Media.Color newColor);
    public delegate void DockChangedEvent(IWireDock dock, bool state);
    public delegate void ExplorerSelectionEvent(object sender);
    public delegate void WirableObjectsAddedHandler(object sender, ListChangedEventArgs<IWirableModel> e);
    public delegate void WirableObjectsRemovedHandler(object sender, ListChangedEventArgs<IWirableModel> e);
    public delegate void WireCompletionChangedEvent(WireConnectionChangedEventArgs eventArgs);
    public delegate void WireContainerChangingEvent(object sender, ContainerChangingEventArgs args);
    /// <summary>
    /// The autoSelect default of true belongs to the delegate's Invoke signature, so a caller
    /// invoking through this type may omit it; with several subscribers, only the last one's
    /// returned view model reaches the caller.
    /// </summary>
    public delegate IWireViewModel WireCreationEvent(IWireModel newWire, bool autoSelect = true);
    public delegate void WireFeedbackSelectionChangedEvent(bool feedbackSelection);
    public delegate void WireMergedEvent(IWireModel wire, bool areThereNewConnections);
    public delegate void WireMovedEvent(Vector delta);
    public delegate void WireRemovingEvent(IWireModel removeWire);

    /// <summary>
    /// This and the following Receive handlers end with destination address, source address and
    /// flags; their leading parameters differ by message.
    /// </summary>
    public delegate void ReceiveDiscoHandler(ushort Node, byte Cost, GUID_BLOCK_TYPE Guid, uint MaxMessageSize, byte gNetworkID, IQNetAddress Dest, IQNetAddress Src, ushort Flags, INetInfo netInfo);
    public delegate void ReceiveGoodbyeHandler(IQNetAddress Dest, IQNetAddress Src, ushort Flags);
    public delegate void ReceiveGetAttributesHandler(ushort[] Attributes, IQNetAddress Dest, IQNetAddress Src, ushort Flags);
    public delegate void ReceiveGetAttributesInfoHandler(ATTRIB_DATA[] Attributes, IQNetAddress Dest, IQNetAddress Src, ushort Flags);
    public delegate void ReceiveMultiObjectSvSetHandler(OBJ_SV_LIST[] SVs, IQNetAddress Dest, IQNetAddress Src, ushort Flags);
    /// <summary>
    /// NetworkInfoData is a non-generic ArrayList, so its elements arrive as object and handlers
    /// must cast each one.
    /// </summary>
    public delegate void ReceiveGetNetworkInfoHandler(GUID_BLOCK_TYPE Guid, System.Collections.ArrayList NetworkInfoData, IQNetAddress Dest, IQNetAddress Src, ushort Flags);
    public delegate void ReceiveHelloHandler(IQNetAddress dest, IQNetAddress src, ushort flags, ushort sessionNo, ushort flagMask);
    public delegate void ReceiveGetNetworkInfoRequestHandler(GUID_BLOCK_TYPE Guid, IQNetAddress Dest, IQNetAddress Src, ushort Flags);
    public delegate void ElementEventDelegate(IVenueItem item);
    /// <summary>
    /// Uses System.Drawing.Point, whose X and Y are integers, while the location in
    /// LocationChangedEvent is typed by the unqualified Point from the usings.
    /// </summary>
    public delegate void ElementMovedDelegate(IVenueItem item, IVenueElementKey source, IVenueElementKey destination, System.Drawing.Point location);
    public delegate void ElementNameChangedDelegate(IVenueItem item, string oldName, string newName);
    public delegate void FitToGridChangedDelegate(bool fitToGrid);
    public delegate void DeviceStateChangedHandler(ushort nodeAddress, enDeviceState deviceState);
    /// <summary>
    /// The attribute value arrives as object, so handlers must cast it; the byte datatype is passed
    /// alongside it.
    /// </summary>
    public delegate void CustomAttributeReceivedHandler(ushort deviceAddress, string className, ushort classID, ushort attributeID, byte hiQnetDatatype, object value);
    public delegate void GuiFunctionAccessChangedEventHandler(object sender, IGuiFunctionAccessChangedMessage e);
    public delegate void GalleryItemAddedDelegate(IGalleryItemModel galleryItemModel);
    public delegate void GalleryItemRemovedDelegate(IGalleryItemModel galleryItemModel);
    public delegate void GalleryItemRenamedDelegate(string oldName, string newName, IGalleryItemModel galleryItemModel);
    /// <summary>
    /// The index is int here and in ColumnResizedDelegate but ushort in ColumnRemovedDelegate, so
    /// passing an int index on requires a cast, which wraps values outside 0 to 65535 in an
    /// unchecked context.
    /// </summary>
    public delegate void ColumnInsertedDelegate(int index, ushort rows);
    public delegate void ColumnRemovedDelegate(ushort index);
    public delegate void ColumnResizedDelegate(int index, int rows);
    public delegate void FloorsModified(IRoomCollectionModel floor);
    public delegate void GroundFloorModified(IVenueElementKey groundFloorKey);
    /// <summary>
    /// The three audition handlers have the same (object, EventArgs) parameters as
    /// System.EventHandler but are distinct types, so none is interchangeable with EventHandler or
    /// with the others without wrapping.
    /// </summary>
    public delegate void AuditionStatusChangedEventHandler(object sender, EventArgs e);
    public delegate void AuditionPositionChangedEventHandler(object sender, EventArgs e);
    public delegate void AuditionMeterChangedEventHandler(object sender, EventArgs e);
    public delegate void AllCallbacksFinished();
    public delegate void DeserializationCompletionCallback();
    public delegate void DeserializationBreadcrumbCallback(object newIdentity);
    /// <summary>
    /// HandleObjectDisposing and HandleObjectDisposed have identical signatures and are told apart
    /// only by their type, so a subscriber attached to the wrong one would compile but be called at
    /// the other point.
    /// </summary>
    public delegate void HandleObjectDisposing(Utilities.IQNetAddress objAddress);
    public delegate void HandleObjectDisposed(Utilities.IQNetAddress objAddress);
}
