namespace Foundation.Interfaces
{
    public interface IAudioChannel
    {
    }
}
