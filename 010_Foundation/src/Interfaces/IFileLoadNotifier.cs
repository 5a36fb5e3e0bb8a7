namespace Foundation.Interfaces
{
    public interface IFileLoadNotifier
    {
    }
}
