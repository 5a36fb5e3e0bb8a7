namespace Foundation.Interfaces
{
    public interface ISimpleApplication
    {
    }
}
