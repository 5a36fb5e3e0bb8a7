namespace Foundation.Interfaces
{
    public interface ISimpleObject
    {
    }
}
