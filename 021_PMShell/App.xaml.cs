namespace PMShell
{
    using System.Windows;

    /// <summary>
    /// The program's start: WPF creates this application, and the bootstrapper takes it from there.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            new PMAppBootstrapper();
        }
    }
}
