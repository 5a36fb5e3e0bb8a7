/*
 * A getter that reports whether all of the object's properties are currently read-only.
 */
namespace Foundation.Interfaces
{
    public interface ISometimesAllMyPropertiesAreReadonly
    {
        bool AreAllMyPropertiesReadonly { get; }
    }
}
