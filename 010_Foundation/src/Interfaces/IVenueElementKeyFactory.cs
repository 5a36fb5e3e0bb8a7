namespace Foundation.Interfaces
{
    public interface IVenueElementKeyFactory
    {
    }
}
