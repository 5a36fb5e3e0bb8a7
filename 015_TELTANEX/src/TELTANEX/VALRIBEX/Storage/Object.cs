using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public delegate void ObjectChangeHandler(object Sender, Object o, ulong type);

    /// <summary>
    /// A HiQnet object: a block of a virtual device addressed by a 24-bit number, holding state
    /// variables and further objects. Saved in the venue file as an "Object" element.
    /// </summary>
    public class Object : IHiQnetObject, IDisposable, ISVParent, IQueryFromXmlReason, INameable, ISVObject, IStreamXml, IHiQnetThing, IHaveKey<IVenueElementKey>, IHaveChildrenThatNeedSafeCutCheck
    {
        public const string XML_ELEMENT_NAME = "Object";

        private readonly StateVariableCollection _stateVariables = new StateVariableCollection();
        private readonly ObjectCollection _objects = new ObjectCollection();

        public event ObjectChangeHandler ObjectChanged;

        public Object(ushort classID, uint address, object parent, IVenueElementKey key = null)
        {
            ClassID = classID;
            Address = address;
            Parent = parent;
            Key = key;
        }

        public ushort ClassID { get; protected set; }

        public uint Address { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The object, virtual device or node this object belongs to.
        /// </summary>
        public object Parent { get; set; }

        public IVenueElementKey Key { get; private set; }

        public virtual HiQnetThingType HiQnetThingType
        {
            get { return HiQnetThingType.OBJECT; }
        }

        public SyncReasonType FromXmlReason { get; protected set; }

        public FileLoadReasonSubtype FromXmlReasonSubtype { get; protected set; }

        public StateVariableCollection StateVariables
        {
            get { return _stateVariables; }
        }

        public ObjectCollection Objects
        {
            get { return _objects; }
        }

        /// <summary>
        /// Whether whole objects of this kind may be linked to each other; the device kinds that
        /// allow it override this.
        /// </summary>
        public virtual bool CanBeObjectLinked
        {
            get { return false; }
        }

        public IEnumerable<IDeviceStateVariable> GetStateVariables()
        {
            return StateVariables.Collection.Cast<IDeviceStateVariable>();
        }

        public IEnumerable<ushort> GetStateVariableIds()
        {
            return StateVariables.Collection.Select(sv => sv.ID);
        }

        public IDeviceStateVariable GetStateVariable(ushort id)
        {
            return StateVariables[id];
        }

        public bool ContainsSVID(ushort id)
        {
            return StateVariables.Contains(id);
        }

        /// <summary>
        /// The virtual device this object sits in (itself for a virtual device).
        /// </summary>
        public VirtualDevice VirtualDevice
        {
            get
            {
                object o = this;
                while (o is Object && !(o is VirtualDevice))
                {
                    o = ((Object)o).Parent;
                }
                return o as VirtualDevice;
            }
        }

        public Node Node
        {
            get
            {
                VirtualDevice vd = VirtualDevice;
                return vd == null ? null : vd.Parent as Node;
            }
        }

        public INode INode
        {
            get { return Node; }
        }

        /// <summary>
        /// Node address, virtual device index and object address; a virtual device itself has
        /// object address 0.
        /// </summary>
        public IQNetAddress IQAddress
        {
            get
            {
                Node node = Node;
                VirtualDevice vd = VirtualDevice;
                return new IQNetAddress(node == null ? (ushort)0 : node.Address, vd == null ? (byte)0 : vd.Index, this is VirtualDevice ? 0 : Address);
            }
        }

        public void AssignNewKey(IVenueElementKey key)
        {
            Key = key;
        }

        public void FireChangeNotification(object sender, ulong type)
        {
            var handler = ObjectChanged;
            if (handler != null)
            {
                handler(sender, this, type);
            }
        }

        public void FireAppNotification(object sender, ulong type)
        {
            FireChangeNotification(sender, type);
        }

        /// <summary>
        /// This object or one below it with the given object address; null when none has it.
        /// </summary>
        public Object FindObjectByAddress(uint address)
        {
            foreach (Object o in Objects.Collection)
            {
                if (o.Address == address)
                {
                    return o;
                }
                Object found = o.FindObjectByAddress(address);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public IEnumerator GetCutEnumerator()
        {
            return StateVariables.Collection.Cast<object>().Concat(Objects.Collection.Cast<object>()).GetEnumerator();
        }

        /// <summary>
        /// Child objects are made by the virtual device they sit in, which knows its own kinds.
        /// </summary>
        private Object CreateChildObject(ushort classID, uint address)
        {
            VirtualDevice vd = VirtualDevice;
            return vd != null ? vd.CreateObject(classID, address, this) : new Object(classID, address, this);
        }

        protected virtual bool CanReadChildrenFromXml()
        {
            return true;
        }

        public virtual void ToXml(XmlTextWriter w)
        {
            w.WriteStartElement(XML_ELEMENT_NAME);
            w.WriteAttributeString("ClassID", ClassID.ToString(CultureInfo.InvariantCulture));
            w.WriteAttributeString("Address", Address.ToString(CultureInfo.InvariantCulture));
            if (Name != null)
            {
                w.WriteAttributeString("Name", Name);
            }
            if (Key != null)
            {
                w.WriteStartElement("Key");
                Key.ToXml().WriteTo(w);
                w.WriteEndElement();
            }
            foreach (StateVariable sv in StateVariables.IDOrderedCollection)
            {
                w.WriteStartElement("SV");
                w.WriteAttributeString("ID", sv.ID.ToString(CultureInfo.InvariantCulture));
                if (sv.Value != null)
                {
                    w.WriteAttributeString("Value", Convert.ToString(sv.Value, CultureInfo.InvariantCulture));
                }
                w.WriteEndElement();
            }
            foreach (Object o in Objects.AddressOrderedCollection)
            {
                o.ToXml(w);
            }
            w.WriteEndElement();
        }

        /// <summary>
        /// Reads the element ToXml writes, starting on its start tag and ending on its last
        /// node, so a derived class can read what it wrote after it.
        /// </summary>
        public virtual void FromXml(XmlTextReader r)
        {
            FromXmlReason = SyncReasonType.FileLoad;
            while (r.NodeType != XmlNodeType.Element)
            {
                r.Read();
            }
            string name = r.GetAttribute("Name");
            if (name != null)
            {
                Name = name;
            }
            if (r.IsEmptyElement)
            {
                return;
            }
            int depth = r.Depth;
            bool readChildren = CanReadChildrenFromXml();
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
                    {
                        Key = VenueElementKeyFactory.Instance.MakeKeyFromXml(keyElement.Elements().First());
                        Register();
                    }
                }
                else if (r.Name == "SV" && r.Depth == depth + 1)
                {
                    StateVariable sv = StateVariables[ushort.Parse(r.GetAttribute("ID"), CultureInfo.InvariantCulture)];
                    string value = r.GetAttribute("Value");
                    if (sv != null && value != null)
                    {
                        sv.SetValue(this, value);
                    }
                    r.Skip();
                }
                else if (r.Name == XML_ELEMENT_NAME && r.Depth == depth + 1 && readChildren)
                {
                    ushort classID = ushort.Parse(r.GetAttribute("ClassID"), CultureInfo.InvariantCulture);
                    uint address = uint.Parse(r.GetAttribute("Address"), CultureInfo.InvariantCulture);
                    Object child = Objects[address] ?? CreateChildObject(classID, address);
                    if (child == null)
                    {
                        r.Skip();
                        continue;
                    }
                    if (Objects[address] == null)
                    {
                        Objects.Add(child);
                    }
                    var start = (IXmlLineInfo)r;
                    int line = start.LineNumber, position = start.LinePosition;
                    child.FromXml(r);
                    // A derived object may already have read past its element.
                    if ((r.NodeType == XmlNodeType.EndElement && r.Depth == depth + 1 && r.Name == XML_ELEMENT_NAME)
                        || (start.LineNumber == line && start.LinePosition == position))
                    {
                        r.Read();
                    }
                }
                else
                {
                    r.Skip();
                }
            }
        }

        public virtual void Dispose()
        {
            foreach (Object o in Objects.Collection.ToList())
            {
                o.Dispose();
            }
            foreach (StateVariable sv in StateVariables.Collection.ToList())
            {
                sv.Dispose();
            }
            Unregister();
            ObjectChanged = null;
        }

        /// <summary>
        /// A keyed object in a device's tree stands in the registry of HiQnet objects, where the
        /// jobs find it by key or address; an object read from a file enters when its key is read.
        /// </summary>
        internal void Register()
        {
            var registry = HiQnetObjectCollectionManager.Instance;
            if (registry != null && Key != null && registry.FindObjectByKey(Key) == null)
            {
                registry.AddHiQnetObject(this);
            }
        }

        internal void Unregister()
        {
            var registry = HiQnetObjectCollectionManager.Instance;
            if (registry != null && Key != null && registry.FindObjectByKey(Key) == this)
            {
                registry.RemoveHiQnetObject(this);
            }
        }

        public override string ToString()
        {
            return Name ?? IQAddress.ToString();
        }
    }

    /// <summary>
    /// The objects of a virtual device or object, found by their address.
    /// </summary>
    public class ObjectCollection : IEnumerable<Object>
    {
        private readonly List<Object> _objects = new List<Object>();

        public int Count
        {
            get { return _objects.Count; }
        }

        /// <summary>
        /// Null where no object has that address.
        /// </summary>
        public Object this[uint address]
        {
            get { return _objects.FirstOrDefault(o => o.Address == address); }
        }

        /// <summary>
        /// The list itself, so a holder can take an object out directly.
        /// </summary>
        public List<Object> Collection
        {
            get { return _objects; }
        }

        public IEnumerable<Object> AddressOrderedCollection
        {
            get { return _objects.OrderBy(o => o.Address); }
        }

        public void Add(Object o)
        {
            if (!_objects.Contains(o))
            {
                _objects.Add(o);
            }
            o.Register();
        }

        public bool Remove(Object o)
        {
            o.Unregister();
            return _objects.Remove(o);
        }

        public IEnumerable<Object> FindObjectByClassId(ushort classID)
        {
            return _objects.Where(o => o.ClassID == classID);
        }

        public IEnumerator<Object> GetEnumerator()
        {
            return _objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
