namespace PMShell.Interfaces
{
    using Foundation.Interfaces;

    /// <summary>
    /// Builds and shows the crash-reporting disclaimer.
    /// </summary>
    public interface ICrashReporterOption
    {
        IRaygunDisclaimerViewModel BuildDialog();

        void ShowDialog();
    }

    public interface IRaygunDisclaimerViewModel : IWindowViewModel
    {
    }
}
