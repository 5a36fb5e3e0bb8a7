namespace Foundation.Interfaces
{
    public interface IVenueObject
    {
    }
}
