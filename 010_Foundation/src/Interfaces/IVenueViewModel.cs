namespace Foundation.Interfaces
{
    public interface IVenueViewModel
    {
    }
}
