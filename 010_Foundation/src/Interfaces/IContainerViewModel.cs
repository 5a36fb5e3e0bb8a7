namespace Foundation.Interfaces
{
    /// <summary>
    /// A venue container (rack, speaker collection, ...) with the view models it holds.
    /// </summary>
    public interface IContainerViewModel
    {
        DeviceContainerType ContainerType { get; }
        System.Collections.Generic.IEnumerable<IContainerChild> Children { get; }
    }
}
