namespace Venue.ViewModels
{
    /// <summary>
    /// A network adapter the HiQnet server can use; the adapter dialog shows the current one and
    /// hands back the one picked.
    /// </summary>
    public class ServerAdapter
    {
    }
}
