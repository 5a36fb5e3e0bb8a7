using Caliburn.Micro;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface to be used by a window form control that wants to be nice to DockingFramework and implement
    /// <see cref="IMobilePane"/>. 
    /// </summary>
    public interface IWinformMobilePane : IMobilePane, IHaveDisplayName
    {
        /// <summary>
        /// Gets or sets a bool to tell us whether or not we are hosted in a ContentPane.
        /// </summary>
        bool IsHostedInContentPane { get; set; }
    }
}
