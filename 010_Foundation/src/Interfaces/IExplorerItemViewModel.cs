namespace Foundation.Interfaces
{
    public interface IExplorerItemViewModel<T1, T2>
    {
    }
}
