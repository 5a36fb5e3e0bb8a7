/*
 * Device view model marker; it extends IDeviceViewModel and adds no members.
 */
namespace Foundation.Interfaces
{
    public interface IPMProcessorDeviceViewModel : IDeviceViewModel
    {
    }
}
