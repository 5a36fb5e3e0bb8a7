namespace Foundation.Interfaces
{
    public interface IUpdatePanel
    {
    }
}
