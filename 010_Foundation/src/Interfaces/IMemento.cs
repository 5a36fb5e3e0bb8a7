namespace Foundation.Interfaces
{
    public interface IMemento
    {
    }
}
