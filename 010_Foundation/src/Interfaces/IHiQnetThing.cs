/*
 * Gives a keyed item its HiQnet thing type.
 */
namespace Foundation.Interfaces
{
    public interface IHiQnetThing : IHaveKey<IVenueElementKey>
    {
        HiQnetThingType HiQnetThingType { get; }
    }
}
