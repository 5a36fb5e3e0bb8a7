// Stands in for the signal following engine, which works the signal names out along the wires of
// a device's virtual devices. That engine is not rebuilt: marking a virtual device dirty records
// it, and no names are recomputed.
using System.Collections.Generic;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Works out the signal names that flow through the wiring; a virtual device marked dirty has
    /// its names worked out again.
    /// </summary>
    public interface ISignalFollowingEngine
    {
        void SetDirty(IWirableVirtualDevice virtualDevice);
    }

    public class SignalFollowingEngine : ISignalFollowingEngine
    {
        private readonly HashSet<IWirableVirtualDevice> _dirty = new HashSet<IWirableVirtualDevice>();

        /// <summary>
        /// A null device is ignored.
        /// </summary>
        public void SetDirty(IWirableVirtualDevice virtualDevice)
        {
            if (virtualDevice != null)
            {
                _dirty.Add(virtualDevice);
            }
        }
    }
}
