namespace Foundation.Interfaces
{
    public interface IUseFiles
    {
    }
}
