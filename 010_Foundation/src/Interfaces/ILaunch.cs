namespace Foundation.Interfaces
{
    /// <summary>
    /// A panel that can be launched (opened for use).
    /// </summary>
    public interface ILaunch
    {
        void Launch(bool isConvertiblePanel = false);
    }
}
