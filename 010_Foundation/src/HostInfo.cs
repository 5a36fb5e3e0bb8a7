namespace Foundation
{
    /// <summary>
    /// The object that hosts a stream selector.
    /// </summary>
    public class HostInfo
    {
    }
}
