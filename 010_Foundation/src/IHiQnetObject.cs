using Foundation.Interfaces;

namespace Foundation
{
    public interface IHiQnetObject : IHaveKey<IVenueElementKey>
    {
        uint Address { get; }
    }
}
