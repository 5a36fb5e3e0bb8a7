namespace Foundation.Interfaces
{
    public interface IFileVersionSettings
    {
    }
}
