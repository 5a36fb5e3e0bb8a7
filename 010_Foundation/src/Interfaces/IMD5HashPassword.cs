namespace Foundation.Interfaces
{
    public interface IMD5HashPassword
    {
    }
}
