namespace Foundation.Interfaces
{
    public interface ISimpleVenueItem
    {
    }
}
