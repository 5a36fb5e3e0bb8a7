namespace Foundation.Interfaces
{
    public interface IVisible
    {
    }
}
