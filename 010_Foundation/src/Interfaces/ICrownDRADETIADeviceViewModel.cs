/*
 * Extends IDeviceViewModel and adds no members of its own to it.
 */
namespace Foundation.Interfaces
{
    public interface ICrownDRADETIADeviceViewModel : IDeviceViewModel
    {
    }
}
