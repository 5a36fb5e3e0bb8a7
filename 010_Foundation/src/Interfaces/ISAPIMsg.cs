namespace Foundation.Interfaces
{
    public interface ISAPIMsg
    {
    }
}
