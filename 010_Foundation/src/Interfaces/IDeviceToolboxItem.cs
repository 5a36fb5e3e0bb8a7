/*
 * A toolbox entry for a product: its name, order, product info and quantity.
 */
namespace Foundation.Interfaces
{
    public interface IDeviceToolboxItem
    {
        string ProductName { get; }

        ushort Order { get; }

        IProductInfo ProductInfo { get; }

        int ProductQuantity { get; }
    }
}
