namespace Foundation.Interfaces
{
    public interface IDragSource
    {
    }
}
