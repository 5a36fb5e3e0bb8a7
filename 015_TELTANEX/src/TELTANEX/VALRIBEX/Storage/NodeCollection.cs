using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A folder of the venue (group, rack, array, room ...) holding devices and other collections.
    /// Enumerating it gives every device inside it, nested collections included; Collection gives
    /// the direct children. Its saved form holds the folder's own data: the devices are saved apart.
    /// </summary>
    public class NodeCollection : BaseModel, INodeCollection
    {
        /// <summary>
        /// Active devices take addresses upwards from the first, passive ones downwards from the last
        /// (0 and 65535 are never device addresses).
        /// </summary>
        public const ushort ACTIVE_DEVICE_ADDRESS_START = 1;
        public const ushort PASSIVE_DEVICE_ADDRESS_START = 65534;

        protected string _name;
        private readonly List<IVenueItem> _items = new List<IVenueItem>();
        protected IVenueElementKey _key;
        private Size _size;
        private double _scale = 1.0;
        private Point _scrollPos;
        private Point _locationHint;

        public NodeCollection()
            : this(string.Empty)
        {
        }

        public NodeCollection(string name, IVenueElementKey key = null)
        {
            _name = name ?? string.Empty;
            _key = key ?? KeyFactory.MakeNewKey(VenueElementKeyType.CollectionKey);
        }

        public event NodeCollectionNameChangedHandler DisplayNameChanged;

        #region Identity and place

        public IVenueElementKey Key
        {
            get { return _key; }
        }

        public virtual string Name
        {
            get { return _name; }
            set
            {
                if (_name == value) return;
                string oldName = _name;
                _name = value ?? string.Empty;
                NotifyOfPropertyChange("Name");
                NotifyOfPropertyChange("DisplayName");
                NotifyOfPropertyChange("Path");
                var changed = DisplayNameChanged;
                if (changed != null) changed(this, oldName, _name);
            }
        }

        public string DisplayName
        {
            get { return Name; }
            set { Name = value; }
        }

        [Browsable(false)]
        public IVenueItem Parent { get; set; }

        /// <summary>
        /// The folder path from the root, each name followed by a backslash; the root's path is "\".
        /// </summary>
        public string Path
        {
            get
            {
                var parent = Parent as NodeCollection;
                if (parent == null) return "\\";
                return parent.Path + Name + "\\";
            }
        }

        public string FolderPath
        {
            get { return Path; }
        }

        public string ParentPath
        {
            get
            {
                var parent = Parent as NodeCollection;
                return parent == null ? string.Empty : parent.Path;
            }
        }

        public Point LocationHint
        {
            get { return _locationHint; }
            set { _locationHint = value; NotifyOfPropertyChange("LocationHint"); }
        }

        public Size Size
        {
            get { return _size; }
            set { _size = value; NotifyOfPropertyChange("Size"); }
        }

        public double Scale
        {
            get { return _scale; }
            set { _scale = value; NotifyOfPropertyChange("Scale"); }
        }

        public Point ScrollPos
        {
            get { return _scrollPos; }
            set { _scrollPos = value; NotifyOfPropertyChange("ScrollPos"); }
        }

        public int ItemWidth
        {
            get { return Size.Width; }
        }

        public int ItemHeight
        {
            get { return Size.Height; }
        }

        /// <summary>
        /// The union of the rectangles of the collection's direct children.
        /// </summary>
        public Rectangle ImageRectangle
        {
            get
            {
                Rectangle result = Rectangle.Empty;
                foreach (var item in _items)
                {
                    var simple = item as ISimpleVenueItem;
                    var rect = new Rectangle(item.LocationHint,
                        simple != null ? new Size(simple.ItemWidth, simple.ItemHeight) : Size.Empty);
                    result = result.IsEmpty ? rect : Rectangle.Union(result, rect);
                }
                return result;
            }
        }

        public virtual DeviceContainerType ContainerType
        {
            get { return DeviceContainerType.None; }
        }

        public virtual bool CanModifyCollection
        {
            get { return true; }
        }

        public virtual bool IsReadonly
        {
            get { return false; }
        }

        public virtual bool CanCutAndCopy
        {
            get { return true; }
        }

        public virtual bool CanBeExported
        {
            get { return true; }
        }

        #endregion

        #region Contents

        /// <summary>
        /// The direct children.
        /// </summary>
        public IList Collection
        {
            get { return _items; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Every device inside the collection, nested collections included.
        /// </summary>
        public List<IVenueDevice> AllVenueDevices
        {
            get { return AllItems().OfType<IVenueDevice>().ToList(); }
        }

        /// <summary>
        /// Every node inside the collection, nested collections included.
        /// </summary>
        public List<Node> AllNodes
        {
            get { return AllItems().OfType<Node>().ToList(); }
        }

        /// <summary>
        /// Every device inside the collection in ascending address order.
        /// </summary>
        public IEnumerable IDOrderedCollection
        {
            get { return AllItems().OfType<IAddressableDevice>().OrderBy(d => d.Address).ToList(); }
        }

        public IEnumerable IdReverseOrderedCollection
        {
            get { return AllItems().OfType<IAddressableDevice>().OrderByDescending(d => d.Address).ToList(); }
        }

        public IVenueItem this[ushort address]
        {
            get { return FindByAddress(address); }
        }

        /// <summary>
        /// Every item inside the collection, depth first, each collection before its contents.
        /// </summary>
        private IEnumerable<IVenueItem> AllItems()
        {
            foreach (var item in _items.ToList())
            {
                yield return item;
                var nested = item as NodeCollection;
                if (nested != null)
                {
                    foreach (var inner in nested.AllItems())
                        yield return inner;
                }
            }
        }

        /// <summary>
        /// Enumerates every device inside, nested ones included, over a copy, so the collection may
        /// change meanwhile.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return AllVenueDevices.GetEnumerator();
        }

        public IEnumerator GetUnsafeNonRecursiveEnumerator()
        {
            return _items.GetEnumerator();
        }

        public virtual bool CanAdd(IVenueItem item)
        {
            return item != null && item != this && !Contains(item) && !IsAncestor(item);
        }

        private bool IsAncestor(IVenueItem item)
        {
            for (var parent = Parent; parent != null; parent = parent.Parent)
            {
                if (parent == item) return true;
            }
            return false;
        }

        public virtual void Add(IVenueItem item)
        {
            if (item == null || _items.Contains(item)) return;
            var oldParent = item.Parent as NodeCollection;
            if (oldParent != null && oldParent != this)
                oldParent.Remove(item);
            _items.Add(item);
            SetParent(item, this);
            NotifyOfPropertyChange("Count");
        }

        public virtual void Insert(IVenueItem item, Point position)
        {
            if (item == null) return;
            item.LocationHint = position;
            Add(item);
        }

        public virtual void Remove(IVenueItem item)
        {
            if (item == null || !_items.Remove(item)) return;
            if (item.Parent == this)
                SetParent(item, null);
            NotifyOfPropertyChange("Count");
        }

        private static void SetParent(IVenueItem item, NodeCollection parent)
        {
            var collection = item as NodeCollection;
            if (collection != null)
                collection.Parent = parent;
            var node = item as Node;
            if (node != null)
                node.Parent = parent;
            var device = item as global::Storage.Device;
            if (device != null)
                device.Parent = parent;
        }

        public bool Contains(IVenueItem findItem)
        {
            return findItem != null && AllItems().Contains(findItem);
        }

        public bool Contains(IVenueElementKey key)
        {
            return GetByElementKey(key) != null;
        }

        public bool Contains(ushort address)
        {
            return FindByAddress(address) != null;
        }

        /// <summary>
        /// The item with the key: this collection itself, or an item inside it at any depth.
        /// </summary>
        public IVenueItem GetByElementKey(IVenueElementKey itemKey)
        {
            if (itemKey == null) return null;
            if (itemKey.Equals(Key)) return this;
            return AllItems().FirstOrDefault(i => itemKey.Equals(i.Key));
        }

        public IVenueItem GetByElementKey(XElement keyElem)
        {
            if (keyElem == null) return null;
            return GetByElementKey(VenueElementKey.FromXml(keyElem));
        }

        public IVenueItem FindByAddress(ushort address)
        {
            return AllItems().OfType<IAddressableDevice>().FirstOrDefault(d => d.Address == address);
        }

        /// <summary>
        /// The node whose serial number is the GUID.
        /// </summary>
        public IVenueItem FindByGUID(GUID_BLOCK_TYPE guid)
        {
            if (guid == null) return null;
            return AllItems().FirstOrDefault(i =>
            {
                var node = i as Node;
                return node != null && node.NodeManager != null && guid.Equals(new GUID_BLOCK_TYPE(node.NodeManager.SerialNumber));
            });
        }

        /// <summary>
        /// The collection inside this one (or this one) whose path is the one given.
        /// </summary>
        public NodeCollection FindCollection(string path)
        {
            if (Path == path) return this;
            return AllItems().OfType<NodeCollection>().FirstOrDefault(c => c.Path == path);
        }

        /// <summary>
        /// Children before their parents: the contents of each nested collection, then the
        /// collection.
        /// </summary>
        public List<IVenueItem> GetChildrenInDeletionOrder()
        {
            var result = new List<IVenueItem>();
            foreach (var item in _items.ToList())
            {
                var nested = item as NodeCollection;
                if (nested != null)
                    result.AddRange(nested.GetChildrenInDeletionOrder());
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// False when one of the items, or anything inside one of them, refuses to be deleted.
        /// </summary>
        public virtual bool CanRemoveItems(IEnumerable<IVenueItem> venueItems)
        {
            foreach (var item in venueItems)
            {
                var deletable = item as IDelete;
                if (deletable != null && !deletable.CanDelete) return false;
                var nested = item as NodeCollection;
                if (nested != null && !nested.CanRemoveItems(nested.Collection.Cast<IVenueItem>()))
                    return false;
            }
            return true;
        }

        #endregion

        #region Saved form

        public XElement ToXml()
        {
            var element = new XElement(XmlLabel);
            element.SetAttributeValue("Name", Name);
            element.SetAttributeValue("Type", ContainerType.ToString());
            element.SetAttributeValue("CompositeGuid", Key.ToXmlAttributeString());
            element.SetAttributeValue("Path", Path);
            element.SetAttributeValue("Scale", Scale.ToString(CultureInfo.InvariantCulture));
            element.SetAttributeValue("Visible", IsVisible);
            element.Add(new XElement("VenueCollectionKey", new XAttribute("Value", Key.ToXmlAttributeString())));
            element.Add(new XElement("Location", new XAttribute("X", LocationHint.X), new XAttribute("Y", LocationHint.Y)));
            element.Add(new XElement("Size", new XAttribute("Width", Size.Width), new XAttribute("Height", Size.Height)));
            element.Add(new XElement("ScrollPos", new XAttribute("X", ScrollPos.X), new XAttribute("Y", ScrollPos.Y)));
            AddUniqueXmlData(element);
            WriteContentXml(element);
            return element;
        }

        public void ToXml(XmlTextWriter writer)
        {
            ToXml().WriteTo(writer);
        }

        /// <summary>
        /// The name of the saved element.
        /// </summary>
        protected virtual string XmlLabel
        {
            get { return "NodeCollection"; }
        }

        /// <summary>
        /// Adds what a kind of collection saves beyond the common data.
        /// </summary>
        protected virtual void AddUniqueXmlData(XElement element)
        {
        }

        /// <summary>
        /// Reads the common data; the key is the one the collection was made with.
        /// </summary>
        public virtual void FromXml(XElement element)
        {
            var attr = element.Attribute("Name");
            if (attr != null) _name = attr.Value;
            attr = element.Attribute("Scale");
            if (attr != null) Scale = double.Parse(attr.Value, CultureInfo.InvariantCulture);
            attr = element.Attribute("Visible");
            if (attr != null) IsVisible = bool.Parse(attr.Value);
            var point = element.Element("Location");
            if (point != null) LocationHint = new Point((int)point.Attribute("X"), (int)point.Attribute("Y"));
            var size = element.Element("Size");
            if (size != null) Size = new Size((int)size.Attribute("Width"), (int)size.Attribute("Height"));
            point = element.Element("ScrollPos");
            if (point != null) ScrollPos = new Point((int)point.Attribute("X"), (int)point.Attribute("Y"));
            ReadContentXml(element);
        }

        /// <summary>
        /// Writes the contents a kind of collection keeps itself (the plain folder keeps none: its
        /// devices are saved apart).
        /// </summary>
        public virtual void WriteContentXml(XElement element)
        {
        }

        public virtual void ReadContentXml(XElement element, bool ignoreDevices = false)
        {
        }

        #endregion

        public override string ToString()
        {
            return Path;
        }

        public virtual void Dispose()
        {
            foreach (var item in _items.ToList())
            {
                var nested = item as NodeCollection;
                if (nested != null) nested.Dispose();
            }
            _items.Clear();
        }
    }
}
