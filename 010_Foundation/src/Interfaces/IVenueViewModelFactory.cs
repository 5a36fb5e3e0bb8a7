namespace Foundation.Interfaces
{
    /// <summary>
    /// Makes the view models that show venue elements on a surface, and gives them back when the
    /// surface no longer shows them.
    /// </summary>
    public interface IVenueViewModelFactory
    {
        /// <summary>
        /// The view model that shows the venue item on the surface.
        /// </summary>
        IVenueObject Create(IVenueItem model, ISurface parent);

        void Release(IVenueObject instance);
    }
}
