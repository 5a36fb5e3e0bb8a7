namespace Foundation.Interfaces
{
    /// <summary>
    /// NOTE:
    /// At the time of creating this interface, implementors were AC2Amp, ExpansionIOBox, QuadVeisproc.
    /// </summary>
    public interface INeedReboot
    {
        /// <summary>
        /// Completion of reboot when reboot is actually executed.
        /// </summary>
        bool IsRebootComplete { get; }

        /// <summary>
        /// Checks with sombody whether it needs reboot or not
        /// </summary>
        bool RequiresReboot { get; }                       

        /// <summary>
        /// Clears the reboot flags when going offline, so no stale state is left for the next
        /// session.
        /// </summary>
        void ResetFlagsWhileGoingOffline ();
    }
}
