/*
 * Networked audio link with a bus, architecture type, name, channel count, input and output
 * channel lists and an associated node. Bus changes are announced through an event carrying the
 * link and both old and new bus.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public delegate void BusChangedDelegate(IBLULink changedSlot, IBLULinkBus oldBus, IBLULinkBus newBus);

    public interface IBLULink : INetworkedAudio
    {
        event BusChangedDelegate BLUBusChangedEvent;
        IBLULinkBus BluLinkBus { get; set; }
        ArchitectureType ArchitectureType { get; }
        string Name { get; set; }
        int BLULinkChannels { get; }
        IList<IBLULinkChannel> InputChannels { get; set; }
        IList<IBLULinkChannel> OutputChannels { get; set; }
        INode AssociatedNode { get; }
    }
}
