using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// Explorer item data that carries a sub-configuration beside its object.
    /// </summary>
    public interface ISubConfigurationExplorerItemData : IObjectExplorerItemData
    {
        ISubConfiguration SubConfig { get; }
    }
}
