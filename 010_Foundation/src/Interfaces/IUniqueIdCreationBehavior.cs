namespace Foundation.Interfaces
{
    public interface IUniqueIdCreationBehavior<T>
    {
    }
}
