namespace Foundation.Interfaces
{
    public interface IVenueDisplayOptions
    {
    }
}
