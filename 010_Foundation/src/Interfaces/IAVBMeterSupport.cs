namespace Foundation.Interfaces
{
    public interface IAVBMeterSupport
    {
    }
}
