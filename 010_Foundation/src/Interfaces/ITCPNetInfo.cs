namespace Foundation.Interfaces
{
    public interface ITCPNetInfo : INetInfo
    {
        byte[] MacAddr { get; }

        System.Net.IPAddress IpAddress { get; }
    }
}
