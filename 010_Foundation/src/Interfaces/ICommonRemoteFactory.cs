using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// <see cref="IRemoteFactory"/> isn't a tough interface to implement, but when you need a 90% implementation, this one has it, and you can override as necessary.
    /// </summary>
    public interface ICommonRemoteFactory
    {
        /// <summary>
        /// Builds a remote around a view model that is created on demand, and shuts it with the
        /// given way to close (by default, its window is closed).
        /// </summary>
        IWindowRemote CreateRemote(Func<IWindowViewModel> viewModelFactory, WaysToDisappear preferredWayToClose = WaysToDisappear.Close);
    }
}
