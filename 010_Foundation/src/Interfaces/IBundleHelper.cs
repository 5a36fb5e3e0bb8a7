using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Coordinates firmware bundle updates.
    /// </summary>
    public interface IBundleHelper
    {
        /// <summary>
        /// Lets the bundle helper finish pending work before the caller goes on.
        /// </summary>
        void Breathe(); //allow for waiting for the bundle helper to finish what it is doing
        void SetWarningDialogAdditionalText(String message);
        /// <summary>
        /// True while an update is running.
        /// </summary>
        bool CurrentlyUpdating { get; }
    }
}
