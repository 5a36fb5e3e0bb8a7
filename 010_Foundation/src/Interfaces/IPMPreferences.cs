namespace Foundation.Interfaces
{
    public interface IPMPreferences : IPreferences
    {
    }
}
