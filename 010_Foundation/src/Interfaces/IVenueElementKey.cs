namespace Foundation.Interfaces
{
    public interface IVenueElementKey
    {
    }
}
