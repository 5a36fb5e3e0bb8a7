/*
 * Decides whether enough of a set of devices are in any of a set of named conditions, and tells
 * listeners when that outcome flips. Devices are kept as node strings and looked up by their
 * leading address through the node aggregator service on every check, so a device missing from the
 * venue counts as being in no condition. GoActive subscribes to the node events service and
 * records the first outcome. From then on, each state, online or offline event for one of the
 * logic's addresses reevaluates the logic and raises DeviceStateChanged only on a change, until
 * Deactivate or Dispose unsubscribes. ToXml and FromXml carry the settings, devices, conditions
 * and both presets.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using Foundation;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Controls;
    using TELTANEX.VALRIBEX.Storage;
    using global::Utilities;

    /// <summary>A control that lights by the state of devices.</summary>
    public interface IDeviceStateLogicSupport
    {
        DeviceStateLogic DeviceStateLogic { get; set; }
    }

    /// <summary>A control that also shows a partial state by the state of devices.</summary>
    public interface IPartialDeviceStateLogicSupport
    {
        DeviceStateLogic PartialDeviceStateLogic { get; set; }
    }

    /// <summary>A preset a state logic recalls: the rule-engine event, its qualifier and action.</summary>
    public class PresetInformation : IPresetInformation
    {
        public string Event { get; set; }

        public string Qualifier { get; set; }

        public string Action { get; set; }
    }

    /// <summary>
    /// Whether a set of devices is in one of a set of conditions (offline, online, fault,
    /// warning, clip, locate): all of them, one of them, or a share given as "NN%". While active
    /// it follows the devices and tells when the outcome changes. A device is named by a node
    /// string "address:name:class id".
    /// </summary>
    public class DeviceStateLogic : IDeviceStateLogic
    {
        public const string OFFLINE_STR = "Offline";
        public const string ONLINE_STR = "Online";
        public const string FAULT_STR = "Fault";
        public const string WARNING_STR = "Warning";
        public const string CLIP_STR = "Clip";
        public const string LOCATE_STR = "Locate";

        /// <summary>
        /// The conditions AreDeviceStatesStandard accepts; any other name in NodeEventList makes it
        /// return false.
        /// </summary>
        private static readonly string[] s_standardEvents = { OFFLINE_STR, ONLINE_STR, FAULT_STR, WARNING_STR, CLIP_STR, LOCATE_STR };

        /// <summary>One condition of one device and whether it holds.</summary>
        public class DeviceState
        {
            public DeviceState(string evt, bool state)
            {
                Event = evt;
                State = state;
            }

            public string Event { get; private set; }

            public bool State { get; private set; }
        }

        /// <summary>
        /// Non-null only while active, so GoActive knows it has already subscribed and Deactivate
        /// knows there are handlers to remove.
        /// </summary>
        private INodeEvents _nodeEvents;
        /// <summary>
        /// The outcome last recorded, so Reassess raises the event only when Evaluate gives a
        /// different answer.
        /// </summary>
        private bool _lastState;

        public DeviceStateLogic()
        {
            // A new logic needs every device to be in a condition, and starts with no devices, no
            // conditions and empty presets.
            Logic = "all";
            Nodes = new List<string>();
            NodeEventList = new List<string>();
            ActivePreset = new PresetInformation();
            InactivePreset = new PresetInformation();
        }

        public event DeviceStateChangedDelegate DeviceStateChanged;

        /// <summary>"all", "one" or a percentage such as "75%".</summary>
        public string Logic { get; set; }

        public List<string> Nodes { get; set; }

        public List<string> NodeEventList { get; set; }

        public bool EnableSound { get; set; }

        public bool DisableSound { get; set; }

        public string SoundFile { get; set; }

        public bool EnableText { get; set; }

        public string OnText { get; set; }

        public string OffText { get; set; }

        public bool EnableActivePresets { get; set; }

        public bool EnableInactivePresets { get; set; }

        public IPresetInformation ActivePreset { get; set; }

        public IPresetInformation InactivePreset { get; set; }

        private static INodeAggregator Aggregator
        {
            // Looked up on each use; when the service is absent, every node lookup gives null.
            get { return ServiceLocator.Instance.GetService<INodeAggregator>(); }
        }

        public static string GetNodeString(INode node)
        {
            // Address 12, name "Amp" and class id 5 give "12:Amp:5", the form the two parsers
            // below read back.
            return node.Address.ToString(CultureInfo.InvariantCulture) + ":" + node.Name + ":" + node.ClassID.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The address a node string begins with; 0 when it has none.</summary>
        public static ushort GetAddressFromNodeString(string node)
        {
            ushort address;
            // Only the text before the first colon is parsed, so "12:Amp:5" gives 12. A string
            // with no colon is parsed whole, and null, empty or non-numeric text gives 0.
            int colon = node == null ? -1 : node.IndexOf(':');
            string text = colon < 0 ? node : node.Substring(0, colon);
            return ushort.TryParse((text ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out address) ? address : (ushort)0;
        }

        /// <summary>The class id a node string ends with; 0 when it has none.</summary>
        public static ushort GetClassIDFromNodeString(string node)
        {
            ushort classId;
            // The last colon is used, so "12:A:B:5" still gives 5. With no colon the result is 0,
            // unlike the address parser, which reads the whole string.
            int colon = node == null ? -1 : node.LastIndexOf(':');
            return colon >= 0 && ushort.TryParse(node.Substring(colon + 1).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out classId) ? classId : (ushort)0;
        }

        /// <summary>The venue's device the node string names; null when there is none at its address.</summary>
        public Node GetNode(string node)
        {
            return FindNode(node) as Node;
        }

        private static INode FindNode(string node)
        {
            INodeAggregator aggregator = Aggregator;
            ushort address = GetAddressFromNodeString(node);
            // Address 0 also stands for a string that did not parse, so it never reaches the
            // aggregator and the device is treated as missing.
            return aggregator == null || address == 0 ? null : aggregator.GetByHiQnetAddress(address);
        }

        public bool IsAnyNodeMissing()
        {
            // An empty device list gives false.
            return Nodes.Any(n => FindNode(n) == null);
        }

        /// <summary>Whether the logic asks only for the device conditions every device has.</summary>
        public bool AreDeviceStatesStandard()
        {
            return NodeEventList.All(e => s_standardEvents.Contains(e));
        }

        private static bool Holds(INode node, string evt)
        {
            // A device that cannot be found holds no condition, not even Offline.
            if (node == null)
                return false;
            switch (evt)
            {
                case OFFLINE_STR:
                    return !node.IsDiscovered;
                case ONLINE_STR:
                    return node.IsDiscovered;
                case FAULT_STR:
                    // Either of the two fault flags counts as a fault.
                    return (node.CurrentDeviceState & (enDeviceState.Fault | enDeviceState.ComponentFailureFlashing)) != 0;
                case WARNING_STR:
                    return (node.CurrentDeviceState & enDeviceState.Warning) != 0;
                case CLIP_STR:
                    return node.Clipped;
                case LOCATE_STR:
                    // Locate holds when the device's own locate setting is on or either locate
                    // flag is in its state.
                    return ((IAddressableDevice)node).IsLocateOn || (node.CurrentDeviceState & (enDeviceState.enLocateOn | enDeviceState.Locate)) != 0;
                default:
                    // A condition name not listed here never holds.
                    return false;
            }
        }

        /// <summary>Each condition of the logic and whether it holds for the device.</summary>
        public List<DeviceState> GetDeviceState(string node)
        {
            INode n = FindNode(node);
            // One entry per condition, in NodeEventList order; all entries are false when the
            // device is not found.
            return NodeEventList.Select(e => new DeviceState(e, Holds(n, e))).ToList();
        }

        /// <summary>Whether enough of the devices are in one of the conditions.</summary>
        public bool Evaluate()
        {
            // With no devices or no conditions the outcome is false, whatever the rule.
            if (Nodes.Count == 0 || NodeEventList.Count == 0)
                return false;
            int inEvent = Nodes.Count(n =>
            {
                INode node = FindNode(n);
                // A device counts once when at least one of the conditions holds for it.
                return NodeEventList.Any(e => Holds(node, e));
            });
            switch (Logic)
            {
                case "all":
                    return inEvent == Nodes.Count;
                case "one":
                    return inEvent > 0;
                default:
                    int percent;
                    // Any other rule is read as a percentage, with or without the trailing % sign;
                    // text that does not parse gives false.
                    if (!int.TryParse((Logic ?? "").Trim().TrimEnd('%'), NumberStyles.Integer, CultureInfo.InvariantCulture, out percent))
                        return false;
                    // Compared in integers to avoid rounding. With "75%" and 4 devices, 3 in a
                    // condition gives 300 >= 300, true, while 2 gives 200 < 300, false.
                    return inEvent * 100 >= percent * Nodes.Count;
            }
        }

        /// <summary>Starts following the devices' state.</summary>
        public void GoActive()
        {
            // A second call while active does nothing, so the handlers are never added twice.
            if (_nodeEvents != null)
                return;
            _nodeEvents = ServiceLocator.Instance.GetService<INodeEvents>();
            if (_nodeEvents == null)
                return;
            _nodeEvents.DeviceStateChanged += OnDeviceStateChanged;
            _nodeEvents.NodeOnline += OnNodeOnlineOffline;
            _nodeEvents.NodeOffline += OnNodeOnlineOffline;
            // The first outcome is only recorded, not raised, so listeners hear only of changes
            // from here on.
            _lastState = Evaluate();
        }

        public void Deactivate()
        {
            if (_nodeEvents == null)
                return;
            _nodeEvents.DeviceStateChanged -= OnDeviceStateChanged;
            _nodeEvents.NodeOnline -= OnNodeOnlineOffline;
            _nodeEvents.NodeOffline -= OnNodeOnlineOffline;
            // Cleared so that a later GoActive subscribes again and records a fresh outcome.
            _nodeEvents = null;
        }

        private void OnDeviceStateChanged(ushort nodeAddress, enDeviceState deviceState)
        {
            Reassess(nodeAddress);
        }

        private void OnNodeOnlineOffline(IDetectedNode node)
        {
            if (node != null)
                Reassess(node.NodeAddress);
        }

        /// <summary>Tells the listeners when a change of one of the logic's devices changes the outcome.</summary>
        private void Reassess(ushort nodeAddress)
        {
            // Events for devices outside the logic are ignored; devices are matched by address
            // only.
            if (!Nodes.Any(n => GetAddressFromNodeString(n) == nodeAddress))
                return;
            bool state = Evaluate();
            if (state == _lastState)
                return;
            _lastState = state;
            // Copied before the null check, so a listener removed in between cannot leave a null
            // call.
            var handler = DeviceStateChanged;
            if (handler != null)
                handler();
        }

        /// <summary>Registers the control with the link manager at each device, so it hears of the devices coming and going.</summary>
        public void AddToControlLinkManager(TeltaNexControl control)
        {
            ControlLinkManager clm = ControlLinkManager.Instance;
            // One registration per listed device, at the address parsed from its node string.
            if (clm != null)
                foreach (string node in Nodes)
                    clm.AddControl(new IQNetAddress(GetAddressFromNodeString(node)), control);
        }

        public void RemoveFromControlLinkManager(TeltaNexControl control)
        {
            ControlLinkManager clm = ControlLinkManager.Instance;
            if (clm != null)
                foreach (string node in Nodes)
                    clm.RemoveControl(new IQNetAddress(GetAddressFromNodeString(node)), control);
        }

        public XElement ToXml()
        {
            // Null strings are written as empty attributes, and each device and condition becomes
            // its own child element in list order.
            return new XElement("DeviceStateLogic",
                new XAttribute("Logic", Logic ?? ""),
                new XAttribute("EnableSound", EnableSound),
                new XAttribute("DisableSound", DisableSound),
                new XAttribute("SoundFile", SoundFile ?? ""),
                new XAttribute("EnableText", EnableText),
                new XAttribute("OnText", OnText ?? ""),
                new XAttribute("OffText", OffText ?? ""),
                new XAttribute("EnableActivePresets", EnableActivePresets),
                new XAttribute("EnableInactivePresets", EnableInactivePresets),
                Nodes.Select(n => new XElement("Node", n)),
                NodeEventList.Select(e => new XElement("Event", e)),
                PresetXml("ActivePreset", ActivePreset),
                PresetXml("InactivePreset", InactivePreset));
        }

        private static XElement PresetXml(string name, IPresetInformation preset)
        {
            return new XElement(name,
                new XAttribute("Event", preset.Event ?? ""),
                new XAttribute("Qualifier", preset.Qualifier ?? ""),
                new XAttribute("Action", preset.Action ?? ""));
        }

        /// <summary>Reads a DeviceStateLogic element, or the element that holds one.</summary>
        public void FromXml(XElement r)
        {
            if (r == null)
                return;
            // Accepts the DeviceStateLogic element itself or a parent that holds one; with
            // neither, the logic is left unchanged.
            XElement e = r.Name == "DeviceStateLogic" ? r : r.Element("DeviceStateLogic");
            if (e == null)
                return;
            // A missing rule or flag falls back to the constructor's value, while missing text
            // attributes become null.
            Logic = (string)e.Attribute("Logic") ?? "all";
            EnableSound = (bool?)e.Attribute("EnableSound") ?? false;
            DisableSound = (bool?)e.Attribute("DisableSound") ?? false;
            SoundFile = (string)e.Attribute("SoundFile");
            EnableText = (bool?)e.Attribute("EnableText") ?? false;
            OnText = (string)e.Attribute("OnText");
            OffText = (string)e.Attribute("OffText");
            EnableActivePresets = (bool?)e.Attribute("EnableActivePresets") ?? false;
            EnableInactivePresets = (bool?)e.Attribute("EnableInactivePresets") ?? false;
            // The lists are replaced, not merged; an element without Node or Event children gives
            // an empty list.
            Nodes = e.Elements("Node").Select(n => n.Value).ToList();
            NodeEventList = e.Elements("Event").Select(n => n.Value).ToList();
            ActivePreset = PresetFromXml(e.Element("ActivePreset"));
            InactivePreset = PresetFromXml(e.Element("InactivePreset"));
        }

        private static PresetInformation PresetFromXml(XElement e)
        {
            // A missing preset element gives an empty preset rather than null, so PresetXml can
            // still read it later.
            return e == null ? new PresetInformation() : new PresetInformation
            {
                Event = (string)e.Attribute("Event"),
                Qualifier = (string)e.Attribute("Qualifier"),
                Action = (string)e.Attribute("Action")
            };
        }

        public void Dispose()
        {
            Deactivate();
            // The listeners are dropped after unsubscribing, so a disposed logic no longer holds
            // them.
            DeviceStateChanged = null;
        }

        public override string ToString()
        {
            if (Nodes.Count == 0)
                return "(none)";
            // Lists the conditions, not the devices: two devices with Fault and Warning give "2
            // device(s): Fault, Warning".
            return Nodes.Count + " device(s): " + string.Join(", ", NodeEventList);
        }
    }

    /// <summary>Shows a state logic in the property grid by its summary.</summary>
    public class DeviceStateLogicConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return value == null ? "(none)" : value.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
