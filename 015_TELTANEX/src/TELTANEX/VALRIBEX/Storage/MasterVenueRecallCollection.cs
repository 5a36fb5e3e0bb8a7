/*
 * Keeps the venue's master venue recalls. Each recall gets its own function state variable, and
 * one shared preset-group state variable lists every recall's function, ordered by recall number.
 * Add, Remove and name or number change notices keep three things in step: the collection, the
 * recall-to-key map and the number-to-index map. Each then rebuilds the group's function list and
 * tells subscribed observers. Initialize or FromXml must set the group key before PresetGroupSV
 * returns anything. A separate store maps group names to per-recall parameter preset selections.
 * It is saved with the recalls and kept current by preset service callbacks and by column-removal
 * messages, which record undo entries.
 */
namespace TELTANEX.VALRIBEX.Storage
{
    using Foundation;
    using Foundation.Interfaces;

    using System;
    using System.Collections;
    using System.Collections.Generic;

    using System.Linq;

    using System.Xml;
    using System.Xml.Linq;

    using Interfaces;
    using global::Utilities;

    using Caliburn.Micro;

    /// <summary>
    /// One stored parameter preset selection for a recall within a group. PresetNumber matches a
    /// recall's uVenueRecall, which Remove and the lookups compare against. PresetKey may be null,
    /// in which case ToXml omits that attribute.
    /// </summary>
    public class ParameterPresetData
    {
        public ushort PresetNumber { get; set; }
        public string PresetName { get; set; }

        public IRalrarexPresetKey PresetKey { get; set; }

        public ParameterPresetData()
        {
        }
    }

    /// <summary>
    /// Subscribes to the event aggregator in the constructor and to the preset service on a later
    /// idle pass; Dispose unsubscribes from the preset service.
    /// </summary>
    public class MasterVenueRecallCollection : IDisposable, IHaveDefaultState, IDependency, IObserveVenueRecalls, IHandledAllParameterPresetChangedEvents, IHandle<ExplorerPresetColumnRemovingMessage>
    {
        #region Events
        /// <summary>
        /// Raised with the recall number by Remove and, for every recall, by Clear and so by
        /// Dispose and RevertToDefault, even though observers get no removal notice in those cases.
        /// </summary>
        public event VenueRecallRemovedDelegate PresetRemoved;
        #endregion Events

        #region Static Access
        /// <summary>
        /// Resolved from the service locator on every access, as are the two factories below.
        /// </summary>
        protected static IVenueElementKeyFactory KeyFactory
        {
            get { return ServiceLocator.Instance.GetService<IVenueElementKeyFactory>(); }
        }

        protected static IRalrarexPresetKeyFactory RalrarexKeyFactory
        {
            get { return ServiceLocator.Instance.GetService<IRalrarexPresetKeyFactory>(); }
        }

        protected static IHiQnetStateVariableCollectionManager HQStateVariableManager
        {
            get { return ServiceLocator.Instance.GetService<IHiQnetStateVariableCollectionManager>(); }
        }
        #endregion Static Access

        #region Construction
        public MasterVenueRecallCollection(IFunctionStateVariableFactory fsvFactory, ISVFunctionFactory functionFactory, IControlLinkManager clm, IEventAggregator events)
        {
            _fsvFactory = fsvFactory;
            _functionFactory = functionFactory;
            _clm = clm;
            _events = events;

            // Subscribing lets Handle(ExplorerPresetColumnRemovingMessage) receive messages from
            // the aggregator.
            _events.Subscribe(this);

            _Collection = new ArrayList();
            _observers = new List<IObserveVenueRecallCollection>();
            _recallsToFSVKeys = new Dictionary<MasterVenueRecall, IVenueElementKey>();
            _recallNumbersToFunctionIndices = new Dictionary<ushort, byte>();

            // The preset service subscription waits for the idle queue, so preset renamed, group
            // renamed and deleted callbacks cannot arrive until that queued call runs.
            IdleMethodManager.Queue(SubscribePresetService);
        }

