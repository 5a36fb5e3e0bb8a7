namespace Foundation.Interfaces
{
    /// <summary>
    /// An item to add with how many of it to add and the node address the first one takes.
    /// </summary>
    public class QuantityItem<T>
    {
        public QuantityItem(T data)
        {
            Data = data;
            Quantity = 1;
        }

        public T Data { get; private set; }
        public int Quantity { get; set; }
        public ushort StartNodeAddress { get; set; }

        /// <summary>The products the program loaded, set once at start-up.</summary>
        public static ProductInfoCollection TheProductInfoCollection { get; set; }

        /// <summary>
        /// One of the discovered device's product, to be added at the device's address; null when
        /// its product is unknown.
        /// </summary>
        public static QuantityItem<IProductInfo> MakeQuantityItemForDevice(IDiscoveredDeviceModel device)
        {
            if (device == null || device.ProductInfo == null)
                return null;
            return new QuantityItem<IProductInfo>(device.ProductInfo) { StartNodeAddress = device.Address };
        }
    }
}
