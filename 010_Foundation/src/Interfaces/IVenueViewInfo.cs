namespace Foundation.Interfaces
{
    public interface IVenueViewInfo
    {
    }
}
