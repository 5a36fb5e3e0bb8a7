using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace Venue
{
    /// <summary>
    /// Snapshot of a container for copy, paste and undo: its saved XML, its kind, key and parent,
    /// and the mementos of its direct devices and containers. GetState makes the container again
    /// in the venue model given by Initialize (under a new key when the read makes a copy); the
    /// children are rebuilt from the enumerated mementos by the caller.
    /// </summary>
    [Serializable]
    public class CollectionMemento : ICollectionMemento, INeedContext<IVenueModel>, IUseFiles
    {
        private List<ISerializable> _children = new List<ISerializable>();
        private string _xml;
        private string _name;
        private DeviceContainerType _containerType;
        private IVenueElementKey _key;
        private IVenueElementKey _parentKey;

        [NonSerialized]
        private IVenueModel _model;

        public CollectionMemento(INodeCollection collection)
        {
            SetState(collection);
        }

        protected CollectionMemento(SerializationInfo info, StreamingContext context)
        {
            _children = (List<ISerializable>)info.GetValue("Children", typeof(List<ISerializable>));
            _xml = info.GetString("Xml");
            _name = info.GetString("Name");
            _containerType = (DeviceContainerType)info.GetValue("ContainerType", typeof(DeviceContainerType));
            _key = MementoKeys.FromString(info.GetString("Key"));
            _parentKey = MementoKeys.FromString(info.GetString("ParentKey"));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Children", _children);
            info.AddValue("Xml", _xml);
            info.AddValue("Name", _name);
            info.AddValue("ContainerType", _containerType);
            info.AddValue("Key", MementoKeys.ToString(_key));
            info.AddValue("ParentKey", MementoKeys.ToString(_parentKey));
        }

        /// <summary>
        /// The memento that fits the kind of container.
        /// </summary>
        public static ICollectionMemento Create(INodeCollection collection)
        {
            if (collection is IBuildingModel) return new BuildingMemento(collection);
            if (collection is IRoomCollectionModel) return new FloorMemento(collection);
            if (collection is IRoomModel) return new RoomMemento(collection);
            return new CollectionMemento(collection);
        }

        public void Initialize(IVenueModel model)
        {
            _model = model;
        }

        /// <summary>
        /// The temporary files of every device memento inside, nested containers included.
        /// </summary>
        public IEnumerable<string> FilePaths
        {
            get { return _children.OfType<IUseFiles>().SelectMany(child => child.FilePaths); }
        }

        public object GetState()
        {
            var coordinator = DeserializationGlobalService.Coordinator;
            var key = coordinator.AutoAssignIdentity<INodeCollection, IVenueElementKey>(_key,
                () => VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.CollectionKey));
            var parentKey = _parentKey == null ? null : coordinator.FindChangedIdentity<INodeCollection, IVenueElementKey>(_parentKey);
            var collection = Create(_model, key, parentKey);
            collection.FromXml(XElement.Parse(_xml));
            return collection;
        }

        public void SetState(object state)
        {
            var collection = (INodeCollection)state;
            _xml = collection.ToXml().ToString(SaveOptions.DisableFormatting);
            _name = collection.Name;
            _containerType = collection.ContainerType;
            _key = collection.Key;
            _parentKey = collection.Parent != null ? collection.Parent.Key : null;
            _children = new List<ISerializable>();
            foreach (var item in collection.Collection)
            {
                var device = item as IVenueDevice;
                var nested = item as INodeCollection;
                if (device != null)
                {
                    _children.Add(new NodeMemento(device));
                }
                else if (nested != null)
                {
                    _children.Add(Create(nested));
                }
            }
        }

        /// <summary>
        /// Makes the empty container under the given key and parent and adds it to the model.
        /// </summary>
        protected virtual INodeCollection Create(IVenueModel model, IVenueElementKey key, IVenueElementKey parentKey)
        {
            return model.CreateAndAdd(_containerType, key, parentKey, _name);
        }

        /// <summary>
        /// Rooms, floors and buildings are made without a parent; this puts them under theirs.
        /// </summary>
        protected static INodeCollection PlaceInParent(IVenueModel model, INodeCollection collection, IVenueElementKey parentKey)
        {
            if (parentKey != null)
            {
                model.MoveToContainer(collection.Key, parentKey, collection.LocationHint, false);
            }
            return collection;
        }

        #region ICollection<ISerializable>

        public int Count
        {
            get { return _children.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(ISerializable item)
        {
            _children.Add(item);
        }

        public void Clear()
        {
            _children.Clear();
        }

        public bool Contains(ISerializable item)
        {
            return _children.Contains(item);
        }

        public void CopyTo(ISerializable[] array, int arrayIndex)
        {
            _children.CopyTo(array, arrayIndex);
        }

        public bool Remove(ISerializable item)
        {
            return _children.Remove(item);
        }

        public IEnumerator<ISerializable> GetEnumerator()
        {
            return _children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Snapshot of a room.
    /// </summary>
    [Serializable]
    public class RoomMemento : CollectionMemento
    {
        public RoomMemento(INodeCollection room) : base(room)
        {
        }

        protected RoomMemento(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        protected override INodeCollection Create(IVenueModel model, IVenueElementKey key, IVenueElementKey parentKey)
        {
            return PlaceInParent(model, model.CreateAndAdd(RoomTypes.Regular, key), parentKey);
        }
    }

    /// <summary>
    /// Snapshot of a floor (a collection of rooms) and its rooms.
    /// </summary>
    [Serializable]
    public class FloorMemento : CollectionMemento
    {
        public FloorMemento(INodeCollection floor) : base(floor)
        {
        }

        protected FloorMemento(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        protected override INodeCollection Create(IVenueModel model, IVenueElementKey key, IVenueElementKey parentKey)
        {
            return PlaceInParent(model, model.CreateAndAddRoomCollection(RoomTypes.Regular, key), parentKey);
        }
    }

    /// <summary>
    /// Snapshot of a building and its floors. The building's grid comes back with its saved XML.
    /// </summary>
    [Serializable]
    public class BuildingMemento : CollectionMemento
    {
        public BuildingMemento(INodeCollection building) : base(building)
        {
        }

        protected BuildingMemento(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        protected override INodeCollection Create(IVenueModel model, IVenueElementKey key, IVenueElementKey parentKey)
        {
            return model.CreateAndAddBuilding(RoomTypes.MainBlock, 0, key);
        }
    }
}
