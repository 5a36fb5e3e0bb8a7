/*
 * Identifies a networked audio node by ID and key and raises input routing changes.
 */
namespace Foundation.Interfaces
{
    public interface INetworkedAudio
    {
        ushort NodeId { get; }
        IVenueElementKey NodeKey { get; }

        event InputRoutingStateChanged InputRoutingChanged;
    }
}
