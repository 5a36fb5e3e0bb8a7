/*
 * A serializable memento for a node that records its file path, node type and parent key, and
 * takes both the node aggregator and a product factory as contexts.
 */
using System;
using System.Runtime.Serialization;
using Foundation;
using Foundation.Interfaces;

namespace Foundation.Interfaces
{
    public interface INodeMemento : IVenueMemento, IMemento, ISerializable, INeedContext<INodeAggregator>, INeedContext<IProductFactory>, IUseFiles
    {
        string FilePath { get; }
        Type NodeType { get; }
        IVenueElementKey ParentKey { get; }
    }
}
