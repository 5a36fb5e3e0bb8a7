namespace Foundation.Interfaces
{
    public interface IVenueDevice
    {
    }
}
