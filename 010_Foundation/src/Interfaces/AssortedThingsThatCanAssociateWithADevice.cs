/*
 * TouchScreen is its only member; as 0 it is the default.
 */
namespace Foundation.Interfaces
{
    public enum AssortedThingsThatCanAssociateWithADevice
    {
        TouchScreen,
    }
}
