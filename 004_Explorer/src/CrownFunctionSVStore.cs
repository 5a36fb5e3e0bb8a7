/*
 * For each crown device with presets, builds a group function state variable with one
 * recall-preset FSV per preset, and shows them as explorer items under the device's tree item.
 * TryAddItemToCrownStore builds a DevicePresetGroup for the device. It also registers handlers so
 * the group's value follows the device's last-recalled preset and each preset FSV's name follows
 * its preset name SV. TryRemoveItemFromCrownStore goes through an undoable command: it disposes
 * the group's FSVs and saves their keys in _undoDeviceGroupMappingStore, and a later add passes
 * those keys back to the FSV factory. ToXml and ResetFromXml save and restore the FSV keys, but
 * ResetFromXml needs every group to exist already and only rebinds it.
 */
using Caliburn.Micro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace Explorer {
    public class CrownFunctionSVStore : ICrownFunctionSVStore {
        /// <summary>
        /// Maps each crown device key to its preset group. An entry exists only for a device with
        /// at least one preset, and it stays until the removal command's Execute disposes and
        /// removes it.
        /// </summary>
        private Dictionary<IVenueElementKey, DevicePresetGroup> _devicePresetStore = new Dictionary<IVenueElementKey, DevicePresetGroup>();
        /// <summary>
        /// Holds, for each device that has been removed, the group and preset FSV keys it had.
        /// AddItemToCrownStore hands these keys back to MakeFunctionSV when the device is added
        /// again. The removal command's Unexecute puts back or deletes the entry.
        /// </summary>
        private Dictionary<IVenueElementKey, UndoableDeviceGroupMapping> _undoDeviceGroupMappingStore = new Dictionary<IVenueElementKey, UndoableDeviceGroupMapping>();

        private INodeEvents _nodeEvents;
        private INodeAggregator _ncm;
        private IPreferences _preferences;
        private IWindowGovernor _windowGovernor;
        private IStateMachine _stateMachine;
        private IControlLinkManager _clm;
        private IStateVariableChangedNotificationService _svChangedService;
        private IFunctionStateVariableFactory _fsvFactory;
        private IVenueElementKeyFactory _venueElementKeyFactory;
        private IFSVExplorerService _fsvExplorerService;

        /// <summary>
        /// Observers notified after each preset rename. Nothing prevents duplicates, so an observer
        /// subscribed twice is notified twice.
        /// </summary>
        private List<IObserveCrownFunctionSVStore> _observers = new List<IObserveCrownFunctionSVStore>();

        public CrownFunctionSVStore(INodeEvents nodeEvents,
                                    INodeAggregator ncm,
                                    IPreferences preferences,
                                    IWindowGovernor windowGovernor,
                                    IStateMachine stateMachine,
                                    IControlLinkManager clm,
                                    IStateVariableChangedNotificationService svChangedService,
                                    IFunctionStateVariableFactory fsvFactory,
                                    IVenueElementKeyFactory venueElementKeyFactory,
                                    IFSVExplorerService fsvExplorerService)
        {
            _nodeEvents = nodeEvents;
            _ncm = ncm;
            _preferences = preferences;
            _windowGovernor = windowGovernor;
            _stateMachine = stateMachine;
            _clm = clm;
            _svChangedService = svChangedService;
            _fsvFactory = fsvFactory;
            _venueElementKeyFactory = venueElementKeyFactory;
            _fsvExplorerService = fsvExplorerService;
        }

        #region ICrownFunctionSVStore Interface Methods

        /// <summary>
        /// Only a model that is both an IVenueItem and an ICrownBaseNode is handled; any other
        /// explorer item is ignored.
        /// </summary>
        public void TryAddItemToCrownStore(IVenueExplorerItem item) {
            if (item.Model is IVenueItem && item.Model is ICrownBaseNode) {
                ICrownBaseNode crown = item.Model as ICrownBaseNode;
                if (_devicePresetStore.ContainsKey(crown.Key)) {
                    // Occassionally, an explorer item that has been added and removed
                    // will just be re-added to the tree and never fire its Added event.  
                    // Because of this, it will still exist in the store.  Obviously,
                    // we don't want to add it again to the store because otherwise it
                    // will have two explorer items for the same fsv key and the
                    // same explorer item as well if we go on as usual.
                    IFunctionStateVariableExplorerItem groupExplorerItem = _devicePresetStore[crown.Key].GroupExplorerItem;
                    // Reparenting the existing group explorer item under the new tree item
                    // reconnects the tree without building new FSVs or adding second subscriptions
                    // for the same SVs.
                    groupExplorerItem.Parent = item;
                    item.Children.Add(groupExplorerItem);
                } else {
                    AddItemToCrownStore(item, crown);
                }
            }
        }

        /// <summary>
        /// SIDE EFFECTS: subscribes for IDeviceStateVariable notifications.
        /// </summary>
        private void AddItemToCrownStore(IVenueExplorerItem explorerItem, ICrownBaseNode venueItem) {
            List<ushort> presetNumbers = GetPresetNumbers(venueItem);
            // A device without presets gets no group, no subscriptions and no store entry, so
            // GetPresetNumber and GetChildPresetSVsFromGroupSV throw KeyNotFoundException for it.
            if (presetNumbers.Count == 0) {
                return;
            }

            // Starts empty and is handed to MakeFunctionSV as is. CreateDevicePresetSVs then adds
            // one recall function per preset, and ProvideNewFunctionList later gives the filled
            // list to the group FSV.
            List<ISVFunction> groupFunctions = new List<ISVFunction>();
            IVenueElementKey undoKey = null;
            // For a device never removed, undoKey stays null. After a removal, it holds the group
            // FSV key recorded by the removal command, so the factory receives the key the group
            // had before.
            if (_undoDeviceGroupMappingStore.ContainsKey(venueItem.Key)) {
                undoKey = _undoDeviceGroupMappingStore[venueItem.Key].GroupSVKey;
            }
            undoKey = _fsvFactory.MakeFunctionSV(
                (ushort)SVType.CROWN_SELECTION_BUTTON,
                "Presets",
                groupFunctions,
                FunctionSVMode.Calculated,
                FSVPathLabelBehaviorType.CrownPresetRecallRangeIndicator,
                SVFLAGS2.HQClear | SVFLAGS2.HQClear,
                venueItem.Key,
                undoKey);
            // The FSV is found by the key MakeFunctionSV returned; that same key is stored as the
            // group's GroupSVKey below.
            IFunctionStateVariable groupSV = _fsvFactory.FindFSV(undoKey);
            IFunctionStateVariableExplorerItem groupExplorerItem = groupSV.MakeExplorerItem(explorerItem,
                                                                                            _windowGovernor,
                                                                                            _preferences,
                                                                                            _stateMachine);

            ICrownBaseNode baseCrown = venueItem;
            IDeviceStateVariable lastPresetRecalledSV = baseCrown.GetLastPresetSV();
            // Every change of the device's last-recalled preset SV reaches
            // LastPresetRecalledSVChangeHandler, which finds the group again in _devicePresetStore
            // by the device key.
            _svChangedService.SubscribeForGuiThreadSvChangeNotification(lastPresetRecalledSV, LastPresetRecalledSVChangeHandler);

            DevicePresetGroup crownEntry = new DevicePresetGroup(
                groupExplorerItem,
                venueItem.Key,
                undoKey,
                _fsvFactory,
                _clm,
                _fsvExplorerService,
                _ncm);
            // Dictionary.Add throws on a duplicate key; TryAddItemToCrownStore checks for the key
            // before calling here.
            _devicePresetStore.Add(venueItem.Key, crownEntry);

            // Adds one recall function to groupFunctions and one entry to crownEntry for each
            // preset number, in the order GetPresetNumbers returned them.
            CreateDevicePresetSVs(
                venueItem,
                presetNumbers,
                groupFunctions,
                crownEntry,
                groupExplorerItem);

            // The group FSV gets its full set of recall functions only here, after every preset
            // FSV has been built.
            groupSV.ProvideNewFunctionList(groupFunctions);

            // Sets the group value from the device's current last-recalled preset, so the group is
            // correct from the start and not only after the next change notification.
            SetGroupSVValueToLastRecalledPresetSVValue(
                lastPresetRecalledSV,
                groupSV);

            // Done last, once the group FSV and every preset FSV exist, so the control link
            // manager receives all of them.
            crownEntry.AttachSVsToYearningControls();
        }

        private void CreateDevicePresetSVs(
            ICrownBaseNode venueItem,
            List<ushort> presetNumbers,
            List<ISVFunction> groupFunctions,
            DevicePresetGroup presetGroup,
            IFunctionStateVariableExplorerItem groupExplorerItem) {
            foreach (ushort nr in presetNumbers) {
                // The preset name is read once here to name the FSV and its function; later
                // renames arrive through PresetNameSVChangeHandler.
                IDeviceStateVariable presetNameSV = venueItem.GetPresetNameSV(nr);
                string presetName = presetNameSV.Value.ToString();
                RecallCrownDevicePresetFunction function = new RecallCrownDevicePresetFunction(
                    presetName,
                    venueItem.Key,
                    nr,
                    _ncm);
                groupFunctions.Add(function);

                IVenueElementKey undoKey = null;
                // The per-preset key is looked up by preset number, which is how
                // UndoRemoveItemFromCrownStore recorded it; a preset with no recorded key passes
                // null.
                if (_undoDeviceGroupMappingStore.ContainsKey(venueItem.Key) &&
                    _undoDeviceGroupMappingStore[venueItem.Key].ContainsKey(nr)) {
                    undoKey = _undoDeviceGroupMappingStore[venueItem.Key][nr];
                }
                undoKey = _fsvFactory.MakeFunctionSV(
                    (ushort)SVType.CROWN_RECALL_PRESET_BUTTON,
                    presetName,
                    new List<ISVFunction> { function },
                    FunctionSVMode.Controlling,
                    FSVPathLabelBehaviorType.CrownRecallPreset,
                    SVFLAGS2.HQClear | SVFLAGS2.HQClear,
                    venueItem.Key,
                    undoKey);

                IFunctionStateVariable presetSV = _fsvFactory.FindFSV(undoKey);
                IFunctionStateVariableExplorerItem presetExplorerItem = presetSV.MakeExplorerItem(groupExplorerItem,
                                                                                                  _windowGovernor,
                                                                                                  _preferences,
                                                                                                  _stateMachine);
                // Entries are keyed by the preset name SV's ID, not by the preset number, because
                // PresetNameSVChangeHandler finds the entry from the ID of the SV that changed. A
                // repeated ID makes Add throw.
                presetGroup.Add(presetNameSV.ID, nr, undoKey, presetExplorerItem);

                _svChangedService.SubscribeForGuiThreadSvChangeNotification(presetNameSV, PresetNameSVChangeHandler);
            }
        }

        /// <summary>
        /// An unknown key is ignored. Otherwise the removal is wrapped in an undoable command and
        /// given to Caretaker.Instance.ExecuteAdd; the group is disposed and dropped from the store
        /// only inside the command's Execute.
        /// </summary>
        public void TryRemoveItemFromCrownStore(IVenueElementKey key) {
            if (_devicePresetStore.ContainsKey(key)) {
                DevicePresetGroup removed = _devicePresetStore[key];
                Caretaker.Instance.ExecuteAdd(
                    new UndoRemoveItemFromCrownStore(
                        key,
                        removed,
                        this));
            }
        }

        /// <summary>
        /// Converts each preset name SV ID to its preset number with PresetNameIDToPresetNr,
        /// keeping the order GetPresetNameIDs returns. An item that isn't a crown node, or has no
        /// presets, gives an empty list.
        /// </summary>
        private List<ushort> GetPresetNumbers(IVenueItem item) {
            ICrownBaseNode crown = item as ICrownBaseNode;
            List<ushort> presetNumbers = new List<ushort>();
            if (crown != null && crown.HasPresets) {
                ushort[] presetNameIDs = crown.GetPresetNameIDs();
                foreach (ushort presetNameID in presetNameIDs) {
                    ushort presetNumber = crown.PresetNameIDToPresetNr(presetNameID);
                    presetNumbers.Add(presetNumber);
                }
            }
            return presetNumbers;
        }

        /// <summary>
        /// Undoable removal of one device's group. It snapshots the group's FSV keys when it is
        /// built, so a later re-add of the device can reuse them.
        /// </summary>
        class UndoRemoveItemFromCrownStore : ICommand, ILoadContrioServer {
            private IVenueElementKey _deviceKey;
            private CrownFunctionSVStore _store;
            private UndoableDeviceGroupMapping _postUndoMap;
            private UndoableDeviceGroupMapping _preUndoMap;

            /// <summary>
            /// The group is read here, before Execute disposes it, so the post map holds the group
            /// FSV key and every preset number's FSV key.
            /// </summary>
            public UndoRemoveItemFromCrownStore(IVenueElementKey deviceKey, DevicePresetGroup group, CrownFunctionSVStore store) {
                _deviceKey = deviceKey;
                _store = store;

                // Keeps whatever mapping an earlier removal left, so Unexecute can put it back;
                // null means there was none.
                if (_store._undoDeviceGroupMappingStore.ContainsKey(deviceKey)) {
                    _preUndoMap = _store._undoDeviceGroupMappingStore[deviceKey];
                } else {
                    _preUndoMap = null;
                }

                _postUndoMap = new UndoableDeviceGroupMapping(deviceKey, group.GroupSVKey);
                foreach (DevicePresetEntry entry in group) {
                    _postUndoMap.Add(entry.PresetNumber, entry.PresetSVKey);
                }
            }

            /// <summary>
            /// Dispose runs before Remove. If the key is missing or Dispose throws, the exception
            /// is reported, the remaining steps are skipped and true is still returned.
            /// </summary>
            public bool Execute() {
                try {
                    _store._devicePresetStore[_deviceKey].Dispose();
                    _store._devicePresetStore.Remove(_deviceKey);
                    _store._undoDeviceGroupMappingStore[_deviceKey] = _postUndoMap;
                } catch (Exception e) {
                    ExceptionTracker.Send(e);
                }
                return true;
            }

            /// <summary>
            /// Unexecute doesn't rebuild the group. If the device is already back in the store, its
            /// FSVs are attached to controls again, and the mapping is restored to what it was
            /// before Execute.
            /// </summary>
            public bool Unexecute() {
                if (_store._devicePresetStore.ContainsKey(_deviceKey)) {
                    DevicePresetGroup crownGroup = _store._devicePresetStore[_deviceKey];
                    // Technically, they shouldn't, but I put this in here because 
                    // there is a bug in the venue explorer tree view where items
                    // are added and removed and seemingly disconnected from the view
                    // but they are not removed and thus when they are reattached, 
                    // they have not been informed that they were ever detached - thus
                    // they do not reattach themselves as filling their role as a
                    // a conneciton between the fsv they represent and itself.
                    crownGroup.AttachSVsToYearningControls();
                }

                if (_preUndoMap != null) {
                    _store._undoDeviceGroupMappingStore[_deviceKey] = _preUndoMap;
                } else {
                    _store._undoDeviceGroupMappingStore.Remove(_deviceKey);
                }

                return true;
            }
        }

        /// <summary>
        /// Collects all information about a crown device's entire preset group.
        /// Has the ability to dispose of a preset groups fsvs and attach all
        /// of these fsvs to existing controlling controls.
        /// </summary>
        class DevicePresetGroup : IEnumerable<DevicePresetEntry> {
            // key for the crown device
            public IVenueElementKey DeviceKey;
            // key for the explorer item's function state variable
            public IVenueElementKey GroupSVKey;
            /// <summary>
            /// ResetFromXml replaces this with the explorer item that RemakeExplorerItem returns.
            /// </summary>
            public IFunctionStateVariableExplorerItem GroupExplorerItem;

            /// <summary>
            /// Resolved through ServiceLocator on every access instead of being held by the
            /// instance.
            /// </summary>
            protected static IVenueElementKeyFactory KeyFactory {
                get {
                    return ServiceLocator.Instance.GetService<IVenueElementKeyFactory>();
                }
            }
            protected static IHiQnetStateVariableCollectionManager HQStateVariableManager {
                get {
                    return ServiceLocator.Instance.GetService<IHiQnetStateVariableCollectionManager>();
                }
            }

            /// <summary>
            /// Keyed by preset name SV ID; each entry holds the preset number, the preset FSV key
            /// and the preset's explorer item.
            /// </summary>
            private Dictionary<ushort, DevicePresetEntry> _presetEntries;
            private IFunctionStateVariableFactory _fsvFactory;
            private IControlLinkManager _clm;
            private IFSVExplorerService _fsvExplorerService;
            private INodeAggregator _ncm;

            public DevicePresetGroup(
                IFunctionStateVariableExplorerItem groupExplorerItem,
                IVenueElementKey deviceKey,
                IVenueElementKey groupSVKey,
                IFunctionStateVariableFactory fsvFactory,
                IControlLinkManager clm,
                IFSVExplorerService fsvExplorerService,
                INodeAggregator ncm) {
                DeviceKey = deviceKey;
                GroupSVKey = groupSVKey;
                GroupExplorerItem = groupExplorerItem;
                _fsvFactory = fsvFactory;
                _clm = clm;
                _presetEntries = new Dictionary<ushort, DevicePresetEntry>();
                _fsvExplorerService = fsvExplorerService;
                _ncm = ncm;
            }

            /// <summary>
            /// The getter throws KeyNotFoundException for an unknown ID; the setter adds a new
            /// entry or replaces an existing one.
            /// </summary>
            public DevicePresetEntry this[ushort i] {
                get {
                    return _presetEntries[i];
                }
                set {
                    if (_presetEntries.ContainsKey(i)) {
                        _presetEntries[i] = value;
                    } else {
                        _presetEntries.Add(i, value);
                    }
                }
            }

            /// <summary>
            /// Builds a new list on every read, looking up each preset FSV by its current key in
            /// dictionary order.
            /// </summary>
            public List<IFunctionStateVariable> PresetRecallSVs {
                get {
                    return (from entry in _presetEntries.Values
                            select _fsvFactory.FindFSV(entry.PresetSVKey))
                           .ToList<IFunctionStateVariable>();
                }
            }

            /// <summary>
            /// Throws ArgumentException if the name SV ID is already present.
            /// </summary>
            public void Add(ushort presetNameSVID, ushort presetNumber, IVenueElementKey presetSVKey, IFunctionStateVariableExplorerItem explorerItem) {
                _presetEntries.Add(presetNameSVID, new DevicePresetEntry(presetNumber, presetSVKey, explorerItem));
            }

            public void Remove(ushort presetNameSVID) {
                _presetEntries.Remove(presetNameSVID);
            }

            public List<ushort> PresetNumbers {
                get {
                    return (from entry in _presetEntries.Values
                            select entry.PresetNumber).ToList<ushort>();
                }
            }

            /// <summary>
            /// Disposes only the FSVs and skips any key that no longer resolves. The entries and
            /// keys stay in the dictionary.
            /// </summary>
            public void Dispose() {
                IFunctionStateVariable svObject = _fsvFactory.FindFSV(GroupSVKey);
                if (svObject != null) {
                    svObject.Dispose();
                }

                IFunctionStateVariable sv;
                foreach (IVenueElementKey presetKey in from entry in _presetEntries.Values
                                                       select entry.PresetSVKey) {
                    sv = _fsvFactory.FindFSV(presetKey);
                    if (sv != null) {
                        sv.Dispose();
                    }
                }
            }

            /// <summary>
            /// Passes the group FSV first and then each preset FSV, each looked up by its current
            /// key, so after ResetFromXml changes keys the newly bound FSVs are the ones attached.
            /// </summary>
            public void AttachSVsToYearningControls() {
                _clm.AttachStateVariableToYearningControls(_fsvFactory.FindFSV(GroupSVKey));

                foreach (IVenueElementKey presetKey in from entry in _presetEntries.Values
                                                       select entry.PresetSVKey) {
                    _clm.AttachStateVariableToYearningControls(_fsvFactory.FindFSV(presetKey));
                }
            }

            public IEnumerator<DevicePresetEntry> GetEnumerator() {
                return _presetEntries.Values.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return _presetEntries.Values.GetEnumerator();
            }


            /// <summary>
            /// Preset numbers aren't written; ResetFromXml matches entries by PresetNameSVID
            /// instead. For example, a group with two presets becomes one PresetGroup element with
            /// an FSVKey attribute and two PresetEntry children.
            /// </summary>
            public XElement ToXml() {
                XElement element = new XElement(CrownStoreXmlStrings.PRESET_GROUP);
                element.SetAttributeValue(CrownStoreXmlStrings.FSV_KEY, GroupSVKey.ToXmlAttributeString());

                XElement entryElement;
                foreach (ushort presetNameSVID in _presetEntries.Keys) {
                    entryElement = new XElement(CrownStoreXmlStrings.PRESET_ENTRY);
                    entryElement.SetAttributeValue(CrownStoreXmlStrings.PRESET_NAME_SVID, presetNameSVID);
                    entryElement.SetAttributeValue(CrownStoreXmlStrings.FSV_KEY, _presetEntries[presetNameSVID].PresetSVKey.ToXmlAttributeString());
                    element.Add(entryElement);
                }

                return element;
            }

            /// <summary>
            /// Rebinds an existing group to the FSVs named in saved XML without creating entries.
            /// Every PresetNameSVID read must already be in _presetEntries, or the indexer throws.
            /// </summary>
            public void ResetFromXml(XElement xmlBlock, IWindowGovernor windowGovernor, IPreferences preferences, IStateMachine stateMachine) {
                // Files loaded with a version below 15 name the FSV by object address and ID
                // attributes, resolved through the legacy helper. If that gives null, the failure
                // is logged and GroupSVKey keeps its current value.
                if (VenueFileHeader.loadingVersion < 15f) {
                    uint svObjAddress = uint.Parse(xmlBlock.Attribute(CrownStoreXmlStrings.FSV_OBJ_ADDRESS).Value);
                    ushort svPidValue = ushort.Parse(xmlBlock.Attribute(CrownStoreXmlStrings.FSV_ID).Value);
                    IVenueElementKey fsvKey = _fsvFactory.Pre14LegacyFileLoadHelper_FindSVKey(svObjAddress, svPidValue);
                    if (fsvKey != null) {
                        GroupSVKey = fsvKey;
                    } else {
                        TelnetLog.Fail("Error loading legacy file");
                    }
                } else {
                    GroupSVKey = KeyFactory.MakeKeyFromString(
                        xmlBlock.Attribute(CrownStoreXmlStrings.FSV_KEY).Value,
                        VenueElementKeyType.StateVariableKey);
                } 

                // The old preset explorer items are detached and removed before the group item is
                // remade; the loop below creates new ones under the remade item.
                foreach (ITreeViewItem child in GroupExplorerItem.Children) {
                    child.Parent = null;
                }
                GroupExplorerItem.Children.Clear();

                IFunctionStateVariable svObject = _fsvFactory.FindFSV(GroupSVKey);
                GroupExplorerItem = svObject.RemakeExplorerItem(GroupExplorerItem, windowGovernor, preferences, stateMachine);

                // Collects the functions of every rebound preset FSV, in XML order, to replace the
                // group's function list at the end.
                List<ISVFunction> functions = new List<ISVFunction>();
                ushort presetKey;
                IVenueElementKey key;
                foreach (XElement entryElement in xmlBlock.Elements(CrownStoreXmlStrings.PRESET_ENTRY)) {
                    presetKey = ushort.Parse(entryElement.Attribute(CrownStoreXmlStrings.PRESET_NAME_SVID).Value);
                    // Reset for each entry. If the legacy lookup fails it stays null and is still
                    // stored as the entry's key.
                    key = null;

                    if (VenueFileHeader.loadingVersion < 15f) {
                        uint svObjectAddress = uint.Parse(entryElement.Attribute(CrownStoreXmlStrings.FSV_OBJ_ADDRESS).Value);
                        ushort svPid = ushort.Parse(entryElement.Attribute(CrownStoreXmlStrings.FSV_ID).Value);
                        IVenueElementKey fsvKey = _fsvFactory.Pre14LegacyFileLoadHelper_FindSVKey(svObjectAddress, svPid);
                        if (fsvKey != null) {
                            key = fsvKey;
                        } else {
                            TelnetLog.Fail("Error loading legacy file");
                        }
                    } else {
                        key = KeyFactory.MakeKeyFromString(
                            entryElement.Attribute(CrownStoreXmlStrings.FSV_KEY).Value,
                            VenueElementKeyType.StateVariableKey);
                    }

                    // Entries whose IDs don't appear in the XML keep their old keys, but they get
                    // no new explorer item and add nothing to the group's function list.
                    _presetEntries[presetKey].PresetSVKey = key;
                    IFunctionStateVariable presetSVObject = _fsvFactory.FindFSV(key);
                    functions.AddRange(presetSVObject.Functions);

                    IFunctionStateVariable presetFSVObject = _fsvFactory.FindFSV(_presetEntries[presetKey].PresetSVKey);
                    _presetEntries[presetKey].DevicePresetExplorerItem = presetFSVObject.MakeExplorerItem(GroupExplorerItem,
                                                                                                          windowGovernor,
                                                                                                          preferences,
                                                                                                          stateMachine);
                }

                // The group's recall functions are replaced only after every entry has been
                // rebound.
                _fsvFactory.FindFSV(GroupSVKey).ProvideNewFunctionList(functions);
            }
        }

        /// <summary>
        /// Holds one preset's number, FSV key and explorer item; ResetFromXml reassigns the key and
        /// the explorer item.
        /// </summary>
        class DevicePresetEntry {
            public ushort PresetNumber;
            public IVenueElementKey PresetSVKey;
            public IFunctionStateVariableExplorerItem DevicePresetExplorerItem;

            public DevicePresetEntry(ushort presetNumber, IVenueElementKey presetSVKey, IFunctionStateVariableExplorerItem devicePresetExplorerItem) {
                PresetNumber = presetNumber;
                PresetSVKey = presetSVKey;
                // needs to be settable
                DevicePresetExplorerItem = devicePresetExplorerItem;
            }
        }

        /// <summary>
        /// Maps preset number to preset FSV key, together with the device and group keys, as
        /// recorded at removal. AddItemToCrownStore reads GroupSVKey and the per-number keys from
        /// it.
        /// </summary>
        class UndoableDeviceGroupMapping : Dictionary<ushort, IVenueElementKey> {
            // The device key that represents the crown device in the dictionary above
            public readonly IVenueElementKey DeviceKey;
            public readonly IVenueElementKey GroupSVKey;
            public UndoableDeviceGroupMapping(IVenueElementKey deviceKey, IVenueElementKey groupSVKey) {
                DeviceKey = deviceKey;
                GroupSVKey = groupSVKey;
            }
        }

        /// <summary>
        /// Finds the owner device, then scans its group for the entry whose PresetSVKey equals
        /// fsv.Key. An owner that isn't in the store throws KeyNotFoundException. An unknown owner,
        /// or no matching entry, is logged and returns 0.
        /// </summary>
        public ushort GetPresetNumber(IFunctionStateVariable fsv) {
            INode device = GetDeviceFromFunctionSV(fsv);

            if (device != null) {
                DevicePresetGroup group = _devicePresetStore[device.Key];
                foreach (DevicePresetEntry entry in group) {
                    if (entry.PresetSVKey.Equals(fsv.Key)) {
                        return entry.PresetNumber;
                    }
                }
            }

            TelnetLog.Fail("Tried to get a preset number for an invalid function state variable.");
            return 0;
        }

        public INode GetDeviceFromFunctionSV(IFunctionStateVariable fsv) {
            return _ncm.GetNodeByKey(fsv.FunctionOwner);
        }

        /// <summary>
        /// Meant for a group FSV: returns the preset FSVs of its owner device's group. It returns
        /// an empty list if the owner node isn't found and throws if the owner has no group.
        /// </summary>
        public List<IFunctionStateVariable> GetChildPresetSVsFromGroupSV(IFunctionStateVariable fsv) {
            INode device = _ncm.GetNodeByKey(fsv.FunctionOwner);
            if (device != null) {
                DevicePresetGroup group = _devicePresetStore[device.Key];
                return group.PresetRecallSVs;
            }
            return new List<IFunctionStateVariable>();
        }

        #endregion // ICrownFunctionSVStore Interface Methods

        #region ICrownFunctionSVStore Observation Methods
        /// <summary>
        /// Doesn't check for duplicates; UnsubscribeForFSVNameChanges removes one occurrence per
        /// call.
        /// </summary>
        public void SubscribeForFSVNameChanges(IObserveCrownFunctionSVStore observer) {
            _observers.Add(observer);
        }

        public void UnsubscribeForFSVNameChanges(IObserveCrownFunctionSVStore observer) {
            _observers.Remove(observer);
        }
#endregion // ICrownFunctionSVStore Observation Methods

        #region ICrownFunctionSVStore Event Handlers

        public void LastPresetRecalledSVChangeHandler(object sender, IDeviceStateVariable stateVariable, eSvChangeType type) {
            try {
                // Only GuiThreadInternalRelation changes update the group. A termination notice
                // unsubscribes this handler from that SV, and any other change type is ignored.
                if (type.Equals(eSvChangeType.GuiThreadInternalRelation)) {
                    if (stateVariable.Parent.INode != null) {
                        // Removal from the store doesn't unsubscribe this handler, so a later
                        // change for a removed device makes this lookup throw; the catch reports
                        // it.
                        DevicePresetGroup group = _devicePresetStore[stateVariable.Parent.INode.Key];
                        IFunctionStateVariable groupSV = _fsvFactory.FindFSV(group.GroupSVKey);

                        SetGroupSVValueToLastRecalledPresetSVValue(stateVariable, groupSV);
                    }
                } else if (type.Equals(eSvChangeType.DevicePresetTerminationNotification)) {
                    _svChangedService.UnsubscribeForSvChangeNotification(stateVariable, LastPresetRecalledSVChangeHandler);
                }
            } catch (Exception e) {
                ExceptionTracker.Send(e);
            }
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException for values outside 0 to 255. When the group
        /// value already matches, nothing is written and no notification fires.
        /// </summary>
        private static void SetGroupSVValueToLastRecalledPresetSVValue(
            IDeviceStateVariable lastRecalledPresetSV,
            IFunctionStateVariable groupSV) {
            // Worked example: a last-preset value of 3 gives group index 2, so the device's
            // numbering is one higher than the group's index. A last-preset value of 0 (no preset
            // recalled yet) wraps to 255, past every preset of the group, so none shows as recalled.
            byte lastRecalledPresetAsID = unchecked((byte)(Convert.ToByte(lastRecalledPresetSV.Value) - 1));
            if (Convert.ToByte(groupSV.Value) != lastRecalledPresetAsID) {
                groupSV.SetValueWithoutCallingFunctions(lastRecalledPresetAsID);
                groupSV.FireChangeNotification(null, eSvChangeType.GuiThreadInternalRelation);
            }
        }

        public void PresetNameSVChangeHandler(object sender, IDeviceStateVariable stateVariable, eSvChangeType type) {
            try {
                // Same split as the last-preset handler: relation changes rename, a termination
                // notice unsubscribes, and other types are ignored.
                if (type.Equals(eSvChangeType.GuiThreadInternalRelation)) {
                    var key = stateVariable.Parent.INode;

                    if (key != null) {
                        DevicePresetGroup group = _devicePresetStore[key.Key];
                        // The entry is found by the ID of the name SV that changed, which matches
                        // the key CreateDevicePresetSVs used.
                        DevicePresetEntry entry = group[stateVariable.ID];
                        IFunctionStateVariable presetFSVObject = _fsvFactory.FindFSV(entry.PresetSVKey);

                        // Both the FSV name and its function names are updated, so the FSV and its
                        // recall function carry the new preset name.
                        presetFSVObject.Name = stateVariable.Value.ToString();
                        presetFSVObject.ProvideNewFunctionNames(new List<string> { presetFSVObject.Name });
                        // After the rename, the group's FSVs are attached again. A DisplayName
                        // change is then raised on the explorer item, and the cast throws if the
                        // item lacks INotifyPropertyChangedEx. Finally a NameChange notification
                        // fires and observers are told in subscription order.
                        group.AttachSVsToYearningControls();
                        ((INotifyPropertyChangedEx)entry.DevicePresetExplorerItem).NotifyOfPropertyChange("DisplayName");
                        presetFSVObject.FireChangeNotification(null, eSvChangeType.NameChange);

                        _observers.ForEach(observer => {
                            observer.AppriseOfFSVNameChange();
                        });
                    }
                } else if (type.Equals(eSvChangeType.DevicePresetTerminationNotification)) {
                    _svChangedService.UnsubscribeForSvChangeNotification(stateVariable, PresetNameSVChangeHandler);
                }
            } catch (Exception e) {
                ExceptionTracker.Send(e);
            }

        }
        #endregion // ICrownFunctionSVStore Event Handlers

        /// <summary>
        /// Writes one StoreItem per device, holding the device key's XML and then the group's XML,
        /// in dictionary order.
        /// </summary>
        public XElement ToXml() {
            XElement element = new XElement(CrownStoreXmlStrings.CROWN_STORE);
            XElement entryElement;
            foreach (IVenueElementKey deviceKey in _devicePresetStore.Keys) {
                entryElement = new XElement(CrownStoreXmlStrings.STORE_ITEM);
                entryElement.Add(deviceKey.ToXml());
                entryElement.Add(_devicePresetStore[deviceKey].ToXml());
                element.Add(entryElement);
            }
            return element;
        }

        /// <summary>
        /// Expects TryAddItemToCrownStore to have filled the store for every device in the XML
        /// already; this only rebinds keys. Each device key is read from the HiQnetDeviceKey child
        /// element.
        /// </summary>
        public void ResetFromXml(XElement xmlBlock) {
            IVenueElementKey key;
            IFunctionStateVariable groupSVObject;
            IDeviceStateVariable lastPresetRecalledSVObject;

            foreach (XElement entryElement in xmlBlock.Elements(CrownStoreXmlStrings.STORE_ITEM)) {
                key = _venueElementKeyFactory.MakeKeyFromXml(entryElement.Element("HiQnetDeviceKey"));

                TelnetLog.Assert(_devicePresetStore.ContainsKey(key));
                // An unknown device key stops the whole load with return: earlier StoreItems stay
                // applied and later ones are never read.
                if (!_devicePresetStore.ContainsKey(key)) {
                    return;
                }

                _devicePresetStore[key].ResetFromXml(entryElement.Element(CrownStoreXmlStrings.PRESET_GROUP),
                                                     _windowGovernor,
                                                     _preferences,
                                                     _stateMachine);

                groupSVObject = _fsvFactory.FindFSV(_devicePresetStore[key].GroupSVKey);
                // If the node isn't an ICrownBaseNode, the as cast gives null and GetLastPresetSV
                // throws.
                lastPresetRecalledSVObject = (_ncm.GetByElementKey(key) as ICrownBaseNode).GetLastPresetSV();

                // Sets the group value again after rebinding, since the group FSV may now be a
                // different object.
                SetGroupSVValueToLastRecalledPresetSVValue(lastPresetRecalledSVObject, groupSVObject);
            }
        }

        /// <summary>
        /// Both ToXml and ResetFromXml use these names, so renaming any of them stops saved files
        /// from loading. FSV_OBJ_ADDRESS and FSV_ID are only read, for files below version 15.
        /// </summary>
        public static class CrownStoreXmlStrings {
            public const string CROWN_STORE = "CrownStore";
            public const string STORE_ITEM = "StoreItem";
            public const string PRESET_GROUP = "PresetGroup";
            public const string PRESET_ENTRY = "PresetEntry";
            public const string PRESET_NAME_SVID = "PresetNameSVID";
            public const string FSV_OBJ_ADDRESS = "FSVObjAddress";
            public const string FSV_KEY = "FSVKey";
            public const string FSV_ID = "FSVID";
        }
    }
}
