namespace Utilities
{
    /// <summary>
    /// Opens the windows a control panel's system functions launch.
    /// </summary>
    public interface ILaunchPanelFunctions
    {
        void LaunchAVBHealthPanel();
        void LaunchScheduler();
        void LaunchEventLog();
    }
}
