namespace Foundation.Interfaces
{
    public interface ISearch
    {
    }
}
