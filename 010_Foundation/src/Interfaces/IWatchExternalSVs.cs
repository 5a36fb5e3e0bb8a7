using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// An interface that those who want to deal with external svs implement.
    /// </summary>
    public interface IWatchExternalSVs
    {
        /// <summary>
        /// Registers a single <see cref="IDeviceStateVariable"/> to be watched at the venue level.
        /// </summary>
        /// <param name="sv">The one <see cref="IDeviceStateVariable"/> to register.</param>
        void AddSVForWatching(IDeviceStateVariable sv);

        /// <summary>
        /// Registers a number of <see cref="IDeviceStateVariable"/>s to be watched at the
        /// venue level.
        /// </summary>
        /// <param name="svs">An <see cref="IEnumerable{T}"/> containing the <see cref="IDeviceStateVariable"/>
        /// objects to watch.</param>
        void AddSVSetForWatching(IEnumerable<IDeviceStateVariable> svs);
    }
}
