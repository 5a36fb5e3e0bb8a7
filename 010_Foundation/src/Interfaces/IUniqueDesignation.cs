namespace Foundation.Interfaces
{
    public interface IUniqueDesignation<T>
    {
    }
}
