namespace Foundation.Interfaces
{
    public interface ITimeZoneSettings
    {
    }
}
