namespace Foundation.Interfaces
{
    /// <summary>
    /// Runs the venue full screen, and decides which screens may be shown meanwhile.
    /// </summary>
    public interface IRunVenueFullScreenOrganizer
    {
        void GoFullScreen();
        void GoNormalScreen();
        bool IsScreenAllowed(object screenOrRemote);
    }
}
