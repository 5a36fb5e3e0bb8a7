namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A container with a number (rack or array ID) unique among the containers of its parent.
    /// </summary>
    public interface INodeCollectionId
    {
        ushort ID { get; set; }
    }
}
