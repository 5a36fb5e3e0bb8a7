namespace PMShell
{
    /// <summary>
    /// The serving device the storage module registers; nothing in the program asks it for
    /// anything.
    /// </summary>
    public interface IServingDevice
    {
    }

    public class ServingDevice : IServingDevice
    {
    }
}
