namespace Foundation.Interfaces
{
    public interface IVenueItem
    {
    }
}
