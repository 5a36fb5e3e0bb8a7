namespace Foundation.Interfaces
{
    /// <summary>
    /// Model of a partition button on a surface.
    /// </summary>
    public interface IQSurfacePartitionButtonModel : IQSurfaceControlModel
    {
    }
}
