namespace Foundation.Interfaces
{
    /// <summary>
    /// An object of a device that holds state variables.
    /// </summary>
    public interface ISVParent : IHiQnetObject
    {
        bool ContainsSVID(ushort id);
    }
}
