namespace Foundation.Interfaces
{
    public interface ISAPICmdGeneratorGetStatus
    {
    }
}
