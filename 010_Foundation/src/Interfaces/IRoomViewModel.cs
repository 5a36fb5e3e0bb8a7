namespace Foundation.Interfaces
{
    public interface IRoomViewModel
    {
    }
}
