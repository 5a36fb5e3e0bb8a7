namespace Foundation.Interfaces
{
    /// <summary>
    /// A device placeholder built on an empty HiQnet object, with no product behind it.
    /// </summary>
    public interface IBlankDevice
    {
    }

    /// <summary>
    /// A venue device that is not a HiQnet node on the network.
    /// </summary>
    public interface INonHiQnetDevice
    {
    }
}
