/*
 * Kinds of element change: a device's state or its position.
 */
namespace PMComponents.Interfaces
{
    public enum ElementChangeType
    {
        DeviceStateChanged = 0,
        DevicePositionChanged = 1,
    }
}
