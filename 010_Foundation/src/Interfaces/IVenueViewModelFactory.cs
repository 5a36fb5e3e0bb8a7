namespace Foundation.Interfaces
{
    public interface IVenueViewModelFactory
    {
    }
}
