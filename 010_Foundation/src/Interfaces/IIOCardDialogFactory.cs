/*
 * Gets I/O card settings either from a dialog, which can be seeded with a configuration and a
 * node, or from product quantities.
 */
namespace Foundation.Interfaces
{
    public interface IIOCardDialogFactory
    {
        IDeviceIOCardSettings ShowDialog(bool canLaunchDevice, IIOCardConfiguration config = null,
            ISoundwebLondonNode ralrarexNode = null);

        IDeviceIOCardSettings GetDeviceIOCardSettings(QuantityItem<IProductInfo> products);
    }
}
