namespace Foundation.Interfaces
{
    public interface ISVFunction
    {
    }
}
