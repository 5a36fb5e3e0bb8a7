namespace Foundation.Interfaces
{
    public interface IDeviceToolboxItem
    {
        string ProductName { get; }

        ushort Order { get; }
    }
}
