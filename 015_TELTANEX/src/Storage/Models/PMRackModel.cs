/*
 * Models a rack of amplifier devices, and in VRack form a fixed set of amplifiers whose output
 * channels get bandpasses from a chosen output wiring mode. Adding, inserting or removing a device
 * updates a dictionary that maps each device key to its RackCircuit, and each circuit holds that
 * device's bandpasses. Associating a speaker bandpass searches these circuits for a free slot. The
 * wiring mode is pushed to amplifier state variables and decides the bandpass labels for each
 * channel. XML save and load store circuits by device address and turn them back into device keys
 * on load.
 */
namespace Storage.Models
{
    #region Imports
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Xml.Linq;
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;
    using TELTANEX.VALRIBEX.Storage.Interfaces;
    using Storage.Interfaces;
    using Storage.RackBuilder;
    using Utilities;
    #endregion

    public class PMRackModel 
        : RackModel, IPMCircuitModel, IHaveRackTemplate, IHaveBandpass, IHaveICircuits, IChangeWiringModeToCustom
    {
        /// <summary>
        /// This property seems to encapsulate the capacity of the rack we are dealing with - this code
        /// is used to prevent users from inserting more components into a rack than it will safely contain.
        /// </summary>
        #region public const variable
        public static readonly ushort MaxSpaces = (ushort)60;
        #endregion

        #region internal xml tag names
        /// <summary>
        /// Element and attribute names shared by AddUniqueXmlData and FromXml, so a file written by
        /// one can be read by the other.
        /// </summary>
        private class XmlTags
        {
            public const string Type = "Type";
            public const string Rack = "Rack";
            public const string Id = "ID";
            public const string HouseOrientation = "HouseOrientation";
            public const string ContainerType = "ContainerType";
            public const string ContainerGuid = "ContainerGuid";
            public const string Circuits = "Circuits";
            public const string Circuit = "Circuit";
            public const string Key = "Key";
            public const string ProductName = "ProductName";
            public const string RackTemplate = "RackTemplate";
            public const string OutputWiringMode = "OutputWiringMode";
        }

        #endregion

        #region Private member data

        /// <summary>
        /// Pairs of (circuit index, channel index) searched in order by AssociateBandpass when no
        /// amp side is given: channel 0 on circuits 0, 1 and 2 first, then channel 1 on the same
        /// three circuits.
        /// </summary>
        private static readonly IntPair[] CircsAndChans = new IntPair[]
        { new IntPair(0, 0), new IntPair(1, 0), new IntPair(2, 0), new IntPair(0, 1), new IntPair(1, 1), new IntPair(2, 1) };

        /// <summary>
        /// One RackCircuit per device key, created by AddChannels and removed and disposed by
        /// RemoveChannels; its values are the circuits reported, searched and saved by the rest of
        /// the class.
        /// </summary>
        private readonly Dictionary<IVenueElementKey, RackCircuit> _circuits = new Dictionary<IVenueElementKey, RackCircuit>();
        private IRackTemplate _template;
        private VRackOutputWiringModes _outputWiringMode;
        /// <summary>
        /// Carries no meaning as true or false; it is flipped on every circuiting change so that
        /// observers of CircuitingChanged always see a new value.
        /// </summary>
        private bool _circuitingChanged;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PMRackModel"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="productName">Product name (will be "VRack12000" or "VRack4x3500" for pre-configured racks)</param>
        /// <param name="key">Container key</param>
        public PMRackModel(string name, string productName, IVenueElementKey key = null)
            : base(name, key)
        {
            // Stored before either initializer runs, because Add, AddUniqueXmlData and
            // ChangeOutputWiringModeToCustom branch on it later.
            _productName = productName;

            OutputWiringModeSVs = new List<StateVariable>();
            OutputWiringModeChoices = new ObservableCollection<VRackOutputWiringModes>();
            // Only these two exact product names set up channels and wiring modes; any other name
            // leaves NumberOfChannels at 0 and OutputWiringModeChoices empty.
            if (productName == "VRack12000")
            {
                InitializeAsVRack2();
            }
            else if (productName == "VRack4x3500")
            {
                InitializeAsVRack4();
            }

            AssociationOrientation = HouseOrientation.None;
        }

        /// <summary>
        /// Sets up a two-channel VRack. The state-variable list is cleared before the mode is
        /// assigned, so the setter below writes to no amplifier; it only recomputes bandpasses.
        /// Variables are added again as devices arrive through Add.
        /// </summary>
        public void InitializeAsVRack2()
        {
            NumberOfChannels = 2;
            OutputWiringModeSVs.Clear();
            OutputWiringMode = VRackOutputWiringModes.ThreeWayPlusSubs;
            OutputWiringModeChoices = new ObservableCollection<VRackOutputWiringModes>(
                VRack2ChannelTemplate.WiringModes);
        }
        /// <summary>
        /// Same as InitializeAsVRack2 but for four channels, with the four-channel default mode and
        /// choices.
        /// </summary>
        public void InitializeAsVRack4()
        {
            NumberOfChannels = 4;
            OutputWiringModeSVs.Clear();
            OutputWiringMode = VRackOutputWiringModes.ThreeWay_4CH;
            OutputWiringModeChoices = new ObservableCollection<VRackOutputWiringModes>(
                VRack4ChannelTemplate.WiringModes);
        }

        #region Properties
        public IRackTemplate Template
        {
            get { return _template; }
            set
            {
                _template = value;
                NotifyOfPropertyChange(() => Template);
            }
        }
        /// <summary>
        /// Setting the mode stores it, sends its translated index to every registered amplifier
        /// state variable, and then relabels all channel bandpasses. The field is written first
        /// because TranslateVRackWiringMode reads the stored field.
        /// </summary>
        public VRackOutputWiringModes OutputWiringMode
        {
            get { return _outputWiringMode; }
            set
            {
                _outputWiringMode = value;
                int intValue = TranslateVRackWiringMode(value);
                // A negative index means the mode has no amplifier equivalent, so no state
                // variable is written; bandpasses are still updated.
                if (intValue >= 0)
                {
                    foreach (var sv in OutputWiringModeSVs)
                    {
                        sv.SetValue(this, intValue);
                    }
                }
                UpdateVRackBandpasses();
                NotifyOfPropertyChange("OutputWiringMode");
            }
        }
        /// <summary>
        /// Maps a VRack wiring mode to the amplifier's wiring-mode index. The auto-match modes have
        /// no direct index and are swapped for their three-way-plus-subs equivalent. This check
        /// reads the stored field, and both callers pass the stored mode, so the two agree.
        /// </summary>
        private int TranslateVRackWiringMode(VRackOutputWiringModes tval)
        {
            if (_outputWiringMode == VRackOutputWiringModes.AutoMatch12000)
            {
                tval = VRackOutputWiringModes.ThreeWayPlusSubs;
            }
            else if (_outputWiringMode == VRackOutputWiringModes.AutoMatch4x3500)
            {
                tval = VRackOutputWiringModes.ThreeWayPlusSubs_4CH;
            }

            return PMAmplifierSVTableBasic.VRackWiringModeToCrownWiringModeIndex(tval);
        }

        public ObservableCollection<VRackOutputWiringModes> OutputWiringModeChoices { get; set; }
        /// <summary>
        /// Amplifier state variables that mirror the wiring mode, one for each device added while a
        /// product name was set; they are filled in Add and written by the OutputWiringMode setter.
        /// </summary>
        List<StateVariable> OutputWiringModeSVs { get; set; }

        /// <summary>
        /// Overwritten by AddChannels with the output-channel count of the most recent device given
        /// a circuit, and read by UpdateVRackBandpasses as the number of channels per device.
        /// </summary>
        public int NumberOfChannels { get; set; }

        [Browsable(false)]
        public HouseOrientation AssociationOrientation { get; set; }
        /// <summary>
        /// Null circuit values are skipped, so an empty or null-filled dictionary gives false here
        /// and in HasUnassociatedBandpass.
        /// </summary>
        public bool HasAssociatedBandpass 
        { 
            get { return _circuits.Values.Any(x => x != null && x.HasAssociatedBandpass); } 
        }
        public bool HasUnassociatedBandpass
        {
            get { return _circuits.Values.Any(x => x != null && x.HasUnassociatedBandpass); }
        }

        /// <summary>
        /// Rejects anything that is not a Node, whose container type is not accepted, or that would
        /// overfill the rack. Example: devices already using 58 units plus a 3-unit device gives
        /// 61, above MaxSpaces of 60, so it is refused; a 2-unit device gives exactly 60 and goes
        /// on to the base check.
        /// </summary>
        public override bool CanAdd(IVenueItem venueItem)
        {
            Node device = venueItem as Node;
            if (device == null || !CanAdd(device.ContainerType, device.Category))
            {
                return false;
            }

            double usedSpaces = AllVenueDevices.OfType<Node>().Sum(di => di.RackHeightUnits);
            if ((usedSpaces + device.RackHeightUnits) > MaxSpaces)
            {
                return false;
            }

            return base.CanAdd(venueItem);
        }

        /// <summary>
        /// Only Rack and VRack container types are accepted; the category argument is not
        /// consulted.
        /// </summary>
        public bool CanAdd(DeviceContainerType containerType, DeviceCategory category)
        {
            switch (containerType)
            {
                case DeviceContainerType.Rack:
                case DeviceContainerType.VRack:
                    return true;
            }

            return false;
        }
        #endregion

        #region Eventhandling
        /// <summary>
        /// Each circuit is disposed before the base container, because the dictionary owns the
        /// circuits it created.
        /// </summary>
        public override void Dispose()
        {
            foreach (RackCircuit rc in _circuits.Values)
            {
                rc.Dispose();
            }
            base.Dispose();
        }

        /// <summary>
        /// Adds a rack-type device. It registers its wiring-mode state variable, lets the base
        /// container place it, then builds its circuit.
        /// </summary>
        public override void Add(IVenueItem n)
        {
            Node device = n as Node;
            if (device == null)
            {
                return;
            }

            if (!device.IsRackType)
            {
                TelnetLog.Assert(true, "Device " + n.Name + " cannot be inserted into a rack.");
                return;
            }

            Point p = n.LocationHint;
            // A hint to the left of column 0, or past the end of GNCSpeakerModels when that array
            // exists, is reset to the origin.
            if (p.X < 0 || (GNCSpeakerModels != null && n.LocationHint.X >= GNCSpeakerModels.Length))
            {
                n.LocationHint = new Point(0, 0);
            }

            // Only racks built with a product name take part in wiring-mode syncing; each device's
            // variable is added once and set to the current mode at once, so a late-added
            // amplifier matches the others.
            if (!string.IsNullOrEmpty(_productName))
            {
                var sv = PMAmplifierSVTableBasic.GetMonitorParameter(
                        device.Key,
                        1,
                        PMMonitorParameterType.VRackOutputWiringMode);
                if (sv != null && !OutputWiringModeSVs.Contains(sv))
                {
                    OutputWiringModeSVs.Add(sv);
                    int intValue = TranslateVRackWiringMode(OutputWiringMode);
                    if (intValue >= 0)
                    {
                        sv.SetValue(this, intValue);
                    }
                }
            }

            base.Add(n);

            // AddChannels returns early for devices not in AllNodes, so it runs after base.Add.
            AddChannels(device);

            // Unfortunately, many times Apply is called before the main 
            // container has been connected and, therefore, before children have been
            // added to it. To overcome this we call this function every time a child 
            // is added, however, this causes tons of overhead so ideally we'd like 
            // to figure out a way to get around that eventually.
            if (device.ProductInfo.Category != DeviceCategory.Amplifier)
            {
                ReInitializeCircuiting();
            }
        }

        /// <summary>
        /// Returns without acting for any container type other than VRack and for a null node.
        /// </summary>
        private void FixupVRackContainerGUID(Node node)
        {
            if (ContainerType != DeviceContainerType.VRack)
            {
                return;
            }

            var venueItem = node;
            if (venueItem == null) 
            { 
                return; 
            }

            var venueDat = venueItem.NodeManager.OnlineVenueData;
        }

        /// <summary>
        /// The device's circuit is disposed and dropped before the base removal; the rebuild
        /// afterwards only creates circuits for nodes that still lack one.
        /// </summary>
        public override void Remove(IVenueItem vItem)
        {
            Node device = vItem as Node;
            if (device != null)
            {
                RemoveChannels(device);
            }
            base.Remove(vItem);

            ReInitializeCircuiting();
        }
        #endregion

        #region File management

        /// <summary>
        /// Writes the orientation, the template, the product name and wiring mode (only when a
        /// product name is set), and one Circuit element per device. Each is keyed by the device's
        /// address rather than its key, and devices the node manager can't find are left out of the
        /// file.
        /// </summary>
        protected override void AddUniqueXmlData(XElement element)
        {
            base.AddUniqueXmlData(element);

            element.SetAttributeValue(XmlTags.HouseOrientation,
                 new EnumConverter(typeof(HouseOrientation)).ConvertToString(AssociationOrientation));

            if (Template != null)
            {
                element.Add(Template.ToXml());
            }

            if (!string.IsNullOrEmpty(_productName))
            {
                element.SetAttributeValue(XmlTags.ProductName, _productName);
                element.SetAttributeValue(XmlTags.OutputWiringMode, OutputWiringMode.ToString());
            }

            XElement circuits = new XElement(XmlTags.Circuits);
            foreach (KeyValuePair<IVenueElementKey, RackCircuit> circuit in _circuits)
            {
                INode node = NodeCollectionManager.Instance.GetNodeByKey(circuit.Key);
                if (node != null)
                {
                    XElement xcircuit = new XElement(XmlTags.Circuit);
                    xcircuit.SetAttributeValue(XmlTags.Key, node.Address);
                    xcircuit.Add(circuit.Value.ToXml());
                    circuits.Add(xcircuit);
                }
            }
            element.Add(circuits);
        }

        /// <summary>
        /// Restores state written by AddUniqueXmlData. The ID attribute must be present, because
        /// its value is read without a null check. Product names in three spellings select the
        /// two-channel VRack.
        /// </summary>
        public override void FromXml(XElement element)
        {
            base.FromXml(element);

            ID = Convert.ToUInt16(element.Attribute(XmlTags.Id).Value);

            XElement templateElement = element.Element(XmlTags.RackTemplate);
            if (templateElement != null)
            {
                Template = new RackTemplate();
                Template.FromXml(templateElement);
            }

            var xmlAttr = element.Attribute(XmlTags.ProductName);
            if (xmlAttr != null)
            {
                _productName = xmlAttr.Value;
                if (_productName.Equals("VRack12000") ||
                    _productName.Equals("VRACK 12000") ||
                    _productName.Equals("VRACK"))
                {
                    // A product name replaces any RackTemplate element read above with the
                    // matching VRack template and resets channels and choices.
                    Template = new VRack2ChannelTemplate();
                    InitializeAsVRack2();
                }
                else if (_productName.Equals("VRack4x3500"))
                {
                    Template = new VRack4ChannelTemplate();
                    InitializeAsVRack4();
                }

                // Applied after the initializer so the saved mode overrides the default that
                // InitializeAsVRack2 or InitializeAsVRack4 just set. Enum.Parse throws on a name
                // that is not a defined mode.
                xmlAttr = element.Attribute(XmlTags.OutputWiringMode);
                if (xmlAttr != null)
                {
                    OutputWiringMode = (VRackOutputWiringModes)Enum.Parse(
                        typeof(VRackOutputWiringModes), xmlAttr.Value);
                }
            }

            xmlAttr = element.Attribute(XmlTags.ContainerType);
            if (xmlAttr != null)
            {
                // Only checks that the saved container type matches this instance's type; it never
                // changes ContainerType.
                TelnetLog.Assert(ContainerType ==
                    (DeviceContainerType)Enum.Parse(typeof(DeviceContainerType), xmlAttr.Value));
            }

            var venueElFactory = ServiceLocator.Instance.GetService<IVenueElementKeyFactory>();
            xmlAttr = element.Attribute(XmlTags.ContainerGuid);
            if ((xmlAttr != null) && (!string.IsNullOrEmpty(xmlAttr.Value)))
            {
                _key = venueElFactory.MakeKeyFromString(xmlAttr.Value, VenueElementKeyType.VenueDataKey);
            }

            var houseOr = element.Attribute(XmlTags.HouseOrientation);
            if (houseOr != null)
            {
                object o = new EnumConverter(typeof(HouseOrientation)).ConvertFromString(houseOr.Value);
                if (o != null)
                {
                    AssociationOrientation = (HouseOrientation)o;
                }
            }

            // Circuits are rebuilt from the file alone. Each saved address is looked up as a live
            // node, and circuits whose address matches no node are discarded.
            _circuits.Clear();

            XElement circuits = element.Element(XmlTags.Circuits);
            if (circuits != null)
            {
                foreach (XElement xcircuit in circuits.Elements(XmlTags.Circuit))
                {
                    ushort address = Convert.ToUInt16(xcircuit.Attribute(XmlTags.Key).Value);

                    RackCircuit circuit = RackCircuit.FromXml(xcircuit.Element("RackCircuit"), this, BandpassAssociated, BandpassUnassociated);
                    Node venueDevice = NodeCollectionManager.Instance.GetNodeByAddress(address);

                    if (venueDevice != null)
                    {
                        _circuits.Add(venueDevice.Key, circuit);
                    }
                }
            }
        }
        #endregion

        #region Circuit and channel management

        /// <summary>
        /// Creates a circuit for a device once, using the device's output channel data. It returns
        /// early while loading or copy/paste is suspended, and for devices not yet listed in
        /// AllNodes. After a new circuit it relabels the VRack bandpasses and flips the circuiting
        /// flag.
        /// </summary>
        private void AddChannels(Node device)
        {
            if (device == null)
            {
                return;
            }

            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Loading) ||
                SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.CopyAndPaste))
            {
                return;
            }

            if (!AllNodes.Contains(device))
            {
                return;
            }

            if (!_circuits.ContainsKey(device.Key))
            {
                List<ChannelData> config = NodeCollectionManager.Instance.GetChannelData(device, eChannelType.Output);
                NumberOfChannels = config.Count;

                RackCircuit c = new RackCircuit(
                    this,
                    device.Address,
                    config,
                    BandpassAssociated,
                    BandpassUnassociated);

                _circuits.Add(device.Key, c);

                UpdateVRackBandpasses();

                ToggleCircuitingChangedFlag();
            }
        }
        /// <summary>
        /// For VRack containers only, hands out the mode's bandpass labels in order,
        /// NumberOfChannels per device. Example: two channels and three devices use labels 0–1, 2–3
        /// and 4–5. A list that is too short throws ArgumentOutOfRangeException, which is logged,
        /// and the remaining devices are left as they were.
        /// </summary>
        private void UpdateVRackBandpasses()
        {
            try
            {
                if (ContainerType != DeviceContainerType.VRack)
                {
                    return;
                }

                List<string> bandpasses = Storage.RackBuilder.VRackTemplate.GetBandpasses(
                    OutputWiringMode, (NumberOfChannels == 4));

                int iBPCount = 0; 
                foreach (var item in Collection)
                {
                    // Every item in Collection is assumed to be a Node; the cast throws for
                    // anything else.
                    Node node = (Node)item;
                    List<string> bpChans = new List<string>();
                    for (int i = 0; i < NumberOfChannels; i++)
                    {
                        bpChans.Add(bandpasses[iBPCount]);
                        iBPCount++;
                    }
                    ConfigureChannels(node, bpChans);
                }

            }
            catch( ArgumentOutOfRangeException ex )
            {
                EventLog.TeltaNexLog.Log(
                    (ushort)0, 
                    EventLog.logType.ERROR, 
                    EventLog.logCategory.STORAGE, 
                    EventLog.logPriority.NORMAL, DateTime.Now, 
                    "UpdateVRackBandpasses", ex.ToString()); 
            }
            
        }

        /// <summary>
        /// Associates the bandpass.
        /// </summary>
        /// <param name="bandpass">The bandpass.</param>
        /// <param name="doVRack2Cardioid">if set to <c>true</c> [do V rack2 cardioid].</param>
        /// <param name="ampSide"></param>
        /// <returns></returns>
        public RackBandpass AssociateBandpass(IBandpass bandpass, bool doVRack2Cardioid, HouseOrientation ampSide)
        {
            // The subs-only path is taken only when cardioid handling is asked for and the
            // template is the two-channel VRack in Subs or AutoMatch12000 mode.
            bool doSubsOnly = false;
            if (doVRack2Cardioid)
            {
                VRack2ChannelTemplate template = Template as VRack2ChannelTemplate;
                if (template != null)
                {
                    if ((template.OutputWiringMode == VRackOutputWiringModes.Subs) ||
                        (template.OutputWiringMode == VRackOutputWiringModes.AutoMatch12000))
                    {
                        doSubsOnly = true;
                    }
                }
            }

            RackCircuit circuit = null;
            if (doSubsOnly)
            {
                // Circuits are indexed in the dictionary's enumeration order, and indices up to 2
                // are used, so this path expects at least three circuits.
                var ckts = _circuits.Values.ToArray();

                RackBandpass unassociatedBandpass = null;
                bool foundCandidate = false;
                // With no side given, the CircsAndChans order is searched for the first free
                // bandpass.
                if (ampSide == HouseOrientation.None)
                {
                    foreach (IntPair ip in CircsAndChans)
                    {
                        circuit = ckts[ip.Value1];
                        unassociatedBandpass = circuit.GetBandpass(ip.Value2) as RackBandpass;
                        if ((unassociatedBandpass != null) && (!unassociatedBandpass.IsAssociated))
                        {
                            foundCandidate = true;
                            break;
                        }
                    }
                }
                else
                {
                    // Right side uses channel 0 and every other side uses channel 1, checked on
                    // circuits 0 through 2 in turn.
                    int ckt = (ampSide == HouseOrientation.Right) ? 0 : 1;
                    for (int i = 0; i < 3; i++)
                    {
                        circuit = ckts[i];
                        unassociatedBandpass = circuit.GetBandpass(ckt) as RackBandpass;
                        if ((unassociatedBandpass != null) && (!unassociatedBandpass.IsAssociated))
                        {
                            foundCandidate = true;
                            break;
                        }
                    }
                }
                // The free bandpass is returned only if the circuit accepts the association;
                // otherwise the method falls through to null.
                if (foundCandidate && circuit.Associate(unassociatedBandpass, bandpass))
                {
                    return unassociatedBandpass;
                }
            }
            else if (!doVRack2Cardioid || (bandpass.Type != BandpassChannelTypes.VRack2Cardioid))
            {
                foreach (var x in _circuits.Values)
                {
                    if (x.HasUnassociatedType(bandpass.Type))
                    {
                        circuit = x;
                        RackBandpass returnBandpass = circuit.Associate(bandpass) as RackBandpass;
                        return returnBandpass;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Only devices that already have a circuit are reconfigured; the labels in config are
        /// applied along with fresh output channel data, and the circuiting flag is flipped.
        /// </summary>
        public void ConfigureChannels(Node device, List<string> config)
        {
            if (_circuits.ContainsKey(device.Key))
            {
                List<ChannelData> channelData = NodeCollectionManager.Instance.GetChannelData(device, eChannelType.Output);
                _circuits[device.Key].InitializeBandpasses(config, channelData, BandpassAssociated, BandpassUnassociated);

                ToggleCircuitingChangedFlag();
            }
        }
        /// <summary>
        /// Returns the first non-null match across all circuits, or null when none has that device
        /// channel.
        /// </summary>
        public RackBandpass GetChannelBandpass(IVenueElementKey deviceKey, int channelNumber)
        {
            return _circuits.Values
                .Select(i => i.GetBandpass(deviceKey, channelNumber))
                .FirstOrDefault(bandpass => bandpass != null);
        }
        public IBandpass GetBandpass(Node device, int bandpassIndex)
        {
            if (_circuits.ContainsKey(device.Key))
            {
                return _circuits[device.Key].GetBandpass(bandpassIndex);
            }

            return null;
        }

        public IEnumerable<IBandpass> GetBandpasses()
        {
            // Bandpasses follow AllNodes order, and nodes without a circuit add nothing.
            return AllNodes.Where(device => _circuits.ContainsKey(device.Key))
                .SelectMany(device => _circuits[device.Key].Bandpasses);
        }

        /// <summary>
        /// Looks up the item at a rack position and returns its circuit through its address; empty
        /// slots and non-Node items give null.
        /// </summary>
        public ICircuit GetCircuitAtPosition(int column, int row)
        {
            IVenueItem item = GetItemAtPosition(column, row);

            Node rackDevice = item as Node;
            if (rackDevice == null)
            {
                return null;
            }

            return GetCircuitByAddress(rackDevice.Address);
        }
        /// <summary>
        /// Resolves the address to a node and then to its key, so an unknown address or a node
        /// without a circuit gives null.
        /// </summary>
        public ICircuit GetCircuitByAddress(ushort address)
        {
            Node venueDevice = NodeCollectionManager.Instance.GetNodeByAddress(address);
            if ((venueDevice != null) && _circuits.ContainsKey(venueDevice.Key))
            {
                return _circuits[venueDevice.Key];
            }

            return null;
        }
        public ICircuit GetCircuitById(int circuitId)
        {
            // The id is cast to ushort before lookup, so values above 65535 wrap; for example
            // 65537 looks up address 1.
            return GetCircuitByAddress((ushort)circuitId);
        }
        public bool HasUnassociatedChannel(Node device)
        {
            return (device != null) && _circuits.ContainsKey(device.Key) &&
            _circuits[device.Key].HasUnassociatedBandpass;
        }

        public bool HasAssociations(Node device)
        {
            return (device != null) && _circuits.ContainsKey(device.Key) &&
                _circuits[device.Key].HasAssociatedBandpass;
        }
        /// <summary>
        /// The null check is only an assertion; dictionary lookups on a null device's key would not
        /// be reached safely.
        /// </summary>
        private void RemoveChannels(Node device)
        {
            TelnetLog.Assert(device != null);

            if (_circuits.ContainsKey(device.Key))
            {
                _circuits[device.Key].Dispose();
                _circuits.Remove(device.Key);
            }
        }

        /// <summary>
        /// Keeps every circuit but strips their associations.
        /// </summary>
        public void ClearAllAssociations()
        {
            foreach (RackCircuit circuit in _circuits.Values)
            {
                circuit.RemoveAllAssociations();
            }
        }
        #endregion

        #region ICircuitManager Members

        /// <summary>
        /// Retrieve all of the amp rack circuits used by this backbone.
        /// When non-VRACK's are used each circuit will contain one
        /// or more bandpasses.  When a VRACK 12000/4x3500 is used
        /// each of the two/four circuits will contain two bandpasses.
        /// (a HF and a LF bandpass)
        /// </summary>
        /// <returns></returns>
        public List<ICircuit> GetCircuits()
        {
            // Each circuit instance appears once even if it is stored under more than one key;
            // Contains makes this a linear search per circuit.
            List<ICircuit> circuits = new List<ICircuit>();
            foreach (RackCircuit circuit in _circuits.Values)
            {
                if (!circuits.Contains(circuit))
                {
                    circuits.Add(circuit);
                }
            }
            return circuits;
        }

        #endregion

        #region BandpassStateChanged event handlers

        /// <summary>
        /// Passed to every RackCircuit as a callback, so any change in association raises change
        /// notices for both summary properties.
        /// </summary>
        void BandpassAssociated(IBandpass bandpass) 
        {
            NotifyOfPropertyChange(() => HasAssociatedBandpass);
            NotifyOfPropertyChange(() => HasUnassociatedBandpass);
        }
        void BandpassUnassociated(IBandpass bandpass) 
        {
            NotifyOfPropertyChange(() => HasAssociatedBandpass);
            NotifyOfPropertyChange(() => HasUnassociatedBandpass);
        }
        #endregion

        #region Interactivity

        public bool CircuitingChanged
        {
            get { return _circuitingChanged; }
        }

        /// <summary>
        /// Flipping rather than setting true means each call raises a notification with a value
        /// different from the last one.
        /// </summary>
        protected void ToggleCircuitingChangedFlag()
        {
            _circuitingChanged = !_circuitingChanged;
            NotifyOfPropertyChange(() => CircuitingChanged);
        }

        /// <summary>
        /// Calls AddChannels on every node, so only nodes without a circuit get one; existing
        /// circuits and their associations stay as they are.
        /// </summary>
        public override void ReInitializeCircuiting()
        {
            foreach (Node node in AllNodes)
            {
                AddChannels(node);
            }
        }

        public virtual void ReInitializeBandpassAssociations()
        {
        }
        #endregion

        #region Placement and locking related members

        /// <summary>
        /// Insert, placement of new items and positional removal all rebuild circuiting afterwards
        /// so the circuit map follows the base container's contents.
        /// </summary>
        public override void Insert(IVenueItem item, Point position)
        {
            base.Insert(item, position);
            ReInitializeCircuiting();
        }

        protected override void OnAddPlaceNewItem(IVenueItem item, Point? location = null)
        {
            base.OnAddPlaceNewItem(item, location);
            ReInitializeCircuiting();
        }

        protected override void Remove(IVenueElementKey key, int column, int row)
        {
            base.Remove(key, column, row);
            ReInitializeCircuiting();
        }
        #endregion

        #region IChangeWiringModeToCustom Interface
        /// <summary>
        /// Switches a VRack to the custom mode for its product name; other container types and
        /// unknown product names are left unchanged.
        /// </summary>
        public void ChangeOutputWiringModeToCustom()
        {
            if (ContainerType == DeviceContainerType.VRack)
            {
                if (_productName == "VRack12000" || _productName == "VRACK 12000" || _productName == "VRACK")
                {
                    ChangeOutputWiringModeToCustom(VRackOutputWiringModes.Custom12000);
                }
                else if (_productName == "VRack4x3500")
                {
                    ChangeOutputWiringModeToCustom(VRackOutputWiringModes.Custom4x3500);
                }
            }
        }

        private void ChangeOutputWiringModeToCustom(VRackOutputWiringModes customMode)
        {
            // A rack already in the custom mode gets no repeat notification.
            if (this._outputWiringMode == customMode)
            {
                return;
            }

            // NOTE: It is important not to send out the StateVariableChangeMessage for this
            this._outputWiringMode = customMode;
            // The field is set directly rather than through the setter, so no state variable is
            // written and bandpasses are not relabelled; only the notification goes out.
            NotifyOfPropertyChange("OutputWiringMode");
        }

        #endregion
    }

    /// <summary>
    /// A PMRackModel whose container type is fixed to VRack, which turns on the VRack-only paths in
    /// bandpass labelling and custom wiring mode.
    /// </summary>
    public class PMVRackModel : PMRackModel, IInitializeCircuitAssociations
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PMVRackModel"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="productName">Product name (will be "VRack12000" or "VRack4x3500")</param>
        /// <param name="key">Rack key</param>
        public PMVRackModel(string name, string productName, IVenueElementKey key = null) 
            : base(name, productName, key)
        {
        }

        #region PMCircuitModel Members

        public override DeviceContainerType ContainerType
        {
            get { return DeviceContainerType.VRack; }
        }

        /// <summary>
        /// Produces text of the form "VRack Key=&lt;key&gt;, Name=&lt;name&gt;".
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("VRack Key=");
            builder.Append(Key);
            builder.Append(", Name=");
            builder.Append(_name);
            return builder.ToString();
        }

        #endregion
    }
}
