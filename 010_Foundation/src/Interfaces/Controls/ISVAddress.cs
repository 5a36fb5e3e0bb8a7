namespace Foundation.Interfaces.Controls
{
    /// <summary>
    /// The address of a state variable on a device.
    /// </summary>
    public interface ISVAddress
    {
    }
}
