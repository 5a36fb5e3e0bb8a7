namespace Foundation.Interfaces
{
    public interface IExplorerDisplayNameBehavior
    {
    }
}
