namespace Foundation.Interfaces
{
    /// <summary>
    /// Makes the view model that shows a venue element on a surface, and gives view models back
    /// when the surface no longer shows them.
    /// </summary>
    public interface IVenueViewModelFactory
    {
        IVenueObject Create(IVenueItem model, ISurface parent);
        void Release(IVenueObject instance);
        void Release(ICollectionViewModel instance);
    }
}
