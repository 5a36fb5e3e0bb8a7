namespace Foundation.Interfaces
{
    public interface IRoomModel
    {
    }
}
