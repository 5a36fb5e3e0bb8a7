/*
 * Declares a multi-part venue key that also carries an AssortedThingsThatCanAssociateWithADevice
 * value.
 */
namespace Foundation.Interfaces
{
    public interface IDeviceAndEnumKey : IVenueElementMultiKey
    {
        AssortedThingsThatCanAssociateWithADevice EnumKey { get; }
    }
}
