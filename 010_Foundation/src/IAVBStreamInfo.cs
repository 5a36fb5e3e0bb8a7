namespace Foundation
{
    public interface IAVBStreamInfo
    {
    }
}
