/*
 * Defines a crash-data flag for application closure, and a startup dependency that can also be
 * stopped.
 */
namespace Foundation.Interfaces
{
    public interface IApplicationCrashData
    {
        bool IsApplicationClosed { get; set; }
    }

    public interface IApplicationDependency : IStartupDependency
    {
        void Stop();
    }
}
