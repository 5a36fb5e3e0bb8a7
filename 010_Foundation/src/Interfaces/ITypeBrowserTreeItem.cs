namespace Foundation.Interfaces
{
    public interface ITypeBrowserTreeItem
    {
    }
}