        private void SubscribePresetService()
        {
            PresetServiceProvider.Instance.Subscribe(this);
        }

        public void Initialize()
        {
            // Creates the shared group state variable with an empty function list under the fixed
            // key specifier; Add and RegenerateFunctionsForPresetGroupSV fill it later. Observers
            // are told only after the key is set, so PresetGroupSV is available to them.
            _presetGroupSVKey = _fsvFactory.MakeFunctionSV(
                                                            PresetGroupKeySpecifier,
                                                            "Venue Presets",
                                                            new List<ISVFunction>(),
                                                            FunctionSVMode.Normal,
                                                            FSVPathLabelBehaviorType.UsePathFromActive,
                                                            SVFLAGS2.NONE,
                                                            null,
                                                            null);
            _observers.ForEach(observer => observer.AppriseOfPresetGroupSVInitialized());
        }

        /// <summary>
        /// Group name to the parameter preset selections stored for recalls in that group; exposed
        /// through ParameterPresetStore and emptied by Clear.
        /// </summary>
        private Dictionary<string, List<ParameterPresetData>> _parameterPresetStore = new Dictionary<string, List<ParameterPresetData>>();
        #endregion Construction

        #region Serialization
        /// <summary>
        /// Writes the group key, then each recall's key directly followed by the recall, then the
        /// parameter preset store. FromXml relies on that key-before-recall order to pair them.
        /// </summary>
        public void ToXml(XmlTextWriter w)
        {
            w.WriteStartElement("MasterVenueRecallCollection");

            // there are a few legacy files out there that don't have a venue recall sv
            if ((PresetGroupSV != null) && (PresetGroupSV.Address != null))
            {
                w.WriteStartElement("PresetGroupSV");
                PresetGroupSV.Key.ToXml().WriteTo(w);
                w.WriteEndElement();
            }

            foreach (MasterVenueRecall v in _Collection)
            {
                // Every recall in _Collection needs a key entry here, or the indexer throws
                // KeyNotFoundException.
                IVenueElementKey k = _recallsToFSVKeys[v];
                k.ToXml().WriteTo(w);
                v.ToXml(w);
            }

            w.WriteStartElement("ParameterPresetStore");
            foreach (KeyValuePair<string, List<ParameterPresetData>> kvp in ParameterPresetStore)
            {
                w.WriteStartElement("Group");
                w.WriteAttributeString("GroupName", kvp.Key);
                foreach (ParameterPresetData pd in kvp.Value)
                {
                    w.WriteStartElement("ParameterPreset");
                    w.WriteAttributeString("PresetNumber", pd.PresetNumber.ToString());
                    w.WriteAttributeString("PresetName", pd.PresetName);
                    if (pd.PresetKey != null)
                    {
                        w.WriteAttributeString("PresetKey", pd.PresetKey.ToXmlAttributeString());
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();

            w.WriteEndElement();
        }

        /// <summary>
        /// Reads forward until the closing MasterVenueRecallCollection tag. Only _Collection is
        /// emptied first; _recallsToFSVKeys and the parameter store keep their existing entries.
        /// </summary>
        public void FromXml(XmlTextReader r)
        {
            _Collection.Clear();
            // A self-closing element has no content, so the collection is left empty.
            if (r.IsEmptyElement)
            {
                return;
            }
            // Holds the key read from a STATE_VARIABLE_ADDRESS element until the next
            // MasterVenueRecall element consumes it.
            IVenueElementKey k = null;
            while (r.Read())
            {
                if (r.NodeType == XmlNodeType.Element && r.Name == "PresetGroupSV")
                {
                    // Steps into the PresetGroupSV element to reach its address child.
                    r.Read();
                    if (r.NodeType == XmlNodeType.Element && r.Name == "STATE_VARIABLE_ADDRESS")
                    {
                        // Before the saved key replaces it, an existing group variable is
                        // announced to observers as removed and then disposed.
                        if (PresetGroupSV != null)
                        {
                            _observers.ForEach(observer => observer.AppriseOfRemovals(new List<IVenueElementKey>() { _presetGroupSVKey }));
                            PresetGroupSV.Dispose();
                            _presetGroupSVKey = null;
                        }
                        // Files whose header loading version is below 15.0 store an address,
                        // resolved to an existing key by object and state variable id; newer files
                        // store the key itself.
                        if (VenueFileHeader.loadingVersion < 15.0f)
                        {
                            // XNode.ReadFrom consumes the whole element and leaves the reader on
                            // the node after it, which the checks below inspect in this same pass.
                            var a = new StateVariableAddress(XNode.ReadFrom(r) as XElement);
                            _presetGroupSVKey = _fsvFactory.Pre14LegacyFileLoadHelper_FindSVKey(a.ObjectAddress.Obj, a.SVID);
                            if (_presetGroupSVKey == null)
                            {
                                TelnetLog.Fail("Failure to load Venue Recall");
                            }
                        }
                        else
                        {
                            _presetGroupSVKey = KeyFactory.MakeKeyFromXml(XNode.ReadFrom(r) as XElement);
                        }

                        _observers.ForEach(observer => observer.AppriseOfPresetGroupSVInitialized());
                    }
                }
                else if (r.NodeType == XmlNodeType.Element && r.Name == "STATE_VARIABLE_ADDRESS")
                {
                    if (VenueFileHeader.loadingVersion < 15.0f)
                    {
                        var a = new StateVariableAddress(XNode.ReadFrom(r) as XElement);
                        k = _fsvFactory.Pre14LegacyFileLoadHelper_FindSVKey(a.ObjectAddress.Obj, a.SVID);
                    }
                    else
                    {
                        k = KeyFactory.MakeKeyFromXml(XNode.ReadFrom(r) as XElement);
                    }
                }

                // This tests the reader's current node, which after XNode.ReadFrom may already be
                // the MasterVenueRecall element following its key.
                if (r.NodeType == XmlNodeType.Element)
                {
                    switch (r.Name)
                    {
                        case "MasterVenueRecall":
                            // XmlConvert.ToUInt16 throws if the attribute is missing or not an
                            // integer from 0 to 65535.
                            ushort uVenueRecall = XmlConvert.ToUInt16(r.GetAttribute("uVenueRecall"));
                            string sName = r.GetAttribute("Name");
                            // With a saved key, the recall is paired with that existing state
                            // variable and no new one is made. Without one, Add builds a fresh
                            // state variable. Resetting k keeps one key from being paired with a
                            // second recall.
                            if (k != null)
                            {
                                var v = new MasterVenueRecall(sName, uVenueRecall);
                                _recallsToFSVKeys.Add(v, k);
                                k = null;
                                AddFromXml(v);
                            }
                            else
                            {
                                Add(new MasterVenueRecall(sName, uVenueRecall));
                            }
                            break;
                        default:
                            break;
                    }
                }

                // The store is read in nested loops that stop at its end tag, so the outer loop
                // resumes after the store.
                if (r.NodeType == XmlNodeType.Element && r.Name == "ParameterPresetStore" && !r.IsEmptyElement)
                {
                    while (r.Read())
                    {
                        if (r.NodeType == XmlNodeType.Element)
                        {
                            switch (r.Name)
                            {
                                case "Group":
                                    string groupName = r.GetAttribute("GroupName");
                                    // A group name already in the store keeps its list and new
                                    // entries are appended to it.
                                    if (!ParameterPresetStore.ContainsKey(groupName))
                                    {
                                        ParameterPresetStore.Add(groupName, new List<ParameterPresetData>());
                                    }
                                    // An empty Group element has no end tag, so break leaves the
                                    // switch without entering the inner loop.
                                    if (r.IsEmptyElement)
                                    {
                                        break;
                                    }
                                    while (r.Read())
                                    {
                                        if (r.NodeType == XmlNodeType.Element)
                                        {
                                            switch (r.Name)
                                            {
                                                case "ParameterPreset":
                                                    string presetNum = r.GetAttribute("PresetNumber");
                                                    ushort u;
                                                    // Presets whose number does not parse as a ushort,
                                                    // e.g. -1 or 70000, are skipped silently.
                                                    if (ushort.TryParse(presetNum, out u))
                                                    {
                                                        IRalrarexPresetKey key = null;
                                                        string keyString = r.GetAttribute("PresetKey");
                                                        // A missing PresetKey attribute leaves key null,
                                                        // matching what ToXml writes for a null key.
                                                        if (keyString != null)
                                                        {
                                                            key = RalrarexKeyFactory.MakeKeyFromString(keyString);
                                                        }
                                                        ParameterPresetStore[groupName].Add(new ParameterPresetData()
                                                        {
                                                            PresetNumber = u,
                                                            PresetName = r.GetAttribute("PresetName"),
                                                            PresetKey = key
                                                        });
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        if (r.NodeType == XmlNodeType.EndElement && r.Name == "Group")
                                        {
                                            break;
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        if (r.NodeType == XmlNodeType.EndElement && r.Name == "ParameterPresetStore")
                        {
                            break;
                        }
                    }
                }
                else if ((r.NodeType == XmlNodeType.EndElement) && (r.Name == "MasterVenueRecallCollection"))
                {
                    break;
                }
            }


            // Rebuilds the group list from the loaded recalls once at the end rather than per
            // recall. Every key in _recallsToFSVKeys must resolve to a state variable with a
            // function.
            if (PresetGroupSV != null)
            {
                // make a fnList from the collection
                RegenerateFunctionsForPresetGroupSV();
            }
        }

        /// <summary>
        /// Raises PresetRemoved for each recall, then empties the collection, the parameter store,
        /// each recall's state variable and the group's function list. The group variable itself is
        /// kept, and observers get no removal notices.
        /// </summary>
        public void Clear()
        {
            foreach (MasterVenueRecall v in _Collection)
            {
                if (PresetRemoved != null)
                {
                    PresetRemoved(v.uVenueRecall);
                }
            }
            _Collection.Clear();
            ParameterPresetStore.Clear();
            ClearAndDisposeSVs();

            if (PresetGroupSV != null)
            {
                PresetGroupSV.ProvideNewFunctionList(new List<ISVFunction>());
            }

            _recallNumbersToFunctionIndices.Clear();
        }
        #endregion Serialization

        #region Preset Group SV

        public IFunctionStateVariable PresetGroupSV
        {
            // Looked up from the factory on each read. It is null before Initialize or FromXml
            // sets the key, or if the factory cannot find that key.
            get
            {
                return (_fsvFactory != null && _presetGroupSVKey != null) ? _fsvFactory.FindFSV(_presetGroupSVKey) : null;
            }
        }

        public Dictionary<MasterVenueRecall, IVenueElementKey> RecallsToFSVKeys { get { return _recallsToFSVKeys; } }

        /// <summary>
        /// Throws KeyNotFoundException for a recall with no key entry.
        /// </summary>
        public IVenueElementKey GetFSVKey(MasterVenueRecall venueRecall)
        {
            return _recallsToFSVKeys[venueRecall];
        }

        /// <summary>
        /// Disposes each recall's own state variable, skipping null keys and keys the factory
        /// cannot find, then drops every key; the group variable is untouched.
        /// </summary>
        private void ClearAndDisposeSVs()
        {
            foreach (IVenueElementKey k in _recallsToFSVKeys.Values)
            {
                if ((k != null) && (_fsvFactory != null))
                {
                    IFunctionStateVariable fsv = _fsvFactory.FindFSV(k);
                    if (fsv != null)
                    {
                        fsv.Dispose();
                    }
                }
            }
            _recallsToFSVKeys.Clear();
        }
        #endregion Preset Group SV

        #region Collection Methods
        /// <summary>
        /// Acts on the first recall with this number; a number with no match changes nothing. The
        /// key is read before its entry is removed, and the group list is rebuilt without it.
        /// Observers hear of the removal while the state variable still exists, and only then is it
        /// disposed. Returning right after keeps the foreach from continuing over the modified
        /// ArrayList.
        /// </summary>
        public void Remove(ushort uVenueRecall)
        {
            foreach (MasterVenueRecall v in _Collection)
            {
                if (v.uVenueRecall == uVenueRecall)
                {
                    _Collection.Remove(v);
                    if (PresetRemoved != null)
                    {
                        PresetRemoved(uVenueRecall);
                    }

                    IVenueElementKey fsvKey = GetFSVKey(v);

                    _recallsToFSVKeys.Remove(v);

                    RegenerateFunctionsForPresetGroupSV();
                    _observers.ForEach(observer => observer.AppriseOfRemovals(new List<IVenueElementKey>() { fsvKey }));

                    if (fsvKey != null && _fsvFactory!= null)
                    {
                        var fsv = _fsvFactory.FindFSV(fsvKey);
                        if (fsv != null)
                        {
                            fsv.Dispose();
                        }
                    }

                    // Drops this recall's entry from every group, at most one per group since
                    // FirstOrDefault takes the first match.
                    foreach (KeyValuePair<string, List<ParameterPresetData>> kvp in ParameterPresetStore)
                    {
                        var paramPresets = kvp.Value;
                        var presetData = paramPresets.FirstOrDefault(t => t.PresetNumber == uVenueRecall);
                        if (presetData != null)
                        {
                            kvp.Value.Remove(presetData);
                        }
                    }

                    return;
                }
            }
        }
        #endregion Collection Methods

        #region Properties
        public int Count
        {
            get { return _Collection.Count; }
        }

        public bool Contains(ushort uVenueRecall)
        {
            foreach (MasterVenueRecall v in _Collection)
            {
                if (v.uVenueRecall == uVenueRecall)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches names with an exact, case-sensitive comparison.
        /// </summary>
        public bool Contains(string sVenueRecall)
        {
            foreach (MasterVenueRecall v in _Collection)
            {
                if (v.Name == sVenueRecall)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the lowest unused number from 1 to 999, e.g. 3 when 1, 2 and 4 are taken. If all
        /// 999 are taken it returns 1000 without checking that number. Each candidate costs a
        /// linear Contains scan.
        /// </summary>
        public ushort NextAvailable
        {
            get
            {
                ushort n = 1000;

                for (ushort i = 1; i < n; ++i)
                {
                    if (!Contains(i))
                    {
                        return i;
                    }
                }

                return n;
            }
        }

        #endregion Properties

        #region Utilty Methods
        /// <summary>
        /// Builds the group list from each recall's first function, ordered by number, and records
        /// each number's position. For example, recalls 12, 3 and 7 map 3→0, 7→1 and 12→2. It reads
        /// the key map rather than _Collection, so only recalls with a key appear. PresetGroupSV
        /// must be non-null.
        /// </summary>
        private void RegenerateFunctionsForPresetGroupSV()
        {
            var recalls = RecallsToFSVKeys.Keys.OrderBy(l => l.uVenueRecall);

            var fnList = new List<ISVFunction>();

            _recallNumbersToFunctionIndices.Clear();

            foreach (MasterVenueRecall v in recalls)
            {
                IVenueElementKey funcKey = RecallsToFSVKeys[v];

                _recallNumbersToFunctionIndices.Add(v.uVenueRecall, (byte)fnList.Count);
                var fsv = _fsvFactory.FindFSV(funcKey);
                fnList.Add(fsv.Functions.First());
            }
            PresetGroupSV.ProvideNewFunctionList(fnList);
            // Reattaches waiting controls after each rebuild so they see the new function list.
            _clm.AttachStateVariableToYearningControls(PresetGroupSV);
        }

        /// <summary>
        /// Throws KeyNotFoundException unless presetNum was in the last rebuild. It sets the index
        /// without running the recall's function, then fires an INDEX change. The cast requires the
        /// group variable to implement IDeviceStateVariable.
        /// </summary>
        public void SetPresetGroupSVValue(ushort presetNum)
        {
            PresetGroupSV.SetValueWithoutCallingFunctions(_recallNumbersToFunctionIndices[presetNum]); // this should be enough to update the attached controls
            ((IDeviceStateVariable)PresetGroupSV).FireChangeNotification(null, eSvChangeType.INDEX);
        }

        /// <summary>
        /// Load-time add: FromXml has already put the saved key in _recallsToFSVKeys, so no state
        /// variable is made and no rebuild runs here.
        /// </summary>
        private void AddFromXml(MasterVenueRecall v)
        {
            if (Contains(v.uVenueRecall))
            {
                throw new Exception("Can't add duplicate VenueRecall");
            }
            v.SubscribeForChanges(this);
            _Collection.Add(v);
            _observers.ForEach(observer => observer.AppriseOfAdditions(new List<MasterVenueRecall>() { v }));
        }

        /// <summary>
        /// A duplicate number throws before any state changes, e.g. adding a second recall 5.
        /// Otherwise the method registers for the recall's change notices and creates its own state
        /// variable. That variable holds one recall function labelled "number : name", e.g. "5 :
        /// Stage". It then links controls, rebuilds the group list and tells observers.
        /// </summary>
        public void Add(MasterVenueRecall v)
        {
            if (Contains(v.uVenueRecall))
            {
                throw new Exception("Can't add duplicate VenueRecall");
            }

            v.SubscribeForChanges(this);

            _Collection.Add(v);

            string sName = v.uVenueRecall + " : " + v.Name;
            ISVFunction fn = _functionFactory.MakeRecallVenuePresetFunction(sName, v.uVenueRecall);

            IVenueElementKey key = _fsvFactory.MakeFunctionSV(
                                                                PresetGroupKeySpecifier,
                                                                sName,
                                                                new List<ISVFunction>() { fn },
                                                                FunctionSVMode.RedundancyEnforced,
                                                                FSVPathLabelBehaviorType.UsePathFromActive,
                                                                SVFLAGS2.NONE,
                                                                null,
                                                                null);

            _recallsToFSVKeys.Add(v, key);

            // Looked up right after creation so waiting controls can attach to the new state
            // variable.
            var fsv = _fsvFactory.FindFSV(key);

            _clm.AttachStateVariableToYearningControls(fsv);

            RegenerateFunctionsForPresetGroupSV();

            _observers.ForEach(observer => observer.AppriseOfAdditions(new List<MasterVenueRecall>() { v }));
        }

        /// <summary>
        /// Returns the first recall with this exact name, or null.
        /// </summary>
        public MasterVenueRecall this[string name]
        {
            get
            {
                foreach (MasterVenueRecall v in _Collection)
                {
                    if (v.Name == name)
                    {
                        return v;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the first recall with this number, or null.
        /// </summary>
        public MasterVenueRecall this[ushort uVenueRecall]
        {
            get
            {
                foreach (MasterVenueRecall v in _Collection)
                {
                    if (v.uVenueRecall == uVenueRecall)
                    {
                        return v;
                    }
                }

                return null;
            }
        }
        #endregion Utilty Methods

        #region ValueAccess
        /// <summary>
        /// The live list. Changing it directly skips the key map, the observers and the group
        /// rebuild.
        /// </summary>
        public ArrayList Collection { get { return _Collection; } }

        public Dictionary<string, List<ParameterPresetData>> ParameterPresetStore { get { return _parameterPresetStore; } }
        #endregion ValueAccess

        #region IObserveVenueRecalls
        /// <summary>
        /// Duplicates are allowed and each copy is notified; unsubscribing removes one copy.
        /// </summary>
        public void SubscribeForCollectionChanges(IObserveVenueRecallCollection observer)
        {
            _observers.Add(observer);
        }

        public void UnSubscribeForCollectionChanges(IObserveVenueRecallCollection observer)
        {
            _observers.Remove(observer);
        }
        #endregion IObserveVenueRecalls
        #region Lifism
        /// <summary>
        /// Disposes each recall before Clear, and Clear still raises PresetRemoved for each of
        /// them.
        /// </summary>
        public void Dispose()
        {
            // disconnect preset service
            PresetServiceProvider.Instance.Unsubscribe(this);

            foreach (MasterVenueRecall v in _Collection)
            {
                v.Dispose();
            }

            Clear();
        }
        #endregion Lifism
        #region IHaveDefaultState
        public void RevertToDefault()
        {
            Clear();
        }
        #endregion IHaveDefaultState

        #region Privates
        /// <summary>
        /// The same specifier is used for the group state variable and for every recall's own state
        /// variable.
        /// </summary>
        private const ushort PresetGroupKeySpecifier = 45648;

        private IFunctionStateVariableFactory _fsvFactory;
        private ISVFunctionFactory _functionFactory;
        private IControlLinkManager _clm;
        private IEventAggregator _events;
        private IVenueElementKey _presetGroupSVKey;
        /// <summary>
        /// Told of additions, removals, renames and group variable setup.
        /// </summary>
        private List<IObserveVenueRecallCollection> _observers;
        /// <summary>
        /// Each recall's own state variable key; these keys, not _Collection, drive
        /// RegenerateFunctionsForPresetGroupSV.
        /// </summary>
        private Dictionary<MasterVenueRecall, IVenueElementKey> _recallsToFSVKeys;
        /// <summary>
        /// Recall number to position in the group's function list, valid as of the last rebuild.
        /// </summary>
        private Dictionary<ushort, byte> _recallNumbersToFunctionIndices;
        /// <summary>
        /// Untyped list of MasterVenueRecall; each foreach casts its items.
        /// </summary>
        private ArrayList _Collection;

        /// <summary>
        /// Returns null if the factory or key is missing, but throws if the recall has no key
        /// entry.
        /// </summary>
        private IFunctionStateVariable GetSVFromVenueRecall(MasterVenueRecall venueRecall)
        {
            IVenueElementKey videoKey = GetFSVKey(venueRecall);
            return (_fsvFactory != null && videoKey != null) ? _fsvFactory.FindFSV(videoKey) : null;
        }
        #endregion Privates
        #region Conformance

        /// <summary>
        /// Receives change notices registered through SubscribeForChanges. It relabels the recall's
        /// state variable to the new "number : name" text and replaces its function with one for
        /// the current number. It then rebuilds the group list and index map and passes the notice
        /// on. A recall with no state variable makes fsv null and throws.
        /// </summary>
        public void AppriseOfNameOrNumberChange(MasterVenueRecall venueRecall)
        {
            var fsv = GetSVFromVenueRecall(venueRecall);
            string sName = venueRecall.uVenueRecall + " : " + venueRecall.Name;
            fsv.Name = sName;
            ISVFunction fn = _functionFactory.MakeRecallVenuePresetFunction(sName, venueRecall.uVenueRecall);
            fsv.ProvideNewFunctionList(new List<ISVFunction>() { fn });
            RegenerateFunctionsForPresetGroupSV();

            _observers.ForEach(observer => observer.AppriseOfNameOrNumberChange(venueRecall));
        }
        #endregion Conformance

        #region ParameterPresetStoreAccess
        /// <summary>
        /// Keeps one entry per recall number within a group. Any existing entry for presetNum is
        /// removed and the new one appended, so setting recall 4 twice in a group leaves a single
        /// entry with the latest name and key.
        /// </summary>
        public void SetSelectedParameterPreset(ushort presetNum, string groupName, string presetName, IRalrarexPresetKey key = null)
        {
            if (!ParameterPresetStore.ContainsKey(groupName))
            {
                ParameterPresetStore.Add(groupName, new List<ParameterPresetData>());
            }
            else
            {
                var presetData = ParameterPresetStore[groupName].FirstOrDefault(t => t.PresetNumber == presetNum);
                if (presetData != null)
                {
                    ParameterPresetStore[groupName].Remove(presetData);
                }
            }
            ParameterPresetStore[groupName].Add(new ParameterPresetData()
            {
                PresetNumber = presetNum,
                PresetName = presetName,
                PresetKey = key
            });
        }

        /// <summary>
        /// Returns an empty string when the group or the recall number has no entry.
        /// </summary>
        public string GetSelectedParameterPreset(ushort presetNum, string groupName)
        {
            if (ParameterPresetStore.ContainsKey(groupName))
            {
                var paramPresets = ParameterPresetStore[groupName];
                var p = paramPresets.FirstOrDefault(t => t.PresetNumber == presetNum);
                if (p != null)
                {
                    return p.PresetName;
                }
            }
            return string.Empty;
        }
        #endregion ParameterPresetStoreAccess
        #region IHandledAllParameterPresetChangedEvents

        /// <summary>
        /// called when a parameter preset has been renamed
        /// </summary>
        /// <param name="key"></param>
        public void HandlePresetNameChanged(IRalrarexPresetKey key)
        {
            // Takes the current name from the preset service's triplets, with Item3 as the preset
            // name. A key no longer listed leaves the store unchanged.
            var newPresetName = PresetServiceProvider.Instance.PresetKeyGroupnamePresetnameTriplets.FirstOrDefault(t => t.Item1.Equals(key));
            if (newPresetName != null)
            {
                foreach (string s in ParameterPresetStore.Keys)
                {
                    foreach (var item in ParameterPresetStore[s])
                    {
                        if (key.Equals(item.PresetKey))
                        {
                            item.PresetName = newPresetName.Item3;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignored while venue explorer saving is suspended, when either name is blank, or when the
        /// names are equal. Otherwise the old group's list moves to the new name, replacing any
        /// list stored there; an unknown old name changes nothing.
        /// </summary>
        public void HandleGroupNameChanged(IRalrarexPresetKey groupKey, string newName, string oldName)
        {
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.VenueExplorerSaving) || 
                string.IsNullOrWhiteSpace(newName) || string.IsNullOrWhiteSpace(oldName) ||
                string.Equals(newName, oldName))
            {
                return;
            }
            List<ParameterPresetData> list = null;
            if (ParameterPresetStore.ContainsKey(oldName))
            {
                list = ParameterPresetStore[oldName];
                ParameterPresetStore.Remove(oldName);
            }
            if (null != list)
            {
                ParameterPresetStore[newName] = list;
            }
        }

        /// <summary>
        /// Entries for the deleted preset stay in the store with the name None and a null key, so
        /// the recall keeps its slot but loses the preset link.
        /// </summary>
        public void HandlePresetDeleted(IRalrarexPresetKey key)
        {
            foreach (string s in ParameterPresetStore.Keys)
            {
                foreach (var item in ParameterPresetStore[s])
                {
                    if (key.Equals(item.PresetKey))
                    {
                        item.PresetName = "None";
                        item.PresetKey = null;
                    }
                }
            }
        }

        #endregion IHandledAllParameterPresetChangedEvents
        #region IHandle
        /// <summary>
        /// Handle the column removing message from Explorer by undoing parameter presets
        /// so they can be redone after the column is removed
        /// </summary>
        /// <param name="message"></param>
        public void Handle(ExplorerPresetColumnRemovingMessage message)
        {
            // Collects this group's entries whose key equals the column's key and adds one undo
            // record per match, with auto-compositing on for the adds; the store itself is not
            // changed here.
            if (!string.IsNullOrWhiteSpace(message.ParentName) && ParameterPresetStore.ContainsKey(message.ParentName))
            {
                List<ParameterPresetData> list = ParameterPresetStore[message.ParentName].FindAll(d=>(d.PresetKey != null) && d.PresetKey.Equals(message.RALRAREXKey));
                Caretaker.Instance.IsAutoCompositing = true;
                foreach (ParameterPresetData data in list)
                {
                    Caretaker.Instance.Add(new UndoVenueParameterPresetRemoval(message.ParentName, data.PresetKey, data.PresetName, data.PresetNumber));
                }
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }
        #endregion IHandle
    }
}
