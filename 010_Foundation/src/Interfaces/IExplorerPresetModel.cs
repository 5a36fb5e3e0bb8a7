namespace Foundation.Interfaces
{
    public interface IExplorerPresetModel
    {
    }
}
