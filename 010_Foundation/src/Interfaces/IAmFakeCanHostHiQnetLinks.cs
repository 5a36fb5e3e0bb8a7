namespace Foundation.Interfaces
{
    /// <summary>
    /// Marks a device model that answers as a link host but holds no links of its own, so the
    /// link explorer fills no link items under it.
    /// </summary>
    public interface IAmFakeCanHostHiQnetLinks
    {
    }
}
