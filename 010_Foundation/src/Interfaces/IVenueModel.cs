namespace Foundation.Interfaces
{
    public interface IVenueModel
    {
    }
}
