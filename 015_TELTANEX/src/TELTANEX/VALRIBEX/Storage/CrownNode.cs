using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A node of a Crown amplifier; the device browser lists these, and the program's node
    /// factory makes the amplifiers of the product catalogue as these.
    /// The amplifier itself is not rebuilt: its presets are kept here as the state variables they
    /// hold, by slot (numbered from 1), and recalling one sets them on this node. A preset file is
    /// a Preset element (ClassID, Name) holding objects in the node's saved form:
    /// &lt;Object ClassID Address&gt; with &lt;SV ID Value/&gt;; an object's channel is the last
    /// part of its address (0 for the whole amplifier).
    /// </summary>
    public class CrownNode : Node, IPresetParser, ICrownBaseNode
    {
        private const int PresetSlotCount = 50;

        /// <summary>
        /// The state variables beside the device table's that the program sets on the amplifiers
        /// of a class (object address, SV ids): the amplifier model of a rack template
        /// (UserRackBuilder), the front-panel display and channel labels, and the outputs enabled
        /// by sleep mode (AmpChannelInfoUtility).
        /// </summary>
        private static readonly Dictionary<ushort, Dictionary<uint, ushort[]>> DeviceToolStateVariables = new Dictionary<ushort, Dictionary<uint, ushort[]>>
        {
            { 76, new Dictionary<uint, ushort[]> { { 0x1A0000, new ushort[] { 0, 18, 32 } }, { 0x1A0100, new ushort[] { 0, 1 } } } },
            { 140, new Dictionary<uint, ushort[]>
                {
                    { 0x232900, new ushort[] { 4, 11 } }, { 0x210100, new ushort[] { 0, 1, 2, 3 } },
                    { 0x181701, new ushort[] { 4 } }, { 0x181702, new ushort[] { 4 } }, { 0x181703, new ushort[] { 4 } }, { 0x181704, new ushort[] { 4 } }
                }
            },
        };

        private readonly string[] _presetNames = Enumerable.Repeat(string.Empty, PresetSlotCount).ToArray();
        private readonly XElement[] _presets = new XElement[PresetSlotCount];
        private readonly byte[] _presetColors = new byte[PresetSlotCount];

        /// <summary>
        /// The presets' names (state variable n for slot n) and the last recalled slot (state
        /// variable 0), as a device's preset group reads them; kept apart from the node manager, so
        /// they are neither saved with the node nor part of a preset.
        /// </summary>
        private Object _presetStateVariables;

        public CrownNode(ushort address, bool online, IQMessaging msg, IVenueElementKey key = null)
            : base(address, online, msg, key)
        {
            AddNodeManager();
        }

        /// <summary>
        /// A new amplifier of the product, with a new venue key.
        /// </summary>
        public CrownNode(ushort address, bool online, IQMessaging msg, IProductInfo productInfo)
            : base(address, online, msg, KeyFactory.MakeNewKey(VenueElementKeyType.Device))
        {
            ProductInfo = productInfo;
            AddNodeManager();
        }

        /// <summary>
        /// An amplifier of the product read from its saved form, under the key saved with it.
        /// </summary>
        public CrownNode(ushort address, bool online, IQMessaging msg, XmlTextReader r, IProductInfo productInfo)
            : base(address, online, msg)
        {
            ProductInfo = productInfo;
            FromXml(r);
            if (Key == null)
            {
                Key = KeyFactory.MakeNewKey(VenueElementKeyType.Device);
            }
            AddNodeManager();
        }

        /// <summary>
        /// Every node has its node manager (virtual device 0); one read from a file keeps its own.
        /// Its channel table holds the product's output channels (numbered from 1), which a rack
        /// makes its bandpasses for. The amplifier has no data of its own to build, so the node is
        /// then ready (no longer busy).
        /// </summary>
        private void AddNodeManager()
        {
            if (NodeManager == null)
            {
                VirtualDevices.Add(VirtualDeviceFactory(0));
            }
            for (int channel = NodeManager.ChannelTable.Count + 1; channel <= NumberOfChannels; channel++)
            {
                NodeManager.ChannelTable.Add(new Channel(channel, eChannelType.Output));
            }
            Dictionary<uint, ushort[]> toolStateVariables;
            var addresses = PMAmplifierSVTableBasic.GetStateVariableAddresses(ClassID);
            if (DeviceToolStateVariables.TryGetValue(ClassID, out toolStateVariables))
            {
                addresses = addresses.Concat(toolStateVariables.SelectMany(o => o.Value.Select(id => new KeyValuePair<uint, ushort>(o.Key, id))));
            }
            foreach (KeyValuePair<uint, ushort> address in addresses)
            {
                GetOrAddStateVariable(GetOrAddObject(NodeManager, address.Key, (ushort)(address.Key >> 16)), address.Value);
            }
            BusyClear();
        }

        /// <summary>
        /// The amplifier's panel (its own is not rebuilt): the default object editor of its node
        /// manager.
        /// </summary>
        public override FormProxy FormFactory(FormId formId, FormTypes formType)
        {
            return new FormProxy(new TELTANEX.VALRIBEX.Controls.DefaultObjectEditor(NodeManager), formId, new FormsAvailable(1), formType);
        }

        #region IPresetParser

        public ushort CurrentPresetNumber { get; private set; }

        public bool SpeakerTuningProtectionEnabled { get; set; }

        public string[] GetPresetNames()
        {
            return (string[])_presetNames.Clone();
        }

        public bool PresetIsLocked(ushort presetNumber)
        {
            return false;
        }

        public void PresetFromFile(string file, int presetIndex)
        {
            XElement preset = XElement.Load(file).DescendantsAndSelf("Preset").First();
            _presets[presetIndex - 1] = preset;
            _presetNames[presetIndex - 1] = (string)preset.Attribute("Name") ?? string.Empty;
            GetPresetNameSV((ushort)presetIndex).SetValue(this, _presetNames[presetIndex - 1]);
        }

        public void StorePreset(int presetNumber, string presetName)
        {
            var preset = new XElement("Preset", new XAttribute("ClassID", ClassID), new XAttribute("Name", presetName ?? string.Empty),
                NodeManager.Objects.AddressOrderedCollection.Select(ObjectToXml));
            _presets[presetNumber - 1] = preset;
            _presetNames[presetNumber - 1] = presetName ?? string.Empty;
            GetPresetNameSV((ushort)presetNumber).SetValue(this, _presetNames[presetNumber - 1]);
            CurrentPresetNumber = (ushort)presetNumber;
        }

        /// <summary>
        /// Sets the state variables of the slot's preset on the node (an empty slot changes none).
        /// </summary>
        public void RecallPresetFromPM(int presetIndex)
        {
            XElement preset = _presets[presetIndex - 1];
            if (preset != null)
            {
                ApplyObjects(NodeManager, preset);
            }
            CurrentPresetNumber = (ushort)presetIndex;
            GetLastPresetSV().SetValue(this, CurrentPresetNumber);
        }

        public void UpdateColorFromPM(ushort slot, byte color)
        {
            _presetColors[slot] = color;
        }

        public void PMPresets_Traverse(PresetTraverseDelegate callback)
        {
            Traverse(NodeManager, callback);
        }

        public ProcessingType PMPresets_ProcessingType(Object obj, StateVariable sv)
        {
            return ProcessingType.Use;
        }

        // Nothing is sent to the amplifier, so there is nothing to prepare or finish.
        public void PMPresets_PreSendPreset() { }
        public void PMPresets_PostSendPreset() { }

        #endregion

        #region ICrownBaseNode

        /// <summary>
        /// True once a slot holds a preset.
        /// </summary>
        public bool HasPresets
        {
            get { return _presets.Any(p => p != null); }
        }

        /// <summary>
        /// The ids of the name state variables of the slots that hold a preset; a name's id is its
        /// slot number.
        /// </summary>
        public ushort[] GetPresetNameIDs()
        {
            return Enumerable.Range(1, PresetSlotCount).Where(slot => _presets[slot - 1] != null).Select(slot => (ushort)slot).ToArray();
        }

        public ushort PresetNameIDToPresetNr(ushort anID)
        {
            return anID;
        }

        public void RecallPreset(ushort presetNr)
        {
            RecallPresetFromPM(presetNr);
        }

        public IDeviceStateVariable GetPresetNameSV(ushort presetNumber)
        {
            return GetOrAddStateVariable(PresetStateVariables, presetNumber);
        }

        public IDeviceStateVariable GetLastPresetSV()
        {
            return GetOrAddStateVariable(PresetStateVariables, 0);
        }

        /// <summary>
        /// The amplifier hides none of its properties.
        /// </summary>
        public System.Collections.ArrayList DynamicHiddenProperties
        {
            get { return new System.Collections.ArrayList(); }
        }

        private Object PresetStateVariables
        {
            get { return _presetStateVariables ?? (_presetStateVariables = new Object(0, 0, NodeManager)); }
        }

        #endregion

        private static void Traverse(Object parent, PresetTraverseDelegate callback)
        {
            foreach (Object o in parent.Objects.AddressOrderedCollection)
            {
                foreach (StateVariable sv in o.StateVariables.IDOrderedCollection)
                {
                    callback(o, sv, (byte)(o.Address & 0xFF));
                }
                Traverse(o, callback);
            }
        }

        private void ApplyObjects(Object parent, XElement element)
        {
            foreach (XElement objectElement in element.Elements(Object.XML_ELEMENT_NAME))
            {
                Object o = GetOrAddObject(parent, uint.Parse((string)objectElement.Attribute("Address"), CultureInfo.InvariantCulture),
                    ushort.Parse((string)objectElement.Attribute("ClassID"), CultureInfo.InvariantCulture));
                foreach (XElement svElement in objectElement.Elements("SV"))
                {
                    GetOrAddStateVariable(o, ushort.Parse((string)svElement.Attribute("ID"), CultureInfo.InvariantCulture))
                        .SetValue(this, (string)svElement.Attribute("Value"));
                }
                ApplyObjects(o, objectElement);
            }
        }

        private static Object GetOrAddObject(Object parent, uint address, ushort classID)
        {
            Object o = parent.Objects[address];
            if (o == null)
            {
                o = new Object(classID, address, parent);
                parent.Objects.Add(o);
            }
            return o;
        }

        /// <summary>
        /// A state variable the amplifier is made with starts at 0 and keeps each value as it is
        /// set (no type).
        /// </summary>
        private StateVariable GetOrAddStateVariable(Object o, ushort id)
        {
            StateVariable sv = o.StateVariables[id];
            if (sv == null)
            {
                sv = StateVariableFactory(o.ClassID, id, o);
                sv.DataType = eSvValueTypes.Unknown;
                sv.DefaultValue = 0;
                o.StateVariables.Add(sv);
            }
            return sv;
        }

        private static XElement ObjectToXml(Object o)
        {
            return new XElement(Object.XML_ELEMENT_NAME,
                new XAttribute("ClassID", o.ClassID),
                new XAttribute("Address", o.Address),
                o.StateVariables.IDOrderedCollection.Select(sv => new XElement("SV", new XAttribute("ID", sv.ID), new XAttribute("Value", System.Convert.ToString(sv.Value, CultureInfo.InvariantCulture)))),
                o.Objects.AddressOrderedCollection.Select(ObjectToXml));
        }
    }
}
