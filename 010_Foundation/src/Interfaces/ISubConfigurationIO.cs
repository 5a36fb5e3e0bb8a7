/*
 * A pass-through I/O connector of a subconfiguration that holds its parent's key and its own
 * index. It carries markers against being added to subconfigurations or made into an explorer
 * item.
 */
using Foundation.Interfaces.Events.Messages;
using Utilities;

namespace Foundation.Interfaces
{
    public interface ISubConfigurationIO : ISoundwebLondonObject, IPassThroughObject, ICantBeAddedToSubConfigurations, IDontMakeAnExplorerItem
    {
        IVenueElementKey ParentSubConfigurationKey { get; set; }
        bool HasBeenAutomaticallyPositioned { get; set; }
        int IOIndex { get; set; }
    }
}
