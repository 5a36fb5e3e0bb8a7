namespace Foundation.Interfaces
{
    public interface IDisplayEventLog
    {
    }
}
