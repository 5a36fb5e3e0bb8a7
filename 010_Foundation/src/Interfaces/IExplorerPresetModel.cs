namespace Foundation.Interfaces
{
    /// <summary>
    /// A preset group or column as the explorer shows it.
    /// </summary>
    public interface IExplorerPresetModel : IHaveKey<IVenueElementKey>, INameable
    {
        IRalrarexPresetKey GroupKey { get; }
        IRalrarexPresetKey RalrarexKey { get; set; }
    }
}
