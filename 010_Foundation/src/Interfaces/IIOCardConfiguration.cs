/*
 * Holds read-only lists of processing object types, keys and buddy keys for an I/O card setup. It
 * can create keys, show the keys for one index and compare types with another configuration.
 */
using Foundation.Exceptions;
using System.Collections.ObjectModel;

namespace Foundation.Interfaces
{
    public interface IIOCardConfiguration : ILinqXml
    {
        ReadOnlyCollection<KnownProcessingObjectTypes?> Types { get; }
        ReadOnlyCollection<IVenueElementKey> Keys { get; }
        ReadOnlyCollection<IVenueElementKey> BuddyKeys { get; }

        void CreateKeysForCurrentDevice();

        void ShowKeysUniqueToThisIndex(int index);

        bool TypesAreEqual(IIOCardConfiguration otherConfiguration);
    }
}
