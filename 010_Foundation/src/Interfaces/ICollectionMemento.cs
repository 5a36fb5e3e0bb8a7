using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Snapshot of a container and the mementos of its children (devices and nested containers).
    /// Initialize gives it the venue model before GetState rebuilds the container.
    /// </summary>
    public interface ICollectionMemento : ICollection<ISerializable>, IMemento, ISerializable
    {
        void Initialize(IVenueModel model);
    }
}
