/*
 * Adds the ProductInfo member to the partial IDiscoveredDeviceModel interface.
 */
namespace Foundation.Interfaces
{
    public partial interface IDiscoveredDeviceModel
    {
        IProductInfo ProductInfo { get; }
    }
}
