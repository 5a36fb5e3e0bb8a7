namespace Foundation.Interfaces
{
    public interface ITrace
    {
    }
}
