/*
 * Exposes which DeviceContainerType the implementing object is.
 */
namespace Foundation.Interfaces
{
    public interface IHaveContainerType
    {
        DeviceContainerType ContainerType { get; }
    }
}
