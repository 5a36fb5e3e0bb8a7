namespace Foundation.Interfaces
{
    public interface IVenueFile
    {
    }
}
