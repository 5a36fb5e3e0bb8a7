namespace Foundation
{
    public interface IAVBStreamInfo
    {
        string StreamIDWithType { get; }
    }
}
