namespace Foundation.Interfaces
{
    public interface IExplorer
    {
    }
}
