namespace Foundation.Interfaces
{
    /// <summary>
    /// Makes the view models that show venue elements on a surface, and gives them back when the
    /// surface no longer shows them.
    /// </summary>
    public interface IVenueViewModelFactory
    {
        void Release(IVenueObject instance);
    }
}
