namespace Foundation.Interfaces
{
    public interface IViewModelUndoStore
    {
    }
}
