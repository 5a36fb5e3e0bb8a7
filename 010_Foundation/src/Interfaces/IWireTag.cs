using System.Collections.Generic;
using System.Windows.Media;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface for objects that implement the wire tag infrastructure.
    /// </summary>
    public interface IWireTag : IPassThroughObject
    {
        /// <summary>
        /// Sets the color.
        /// </summary>
        /// <param name="color">The color.</param>
        void SetColor(Color color);
        
        /// <summary>
        /// Gets all buddy keys to be removed.
        /// </summary>
        /// <param name="keysBeingRemoved">The keys already removed.</param>
        /// <returns>An enumeration of all other <see cref="IVenueElementKey"/>s
        /// that are removed as a consequence of us being removed.</returns>
        HashSet<IVenueElementKey> GetAllBuddyKeysWhichWillBeRemovedOnDelete(HashSet<IVenueElementKey> keysBeingRemoved);

        /// <summary>
        /// Returns the keys of every wire tag that shares this tag's group, which is the set that a
        /// deletion or recolor affects.
        /// </summary>
        HashSet<IVenueElementKey> GetAllWireTagsInGroup();
    }
}
