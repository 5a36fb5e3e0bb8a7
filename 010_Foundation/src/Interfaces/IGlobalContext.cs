using Utilities;
using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A globalContext is a mechanism for getting data to system classes without polluting the system stack.
    /// It is normal in frameworks like TeltaNexForm to call methods that eventually call into our classes.
    /// it is sometimes important for system objects to know something about the context within which they are being invoked,
    /// however, if it is known in advance that an event or callback is going to be invoked, we do not want to pollute
    /// the call from the UI with code that we know is not intended for use in the UI. So, the information is stored at
    /// a global level for the appropriate time, testing or using it as necessary.
    /// </summary>
    public interface IGlobalContext : IDisposable
    {
        /// <summary>
        /// Lets the tracker tell whether a context is already disposed, so that IsContextActive can
        /// exclude one mid-disposal.
        /// </summary>
        bool IsDisposed { get; }
    }
}
