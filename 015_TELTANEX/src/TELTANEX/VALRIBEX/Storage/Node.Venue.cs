using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public delegate void NodeNameChangedHandler(Node node, string oldName, string newName);

    /// <summary>
    /// The node as a device of the venue: its product, its place in the venue tree, its matching
    /// with the device found on the network, and its saved form.
    /// </summary>
    public partial class Node
    {
        private const string XML_NODE = "NODE";
        private const string XML_VD = "VD";
        private const int MAX_NAME_LENGTH = 60;

        private IProductInfo _productInfo;
        private NodeCollection _parent;
        private Point _locationHint;
        private bool _isMatched;
        private bool _isLocateOn;
        private bool _isConflict;
        private enDeviceState _currentDeviceState = enDeviceState.REGULAR;

        public event NodeNameChangedHandler NodeNameChanged;
        public event NodeDeviceLoadRequestHandler NodeDeviceLoadEvent;
        public event INodeOnlineStatusChangedHandler INodeOnlineStatusChanged;

        /// <summary>
        /// Raised after the node's address was changed through AddressSetAndFireNotification.
        /// </summary>
        public event NodeEventDelegate NodeAddressChanged;

        /// <summary>
        /// Raised with INodeOnlineStatusChanged, for listeners that take the node as a Node.
        /// </summary>
        public event NodeEventDelegate NodeOnlineStatusChanged;

        /// <summary>
        /// Raised by a device kind when a preset was recalled on the device, whose objects may then
        /// differ.
        /// </summary>
        public event NodeEventDelegate NodePresetRecalled;

        #region Product

        [Browsable(false)]
        public IProductInfo ProductInfo
        {
            get { return _productInfo; }
            set
            {
                if (value == null) return;
                _productInfo = value;
                if (string.IsNullOrEmpty(_ClassName)) _ClassName = value.NodeClassName;
            }
        }

        public byte ProductIndex { get; set; }

        public string ProductName
        {
            get { return _productInfo == null ? string.Empty : _productInfo.ProductName; }
        }

        public virtual string ProductExtension
        {
            get { return string.Empty; }
        }

        public ushort ClassID
        {
            get { return _productInfo == null ? (ushort)0 : _productInfo.NodeClassID; }
        }

        public bool IsClassCompatible(string name)
        {
            return string.Equals(ClassName, name);
        }

        private IDeviceInfo DeviceInfo
        {
            get { return _productInfo == null ? null : _productInfo.DeviceInfo; }
        }

        public DeviceCategory Category { get { return DeviceInfo == null ? default(DeviceCategory) : DeviceInfo.Category; } }

        public DeviceContainerType ContainerType
        {
            get { return DeviceInfo == null ? DeviceContainerType.None : DeviceInfo.ContainerType; }
            set { if (DeviceInfo != null) DeviceInfo.ContainerType = value; }
        }

        /// <summary>
        /// A device that goes in a rack: a rack device (the amplifiers of a rack) or a rack panel
        /// or chassis.
        /// </summary>
        public bool IsRackType
        {
            get { return ContainerType == DeviceContainerType.Rack || ContainerType == DeviceContainerType.RackPanel || ContainerType == DeviceContainerType.RackChassis; }
        }

        public string ExecutablePath { get { return DeviceInfo == null ? string.Empty : DeviceInfo.ExecutablePath; } }
        public int NumberOfChannels { get { return DeviceInfo == null ? 0 : DeviceInfo.NumberOfChannels; } }
        public double RackWidthUnits { get { return DeviceInfo == null ? 0 : DeviceInfo.RackWidthUnits; } }
        public double RackHeightUnits { get { return DeviceInfo == null ? 0 : DeviceInfo.RackHeightUnits; } }
        public bool AllowsNameChange { get { return DeviceInfo != null && DeviceInfo.AllowsNameChange; } }
        public bool HasAvb { get { return DeviceInfo != null && DeviceInfo.HasAvb; } }
        public bool HasAvbPool { get { return DeviceInfo != null && DeviceInfo.HasAvbPool; } }
        public bool HasScheduler { get { return DeviceInfo != null && DeviceInfo.HasScheduler; } }
        public bool HasMediaPlayer { get { return DeviceInfo != null && DeviceInfo.HasMediaPlayer; } }
        public bool IsUsb { get { return DeviceInfo != null && DeviceInfo.IsUsb; } }
        public string Brand { get { return DeviceInfo == null ? string.Empty : DeviceInfo.Brand; } }
        public string Family { get { return DeviceInfo == null ? string.Empty : DeviceInfo.Family; } }
        public string Model { get { return DeviceInfo == null ? string.Empty : DeviceInfo.Model; } }

        public virtual bool SupportsDeviceFiles()
        {
            return false;
        }

        private readonly PresetCollection _panelPresets = new PresetCollection();

        /// <summary>
        /// The panel presets the device holds. The devices on the network (stand-ins) hold none, so
        /// none is received and the collection stays empty.
        /// </summary>
        public PresetCollection GetPanelPresets()
        {
            return _panelPresets;
        }

        public virtual IBLULink BluLinkInstance
        {
            get { return null; }
        }

        public bool DimBluLinkDevice { get; set; }

        [Browsable(false)]
        public Image TreeViewImage
        {
            get
            {
                string file = _productInfo == null ? null : _productInfo.TreeViewImage;
                return !string.IsNullOrEmpty(file) && File.Exists(file) ? Image.FromFile(file) : null;
            }
        }

        private static readonly System.Collections.Generic.Dictionary<string, ImageCacher> s_imageCache = new System.Collections.Generic.Dictionary<string, ImageCacher>();

        /// <summary>
        /// The product's venue view image, loaded once per product; a blank image where the
        /// product has none.
        /// </summary>
        [Browsable(false)]
        public Image ItemImage
        {
            get
            {
                if (_productInfo == null) return new Bitmap(200, 50);
                lock (s_imageCache)
                {
                    ImageCacher cache;
                    if (!s_imageCache.TryGetValue(ProductName, out cache))
                    {
                        cache = new ImageCacher();
                        if (File.Exists(_productInfo.VenueViewImage)) cache.system = Image.FromFile(_productInfo.VenueViewImage);
                        s_imageCache.Add(ProductName, cache);
                    }
                    return cache.system ?? (cache.system = new Bitmap(200, 50));
                }
            }
        }

        public HiQnetThingType HiQnetThingType
        {
            get { return HiQnetThingType.NodeThing; }
        }

        #endregion

        #region Place in the venue

        [Browsable(false)]
        public IVenueItem Parent
        {
            get { return _parent; }
            set { _parent = value as NodeCollection; }
        }

        public string ParentPath
        {
            get { return _parent == null ? string.Empty : _parent.Path; }
        }

        public string Path
        {
            get { return ParentPath + Name; }
        }

        public string FolderPath
        {
            get { return _parent == null ? string.Empty : _parent.FolderPath + Name; }
        }

        /// <summary>
        /// The group path the node was saved under, as read from the venue file.
        /// </summary>
        public string LoadSimGroupPath { get; set; }

        public Point LocationHint
        {
            get { return _locationHint; }
            set { _locationHint = value; NotifyOfPropertyChange("LocationHint"); }
        }

        /// <summary>
        /// The address of the node that takes this node's presets in its place; 0 for none.
        /// </summary>
        public ushort PresetProxy { get; set; }

        public int ItemWidth { get; protected set; }

        public int ItemHeight { get; protected set; }

        public virtual bool CanCutAndCopy
        {
            get { return true; }
        }

        /// <summary>
        /// Readonly outside the locked offline mode, and always inside a virtual rack.
        /// </summary>
        public virtual bool IsReadonly
        {
            get { return !Caliburn.Micro.IoC.Get<IStateMachine>().IsInMode(Offline.Locked) || Parent is global::Storage.Models.PMVRackModel; }
        }

        public virtual bool CanBeExported
        {
            get { return true; }
        }

        /// <summary>
        /// Set when the node is taken out of the venue.
        /// </summary>
        public bool IsRemoved { get; set; }

        [Browsable(false)]
        public VenueData VenueData
        {
            get { return VenueDataHelpers.Populate(this); }
        }

        public ushort GetNodeAddress()
        {
            return Address;
        }

        /// <summary>
        /// Sets the address and tells the listeners of the node's address.
        /// </summary>
        public ushort AddressSetAndFireNotification
        {
            set
            {
                Address = value;
                NotifyOfPropertyChange("Address");
                var changed = NodeAddressChanged;
                if (changed != null) changed(this);
            }
        }

        #endregion

        #region Name

        /// <summary>
        /// Names the node; a path names it by its last part.
        /// </summary>
        internal void InitializeName(string name)
        {
            SetName(name != null && name.Contains("\\") ? NodeCollectionManager.GetName(name) : name, false);
        }

        /// <summary>
        /// Renames the node; an empty name or the same name changes nothing.
        /// </summary>
        public void SetName(string name, bool noEvent)
        {
            if (string.IsNullOrEmpty(name) || name == Name) return;
            if (name.Length > MAX_NAME_LENGTH)
                throw new ArgumentException("A device name attribute can not exceed " + MAX_NAME_LENGTH + " characters in length.");
            string oldName = Name;
            Name = name;
            NotifyOfPropertyChange("Name");
            var changed = NodeNameChanged;
            if (!noEvent && changed != null) changed(this, oldName, name);
        }

        #endregion

        #region Matching with the network

        public bool IsMatched
        {
            get { return _isMatched; }
            set
            {
                if (_isMatched == value) return;
                _isMatched = value;
                NotifyOfPropertyChange("IsMatched");
                RaiseOnlineStatusChanged();
            }
        }

        private void RaiseOnlineStatusChanged()
        {
            var changed = INodeOnlineStatusChanged;
            if (changed != null) changed(this);
            var nodeChanged = NodeOnlineStatusChanged;
            if (nodeChanged != null) nodeChanged(this);
        }

        public bool WasMatched { get; set; }

        public bool WasOnline { get; set; }

        public bool IsDiscovered
        {
            get
            {
                var ncm = NodeCollectionManager.Instance;
                return ncm != null && ncm.DiscoveryManager != null && ncm.DiscoveryManager.GetOnlineNode(Address) != null;
            }
        }

        public bool IsConflict
        {
            get { return _isConflict; }
            set { _isConflict = value; NotifyOfPropertyChange("IsConflict"); }
        }

        public bool Clipped { get; protected set; }

        public ITCPNetInfo VenueNodeNetInfo { get; set; }

        public bool IsDeviceHealingInProgress { get; set; }

        public enDeviceState CurrentDeviceState
        {
            get { return _currentDeviceState; }
            set { _currentDeviceState = value; NotifyOfPropertyChange("CurrentDeviceState"); }
        }

        /// <summary>
        /// Matches again a device that was matched before the network went down.
        /// </summary>
        public void ReMatchLoadedDevice(bool wasOnline)
        {
            WasMatched = false;
            WasOnline = wasOnline;
            IsMatched = true;
        }

        /// <summary>
        /// Keeps the network details of the device found at this node's address.
        /// </summary>
        public void UpdateVenueNodeNetInfo()
        {
            var ncm = NodeCollectionManager.Instance;
            var found = ncm == null || ncm.DiscoveryManager == null ? null : ncm.DiscoveryManager.GetOnlineNode(Address);
            var netInfo = found == null ? null : found.NetInfo as ITCPNetInfo;
            if (netInfo != null) VenueNodeNetInfo = netInfo;
        }

        #endregion

        #region Device operations

        // The device kinds send the rest to their devices; every node writes and reads the values
        // of its state variables.

        public bool SendPresets { get; set; }

        /// <summary>
        /// Writes the value of every state variable to the device, object by object (presets are
        /// the device kinds').
        /// </summary>
        public virtual void SendData(bool sendPresets)
        {
            if (Messaging == null) return;
            foreach (Object o in ObjectsWithStateVariables())
            {
                Messaging.SendSetAttributes(o.StateVariables.IDOrderedCollection
                    .Select(sv => new ATTRIB_DATA { ID = sv.ID, Type = sv.DataType, Val = sv.Value }).ToArray(), o.IQAddress);
            }
        }

        /// <summary>
        /// Asks the device for the value of every state variable, object by object; the device
        /// answers through the messaging (ReceivedValues).
        /// </summary>
        public virtual void RequestData()
        {
            if (Messaging == null) return;
            foreach (Object o in ObjectsWithStateVariables())
            {
                Messaging.SendGetAttributes(o.StateVariables.IDOrderedCollection.Select(sv => sv.ID).ToArray(), o.IQAddress);
            }
        }

        /// <summary>
        /// Values the device reports for one of this node's objects go into its state variables.
        /// </summary>
        private void ReceivedValues(ATTRIB_DATA[] attributes, IQNetAddress dest, IQNetAddress src, ushort flags)
        {
            Object o = src == null || src.node != Address ? null : FindObjectByAddressLegacy(src);
            if (o == null) return;
            foreach (ATTRIB_DATA attribute in attributes)
            {
                StateVariable sv = o.StateVariables[attribute.ID];
                if (sv != null) sv.SetValue(this, attribute.Val);
            }
        }

        private System.Collections.Generic.List<Object> ObjectsWithStateVariables()
        {
            var objects = new System.Collections.Generic.List<Object>();
            foreach (VirtualDevice vd in VirtualDevices)
            {
                AddWithChildren(vd, objects);
            }
            return objects.Where(o => o.StateVariables.Count > 0).ToList();
        }

        private static void AddWithChildren(Object o, System.Collections.Generic.List<Object> objects)
        {
            objects.Add(o);
            foreach (Object child in o.Objects.Collection)
            {
                AddWithChildren(child, objects);
            }
        }
        public virtual void UpdateAll() { }
        public virtual void SendNMVDAttributes() { }
        public virtual void SendGetVirtualDevices() { }
        public virtual void SendSubscribeEventLog(int maxMessageLength, byte priority) { }
        public virtual void UpdateEventLogInfoSubscriptionState(bool subscribe) { }
        public virtual void Mute() { }
        public virtual void UnMute() { }
        public virtual void ParameterDatabaseDebug() { }
        public virtual void FixLimiterEnable() { }

        public virtual string GetDefaultFTPUsername() { return string.Empty; }
        public virtual string GetDefaultFTPPassword() { return string.Empty; }

        public bool IsLocateOn
        {
            get { return _isLocateOn; }
            set { Locate(value); }
        }

        public virtual void Locate(bool on)
        {
            _isLocateOn = on;
            NotifyOfPropertyChange("IsLocateOn");
        }

        public void LocateIfAutoLocateIsOn(bool on)
        {
            if (LocatingState.Instance.IsAutoLocateOn) Locate(on);
        }

        /// <summary>
        /// Sum of the values of every state variable of the node, in address order.
        /// </summary>
        public uint CalculateCheckSum()
        {
            uint sum = 0;
            foreach (VirtualDevice vd in _virtualDevices)
            {
                foreach (StateVariable sv in AllStateVariables(vd))
                {
                    if (sv.Value == null) continue;
                    foreach (char c in Convert.ToString(sv.Value, CultureInfo.InvariantCulture)) sum += c;
                }
            }
            return sum;
        }

        private static System.Collections.Generic.IEnumerable<StateVariable> AllStateVariables(Object o)
        {
            return o.StateVariables.IDOrderedCollection.Concat(o.Objects.AddressOrderedCollection.SelectMany(AllStateVariables));
        }

        /// <summary>
        /// The device's output channels (the ones that drive speakers) from the node manager's
        /// channel table, in table order.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Channel> GetDeviceChannels()
        {
            return NodeManager == null ? Enumerable.Empty<Channel>() : NodeManager.ChannelTable.Where(c => c.Type == eChannelType.Output);
        }

        public IEnumerator GetCutEnumerator()
        {
            return _virtualDevices.Cast<object>().GetEnumerator();
        }

        #endregion

        #region Saved form

        public SyncReasonType FromXmlReason { get; protected set; }

        public FileLoadReasonSubtype FromXmlReasonSubtype { get; protected set; }

        public virtual void ToXml(XmlTextWriter w)
        {
            w.WriteStartElement(XML_NODE);
            w.WriteAttributeString("Name", Name ?? string.Empty);
            w.WriteAttributeString("ClassName", ClassName ?? string.Empty);
            w.WriteAttributeString("Address", Address.ToString(CultureInfo.InvariantCulture));
            if (Key != null)
            {
                w.WriteStartElement("Key");
                Key.ToXml().WriteTo(w);
                w.WriteEndElement();
            }
            foreach (VirtualDevice vd in _virtualDevices)
            {
                w.WriteStartElement(XML_VD);
                w.WriteAttributeString("Index", vd.Index.ToString(CultureInfo.InvariantCulture));
                vd.ToXml(w);
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        public virtual void FromXml(XmlTextReader r)
        {
            FromXmlReason = SyncReasonType.FileLoad;
            while (r.NodeType != XmlNodeType.Element) r.Read();
            string name = r.GetAttribute("Name");
            if (!string.IsNullOrEmpty(name)) Name = name;
            string address = r.GetAttribute("Address");
            if (!string.IsNullOrEmpty(address)) Address = ushort.Parse(address, CultureInfo.InvariantCulture);
            if (r.IsEmptyElement) return;
            int depth = r.Depth;
            r.Read();
            while (!(r.NodeType == XmlNodeType.EndElement && r.Depth == depth))
            {
                if (r.NodeType != XmlNodeType.Element)
                {
                    r.Read();
                }
                else if (r.Name == "Key" && r.Depth == depth + 1)
                {
                    var keyElement = (XElement)XNode.ReadFrom(r);
                    if (Key == null && keyElement.Elements().Any())
                        Key = KeyFactory.MakeKeyFromXml(keyElement.Elements().First());
                }
                else if (r.Name == XML_VD && r.Depth == depth + 1 && !r.IsEmptyElement)
                {
                    byte index = byte.Parse(r.GetAttribute("Index"), CultureInfo.InvariantCulture);
                    VirtualDevice vd = _virtualDevices[index];
                    if (vd == null)
                    {
                        vd = VirtualDeviceFactory(index);
                        _virtualDevices.Add(vd);
                    }
                    r.Read();
                    while (r.NodeType != XmlNodeType.Element) r.Read();
                    vd.FromXml(r);
                    while (!(r.NodeType == XmlNodeType.EndElement && r.Depth == depth + 1)) r.Read();
                    r.Read();
                }
                else
                {
                    r.Skip();
                }
            }
        }

        /// <summary>
        /// Asks the listener (the node collection manager) to load the device file, so that it
        /// loads it under its own deserialization rules; without one the node reads it itself.
        /// </summary>
        public bool LoadXml(string fileName)
        {
            var load = NodeDeviceLoadEvent;
            return load != null ? load(this, fileName) : _LoadXml(fileName);
        }

        internal bool _LoadXml(string fileName)
        {
            if (!File.Exists(fileName)) return false;
            using (var r = new XmlTextReader(fileName))
            {
                FromXml(r);
            }
            return true;
        }

        public bool SaveXml(string fileName)
        {
            using (var w = new XmlTextWriter(fileName, System.Text.Encoding.UTF8))
            {
                w.Formatting = Formatting.Indented;
                w.WriteStartDocument();
                ToXml(w);
                w.WriteEndDocument();
            }
            return true;
        }

        #endregion
    }
}
