namespace PMShell
{
    using Foundation.Interfaces;
    using Utilities;

    /// <summary>
    /// Decides whether the program may go, or stay, online: the venue's access control session must
    /// allow online validation, and, unless the caller skips it, no design may still be compiling or
    /// have failed to compile.
    /// </summary>
    public class GoOnlineGatekeeper : IGoOnlineGatekeeper
    {
        private readonly INetworkSynchronizationMediator _synchronizationMediator;

        public GoOnlineGatekeeper(INetworkSynchronizationMediator synchronizationMediator)
        {
            _synchronizationMediator = synchronizationMediator;
        }

        public bool DoGoOnlineChecks(bool showWarnings, bool bypassCompileCheck)
        {
            if (AccessControlProvider.Manager != null && !AccessControlProvider.Manager.SerializedCanGoOnline)
            {
                if (showWarnings)
                {
                    WPFMessageBox.Show("Go Online", "The current user is not allowed to go online.", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
                }
                return false;
            }
            return bypassCompileCheck || !_synchronizationMediator.ReportOngoingFailedCompileStates(showWarnings);
        }
    }
}
