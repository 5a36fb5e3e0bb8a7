namespace Foundation.Interfaces
{
    public interface ISafeCutCheck
    {
    }
}
