using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Foundation.Interfaces;
using Utilities;
using Venue.Models;

namespace Venue
{
    /// <summary>
    /// Snapshot of a venue device for copy, paste and undo: the device's XML in a temporary file,
    /// its class, address and parent. GetState makes a new device from it; when the read makes a
    /// copy, the device gets a new address from the node aggregator.
    /// </summary>
    [Serializable]
    public class NodeMemento : INodeMemento
    {
        public const string MEMENTO_PREFIX = @"TALVATO_TEMP_Memento";

        private string _filePath;
        private Type _nodeType;
        private ushort _nodeID;
        private IVenueElementKey _parentKey;

        [NonSerialized]
        private INodeAggregator _nodeAggregator;
        [NonSerialized]
        private IProductFactory _productFactory;

        public NodeMemento(IVenueDevice device, INodeAggregator nodeAggregator = null, IProductFactory productFactory = null)
        {
            _nodeAggregator = nodeAggregator;
            _productFactory = productFactory;
            SetState(device);
        }

        protected NodeMemento(SerializationInfo info, StreamingContext context)
        {
            _filePath = info.GetString("FilePath");
            _nodeType = Type.GetType(info.GetString("NodeType"), true);
            _nodeID = info.GetUInt16("NodeID");
            _parentKey = MementoKeys.FromString(info.GetString("ParentKey"));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("FilePath", _filePath);
            info.AddValue("NodeType", _nodeType.AssemblyQualifiedName);
            info.AddValue("NodeID", _nodeID);
            info.AddValue("ParentKey", MementoKeys.ToString(_parentKey));
        }

        public string FilePath
        {
            get { return _filePath; }
        }

        public Type NodeType
        {
            get { return _nodeType; }
        }

        /// <summary>
        /// The parent's key, or the key a copied parent was given in the read in progress.
        /// </summary>
        public IVenueElementKey ParentKey
        {
            get
            {
                return _parentKey == null
                    ? null
                    : DeserializationGlobalService.Coordinator.FindChangedIdentity<INodeCollection, IVenueElementKey>(_parentKey);
            }
        }

        public IEnumerable<string> FilePaths
        {
            get { return new[] { _filePath }; }
        }

        public void Initialize(INodeAggregator context)
        {
            _nodeAggregator = context;
        }

        public void Initialize(IProductFactory context)
        {
            _productFactory = context;
        }

        public object GetState()
        {
            var nodeID = DeserializationGlobalService.Coordinator.AutoAssignIdentity<INode, ushort>(_nodeID, _nodeAggregator.GetNewNodeAddress);
            return new NodeStateHelper(_nodeAggregator, _productFactory).CreateNodeFromState(_filePath, _nodeType.Assembly, _nodeType, nodeID);
        }

        public void SetState(object state)
        {
            var device = (IVenueDevice)state;
            var addressable = device as IAddressableDevice;
            _nodeType = device.GetType();
            _nodeID = addressable != null ? addressable.Address : (ushort)0;
            _parentKey = device.Parent != null ? device.Parent.Key : null;
            _filePath = NodeStateHelper.CreateStateFromNode(device, MEMENTO_PREFIX);
        }
    }

    /// <summary>
    /// Venue element keys are kept in mementos as their XML text.
    /// </summary>
    internal static class MementoKeys
    {
        public static string ToString(IVenueElementKey key)
        {
            return key == null ? null : key.ToXml().ToString(SaveOptions.DisableFormatting);
        }

        public static IVenueElementKey FromString(string text)
        {
            return text == null ? null : VenueElementKey.FromXml(XElement.Parse(text));
        }
    }
}
