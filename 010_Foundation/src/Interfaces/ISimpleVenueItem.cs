namespace Foundation.Interfaces
{
    /// <summary>
    /// A venue item with a container type and a size, as the venue file stores it.
    /// </summary>
    public interface ISimpleVenueItem : IVenueItem, IHaveContainerType
    {
        int ItemWidth { get; }
        int ItemHeight { get; }
    }
}
