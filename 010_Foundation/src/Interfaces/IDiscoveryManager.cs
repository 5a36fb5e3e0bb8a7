namespace Foundation.Interfaces
{
    public interface IDiscoveryManager
    {
    }
}
