namespace Foundation.Interfaces
{
    public interface ISVParent
    {
    }
}
