namespace Foundation.Interfaces
{
    public interface ITCPNetInfo
    {
    }
}
