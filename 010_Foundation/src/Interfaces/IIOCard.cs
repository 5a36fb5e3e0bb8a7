/*
 * An I/O card that is wirable, serializable and a HiQnet object, and that exposes its slot and its
 * online check status.
 */
using System.Runtime.Serialization;

namespace Foundation.Interfaces
{
    public interface IIOCard : ICantBeAddedToSubConfigurations, IWirableObject, IWirableModel, IHiQnetObject, ISerializable
    {
        int AssignedSlot { get; }

        PoConfigStatus GoOnlineCheck { get; }
    }
}
